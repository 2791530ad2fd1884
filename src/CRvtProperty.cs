/// <summary>
/// The properties of Revit's own that BelviLix's native code reads from an element type.
/// </summary>
public static class CRvtProperty
{
    public enum Id
    {
        TypeName,
        PartType,
        Manufacturer,
        Model,
        Description
    }
}
