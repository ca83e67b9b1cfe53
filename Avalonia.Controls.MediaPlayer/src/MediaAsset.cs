/*
 * Wraps an AVURLAsset and turns its asynchronous key loading into a .NET Task. The static
 * constructor resolves the class, the selectors and the completion function pointer once, and
 * every instance uses them. LoadValuesAsync puts a TaskCompletionSource behind a GCHandle and
 * passes it as the context of a native block. CompletionNativeCallback recovers it from that block
 * and completes the task. LoadAsset then reads the per-key status and any error, so it belongs
 * after LoadKeysAsync or LoadValuesAsync for the same key.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;

internal class MediaAsset : NativeObject
{
    private static readonly IntPtr AssetClass;
    private static readonly IntPtr SelectLoadValuesAsync;
    private static readonly IntPtr CompletionCallback;
    private static readonly IntPtr SelectDuration;
    private static readonly IntPtr SelectTracks;
    private static readonly IntPtr SelectStatusOfValue;
    private static readonly IntPtr SelectUrlAssetWithUrl;

    static unsafe MediaAsset()
    {
        AssetClass = NativeClassLookup.GetClass("AVURLAsset");
        SelectLoadValuesAsync = MarshalInterop.sel_registerName("loadValuesAsynchronouslyForKeys:completionHandler:");
        // An UnmanagedCallersOnly method's address is native-callable with no delegate to keep
        // alive, so it can be stored once in a static.
        CompletionCallback = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&CompletionNativeCallback;
        SelectDuration = MarshalInterop.sel_registerName("duration");
        SelectTracks = MarshalInterop.sel_registerName("tracks");
        SelectStatusOfValue = MarshalInterop.sel_registerName("statusOfValueForKey:error:");
        SelectUrlAssetWithUrl = MarshalInterop.sel_registerName("URLAssetWithURL:options:");
    }

    public MediaAsset(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public CmTime Duration => MarshalInterop.objc_msgSend_time(Handle, SelectDuration);

    /// <summary>
    /// The array is wrapped with ownsInstance false, so disposing this wrapper leaves the native
    /// array alone.
    /// </summary>
    public NativeArray Tracks => new NativeArray(MarshalInterop.objc_msgSend(Handle, SelectTracks), false);

    /// <summary>
    /// Null options are sent as nil; the result is marked as owned.
    /// </summary>
    public static MediaAsset FromUrl(NativeUrl url, NativeDictionary? options = null)
    {
        return new MediaAsset(
            MarshalInterop.objc_msgSend_ptr_ptr(AssetClass, SelectUrlAssetWithUrl, url.Handle, options is not null ? options.Handle : IntPtr.Zero),
            true);
    }

    public unsafe ConnectionState LoadAsset(string key, out ErrorInfo? error)
    {
        using (NativeString keyString = NativeString.FromString(key))
        {
            IntPtr errorHandle = IntPtr.Zero;
            // The native side writes an error object through the address of the local handle; zero
            // afterwards means no error.
            int status = MarshalInterop.objc_msgSend_int_ptr_ptr(Handle, SelectStatusOfValue, keyString.Handle, (IntPtr)(&errorHandle));
            error = errorHandle != IntPtr.Zero ? new ErrorInfo(errorHandle) : null;
            // The integer status is cast directly, so ConnectionState's numeric values must match
            // the native status codes.
            return (ConnectionState)status;
        }
    }

    /// <summary>
    /// Disposal follows the await, so the key array lives until the load completes.
    /// </summary>
    public async Task LoadKeysAsync(string[] keys)
    {
        using NativeArray keyArray = NativeArray.FromStrings(keys);
        await LoadValuesAsync(keyArray);
    }

    public async Task LoadValuesAsync(NativeArray keys)
    {
        // Created without options, so TrySetResult runs the awaiting code inline on whatever
        // thread invokes the completion block.
        var continuation = new TaskCompletionSource<bool>();
        // The handle keeps the completion source reachable from the native block. It is freed only
        // after the completion block has run.
        GCHandle continuationHandle = GCHandle.Alloc(continuation);
        IntPtr block = BlockLiteral.CreateGlobalBlock(CompletionCallback, GCHandle.ToIntPtr(continuationHandle));
        try
        {
            MarshalInterop.objc_msgSend_void_ptr_ptr(Handle, SelectLoadValuesAsync, keys.Handle, block);
            await continuation.Task;
        }
        finally
        {
            // Both cleanups run even if the send throws, and the block is released before the
            // handle it refers to is freed.
            BlockLiteral.ReleaseBlock(block);
            continuationHandle.Free();
        }
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
    private static void CompletionNativeCallback(IntPtr block)
    {
        // The block context is the GCHandle.ToIntPtr value from LoadValuesAsync, turned back into
        // the completion source.
        var continuation = global::System.Runtime.InteropServices.GCHandle.FromIntPtr(BlockLiteral.GetContext(block)).Target
            as global::System.Threading.Tasks.TaskCompletionSource<bool>;
        if (continuation is null)
        {
            return;
        }

        // TrySetResult, unlike SetResult, does not throw if the task is already complete.
        continuation.TrySetResult(true);
    }
}
