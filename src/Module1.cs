/*
 * Static helpers for a Revit add-in, grouped in one partial class that holds three kinds of code.
 * Geometry helpers work through pointers on native point, vector, line, plane, coordinate-system
 * and point-array structs; a few are written here in C# and most are declared as native externs.
 * Revit helpers read connectors, location lines, faces and solids, find or create system, level,
 * cable-tray and insulation types, and drive element selection, while the box and cylinder helpers
 * turn solid geometry into sizes and directions. Module startup and shutdown code shares static
 * fields: a GCHandle slot carrying the current failure message, a domain count, a
 * reference-counted lock object and encoded exit lists. LanguageSupportConstruct and
 * LanguageSupportInitialize must set these up before DomainUnload or CleanupOnFailure undo them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;
using BelviLixRevitSHInteraction;
using ElemId = Welvidor.RevitAPI.Element.ElemId;
using RvtDBDocument = Autodesk.Revit.DB.Document;
using RvtDBView = Autodesk.Revit.DB.View;
using RvtLevel = Autodesk.Revit.DB.Level;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 through Interlocked.Exchange in DomainUnload, so only the first unload call that
    /// finds it at 0 runs the shutdown work; ResetUninitializeStarted puts it back to 0.
    /// FixedAddressValueType keeps each of these static value-type fields at a fixed address.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializeStarted;

    /// <summary>
    /// Startup progress markers; each Reset method further down puts exactly one of them back to
    /// ModuleStartup.Progress.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static ModuleStartup.Progress nativeProgress;

    [FixedAddressValueType]
    internal static ModuleStartup.Progress perProcessProgress;

    /// <summary>
    /// Nonzero once the module has finished initializing; DomainUnload does nothing while it is 0,
    /// and ResetModuleInitialized clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int moduleInitialized;

    [FixedAddressValueType]
    internal static bool initializationFlag;

    [FixedAddressValueType]
    internal static ModuleStartup.Progress perAppDomainProgress;

    [FixedAddressValueType]
    internal static ModuleStartup.Progress vtablesProgress;

    /// <summary>
    /// End of the per-domain exit list; _initatexit_app_domain sets it equal to the encoded begin
    /// pointer, which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value for the lock object, or null when none exists; GetLockHandle turns it
    /// back into a GCHandle, and SetLockObject clears it before calling SetLock.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Number of InitializeLock callers still holding the lock; AddLockReference resets it to 0
    /// when it creates a new lock object and then counts up, and ReleaseLockReference counts down.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockReferenceCount;

    /// <summary>
    /// Capacity of the per-domain exit list in entries, set to 32 to match the 256 bytes allocated
    /// for it.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the per-domain exit list, stored as returned by EncodePointer, so it has to pass
    /// through DecodePointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Under Win32 the high bit of the returned short is set while the key is down at the moment of
    /// the call.
    /// </summary>
    [DllImport("user32", EntryPoint = "GetAsyncKeyState")]
    public static extern short GetAsyncKeyState(int vKey); //外部接口,获取键盘按钮的状态

    /// <summary>
    /// Returns the handle of the active window attached to the calling thread's message queue, or
    /// zero when there is none.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr GetActiveWindow();

    /// <summary>
    /// Passes a hook notification on to the next hook in the chain; the first argument is the
    /// handle that SetWindowsHookEx returned.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

    /// <summary>
    /// Removes a hook installed by SetWindowsHookEx and returns false if the handle does not name a
    /// valid hook.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern bool UnhookWindowsHookEx(int idHook);

    /// <summary>
    /// Installs a Windows hook and returns its handle, or zero on failure. The HookProc delegate is
    /// marshalled to a native callback, so the caller must keep a reference to it for as long as
    /// the hook stays installed, or the garbage collector may reclaim it while Windows still calls
    /// it.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

    /// <summary>
    /// Reverses EncodePointer; a pointer stored encoded, such as the begin of the exit lists, must
    /// go through this before use.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);


    /// <summary>
    /// Encodes a pointer with a process-specific secret so the stored value is not the raw address;
    /// only DecodePointer gives back the usable pointer.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);


    /// <summary>
    /// Implemented natively through MethodImplOptions.Unmanaged, unlike the overload below that
    /// takes three coordinates and sets them in managed code.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointInit(CGmPoint* p0);

    /// <summary>
    /// Writes the three coordinates straight into the caller's struct and returns the same pointer,
    /// which lets GmCoordSystemInit and the coordinate-system transforms use it inside one
    /// expression.
    /// </summary>
    internal static unsafe CGmPoint* GmPointInit(CGmPoint* p0, double p1, double p2, double p3) {
        p0->m_x = p1;
        p0->m_y = p2;
        p0->m_z = p3;
        return p0;
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointAssign(CGmPoint* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorInit(CGmVector* p0);

    /// <summary>
    /// Same pattern as the coordinate GmPointInit: the caller owns the storage and gets its own
    /// pointer back. No normalization is done, so GmVectorInit(v, 3, 4, 0) holds a vector of length
    /// 5.
    /// </summary>
    internal static unsafe CGmVector* GmVectorInit(CGmVector* p0, double p1, double p2, double p3) {
        p0->m_x = p1;
        p0->m_y = p2;
        p0->m_z = p3;
        return p0;
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorAssign(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmCoordSystemTransform(CGmCoordSystem* p0, CGmPoint* p1, CGmVector* p2, CGmVector* p3, CGmPoint* p4, CGmVector* p5, CGmVector* p6);

    /// <summary>
    /// The world's coordinate system: at the origin, along x, y and z.
    /// </summary>
    internal static unsafe CGmCoordSystem* GmCoordSystemInit(CGmCoordSystem* p0) {
        // Origin (0,0,0) with unit axes along x, y and z, so GmPointToCoordSystem and
        // GmPointFromCoordSystem leave every point unchanged for this system.
        GmPointInit(&p0->m_origin, 0, 0, 0);
        GmVectorInit(&p0->m_xAxis, 1, 0, 0);
        GmVectorInit(&p0->m_yAxis, 0, 1, 0);
        GmVectorInit(&p0->m_zAxis, 0, 0, 1);
        return p0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GmPointArrayAppend(CGmPointArray* p0, CGmPoint* p1) {
        // Grows only when full: capacity becomes the larger of 8 and twice the old value, so
        // appends into an empty array reserve 8, then 16, 32 and so on, which keeps the cost per
        // append constant on average.
        if (p0->m_count == p0->m_capacity) {
            p0->m_capacity = Math.Max(8, 2 * p0->m_capacity);
            // The first block comes from AllocHGlobal and later ones from ReAllocHGlobal, which
            // keeps the points already stored; GmPointArrayDestroy frees with the matching
            // FreeHGlobal. Both allocators throw OutOfMemoryException when the block cannot be
            // had.
            p0->m_points = (CGmPoint*)(p0->m_points == null ? Marshal.AllocHGlobal(p0->m_capacity * sizeof(CGmPoint)) : Marshal.ReAllocHGlobal((IntPtr)p0->m_points, (IntPtr)(p0->m_capacity * sizeof(CGmPoint))));
        }
        // Copies the point by value, so the caller may reuse or free its own CGmPoint afterwards;
        // every path that reaches here returns true.
        p0->m_points[p0->m_count++] = *p1;
        return true;
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPointMidpoint(CGmPoint* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmLineProjectPoint(CGmLine* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmLine* GmLineInit(CGmLine* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmVectorDot(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorCross(CGmVector* p0, CGmVector* p1, CGmVector* p2);

    internal static unsafe void GmPointArrayDestroy(CGmPointArray* p0) {
        // Frees the point block only if one was allocated, then resets to the empty state through
        // GmPointArrayInit, so a second Destroy finds m_points null and does nothing.
        if (p0->m_points != null) {
            Marshal.FreeHGlobal((IntPtr)p0->m_points);
        }
        GmPointArrayInit(p0);
    }

    internal static unsafe CGmPointArray* GmPointArrayInit(CGmPointArray* p0) {
        // Sets the empty state that GmPointArrayAppend expects: null points with count and
        // capacity both 0, so the first append allocates. On an array that owns memory this drops
        // the pointer without freeing it; GmPointArrayDestroy is the call that frees.
        p0->m_points = null;
        p0->m_count = 0;
        p0->m_capacity = 0;
        return p0;
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPointDistanceTo(CGmPoint* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointInit(CGmPoint* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPointSet(CGmPoint* p0, double p1, double p2, double p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorInit(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorMultiply(CGmVector* p0, CGmVector* p1, double p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorDivide(CGmVector* p0, CGmVector* p1, double p2);

    /// <summary>
    /// Reads the count straight from the struct; the capacity may be larger.
    /// </summary>
    internal static unsafe int GmPointArrayCount(CGmPointArray* p0) => p0->m_count;

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointAdd(CGmPoint* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointSubtract(CGmPoint* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmPointSubtract(CGmPoint* p0, CGmVector* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmLineDirection(CGmLine* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPlaneGet(CGmPlane* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int Int32ArrayCount(CInt32Array* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* QmrPointToGmPoint(CQmrPoint* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrProfilePoint* QmrProfilePointInit(CQmrProfilePoint* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double QmrProfilePointValue(CQmrProfilePoint* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrProfileCurve.profileTypeId QmrProfileCurveType(CQmrProfileCurve* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* QmrProfileCurveNormal(CQmrProfileCurve* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool QmrProfileCurveIsClosed(CQmrProfileCurve* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool QmrProfileCurveIsValid(CQmrProfileCurve* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrProfilePoint* QmrProfileCurvePoints(CQmrProfileCurve* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrSolid* QmrSolidInit(CQmrSolid* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrSolid.solidTypeId QmrSolidType(CQmrSolid* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CInt32Array* QmrSolidCurveIndices(CQmrSolid* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double QmrSolidDepth(CQmrSolid* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrSolid* QmodelRfaSolid(CQmodelRfa* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorNegate(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPointScale(CGmPoint* p0, double p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmrProfileCurve* QmodelRfaProfileCurve(CQmodelRfa* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool Int32ArrayGetAt(CInt32Array* p0, int p1, int* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void Int32ArrayDestroy(CInt32Array* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CInt32Array* Int32ArrayInit(CInt32Array* p0, CInt32Array* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool QmodelRfaLoad(CQmodelRfa* p0, CQmodel* p1, char* p2, int p3, [MarshalAs(UnmanagedType.U1)] bool p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool QmodelLoad(CQmodel* p0, char* p1, double p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe byte* StreamBufferData(CQmodelStreamBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StreamBufferSize(CQmodelStreamBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool QmodelShow(CQmodel* p0, HWND__* p1, byte* p2, int p3, short* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void NativeDelete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool StreamBufferWrite(CQmodelStreamBuffer* p0, void* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* NativeNew(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferDestroy(CQmodelStreamBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmodelStreamBuffer* StreamBufferInit(CQmodelStreamBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void QmodelDestroy(CQmodel* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmodel* QmodelInit(CQmodel* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void QmodelRfaDestroy(CQmodelRfa* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CQmodelRfa* QmodelRfaInit(CQmodelRfa* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayOffset(CGmPointArray* p0, CGmPoint* p1, double p2, CGmVector* p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmVectorIsSameDirection(CGmVector* p0, CGmVector* p1);

    /// <summary>
    /// Copies the point at the index into p1; null when the array has no such point.
    /// </summary>
    internal static unsafe CGmPoint* GmPointArrayGetAt(CGmPointArray* p0, CGmPoint* p1, int p2) {
        // Rejects negative indexes and any at or past m_count, returning null instead of reading
        // beyond the stored points; for a three-point array only 0, 1 and 2 succeed.
        if (p2 < 0 || p2 >= p0->m_count) {
            return null;
        }
        *p1 = p0->m_points[p2];
        return p1;
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPointArrayLength(CGmPointArray* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPointArray* GmPointArrayAssign(CGmPointArray* p0, CGmPointArray* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmVectorToCoordSystem(CGmVector* p0, CGmCoordSystem* p1);

    /// <summary>
    /// The point's coordinates in the coordinate system, in place.
    /// </summary>
    internal static unsafe void GmPointToCoordSystem(CGmPoint* p0, CGmCoordSystem* p1) {
        // Takes the point relative to the origin and projects it on each axis by a dot product.
        // This is the inverse of GmPointFromCoordSystem only when the axes are unit length and
        // mutually perpendicular. Example: origin (1,0,0), x axis (0,1,0), y axis (-1,0,0), z axis
        // (0,0,1); point (1,2,0) becomes relative (0,2,0) and then (2,0,0).
        double x = p0->m_x - p1->m_origin.m_x, y = p0->m_y - p1->m_origin.m_y, z = p0->m_z - p1->m_origin.m_z;
        GmPointInit(p0, x * p1->m_xAxis.m_x + y * p1->m_xAxis.m_y + z * p1->m_xAxis.m_z, x * p1->m_yAxis.m_x + y * p1->m_yAxis.m_y + z * p1->m_yAxis.m_z,
            x * p1->m_zAxis.m_x + y * p1->m_zAxis.m_y + z * p1->m_zAxis.m_z);
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmLineDistanceTo(CGmLine* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPointDistanceTo(CGmPoint* p0, CGmLine* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmVectorFromCoordSystem(CGmVector* p0, CGmCoordSystem* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmVectorAngle(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPlaneDistanceTo(CGmPlane* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPointArrayDistanceTo(CGmPointArray* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPlaneSet(CGmPlane* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmVectorIsParallel(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPlaneIntersectLine(CGmPlane* p0, CGmLine* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmLineIntersectLine(CGmLine* p0, CGmLine* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmLine* GmLineInit(CGmLine* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmVectorLength(CGmVector* p0);

    /// <summary>
    /// The cosine of the vectors' angle is within the tolerance of 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GmVectorIsPerpendicular(CGmVector* p0, CGmVector* p1, double p2) => Math.Abs(cosine(p0, p1)) <= p2;

    /// <summary>
    /// Dot product divided by the product of the lengths. A zero-length vector gives 0/0, which is
    /// NaN, and every comparison with NaN is false, so the three tolerance tests built on this
    /// return false for such input.
    /// </summary>
    private static unsafe double cosine(CGmVector* a, CGmVector* b) {
        double la = Math.Sqrt(a->m_x * a->m_x + a->m_y * a->m_y + a->m_z * a->m_z), lb = Math.Sqrt(b->m_x * b->m_x + b->m_y * b->m_y + b->m_z * b->m_z);
        return (a->m_x * b->m_x + a->m_y * b->m_y + a->m_z * b->m_z) / (la * lb);
    }

    /// <summary>
    /// The cosine of the vectors' angle is within the tolerance of 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GmVectorIsSameDirection(CGmVector* p0, CGmVector* p1, double p2) => cosine(p0, p1) >= 1 - p2;

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmPointDistanceTo(CGmPoint* p0, CGmPlane* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPointArray* GmPointArrayInit(CGmPointArray* p0, CGmPointArray* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayGetMinMax(CGmPointArray* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayGetEnds(CGmPointArray* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPlaneProjectPoint(CGmPlane* p0, CGmPoint* p1, CGmPoint* p2);

    /// <summary>
    /// The world's coordinates of the point given in the coordinate system, in place.
    /// </summary>
    internal static unsafe void GmPointFromCoordSystem(CGmPoint* p0, CGmCoordSystem* p1) {
        // Maps local coordinates back to world ones as origin plus x times the x axis plus y times
        // the y axis plus z times the z axis. With the system from the GmPointToCoordSystem
        // example, (2,0,0) gives (1,0,0) + 2*(0,1,0) = (1,2,0).
        double x = p0->m_x, y = p0->m_y, z = p0->m_z;
        GmPointInit(p0, p1->m_origin.m_x + x * p1->m_xAxis.m_x + y * p1->m_yAxis.m_x + z * p1->m_zAxis.m_x,
            p1->m_origin.m_y + x * p1->m_xAxis.m_y + y * p1->m_yAxis.m_y + z * p1->m_zAxis.m_y, p1->m_origin.m_z + x * p1->m_xAxis.m_z + y * p1->m_yAxis.m_z + z * p1->m_zAxis.m_z);
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GmPointArrayIndexOf(CGmPointArray* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmLineIntersectPlane(CGmLine* p0, CGmPlane* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPoint* GmPointArrayItem(CGmPointArray* p0, CGmPoint* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPlane* GmPlaneInit(CGmPlane* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmPointArrayToCoordSystem(CGmPointArray* p0, CGmCoordSystem* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPointArray* GmPointArrayConcat(CGmPointArray* p0, CGmPointArray* p1);

    /// <summary>
    /// The coordinate system at the point with the x and y directions given (made unit), z across them.
    /// </summary>
    internal static unsafe void GmCoordSystemSet(CGmCoordSystem* p0, CGmPoint* p1, CGmVector* p2, CGmVector* p3) {
        // Divides each given direction by its own length, so a zero vector yields NaN components.
        // The y direction is not made perpendicular to x, and z is their cross product, so z has
        // unit length only when x and y are perpendicular. Example: x (2,0,0) and y (0,3,0) give
        // axes (1,0,0), (0,1,0) and z (0,0,1).
        double lx = Math.Sqrt(p2->m_x * p2->m_x + p2->m_y * p2->m_y + p2->m_z * p2->m_z), ly = Math.Sqrt(p3->m_x * p3->m_x + p3->m_y * p3->m_y + p3->m_z * p3->m_z);
        // The origin is copied by value, so later changes to *p1 do not move the system.
        p0->m_origin = *p1;
        GmVectorInit(&p0->m_xAxis, p2->m_x / lx, p2->m_y / lx, p2->m_z / lx);
        GmVectorInit(&p0->m_yAxis, p3->m_x / ly, p3->m_y / ly, p3->m_z / ly);
        // Cross product x × y written out by component; for x (1,0,0) and y (0,1,0) this gives
        // (0*0-0*1, 0*0-1*0, 1*1-0*0) = (0,0,1), a right-handed system.
        GmVectorInit(&p0->m_zAxis, p0->m_xAxis.m_y * p0->m_yAxis.m_z - p0->m_xAxis.m_z * p0->m_yAxis.m_y, p0->m_xAxis.m_z * p0->m_yAxis.m_x - p0->m_xAxis.m_x * p0->m_yAxis.m_z,
            p0->m_xAxis.m_x * p0->m_yAxis.m_y - p0->m_xAxis.m_y * p0->m_yAxis.m_x);
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmVectorNormalize(CGmVector* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArraySetAt(CGmPointArray* p0, int p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayEquals(CGmPointArray* p0, CGmPointArray* p1);

    /// <summary>
    /// The cosine of the vectors' angle is within the tolerance of 1 or -1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GmVectorIsParallel(CGmVector* p0, CGmVector* p1, double p2) => Math.Abs(cosine(p0, p1)) >= 1 - p2;

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayGetNormal(CGmPointArray* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmVectorReverse(CGmVector* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmPointArray* GmPointArrayMerge(CGmPointArray* p0, CGmPointArray* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmVector* GmVectorNormalized(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmVectorIsPerpendicular(CGmVector* p0, CGmVector* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmCoordSystemSetAxes(CGmCoordSystem* p0, CGmPoint* p1, CGmVector* p2, CGmVector* p3, CGmVector* p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmCoordSystem* GmCoordSystemInit(CGmCoordSystem* p0, CGmCoordSystem* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double GmLineSegmentDistanceTo(CGmLineSegment* p0, CGmPoint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmLineSegment* GmLineSegmentInit(CGmLineSegment* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmPointArrayAppend(CGmPointArray* p0, CGmPointArray* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GmLineSet(CGmLine* p0, CGmPoint* p1, CGmVector* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CGmLine* GmLineInit(CGmLine* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool GmLineSegmentGetEnds(CGmLineSegment* p0, CGmPoint* p1, CGmPoint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint _Milliseconds);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* _ExceptionPointers);

    internal static void GetDuctDirections(Duct duct, ref XYZ WidthDir, ref XYZ HeightDir) {
        // Reads only the first connector the iterator yields and takes its coordinate system's
        // BasisX and BasisY as width and height directions. With no connectors both ref arguments
        // keep whatever the caller passed in.
        ConnectorSetIterator connectorSetIterator = duct.ConnectorManager.Connectors.ForwardIterator();
        if (connectorSetIterator.MoveNext()) {
            Connector connector = (Connector)connectorSetIterator.Current;
            WidthDir = connector.CoordinateSystem.BasisX;
            HeightDir = connector.CoordinateSystem.BasisY;
        }
    }

    internal static void GetCableTrayDirections(CableTray cableTray, ref XYZ WidthDir, ref XYZ HeightDir) {
        // Same first-connector rule as GetDuctDirections, applied to cable trays.
        ConnectorSetIterator connectorSetIterator = cableTray.ConnectorManager.Connectors.ForwardIterator();
        if (connectorSetIterator.MoveNext()) {
            Connector connector = (Connector)connectorSetIterator.Current;
            WidthDir = connector.CoordinateSystem.BasisX;
            HeightDir = connector.CoordinateSystem.BasisY;
        }
    }

    internal static void GetFabricationPartDirections(FabricationPart fpart, ref XYZ WidthDir, ref XYZ HeightDir) {
        // Same first-connector rule as GetDuctDirections, applied to fabrication parts.
        ConnectorSetIterator connectorSetIterator = fpart.ConnectorManager.Connectors.ForwardIterator();
        if (connectorSetIterator.MoveNext()) {
            Connector connector = (Connector)connectorSetIterator.Current;
            WidthDir = connector.CoordinateSystem.BasisX;
            HeightDir = connector.CoordinateSystem.BasisY;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetEndConnectors(Element pEle, ConnectorSet retConnectors) {
        // The set is cleared first, so on every path the caller sees only this element's end
        // connectors.
        retConnectors.Clear();
        ConnectorSet connectorSet = null;
        // Exact type match: a class derived from FamilyInstance would not pass, and pipes, ducts
        // and other curve elements leave the set empty. Every path returns true, including those
        // that add nothing.
        if (pEle.GetType() == typeof(FamilyInstance)) {
            FamilyInstance familyInstance = (FamilyInstance)pEle;
            if (familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null) {
                connectorSet = familyInstance.MEPModel.ConnectorManager.Connectors;
            }
        }
        if (connectorSet == null) {
            return true;
        }
        foreach (Connector item in connectorSet) {
            // Keeps only connectors of type End and skips curve and other connector kinds.
            if (item.ConnectorType == ConnectorType.End) {
                retConnectors.Insert(item);
            }
        }
        return true;
    }

    internal static ConnectorSet GetConnectors(Element elem) {
        ConnectorSet connectorSet = null;

        // Each branch tests the exact runtime type, and FamilyInstance connectors come through
        // MEPModel rather than directly from the element. Any other type, or a missing
        // ConnectorManager, leaves the result null, so callers must check for null before
        // iterating.
        if (elem.GetType() == typeof(Pipe)) {
            Pipe pipe = elem as Pipe;
            if (pipe.ConnectorManager != null) {
                connectorSet = pipe.ConnectorManager.Connectors;
            }
        } else if (elem.GetType() == typeof(Duct)) {
            Duct duct = elem as Duct;
            if (duct.ConnectorManager != null) {
                connectorSet = duct.ConnectorManager.Connectors;
            }
        } else if (elem.GetType() == typeof(CableTray)) {
            CableTray cableTray = elem as CableTray;
            if (cableTray.ConnectorManager != null) {
                connectorSet = cableTray.ConnectorManager.Connectors;
            }
        } else if (elem.GetType() == typeof(Conduit)) {
            Conduit conduit = elem as Conduit;
            if (conduit.ConnectorManager != null) {
                connectorSet = conduit.ConnectorManager.Connectors;
            }
        } else if (elem.GetType() == typeof(FabricationPart)) {
            FabricationPart fabpart = elem as FabricationPart;
            if (fabpart.ConnectorManager != null) {
                connectorSet = fabpart.ConnectorManager.Connectors;
            }
        } else if (elem.GetType() == typeof(FamilyInstance)) {
            FamilyInstance instance = elem as FamilyInstance;
            if (instance.MEPModel != null && instance.MEPModel.ConnectorManager != null) {
                connectorSet = instance.MEPModel.ConnectorManager.Connectors;
            }
        }

        return connectorSet;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetEdgeEndPoints(Edge edge, Transform transform, ref XYZ first, ref XYZ second) {
        // Tessellate turns the edge into a polyline and the first two points are taken. For a
        // straight edge these are its two ends; a curved edge tessellates into more points, so the
        // second is only the next sample along it. When a transform is given it maps both points.
        IList<XYZ> list = edge.Tessellate();
        if (transform != null) {
            first = ConvertUtility.TransformPoint(list[0], transform);
            second = ConvertUtility.TransformPoint(list[1], transform);
        } else {
            first = list[0];
            second = list[1];
        }
        // Returns true whenever it gets here; an edge with fewer than two tessellated points makes
        // the indexer throw instead.
        return true;
    }

    internal static XYZ GetFaceNormal(PlanarFace face) {
        return face.FaceNormal;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFaceInDirection(CGmVector* faceNormal, CGmVector* gmRefVec, DirectionWithPipeRel dirWithPipeRel) {
        // Tolerance 0.01 applies to the cosine: parallel means |cos| ≥ 0.99, within about 8.1
        // degrees of the reference or its opposite; same direction means cos ≥ 0.99; perpendicular
        // means |cos| ≤ 0.01, within about 0.57 degrees of a right angle. EXTEND_UP accepts a
        // normal parallel either way.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_EXTEND_UP) {
            if (GmVectorIsParallel(faceNormal, gmRefVec, 0.01)) {
                return true;
            }
            return false;
        }
        // EXTEND_DOWN is the complement of EXTEND_UP: any normal not parallel to the reference
        // passes.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_EXTEND_DOWN) {
            if (GmVectorIsParallel(faceNormal, gmRefVec, 0.01)) {
                return false;
            }
            return true;
        }
        // EXTEND_LEFT needs the same direction, so a normal opposite to the reference fails here
        // although it would pass EXTEND_UP.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_EXTEND_LEFT) {
            if (GmVectorIsSameDirection(faceNormal, gmRefVec, 0.01)) {
                return true;
            }
            return false;
        }
        // EXTEND_RIGHT takes everything that is not the same direction, including the opposite
        // direction and all oblique normals.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_EXTEND_RIGHT) {
            if (!GmVectorIsSameDirection(faceNormal, gmRefVec, 0.01)) {
                return true;
            }
            return false;
        }
        // EXTEND_BOTH needs a parallel normal that is not also perpendicular; at tolerance 0.01
        // the two tests cannot both hold, so the result equals the parallel test.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_EXTEND_BOTH) {
            if (!GmVectorIsParallel(faceNormal, gmRefVec, 0.01)) {
                return false;
            }
            if (!GmVectorIsPerpendicular(faceNormal, gmRefVec, 0.01)) {
                return true;
            }
            return false;
        }
        // DIRECTION_VERTICALTO rejects normals not perpendicular to the reference; every other
        // direction value, and a perpendicular normal here, falls through to true.
        if (dirWithPipeRel == DirectionWithPipeRel.DIRECTION_VERTICALTO && !GmVectorIsPerpendicular(faceNormal, gmRefVec, 0.01)) {
            return false;
        }
        return true;
    }

    internal static double GetMaxThickness(SHInstance shCur) {
        Dictionary<string, double> allParameters = shCur.GetAllParameters();

        // Result is the largest of six predefined thickness parameters found on the instance,
        // never below 0.05. Example: pCTH1 = 0.02 and pSTH1 = 0.1 give 0.1; an instance with none
        // of them gives 0.05. Parameters absent from the dictionary are skipped rather than read
        // as zero.
        double num = 0.05;
        List<string> list = new List<string>();
        list.Add(SHPredefinedParam.pCTH1);
        list.Add(SHPredefinedParam.pCFT1);
        list.Add(SHPredefinedParam.pSTH1);
        list.Add(SHPredefinedParam.pLTH1);
        list.Add(SHPredefinedParam.pITH1);
        list.Add(SHPredefinedParam.pIFT1);
        foreach (string item in list) {
            if (allParameters.ContainsKey(item)) {
                num = Math.Max(num, allParameters[item]);
            }
        }

        return num;
    }

    /// <summary>
    /// All three tolerances equal the 1e-9 used by IsZero, IsEqual, Compare and ComparePoints,
    /// which write the literal directly rather than calling these.
    /// </summary>
    internal static double GetOpeningInRackTolerance() {
        return 1E-09;
    }

    internal static double GetOpeningInRackThicknessTolerance() {
        return 1E-09;
    }

    internal static double GetDoubleTolerance() {
        return 1E-09;
    }

    /// <summary>
    /// Strict comparison: a value exactly equal to the tolerance is not zero, so IsZero(1e-9, 1e-9)
    /// is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsZero(double a, double tolerance) => tolerance > Math.Abs(a);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsZero(double a) {
        return 1E-09 > Math.Abs(a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsEqual(double a, double b) {
        // Uses the absolute, not relative, difference: 1e12 and 1e12 + 1e-4 count as different,
        // while 1e-10 and -1e-10 count as equal.
        return 1E-09 > Math.Abs(b - a);
    }

    internal static int Compare(double a, double b) {
        // Returns 0 within 1e-9, otherwise -1 when a < b and 1 when a > b. Example: Compare(1, 1 +
        // 5e-10) is 0, Compare(1, 2) is -1, Compare(2, 1) is 1. NaN input is never within
        // tolerance and never less, so it yields 1.
        return (!(1E-09 > Math.Abs(b - a))) ? ((!(a < b)) ? 1 : (-1)) : 0;
    }

    internal static int ComparePoints(XYZ p, XYZ q) {
        // Orders points by X, then Y, then Z, each with the 1e-9 tolerance, and gives the sign of
        // p minus q. Example: p (0,1,0) and q (0,2,5) have equal X and p.Y < q.Y, so the result is
        // -1 before Z is looked at.
        double x = q.X;
        double x2 = p.X;
        if (!(1E-09 > Math.Abs(x - x2))) {
            return (!(x2 < x)) ? 1 : (-1);
        }
        double y = q.Y;
        double y2 = p.Y;
        if (!(1E-09 > Math.Abs(y - y2))) {
            return (!(y2 < y)) ? 1 : (-1);
        }
        double z = q.Z;
        double z2 = p.Z;
        if (!(1E-09 > Math.Abs(z - z2))) {
            return (!(z2 < z)) ? 1 : (-1);
        }
        return 0;
    }

    internal static Family LoadFamily(RvtDBDocument docFamily, RvtDBDocument doc) {
        string pathName = docFamily.PathName;
        bool flag = false;
        // When the family document's path has no file on disk, an empty file is written there
        // before loading and deleted afterwards; flag records that this call made it, so a file
        // already at the path is never removed. A failure to create the file is ignored and
        // loading goes ahead.
        if (!System.IO.File.Exists(pathName)) {
            try {
                new System.IO.StreamWriter(pathName, append: false).Close();
                flag = true;
            } catch (Exception) {
            }
        }
        FamilyLoadOpts iFamilyLoadOptions = new FamilyLoadOpts();
        // FamilyLoadOpts is the IFamilyLoadOptions implementation that decides how a clash with a
        // family already in doc is handled.
        Family result = docFamily.LoadFamily(doc, iFamilyLoadOptions);
        if (flag && System.IO.File.Exists(pathName)) {
            System.IO.File.Delete(pathName);
        }

        return result;
    }

    internal static unsafe CGmVector* GetMEPNormal(CGmVector* a, MEPModelData mep) {
        // Copies the normal's components into the caller's vector without normalizing it and
        // returns the same pointer.
        Vector3D mEPNormal = mep.GetMEPNormal();
        GmVectorInit(a, mEPNormal.X, mEPNormal.Y, mEPNormal.Z);
        return a;
    }

    internal static void CollectRelatedElements(SHInstance sh, ref Dictionary<string, SHInstance> uniqueId2Instance, ref Dictionary<long, string> eleId2uniqueId, ref Dictionary<long, Line3D> eleId2MEPLocationCurve, ref Dictionary<long, Line3D> eleID2FittingLocationCurve, RvtDBDocument curDoc) {
        List<XYZ> list = null;
        // Fills the id maps from the instance's MEP relationships: every related element still
        // found in curDoc gets an id-to-UniqueId entry and at most one location line.
        // Relationships whose element no longer resolves are skipped.
        foreach (SHRelationShipWithMEP item in sh.InstanceData.getRelationshipWithMep()) {
            Element elementById = curDoc.GetElement(item.NotifyID());
            if (elementById == null) {
                continue;
            }
            // Keys are the numeric element id from ElemId.GetValue; the ContainsKey checks let
            // several instances share the same dictionaries without duplicate-key exceptions.
            long persistentIdValue = ElemId.GetValue(elementById.Id);
            if (!eleId2uniqueId.ContainsKey(persistentIdValue)) {
                eleId2uniqueId.Add(persistentIdValue, elementById.UniqueId);
            }

            // A location line is recorded once per element: straight LocationCurve lines go to the
            // MEP map, and a curved location curve adds nothing.
            if (!eleId2MEPLocationCurve.ContainsKey(persistentIdValue)) {
                if (elementById.Location is LocationCurve locationCurve) {
                    if (locationCurve.Curve is Autodesk.Revit.DB.Line line) {
                        eleId2MEPLocationCurve.Add(persistentIdValue, new Line3D(ConvertUtility.ConvertPoint3D(line.GetEndPoint(0)), ConvertUtility.ConvertPoint3D(line.GetEndPoint(1))));
                    }
                } else if (elementById is FamilyInstance familyInstance && familyInstance.MEPModel is MechanicalFitting fitting && familyInstance.MEPModel != null && (fitting.PartType == PartType.Transition || fitting.PartType == PartType.Offset)) {
                    // Only transition and offset mechanical fittings qualify, and only when they
                    // report exactly two connector points; their line runs from the first point to
                    // the second and goes to the fitting map.
                    list = new List<XYZ>();
                    SHRevitCommon.GetConnectorPtList(familyInstance, ref list);
                    if (list.Count == 2) {
                        Point3D p = ConvertUtility.ConvertPoint3D(list[1]);
                        Line3D value = new Line3D(ConvertUtility.ConvertPoint3D(list[0]), p);
                        if (!eleID2FittingLocationCurve.ContainsKey(ElemId.GetValue(elementById.Id))) {
                            eleID2FittingLocationCurve.Add(persistentIdValue, value);
                        }
                    }
                }
            }
        }
        // Structure relationships add only the id-to-UniqueId entry; no geometry is collected for
        // them.
        foreach (SHRelationshipWithStructure item2 in sh.InstanceData.getRelationshipWithStructure()) {
            Element elementById2 = curDoc.GetElement(item2.NotifyID());
            if (elementById2 != null) {
                long persistentIdValue2 = ElemId.GetValue(elementById2.Id);
                if (!eleId2uniqueId.ContainsKey(persistentIdValue2)) {
                    eleId2uniqueId.Add(persistentIdValue2, elementById2.UniqueId);
                }
            }
        }

    }

    internal static Line3D GetLocationLine(Element ele) {
        List<XYZ> list = null;
        // Same rules as in CollectRelatedElements, returning the line instead of storing it: a
        // straight location curve, else a two-connector transition or offset fitting, else null. A
        // curved location curve also yields null.
        if (!(ele.Location is LocationCurve locationCurve)) {
            Line3D result = null;
            if (ele is FamilyInstance familyInstance && familyInstance.MEPModel is MechanicalFitting fitting && familyInstance.MEPModel != null && (fitting.PartType == PartType.Transition || fitting.PartType == PartType.Offset)) {
                list = new List<XYZ>();
                SHRevitCommon.GetConnectorPtList(familyInstance, ref list);
                if (list.Count == 2) {
                    Point3D p = ConvertUtility.ConvertPoint3D(list[1]);
                    result = new Line3D(ConvertUtility.ConvertPoint3D(list[0]), p);
                }
            }
            return result;
        }

        if (!(locationCurve.Curve is Autodesk.Revit.DB.Line line)) {
            return null;
        }

        return new Line3D(ConvertUtility.ConvertPoint3D(line.GetEndPoint(0)), ConvertUtility.ConvertPoint3D(line.GetEndPoint(1)));
    }

    /// <summary>
    /// Compares the vectors component-wise, with tolerance 0.0001, against the other vector and its
    /// negation, so it detects parallels only for vectors of equal length, normally unit vectors.
    /// (0,0,2) and (0,0,1) are not parallel here, while IsParallelByAngle accepts them.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsParallel(XYZ vec1, XYZ vec2) => vec1.IsAlmostEqualTo(vec2, 0.0001) || vec1.IsAlmostEqualTo(-vec2, 0.0001);

    /// <summary>
    /// Absolute dot product below 0.0001; because the dot scales with both lengths, the angle this
    /// allows shrinks as the vectors get longer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsPerpendicular(XYZ vec1, XYZ vec2) => Math.Abs(vec1.Z * vec2.Z + (vec1.Y * vec2.Y + vec1.X * vec2.X)) < 0.0001;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetPipingSystemType(RvtDBDocument doc, IFCExchangerData.PipeSegment pipe, ref PipingSystemType pst) {
        // Takes the first piping system type whose name matches the segment's system type name,
        // ignoring case. When none matches, a new type with domestic cold water classification is
        // created under that name.
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(PipingSystemType));
        string b = pipe.MEPSystemType.Name;
        foreach (Element item in filteredElementCollector) {
            if (string.Compare(item.Name, b, ignoreCase: true) == 0) {
                pst = item as PipingSystemType;
                break;
            }
        }

        // The test is on pst itself, so a non-null value the caller passed in is kept when no name
        // matches.
        if (pst == null) {
            PipingSystemType pipingSystemType2 = pst = PipingSystemType.Create(doc, MEPSystemClassification.DomesticColdWater, b);
            if (pipingSystemType2 == null) {
                return false;
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetLevel(RvtDBDocument doc, IFCExchangerData.FlowSegment mep, ref RvtLevel lev) {
        // The level elevation is converted with ConvertInchValue before use. Only the
        // case-insensitive name decides which existing level is reused, so a level of the same
        // name at another elevation is taken as it is.
        double elevation = ConvertUtility.ConvertInchValue(mep.Level.Elevation);
        string b = mep.Level.Name;
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(RvtLevel));
        foreach (Element item in filteredElementCollector) {
            if (item is RvtLevel level && string.Compare(item.Name, b, ignoreCase: true) == 0) {
                lev = level;
                break;
            }
        }
        if (lev == null) {
            lev = RvtLevel.Create(doc, elevation);
            lev.Name = b;
            if (lev == null) {
                return false;
            }
        }
        return true;
    }

    internal static void AddSegmentSize(ref Segment segment, double size) {
        // Builds a size whose nominal and outer diameters both equal size and whose inner diameter
        // is 90 percent of it, flagged for size lists and for sizing; size 0.5 gives inner 0.45.
        // Any exception from AddSize is swallowed, leaving the segment as it was.
        MEPSize mEPSize = new MEPSize(size, size * 0.9, size, true, true);
        try {
            segment.AddSize(mEPSize);
        } catch (Exception) {
        }
    }

    internal static void ReadFlowSegmentParameters(Element oldMEP, ref IFCExchangerData.FlowSegment flowSeg) {
        // Scans parameters by definition name, copying the spatial container into the level name
        // and the duct or water insulation name and thickness. num counts matches, not distinct
        // fields, and the scan stops at three; with no match the segment keeps its earlier values.
        int num = 0;
        foreach (Parameter parameter in oldMEP.Parameters) {
            if (parameter.Definition.Name == "IfcSpatialContainer") {
                flowSeg.Level.Name = parameter.AsString();
                num++;
            } else if (parameter.Definition.Name == "Insulation(BelviLix Pset_Duct)" || parameter.Definition.Name == "Insulation(BelviLix Pset_Water)") {
                flowSeg.InsulationName = parameter.AsString();
                num++;
            } else if (parameter.Definition.Name == "Insulation_thickness_mm(BelviLix Pset_Duct)" || parameter.Definition.Name == "Insulation_thickness_mm(BelviLix Pset_Water)") {
                flowSeg.InsulationThickness = parameter.AsDouble();
                num++;
            }
            if (num == 3) {
                break;
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetMechanicalSystemType(RvtDBDocument doc, IFCExchangerData.DuctSegment duct, ref MechanicalSystemType mst) {
        // Same find-or-create rule as GetPipingSystemType, creating a supply air system type when
        // no name matches.
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(MechanicalSystemType));
        string b = duct.MEPSystemType.Name;
        foreach (Element item in filteredElementCollector) {
            if (string.Compare(item.Name, b, ignoreCase: true) == 0) {
                mst = item as MechanicalSystemType;
                break;
            }
        }

        if (mst == null) {
            MechanicalSystemType mechanicalSystemType2 = mst = MechanicalSystemType.Create(doc, MEPSystemClassification.SupplyAir, b);
            if (mechanicalSystemType2 == null) {
                return false;
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCableTrayType(RvtDBDocument doc, IFCExchangerData.CabletraySegment cable, ref CableTrayType cableType) {
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfCategory(BuiltInCategory.OST_CableTray);
        filteredElementCollector.OfClass(typeof(CableTrayType));
        // Three fallbacks, each tried only when the previous one leaves cableType null: an
        // existing type named "IFC Cable Tray Type", then a duplicate of "Ladder Cable Tray" under
        // that name, then a duplicate of the first cable tray type found. It returns false only
        // when the last step gives nothing, as in a document with no cable tray types.
        string text = "IFC Cable Tray Type";
        foreach (Element item in filteredElementCollector) {
            if (string.Compare(item.Name, text, ignoreCase: true) == 0) {
                cableType = item as CableTrayType;
                break;
            }
        }

        if (cableType == null) {
            foreach (Element item2 in filteredElementCollector) {
                if (string.Compare(item2.Name, "Ladder Cable Tray", ignoreCase: true) == 0) {
                    cableType = ((ElementType)item2).Duplicate(text) as CableTrayType;
                    break;
                }
            }

            if (cableType == null) {
                // The loop body breaks after its first pass, so this duplicates whichever type the
                // collector yields first.
                foreach (Element item3 in filteredElementCollector) {
                    cableType = ((ElementType)item3).Duplicate(text) as CableTrayType;
                    break;
                }

                if (cableType == null) {
                    return false;
                }
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetBoxDimensions(IFCExchangerData.Box3D box3d, XYZ normal, ref double length) {
        // Picks the box extent along whichever box axis is parallel to the normal, testing x, then
        // y, then z; Length pairs with AxisX, Width with AxisY and Height with AxisZ. A normal
        // parallel to none of them returns false.
        XYZ val = new XYZ(box3d.AxisX.X, box3d.AxisX.Y, box3d.AxisX.Z);
        XYZ val2 = new XYZ(box3d.AxisY.X, box3d.AxisY.Y, box3d.AxisY.Z);
        XYZ val3 = new XYZ(box3d.AxisZ.X, box3d.AxisZ.Y, box3d.AxisZ.Z);
        if (IsParallel(normal, val)) {
            length = box3d.Length;
        } else if (IsParallel(normal, val2)) {
            length = box3d.Width;
        } else {
            if (!IsParallel(normal, val3)) {
                return false;
            }
            length = box3d.Height;
        }
        // Also false when the chosen extent, converted by ConvertMetricValue, is below 3.0; length
        // has already been written in that case.
        if (ConvertUtility.ConvertMetricValue(length) < 3.0) {
            return false;
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetBoxDimensions(IFCExchangerData.Box3D box3d, List<XYZ> normals, [MarshalAs(UnmanagedType.U1)] bool sixFaceFlag, ref double length, ref double width, ref double height, ref XYZ lengthDir, ref XYZ widthDir, ref XYZ heightDir, ref XYZ firstNormal, ref XYZ secondNormal) {
        XYZ val = new XYZ(box3d.AxisX.X, box3d.AxisX.Y, box3d.AxisX.Z);
        XYZ val2 = new XYZ(box3d.AxisY.X, box3d.AxisY.Y, box3d.AxisY.Z);
        XYZ val3 = new XYZ(box3d.AxisZ.X, box3d.AxisZ.Y, box3d.AxisZ.Z);
        // Exactly two normals are required, even though the sixFaceFlag branch does not read them.
        if (normals.Count != 2) {
            return false;
        }
        // With sixFaceFlag the box axes are taken as they are: length along AxisX, width along
        // AxisY, height along AxisZ, with the X and Y axes returned as the two normals.
        if (sixFaceFlag) {
            firstNormal = val;
            secondNormal = val2;
            length = box3d.Length;
            width = box3d.Width;
            height = box3d.Height;
            lengthDir = val;
            widthDir = val2;
            heightDir = val3;
        } else {
            // The cross product of the two face normals runs along the line where those faces
            // meet; normalized, it becomes firstNormal and chooses the length axis. Example:
            // normals (1,0,0) and (0,1,0) give (0,0,1); if AxisZ is (0,0,1), the third branch
            // makes length the box Height, width its Length and height its Width.
            XYZ val4 = normals[0].CrossProduct(normals[1]);
            firstNormal = val4;
            val4 = val4.Normalize();
            firstNormal = val4;
            if (IsParallel(val4, val)) {
                length = box3d.Length;
                width = box3d.Width;
                height = box3d.Height;
                lengthDir = val;
                widthDir = val2;
                heightDir = val3;
                secondNormal = val2;
            } else if (IsParallel(firstNormal, val2)) {
                length = box3d.Width;
                width = box3d.Length;
                height = box3d.Height;
                lengthDir = val2;
                widthDir = val;
                heightDir = val3;
                secondNormal = val;
            } else {
                // A cross product parallel to no box axis returns false before any extent is set.
                if (!IsParallel(firstNormal, val3)) {
                    return false;
                }
                length = box3d.Height;
                width = box3d.Length;
                height = box3d.Width;
                lengthDir = val3;
                widthDir = val;
                heightDir = val2;
                secondNormal = val2;
            }
        }
        // Same 3.0 threshold as the single-normal overload, applied to the length chosen above.
        if (ConvertUtility.ConvertMetricValue(length) < 3.0) {
            return false;
        }
        return true;
    }

    internal static void CollectVertices(Solid solid, ref List<IFCExchangerData.Point3D> vertexs) {
        // Adds every tessellation point of every edge, so shared corners repeat: a box whose
        // twelve edges are straight lines adds 24 points for its 8 corners. Points are appended to
        // the caller's list, which is not cleared.
        EdgeArray edges = solid.Edges;
        foreach (Edge item in edges) {
            IList<XYZ> list = item.Tessellate();
            foreach (XYZ val in list) {
                IFCExchangerData.Point3D point = new IFCExchangerData.Point3D(val.X, val.Y, val.Z);
                vertexs.Add(point);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetCylinderInfo(Solid solid, ref XYZ dir, ref double diamerter, ref List<XYZ> normals) {
        // Walks the faces once. Planar faces add their normal until two non-parallel normals are
        // held, which ends the walk. The first cylindrical face sets the axis direction and, from
        // the first arc on its edge loops, the diameter, and also ends the walk. Returns true only
        // when a cylindrical face was reached, so two non-parallel planar faces met earlier end it
        // with false.
        FaceArray faces = solid.Faces;
        bool result = false;
        foreach (Face face in faces) {
            if (!(face.GetType() == typeof(PlanarFace))) {
                if (!(face.GetType() == typeof(CylindricalFace))) {
                    continue;
                }
                result = true;
                CylindricalFace cylindricalFace = (CylindricalFace)face;
                dir = cylindricalFace.Axis;
                foreach (EdgeArray val in face.EdgeLoops) {
                    bool flag = false;
                    foreach (Edge edge in val) {
                        Curve curve = edge.AsCurve();
                        if (curve.GetType() == typeof(Arc)) {
                            Arc arc = (Arc)curve;
                            // Diameter is twice the arc radius; if no edge of the cylindrical face
                            // is an Arc, diamerter keeps the caller's value while the result is
                            // still true.
                            diamerter = arc.Radius * 2.0;
                            flag = true;
                            break;
                        }
                    }
                    if (flag) {
                        break;
                    }
                }
                break;
            }
            PlanarFace val2 = (PlanarFace)face;
            XYZ item = val2.FaceNormal;
            // The first planar normal is stored, and a later one is added only if it is not
            // parallel to it, so opposite faces of the same pair do not count twice.
            if (normals.Count == 0) {
                normals.Add(item);
            } else if (!IsParallel(item, normals[0])) {
                normals.Add(item);
                break;
            }
        }
        return result;
    }

    internal static void GetPlanarNormals(Solid solid, ref XYZ dir, ref List<XYZ> normals) {
        FaceArray faces = solid.Faces;
        // Same normal collection as in GetCylinderInfo without the cylinder check: it appends to
        // the caller's list and stops after adding one normal not parallel to the list's first
        // entry.
        foreach (Face face in faces) {
            if (face.GetType() == typeof(PlanarFace)) {
                PlanarFace planarFace = (PlanarFace)face;
                XYZ item = planarFace.FaceNormal;
                if (normals.Count == 0) {
                    normals.Add(item);
                } else if (!IsParallel(item, normals[0])) {
                    normals.Add(item);
                    break;
                }
            }
        }
    }

    internal static void ScaleBox(ref IFCExchangerData.Box3D box3d, double scale) {
        // Scales the three extents and the center point only; the axes are directions and stay as
        // they are, so scaling by 10 and then by 0.1 restores the box.
        box3d.Length *= scale;
        box3d.Width *= scale;
        box3d.Height *= scale;
        box3d.CenterPoint.X *= scale;
        box3d.CenterPoint.Y *= scale;
        box3d.CenterPoint.Z *= scale;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetTiltBox(List<IFCExchangerData.Point3D> vertexs, ref IFCExchangerData.Box3D box3d) {
        List<IFCExchangerData.Point3D> list = null;
        if (vertexs.Count == 0) {
            return false;
        }
        list = new List<IFCExchangerData.Point3D>();
        foreach (IFCExchangerData.Point3D vertex in vertexs) {
            // Points are scaled by 0.1 before GetTiltBoxInfo and the resulting box by 10
            // afterwards, so the box comes back in the input's units. Example: vertex (100, 50,
            // 20) goes in as (10, 5, 2); a box found with length 3 and center (5,0,0) returns with
            // length 30 and center (50,0,0).
            IFCExchangerData.Point3D item = new IFCExchangerData.Point3D(vertex.X * 0.1, vertex.Y * 0.1, vertex.Z * 0.1);
            list.Add(item);
        }
        if (!IFCExchanger.TiltBoxUtils.GetTiltBoxInfo(ref list, ref box3d)) {
            return false;
        }
        ScaleBox(ref box3d, 10.0);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CreatePipeInsulation(RvtDBDocument doc, IFCExchangerData.FlowSegmentInsulation insulation) {
        // Finds a pipe insulation type by case-insensitive name, else duplicates the first
        // existing type under the insulation's name; a document with no pipe insulation types
        // gives false. The segment id goes through ElemId.Create, and a null id also gives false
        // before anything is created.
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(PipeInsulationType));
        IList<Element> list = filteredElementCollector.ToElements();
        PipeInsulationType pipeInsulationType = null;
        foreach (Element item in list) {
            if (string.Compare(item.Name, insulation.Name, ignoreCase: true) == 0) {
                pipeInsulationType = item as PipeInsulationType;
                break;
            }
        }

        if (pipeInsulationType == null) {
            foreach (Element item2 in list) {
                pipeInsulationType = ((ElementType)item2).Duplicate(insulation.Name) as PipeInsulationType;
                break;
            }

            if (pipeInsulationType == null) {
                return false;
            }
        }
        ElementId elementId = ElemId.Create(insulation.FlowSegmentId);
        if (elementId == null) {
            return false;
        }
        // The thickness is passed on as stored in the insulation record, without conversion.
        PipeInsulation.Create(doc, elementId, pipeInsulationType.Id, insulation.Thickness);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CreateDuctInsulation(RvtDBDocument doc, IFCExchangerData.FlowSegmentInsulation insulation) {
        // Same find-or-duplicate rule as CreatePipeInsulation, for duct insulation types.
        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
        filteredElementCollector.OfClass(typeof(DuctInsulationType));
        IList<Element> list = filteredElementCollector.ToElements();
        DuctInsulationType ductInsulationType = null;
        foreach (Element item in list) {
            if (string.Compare(item.Name, insulation.Name, ignoreCase: true) == 0) {
                ductInsulationType = item as DuctInsulationType;
                break;
            }
        }

        if (ductInsulationType == null) {
            foreach (Element item2 in list) {
                ductInsulationType = ((ElementType)item2).Duplicate(insulation.Name) as DuctInsulationType;
                break;
            }

            if (ductInsulationType == null) {
                return false;
            }
        }
        ElementId elementId = ElemId.Create(insulation.FlowSegmentId);
        if (elementId == null) {
            return false;
        }
        DuctInsulation.Create(doc, elementId, ductInsulationType.Id, insulation.Thickness);
        return true;
    }

    internal static System.Reflection.Assembly ResolveLoadedAssembly(object sender, ResolveEventArgs args) {
        // Matches the requested name exactly against the full names of assemblies already loaded
        // in the current domain and returns the first match; a request whose name differs in
        // version or culture is not matched, and null lets resolution fail as usual.
        System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        for (int i = 0; i < assemblies.Length; i++) {
            System.Reflection.Assembly assembly = assemblies[i];
            if (assembly.FullName == args.Name) {
                return assembly;
            }
        }

        return null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsParallelByAngle(XYZ a, XYZ b) {
        // AngleTo gives 0 to π radians, so the vectors count as parallel within 0.0001 radian of 0
        // or of π. Unlike IsParallel this ignores length, so (0,0,2) and (0,0,-1) pass.
        double num = a.AngleTo(b);

        return 0.0001 > num || Math.Abs(num - Math.PI) < 0.0001;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FindPlanarFaceReference(GeometryElement ge, XYZ normal, ref XYZ pt, ref Reference re) {
        // Returns at the first GeometryInstance met, with whatever its instance geometry yields,
        // so solids and instances after it are not searched. In a solid, the first planar face
        // whose normal is parallel or opposite to normal supplies the face origin and its
        // reference.
        foreach (GeometryObject item in ge) {
            if (item.GetType() == typeof(GeometryInstance)) {
                GeometryInstance geometryInstance = (GeometryInstance)item;
                return FindPlanarFaceReference(geometryInstance.GetInstanceGeometry(), normal, ref pt, ref re);
            } else if (item.GetType() == typeof(Solid)) {
                Solid solid = (Solid)item;
                foreach (Face face in solid.Faces) {
                    if (face.GetType() == typeof(PlanarFace)) {
                        PlanarFace planarFace = (PlanarFace)face;
                        if (IsParallelByAngle(GetFaceNormal(planarFace), normal)) {
                            pt = planarFace.Origin;
                            re = planarFace.Reference;
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FindLineReference(GeometryElement ge, XYZ location, ref Reference @ref) {
        // Matches a line only by its start point, within 0.0001 of location, so a line whose end
        // point lies there is not found. The same first-GeometryInstance rule as
        // FindPlanarFaceReference applies.
        foreach (GeometryObject item in ge) {
            if (item.GetType() == typeof(GeometryInstance)) {
                GeometryInstance geometryInstance = (GeometryInstance)item;
                return FindLineReference(geometryInstance.GetInstanceGeometry(), location, ref @ref);
            } else if (item.GetType() == typeof(global::Autodesk.Revit.DB.Line)) {
                global::Autodesk.Revit.DB.Line line = (global::Autodesk.Revit.DB.Line)item;
                if (line.GetEndPoint(0).DistanceTo(location) < 0.0001) {
                    @ref = line.Reference;
                    return true;
                }
            }
        }

        return false;
    }

    internal static FamilyInstance PickSupportInstance(Selection sel, UIDocument uiDoc, [MarshalAs(UnmanagedType.U1)] bool preSelect, ref Point3D pickedPt) {
        RvtDBDocument document2 = uiDoc.Document;
        // With preSelect the current selection, copied into a list, is searched first, and the
        // first SH instance found is returned with its location point as the picked point. The
        // loop stops at the first element that is not exactly a FamilyInstance, so SH instances
        // selected after it are not seen. Otherwise the user is prompted through the SH filter and
        // the pick's global point becomes pickedPt.
        if (preSelect) {
            ICollection<ElementId> elementIds = sel.GetElementIds();
            if (elementIds.Count >= 1) {
                foreach (ElementId item in new List<ElementId>(elementIds)) {
                    Element element = document2.GetElement(item);
                    if (element.GetType() != typeof(FamilyInstance)) {
                        break;
                    }
                    if (SHSearchUtil.IsSHInstance(element)) {
                        FamilyInstance familyInstance = (FamilyInstance)element;
                        // Both the location point here and the global point below pass through
                        // ConvertMetricValue, so pickedPt has the same units on either path.
                        Point3D point = ConvertUtility.ConvertMetricValue(((LocationPoint)(object)familyInstance.Location).Point);
                        pickedPt = point;
                        return familyInstance;
                    }
                }
            }
        }
        ResourceManager shResourceManager = BelviLixPluginsSHCommonData.SHCommonSettings.SHResourceManager;
        SHFilter shFilter = new SHFilter(document2);
        Reference wrapperReference = SelectionWrapper.PickObject(sel, ObjectType.Element, shFilter, shResourceManager.GetString("INTERACTION_PickSH"), false);
        XYZ globalPoint = wrapperReference.GlobalPoint;
        Point3D point2 = ConvertUtility.ConvertMetricValue(globalPoint);
        pickedPt = point2;
        return (FamilyInstance)document2.GetElement(wrapperReference.ElementId);
    }

    internal static FamilyInstance PickSupportInstance(Selection sel, UIDocument uiDoc, [MarshalAs(UnmanagedType.U1)] bool preSelect, List<string> refShIds, ref Point3D pickedPt) {
        RvtDBDocument document2 = uiDoc.Document;
        if (preSelect) {
            ICollection<ElementId> elementIds = sel.GetElementIds();
            if (elementIds.Count >= 1) {
                foreach (ElementId item in new List<ElementId>(elementIds)) {
                    Element element = document2.GetElement(item);
                    if (element.GetType() != typeof(FamilyInstance)) {
                        break;
                    }
                    if (SHSearchUtil.IsSHInstance(element)) {
                        FamilyInstance familyInstance = (FamilyInstance)element;
                        Point3D point = ConvertUtility.ConvertMetricValue(((LocationPoint)(object)familyInstance.Location).Point);
                        pickedPt = point;
                        return familyInstance;
                    }
                }
            }
        }
        ResourceManager shResourceManager = BelviLixPluginsSHCommonData.SHCommonSettings.SHResourceManager;
        // Same flow as the other overload; refShIds is handed to the SHFilter used by the prompt,
        // and the preselection path does not consult it.
        SHFilter shFilter = new SHFilter(document2, refShIds);
        Reference wrapperReference = SelectionWrapper.PickObject(sel, ObjectType.Element, shFilter, shResourceManager.GetString("INTERACTION_PickSH"), false);
        XYZ globalPoint = wrapperReference.GlobalPoint;
        Point3D point2 = ConvertUtility.ConvertMetricValue(globalPoint);
        pickedPt = point2;
        return (FamilyInstance)document2.GetElement(wrapperReference.ElementId);
    }

    internal static void PickSupportInstances(Selection sel, UIDocument uiDoc, ref List<string> shIds, [MarshalAs(UnmanagedType.U1)] bool preSelect) {
        RvtDBDocument document = uiDoc.Document;
        // Unlike PickSupportInstance, preselection skips elements that are not exactly
        // FamilyInstance and keeps going, adding the UniqueId of every SH instance. The prompt
        // runs only when shIds is still empty, whether it came in empty or preselection found
        // nothing.
        if (preSelect) {
            foreach (ElementId item in sel.GetElementIds()) {
                Element element = document.GetElement(item);
                if (element.GetType() != typeof(FamilyInstance)) {
                    continue;
                }
                if (SHSearchUtil.IsSHInstance(element)) {
                    FamilyInstance familyInstance = (FamilyInstance)element;
                    shIds.Add(familyInstance.UniqueId);
                }
            }
        }
        if (shIds.Count == 0) {
            ResourceManager shResourceManager = BelviLixPluginsSHCommonData.SHCommonSettings.SHResourceManager;
            SHFilter shFilter = new SHFilter(document);
            // Assembly groups are looked up by the document's hash code and passed to the group
            // pick.
            List<List<string>> allAssemblySH = SHInstanceDB.getAllAssemblySH(document.GetHashCode());

            IList<Reference> iList = SelectionWrapper.PickGroupSH(false, uiDoc, shResourceManager.GetString("INTERACTION_PickMultiSHs"), shFilter, allAssemblySH, null, false);
            if (shIds == null) {
                shIds = new List<string>();
            }
            foreach (Reference item2 in iList) {
                string uniqueId = document.GetElement(item2).UniqueId;
                shIds.Add(uniqueId);
            }
        }
    }

    internal static void UpdateMEPData(SHInstance sh, Dictionary<string, Line3D> addedMEPDatas, Dictionary<string, Line3D> modifiedMEPDatas, Dictionary<string, Line3D> deletedMEPDatas) {
        // For each MEP id of the instance other than its reference MEP, a deleted entry wins over
        // a modified one for the same id; ids in neither dictionary are skipped, and addedMEPDatas
        // is only passed along.
        foreach (string allMEPIdsExceptReferenceMEP in sh.GetAllMEPIdsExceptReferenceMEP()) {
            if (deletedMEPDatas.ContainsKey(allMEPIdsExceptReferenceMEP)) {
                Line3D line3D = deletedMEPDatas[allMEPIdsExceptReferenceMEP];
                lb(sh, line3D, allMEPIdsExceptReferenceMEP, addedMEPDatas, modifiedMEPDatas);
            } else if (modifiedMEPDatas.ContainsKey(allMEPIdsExceptReferenceMEP)) {
                Line3D line3D2 = modifiedMEPDatas[allMEPIdsExceptReferenceMEP];
                la(sh, line3D2, allMEPIdsExceptReferenceMEP, addedMEPDatas, modifiedMEPDatas);
            }
        }
    }

    internal static void GetTransformedBounds(BoundingBoxXYZ box, Transform linkTransform, ref XYZ minXYZ, ref XYZ maxXYZ) {
        // Only the min and max corners are transformed and then sorted per axis, so a transform
        // that flips directions still yields min ≤ max. Example: a 180 degree turn about Z maps
        // min (0,0,0) and max (2,1,1) to (0,0,0) and (-2,-1,1), giving min (-2,-1,0) and max
        // (0,0,1). The other six corners are not considered.
        minXYZ = linkTransform.OfPoint(box.Min);
        maxXYZ = linkTransform.OfPoint(box.Max);
        double num = minXYZ.X;
        double num2 = maxXYZ.X;
        if (num > num2) {
            num = maxXYZ.X;
            num2 = minXYZ.X;
        }
        double num3 = minXYZ.Y;
        double num4 = maxXYZ.Y;
        if (num3 > num4) {
            num3 = maxXYZ.Y;
            num4 = minXYZ.Y;
        }
        double num5 = minXYZ.Z;
        double num6 = maxXYZ.Z;
        if (num5 > num6) {
            num5 = maxXYZ.Z;
            num6 = minXYZ.Z;
        }
        minXYZ = new XYZ(num, num3, num5);
        maxXYZ = new XYZ(num2, num4, num6);
    }

    internal static void FindFinishButton(WindowTreeNode inNode, ref WindowTreeNode finishNode) {
        // Depth-first search that stops once finishNode has a nonzero handle. A node matches when
        // its class name contains "#32770", the standard Windows dialog class, and it has exactly
        // three children, all buttons at distinct left positions. The buttons are ordered by left
        // edge and the second from the left is taken; lefts 300, 100, 200 sort to 100, 200, 300,
        // and the button at 200 is chosen.
        if (!(finishNode.Hwnd != IntPtr.Zero)) {
            string text = inNode.WindowClassName.ToUpper();
            if (inNode.Nodes.Count == 3 && text.Contains("#32770")) {
                SortedList<int, WindowTreeNode> sortedList = new SortedList<int, WindowTreeNode>();
                bool allButtons = true;
                foreach (WindowTreeNode node in inNode.Nodes) {
                    string text2 = node.WindowClassName.ToUpper();
                    // A non-button child or two buttons sharing a left edge disqualifies the node,
                    // and the search goes on into its children.
                    if (!text2.Contains("BUTTON") || sortedList.ContainsKey(node.WindowRec.left)) {
                        allButtons = false;
                        break;
                    }
                    sortedList.Add(node.WindowRec.left, node);
                }

                if (allButtons) {
                    int num = 0;
                    foreach (KeyValuePair<int, WindowTreeNode> item in sortedList) {
                        num++;
                        if (num == 2) {
                            finishNode = item.Value;
                            break;
                        }
                    }

                    // A matching node ends the search here without visiting its children.
                    return;
                }
            }
            foreach (WindowTreeNode node in inNode.Nodes) {
                FindFinishButton(node, ref finishNode);
            }
        }
    }

    internal static void FindCancelButton(WindowTreeNode inNode, ref WindowTreeNode cancelNode) {
        // Same search as FindFinishButton, taking the third button from the left, the rightmost of
        // the three.
        if (!(cancelNode.Hwnd != IntPtr.Zero)) {
            string text = inNode.WindowClassName.ToUpper();
            if (inNode.Nodes.Count == 3 && text.Contains("#32770")) {
                SortedList<int, WindowTreeNode> sortedList = new SortedList<int, WindowTreeNode>();
                bool allButtons = true;
                foreach (WindowTreeNode node in inNode.Nodes) {
                    string text2 = node.WindowClassName.ToUpper();
                    if (!text2.Contains("BUTTON") || sortedList.ContainsKey(node.WindowRec.left)) {
                        allButtons = false;
                        break;
                    }
                    sortedList.Add(node.WindowRec.left, node);
                }

                if (allButtons) {
                    int num = 0;
                    foreach (KeyValuePair<int, WindowTreeNode> item in sortedList) {
                        num++;
                        if (num == 3) {
                            cancelNode = item.Value;
                            break;
                        }
                    }

                    return;
                }
            }
            foreach (WindowTreeNode node in inNode.Nodes) {
                FindCancelButton(node, ref cancelNode);
            }
        }
    }

    internal static void ExtendBoundingBox(BoundingBoxXYZ bb, XYZ p) {
        // Grows the box per axis to take in p; a point already inside leaves it unchanged.
        // Example: box (0,0,0)-(1,1,1) and p (2,-1,0.5) give (0,-1,0)-(2,1,1).
        bb.Min = new XYZ(Math.Min(bb.Min.X, p.X), Math.Min(bb.Min.Y, p.Y), Math.Min(bb.Min.Z, p.Z));
        bb.Max = new XYZ(Math.Max(bb.Max.X, p.X), Math.Max(bb.Max.Y, p.Y), Math.Max(bb.Max.Z, p.Z));
    }

    internal static List<global::Autodesk.Revit.DB.Line> GetBoundaryLines(Element ele, RvtDBView view) {
        // Null for a null element or any type other than exactly Room, Space or Area. Geometry is
        // read in the given view with non-visible objects included, and only top-level Line
        // objects are kept; solids and other curve kinds are skipped.
        if (ele == null) {
            return null;
        }
        if (ele.GetType() != typeof(Autodesk.Revit.DB.Architecture.Room) && ele.GetType() != typeof(Autodesk.Revit.DB.Mechanical.Space) && ele.GetType() != typeof(Autodesk.Revit.DB.Area)) {
            return null;
        }
        List<global::Autodesk.Revit.DB.Line> list = new List<global::Autodesk.Revit.DB.Line>();
        global::Autodesk.Revit.DB.Options options = new global::Autodesk.Revit.DB.Options();
        options.View = view;
        options.IncludeNonVisibleObjects = true;
        foreach (GeometryObject item in ele.get_Geometry(options)) {
            if (item is global::Autodesk.Revit.DB.Line line) {
                list.Add(line);
            }
        }

        return list;
    }

    /// <summary>
    /// Multiplies by π/180, so 90 gives about 1.5708.
    /// </summary>
    internal static double DegreesToRadians(double a) => a * 0.017453292519943295;

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException) {
        // Carries both the exception that made loading fail and the one raised afterwards during
        // cleanup.
        throw new ModuleStartup.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage) {
        // Always throws; LanguageSupportInitialize passes the message last stored in the handle
        // slot.
        throw new ModuleStartup.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) {
        throw new ModuleStartup.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler) {
        // RegisterForUnload adds DomainUnload through this.
        ModuleStartup.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Under the Win32 DllMain reason codes, 0 is process detach and 1 process attach, so this
    /// returns false during those two and true for the thread codes above them.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() => __scrt_native_dllmain_reason > 1;

    [SecuritySafeCritical]
    internal static unsafe int EmptyDomainCallback(void* cookie) {
        // Does no work besides the KeepAlive call and reports 0.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when the default-domain part still has to run (its check passes and
    /// isDefaultDomainInitialized is false), or when the native part does (its check passes,
    /// isNativeInitialized is false and native startup is still uninitialized).
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitializationNeeded() => (ls() && !isDefaultDomainInitialized) || (lt() && !isNativeInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_state_uninitialized);

    /// <summary>
    /// Reads isModuleInitialized, a separate field from the moduleInitialized that
    /// ResetModuleInitialized clears.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized() => isModuleInitialized;

    internal static void ResetModuleInitialized() {
        // With moduleInitialized at 0, DomainUnload skips all shutdown work.
        moduleInitialized = 0;
    }

    internal static void ResetUninitializeStarted() {
        uninitializeStarted = 0;
    }

    internal static void ResetInitializationFlag() {
        initializationFlag = false;
    }

    internal static void ResetPerAppDomainProgress() {
        // Each Reset method touches only its own progress field, so they can be applied
        // independently.
        Module1.perAppDomainProgress = ModuleStartup.Progress.NotStarted;
    }

    internal static void ResetNativeProgress() {
        Module1.nativeProgress = ModuleStartup.Progress.NotStarted;
    }

    internal static void ResetVTablesProgress() {
        Module1.vtablesProgress = ModuleStartup.Progress.NotStarted;
    }

    internal static void ResetPerProcessProgress() {
        Module1.perProcessProgress = ModuleStartup.Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultDomain(ModuleStartup.LanguageSupport* a) {
        // The message is stored before the step runs, so a failure in that step is reported with
        // this text by whoever reads the handle, such as LanguageSupportInitialize.
        SetHandleString((GCHandleSlot*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        lw();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RegisterForUnload(ModuleStartup.LanguageSupport* a) {
        // Message stored first for the same reason; then DomainUnload is registered so that
        // unloading the domain runs the shutdown path.
        SetHandleString((GCHandleSlot*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    [SecurityCritical]
    internal static void CallAppExitCallback() {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int DefaultDomainExitCallback(void* cookie) {
        // The exit callback runs first, while the default domain is still marked initialized; the
        // flags are cleared after it.
        _exit_callback();
        isDefaultDomainInitialized = false;
        // The C runtime exit and the reset of the native startup state happen only when isRuntimeInitialized was
        // set; isRuntimeInitialized is cleared afterwards so they cannot run twice.
        if (isRuntimeInitialized) {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_state_uninitialized;
            isRuntimeInitialized = false;
        }
        isNativeInitialized = false;
        return 0;
    }

    [SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void DomainUnload(object A_0, EventArgs A_1) {
        // Runs only for an initialized module, and Exchange lets exactly one caller through: it
        // sets uninitializeStarted to 1, and only the call that saw 0 continues.
        if (moduleInitialized != 0 && Interlocked.Exchange(ref uninitializeStarted, 1) == 0) {
            // The decrement result is taken before the exit callback runs, so only the call that
            // brings domainCount to zero goes on to mn afterwards.
            bool num = Interlocked.Decrement(ref domainCount) == 0;
            CallAppExitCallback();
            if (num) {
                mn();
            }
        }
    }

    [SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void CleanupOnFailure(ModuleStartup.LanguageSupport* a, Exception innerException) {
        // Mirrors DomainUnload: undoes the domainCount increment and runs the app exit callback. mn runs
        // only when the count reaches zero.
        try {
            bool num = Interlocked.Decrement(ref domainCount) == 0;
            CallAppExitCallback();
            if (num) {
                mn();
            }
        } catch (Exception exception) {
            // A failure during cleanup is thrown together with the original exception so both
            // reach the caller; the second catch covers thrown objects that are not Exception.
            ThrowNestedModuleLoadException(innerException, exception);
        } catch {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal static unsafe ModuleStartup.LanguageSupport* LanguageSupportConstruct(ModuleStartup.LanguageSupport* a) {
        // Gives the support struct a fresh GCHandle with no target; SetHandleString later fills it
        // with the current failure message, and LanguageSupportDestruct frees it.
        AllocHandle((GCHandleSlot*)a);
        return a;
    }

    [SecurityCritical]
    internal static unsafe void LanguageSupportDestruct(ModuleStartup.LanguageSupport* a) {
        FreeHandle((GCHandleSlot*)a);
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void LanguageSupportInitialize(ModuleStartup.LanguageSupport* a) {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            // Overall message, replaced by any later step that stores its own.
            SetHandleString((GCHandleSlot*)a, "The C++ module failed to load.\n");
            // The increment sits in a finally block under a constrained region, so it cannot be
            // cut off by a thread abort. The flag therefore says exactly whether domainCount was raised and
            // must be undone.
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                Interlocked.Increment(ref domainCount);
                flag = true;
            }
            // Runs with domainCount already raised, so any failure from here on is undone through
            // CleanupOnFailure.
            mk(a);
        } catch (Exception innerException) {
            // Cleanup runs only if domainCount was incremented; otherwise the decrement in CleanupOnFailure
            // would unbalance the count.
            if (flag) {
                CleanupOnFailure(a, innerException);
            }
            // The thrown exception carries the message last stored in the handle, which names the
            // phase that was running.
            ThrowModuleLoadException(GetHandleString((GCHandleSlot*)a), innerException);
        } catch {
            if (flag) {
                CleanupOnFailure(a, null);
            }
            ThrowModuleLoadException(GetHandleString((GCHandleSlot*)a), null);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe string GetHandleString(GCHandleSlot* a) {
        // The slot holds the GCHandle as an eight-byte integer; rebuilding the GCHandle from it
        // reads the current target, here the failure message.
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)value;
        return (string)gCHandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe GCHandleSlot* SetHandleString(GCHandleSlot* a, string t) {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)value;
        // Replaces the target of the existing handle; no new handle is allocated, so the slot
        // value stays the same.
        gCHandle.Target = t;
        return a;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(GCHandleSlot* a) {
        IntPtr value = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)value;
        // Frees the handle and zeroes the slot so the freed value cannot be used again through
        // this slot.
        gCHandle.Free();
        *(long*)a = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GCHandleSlot* AllocHandle(GCHandleSlot* a) {
        // Allocates a normal handle with a null target and stores its integer value in the slot.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)value;
        return a;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe System.ValueType GetLockHandle() {
        // A null lockHandle means there is no lock object; otherwise the pointer is turned back
        // into a GCHandle and returned boxed.
        if (lockHandle != null) {
            IntPtr value = new IntPtr(lockHandle);
            return (System.ValueType)(object)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockObject(object value) {
        // Clears the stored handle value before SetLock stores the new object.
        lockHandle = null;
        SetLock(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockCreated() => GetLock() != null;

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockReference() {
        // The first reference creates the lock object and restarts the count at 0, and every call
        // then adds one. Two InitializeLock calls leave the count at 2, and the lock is cleared
        // only after two UninitializeLock calls.
        if (!IsLockCreated()) {
            SetLockObject(new object());
            lockReferenceCount = 0;
        }
        lockReferenceCount++;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockReference() {
        // Decrements through ulong with unchecked wraparound. With a count of 1 the result is 0
        // and ClearLock is called. Calling it again at 0 gives -1 and ClearLock is not called.
        lockReferenceCount = unchecked((int)((ulong)lockReferenceCount - 1L));
        if (lockReferenceCount == 0) {
            ClearLock();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock() {
        // Monitor.Enter throws ArgumentNullException when GetLock gives null, so this is for use
        // once the lock exists; TryEnterLock checks first.
        Monitor.Enter(GetLock());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock() {
        Monitor.Exit(GetLock());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool result = false;
        // Enters only when the lock exists and reports whether it did; with no lock it returns
        // false at once instead of throwing.
        if (IsLockCreated()) {
            EnterLock();
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool result = false;
        // Exits only when the lock exists; Monitor.Exit still throws SynchronizationLockException
        // if the calling thread does not hold it.
        if (IsLockCreated()) {
            ExitLock();
            result = true;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock() {
        // Adds a reference, creating the lock if needed, and reports whether a lock object exists
        // afterwards; _initatexit_m and _initatexit_app_domain set up their lists only on true.
        AddLockReference();
        return IsLockCreated();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void UninitializeLock() {
        // Each InitializeLock call needs one matching call here.
        ReleaseLockReference();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m() {
        // result stays 0 when the lock could not be set up, and the exit list is then left
        // untouched.
        bool flag = true;
        int result = 0;
        if (InitializeLock() == flag) {
            // 256 bytes hold 32 eight-byte entries, which matches exitListSize = 32. The begin pointer is
            // stored encoded, and the end pointer starts equal to it, meaning the list is empty.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            exitListBegin = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            exitListEnd = exitListBegin;
            exitListSize = 32uL;
            result = 1;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain() {
        bool flag = true;
        if (InitializeLock() == flag) {
            // Same layout as in _initatexit_m: 256 bytes for 32 entries, an encoded begin pointer,
            // and an end equal to the begin for an empty list.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        // Returns 1 even when the lock step fails and the list is not set up.
        return 1;
    }

    /// <summary>
    /// Module of the ModuleStartup.ThisModule type, the module this code belongs to;
    /// ResolveMethodPointer resolves tokens against it.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() => typeof(ModuleStartup.ThisModule).Module.ModuleHandle;

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        // The pointer value is taken as a method metadata token, truncated to 32 bits, resolved in
        // this module, and replaced by the entry point of that method.
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
