namespace BelviLixConvertCommonData
{
    /// <summary>
    /// The group of Revit categories a converted segment becomes.
    /// </summary>
    public enum EnumRevitCategory
    {
        RCG_MechanicalDuct,
        RCG_MechanicalFlexDuct,
        RCG_PlumbingPipe,
        RCG_PlumbingFlexPipe,
        RCG_ElectricalTray,
        RCG_ElectricalConduit
    }
}
