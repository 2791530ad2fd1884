/// <summary>
/// A profile curve of a Qmodel family's model. Held through pointers and handed to the native
/// functions only.
/// </summary>
internal partial struct CQmrProfileCurve
{
    /// <summary>
    /// The kind of a profile curve.
    /// </summary>
    internal enum profileTypeId
    {
        Line,
        Arc,
        Circle,
        Polyline
    }
}
