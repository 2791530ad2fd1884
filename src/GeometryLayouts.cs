/// <summary>
/// Memory layouts of the geometry library's objects that the generated helpers allocate.
/// </summary>
internal static class GeometryLayouts
{
    internal struct ads { }
}
