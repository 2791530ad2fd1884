using System;
using System.Runtime.InteropServices;

/// <summary>
/// The rest of the native coordinate system: its origin and unit axes, and its making and freeing.
/// </summary>
internal unsafe partial struct CGmCoordSystem
{
    internal CGmPoint m_origin;
    internal CGmVector m_xAxis;
    internal CGmVector m_yAxis;
    internal CGmVector m_zAxis;

    /// <summary>
    /// A new coordinate system in native memory, the world's; free it with delete.
    /// </summary>
    internal static CGmCoordSystem* create()
    {
        return Module1.GmCoordSystemInit((CGmCoordSystem*)Marshal.AllocHGlobal(sizeof(CGmCoordSystem)));
    }

    internal static void delete(CGmCoordSystem* coordSystem)
    {
        Marshal.FreeHGlobal((IntPtr)coordSystem);
    }
}
