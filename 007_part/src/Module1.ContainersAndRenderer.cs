/*
 * Connects native records to managed objects and works on raw native buffers. Most records here
 * keep a GCHandle, stored as an IntPtr, in their first eight bytes. Getter, setter, free, assign
 * and move helpers read that handle, change its target, release it, or pass the object it holds to
 * another record. Assign helpers dispose the object they replace when it is disposable, and move
 * helpers clear the source before the destination takes the object. Buffer helpers compute element
 * addresses with fixed strides and cap element counts before turning them into byte sizes; large
 * requests go to cub and small ones to AllocateBlock.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// Takes a block and a size; DestroyHu and DestroyHv pass 56 and 80, the same element sizes
    /// AllocateIr and AllocateIt multiply by.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, ulong p1);

    [DllImport("", EntryPoint="", CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void delete(void* p0);

    /// <summary>
    /// Converts the record's first eight bytes to a GCHandle and casts its target to Command. The
    /// explicit IntPtr-to-GCHandle conversion throws InvalidOperationException on a zero slot, and
    /// a target of another type makes the cast throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static Cutting.Command CommandFromHandle(NativeRecord26* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.Command)_handle.Target;
    }

    /// <summary>
    /// Frees the handle first and then writes zero into the slot, so the record no longer holds the
    /// released handle value; getters and setters on this record then fail until a new handle is
    /// stored.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeCommandHandle(NativeRecord26* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecuritySafeCritical]
    internal static Cutting.Process ProcessFromHandle(NativeRecord37* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.Process)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeProcessHandle(NativeRecord37* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    internal static void ReleaseHa(NativeStd.ha* a)
    {
    }

    /// <summary>
    /// Changes the target of the handle already in the slot instead of allocating a new one, so the
    /// slot value stays the same and must already name an allocated handle; returns the record
    /// pointer so calls can be chained.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord40* SetConditionHandle(NativeRecord40* a, Cutting.ProcessDatabase.ProcessCondition t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord35* SetPauseHandle(NativeRecord35* a, Cutting.Pause t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Replaces the Pause behind the record. When the new object differs from the current one, the
    /// current one is disposed if it implements IDisposable, and then the handle is retargeted.
    /// Passing the object already held does nothing, so it isn't disposed; passing null disposes
    /// the old object and leaves the handle allocated with a null target.
    /// </summary>
    internal static void AssignPause(Interop.PauseRef* a, Cutting.Pause _new_ptr)
    {
        // The PauseRef pointer is read through the NativeRecord35 view, whose handle slot sits at
        // offset zero.
        if (djm((NativeRecord35*)a) != _new_ptr)
        {
            if (djm((NativeRecord35*)a) != null)
            {
                IDisposable disposable = djm((NativeRecord35*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Retargeting happens after disposal, so the handle still reaches the old object while
            // Dispose runs.
            SetPauseHandle((NativeRecord35*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord31* SetEventHandle(NativeRecord31* a, Cutting.CuttingEvent t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same compare, dispose, then retarget rule as AssignPause, applied to a CuttingEvent read
    /// through djo.
    /// </summary>
    internal static void AssignEvent(Interop.EventRef* a, Cutting.CuttingEvent _new_ptr)
    {
        if (djo((NativeRecord31*)a) != _new_ptr)
        {
            if (djo((NativeRecord31*)a) != null)
            {
                IDisposable disposable = djo((NativeRecord31*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetEventHandle((NativeRecord31*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord26* SetCommandHandle(NativeRecord26* a, Cutting.Command t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same rule for a Command: an equal object is left alone, a different one causes the old
    /// disposable to be disposed before the handle is retargeted.
    /// </summary>
    internal static void AssignCommand(Interop.CommandRef* a, Cutting.Command _new_ptr)
    {
        if (CommandFromHandle((NativeRecord26*)a) != _new_ptr)
        {
            if (CommandFromHandle((NativeRecord26*)a) != null)
            {
                IDisposable disposable = CommandFromHandle((NativeRecord26*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetCommandHandle((NativeRecord26*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord37* SetProcessHandle(NativeRecord37* a, Cutting.Process t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same rule for a Process, using ProcessFromHandle for the three reads and SetProcessHandle
    /// for the write.
    /// </summary>
    internal static void AssignProcess(Interop.ProcessRef* a, Cutting.Process _new_ptr)
    {
        if (ProcessFromHandle((NativeRecord37*)a) != _new_ptr)
        {
            if (ProcessFromHandle((NativeRecord37*)a) != null)
            {
                IDisposable disposable = ProcessFromHandle((NativeRecord37*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetProcessHandle((NativeRecord37*)a, _new_ptr);
        }
    }

    /// <summary>
    /// Hands the first word to dgv only when it is nonzero, so an empty handle does nothing; the
    /// word itself isn't cleared here.
    /// </summary>
    internal static void FreeBufferHandle(NativeStd.BufferHandle* a)
    {
        ulong value = (ulong)(*(long*)a);
        if (value != 0uL)
        {
            dgv(value);
        }
    }

    /// <summary>
    /// Allocates room for _Count eight-byte pointers. The cap 2305843009213693951 is the largest
    /// count for which _Count * 8 still fits in a ulong, and it is checked before the multiply.
    /// </summary>
    internal static CCutInstruction** AllocateInstructions(NativeStd.RawArray* a, ulong _Count)
    {
        if (_Count > 2305843009213693951uL)
        {
            cuh();
        }
        // Example: _Count 600 gives 4800 bytes and goes to cub; _Count 10 gives 80 bytes and goes
        // to AllocateBlock; _Count 0 returns null without allocating.
        ulong num = _Count * 8uL;
        void* voidPtr;
        // Zero bytes yield null; requests of 4096 bytes or more go to cub and smaller ones to
        // AllocateBlock, the same split each allocator in this class uses.
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (CCutInstruction**)voidPtr;
    }

    internal static void ResetProxyBase(cdl.proxy_base* a)
    {
    }

    /// <summary>
    /// Returns a unchanged; A_0 isn't read.
    /// </summary>
    internal static WI.WeldInterface* PassThroughInterface(WI.WeldInterface* a, WI.WeldInterface* A_0)
    {
        return a;
    }

    /// <summary>
    /// True only when both dms, on the region viewed as a COrigin, and dmw return true; &amp;&amp;
    /// short-circuits, so dmw isn't called when dms is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsRegionValid(CRegion* a)
    {
        return dms((COrigin*)a) && dmw(a);
    }

    /// <summary>
    /// Passes the first word to dug as is, with no zero check, and leaves the word in place.
    /// </summary>
    internal static void FreeSimpleEntryAHandle(WI.Simple.SimpleEntryA* a)
    {
        dug(*(long*)a);
    }

    /// <summary>
    /// FreeSimpleEntryBHandle and FreeIbHandle both hand their first word to duh.
    /// </summary>
    internal static void FreeSimpleEntryBHandle(WI.Simple.SimpleEntryB* a)
    {
        duh(*(long*)a);
    }

    internal static void FreeIbHandle(PT.ib* a)
    {
        duh(*(long*)a);
    }

    /// <summary>
    /// Converts the int exponent to double for Math.Pow; Power(2, -3) is 0.125 and Power(x, 0) is 1
    /// for any x, NaN included.
    /// </summary>
    internal static double Power(double _Left, int _Right)
    {
        return Math.Pow(_Left, (double)_Right);
    }

    /// <summary>
    /// Writes base + _Offset * 56 into b, taking the base from the container's first word, and
    /// returns b. With base 0x1000 and _Offset 3 the result is 0x10A8. No bounds check is made.
    /// </summary>
    internal static NativeStd.ho* ElementAddress(NativeStd.hq* a, NativeStd.ho* b, ulong _Offset)
    {
        *(long*)b = (long)_Offset * 56L + *(long*)a;
        return b;
    }

    /// <summary>
    /// Stores _Ptr as the iterator's only word; the container argument isn't read.
    /// </summary>
    internal static NativeStd.ho* SetIteratorPointer(NativeStd.hq* a, NativeStd.ho* b, CCutObject* _Ptr)
    {
        *(long*)b = (long)_Ptr;
        return b;
    }

    /// <summary>
    /// Reinterprets the container pointer as an iterator view; nothing is copied.
    /// </summary>
    internal static NativeStd.ie* AsIterator(NativeStd.hq* a)
    {
        return (NativeStd.ie*)a;
    }

    internal static NativeStd.ie* AsIteratorView(NativeStd.hq* a)
    {
        return (NativeStd.ie*)a;
    }

    internal static void ReleaseRange(NativeStd.hq* a, CCutObject* A_0, CCutObject* A_1)
    {
    }

    /// <summary>
    /// Compares the requested capacity with MaxContainerSize before calling dou, and calls dop when
    /// it is larger; a request equal to the maximum passes the check.
    /// </summary>
    internal static void ReserveCapacity(NativeStd.hq* a, ulong _Newcapacity)
    {
        if (_Newcapacity > MaxContainerSize(a))
        {
            dop();
        }
        dou(a, _Newcapacity);
    }

    internal static NativeStd.ie* ReturnIterator(NativeStd.hq* a, NativeStd.ie* b)
    {
        return b;
    }

    /// <summary>
    /// The container's first word is taken as the address of its first 56-byte element.
    /// </summary>
    internal static CCutObject* GetBegin(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    internal static CCutObject* GetBeginView(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    /// <summary>
    /// Uses the same 56-byte stride as ElementAddress but returns the pointer itself; _Pos isn't
    /// checked against any size, so it must already be in range.
    /// </summary>
    internal static CCutObject* ElementAt(NativeStd.hq* a, ulong _Pos)
    {
        return (CCutObject*)((long)(_Pos * 56uL) + *(long*)a);
    }

    internal static CCutObject* ElementAtView(NativeStd.hq* a, ulong _Pos)
    {
        return (CCutObject*)((long)(_Pos * 56uL) + *(long*)a);
    }

    /// <summary>
    /// Returns the same cap that AllocateObjects and AllocateIr apply: the largest count whose size
    /// in 56-byte elements fits in a ulong.
    /// </summary>
    internal static ulong MaxContainerSize(NativeStd.hq* a)
    {
        return 329406144173384850uL;
    }

    internal static CCutObject* GetFirst(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    internal static CCutObject* GetFirstView(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    /// <summary>
    /// Copies the container's first word into b; the two CopyBeginTo overloads below do the same
    /// for an hn and an ho.
    /// </summary>
    internal static NativeStd.hn* CopyIteratorTo(NativeStd.hq* a, NativeStd.hn* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static NativeStd.hn* CopyBeginTo(NativeStd.hq* a, NativeStd.hn* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static NativeStd.ho* CopyBeginTo(NativeStd.hq* a, NativeStd.ho* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static CCutObject* GetLast(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    internal static CCutObject* GetLastView(NativeStd.hq* a)
    {
        return (CCutObject*)(*(long*)a);
    }

    /// <summary>
    /// Skips dsa when both pointers name the same container, so self-assignment leaves it
    /// untouched; otherwise both are passed as iu views.
    /// </summary>
    internal static void AssignContainer(NativeStd.hq* a, NativeStd.hq* _Right)
    {
        if (a != _Right)
        {
            dsa((NativeStd.iu*)a, (NativeStd.iu*)_Right);
        }
    }

    /// <summary>
    /// Passes the target size and a pointer to the fill element on to drd.
    /// </summary>
    internal static void ResizeFill(NativeStd.hq* a, ulong _Newsize, CCutObject* _Val)
    {
        drd(a, _Newsize, _Val);
    }

    /// <summary>
    /// drn writes its result into b, which is returned so the call can be used inline; _Where is
    /// passed by value.
    /// </summary>
    internal static NativeStd.ho* InsertAt(NativeStd.hq* a, NativeStd.ho* b, NativeStd.hn _Where, CCutObject* _Val)
    {
        drn(a, b, _Where, _Val);
        return b;
    }

    internal static NativeStd.ho* InsertAtView(NativeStd.hq* a, NativeStd.ho* b, NativeStd.hn _Where, CCutObject* _Val)
    {
        dro(a, b, _Where, _Val);
        return b;
    }

    /// <summary>
    /// PushBack goes through drp and PushBackView through drq; both take the element by pointer.
    /// </summary>
    internal static void PushBack(NativeStd.hq* a, CCutObject* _Val)
    {
        drp(a, _Val);
    }

    internal static void PushBackView(NativeStd.hq* a, CCutObject* _Val)
    {
        drq(a, _Val);
    }

    /// <summary>
    /// Passes the whole container to dor; FreeJkHandle calls a dor overload with a raw word
    /// instead.
    /// </summary>
    internal static void ClearContainer(NativeStd.hq* a)
    {
        dor(a);
    }

    /// <summary>
    /// Forwards to DestroyHu, so the block is handed to dto and then deleted.
    /// </summary>
    internal static void FreeHuHandle(NativeStd.hu* a)
    {
        DestroyHu(a);
    }

    internal static void FreeHvHandle(NativeStd.hv* a)
    {
        DestroyHv(a);
    }

    /// <summary>
    /// Returns early when a and _Right are the same object, which keeps ctm from running on _Right
    /// before cto reads it; otherwise ctm runs on a, then cto gets a and _Right, and a is returned.
    /// </summary>
    internal static NativeStd.StdFacet* AssignVector(NativeStd.StdFacet* a, NativeStd.StdFacet* _Right)
    {
        if (a == _Right)
        {
            return a;
        }
        ctm(a);
        cto(a, _Right);
        return a;
    }

    internal static void FreeCdlHandle(cdl.hs* a)
    {
        duf(*(long*)a);
    }

    /// <summary>
    /// Calls dto on the block named by the first word before passing that block to delete with size
    /// 56; the slot isn't zeroed afterwards.
    /// </summary>
    internal static void DestroyHu(NativeStd.hu* a)
    {
        dto((NativeStd.jf*)a, *(long*)a);
        delete((void*)(*(long*)a), 56uL);
    }

    /// <summary>
    /// Same order as DestroyHu, with dtp and size 80.
    /// </summary>
    internal static void DestroyHv(NativeStd.hv* a)
    {
        dtp((NativeStd.jh*)a, *(long*)a);
        delete((void*)(*(long*)a), 80uL);
    }

    /// <summary>
    /// Zeroes the first word and returns a; whatever it pointed to isn't released here.
    /// </summary>
    internal static PT.ia* ResetPtrIa(PT.ia* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static PT.ib* ResetPtrIb(PT.ib* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static void ReleaseJa(PT.ja* a)
    {
        dvn((NativeStd.iw*)a);
    }

    internal static void ReleaseJg(NativeStd.jg* a)
    {
        dvg((NativeStd.jv*)a);
    }

    internal static void ReleaseJe(NativeStd.je* a)
    {
        dvh((NativeStd.jw*)a);
    }

    /// <summary>
    /// Same steps as AllocateInstructions for 56-byte elements; 329406144173384850 * 56 is the
    /// largest multiple of 56 within ulong range. Example: 73 elements need 4088 bytes and go to
    /// AllocateBlock, 74 need 4144 and go to cub.
    /// </summary>
    internal static NativeStd.ir* AllocateIr(NativeStd.jf* a, ulong _Count)
    {
        if (_Count > 329406144173384850uL)
        {
            cuh();
        }
        ulong num = _Count * 56uL;
        void* voidPtr;
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (NativeStd.ir*)voidPtr;
    }

    /// <summary>
    /// 80-byte elements with their own overflow cap: 51 elements make 4080 bytes and use
    /// AllocateBlock, 52 make 4160 and use cub.
    /// </summary>
    internal static NativeStd.it* AllocateIt(NativeStd.jh* a, ulong _Count)
    {
        if (_Count > 230584300921369395uL)
        {
            cuh();
        }
        ulong num = _Count * 80uL;
        void* voidPtr;
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (NativeStd.it*)voidPtr;
    }

    /// <summary>
    /// Calls dor only for a nonzero first word and leaves the word unchanged.
    /// </summary>
    internal static void FreeJkHandle(NativeStd.jk* a)
    {
        ulong value = (ulong)(*(long*)a);
        if (value != 0uL)
        {
            dor(value);
        }
    }

    /// <summary>
    /// Same cap and split as AllocateIr, returning the block typed as CCutObject, the 56-byte
    /// stride that ElementAt walks.
    /// </summary>
    internal static CCutObject* AllocateObjects(NativeStd.ie* a, ulong _Count)
    {
        if (_Count > 329406144173384850uL)
        {
            cuh();
        }
        ulong num = _Count * 56uL;
        void* voidPtr;
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (CCutObject*)voidPtr;
    }

    /// <summary>
    /// Equals the AllocateIr cap; MaxSizeHv below equals the AllocateIt cap.
    /// </summary>
    internal static ulong MaxSizeHu(NativeStd.hu* a)
    {
        return 329406144173384850uL;
    }

    internal static ulong MaxSizeHv(NativeStd.hv* a)
    {
        return 230584300921369395uL;
    }

    /// <summary>
    /// Returns the same value as the AllocateSimpleHw cap and MaxSizeIw.
    /// </summary>
    internal static ulong MaxSizeHx(NativeStd.hx* a)
    {
        return 461168601842738790uL;
    }

    /// <summary>
    /// Works on the magnitude: zero never exceeds, a magnitude under 0.0001 always does, otherwise
    /// ceil(log10) is compared with precision. 1234.5 gives log10 3.09 and ceiling 4, so precision
    /// 4 returns true and 5 returns false; exactly 1000 gives 3, so precision 3 already returns
    /// true. NaN returns false because each comparison with NaN fails; infinity returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsPrecisionExceeded(double* v, ulong precision)
    {
        double num = Math.Abs(*v);
        return num != 0.0 && (num < 0.0001 || Math.Ceiling(Math.Log10(num)) >= (double)precision);
    }

    internal static void ResetJx(NativeStd.jx* a)
    {
    }

    /// <summary>
    /// 40-byte entries: 102 entries take 4080 bytes and use AllocateBlock, 103 take 4120 and use
    /// cub.
    /// </summary>
    internal static WI.Simple.SimpleEntryC* AllocateSimpleHw(NativeStd.ji* a, ulong _Count)
    {
        if (_Count > 461168601842738790uL)
        {
            cuh();
        }
        ulong num = _Count * 40uL;
        void* voidPtr;
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (WI.Simple.SimpleEntryC*)voidPtr;
    }

    internal static ulong MaxSizeIw(NativeStd.iw* a)
    {
        return 461168601842738790uL;
    }

    /// <summary>
    /// Returns the largest count whose product with 16 fits in a ulong.
    /// </summary>
    internal static ulong MaxSizeIx(NativeStd.ix* a)
    {
        return 1152921504606846975uL;
    }

    internal static void ResetKb(NativeStd.kb* a)
    {
    }

    /// <summary>
    /// Calls dvp only for a nonzero first word and leaves the word unchanged.
    /// </summary>
    internal static void FreeKfHandle(NativeStd.kf* a)
    {
        ulong value = (ulong)(*(long*)a);
        if (value != 0uL)
        {
            dvp(value);
        }
    }

    /// <summary>
    /// Returns the same value as the AllocateInstructions cap for eight-byte items.
    /// </summary>
    internal static ulong MaxSizeIy(NativeStd.iy* a)
    {
        return 2305843009213693951uL;
    }

    /// <summary>
    /// Wraps Math.Abs; -0.0 becomes 0.0 and NaN stays NaN.
    /// </summary>
    internal static double abs(double _Xx)
    {
        return Math.Abs(_Xx);
    }

    /// <summary>
    /// Empty body, so this placement form releases nothing.
    /// </summary>
    internal static void delete(void* A_0, void* A_1, w.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// The line width is the renderer's first four bytes, the same slot SetLineWidth writes.
    /// </summary>
    internal static int GetLineWidth(CCutRenderer* a)
    {
        return *(int*)a; // +0, unsigned int
    }

    /// <summary>
    /// Stores the width as given, with no range check.
    /// </summary>
    internal static void SetLineWidth(CCutRenderer* a, int nLineWidth)
    {
        *(int*)a = nLineWidth; // +0, unsigned int
    }

    internal static CCutRenderer* ReturnRenderer(CCutRenderer* a)
    {
        return a;
    }

    /// <summary>
    /// Moves the database object from _right into a. _right keeps its handle allocated but its
    /// target becomes null, then AssignCutProcessDatabase disposes a's previous object if it is
    /// disposable and different, and installs the moved one. If a and _right are the same record,
    /// the target is cleared and then restored, so the object is kept and not disposed.
    /// </summary>
    internal static Interop.kr* MoveAssignProcessDatabase(Interop.kr* a, Interop.kr* _right)
    {
        Cutting.ProcessDatabase.CutProcessDatabase cutProcessDatabase = GetCutProcessDatabase((NativeRecord38*)_right);
        // The source is cleared before the destination is assigned, so the source no longer
        // reaches the moved object.
        SetCutProcessDatabase((NativeRecord38*)_right, null);
        AssignCutProcessDatabase(a, cutProcessDatabase);
        return a;
    }

    /// <summary>
    /// Moves like MoveAssignProcessDatabase but allocates a new GCHandle for the destination and
    /// writes it into a's first word without reading the old contents, so a is treated as
    /// uninitialised; a null source target still produces an allocated handle, with a null target.
    /// </summary>
    [SpecialName]
    internal static Interop.kr* MoveConstructProcessDatabase(Interop.kr* a, Interop.kr* _right)
    {
        Cutting.ProcessDatabase.CutProcessDatabase cutProcessDatabase = GetCutProcessDatabase((NativeRecord38*)_right);
        SetCutProcessDatabase((NativeRecord38*)_right, null);
        IntPtr pointer = (IntPtr)GCHandle.Alloc(cutProcessDatabase);
        *(long*)a = (long)pointer.ToPointer();
        return a;
    }

    /// <summary>
    /// Same move steps as the process-database pair, for a CutProcessDatabaseRecord.
    /// </summary>
    internal static Interop.ks* MoveAssignRecord(Interop.ks* a, Interop.ks* _right)
    {
        Cutting.ProcessDatabase.CutProcessDatabaseRecord processDatabaseRecord = GetProcessRecord((NativeRecord39*)_right);
        SetProcessRecord((NativeRecord39*)_right, null);
        AssignProcessRecord(a, processDatabaseRecord);
        return a;
    }

    /// <summary>
    /// Allocates a new handle for a, as MoveConstructProcessDatabase does, after clearing the
    /// source record's target.
    /// </summary>
    [SpecialName]
    internal static Interop.ks* MoveConstructRecord(Interop.ks* a, Interop.ks* _right)
    {
        Cutting.ProcessDatabase.CutProcessDatabaseRecord processDatabaseRecord = GetProcessRecord((NativeRecord39*)_right);
        SetProcessRecord((NativeRecord39*)_right, null);
        IntPtr pointer = (IntPtr)GCHandle.Alloc(processDatabaseRecord);
        *(long*)a = (long)pointer.ToPointer();
        return a;
    }

    /// <summary>
    /// Like the other getters in this class that read the slot, this uses the explicit
    /// IntPtr-to-GCHandle conversion, which throws on a zero slot, so a freed record mustn't be
    /// read.
    /// </summary>
    [SecuritySafeCritical]
    internal static Cutting.ProcessDatabase.CutProcessDatabase GetCutProcessDatabase(NativeRecord38* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.ProcessDatabase.CutProcessDatabase)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeCutProcessDatabaseHandle(NativeRecord38* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecuritySafeCritical]
    internal static Cutting.ProcessDatabase.CutProcessDatabaseRecord GetProcessRecord(NativeRecord39* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.ProcessDatabase.CutProcessDatabaseRecord)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeRecordHandle(NativeRecord39* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord38* SetCutProcessDatabase(NativeRecord38* a, Cutting.ProcessDatabase.CutProcessDatabase t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Reads the current object up to three times through the handle; the comparison comes first,
    /// so assigning the object already held does nothing and doesn't dispose something still in
    /// use.
    /// </summary>
    internal static void AssignCutProcessDatabase(Interop.kr* a, Cutting.ProcessDatabase.CutProcessDatabase _new_ptr)
    {
        if (GetCutProcessDatabase((NativeRecord38*)a) != _new_ptr)
        {
            if (GetCutProcessDatabase((NativeRecord38*)a) != null)
            {
                IDisposable disposable = GetCutProcessDatabase((NativeRecord38*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetCutProcessDatabase((NativeRecord38*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord39* SetProcessRecord(NativeRecord39* a, Cutting.ProcessDatabase.CutProcessDatabaseRecord t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    internal static void AssignProcessRecord(Interop.ks* a, Cutting.ProcessDatabase.CutProcessDatabaseRecord _new_ptr)
    {
        if (GetProcessRecord((NativeRecord39*)a) != _new_ptr)
        {
            if (GetProcessRecord((NativeRecord39*)a) != null)
            {
                IDisposable disposable = GetProcessRecord((NativeRecord39*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetProcessRecord((NativeRecord39*)a, _new_ptr);
        }
    }

    /// <summary>
    /// Forwards to ResetLeHandle, which passes the same address to ebf as both an lg and an lh
    /// view.
    /// </summary>
    internal static void ResetStdLe(NativeStd.kx* a)
    {
        ResetLeHandle((NativeStd.le*)a);
    }

    /// <summary>
    /// Takes the Global from _right, clears _right's target, then hands the object to AssignGlobal
    /// on a.
    /// </summary>
    internal static Interop.kz* MoveAssignGlobal(Interop.kz* a, Interop.kz* _right)
    {
        Cutting.Global global = GetGlobal((NativeRecord32*)_right);
        SetGlobal((NativeRecord32*)_right, null);
        AssignGlobal(a, global);
        return a;
    }

    /// <summary>
    /// Allocates a new handle for the moved Global and writes it into a without reading what a held
    /// before.
    /// </summary>
    [SpecialName]
    internal static Interop.kz* MoveConstructGlobal(Interop.kz* a, Interop.kz* _right)
    {
        Cutting.Global global = GetGlobal((NativeRecord32*)_right);
        SetGlobal((NativeRecord32*)_right, null);
        IntPtr pointer = (IntPtr)GCHandle.Alloc(global);
        *(long*)a = (long)pointer.ToPointer();
        return a;
    }

    internal static void ResetLeHandle(NativeStd.le* a)
    {
        ebf((NativeStd.lg*)a, (NativeStd.lh*)a);
    }

    /// <summary>
    /// Returns the Result behind the record's handle; FreeParserHandle releases the same slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static Cutting.LanguageParser.Result GetParserResult(NativeRecord34* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.LanguageParser.Result)_handle.Target;
    }

    [SecuritySafeCritical]
    internal static Cutting.Global GetGlobal(NativeRecord32* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.Global)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeGlobalHandle(NativeRecord32* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecuritySafeCritical]
    internal static Cutting.CutterData GetCutterData(NativeRecord29* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.CutterData)_handle.Target;
    }

    [SecuritySafeCritical]
    internal static Cutting.CutStreamVariables GetCutStreamVariables(NativeRecord28* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.CutStreamVariables)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeStreamHandle(NativeRecord28* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord32* SetGlobal(NativeRecord32* a, Cutting.Global t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    internal static void AssignGlobal(Interop.kz* a, Cutting.Global _new_ptr)
    {
        if (GetGlobal((NativeRecord32*)a) != _new_ptr)
        {
            if (GetGlobal((NativeRecord32*)a) != null)
            {
                IDisposable disposable = GetGlobal((NativeRecord32*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetGlobal((NativeRecord32*)a, _new_ptr);
        }
    }

    /// <summary>
    /// Same compare, dispose, then retarget rule, using SetStreamVariables, declared further down,
    /// for the final write.
    /// </summary>
    internal static void AssignStreamVariables(Interop.lb* a, Cutting.CutStreamVariables _new_ptr)
    {
        if (GetCutStreamVariables((NativeRecord28*)a) != _new_ptr)
        {
            if (GetCutStreamVariables((NativeRecord28*)a) != null)
            {
                IDisposable disposable = GetCutStreamVariables((NativeRecord28*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetStreamVariables((NativeRecord28*)a, _new_ptr);
        }
    }

    /// <summary>
    /// Overwrites the first word with ebz's result for the lh view of the same address; the
    /// previous word isn't read or released here.
    /// </summary>
    internal static void AssignLeHandle(NativeStd.le* a)
    {
        *(long*)a = (long)ebz((NativeStd.lh*)a);
    }

    internal static void ResetLs(NativeStd.ls* a)
    {
        eca((NativeStd.lr*)a);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord28* SetStreamVariables(NativeRecord28* a, Cutting.CutStreamVariables t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same cap as AllocateLf applies for 48-byte elements.
    /// </summary>
    internal static ulong MaxSizeLe(NativeStd.le* a)
    {
        return 384307168202282325uL;
    }

    /// <summary>
    /// 48-byte elements: 85 take 4080 bytes and use AllocateBlock, 86 take 4128 and use cub.
    /// </summary>
    internal static NativeStd.lf* AllocateLf(NativeStd.lh* a, ulong _Count)
    {
        if (_Count > 384307168202282325uL)
        {
            cuh();
        }
        ulong num = _Count * 48uL;
        void* voidPtr;
        if (num == 0uL)
        {
            voidPtr = null;
        }
        else if (num >= 4096uL)
        {
            voidPtr = cub(num);
        }
        else
        {
            voidPtr = AllocateBlock(num);
        }
        return (NativeStd.lf*)voidPtr;
    }

    /// <summary>
    /// Calls eee with zero as the second argument and the given color action.
    /// </summary>
    internal static void ResetCutterBase(CCutterBase* a, CColorAction* color)
    {
        eee(a, 0u, color);
    }

    /// <summary>
    /// Takes the CutterBase from _right, clears _right's target, then AssignCutterBase disposes a's
    /// previous object when it differs and installs the moved one.
    /// </summary>
    internal static Interop.lu* MoveAssignCutterBase(Interop.lu* a, Interop.lu* _right)
    {
        EvdeVik.Cutting.CutterBase cutterBase = GetCutterBase((NativeRecord46*)_right);
        SetCutterBase((NativeRecord46*)_right, null);
        AssignCutterBase(a, cutterBase);
        return a;
    }

    /// <summary>
    /// Writes a newly allocated handle for the moved CutterBase into a without reading the old
    /// slot.
    /// </summary>
    [SpecialName]
    internal static Interop.lu* MoveConstructCutterBase(Interop.lu* a, Interop.lu* _right)
    {
        EvdeVik.Cutting.CutterBase cutterBase = GetCutterBase((NativeRecord46*)_right);
        SetCutterBase((NativeRecord46*)_right, null);
        IntPtr pointer = (IntPtr)GCHandle.Alloc(cutterBase);
        *(long*)a = (long)pointer.ToPointer();
        return a;
    }

    [SecuritySafeCritical]
    internal static EvdeVik.Cutting.CutterBase GetCutterBase(NativeRecord46* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (EvdeVik.Cutting.CutterBase)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeCutterBaseHandle(NativeRecord46* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord46* SetCutterBase(NativeRecord46* a, EvdeVik.Cutting.CutterBase t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same compare, dispose, then retarget rule as the other assign helpers.
    /// </summary>
    internal static void AssignCutterBase(Interop.lu* a, EvdeVik.Cutting.CutterBase _new_ptr)
    {
        if (GetCutterBase((NativeRecord46*)a) != _new_ptr)
        {
            if (GetCutterBase((NativeRecord46*)a) != null)
            {
                IDisposable disposable = GetCutterBase((NativeRecord46*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetCutterBase((NativeRecord46*)a, _new_ptr);
        }
    }

    internal static void delete(void* A_0, void* A_1, aa.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Forwards to ResetLz, which passes the same address to eix as both an mc and an md view.
    /// </summary>
    internal static void ResetLw(NativeStd.lw* a)
    {
        ResetLz((NativeStd.lz*)a);
    }

    internal static void ResetLz(NativeStd.lz* a)
    {
        eix((NativeStd.mc*)a, (NativeStd.md*)a);
    }

    /// <summary>
    /// Same move-assign steps for a CutterList: clear the source target, then assign into a.
    /// </summary>
    internal static Interop.ma* MoveAssignCutterList(Interop.ma* a, Interop.ma* _right)
    {
        Cutting.CutterList cutterList = GetCutterList((NativeRecord30*)_right);
        SetCutterList((NativeRecord30*)_right, null);
        AssignCutterList(a, cutterList);
        return a;
    }

    /// <summary>
    /// Allocates a new handle for the moved CutterList and stores it in a's first word.
    /// </summary>
    [SpecialName]
    internal static Interop.ma* MoveConstructCutterList(Interop.ma* a, Interop.ma* _right)
    {
        Cutting.CutterList cutterList = GetCutterList((NativeRecord30*)_right);
        SetCutterList((NativeRecord30*)_right, null);
        IntPtr pointer = (IntPtr)GCHandle.Alloc(cutterList);
        *(long*)a = (long)pointer.ToPointer();
        return a;
    }

    [SecuritySafeCritical]
    internal static Cutting.CutterList GetCutterList(NativeRecord30* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        return (Cutting.CutterList)_handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeCutterListHandle(NativeRecord30* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }

    /// <summary>
    /// Disposes the old CutterData only when it differs from the new one and is disposable, then
    /// retargets through SetCutterData.
    /// </summary>
    internal static void AssignCutterData(Interop.la* a, Cutting.CutterData _new_ptr)
    {
        if (GetCutterData((NativeRecord29*)a) != _new_ptr)
        {
            if (GetCutterData((NativeRecord29*)a) != null)
            {
                IDisposable disposable = GetCutterData((NativeRecord29*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetCutterData((NativeRecord29*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord30* SetCutterList(NativeRecord30* a, Cutting.CutterList t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Same rule for a CutterList, reading through GetCutterList and writing through SetCutterList.
    /// </summary>
    internal static void AssignCutterList(Interop.ma* a, Cutting.CutterList _new_ptr)
    {
        if (GetCutterList((NativeRecord30*)a) != _new_ptr)
        {
            if (GetCutterList((NativeRecord30*)a) != null)
            {
                IDisposable disposable = GetCutterList((NativeRecord30*)a) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            SetCutterList((NativeRecord30*)a, _new_ptr);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static NativeRecord29* SetCutterData(NativeRecord29* a, Cutting.CutterData t)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Target = t; // +0, System::IntPtr
        return a;
    }

    /// <summary>
    /// Frees the parser result handle and zeroes the slot, after which GetParserResult on this
    /// record throws until a new handle is stored.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeParserHandle(NativeRecord34* a)
    {
        nint _this = new IntPtr(*(long*)a); // +0, System::IntPtr
        GCHandle _handle = (GCHandle)_this;
        _handle.Free();
        *(long*)a = 0; // +0, System::IntPtr
    }
}
