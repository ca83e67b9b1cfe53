/*
 * Exposes small managed objects to WinRT as COM objects through a ComWrappers subclass.
 * ComputeVtables picks a static interface table by the object's type, and each table pairs one
 * interface with IAgileObject on the same vtable. The unmanaged callbacks recover the managed
 * instance with ComInterfaceDispatch.GetInstance. A SharedPointerHolder wraps one native handle
 * and acts as a one-item sequence. Its IsAlive flag is shared by the data, failure and GetMany
 * callbacks, and once it is cleared they hand out nothing more.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

internal static partial class WinRtInterop
{
    private sealed partial class ComReference : IDisposable
    {
        private nint _operation;
        private readonly string _filePath;

        public ComReference(nint operation, string filePath)
        {
            _operation = operation;
            _filePath = filePath;
        }

        /// <summary>
        /// Releases the held reference at most once; zeroing the field makes repeated Dispose calls
        /// no-ops.
        /// </summary>
        public void Dispose()
        {
            if (_operation == 0)
                return;

            Marshal.Release(_operation);
            _operation = 0;
        }
    }

    private sealed class CompletionSignal
    {
        /// <summary>
        /// Continuations run asynchronously, so awaiting code does not execute on the native thread
        /// that calls CompletionSignalInvoke.
        /// </summary>
        private readonly TaskCompletionSource<int> _completionSource =
            new(TaskCreationOptions.RunContinuationsAsynchronously);

        public TaskCompletionSource<int> CompletionSource => _completionSource;
    }

    private sealed class NativePointerBox(nint pointer)
    {
        public nint Pointer { get; } = pointer;
    }

    private sealed class SharedPointerHolder(nint handle)
    {
        public nint Handle { get; } = handle;
        public bool IsAlive { get; set; } = true;
    }

    private sealed partial class ComWrapperFactory : ComWrappers
    {
        private static readonly unsafe ComInterfaceEntry* OperationVtables;
        private static readonly unsafe ComInterfaceEntry* HandlerVtables;
        private static readonly unsafe ComInterfaceEntry* DataRequestedVtables;
        private static readonly unsafe ComInterfaceEntry* RequestVtables;

        protected override unsafe ComInterfaceEntry* ComputeVtables(
            object obj,
            CreateComInterfaceFlags flags,
            out int count)
        {
            // Two entries, matching the interface and IAgileObject pair written by
            // AllocateEntries.
            count = 2;

            // Any other object type throws NotSupportedException.
            ComInterfaceEntry* vtables = obj switch
            {
                ComReference => OperationVtables,
                CompletionSignal => HandlerVtables,
                NativePointerBox => DataRequestedVtables,
                SharedPointerHolder => RequestVtables,
                _ => throw new NotSupportedException()
            };

            return vtables;
        }

        /// <summary>
        /// The factory only wraps managed objects; wrapping a native object is never supported.
        /// </summary>
        protected override object CreateObject(nint externalComObject, CreateObjectFlags flags)
            => throw new NotSupportedException();

        protected override void ReleaseObjects(IEnumerable objects)
        {
        }

        private static unsafe ComInterfaceEntry* AllocateEntries(Guid iid, nint vtable)
        {
            // The memory is tied to the ComWrapperFactory type, so it lives as long as the type
            // and is never freed explicitly. Both entries share one vtable, so QueryInterface for
            // IAgileObject also succeeds.
            ComInterfaceEntry* entries =
                (ComInterfaceEntry*)RuntimeHelpers.AllocateTypeAssociatedMemory(
                    typeof(ComWrapperFactory),
                    sizeof(ComInterfaceEntry) * 2);
            entries[0] = new ComInterfaceEntry { IID = iid, Vtable = vtable };
            entries[1] = new ComInterfaceEntry { IID = IID_IAgileObject, Vtable = vtable };
            return entries;
        }

        private static unsafe nint AllocateVtable(
            delegate* unmanaged[Stdcall]<nint, nint, nint, int> textCompleted)
        {
            nint* vtable = (nint*)AllocateVtable(4);
            // Slot 3 is the first slot after the three IUnknown methods.
            vtable[3] = (nint)textCompleted;
            return (nint)vtable;
        }

        /// <summary>
        /// Reports an empty IID list and returns S_OK.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int GetIids(nint thisPtr, uint* value, Guid** iid)
        {
            *value = 0;
            *iid = null;
            return 0;
        }

        /// <summary>
        /// Writes a null HSTRING as the class name.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int GetRuntimeClassName(nint thisPtr, nint* cookie)
        {
            *cookie = 0;
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int GetTrustLevel(nint thisPtr, int* cookie)
        {
            *cookie = 0;
            return 0;
        }

        /// <summary>
        /// Forwards to ComReference.Invoke and returns its result as the HRESULT.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int ComReferenceInvoke(nint thisPtr, nint sender, nint args)
        {
            ComReference source = ComInterfaceDispatch.GetInstance<ComReference>((ComInterfaceDispatch*)thisPtr);
            return source.Invoke(sender, args);
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int CompletionSignalInvoke(nint thisPtr, nint operation, nint status)
        {
            CompletionSignal target = ComInterfaceDispatch.GetInstance<CompletionSignal>((ComInterfaceDispatch*)thisPtr);
            // TrySetResult ignores any later completion, so repeated callbacks cannot throw.
            target.CompletionSource.TrySetResult((int)status);
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int PointerBoxFirst(nint thisPtr, nint* value)
        {
            // Exceptions must not escape an UnmanagedCallersOnly method, so failures become an
            // HRESULT, using E_FAIL when the exception carries 0.
            try
            {
                NativePointerBox handler = ComInterfaceDispatch.GetInstance<NativePointerBox>((ComInterfaceDispatch*)thisPtr);
                // A new holder wraps the box's pointer, so each call starts a fresh one-item
                // sequence.
                nint icw = FactoryWrappers.GetOrCreateComInterfaceForObject(
                    new SharedPointerHolder(handler.Pointer),
                    CreateComInterfaceFlags.None);
                try
                {
                    int hr = Marshal.QueryInterface(icw, in IID_IIterator_StorageItem, out nint ret);
                    *value = hr == 0 ? ret : 0;
                    return hr;
                }
                finally
                {
                    // Drops the reference from GetOrCreateComInterfaceForObject; the caller keeps
                    // only the one added by QueryInterface.
                    Marshal.Release(icw);
                }
            }
            catch (Exception ex)
            {
                *value = 0;
                return ex.HResult is 0 ? E_FAIL : ex.HResult;
            }
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int RequestGetData(nint thisPtr, nint* value)
        {
            SharedPointerHolder request = ComInterfaceDispatch.GetInstance<SharedPointerHolder>((ComInterfaceDispatch*)thisPtr);
            if (!request.IsAlive)
            {
                *value = 0;
                return E_FAIL;
            }

            // AddRef comes before handing out the handle, because the caller owns the returned
            // reference.
            Marshal.AddRef(request.Handle);
            *value = request.Handle;
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int RequestGetFailed(nint thisPtr, byte* value)
        {
            // Writes 1 while IsAlive is true and 0 once it is cleared.
            SharedPointerHolder request = ComInterfaceDispatch.GetInstance<SharedPointerHolder>((ComInterfaceDispatch*)thisPtr);
            *value = request.IsAlive ? (byte)1 : (byte)0;
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int RequestFailWithDisplayText(nint thisPtr, byte* value)
        {
            SharedPointerHolder request = ComInterfaceDispatch.GetInstance<SharedPointerHolder>((ComInterfaceDispatch*)thisPtr);
            // Clearing IsAlive makes later GetData and GetMany calls return nothing.
            request.IsAlive = false;
            *value = 0;
            return 0;
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvStdcall)])]
        private static unsafe int RequestGetMany(nint thisPtr, uint riid, nint* value, uint* result)
        {
            SharedPointerHolder request = ComInterfaceDispatch.GetInstance<SharedPointerHolder>((ComInterfaceDispatch*)thisPtr);
            // riid is used as the caller's capacity; a capacity of zero or an already consumed
            // holder yields a count of 0.
            if (!request.IsAlive || riid == 0)
            {
                *result = 0;
                return 0;
            }

            // Example: a first call with capacity 4 returns one AddRef'd handle and count 1. The
            // flag is then cleared, so a second call returns count 0.
            Marshal.AddRef(request.Handle);
            *value = request.Handle;
            request.IsAlive = false;
            *result = 1;
            return 0;
        }
    }
}
