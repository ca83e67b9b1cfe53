/*
 * Shares a file through the Windows share UI using raw WinRT interop. ShareFileAsync checks for a
 * window and awaits an asynchronous StorageFile open, whose completion arrives through a
 * CompletionSignal. It then shows the share UI for that file and releases the file reference in a
 * finally block. The GUID table, HRESULT constants and combase imports back the helpers in the
 * other partial files. A single static ComWrapperFactory, FactoryWrappers, creates the COM
 * wrappers.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;

[SupportedOSPlatform("windows10.0.10240")]
internal static partial class WinRtInterop
{
    /// <summary>
    /// Standard HRESULT values: negative codes are failures, and S_FALSE is a success code.
    /// </summary>
    private const int S_OK = 0;
    private const int E_NOTIMPL = -2147467263;
    private const int E_NOINTERFACE = -2147467262;
    private const int E_FAIL = -2147467259;
    private const int S_FALSE = 1;

    private static nint s_dataTransferManager;
    private static long s_dataRequestedToken;
    private static object? s_dataRequestedHandler;

    public static async Task ShareFileAsync(nint hwnd, string filePath, string title)
    {
        // A zero handle means there is no window to anchor the share UI to.
        if (hwnd == 0)
            throw new InvalidOperationException("Sharing needs an open window.");

        nint storageFile = await OpenStorageFileAsync(filePath);

        try
        {
            ShowShareUi(hwnd, storageFile, title);
        }
        finally
        {
            // The storage file reference is released even if showing the UI throws.
            Marshal.Release(storageFile);
        }
    }

    private static async Task<nint> OpenStorageFileAsync(string filePath)
    {
        (nint operation, CompletionSignal handler) = StartOpenFileAsync(filePath);

        try
        {
            // The awaited value is the status passed to CompletionSignalInvoke; it is handed with
            // the operation to ReadOperationResult.
            int result = await handler.CompletionSource.Task;
            return ReadOperationResult(operation, result);
        }
        finally
        {
            // Released in finally, so the operation reference is dropped whether reading the
            // result succeeds or throws.
            Marshal.Release(operation);
        }
    }

    private static readonly Guid IID_IUnknown = new("00000000-0000-0000-C000-000000000046");
    private static readonly Guid IID_IInspectable = new("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90");
    private static readonly Guid IID_IAgileObject = new("94EA2B94-E9CC-49E0-C0FF-EE64CA8F5B90");
    private static readonly Guid IID_IAsyncInfo = new("00000036-0000-0000-C000-000000000046");
    private static readonly Guid IID_IDataTransferManagerInterop = new("3A3DCD6C-3EAB-43DC-BCDE-45671CE800C8");
    private static readonly Guid IID_IDataTransferManager = new("A5CAEE9B-8708-49D1-8D36-67D25A8DA00C");
    private static readonly Guid IID_IDataRequestedEventArgs = new("CB8BA807-6AC5-43C9-8AC5-9BA232163182");
    private static readonly Guid IID_IDataRequest = new("4341AE3B-FC12-4E53-8C02-AC714C415A27");
    private static readonly Guid IID_IDataPackage = new("61EBF5C7-EFEA-4346-9554-981D7E198FFE");
    private static readonly Guid IID_IDataPackagePropertySet = new("CD1C93EB-4C4C-443A-A8D3-F5C241E91689");
    private static readonly Guid IID_IStorageFileStatics = new("5984C710-DAF2-43C8-8BB4-A4D3EACFD03F");
    private static readonly Guid IID_IStorageItem = new("4207A996-CA2F-42F7-BDE8-8B10457A7F30");
    private static readonly Guid IID_DataRequestedHandler = new("EC6F9CC8-46D0-5E0E-B4D2-7D7773AE37A0");
    private static readonly Guid IID_StorageFileCompletedHandler = new("1790F724-85D5-5B02-BC1A-0F6F24CB347A");
    private static readonly Guid IID_IIterable_StorageItem = new("BB8B8418-65D1-544B-B083-6D172F568C73");
    private static readonly Guid IID_IIterator_StorageItem = new("05B487C2-3830-5D3C-98DA-25FA11542DBD");
    private static readonly ComWrapperFactory FactoryWrappers = new ComWrapperFactory();

    [LibraryImport("combase.dll")]
    private static partial int WindowsDeleteString(nint hstring);

    [LibraryImport("combase.dll")]
    private static partial int RoGetActivationFactory(nint activatableClassId, in Guid iid, out nint factory);

    /// <summary>
    /// Strings are marshalled as UTF-16, so the length passed by CreateHString counts UTF-16 code
    /// units.
    /// </summary>
    [LibraryImport("combase.dll", StringMarshalling = StringMarshalling.Utf16)]
    private static partial int WindowsCreateString(string source, uint length, out nint hstring);
}
