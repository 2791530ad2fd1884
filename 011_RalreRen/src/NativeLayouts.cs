/// <summary>
/// Memory layouts of the native clash engine's and the C++ library's objects that the module's
/// generated helpers and the clash manager hold pointers to. They are not read from C#.
/// </summary>
internal static class NativeLayouts
{
    internal struct dq { }
}
