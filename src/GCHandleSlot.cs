/// <summary>
/// A native slot holding a GC handle (as 8 bytes), as the module's language support keeps its
/// failure message in.
/// </summary>
internal struct GCHandleSlot
{
    internal long m_handle;
}
