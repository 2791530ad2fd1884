/// <summary>
/// Memory layouts of the geometry library's objects that the generated helpers allocate.
/// </summary>
internal static class ggp
{
    internal struct ads { }
}
