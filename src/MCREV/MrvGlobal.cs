namespace MCREV
{
    /// <summary>
    /// Global helpers of BelviLix's native Revit layer, imported whole by the commands that call them.
    /// </summary>
    public static class MrvGlobal
    {
        /// <summary>
        /// A native text as .NET text; no text is empty.
        /// </summary>
        public static string mrvStringToStringEx(string text)
        {
            return text ?? "";
        }
    }
}
