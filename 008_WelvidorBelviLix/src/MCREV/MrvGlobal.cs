namespace MCREV
{
    /// <summary>
    /// Global helpers of BelviLix's native Revit layer, imported whole by the commands that call them.
    /// </summary>
    public static class MrvGlobal
    {
    }
}
