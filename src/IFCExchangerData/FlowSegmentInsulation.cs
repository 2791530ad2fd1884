namespace IFCExchangerData
{
    /// <summary>
    /// The insulation of a segment: its type name, the segment's element id and its thickness.
    /// </summary>
    public class FlowSegmentInsulation
    {
        public string Name = "";
        public long FlowSegmentId;
        public double Thickness;
    }
}
