using System;
using System.Runtime.InteropServices;

/// <summary>
/// The rest of the native point array: its points in native memory, and its making and freeing.
/// </summary>
internal unsafe partial struct CGmPointArray
{
    internal CGmPoint* m_points;
    internal int m_count;
    internal int m_capacity;

    /// <summary>
    /// A new empty array in native memory; free it with delete.
    /// </summary>
    internal static CGmPointArray* create()
    {
        return Module1.GmPointArrayInit((CGmPointArray*)Marshal.AllocHGlobal(sizeof(CGmPointArray)));
    }

    internal static void delete(CGmPointArray* array)
    {
        Module1.GmPointArrayDestroy(array);
        Marshal.FreeHGlobal((IntPtr)array);
    }
}
