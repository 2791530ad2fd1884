using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using BelviLixPluginsSHCommonData;

/// <summary>
/// The module's start-up state that the C runtime keeps, and the native functions of start-up and
/// of the support and hanger engine that the module's managed parts call; none is on a command's
/// path.
/// </summary>
internal partial class Module1
{
    internal static int __scrt_native_dllmain_reason;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    /// <summary>
    /// Whether the default domain, the native parts, the module and the C runtime are initialised,
    /// and how many domains use the module.
    /// </summary>
    internal static bool isDefaultDomainInitialized, isNativeInitialized, isModuleInitialized, isRuntimeInitialized;
    internal static int domainCount;

    /// <summary>
    /// The module's exit list: its begin, end and size.
    /// </summary>
    internal static unsafe delegate*<void>* exitListBegin;
    internal static unsafe delegate*<void>* exitListEnd;
    internal static ulong exitListSize;

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool ls();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool lt();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void lw();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void mk(ModuleStartup.LanguageSupport* a);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void mn();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _app_exit_callback();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _exit_callback();

    /// <summary>
    /// The module's lock object, kept by the lock functions.
    /// </summary>
    private static object sm_lock;

    internal static void SetLock(object value)
    {
        sm_lock = value;
    }

    internal static object GetLock()
    {
        return sm_lock;
    }

    internal static void ClearLock()
    {
        sm_lock = null;
    }

    /// <summary>
    /// Updates a support's data for a modified MEP element (la) and for a deleted one (lb).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void la(SHInstance sh, Line3D line, string mepId, Dictionary<string, Line3D> added, Dictionary<string, Line3D> modified);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void lb(SHInstance sh, Line3D line, string mepId, Dictionary<string, Line3D> added, Dictionary<string, Line3D> modified);
}
