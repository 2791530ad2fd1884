namespace BelviLixConvertCommonData
{
    /// <summary>
    /// The shape of a converted duct's section.
    /// </summary>
    public enum RevitMEPShape
    {
        MEPShape_Round,
        MEPShape_Rectangular
    }
}
