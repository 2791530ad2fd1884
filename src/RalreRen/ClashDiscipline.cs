namespace RalreRen
{
    /// <summary>
    /// The disciplines that the clash and clearance trees group categories by.
    /// </summary>
    public enum ClashDiscipline
    {
        Architectural,
        Structural,
        Ventilation,
        Piping,
        Electrical,
        GenericModel,
        Other
    }
}
