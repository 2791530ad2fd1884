namespace Welvidor.Mep.Revit
{
    /// <summary>
    /// The types of BelviLix's Revit installation results, imported whole by the commands that report them.
    /// </summary>
    public static class RgType
    {
    }
}
