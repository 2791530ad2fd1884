using System;
using System.Runtime.InteropServices;

/// <summary>
/// BelviLix's global helpers; this part holds the ones the calculation and IFC batch export files call.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// The registry key of this BelviLix version under the product's key: its major version.
    /// </summary>
    internal static char[] VersionKey()
    {
        return Welvidor.BelviLix.CRevApplication.version().ToString().ToCharArray();
    }

    /// <summary>
    /// Releases native memory handed over with its ownership, allocated from the process heap.
    /// </summary>
    internal static unsafe void FreeNative(void* data, uint count)
    {
        Marshal.FreeHGlobal((IntPtr)data);
    }
}
