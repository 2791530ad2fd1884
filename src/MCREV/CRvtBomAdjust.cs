namespace MCREV
{
    /// <summary>
    /// Bill-of-materials adjustments of BelviLix's native Revit layer, imported whole by the commands
    /// that call them.
    /// </summary>
    public static class CRvtBomAdjust
    {
    }
}
