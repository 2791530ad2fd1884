namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// Texts the support and hanger tools compare results by.
    /// </summary>
    public static class SHConstants
    {
        /// <summary>
        /// The result of a support that is not calculated (yet).
        /// </summary>
        public const string SH_CALCULATE_TEXT_NONE = "Not calculated";
    }
}
