namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The names of a support's thickness parameters (mm): its channel (CTH1), channel flange (CFT1),
    /// steel (STH1), L-profile (LTH1), I-profile (ITH1) and I-profile flange (IFT1).
    /// </summary>
    public static class SHPredefinedParam
    {
        public const string pCTH1 = "CTH1";
        public const string pCFT1 = "CFT1";
        public const string pSTH1 = "STH1";
        public const string pLTH1 = "LTH1";
        public const string pITH1 = "ITH1";
        public const string pIFT1 = "IFT1";
    }
}
