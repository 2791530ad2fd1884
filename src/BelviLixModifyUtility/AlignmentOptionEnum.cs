namespace BelviLixModifyUtility
{
    /// <summary>
    /// The edge of the segments that is aligned: bottom, centre line or top.
    /// </summary>
    public enum AlignmentOptionEnum
    {
        BottomAlignment,
        CenterAlignment,
        TopAlignment,
    }
}
