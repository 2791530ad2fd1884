namespace RalreRen
{
    /// <summary>
    /// A band of clear heights in the settings window: from Low to High (mm; empty for none) and
    /// its colour.
    /// </summary>
    public class ClearanceBandVM
    {
        public double? Low { get; set; }
        public double? High { get; set; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public byte Transparency { get; set; }
    }
}
