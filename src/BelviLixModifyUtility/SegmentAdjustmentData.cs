namespace BelviLixModifyUtility
{
    /// <summary>
    /// The segment adjustment's settings: alignment (the edge, and a height of its own or the
    /// reference segment's), spacing (centre to centre, or edge to edge rounded up), insulation, and
    /// the kinds of segments adjusted. Heights and spacings are in millimetres.
    /// </summary>
    public class SegmentAdjustmentData
    {
        public bool IsCheckedAlignment { get; set; } = true;

        public AlignmentOptionEnum AlignmentOption { get; set; } = AlignmentOptionEnum.BottomAlignment;

        /// <summary>
        /// The aligned edge's height above the segments' level, when IsElevationChecked.
        /// </summary>
        public double CustomizedHeight { get; set; }

        public bool IsElevationChecked { get; set; }

        public bool IsWithInsulationChecked { get; set; }

        public bool IsCheckedSpacing { get; set; }

        public bool IsCenterToCenterChecked { get; set; }

        public string CenterToCenterValue { get; set; } = "300";

        public string EdgeToEdgeValue { get; set; } = "100";

        public bool IsRoundChecked { get; set; }

        public short RoundValue { get; set; } = 10;

        public bool RoundEnabled { get; set; } = true;

        public bool IsCheckDucts { get; set; } = true;

        public bool IsCheckPipes { get; set; } = true;

        public bool IsCheckCableTrays { get; set; } = true;

        public bool IsCheckConduits { get; set; } = true;
    }
}
