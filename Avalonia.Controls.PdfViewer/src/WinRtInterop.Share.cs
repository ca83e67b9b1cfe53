using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The WinRT calls behind ShareFileAsync: the file is opened through StorageFile's statics, and the
/// share sheet is shown through DataTransferManager's window interop. Interface methods are reached
/// by their vtable slot (an IInspectable interface's own methods start at slot 6).
/// </summary>
internal static partial class WinRtInterop
{
    /// <summary>AsyncStatus.Completed; Started, Canceled and Error are the other values.</summary>
    private const int AsyncStatusCompleted = 1;

    /// <summary>
    /// Starts StorageFile.GetFileFromPathAsync and hooks a completion handler; the caller owns the
    /// returned operation reference.
    /// </summary>
    private static unsafe (nint Operation, CompletionSignal Handler) StartOpenFileAsync(string filePath)
    {
        nint statics = CreateActivationFactory("Windows.Storage.StorageFile", IID_IStorageFileStatics);
        nint path = CreateHString(filePath);
        nint operation;
        try
        {
            // IStorageFileStatics.GetFileFromPathAsync
            ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, nint*, int>)GetVtable(statics)[6])(statics, path, &operation));
        }
        finally
        {
            WindowsDeleteString(path);
            Marshal.Release(statics);
        }

        var handler = new CompletionSignal();
        try
        {
            // IAsyncOperation<StorageFile>.put_Completed; the operation keeps its own reference to
            // the handler.
            nint handlerPtr = GetInterface(handler, IID_StorageFileCompletedHandler);
            try
            {
                ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, int>)GetVtable(operation)[6])(operation, handlerPtr));
            }
            finally
            {
                Marshal.Release(handlerPtr);
            }
        }
        catch
        {
            Marshal.Release(operation);
            throw;
        }

        return (operation, handler);
    }

    /// <summary>
    /// Returns the opened file as an IStorageItem reference owned by the caller; an operation that
    /// did not complete throws its error code.
    /// </summary>
    private static unsafe nint ReadOperationResult(nint operation, int status)
    {
        if (status != AsyncStatusCompleted)
        {
            nint info = QueryInterface(operation, IID_IAsyncInfo);
            int error;
            try
            {
                // IAsyncInfo.get_ErrorCode; a cancelled operation carries no error and fails as E_FAIL.
                ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, int*, int>)GetVtable(info)[8])(info, &error));
            }
            finally
            {
                Marshal.Release(info);
            }
            Marshal.ThrowExceptionForHR(error < 0 ? error : E_FAIL);
        }

        // IAsyncOperation<StorageFile>.GetResults
        return GetProperty(operation, 8, IID_IStorageItem);
    }

    /// <summary>
    /// Registers the DataRequested handler that hands the file to the share sheet, then shows the
    /// sheet for the window. The handler keeps its own reference to the file, since the sheet asks
    /// for the data after this returns.
    /// </summary>
    private static unsafe void ShowShareUi(nint hwnd, nint storageFile, string title)
    {
        nint interop = CreateActivationFactory("Windows.ApplicationModel.DataTransfer.DataTransferManager", IID_IDataTransferManagerInterop);
        try
        {
            nint* vtable = GetVtable(interop);
            // One handler is registered at a time: the previous one leaves its manager first.
            RemoveDataRequestedHandler();

            Guid iid = IID_IDataTransferManager;
            nint manager;
            // IDataTransferManagerInterop.GetForWindow
            ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, Guid*, nint*, int>)vtable[3])(interop, hwnd, &iid, &manager));
            s_dataTransferManager = manager;

            // The handler holds the file and, in its second field, the title it puts on the data
            // package.
            Marshal.AddRef(storageFile);
            var handler = new ComReference(storageFile, title);
            s_dataRequestedHandler = handler;
            nint handlerPtr = GetInterface(handler, IID_DataRequestedHandler);
            try
            {
                long token;
                // IDataTransferManager.add_DataRequested
                ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, long*, int>)GetVtable(manager)[6])(manager, handlerPtr, &token));
                s_dataRequestedToken = token;
            }
            finally
            {
                Marshal.Release(handlerPtr);
            }

            // IDataTransferManagerInterop.ShowShareUIForWindow
            ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, int>)vtable[4])(interop, hwnd));
        }
        finally
        {
            Marshal.Release(interop);
        }
    }

    private static unsafe void RemoveDataRequestedHandler()
    {
        nint manager = s_dataTransferManager;
        if (manager != 0)
        {
            // IDataTransferManager.remove_DataRequested
            if (s_dataRequestedToken != 0)
                ((delegate* unmanaged[Stdcall]<nint, long, int>)GetVtable(manager)[7])(manager, s_dataRequestedToken);
            Marshal.Release(manager);
        }

        (s_dataRequestedHandler as IDisposable)?.Dispose();
        s_dataTransferManager = 0;
        s_dataRequestedToken = 0;
        s_dataRequestedHandler = null;
    }

    private static nint QueryInterface(nint pointer, Guid iid)
    {
        ThrowIfFailed(Marshal.QueryInterface(pointer, in iid, out nint result));
        return result;
    }

    /// <summary>Reads an interface-valued property at a vtable slot, as the interface iid names.</summary>
    private static unsafe nint GetProperty(nint thisPtr, int slot, Guid iid)
    {
        nint value;
        ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint*, int>)GetVtable(thisPtr)[slot])(thisPtr, &value));
        try
        {
            return QueryInterface(value, iid);
        }
        finally
        {
            Marshal.Release(value);
        }
    }

    /// <summary>A native reference to one of the managed wrappers, as the interface iid names.</summary>
    private static nint GetInterface(object wrapper, Guid iid)
    {
        nint unknown = FactoryWrappers.GetOrCreateComInterfaceForObject(wrapper, CreateComInterfaceFlags.None);
        try
        {
            return QueryInterface(unknown, iid);
        }
        finally
        {
            Marshal.Release(unknown);
        }
    }

    private sealed partial class ComReference
    {
        /// <summary>
        /// The DataRequested handler: titles the data package and hands it the file as its only
        /// storage item. Errors become an HRESULT, since none may cross into the native caller.
        /// </summary>
        public unsafe int Invoke(nint sender, nint args)
        {
            nint request = 0, package = 0, properties = 0, title = 0, items = 0;
            try
            {
                // IDataRequestedEventArgs.get_Request, IDataRequest.get_Data, IDataPackage.get_Properties
                nint eventArgs = QueryInterface(args, IID_IDataRequestedEventArgs);
                try
                {
                    request = GetProperty(eventArgs, 6, IID_IDataRequest);
                }
                finally
                {
                    Marshal.Release(eventArgs);
                }
                package = GetProperty(request, 6, IID_IDataPackage);
                properties = GetProperty(package, 7, IID_IDataPackagePropertySet);

                // IDataPackagePropertySet.put_Title: the sheet shows no data without a title.
                title = CreateHString(_filePath);
                ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, int>)GetVtable(properties)[7])(properties, title));

                // IDataPackage.SetStorageItems(IIterable<IStorageItem>), the read-only overload
                items = GetInterface(new NativePointerBox(_operation), IID_IIterable_StorageItem);
                ThrowIfFailed(((delegate* unmanaged[Stdcall]<nint, nint, int>)GetVtable(package)[22])(package, items));
                return S_OK;
            }
            catch (Exception ex)
            {
                return ex.HResult is 0 ? E_FAIL : ex.HResult;
            }
            finally
            {
                if (title != 0)
                    WindowsDeleteString(title);
                foreach (nint pointer in (ReadOnlySpan<nint>)[items, properties, package, request])
                    if (pointer != 0)
                        Marshal.Release(pointer);
            }
        }
    }

    private sealed partial class ComWrapperFactory
    {
        /// <summary>
        /// The two delegates (DataRequested and the file-open completion) are IUnknown plus Invoke;
        /// the storage-item iterable and iterator are IInspectable plus their own methods.
        /// </summary>
        static unsafe ComWrapperFactory()
        {
            OperationVtables = AllocateEntries(IID_DataRequestedHandler, AllocateVtable(&ComReferenceInvoke));
            HandlerVtables = AllocateEntries(IID_StorageFileCompletedHandler, AllocateVtable(&CompletionSignalInvoke));

            // IIterable<IStorageItem>.First
            nint* iterable = (nint*)AllocateVtable(7);
            iterable[6] = (nint)(delegate* unmanaged[Stdcall]<nint, nint*, int>)&PointerBoxFirst;
            DataRequestedVtables = AllocateEntries(IID_IIterable_StorageItem, (nint)iterable);

            // IIterator<IStorageItem>: get_Current, get_HasCurrent, MoveNext, GetMany
            nint* iterator = (nint*)AllocateVtable(10);
            iterator[6] = (nint)(delegate* unmanaged[Stdcall]<nint, nint*, int>)&RequestGetData;
            iterator[7] = (nint)(delegate* unmanaged[Stdcall]<nint, byte*, int>)&RequestGetFailed;
            iterator[8] = (nint)(delegate* unmanaged[Stdcall]<nint, byte*, int>)&RequestFailWithDisplayText;
            iterator[9] = (nint)(delegate* unmanaged[Stdcall]<nint, uint, nint*, uint*, int>)&RequestGetMany;
            RequestVtables = AllocateEntries(IID_IIterator_StorageItem, (nint)iterator);
        }

        /// <summary>
        /// A vtable of the given number of slots with IUnknown's methods in place; one longer than a
        /// delegate's four slots is an IInspectable one and gets its three methods too.
        /// </summary>
        private static unsafe nint AllocateVtable(int slots)
        {
            nint* vtable = (nint*)RuntimeHelpers.AllocateTypeAssociatedMemory(typeof(ComWrapperFactory), sizeof(nint) * slots);
            GetIUnknownImpl(out vtable[0], out vtable[1], out vtable[2]);
            if (slots > 4)
            {
                vtable[3] = (nint)(delegate* unmanaged[Stdcall]<nint, uint*, Guid**, int>)&GetIids;
                vtable[4] = (nint)(delegate* unmanaged[Stdcall]<nint, nint*, int>)&GetRuntimeClassName;
                vtable[5] = (nint)(delegate* unmanaged[Stdcall]<nint, int*, int>)&GetTrustLevel;
            }
            return (nint)vtable;
        }
    }
}
