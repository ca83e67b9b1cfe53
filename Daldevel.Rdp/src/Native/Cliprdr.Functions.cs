using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    using static NativeRdp.Ffi;

    /// <summary>
    /// The clipboard channel's function table entries and PDU values.
    /// </summary>
    public abstract partial class Cliprdr
    {
        /// <summary>
        /// Every entry of the function table takes the channel context and a pointer to one PDU,
        /// and returns a channel status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint MonitorReady(nint cliprdr, nint pMonitorReady);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint Capabilities(nint cliprdr, nint pCapabilities);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FormatList(nint cliprdr, nint pFormatList);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FormatListResponse(nint cliprdr, nint pFormatListResponse);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint LockClipboardData(nint cliprdr, nint pLockClipboardData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint UnlockClipboardData(nint cliprdr, nint pUnlockClipboardData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FormatDataRequest(nint cliprdr, nint pFormatDataRequest);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FormatDataResponse(nint cliprdr, nint pFormatDataResponse);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FileContentsRequest(nint cliprdr, nint pFileContentsRequest);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate uint FileContentsResponse(nint cliprdr, nint pFileContentsResponse);

        internal enum MessageType : short
        {
            CB_MONITOR_READY = NativeRdp.Ffi.CB_MONITOR_READY,
            CB_FORMAT_LIST = NativeRdp.Ffi.CB_FORMAT_LIST,
            CB_FORMAT_LIST_RESPONSE = NativeRdp.Ffi.CB_FORMAT_LIST_RESPONSE,
            CB_FORMAT_DATA_REQUEST = NativeRdp.Ffi.CB_FORMAT_DATA_REQUEST,
            CB_FORMAT_DATA_RESPONSE = NativeRdp.Ffi.CB_FORMAT_DATA_RESPONSE,
            CB_TEMP_DIRECTORY = NativeRdp.Ffi.CB_TEMP_DIRECTORY,
            CB_CLIP_CAPS = NativeRdp.Ffi.CB_CLIP_CAPS,
            CB_FILECONTENTS_REQUEST = NativeRdp.Ffi.CB_FILECONTENTS_REQUEST,
            CB_FILECONTENTS_RESPONSE = NativeRdp.Ffi.CB_FILECONTENTS_RESPONSE,
            CB_LOCK_CLIPDATA = NativeRdp.Ffi.CB_LOCK_CLIPDATA,
            CB_UNLOCK_CLIPDATA = NativeRdp.Ffi.CB_UNLOCK_CLIPDATA,
        }

        internal enum CliprdrCapabilities : short
        {
            CB_CAPSTYPE_GENERAL = NativeRdp.Ffi.CB_CAPSTYPE_GENERAL,
        }

        [Flags]
        internal enum CLIPRDR_FILECONTENTS_FLAG : short
        {
            FILECONTENTS_SIZE = NativeRdp.Ffi.FILECONTENTS_SIZE,
            FILECONTENTS_RANGE = NativeRdp.Ffi.FILECONTENTS_RANGE,
        }
    }
}
