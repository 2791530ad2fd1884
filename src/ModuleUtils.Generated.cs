/*
 * Supplies static pointer helpers for native-layout containers, matrix types and clash-detection
 * primitives; many members return their argument unchanged, reinterpret a pointer as another
 * struct type, or read and write the 8-byte address held at the start of a struct.
 * AllocateAdsBlock, AllocateTriangleBlock and AllocateVertexBlock cap an element count, multiply
 * it by the element size and then obtain memory from @new or krs, while the external delete
 * releases memory given its byte size. Several iterator helpers treat a struct's first 8 bytes as
 * a node or buffer address and add a fixed offset to reach the payload. Each two-way selector
 * returns its left operand on ties. ClashScopesConflict and IsAxisAlignedDirection carry the only
 * plain decision logic.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// External release routine that takes the block address and its byte size; FreeAllocatedNode
    /// and the DeletePrimitive methods call it with fixed sizes of 56 and 16 bytes. PreserveSig
    /// keeps the signature exactly as declared, and SuppressUnmanagedCodeSecurity skips the
    /// per-call security stack walk on the transition into unmanaged code.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* pointer, ulong size);

    /// <summary>
    /// Interprets the first 8 bytes of self as a double pointer and returns it without
    /// dereferencing it, so the caller receives the address of the data rather than a value.
    /// </summary>
    internal static unsafe double* ReadLongAsDoublePointer(Eigen.aec* self)
    {
        return *(double**)self;
    }

    internal static unsafe void NoOpAix(Eigen.aix* self)
    {
    }

    internal static unsafe Eigen.ajd* PassThroughAjd(Eigen.ajd* self)
    {
        return self;
    }

    internal static unsafe void NoOpAiy(Eigen.aiy* self)
    {
    }

    internal static unsafe Eigen.aje* PassThroughAje(Eigen.aje* self)
    {
        return self;
    }

    internal static unsafe Eigen.ajf* PassThroughAjf(Eigen.ajf* self)
    {
        return self;
    }

    internal static unsafe Eigen.ajg* PassThroughAjg(Eigen.ajg* self)
    {
        return self;
    }

    internal static unsafe Eigen.ajh* PassThroughAjh(Eigen.ajh* self)
    {
        return self;
    }

    internal static unsafe Eigen.aji* PassThroughAji(Eigen.aji* self)
    {
        return self;
    }

    /// <summary>
    /// Returns _Left when *_Right &gt;= *_Left and _Right otherwise, so it yields the pointer to
    /// the smaller value and keeps _Left on ties; for *_Left = 3 and *_Right = 5 the result is
    /// _Left.
    /// </summary>
    internal static unsafe long* MaxLongPointer(long* _Left, long* _Right)
    {
        long* result = ((*_Right >= *_Left) ? _Left : _Right);
        return result;
    }

    /// <summary>
    /// Returns _Right only when *_Left &lt; *_Right, so the larger value wins and _Left is kept on
    /// ties; for 7 and 2 the result is _Left.
    /// </summary>
    internal static unsafe int* MaxIntPointer(int* _Left, int* _Right)
    {
        int* result = ((*_Left < *_Right) ? _Right : _Left);
        return result;
    }

    /// <summary>
    /// Writes the address of source, not the data it points to, into the first 8 bytes of target
    /// and returns target so the call can be chained.
    /// </summary>
    internal static unsafe Eigen.agh* StoreLongToTarget(Eigen.aex* source, Eigen.agh* target)
    {
        *(long*)target = (long)source;
        return target;
    }

    /// <summary>
    /// Takes _Right only when it is strictly smaller, so ties return _Left. A NaN on either side
    /// makes the comparison false, which also returns _Left.
    /// </summary>
    internal static unsafe double* MinDoublePointer(double* _Left, double* _Right)
    {
        double* result = ((*_Right < *_Left) ? _Right : _Left);
        return result;
    }

    /// <summary>
    /// Takes _Right only when it is strictly larger, so ties and any NaN comparison return _Left;
    /// for 1.5 and 2.5 the result is _Right.
    /// </summary>
    internal static unsafe double* MaxDoublePointer(double* _Left, double* _Right)
    {
        double* result = ((*_Left < *_Right) ? _Right : _Left);
        return result;
    }

    /// <summary>
    /// Converts to double before calling Math.Log, so an input of 0 yields negative infinity and a
    /// negative input yields NaN instead of throwing.
    /// </summary>
    internal static double LogOfInt(int _Left)
    {
        return System.Math.Log((double)_Left);
    }

    /// <summary>
    /// Reads the first 8 bytes of the iterator as the address of the current triangle slot; no
    /// bounds or null check takes place.
    /// </summary>
    internal static unsafe TmTriangle** DerefTriangleIterator(NativeLayouts.afl* _It)
    {
        return *(TmTriangle***)_It;
    }

    /// <summary>
    /// Despite its name, this yields the pointer to the smaller value: _Left when *_Right &gt;=
    /// *_Left, else _Right. For 4 and 9 it returns _Left, and for 9 and 4 it returns _Right.
    /// </summary>
    internal static unsafe int* MaxIntPointerPair(int* _Left, int* _Right)
    {
        int* result = ((*_Right >= *_Left) ? _Left : _Right);
        return result;
    }

    /// <summary>
    /// Reinterprets self as aft and hands construction of result from _Val to ocx, then returns the
    /// same result pointer it was given.
    /// </summary>
    internal static unsafe NativeLayouts.ajj* ConstructFromValue(NativeLayouts.Block64A* self, NativeLayouts.ajj* result, NativeLayouts.afv* _Val)
    {
        ocx((NativeLayouts.aft*)self, result, _Val);
        return result;
    }

    internal static unsafe NativeLayouts.afn* DerefVertexIterator(NativeLayouts.afn** _It)
    {
        return *_It;
    }

    internal static unsafe NativeLayouts.ajk* PassThroughAjk(NativeLayouts.ajk* _Val)
    {
        return _Val;
    }

    internal static unsafe NativeLayouts.afx* PassThroughAfx(NativeLayouts.afx* _Val)
    {
        return _Val;
    }

    internal static unsafe void NoOpRangeAfn(NativeLayouts.afn* _First, NativeLayouts.afn* _Last)
    {
    }

    /// <summary>
    /// Ignores the allocator argument and releases _Ptr through delete as a 56-byte block; this
    /// matches the 56-byte element limit used by MaxSizeAga and MaxSizeAhz.
    /// </summary>
    internal static unsafe void FreeAllocatedNode(NativeLayouts.ahz* _Al, NativeLayouts.ahu* _Ptr)
    {
        delete((void*)_Ptr, 56ul);
    }

    internal static unsafe NativeLayouts.ahv* PassThroughAhv(NativeLayouts.ahv* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies the float at value into the first 4 bytes of self; tag and args are accepted only to
    /// select this overload and are never read.
    /// </summary>
    internal static unsafe NativeLayouts.ajl* ConstructZeroedFloat(NativeLayouts.ajl* self, NativeLayouts._Zero_then_variadic_args_t tag, NativeLayouts._Zero_then_variadic_args_t* args, float* value)
    {
        *(float*)self = *value;
        return self;
    }

    internal static unsafe void NoOpTriangleRange(TmTriangle** _First, TmTriangle** _Last, NativeLayouts.aim* _Al)
    {
    }

    internal static unsafe void NoOpVertexRange(TmVertex** _First, TmVertex** _Last, NativeLayouts.ain* _Al)
    {
    }

    /// <summary>
    /// Copies the 8-byte address stored in value into _Obj, which overwrites the node pointer
    /// without freeing the old target.
    /// </summary>
    internal static unsafe void AssignNodePointer(NativeLayouts.ahu** _Obj, NativeLayouts.ahu** value)
    {
        *(long*)_Obj = *(long*)value;
    }

    internal static unsafe int* PassThroughIntPointer(int* ptr)
    {
        return ptr;
    }

    internal static unsafe double* PassThroughDoublePointer(double* ptr)
    {
        return ptr;
    }

    internal static unsafe void NoOpAjm(NativeLayouts.Native16Block67* self)
    {
    }

    internal static unsafe TmTriangle** DerefTriangleCursor(NativeLayouts.afl* self)
    {
        return *(TmTriangle***)self;
    }

    /// <summary>
    /// Stores _Where as the iterator's node address in result; self is not consulted.
    /// </summary>
    internal static unsafe NativeLayouts.afw* MakeIteratorAtNode(NativeLayouts.aga* self, NativeLayouts.afw* result, NativeLayouts.ahu* _Where)
    {
        *(long*)result = (long)_Where;
        return result;
    }

    internal static unsafe long ReturnOneAjo(Eigen.ajo* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAjp(Eigen.ajp* self)
    {
        return 1L;
    }

    /// <summary>
    /// Stores the address of matrix in the first 8 bytes of self, so self refers to the matrix and
    /// does not copy it.
    /// </summary>
    internal static unsafe Eigen.agh* StoreMatrixReference(Eigen.agh* self, Eigen.adv* matrix)
    {
        *(long*)self = (long)matrix;
        return self;
    }

    internal static void NoOpStatic()
    {
    }

    internal static unsafe Eigen.ahr* PassThroughResizeAhr(Eigen.ahr* self, long size, long nbRows, long nbCols)
    {
        return self;
    }

    /// <summary>
    /// Computes base + _Offset * 8, where the base is the first 8 bytes of self, because each slot
    /// holds one 8-byte triangle pointer; for an offset of 3 the iterator points 24 bytes past the
    /// base. There is no range check.
    /// </summary>
    internal static unsafe NativeLayouts.afl* OffsetTriangleIterator(NativeLayouts.Block24K* self, NativeLayouts.afl* result, ulong _Offset)
    {
        *(long*)result = (long)_Offset * 8L + *(long*)self;
        return result;
    }

    internal static unsafe void NoOpTriangleVector(NativeLayouts.Block24K* self, TmTriangle** first, TmTriangle** last)
    {
    }

    internal static unsafe NativeLayouts.aim* PassThroughAim(NativeLayouts.aim* self)
    {
        return self;
    }

    internal static unsafe void NoOpVertexVector(NativeLayouts.Block24L* self, TmVertex** first, TmVertex** last)
    {
    }

    internal static unsafe NativeLayouts.ain* PassThroughAin(NativeLayouts.ain* self)
    {
        return self;
    }

    internal static unsafe long ReturnOneAgv(Eigen.agv* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAgw(Eigen.agw* self)
    {
        return 1L;
    }

    internal static unsafe Eigen.ail* NoOpResizeAil(Eigen.ail* self, long size, long rows, long cols)
    {
        return self;
    }

    internal static unsafe Eigen.ajq* PassThroughAjq(Eigen.ajq* self)
    {
        return self;
    }

    internal static unsafe Eigen.@internal.ajr* PassThroughAjr(Eigen.@internal.ajr* self)
    {
        return self;
    }

    internal static unsafe Eigen.ajs* PassThroughAjs(Eigen.ajs* self)
    {
        return self;
    }

    /// <summary>
    /// Reinterprets self as the hash functor and forwards to nre, so the hash value depends only on
    /// nre and the key.
    /// </summary>
    internal static unsafe ulong HashKeyDjb2(NativeLayouts.Native4Block01* self, TH_Box* _Keyval)
    {
        return nre((HashFunDjb2_THSH*)self, _Keyval);
    }

    /// <summary>
    /// Copies the float at value into self; the tag parameter only selects this overload.
    /// </summary>
    internal static unsafe NativeLayouts.ajt* ConstructFloatFromPointer(NativeLayouts.ajt* self, NativeLayouts._Zero_then_variadic_args_t tag, float* value)
    {
        *(float*)self = *value;
        return self;
    }

    internal static unsafe NativeLayouts.ahz* PassThroughAhz(NativeLayouts.ahz* self, NativeLayouts.ahe* other)
    {
        return self;
    }

    internal static unsafe void NoOpTriangleCursorRange(NativeLayouts.afl* _First, NativeLayouts.afl* _Last)
    {
    }

    internal static unsafe TH_Box* PassThroughBox(TH_Box* _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.Block24K* PassThroughAfu(NativeLayouts.Block24K* _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.afv* PassThroughAfv(NativeLayouts.afv* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void NoOpVertexPointerRange(NativeLayouts.afn** _First, NativeLayouts.afn** _Last)
    {
    }

    internal static unsafe GeometryLayouts.ads* PassThroughAds(GeometryLayouts.ads* _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle** PassThroughTriangle(TmTriangle** _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.ahe* PassThroughAhe(NativeLayouts.ahe* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void NoOpNodePointer(NativeLayouts.ahu** _Obj)
    {
    }

    internal static unsafe NativeLayouts.ahu** PassThroughNodePointer(NativeLayouts.ahu** _Val)
    {
        return _Val;
    }

    internal static unsafe NativeLayouts.ahu** PassThroughNodeArg(NativeLayouts.ahu** _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle** PassThroughTrianglePtr(TmTriangle** _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe NativeLayouts.ahv* PassThroughAhvValue(NativeLayouts.ahv* _Val)
    {
        return _Val;
    }

    internal static unsafe NativeLayouts.aim* PassThroughAimArg(NativeLayouts.aim* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns the previous pointer stored in _Val after replacing it with the value stored in
    /// _New_val. Reading the old value first is required, because after the write it is no longer
    /// available.
    /// </summary>
    internal static unsafe TmTriangle** ExchangeTrianglePointer(TmTriangle*** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (TmTriangle**)result;
    }

    internal static void NoOpVoid()
    {
    }

    internal static unsafe NativeLayouts.aim* AllocatorAssignAim(NativeLayouts.aim* self, NativeLayouts.aim* other)
    {
        return self;
    }

    internal static unsafe void NoOpAju(NativeLayouts.Native24Block11* self)
    {
    }

    internal static unsafe void NoOpAjv(NativeLayouts.Native24Block10* self)
    {
    }

    /// <summary>
    /// Reinterprets the stored value as a box without copying or validating it.
    /// </summary>
    internal static unsafe TH_Box* CastToBox(NativeLayouts.afv* _Val)
    {
        return (TH_Box*)_Val;
    }

    internal static unsafe HashFunDjb2_THSH* CastToHashFun(NativeLayouts.ajl* self)
    {
        return (HashFunDjb2_THSH*)self;
    }

    internal static unsafe void NoOpAdsRange(NativeLayouts.Block24O* self, GeometryLayouts.ads* first, GeometryLayouts.ads* last)
    {
    }

    /// <summary>
    /// Element-count cap for 24-byte elements: 768614336404564650 * 24 = 18446744073709551600,
    /// which still fits in a ulong, so the byte size computed in AllocateAdsBlock cannot wrap for
    /// counts within the cap.
    /// </summary>
    internal static unsafe ulong MaxSizeAdz(NativeLayouts.Block24O* self)
    {
        return 768614336404564650uL;
    }

    /// <summary>
    /// Element-count cap for 8-byte elements: 2305843009213693951 * 8 = 18446744073709551608, which
    /// stays below ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong MaxSizeAfu(NativeLayouts.Block24K* self)
    {
        return 2305843009213693951uL;
    }

    internal static unsafe ulong MaxSizeAeg(NativeLayouts.Block24L* self)
    {
        return 2305843009213693951uL;
    }

    /// <summary>
    /// Reads the first 4 bytes of self as a float; CastToFloatPointer returns the address of the
    /// same field.
    /// </summary>
    internal static unsafe float ReadFloat(NativeLayouts.aft* self)
    {
        return *(float*)self;
    }

    /// <summary>
    /// Element-count cap for 56-byte elements: 329406144173384850 * 56 = 18446744073709551600,
    /// which still fits in a ulong and matches the 56-byte blocks freed by FreeAllocatedNode.
    /// </summary>
    internal static unsafe ulong MaxSizeAga(NativeLayouts.aga* self)
    {
        return 329406144173384850uL;
    }

    internal static unsafe NativeLayouts.aes* CastToAes(NativeLayouts.Block24O* self)
    {
        return (NativeLayouts.aes*)self;
    }

    internal static unsafe ulong MaxSizeAes(NativeLayouts.aes* allocator)
    {
        return 768614336404564650uL;
    }

    internal static unsafe NativeLayouts.aim* CastToAim(NativeLayouts.Block24K* self)
    {
        return (NativeLayouts.aim*)self;
    }

    internal static unsafe NativeLayouts.aim* PassThroughAimAlloc(NativeLayouts.aim* self, NativeLayouts.aim* _Al)
    {
        return self;
    }

    internal static unsafe ulong MaxSizeAim(NativeLayouts.aim* allocator)
    {
        return 2305843009213693951uL;
    }

    internal static unsafe NativeLayouts.ain* CastToAin(NativeLayouts.Block24L* self)
    {
        return (NativeLayouts.ain*)self;
    }

    internal static unsafe ulong MaxSizeAin(NativeLayouts.ain* allocator)
    {
        return 2305843009213693951uL;
    }

    /// <summary>
    /// Calls nta only when the guard still holds a nonzero target address, so a guard that was
    /// never set, or was zeroed, does nothing on release. ClearGuardSetTarget has to run first to
    /// arm it.
    /// </summary>
    internal static unsafe void ClearGuardRelease(NativeLayouts.aft._Clear_guard* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0uL)
        {
            nta(num);
        }
    }

    /// <summary>
    /// Arms the guard by storing the target's address; ClearGuardRelease later reads that address
    /// back.
    /// </summary>
    internal static unsafe NativeLayouts.aft._Clear_guard* ClearGuardSetTarget(NativeLayouts.aft._Clear_guard* self, NativeLayouts.aft* _Target_)
    {
        *(long*)self = (long)_Target_;
        return self;
    }

    /// <summary>
    /// Treats the first 8 bytes of self as a node address and skips 16 bytes of node header to
    /// reach the stored value; a node at 0x1000 yields 0x1010.
    /// </summary>
    internal static unsafe NativeLayouts.afx* VertexDataPointer(NativeLayouts.afn* self)
    {
        return (NativeLayouts.afx*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Compares only the node addresses held in the two iterators, so iterators over different
    /// containers that hold the same address compare equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(NativeLayouts.ahw* self, NativeLayouts.ahw* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(NativeLayouts.ahw* self, NativeLayouts.ahw* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    /// <summary>
    /// Same 16-byte skip as VertexDataPointer, applied to the node address held in the iterator.
    /// </summary>
    internal static unsafe NativeLayouts.afx* IteratorDataPointer(NativeLayouts.ahw* self)
    {
        return (NativeLayouts.afx*)(*(long*)self + 16L);
    }

    internal static unsafe ulong MaxSizeAfz(NativeLayouts.afz* self)
    {
        return 2305843009213693951uL;
    }

    internal static unsafe float* CastToFloatPointer(NativeLayouts.aft* self)
    {
        return (float*)self;
    }

    internal static unsafe NativeLayouts.ahz* CastToAhz(NativeLayouts.aga* self)
    {
        return (NativeLayouts.ahz*)self;
    }

    internal static unsafe ulong MaxSizeAhz(NativeLayouts.ahz* allocator)
    {
        return 329406144173384850uL;
    }

    internal static unsafe NativeLayouts.aes* CastToAesFromAev(NativeLayouts.aev* self)
    {
        return (NativeLayouts.aes*)self;
    }

    internal static unsafe NativeLayouts.aim* CastToAimFromAiv(NativeLayouts.aiv* self)
    {
        return (NativeLayouts.aim*)self;
    }

    internal static unsafe NativeLayouts.ain* CastToAinFromAiw(NativeLayouts.aiw* self)
    {
        return (NativeLayouts.ain*)self;
    }

    internal static unsafe NativeLayouts.ahy* CastToAhy(NativeLayouts.ahx* self)
    {
        return (NativeLayouts.ahy*)self;
    }

    internal static unsafe ulong MaxSizeAhy(NativeLayouts.ahy* allocator)
    {
        return 2305843009213693951uL;
    }

    internal static unsafe NativeLayouts.ahz* CastToAhzFromAio(NativeLayouts.aio* self)
    {
        return (NativeLayouts.ahz*)self;
    }

    internal static unsafe float* CastToFloatFromAhd(NativeLayouts.Native4Block01* self)
    {
        return (float*)self;
    }

    internal static unsafe NativeLayouts.ahy* PassThroughAhyArg(NativeLayouts.ahy* self, NativeLayouts.ahe* other)
    {
        return self;
    }

    /// <summary>
    /// Reads the count through a long and reinterprets it as ulong, which keeps the same 64 bits,
    /// then delegates the size check and the allocation to AllocateTriangleBlock.
    /// </summary>
    internal static unsafe TmTriangle** AllocateTriangles(NativeLayouts.aim* _Al, ulong* _Count)
    {
        return AllocateTriangleBlock(_Al, (ulong)(*(long*)_Count));
    }

    internal static unsafe TmTriangle*** PassThroughTriangleIterator(TmTriangle*** _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle** DerefTriangleRangeStart(TmTriangle*** _It)
    {
        return *_It;
    }

    internal static unsafe TmTriangle** DerefTriangleRangeEnd(TmTriangle*** _It)
    {
        return *_It;
    }

    internal static unsafe TH_Box* CastToBoxFromAfx(NativeLayouts.afx* _Val)
    {
        return (TH_Box*)_Val;
    }

    internal static unsafe GeometryLayouts.ads* PassThroughAdsPtr(GeometryLayouts.ads* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Dereferences the count and passes it to AllocateAdsBlock, which enforces the 24-byte element
    /// cap.
    /// </summary>
    internal static unsafe GeometryLayouts.ads* AllocateAdsFromAes(NativeLayouts.aes* _Al, ulong* _Count)
    {
        return AllocateAdsBlock(_Al, (ulong)(*(long*)_Count));
    }

    internal static unsafe GeometryLayouts.ads* DerefAdsIterator(GeometryLayouts.ads** _It)
    {
        return *_It;
    }

    internal static unsafe GeometryLayouts.ads* DerefAdsRangeStart(GeometryLayouts.ads** _It)
    {
        return *_It;
    }

    internal static unsafe TmTriangle** DerefTriangleValue(TmTriangle*** _Val)
    {
        return *_Val;
    }

    /// <summary>
    /// Copies the 8-byte pointer in value into _Obj. The AssignTrianglePointer variants that also
    /// take an allocator do the same thing and never use the allocator.
    /// </summary>
    internal static unsafe void AssignTrianglePointer(TmTriangle** _Obj, TmTriangle** value)
    {
        *(long*)_Obj = *(long*)value;
    }

    internal static unsafe void AssignTrianglePointerAlloc(NativeLayouts.aim* allocator, TmTriangle** _Ptr, TmTriangle** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    /// <summary>
    /// Dereferences the count and passes it to AllocateVertexBlock, which enforces the 8-byte
    /// element cap.
    /// </summary>
    internal static unsafe TmVertex** AllocateVertices(NativeLayouts.ain* _Al, ulong* _Count)
    {
        return AllocateVertexBlock(_Al, (ulong)(*(long*)_Count));
    }

    internal static unsafe TmVertex** DerefVertexIterator2(TmVertex*** _It)
    {
        return *_It;
    }

    internal static unsafe TmVertex** PassThroughVertexPtr(TmVertex** _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe TmVertex** DerefVertexValue(TmVertex*** _Val)
    {
        return *_Val;
    }

    internal static unsafe NativeLayouts.afn* PassThroughVertexNode(NativeLayouts.afn* _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.aim* PassThroughAimArg2(NativeLayouts.aim* _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle*** PassThroughTriangleRange(TmTriangle*** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same exchange pattern as ExchangeTrianglePointer: it returns the old node pointer after
    /// storing the new one.
    /// </summary>
    internal static unsafe NativeLayouts.ahu* ExchangeNodePointer(NativeLayouts.ahu** _Val, void** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (NativeLayouts.ahu*)result;
    }

    /// <summary>
    /// Reinterprets both operands as the types that ojy expects and lets ojy perform the
    /// assignment, then returns self viewed as aht so the assignment can be chained.
    /// </summary>
    internal static unsafe Eigen.aht* AssignFromAkj(Eigen.ahr* self, Eigen.akj* other)
    {
        ojy((Eigen.aht*)self, (Eigen.akh*)other);
        return (Eigen.aht*)self;
    }

    /// <summary>
    /// Same as AssignFromAkj, but uses ojx with the akg view of the source.
    /// </summary>
    internal static unsafe Eigen.aht* AssignFromAkk(Eigen.ahr* self, Eigen.akk* other)
    {
        ojx((Eigen.aht*)self, (Eigen.akg*)other);
        return (Eigen.aht*)self;
    }

    internal static unsafe void AssignNodePointerAlt(NativeLayouts.ahu** _Obj, NativeLayouts.ahu** value)
    {
        *(long*)_Obj = *(long*)value;
    }

    /// <summary>
    /// Releases through nwe only when the stored address is nonzero, so an empty holder is left
    /// untouched.
    /// </summary>
    internal static unsafe void ReleaseAkl(NativeLayouts.NativeBlock8_04* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0uL)
        {
            nwe(num);
        }
    }

    internal static unsafe void NoOpAkm(NativeLayouts.Native24Block13* self)
    {
    }

    internal static unsafe Eigen.akg* CastToAkg(Eigen.akn* self)
    {
        return (Eigen.akg*)self;
    }

    internal static unsafe Eigen.akh* CastToAkh(Eigen.ako* self)
    {
        return (Eigen.akh*)self;
    }

    internal static unsafe EqualFun_THSH* CastToEqualFun(NativeLayouts.ajt* self)
    {
        return (EqualFun_THSH*)self;
    }

    internal static unsafe GeometryLayouts.ads* AllocateAdsBlock(NativeLayouts.aes* self, ulong _Count)
    {
        if (_Count > 768614336404564650uL)
        {
            jzl();
        }
        ulong num = _Count * 24;
        void* memory = ((num < 4096) ? ((num == 0uL) ? null : ((void*)@new(num))) : ((void*)krs(num)));
        return (GeometryLayouts.ads*)memory;
    }

    /// <summary>
    /// Calls oes when the requested capacity exceeds the 8-byte element cap, then forwards the
    /// capacity to oiu.
    /// </summary>
    internal static unsafe void ReserveAfu(NativeLayouts.Block24K* self, ulong _Newcapacity)
    {
        if (_Newcapacity > 2305843009213693951uL)
        {
            oes();
        }
        oiu(self, _Newcapacity);
    }

    internal static unsafe TmTriangle** AllocateTriangleBlock(NativeLayouts.aim* self, ulong _Count)
    {
        if (_Count > 2305843009213693951uL)
        {
            jzl();
        }
        ulong num = _Count * 8;
        void* memory = ((num < 4096) ? ((num == 0uL) ? null : ((void*)@new(num))) : ((void*)krs(num)));
        return (TmTriangle**)memory;
    }

    /// <summary>
    /// Same capped allocation as AllocateTriangleBlock, for vertex pointer slots of 8 bytes each.
    /// </summary>
    internal static unsafe TmVertex** AllocateVertexBlock(NativeLayouts.ain* self, ulong _Count)
    {
        if (_Count > 2305843009213693951uL)
        {
            jzl();
        }
        ulong num = _Count * 8;
        void* memory = ((num < 4096) ? ((num == 0uL) ? null : ((void*)@new(num))) : ((void*)krs(num)));
        return (TmVertex**)memory;
    }

    internal static unsafe Eigen.akp* PassThroughAkp(Eigen.akp* self)
    {
        return self;
    }

    internal static unsafe Eigen.akq* PassThroughAkq(Eigen.akq* self)
    {
        return self;
    }

    internal static unsafe Eigen.akr* PassThroughAkr(Eigen.akr* self)
    {
        return self;
    }

    internal static unsafe Eigen.aks* PassThroughAks(Eigen.aks* self)
    {
        return self;
    }

    internal static unsafe Eigen.akk* PassThroughAkk(Eigen.akk* self)
    {
        return self;
    }

    internal static unsafe Eigen.akj* PassThroughAkj(Eigen.akj* self)
    {
        return self;
    }

    internal static unsafe TmTriangle** PassThroughTriangleArg(TmTriangle** _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.afw* PassThroughAfw(NativeLayouts.afw* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Ignores the allocator and lets oki construct the value at _Ptr.
    /// </summary>
    internal static unsafe void ConstructAtPointer(NativeLayouts.ahz* allocator, NativeLayouts.afx* _Ptr, NativeLayouts.afv* value)
    {
        oki(_Ptr, value);
    }

    internal static unsafe GeometryLayouts.ads** PassThroughAdsIterator(GeometryLayouts.ads** _Arg)
    {
        return _Arg;
    }

    internal static unsafe GeometryLayouts.ads* PassThroughAdsArg(GeometryLayouts.ads* _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle** PassThroughTriangleVal(TmTriangle** _Val)
    {
        return _Val;
    }

    internal static unsafe TmVertex** PassThroughVertexArg(TmVertex** _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.afn* PassThroughVertexVal(NativeLayouts.afn* _Val)
    {
        return _Val;
    }

    internal static unsafe void NoOpAssignAhr(Eigen.ahr* self, Eigen.ako* other)
    {
    }

    internal static unsafe Eigen.aht* AssignFromAkjAjs(Eigen.ajs* self, Eigen.akj* other)
    {
        ojy((Eigen.aht*)self, (Eigen.akh*)other);
        return (Eigen.aht*)self;
    }

    internal static unsafe void NoOpAssignAhrAkn(Eigen.ahr* self, Eigen.akn* other)
    {
    }

    internal static unsafe Eigen.aht* AssignFromAkkAjs(Eigen.ajs* self, Eigen.akk* other)
    {
        ojx((Eigen.aht*)self, (Eigen.akg*)other);
        return (Eigen.aht*)self;
    }

    internal static unsafe NativeLayouts.ahu** PassThroughNodeIterator(NativeLayouts.ahu** _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmTriangle*** PassThroughTriangleIterator2(TmTriangle*** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns fixed sizes, 3 here and 1 in ReturnOneAjs, whatever the contents of self; the
    /// neighbouring ReturnOne and ReturnThree helpers follow the same pattern for their own types.
    /// </summary>
    internal static unsafe long ReturnThreeAjs(Eigen.ajs* self)
    {
        return 3L;
    }

    internal static unsafe long ReturnOneAjs(Eigen.ajs* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnThreeAhs(Eigen.ahs* self)
    {
        return 3L;
    }

    internal static unsafe long ReturnOneAhs(Eigen.ahs* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnThreeAhsAlt(Eigen.ahs* self)
    {
        return 3L;
    }

    internal static unsafe long ReturnOneAhr(Eigen.ahr* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnThreeAhr(Eigen.ahr* self)
    {
        return 3L;
    }

    internal static unsafe Eigen.aht* CastToAht(Eigen.ahs* self)
    {
        return (Eigen.aht*)self;
    }

    internal static long ReturnOneStatic()
    {
        return 1L;
    }

    internal static long ReturnThreeStatic()
    {
        return 3L;
    }

    internal static unsafe TmTriangle** PassThroughTriangleArg2(TmTriangle** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignTrianglePointerAim(NativeLayouts.aim* allocator, TmTriangle** _Ptr, TmTriangle** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal static unsafe TmTriangle** PassThroughTriangleArg3(TmTriangle** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignTrianglePointerAim2(NativeLayouts.aim* allocator, TmTriangle** _Ptr, TmTriangle** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal static unsafe GeometryLayouts.ads* PassThroughAdsArg2(GeometryLayouts.ads* _Arg)
    {
        return _Arg;
    }

    internal static unsafe GeometryLayouts.ads* PassThroughAdsArg3(GeometryLayouts.ads* _Arg)
    {
        return _Arg;
    }

    internal static unsafe TmVertex** PassThroughVertexArg2(TmVertex** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AssignVertexPointerAin(NativeLayouts.ain* allocator, TmVertex** _Ptr, TmVertex** value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal static unsafe void NoOpAssignAhrAko(Eigen.ahr* self, Eigen.ako* _other)
    {
    }

    internal static unsafe void NoOpAssignAhrAkn2(Eigen.ahr* self, Eigen.akn* _other)
    {
    }

    internal static unsafe long ReturnOneAkg(Eigen.akg* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAkh(Eigen.akh* self)
    {
        return 1L;
    }

    internal static unsafe void NoOpResizeAhr(Eigen.ahr* self, long nbRows, long nbCols)
    {
    }

    /// <summary>
    /// Returns 0 regardless of outer or inner, while ReturnInnerAkv returns inner unchanged; for
    /// outer 5 and inner 2 they give 0 and 2.
    /// </summary>
    internal static unsafe long ReturnZeroAkv(Eigen.akv* self, long outer, long inner)
    {
        return 0L;
    }

    internal static unsafe long ReturnInnerAkv(Eigen.akv* self, long outer, long inner)
    {
        return inner;
    }

    internal static unsafe void NoOpResizeAil2(Eigen.ail* self, long size, long rows, long cols)
    {
    }

    internal static unsafe TH_Box* PassThroughBoxArg(TH_Box* _Arg)
    {
        return _Arg;
    }

    internal static unsafe NativeLayouts.Block24K* PassThroughAfuArg(NativeLayouts.Block24K* _Arg)
    {
        return _Arg;
    }

    internal static void NoOpStaticLongs(long first, long second)
    {
    }

    internal static unsafe Eigen.agw* CastToAgw(Eigen.akg* self)
    {
        return (Eigen.agw*)self;
    }

    internal static unsafe Eigen.agv* CastToAgv(Eigen.akh* self)
    {
        return (Eigen.agv*)self;
    }

    /// <summary>
    /// Reinterprets source as adv and result as akz so that olt can initialise result for index i;
    /// the method returns result.
    /// </summary>
    internal static unsafe Eigen.akx* InitCoefficientFromAex(Eigen.aex* source, Eigen.akx* result, long i)
    {
        olt((Eigen.@internal.akz*)result, (Eigen.adv*)source, i);
        return result;
    }

    internal static unsafe Eigen.akx* InitCoefficientFromAdv(Eigen.akx* self, Eigen.adv* xpr, long i)
    {
        olt((Eigen.@internal.akz*)self, xpr, i);
        return self;
    }

    internal static unsafe Eigen.aky* InitCoefficientAky(Eigen.aky* self, Eigen.adv* xpr, long i)
    {
        olt((Eigen.@internal.akz*)self, xpr, i);
        return self;
    }

    internal static unsafe void NoOpAla(Eigen.ala* self)
    {
    }

    internal static unsafe Eigen.alb* PassThroughAlb(Eigen.alb* self)
    {
        return self;
    }

    internal static unsafe Eigen.alc* PassThroughAlc(Eigen.alc* self)
    {
        return self;
    }

    /// <summary>
    /// Views self as akx and forwards to EvaluateFunctorO with the given functor; the result is
    /// whatever that call produces.
    /// </summary>
    internal static unsafe double EvaluateAlcWithFunctorO(Eigen.alc* self, Eigen.@internal.ald* func)
    {
        return EvaluateFunctorO((Eigen.akx*)self, func);
    }

    internal static unsafe double EvaluateAlcWithFunctorN(Eigen.alc* self, Eigen.@internal.ale* func)
    {
        return EvaluateFunctorN((Eigen.akx*)self, func);
    }

    internal static unsafe Eigen.akx* CastToAkxFromAlj(Eigen.alj* self)
    {
        return (Eigen.akx*)self;
    }

    /// <summary>
    /// Returns the larger of the two values and the left value on ties; the functor is not used.
    /// For 2.0 and 3.0 the result is 3.0.
    /// </summary>
    internal static unsafe double MaxOfDoublePair(Eigen.@internal.ale* functor, double* left, double* right)
    {
        double* obj = ((*left < *right) ? right : left);
        return *obj;
    }

    /// <summary>
    /// Returns the smaller of the two values and the left value on ties; for 2.0 and 3.0 the result
    /// is 2.0.
    /// </summary>
    internal static unsafe double MinOfDoublePair(Eigen.@internal.ald* functor, double* left, double* right)
    {
        double* obj = ((*right < *left) ? right : left);
        return *obj;
    }

    /// <summary>
    /// Indexes 8-byte doubles from the base address stored in the first 8 bytes of self; index 4
    /// points 32 bytes past the base, and there is no bounds check.
    /// </summary>
    internal static unsafe double* IndexDoublePointer(Eigen.ala* self, long index)
    {
        return (double*)(index * 8L + *(long*)self);
    }

    internal static unsafe long ReturnOneAjg(Eigen.ajg* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAlk(Eigen.alk* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAlj(Eigen.alj* self)
    {
        return 1L;
    }

    /// <summary>
    /// Returns inner and ignores outer; ReturnZeroAge returns 0 for the same inputs.
    /// </summary>
    internal static unsafe long ReturnInnerAge(Eigen.age* self, long outer, long inner)
    {
        return inner;
    }

    internal static unsafe long ReturnZeroAge(Eigen.age* self, long outer, long inner)
    {
        return 0L;
    }

    internal static unsafe long ReturnOneAhm(Eigen.ahm* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAkz(Eigen.@internal.akz* self)
    {
        return 1L;
    }

    internal static unsafe long ReturnOneAla(Eigen.ala* self)
    {
        return 1L;
    }

    /// <summary>
    /// Address = base + (onm * rowId + onl * colId) * 8, where the base is read from the first 8
    /// bytes of self; if onm gives 1 and onl gives 3, element (2, 1) lies (2 + 3) * 8 = 40 bytes
    /// past the base.
    /// </summary>
    internal static unsafe double* ElementPointerAhl(Eigen.ahl* self, long rowId, long colId)
    {
        long result = onm((Eigen.aii*)self) * rowId;
        return (double*)((onl((Eigen.aii*)self) * colId + result) * 8L + *(long*)self);
    }

    internal static unsafe long ReturnOneAhl(Eigen.ahl* self)
    {
        return 1L;
    }

    internal static unsafe long ReadLongAja(Eigen.@internal.aja* self)
    {
        return *(long*)self;
    }

    internal static long ReturnOneStaticLong()
    {
        return 1L;
    }

    /// <summary>
    /// Forwards to ons and returns its result unchanged.
    /// </summary>
    internal static unsafe long SizeOfAkx(Eigen.akx* m)
    {
        return ons(m);
    }

    /// <summary>
    /// Ignores the functor and reduces the packet through ReducePacketSumL; the O variant uses
    /// ReducePacketSumK.
    /// </summary>
    internal static unsafe double ReducePacketWithFunctorN(Eigen.@internal.ale* functor, __m128d* packet)
    {
        return ReducePacketSumL(packet);
    }

    internal static unsafe double ReducePacketWithFunctorO(Eigen.@internal.ald* functor, __m128d* packet)
    {
        return ReducePacketSumK(packet);
    }

    /// <summary>
    /// The row stride comes from ReturnOneAlk2, which always returns 1, so the row offset is rowId
    /// itself. For rowId 2, colId 3 and an onv result of 4, the element lies (12 + 2) * 8 = 112
    /// bytes past the base.
    /// </summary>
    internal static unsafe double* ElementPointerAla(Eigen.ala* self, long rowId, long colId)
    {
        long result = ReturnOneAlk2((Eigen.alk*)self) * rowId;
        return (double*)((onv((Eigen.alk*)self) * colId + result) * 8L + *(long*)self);
    }

    internal static unsafe Eigen.akx* CastToAkxFromAlj2(Eigen.alj* self)
    {
        return (Eigen.akx*)self;
    }

    internal static unsafe long ReturnOneAlk2(Eigen.alk* self)
    {
        return 1L;
    }

    /// <summary>
    /// Placement form of delete, which does nothing: storage passed to PlacementNew belongs to the
    /// caller and is not released here.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place, ClrTags.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Returns _Where unchanged and allocates nothing; size and tag only select this overload.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, ClrTags.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// True only when neither scope is Null and the two are not both FrameStructure or both
    /// Profile. FrameStructure with Profile gives true, Profile with Profile gives false, and
    /// anything paired with Null gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ClashScopesConflict(BelviLixClashDetection.EnClashDetectionScope cat1, BelviLixClashDetection.EnClashDetectionScope cat2)
    {
        return cat1 != BelviLixClashDetection.EnClashDetectionScope.Null && cat2 != BelviLixClashDetection.EnClashDetectionScope.Null && (cat1 != BelviLixClashDetection.EnClashDetectionScope.FrameStructure || cat2 != BelviLixClashDetection.EnClashDetectionScope.FrameStructure) && (cat1 != BelviLixClashDetection.EnClashDetectionScope.Profile || cat2 != BelviLixClashDetection.EnClashDetectionScope.Profile);
    }

    /// <summary>
    /// True when at least two of the three absolute components are below 1e-6. (0, 0, 1) and (0.5,
    /// 0, 0) pass, and (1, 1, 0) fails. The zero vector also passes, because all three components
    /// are small, and the length of the vector is never checked.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsAxisAlignedDirection(Autodesk.Revit.DB.XYZ dir)
    {
        double num = System.Math.Abs(dir.X);
        double num2 = System.Math.Abs(dir.Y);
        double num3 = System.Math.Abs(dir.Z);
        return (num < 1E-06 && (num2 < 1E-06 || num3 < 1E-06)) || (num2 < 1E-06 && num3 < 1E-06);
    }

    /// <summary>
    /// Forwards the container and the primitives slot to pbk; ReleaseClashPrimitives passes the
    /// same arguments to pbm.
    /// </summary>
    internal static unsafe void DestroyClashPrimitives(NativeLayouts.Block24H* self, BelviLixClashDetection.ClashPrimitives** primitives)
    {
        pbk(self, primitives);
    }

    internal static unsafe void ReleaseClashPrimitives(NativeLayouts.Block24H* self, BelviLixClashDetection.ClashPrimitives** primitives)
    {
        pbm(self, primitives);
    }

    /// <summary>
    /// Runs the pdl teardown first and then frees the 16-byte object only when bit 0 of flags is
    /// set, so flags 0 leaves the memory to its owner. Self is returned in both cases.
    /// </summary>
    internal static unsafe void* DeletePrimitiveA(NativeLayouts.aly* self, uint flags)
    {
        pdl((NativeLayouts.Native16Block56*)self, (NativeLayouts.aqe*)self);
        if ((flags & 1u) != 0)
        {
            delete((void*)self, 16ul);
        }
        return (void*)self;
    }

    /// <summary>
    /// Same pattern with pdj: teardown always runs, and the 16 bytes are freed only when bit 0 of
    /// flags is set.
    /// </summary>
    internal static unsafe void* DeletePrimitiveB(NativeLayouts.alz* self, uint flags)
    {
        pdj((NativeLayouts.Native16Block62*)self, (NativeLayouts.aqd*)self);
        if ((flags & 1u) != 0)
        {
            delete((void*)self, 16ul);
        }
        return (void*)self;
    }

    /// <summary>
    /// Same pattern with pdh: teardown always runs, and the 16 bytes are freed only when bit 0 of
    /// flags is set.
    /// </summary>
    internal static unsafe void* DeletePrimitiveC(NativeLayouts.ama* self, uint flags)
    {
        pdh((NativeLayouts.Native16Block58*)self, (NativeLayouts.aqc*)self);
        if ((flags & 1u) != 0)
        {
            delete((void*)self, 16ul);
        }
        return (void*)self;
    }

    internal static unsafe void DestroyPrimitiveD(NativeLayouts.amq* self)
    {
        pcy((NativeLayouts.Native16Block52*)self, (NativeLayouts.apx*)self);
    }

    internal static unsafe void DestroyPrimitiveE(NativeLayouts.ams* self)
    {
        pda((NativeLayouts.Native16Block64*)self, (NativeLayouts.apz*)self);
    }

    internal static unsafe void DestroyPrimitiveF(NativeLayouts.amp* self)
    {
        pco((NativeLayouts.Native16Block50*)self, (NativeLayouts.apq*)self);
    }

    internal static unsafe void DestroyPrimitiveG(NativeLayouts.ana* self)
    {
        pcl((NativeLayouts.Native16Block54*)self, (NativeLayouts.apo*)self);
    }

    /// <summary>
    /// Performs the same pdl teardown as DeletePrimitiveA but never frees the memory.
    /// </summary>
    internal static unsafe void DestroyPrimitiveA2(NativeLayouts.aly* self)
    {
        pdl((NativeLayouts.Native16Block56*)self, (NativeLayouts.aqe*)self);
    }

    internal static unsafe void DestroyPrimitiveB2(NativeLayouts.alz* self)
    {
        pdj((NativeLayouts.Native16Block62*)self, (NativeLayouts.aqd*)self);
    }

    internal static unsafe void DestroyPrimitiveC2(NativeLayouts.ama* self)
    {
        pdh((NativeLayouts.Native16Block58*)self, (NativeLayouts.aqc*)self);
    }

    /// <summary>
    /// Skips 32 bytes past the node address stored in self to reach the payload; a node at 0x2000
    /// yields 0x2020.
    /// </summary>
    internal static unsafe NativeLayouts.anf* DataPointerAne(NativeLayouts.NativeBlock8_105* self)
    {
        return (NativeLayouts.anf*)(*(long*)self + 32L);
    }

    /// <summary>
    /// Despite its name, returns true when the two stored node addresses differ and false when they
    /// match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqualAng(NativeLayouts.NativeBlock8_38* self, NativeLayouts.NativeBlock8_38* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Stores the node address returned by pck for the key into result; that address is whatever
    /// pck finds for the key.
    /// </summary>
    internal static unsafe NativeLayouts.NativeBlock8_105* FindClashKey(NativeLayouts.NativeBlock16_14* self, NativeLayouts.NativeBlock8_105* result, int* _Keyval)
    {
        *(long*)result = (long)pck(self, _Keyval);
        return result;
    }

    /// <summary>
    /// Copies the first 8 bytes of self into result, so result refers to the same node as self.
    /// </summary>
    internal static unsafe NativeLayouts.NativeBlock8_105* CopyNodeRef(NativeLayouts.NativeBlock16_14* self, NativeLayouts.NativeBlock8_105* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    internal static unsafe void DestroyPrimitiveH(NativeLayouts.NativeBlock16_14* self)
    {
        pcl((NativeLayouts.Native16Block54*)self, (NativeLayouts.apo*)self);
    }

    /// <summary>
    /// Runs oyp on self viewed as Native8Block06 and returns self unchanged.
    /// </summary>
    internal static unsafe NativeLayouts.NativeBlock8_101* FinalizeAni(NativeLayouts.NativeBlock8_101* self)
    {
        oyp((NativeLayouts.Native8Block06*)self);
        return self;
    }

    internal static unsafe NativeLayouts.anj* DataPointerAni(NativeLayouts.NativeBlock8_101* self)
    {
        return (NativeLayouts.anj*)(*(long*)self + 32L);
    }

    /// <summary>
    /// Returns true when the two stored addresses differ, matching IteratorEqualAng.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqualAnk(NativeLayouts.NativeBlock8_34* self, NativeLayouts.NativeBlock8_34* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    internal static unsafe NativeLayouts.NativeBlock8_101* CopyAniRef(NativeLayouts.NativeBlock16_10* self, NativeLayouts.NativeBlock8_101* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    internal static unsafe void DestroyPrimitiveI(NativeLayouts.NativeBlock16_10* self)
    {
        pco((NativeLayouts.Native16Block50*)self, (NativeLayouts.apq*)self);
    }

    /// <summary>
    /// Indexes 8-byte slots from the buffer address held in the first 8 bytes of self; position 5
    /// lies 40 bytes past the start, and _Pos is not range-checked.
    /// </summary>
    internal static unsafe RalreRen.RangeValue** RangeValueAt(NativeLayouts.Block24J* self, ulong _Pos)
    {
        return (RalreRen.RangeValue**)((long)(_Pos * 8) + *(long*)self);
    }

    /// <summary>
    /// Hands the slot to pcp, and ClearRangeValues hands the whole container to ovu; neither does
    /// any work of its own.
    /// </summary>
    internal static unsafe void SetRangeValue(NativeLayouts.Block24J* self, RalreRen.RangeValue** _Val)
    {
        pcp(self, _Val);
    }

    internal static unsafe void ClearRangeValues(NativeLayouts.Block24J* self)
    {
        ovu(self);
    }

    /// <summary>
    /// Skips 16 bytes past the stored node address to reach the payload, as VertexDataPointer does.
    /// </summary>
    internal static unsafe NativeLayouts.ano* DataPointerAnn(NativeLayouts.ann* self)
    {
        return (NativeLayouts.ano*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Returns true when the two stored addresses differ, like the other IteratorEqual variants
    /// that compare with !=.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqualAnp(NativeLayouts.anp* self, NativeLayouts.anp* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Forwards self to ovx; any reset work happens inside that call.
    /// </summary>
    internal static unsafe void ResetAnq(NativeLayouts.anq* self)
    {
        ovx(self);
    }
}
