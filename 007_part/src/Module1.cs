/*
 * Connects native record slots to managed objects and backs the startup and shutdown bookkeeping
 * of a mixed native and managed module. Every slot helper reads the slot's first eight bytes as a
 * GCHandle value: Get returns the handle's target, Store retargets it, Free releases it and zeroes
 * the slot, and Replace disposes the old target before storing a different one. MoveAssign and
 * MoveConstruct take the object out of a source slot by setting the source's target to null. The
 * two allocators check a count against a ceiling and pick an allocation routine by byte size.
 * LoadLanguageSupport keeps a failure message in a handle-backed slot, takes a reference on cqu
 * and rethrows any failure as ModuleLoadException; the unload handlers later drop that reference
 * and run the exit callbacks.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1 {
    /// <summary>
    /// Passing the object the slot already holds does nothing. A different object, null included,
    /// replaces the old one, and only the old one is disposed. The handle itself stays allocated,
    /// so the slot's eight bytes never change here.
    /// </summary>
    internal static unsafe void ReplaceParserResult(Interop.ParserResultHandle* slot, Cutting.LanguageParser.Result newValue) {
        Cutting.LanguageParser.Result current = GetParserResult((NativeRecord34*)slot);
        // The casts to object make this a reference comparison, so an == operator overloaded on
        // the result type cannot affect which branch runs.
        if ((object)current != (object)newValue) {
            // The old target is disposed only if it implements IDisposable; a null target fails
            // the as-cast and is skipped.
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreParserResult((NativeRecord34*)slot, newValue);
        }
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord34* StoreParserResult(NativeRecord34* slot, Cutting.LanguageParser.Result value) {
        // The slot must already hold an allocated handle: converting a zero IntPtr to GCHandle
        // throws InvalidOperationException, so calling this after the matching Free helper fails.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        // Retargeting keeps the handle value the same, so native code holding the slot still sees
        // a valid handle; the slot pointer is returned unchanged for chaining.
        handle.Target = value;
        return slot;
    }
    [SecuritySafeCritical]
    internal static unsafe Cutting.Control GetControl(NativeRecord27* slot) {
        // A null target comes back as null, while a target of another type throws
        // InvalidCastException at the cast.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (Cutting.Control)handle.Target;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeControlHandle(NativeRecord27* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        // Once freed, the handle value must not be reused. Zeroing the slot makes any later Get or
        // Store on it fail at the GCHandle conversion.
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Works like ReplaceParserResult but for Control slots: same-reference calls do nothing, and
    /// only a different old target is disposed.
    /// </summary>
    internal static unsafe void ReplaceControl(Interop.ControlSlot* slot, Cutting.Control newValue) {
        Cutting.Control current = GetControl((NativeRecord27*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreControl((NativeRecord27*)slot, newValue);
        }
    }
    /// <summary>
    /// The result does not depend on the holder. 2305843009213693951 is 2^61 - 1, the largest count
    /// for which count * 8, the per-element size used in AllocateArray, still fits in a ulong.
    /// </summary>
    internal static unsafe ulong GetMaxElementCount(NativeStd.SizeHolder* holder) {
        return 2305843009213693951ul;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeRecord27* StoreControl(NativeRecord27* slot, Cutting.Control value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    internal static unsafe NativeAtl.AtlString* AllocateArray(NativeStd.ArrayAllocator* allocator, ulong count) {
        // The ceiling is tested before the multiplication below, so a count that passes cannot
        // make count * 8 wrap around.
        if (count > 2305843009213693951ul) {
            cuh();
        }
        // Sizes are bucketed: count 0 gives size 0 and a null block; count 10 gives 80 bytes,
        // below 4096, so AllocateBlock serves it; count 600 gives 4800 bytes, so cub serves it. A
        // size of exactly 4096 (count 512) also goes to cub.
        ulong size = count * 8ul;
        void* block;
        if (size == 0ul) {
            block = null;
        } else if (size >= 4096ul) {
            block = cub(size);
        } else {
            block = AllocateBlock(size);
        }
        return (NativeAtl.AtlString*)block;
    }
    /// <summary>
    /// The holder pointer is passed straight to enj with no size or count.
    /// </summary>
    internal static unsafe void DeallocateVector(NativeStd.SizeHolder* holder) {
        enj(holder);
    }
    /// <summary>
    /// The source's target is cleared before the Replace, so only the destination refers to the
    /// moved object. If slot and right are the same, the value is read, the target set to null, and
    /// Replace then stores the value back, so a self-move keeps the object.
    /// </summary>
    internal static unsafe Interop.InterrogationEventSlot* MoveAssignInterrogationEvent(Interop.InterrogationEventSlot* slot, Interop.InterrogationEventSlot* right) {
        Cutting.InterrogationEvent value = GetInterrogationEvent((NativeRecord33*)right);
        StoreInterrogationEvent((NativeRecord33*)right, null);
        ReplaceInterrogationEvent(slot, value);
        return slot;
    }
    /// <summary>
    /// The destination's eight bytes are overwritten without being read, so any handle they held is
    /// not freed here. A new Normal handle is allocated, and the source keeps its own handle, now
    /// targeting null.
    /// </summary>
    internal static unsafe Interop.InterrogationEventSlot* MoveConstructInterrogationEvent(Interop.InterrogationEventSlot* slot, Interop.InterrogationEventSlot* right) {
        Cutting.InterrogationEvent value = GetInterrogationEvent((NativeRecord33*)right);
        StoreInterrogationEvent((NativeRecord33*)right, null);
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
        return slot;
    }
    [SecuritySafeCritical]
    internal static unsafe Cutting.InterrogationEvent GetInterrogationEvent(NativeRecord33* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (Cutting.InterrogationEvent)handle.Target;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeInterrogationEventHandle(NativeRecord33* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord33* StoreInterrogationEvent(NativeRecord33* slot, Cutting.InterrogationEvent value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    /// <summary>
    /// MoveAssignInterrogationEvent ends up here. The destination's previous event is disposed only
    /// when it differs by reference from the incoming one.
    /// </summary>
    internal static unsafe void ReplaceInterrogationEvent(Interop.InterrogationEventSlot* slot, Cutting.InterrogationEvent newValue) {
        Cutting.InterrogationEvent current = GetInterrogationEvent((NativeRecord33*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreInterrogationEvent((NativeRecord33*)slot, newValue);
        }
    }
    /// <summary>
    /// Same move sequence as MoveAssignInterrogationEvent but for Port slots: read the source, null
    /// its target, then Replace into the destination.
    /// </summary>
    internal static unsafe Interop.PortSlot* MoveAssignPort(Interop.PortSlot* slot, Interop.PortSlot* right) {
        Cutting.Port value = GetPort((NativeRecord36*)right);
        StorePort((NativeRecord36*)right, null);
        ReplacePort(slot, value);
        return slot;
    }
    [SecuritySafeCritical]
    internal static unsafe Cutting.Port GetPort(NativeRecord36* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (Cutting.Port)handle.Target;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreePortHandle(NativeRecord36* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Reference-equal values leave the slot untouched, so an object is never disposed and then
    /// stored again.
    /// </summary>
    internal static unsafe void ReplacePort(Interop.PortSlot* slot, Cutting.Port newValue) {
        Cutting.Port current = GetPort((NativeRecord36*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StorePort((NativeRecord36*)slot, newValue);
        }
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord36* StorePort(NativeRecord36* slot, Cutting.Port value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    /// <summary>
    /// Moves a RegistrationMark the same way: the source keeps its handle but targets null
    /// afterwards.
    /// </summary>
    internal static unsafe Interop.RegistrationMarkSlot* MoveAssignRegistrationMark(Interop.RegistrationMarkSlot* slot, Interop.RegistrationMarkSlot* right) {
        Cutting.RegistrationMark value = GetRegistrationMark((NativeRecord42*)right);
        StoreRegistrationMark((NativeRecord42*)right, null);
        ReplaceRegistrationMark(slot, value);
        return slot;
    }
    /// <summary>
    /// Unlike MoveAssignRegistrationMark, this does not dispose anything: it writes a freshly
    /// allocated handle into the destination.
    /// </summary>
    internal static unsafe Interop.RegistrationMarkSlot* MoveConstructRegistrationMark(Interop.RegistrationMarkSlot* slot, Interop.RegistrationMarkSlot* right) {
        Cutting.RegistrationMark value = GetRegistrationMark((NativeRecord42*)right);
        StoreRegistrationMark((NativeRecord42*)right, null);
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
        return slot;
    }
    [SecuritySafeCritical]
    internal static unsafe Cutting.RegistrationMark GetRegistrationMark(NativeRecord42* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (Cutting.RegistrationMark)handle.Target;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRegistrationMarkHandle(NativeRecord42* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord42* StoreRegistrationMark(NativeRecord42* slot, Cutting.RegistrationMark value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    /// <summary>
    /// The old RegistrationMark is disposed before the new one is stored; if Dispose throws, the
    /// slot keeps the old target.
    /// </summary>
    internal static unsafe void ReplaceRegistrationMark(Interop.RegistrationMarkSlot* slot, Cutting.RegistrationMark newValue) {
        Cutting.RegistrationMark current = GetRegistrationMark((NativeRecord42*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreRegistrationMark((NativeRecord42*)slot, newValue);
        }
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeHandle(NativeRecord29* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Reads through djh and writes through SetConditionHandle instead of a Get/Store pair, but
    /// keeps the same compare, dispose and store order.
    /// </summary>
    internal static unsafe void ReplaceProcessCondition(Interop.ProcessConditionSlot* slot, Cutting.ProcessDatabase.ProcessCondition newValue) {
        Cutting.ProcessDatabase.ProcessCondition current = djh((NativeRecord40*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            SetConditionHandle((NativeRecord40*)slot, newValue);
        }
    }
    /// <summary>
    /// Has an empty body, so calls leave the archive unchanged.
    /// </summary>
    internal static unsafe void SerializeProcessCondition(CProcessCondition* condition, CArchiveXML* archive) {
    }
    /// <summary>
    /// Only whether the slot's target is null picks the text: any ProcessCondition object gives the
    /// _safe_true string and a null target gives _safe_false.
    /// </summary>
    internal static unsafe string ProcessConditionToString(Interop.ProcessConditionSlot* slot) {
        string text;
        if ((object)djh((NativeRecord40*)slot) != null) {
            text = Interop._detail_class._safe_true;
        } else {
            text = Interop._detail_class._safe_false;
        }
        return text;
    }
    /// <summary>
    /// Same replace pattern as the other slot types, applied to ProcessValue slots.
    /// </summary>
    internal static unsafe void ReplaceProcessValue(Interop.ProcessValueSlot* slot, Cutting.ProcessDatabase.ProcessValue newValue) {
        Cutting.ProcessDatabase.ProcessValue current = GetProcessValue((NativeRecord41*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreProcessValue((NativeRecord41*)slot, newValue);
        }
    }
    [SecuritySafeCritical]
    internal static unsafe Cutting.ProcessDatabase.ProcessValue GetProcessValue(NativeRecord41* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (Cutting.ProcessDatabase.ProcessValue)handle.Target;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord41* StoreProcessValue(NativeRecord41* slot, Cutting.ProcessDatabase.ProcessValue value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    internal static unsafe void SerializeProcessValue(CProcessValue* value, CArchiveXML* archive) {
    }
    /// <summary>
    /// As with ProcessConditionToString, the object's contents are never read; only null versus
    /// non-null matters.
    /// </summary>
    internal static unsafe string ProcessValueToString(Interop.ProcessValueSlot* slot) {
        string text;
        if ((object)GetProcessValue((NativeRecord41*)slot) != null) {
            text = Interop._detail_class._safe_true;
        } else {
            text = Interop._detail_class._safe_false;
        }
        return text;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeProcessValueHandle(NativeRecord41* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// The owner's address is reused as a NodeDeque, so the node deque must start at the owner's
    /// first byte.
    /// </summary>
    internal static unsafe void ResetMessageMap(NativeStd.MessageMapOwner* owner) {
        ClearNodeMap((NativeStd.NodeDeque*)owner);
    }
    internal static unsafe CRuntimeClass* GetDialogRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoCutActionDataExchange(CCutActionDialogContainer* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetCutActionMessageMap(CCutActionDialogContainer* dialog) {
        return exv();
    }
    /// <summary>
    /// One address is passed to exz twice, once as the list base and once as the allocator.
    /// </summary>
    internal static unsafe void ClearNodeMap(NativeStd.NodeDeque* deque) {
        exz((NativeStd.NodeListBase*)deque, (NativeStd.NodeAllocator*)deque);
    }
    /// <summary>
    /// The value from eyj becomes the deque's first eight bytes, which AppendNode later reads back
    /// as the head.
    /// </summary>
    internal static unsafe void InitializeSentinel(NativeStd.NodeDeque* deque) {
        *(long*)deque = eyj((NativeStd.NodeAllocator*)deque);
    }
    /// <summary>
    /// 288230376151711743 is 2^58 - 1, the largest count for which count * 64 fits in a ulong.
    /// Count 63 gives 4032 bytes and goes to AllocateBlock; count 64 gives exactly 4096 and goes to
    /// cub; count 0 gives null.
    /// </summary>
    internal static unsafe NativeStd.NodeBlock* AllocateNodes(NativeStd.NodeAllocator* allocator, ulong count) {
        if (count > 288230376151711743ul) {
            cuh();
        }
        ulong size = count * 64ul;
        void* block;
        if (size == 0ul) {
            block = null;
        } else if (size >= 4096ul) {
            block = cub(size);
        } else {
            block = AllocateBlock(size);
        }
        return (NativeStd.NodeBlock*)block;
    }
    /// <summary>
    /// The head must have been set by InitializeSentinel or a later assignment; it is read fresh on
    /// each call and passed to eyo with the value.
    /// </summary>
    internal static unsafe NativeStd.NodeBlock* AppendNode(NativeStd.NodeDeque* deque, NativeStd.NodeValue* value) {
        long head = *(long*)deque;
        return eyo((NativeStd.NodeAllocator*)deque, head, value);
    }
    /// <summary>
    /// The first eight bytes are read as a count; enj gets that number, not the pointer, and is
    /// skipped when it is zero.
    /// </summary>
    internal static unsafe void DeallocateNodes(NativeStd.NodeCount* counter) {
        ulong count = (ulong)(*(long*)counter);
        if (count != 0ul) {
            enj(count);
        }
    }
    internal static unsafe int CreateDialogFromTemplate(CDialog* dialog, uint nIDTemplate, MfcWindow* pParentWnd) {
        // The template ID is cut to its low 16 bits and passed as a pointer value, the Win32
        // convention for integer resource IDs. For example 0x10065 becomes 0x0065.
        return RunDialog(dialog, (char*)(ushort)nIDTemplate, pParentWnd);
    }
    /// <summary>
    /// GetWindowStyleFlags is called and its result discarded; the MINMAXINFO structure is not
    /// written here.
    /// </summary>
    internal static unsafe void OnGetMinMaxInfo(MfcWindow* window, tagMINMAXINFO* lpMMI) {
        GetWindowStyleFlags(window);
    }
    /// <summary>
    /// As in OnGetMinMaxInfo, the resize arguments are not read; only GetWindowStyleFlags runs.
    /// </summary>
    internal static unsafe void OnSizeDialog(MfcWindow* window, uint nType, int cx, int cy) {
        GetWindowStyleFlags(window);
    }
    internal static unsafe void DoDataExchangeWnd(MfcWindow* window, CDataExchange* pDX) {
    }
    internal static unsafe CRuntimeClass* GetCutByColorRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoCutByColorDataExchange(CCutByColorDialog* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetCutByColorMessageMap(CCutByColorDialog* dialog) {
        return ezj();
    }
    [SecuritySafeCritical]
    internal static unsafe EvdeVik.CutByColorDialog GetCutByColorDialog(NativeRecord43* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (EvdeVik.CutByColorDialog)handle.Target;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeCutByColorHandle(NativeRecord43* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Disposes the previous dialog object only when a different one, or null, is stored.
    /// </summary>
    internal static unsafe void ReplaceCutByColorDialog(Interop.CutByColorSlot* slot, EvdeVik.CutByColorDialog newValue) {
        EvdeVik.CutByColorDialog current = GetCutByColorDialog((NativeRecord43*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreCutByColorDialog((NativeRecord43*)slot, newValue);
        }
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeRecord43* StoreCutByColorDialog(NativeRecord43* slot, EvdeVik.CutByColorDialog value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    internal static unsafe CRuntimeClass* GetProcessRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoProcessDataExchange(CCutProcessDialog* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetProcessMessageMap(CCutProcessDialog* dialog) {
        return fab();
    }
    internal static IntPtr HandleCtlColorDialog(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
        // Only message 135 is claimed: handled is set to true and 128 is returned. Any other
        // message returns 0 and leaves handled as the caller passed it.
        if (msg == 135) {
            handled = true;
            return new IntPtr(128);
        }
        return new IntPtr(0);
    }
    internal static unsafe NativeStd.NodeDeque* AssignDeque(NativeStd.NodeDeque* deque, NativeStd.NodeDeque* right) {
        // The self-assignment check is needed because fal runs on the destination before eyd reads
        // from right. With equal pointers, eyd would read a deque that fal had already changed.
        if (deque == right) {
            return deque;
        }
        fal(deque);
        eyd(deque, right);
        return deque;
    }
    internal static unsafe CRuntimeClass* GetRendererRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoRendererDataExchange(CCuttingRendererDialog* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetRendererMessageMap(CCuttingRendererDialog* dialog) {
        return fav();
    }
    [SecuritySafeCritical]
    internal static unsafe EvdeVik.CuttingRendererPage GetRendererPage(NativeRecord47* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (EvdeVik.CuttingRendererPage)handle.Target;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRendererPageHandle(NativeRecord47* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Uses the same compare-then-dispose-then-store sequence for renderer page slots.
    /// </summary>
    internal static unsafe void ReplaceRendererPage(Interop.RendererPageSlot* slot, EvdeVik.CuttingRendererPage newValue) {
        EvdeVik.CuttingRendererPage current = GetRendererPage((NativeRecord47*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreRendererPage((NativeRecord47*)slot, newValue);
        }
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeRecord47* StoreRendererPage(NativeRecord47* slot, EvdeVik.CuttingRendererPage value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    internal static unsafe CRuntimeClass* GetFeatureBitsRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoFeatureBitsDataExchange(CFeatureBitsDialog* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetFeatureBitsMessageMap(CFeatureBitsDialog* dialog) {
        return fbp();
    }
    [SecuritySafeCritical]
    internal static unsafe EvdeVik.FeaturesDialog GetFeaturesDialog(NativeRecord48* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (EvdeVik.FeaturesDialog)handle.Target;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeFeaturesDialogHandle(NativeRecord48* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// FeaturesDialog slots follow the same rule: the same object is never disposed, and a
    /// different old object is disposed before the new one is stored.
    /// </summary>
    internal static unsafe void ReplaceFeaturesDialog(Interop.FeaturesDialogSlot* slot, EvdeVik.FeaturesDialog newValue) {
        EvdeVik.FeaturesDialog current = GetFeaturesDialog((NativeRecord48*)slot);
        if ((object)current != (object)newValue) {
            IDisposable disposable = current as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
            StoreFeaturesDialog((NativeRecord48*)slot, newValue);
        }
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeRecord48* StoreFeaturesDialog(NativeRecord48* slot, EvdeVik.FeaturesDialog value) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = value;
        return slot;
    }
    /// <summary>
    /// The caller's wParam is replaced with 0 and lParam is passed unchanged; 131072 is subtracted
    /// from the result, so a result of 131072 comes back as 0 and a result of 0 comes back as
    /// -131072.
    /// </summary>
    internal static unsafe long ForwardDialogMessage(DialogProcRef* dialog, ulong wParam, long lParam) {
        return SendDialogMessage((CDialog*)dialog, 0ul, lParam) - 131072L;
    }
    /// <summary>
    /// Returns 0 for every input without reading the dialog or message arguments.
    /// </summary>
    internal static unsafe long OnManagedChildEraseBackground(CManagedChildDlg* dialog, ulong wParam, long lParam) {
        return 0L;
    }
    internal static unsafe long OnManagedChildQueryNewPalette(CManagedChildDlg* dialog, ulong wParam, long lParam) {
        return 0L;
    }
    /// <summary>
    /// Calls fct with the dialog and a zero argument.
    /// </summary>
    internal static unsafe void CloseManagedChild(CManagedChildDlg* dialog) {
        fct(dialog, 0L);
    }
    internal static unsafe void DestroyManagedChild(DialogProcRef* dialog) {
        EndDialog((CDialog*)dialog);
    }
    internal static unsafe CRuntimeClass* GetManagedChildRuntimeClass() {
        return GetRuntimeClass();
    }
    internal static unsafe void DoManagedChildDataExchange(CManagedChildDlg* dialog, CDataExchange* pDX) {
    }
    internal static unsafe AFX_MSGMAP* GetManagedChildMessageMap(CManagedChildDlg* dialog) {
        return fcx();
    }
    /// <summary>
    /// The native strings are copied into managed strings. new string(char*) reads up to the
    /// terminating zero and yields an empty string for a null pointer. The dialog argument is not
    /// used: every call goes to the single static ManagedChildDlgGlobals.page.
    /// </summary>
    internal static unsafe void AddPageCategory(CManagedChildDlg* dialog, char* name, char* key, [MarshalAs(UnmanagedType.U1)] bool hasButtons, int helpID) {
        string keyText = new string(key);
        string nameText = new string(name);
        ManagedChildDlgGlobals.page.AddCategory(nameText, keyText, hasButtons, helpID);
    }
    /// <summary>
    /// Like AddPageCategory, all three keys are copied before the call, and the static page gets
    /// the item whatever dialog is passed.
    /// </summary>
    internal static unsafe void AddPageItem(CManagedChildDlg* dialog, char* name, char* itemkey, char* categorykey, int helpID) {
        string categoryText = new string(categorykey);
        string itemText = new string(itemkey);
        string nameText = new string(name);
        ManagedChildDlgGlobals.page.AddItem(nameText, itemText, categoryText, helpID);
    }
    /// <summary>
    /// Selects on the shared static page; the dialog pointer does not pick which page.
    /// </summary>
    internal static unsafe void SelectPageItem(CManagedChildDlg* dialog, char* key, char* category) {
        string categoryText = new string(category);
        string keyText = new string(key);
        ManagedChildDlgGlobals.page.SelectItem(keyText, categoryText);
    }
    /// <summary>
    /// The selection is set to an empty key and category before the items are cleared, in that
    /// order.
    /// </summary>
    internal static unsafe void ClearPageItems(CManagedChildDlg* dialog) {
        string empty = "";
        ManagedChildDlgGlobals.page.SelectItem(empty, empty);
        ManagedChildDlgGlobals.page.ClearItems();
    }
    /// <summary>
    /// Always throws, carrying the first failure as innerException and the later one as
    /// nestedException; it never returns.
    /// </summary>
    internal static void ThrowHandlerFailure(Exception innerException, Exception nestedException) {
        throw new ModuleRuntime.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    /// <summary>
    /// Always throws ModuleLoadException; the overload below adds the caught exception as its inner
    /// exception.
    /// </summary>
    internal static void ThrowLoadFailure(string errorMessage) {
        throw new ModuleRuntime.ModuleLoadException(errorMessage);
    }
    internal static void ThrowLoadFailure(string errorMessage, Exception innerException) {
        throw new ModuleRuntime.ModuleLoadException(errorMessage, innerException);
    }
    /// <summary>
    /// The handler is added to the ModuleUninitializer list; RegisterUnloadEvents uses this to hook
    /// OnAppDomainUnload.
    /// </summary>
    internal static void RegisterUninitializer(EventHandler handler) {
        ModuleRuntime.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        switch (__scrt_native_dllmain_reason) {
        case 0:
        case 1:
            return false;
        }
        return true;
    }
    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie) {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsStartupInProgress() {
        // True when fdw() holds and cqt is false, or when fdx() holds, cqz is false and native
        // startup is still uninitialized. RunExitCallbacks clears cqt and cqz, so after it runs
        // only fdw(), fdx() and the startup state decide the result.
        return (fdw() && !cqt) || (fdx() && !cqz && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized() {
        return cqr;
    }
    /// <summary>
    /// Clearing Flags closes the first test in OnAppDomainUnload, so a later unload event does
    /// nothing.
    /// </summary>
    internal static void ResetAppExitFlag() {
        Flags = 0;
    }
    /// <summary>
    /// Setting ThreadCount back to 0 lets the next OnAppDomainUnload call pass its
    /// Interlocked.Exchange gate again.
    /// </summary>
    internal static void ResetExitLock() {
        ThreadCount = 0;
    }
    internal static void ClearExitPending() {
        IsInitialised = false;
    }
    internal static void ResetLockProgress() {
        LockProgress = ModuleRuntime.Progress.NotStarted;
    }
    internal static void ResetStartProgress() {
        StartProgress = ModuleRuntime.Progress.NotStarted;
    }
    internal static void ResetShutdownProgress() {
        ShutdownProgress = ModuleRuntime.Progress.NotStarted;
    }
    internal static void ResetEndProgress() {
        EndProgress = ModuleRuntime.Progress.NotStarted;
    }
    [SecuritySafeCritical]
    internal static unsafe void ReportAppDomainInitFailure(ModuleRuntime.LanguageSupport* support) {
        // The message is stored before fea runs. LoadLanguageSupport's catch reports whatever text
        // this slot holds at the moment of failure.
        SetLoadErrorMessage((ErrorMessageRef*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        fea();
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(ModuleRuntime.LanguageSupport* support) {
        // The message is replaced before registration, so a failure while adding the handler
        // reports this text instead of the generic one.
        SetLoadErrorMessage((ErrorMessageRef*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializer(new EventHandler(OnAppDomainUnload));
    }
    [SecurityCritical]
    internal static void RunAppExitCallback() {
        _app_exit_callback();
    }
    [SecurityCritical]
    internal static unsafe int RunExitCallbacks(void* cookie) {
        _exit_callback();
        cqt = false;
        if (cqw) {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            cqw = false;
        }
        cqz = false;
        return 0;
    }
    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppDomainUnload(object sender, EventArgs e) {
        // Both conditions must hold: Flags must be nonzero, and Interlocked.Exchange must find
        // ThreadCount at 0, setting it to 1 in the same step. Only the first caller after a reset
        // gets through; if Flags is 0, ThreadCount is not touched.
        if (Flags != 0 && Interlocked.Exchange(ref ThreadCount, 1) == 0) {
            // The decrement result is taken before the exit callback, and fer runs after it only
            // if this call brought cqu to zero.
            bool lastReference = Interlocked.Decrement(ref cqu) == 0;
            RunAppExitCallback();
            if (lastReference) {
                fer();
            }
        }
    }
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void ReleaseLoadReference(ModuleRuntime.LanguageSupport* support, Exception innerException) {
        // Drops the reference taken in LoadLanguageSupport without the Flags or ThreadCount gate.
        // Any exception here is wrapped together with the original load failure, so the caller
        // gets a ModuleLoadExceptionHandlerException.
        try {
            bool lastReference = Interlocked.Decrement(ref cqu) == 0;
            RunAppExitCallback();
            if (lastReference) {
                fer();
            }
        } catch (Exception nested) {
            ThrowHandlerFailure(innerException, nested);
        }
    }
    [SecurityCritical]
    internal static unsafe ModuleRuntime.LanguageSupport* InitializeLanguageSupport(ModuleRuntime.LanguageSupport* support) {
        // Must run before any SetLoadErrorMessage or GetLoadErrorMessage on the same support. They
        // convert its first eight bytes to a GCHandle, which throws while those bytes are zero.
        InitializeErrorMessageHandle((ErrorMessageRef*)support);
        return support;
    }
    [SecurityCritical]
    internal static unsafe void ReleaseLanguageSupport(ModuleRuntime.LanguageSupport* support) {
        // Frees the message handle and zeroes the slot; the stored message is not read or
        // reported.
        FreeErrorMessageHandle((ErrorMessageRef*)support);
    }
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void LoadLanguageSupport(ModuleRuntime.LanguageSupport* support) {
        bool referenced = false;
        // The load is counted in the finally of an empty constrained try. The increment and the
        // flag are set together, so the catch releases a reference only when one was actually
        // taken.
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetLoadErrorMessage((ErrorMessageRef*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                Interlocked.Increment(ref cqu);
                referenced = true;
            }
            // If feo throws, or SetLoadErrorMessage throws before the increment, control reaches
            // the catch. In the latter case referenced is false, so no release runs.
            feo(support);
        } catch (Exception ex) {
            if (referenced) {
                // ReleaseLoadReference runs before the load failure is thrown. If it fails, its
                // wrapped exception escapes instead and the line below is not reached.
                ReleaseLoadReference(support, ex);
            }
            // The message comes from the same slot that the setup steps overwrite, so it names the
            // last stage that stored text, defaulting to the generic failure text set above.
            ThrowLoadFailure(GetLoadErrorMessage((ErrorMessageRef*)support), ex);
        }
    }
    [SecuritySafeCritical]
    internal static unsafe string GetLoadErrorMessage(ErrorMessageRef* slot) {
        // Reads the message stored by SetLoadErrorMessage; the target is null if only
        // InitializeErrorMessageHandle has run.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        return (string)handle.Target;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ErrorMessageRef* SetLoadErrorMessage(ErrorMessageRef* slot, string message) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Target = message;
        return slot;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeErrorMessageHandle(ErrorMessageRef* slot) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
        handle.Free();
        *(long*)slot = 0L;
    }
    /// <summary>
    /// Allocates a Normal handle with a null target and writes its value into the slot, overwriting
    /// what was there.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ErrorMessageRef* InitializeErrorMessageHandle(ErrorMessageRef* slot) {
        *(long*)slot = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt64();
        return slot;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetStoredHandleValue() {
        // A nonzero ExceptionContext is turned back into a GCHandle and returned boxed; zero
        // returns null rather than a handle.
        if (ExceptionContext != 0L) {
            return GCHandle.FromIntPtr(new IntPtr(ExceptionContext));
        }
        return null;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetStoredHandleValue(object value) {
        // ExceptionContext is zeroed before ffd receives the value.
        ExceptionContext = 0L;
        ffd(value);
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasStoredHandle() {
        // Decides only by whether ffe() returns null; AcquireStartupLock relies on this to tell if
        // setup is needed.
        return ffe() != null;
    }
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AcquireStartupLock() {
        // On the first call nothing is stored yet, so a new object is stored and ExitCount reset,
        // and the increment below then yields 1. A second call without a release makes it 2.
        if (!HasStoredHandle()) {
            SetStoredHandleValue(new object());
            ExitCount = 0;
        }
        ExitCount = ExitCount + 1;
    }
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseStartupLock() {
        // Calls must pair with AcquireStartupLock: from 2 the count drops to 1 with no further
        // action; the call that reaches 0 runs fff.
        ExitCount = ExitCount - 1;
        if (ExitCount == 0) {
            fff();
        }
    }
}
