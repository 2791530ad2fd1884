/// <summary>
/// The C++/CLI runtime's tags.
/// </summary>
internal static class ClrTags
{
    /// <summary>
    /// Selects the placement forms of new and delete.
    /// </summary>
    internal struct __clr_placement_new_t { }
}
