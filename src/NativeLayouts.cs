/// <summary>
/// Memory layouts of the native clash engine's and the C++ library's objects (containers, their
/// nodes, iterators and allocators) that the module's generated helpers and the clash manager hold
/// pointers to; C# reads none of their fields.
/// </summary>
internal static class NativeLayouts
{
    /// <summary>
    /// Like every struct here it declares no fields, so sizeof gives 1 in C# and a Block24H* can be
    /// passed on, while reading through it yields nothing and stepping it moves one byte; pbk and
    /// pbm take this type.
    /// </summary>
    internal struct Block24H { }
    /// <summary>
    /// Shared by the signatures of pcp and ovu.
    /// </summary>
    internal struct Block24J { }
    internal struct Block24K { }
    internal struct Block24L { }
    internal struct Block24O { }
    internal struct Block64A { }
    /// <summary>
    /// Native16Block50 to Native16Block64 each appear in one Module1 signature, paired with one ap
    /// or aq type.
    /// </summary>
    internal struct Native16Block50 { }
    internal struct Native16Block52 { }
    internal struct Native16Block54 { }
    internal struct Native16Block56 { }
    internal struct Native16Block58 { }
    internal struct Native16Block62 { }
    internal struct Native16Block64 { }
    internal struct Native16Block67 { }
    internal struct Native24Block10 { }
    internal struct Native24Block11 { }
    internal struct Native24Block13 { }
    internal struct Native4Block01 { }
    internal struct Native8Block06 { }
    internal struct NativeBlock16_10 { }
    internal struct NativeBlock16_14 { }
    internal struct NativeBlock8_04 { }
    internal struct NativeBlock8_101 { }
    internal struct NativeBlock8_105 { }
    internal struct NativeBlock8_34 { }
    internal struct NativeBlock8_38 { }
    internal struct _Zero_then_variadic_args_t { }
    internal struct aes { }
    internal struct aev { }
    internal struct afl { }
    internal struct afn { }
    /// <summary>
    /// aft holds a nested struct, so that type is named NativeLayouts.aft._Clear_guard; ocx takes
    /// an aft pointer.
    /// </summary>
    internal struct aft
    {
        /// <summary>
        /// Has no fields either; nesting only scopes its name under aft.
        /// </summary>
        internal struct _Clear_guard { }
    }
    /// <summary>
    /// Named in both ocx and oki as their last parameter.
    /// </summary>
    internal struct afv { }
    internal struct afw { }
    internal struct afx { }
    internal struct afz { }
    internal struct aga { }
    internal struct ahe { }
    internal struct ahu { }
    internal struct ahv { }
    internal struct ahw { }
    internal struct ahx { }
    internal struct ahy { }
    internal struct ahz { }
    internal struct aim { }
    internal struct ain { }
    internal struct aio { }
    internal struct aiv { }
    internal struct aiw { }
    internal struct ajj { }
    internal struct ajk { }
    internal struct ajl { }
    internal struct ajt { }
    internal struct aly { }
    internal struct alz { }
    internal struct ama { }
    internal struct amp { }
    internal struct amq { }
    internal struct ams { }
    internal struct ana { }
    /// <summary>
    /// The result type of pck, the one declaration returning a NativeLayouts pointer.
    /// </summary>
    internal struct anf { }
    internal struct anj { }
    internal struct ann { }
    internal struct ano { }
    internal struct anp { }
    /// <summary>
    /// Passed alone to ovx.
    /// </summary>
    internal struct anq { }
    internal struct apo { }
    internal struct apq { }
    internal struct apx { }
    internal struct apz { }
    internal struct aqc { }
    internal struct aqd { }
    internal struct aqe { }
    internal struct dq { }
}
