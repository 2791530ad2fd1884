namespace BelviLixClashDetection
{
    /// <summary>
    /// What an element's geometry is checked as: nothing, a frame structure (beams, columns) or a
    /// profile (segments).
    /// </summary>
    public enum EnClashDetectionScope
    {
        Null,
        FrameStructure,
        Profile
    }
}
