/// <summary>
/// A solid of a Qmodel family's model: a profile extruded or revolved. Held through pointers and
/// handed to the native functions only.
/// </summary>
internal partial struct CQmrSolid
{
    /// <summary>
    /// How a solid is made from its profile curves.
    /// </summary>
    internal enum solidTypeId
    {
        Extrusion,
        Revolution,
        Sweep
    }
}
