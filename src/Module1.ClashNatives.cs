/*
 * Declares native routines as extern methods of Module1 whose bodies are unmanaged code, so each
 * call runs the native function directly. Every parameter and result is a pointer, an integer or a
 * double, which have the same layout in managed and native code, so nothing is converted on the
 * way. Many pointed-to types are the field-less structs of NativeLayouts, which C# only hands on.
 * All are internal, static and unsafe, so only this assembly's code in an unsafe context can call
 * them, and SuppressUnmanagedCodeSecurity drops the runtime's permission check on each call.
 */
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// The native functions of the clash engine and the C++ and matrix libraries that the generated
/// helpers call; none is on a command's path.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// PreserveSig keeps each signature as declared, so no native result is turned into an
    /// exception; ocx returns nothing and acts only through its three objects, the last of the afv
    /// type that oki also takes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ocx(NativeLayouts.aft* p0, NativeLayouts.ajj* p1, NativeLayouts.afv* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong nre(HashFunDjb2_THSH* p0, TH_Box* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void nta(ulong p0);

    /// <summary>
    /// jzl and oes take and return nothing, so whatever they do concerns state kept on the native
    /// side.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jzl();

    /// <summary>
    /// The @ lets the keyword new serve as a name, so callers write Module1.@new; the untyped
    /// result must be cast to the type the caller expects.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* krs(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void oes();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void oiu(NativeLayouts.Block24K* p0, ulong p1);

    /// <summary>
    /// ojy and ojx share the first type, Eigen.aht, and differ only in the second, akh against akg,
    /// so passing the wrong second pointer type does not compile.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ojy(Eigen.aht* p0, Eigen.akh* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ojx(Eigen.aht* p0, Eigen.akg* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void nwe(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void oki(NativeLayouts.afx* p0, NativeLayouts.afv* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void olt(Eigen.@internal.akz* p0, Eigen.adv* p1, long p2);

    /// <summary>
    /// onm and onl take the same Eigen.aii pointer and each return a signed 64-bit value; ons and
    /// onv below do the same for akx and alk.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long onm(Eigen.aii* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long onl(Eigen.aii* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long ons(Eigen.akx* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long onv(Eigen.alk* p0);

    /// <summary>
    /// __m128d is the SSE2 type holding two doubles; ReducePacketSumL and ReducePacketSumK share
    /// this signature and differ only in the native function each binds to.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double ReducePacketSumL(__m128d* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double ReducePacketSumK(__m128d* p0);

    /// <summary>
    /// Takes the same Eigen.akx pointer as ons, with a second Eigen.internal type that differs from
    /// EvaluateFunctorN's.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double EvaluateFunctorO(Eigen.akx* p0, Eigen.@internal.ald* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double EvaluateFunctorN(Eigen.akx* p0, Eigen.@internal.ale* p1);

    /// <summary>
    /// The ClashPrimitives** is a pointer to the caller's pointer, so the native side can read or
    /// replace it; pbm below has the same signature.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pbk(NativeLayouts.Block24H* p0, BelviLixClashDetection.ClashPrimitives** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pbm(NativeLayouts.Block24H* p0, BelviLixClashDetection.ClashPrimitives** p1);

    /// <summary>
    /// This and the six declarations after it, down to pcl, each pair one Native16Block struct with
    /// one NativeLayouts ap or aq type and return nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pdl(NativeLayouts.Native16Block56* p0, NativeLayouts.aqe* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pdj(NativeLayouts.Native16Block62* p0, NativeLayouts.aqd* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pdh(NativeLayouts.Native16Block58* p0, NativeLayouts.aqc* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pcy(NativeLayouts.Native16Block52* p0, NativeLayouts.apx* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pda(NativeLayouts.Native16Block64* p0, NativeLayouts.apz* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pco(NativeLayouts.Native16Block50* p0, NativeLayouts.apq* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pcl(NativeLayouts.Native16Block54* p0, NativeLayouts.apo* p1);

    /// <summary>
    /// The only declaration here returning a NativeLayouts pointer; the int* lets native code read
    /// or write an int of the caller's, which must stay in place for the call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeLayouts.anf* pck(NativeLayouts.NativeBlock16_14* p0, int* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void oyp(NativeLayouts.Native8Block06* p0);

    /// <summary>
    /// The RangeValue** lets native code read or set the caller's pointer; ovu below takes the same
    /// Block24J type alone.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void pcp(NativeLayouts.Block24J* p0, RalreRen.RangeValue** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ovu(NativeLayouts.Block24J* p0);

    /// <summary>
    /// anq appears in no other signature of this file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ovx(NativeLayouts.anq* p0);

}
