namespace SelvaLin
{
    /// <summary>
    /// The generic AHU family's parameters.
    /// </summary>
    public static class GAHUPredefined
    {
        public const string AHULengthStr = "Length";
        public const string AHUWidthStr = "Width";
        public const string AHUHeightStr = "Height";

        /// <summary>
        /// The text parameter that keeps a placed unit's GenericAHUData.
        /// </summary>
        public const string AHUDataStr = "GAHU Data";
    }
}
