/*
 * Binds a managed clipboard channel to a native table of function pointers. The constructor writes
 * a delegate for each server message into that table, and the Send methods read client-side
 * functions from the same table and call them with structures copied into unmanaged memory.
 * Negotiation runs in a fixed order. The server capability callback records the server's flags.
 * The monitor-ready callback trims the client flags to those the server also has, sends them and
 * then hands over to the subclass. The first format list response marks the channel ready. Derived
 * classes supply the format list and format data handlers and may override the file contents
 * handlers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Daldevel.Rdp.Native
{
    using static NativeRdp.Ffi;

    public abstract partial class Cliprdr : IDisposable
    {
        [Flags]
        protected enum GeneralCapabilities : short
        {
            UseLongFormatNames = 0x0002,
            StreamFileclipEnabled = 0x0004,
            FileclipNoFilePaths = 0x0008,
            CanLockClipData = 0x0010,
            HugeFileSupportEnabled = 0x0020,
        }

        [Flags]
        protected enum MessageFlags : short
        {
            ResponseOk = 0x0001,
            ResponseFail = 0x0002,
            AsciiNames = 0x0004
        }

        // ReSharper disable once InconsistentNaming
        internal const string CLIPRDR_SVC_CHANNEL_NAME = "cliprdr";

        internal event ClipboardOperationFailedEventHandler OnClipboardOperationFailed;

        internal event BeforeClientCopyEventHandler OnBeforeClientCopy;

        /// <summary>
        /// A false return makes the server format list callback drop the list while still reporting
        /// success to native code.
        /// </summary>
        internal event BeforeServerCopyEventHandler OnBeforeServerCopy;

        /// <summary>
        /// Shared by all instances; each constructor increments it atomically, so sessions get 1,
        /// 2, 3 and so on even when they are built on different threads.
        /// </summary>
        private static int sessionId;

        /// <summary>
        /// Starts with long format names only; the constructor adds file flags from settings, and
        /// SendClientCapabilities later clears any flag the server lacks.
        /// </summary>
        private GeneralCapabilities clientCapabilities = GeneralCapabilities.UseLongFormatNames;
        /// <summary>
        /// Native pointer treated as a table of pointer-sized slots indexed by CliprdrFunctions;
        /// AssignCallback writes to it and GetFunction reads from it.
        /// </summary>
        private nint handle = IntPtr.Zero;

        /// <summary>
        /// Set by OnServerCapabilities once a general capability set is found; while it is still
        /// false, OnMonitorReady zeroes the client flags.
        /// </summary>
        private bool capabilitiesReceived;
        /// <summary>
        /// Becomes true on the first server format list response, after which SendFormatList starts
        /// asking OnBeforeClientCopy.
        /// </summary>
        private bool ready;

        protected const string Tag = "Daldevel.Rdp.Cliprdr";
        protected const uint MAX_FILE_SIZE = 0x80000000;

        /// <summary>
        /// These delegates are kept in fields because native code holds only the raw function
        /// pointers made from them; without these references the garbage collector could reclaim a
        /// delegate still reachable from the native table.
        /// </summary>
        private MonitorReady monitorReady;
        private Capabilities serverCapabilities;
        private FormatList serverFormatList;
        private FormatListResponse serverFormatListResponse;
        private LockClipboardData serverLockClipboardData;
        private UnlockClipboardData serverUnlockClipboardData;
        private FormatDataRequest serverFormatDataRequest;
        private FormatDataResponse serverFormatDataResponse;
        private FileContentsRequest serverFileContentsRequest;
        private FileContentsResponse serverFileContentsResponse;

        protected CliprdrSettings Settings { get; }

        protected abstract ChannelError OnMonitorReady();

        protected abstract void OnServerFormatList(CLIPRDR_FORMAT_LIST formatList);

        protected abstract ChannelError OnServerFormatDataRequest(CLIPRDR_FORMAT_DATA_REQUEST formatDataRequest);

        protected abstract ChannelError OnServerFormatDataResponse(CLIPRDR_FORMAT_DATA_RESPONSE formatDataResponse);

        /// <summary>
        /// True only when both sides advertise stream file clipboard support; after negotiation the
        /// client flag is already cleared if the server lacks it.
        /// </summary>
        protected bool SupportFileTransfer => ClientCapabilities.HasFlag(GeneralCapabilities.StreamFileclipEnabled) &&
                                              ServerCapabilities.HasFlag(GeneralCapabilities.StreamFileclipEnabled);

        protected bool SupportLargeFiles => ClientCapabilities.HasFlag(GeneralCapabilities.HugeFileSupportEnabled) &&
                                            ServerCapabilities.HasFlag(GeneralCapabilities.HugeFileSupportEnabled);

        protected int SessionId { get; }

        /// <summary>
        /// Zero until the server capability callback stores the flags from its general capability
        /// set.
        /// </summary>
        protected GeneralCapabilities ServerCapabilities { get; private set; }

        protected nint Handle => handle;

        protected virtual GeneralCapabilities ClientCapabilities
        {
            get
            {
                return clientCapabilities;
            }
            set
            {
                clientCapabilities = value;
            }
        }

        /// <summary>
        /// Builds the client flags from settings, then registers each server-message callback in
        /// the native table; the handle must already point to that table because AssignCallback
        /// writes into it right away.
        /// </summary>
        protected Cliprdr(nint cliprdr, CliprdrSettings settings)
        {
            Settings = settings;
            SessionId = Interlocked.Increment(ref sessionId);

            ServerCapabilities = 0;

            handle = cliprdr;

            if (settings.SupportFileTransfer)
            {
                ClientCapabilities |= GeneralCapabilities.StreamFileclipEnabled;
                // File transfer is announced together with the no-file-paths flag;
                // SendClientCapabilities later drops each of them independently if the server
                // lacks it.
                ClientCapabilities |= GeneralCapabilities.FileclipNoFilePaths;
            }

            if (settings.SupportLargeFiles)
            {
                ClientCapabilities |= GeneralCapabilities.HugeFileSupportEnabled;
            }

            // FFI callbacks
            serverCapabilities = OnServerCapabilities;
            this.AssignCallback(CliprdrFunctions.ServerCapabilities, serverCapabilities);

            // The method group binds to the private two-argument overload because the delegate
            // type fixes the signature; the same applies to OnServerFormatList below, which shares
            // its name with the abstract hook.
            monitorReady = OnMonitorReady;
            this.AssignCallback(CliprdrFunctions.MonitorReady, monitorReady);
            serverFormatList = OnServerFormatList;
            this.AssignCallback(CliprdrFunctions.ServerFormatList, serverFormatList);
            serverFormatListResponse = OnServerFormatListResponse;
            this.AssignCallback(CliprdrFunctions.ServerFormatListResponse, serverFormatListResponse);
            serverLockClipboardData = OnServerLockClipboardData;
            this.AssignCallback(CliprdrFunctions.ServerLockClipboardData, serverLockClipboardData);
            serverUnlockClipboardData = OnServerUnlockClipboardData;
            this.AssignCallback(CliprdrFunctions.ServerUnlockClipboardData, serverUnlockClipboardData);
            serverFormatDataRequest = OnServerFormatDataRequest;
            this.AssignCallback(CliprdrFunctions.ServerFormatDataRequest, serverFormatDataRequest);
            serverFormatDataResponse = OnServerFormatDataResponse;
            this.AssignCallback(CliprdrFunctions.ServerFormatDataResponse, serverFormatDataResponse);
            serverFileContentsRequest = OnServerFileContentsRequest;
            this.AssignCallback(CliprdrFunctions.ServerFileContentsRequest, serverFileContentsRequest);
            serverFileContentsResponse = OnServerFileContentsResponse;
            this.AssignCallback(CliprdrFunctions.ServerFileContentsResponse, serverFileContentsResponse);
        }

        /// <summary>
        /// Subclasses release their resources in Dispose(bool); SuppressFinalize makes the runtime
        /// skip any finalizer once disposal has been done explicitly.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls to these overloads are removed at compile time unless DEBUG or DEBUG_CLIPRDR is
        /// defined where they are called, so their arguments are not evaluated in other builds.
        /// </summary>
        [Conditional("DEBUG")]
        protected void DebugWriteLine(string message)
        {
        }

        [Conditional("DEBUG_CLIPRDR")]
        protected unsafe void DebugWriteLine(nint data, uint length, string message)
        {
            var span = new Span<byte>(data.ToPointer(), (int)length);
        }

        [Conditional("DEBUG_CLIPRDR")]
        protected void DebugWriteLine(byte[] bytes, string message)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void RaiseOnClipboardOperationFailed(ClipboardOperation op, ClipboardFailureEventArgs.FailureReason reason)
        {
            OnClipboardOperationFailed?.Invoke(this, new ClipboardFailureEventArgs(op, reason));
        }

        /// <summary>
        /// Copies the format ids into an unmanaged CLIPRDR_FORMAT array with duplicated names
        /// attached, sends the list through the native client function, and throws ChannelException
        /// on a nonzero code; the finally block releases the unmanaged memory whether or not the
        /// call succeeds.
        /// </summary>
        protected void SendFormatList(System.Collections.Generic.IEnumerable<uint> formats, Func<uint, nint> formatNameLookup)
        {
            // Before the first format list response the hook is skipped, so the initial list
            // always goes out; with no subscriber the null result is not equal to false, so the
            // list is sent as well.
            if (ready && OnBeforeClientCopy?.Invoke() == false)
            {
                return;
            }

            // The sequence is enumerated twice, once to count and once to fill, so it must yield
            // the same number of items both times because the unmanaged block is sized from the
            // first pass.
            var formatCount = formats.Count();
            var clipboardFormats = new CLIPRDR_FORMAT[formatCount];

            // Allocate an array to hold the structures
            var formatStructSize = Marshal.SizeOf<CLIPRDR_FORMAT>();
            var formatStructures = Marshal.AllocHGlobal(formatStructSize * formatCount);

            var pos = 0;
            foreach (var formatId in formats)
            {
                clipboardFormats[pos].formatId = formatId;

                var name = formatNameLookup(formatId);

                // Only ids above 18 carry a name: id 13 is sent with a zero name pointer even if
                // the lookup returns one, while id 49300 with a non-null name gets its own copy.
                if (formatId > 18u && name != IntPtr.Zero)
                {
                    clipboardFormats[pos].formatName = Extensions.Strdup(name);
                }

                var address = IntPtr.Add(formatStructures, pos * formatStructSize);
                // The struct, including the name pointer, is copied into its unmanaged slot; the
                // managed array keeps the same pointer so the finally block can free the copy.
                Marshal.StructureToPtr(clipboardFormats[pos], address, false);

                pos++;
            }

            var clipFormatList = new CLIPRDR_FORMAT_LIST()
            {
                common = new()
                {
                    msgType = (short)MessageType.CB_FORMAT_LIST,
                    msgFlags = 0,
                },
                numFormats = (uint)formatCount,
                formats = formatStructures,
            };

            // The list header is marshalled separately and points at the block built above, so
            // both blocks stay allocated until the native call returns.
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(clipFormatList));
            Marshal.StructureToPtr(clipFormatList, ptr, false);

            var function = GetFunction<FormatList>(CliprdrFunctions.ClientFormatList);

            try
            {
                var rc = function(Handle, ptr);

                if (rc != 0u)
                {
                    throw new ChannelException(rc);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(formatStructures);
                Marshal.FreeHGlobal(ptr);

                for (var i = 0; i < clipboardFormats.Length; i++)
                {
                    if (clipboardFormats[i].formatName != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(clipboardFormats[i].formatName);
                        clipboardFormats[i].formatName = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Acknowledges a server format list: true sets ResponseOk and false sets ResponseFail; a
        /// nonzero native code throws after the buffer has been freed.
        /// </summary>
        protected internal void SendFormatListResponse(bool ok)
        {
            var clipFormatListResponse = new CLIPRDR_FORMAT_LIST_RESPONSE()
            {
                common = new()
                {
                    msgType = (short)MessageType.CB_FORMAT_LIST_RESPONSE,
                    msgFlags = (short)(ok ? MessageFlags.ResponseOk : MessageFlags.ResponseFail),
                },
            };

            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_FORMAT_LIST_RESPONSE>());
            Marshal.StructureToPtr(clipFormatListResponse, ptr, false);
            var function = GetFunction<FormatListResponse>(CliprdrFunctions.ClientFormatListResponse);

            try
            {
                var rc = function(Handle, ptr);

                if (rc != 0u)
                {
                    throw new ChannelException(rc);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Asks the server for one format's data; the reply arrives later through the format data
        /// response callback.
        /// </summary>
        protected internal virtual void SendFormatDataRequest(uint formatId)
        {
            var clipFormatDataRequest = new CLIPRDR_FORMAT_DATA_REQUEST()
            {
                common = new()
                {
                    msgType = (short)MessageType.CB_FORMAT_DATA_REQUEST,
                    msgFlags = 0,
                },
                requestedFormatId = formatId,
            };

            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_FORMAT_DATA_REQUEST>());
            Marshal.StructureToPtr(clipFormatDataRequest, ptr, false);
            var function = GetFunction<FormatDataRequest>(CliprdrFunctions.ClientFormatDataRequest);

            try
            {
                var rc = function(Handle, ptr);

                if (rc != 0u)
                {
                    throw new ChannelException(rc);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Unlike the list and request senders, this returns the native code instead of throwing,
        /// so callbacks can hand it straight back to native code.
        /// </summary>
        protected uint SendFormatDataResponse(nint pData, uint size)
        {
            var clipFormatDataResponse = new CLIPRDR_FORMAT_DATA_RESPONSE()
            {
                common = new()
                {
                    msgFlags = (pData != IntPtr.Zero && size != 0u) ? (short)MessageFlags.ResponseOk : (short)MessageFlags.ResponseFail,
                    dataLen = size,
                },
                requestedFormatData = pData,
            };

            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_FORMAT_DATA_RESPONSE>());
            Marshal.StructureToPtr(clipFormatDataResponse, ptr, false);

            var function = GetFunction<FormatDataResponse>(CliprdrFunctions.ClientFormatDataResponse);

            var rc = function(Handle, ptr);
            Marshal.FreeHGlobal(ptr);
            return rc;
        }

        protected uint SendFileContentsResponse(CLIPRDR_FILE_CONTENTS_RESPONSE fileContentsResponse)
        {
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_FILE_CONTENTS_RESPONSE>());
            Marshal.StructureToPtr(fileContentsResponse, ptr, false);
            var function = GetFunction<FileContentsResponse>(CliprdrFunctions.ClientFileContentsResponse);

            var rc = function(Handle, ptr);
            Marshal.FreeHGlobal(ptr);
            return rc;
        }

        /// <summary>
        /// Builds a failure reply that carries only the stream id, so the server can match it to
        /// its request.
        /// </summary>
        protected uint SendFileContentsResponseError(uint streamId)
        {
            var fileContentsResponse = new CLIPRDR_FILE_CONTENTS_RESPONSE();
            fileContentsResponse.common.msgType = (short)MessageType.CB_FILECONTENTS_RESPONSE;
            fileContentsResponse.common.msgFlags = (short)MessageFlags.ResponseFail;
            fileContentsResponse.streamId = streamId;

            return SendFileContentsResponse(fileContentsResponse);
        }

        /// <summary>
        /// Returns the native code rather than throwing.
        /// </summary>
        internal uint SendFileContentsRequest(CLIPRDR_FILE_CONTENTS_REQUEST fileContentsRequest)
        {
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_FILE_CONTENTS_REQUEST>());
            Marshal.StructureToPtr(fileContentsRequest, ptr, false);
            var function = GetFunction<FileContentsRequest>(CliprdrFunctions.ClientFileContentsRequest);

            var rc = function(Handle, ptr);
            Marshal.FreeHGlobal(ptr);
            return rc;
        }

        // ReSharper disable UnusedParameter.Global, UnusedParameter.Local
        protected virtual void OnServerFormatListResponse(MessageFlags flags)
        {
        }

        /// <summary>
        /// By default, file contents traffic is accepted without any action and reported as a
        /// success.
        /// </summary>
        protected virtual ChannelError OnServerFileContentsRequest(CLIPRDR_FILE_CONTENTS_REQUEST fileContentsRequest)
        {
            return ChannelError.Ok;
        }

        protected virtual ChannelError OnServerFileContentsResponse(CLIPRDR_FILE_CONTENTS_RESPONSE fileContentsResponse)
        {
            return ChannelError.Ok;
        }

        /// <summary>
        /// Converts the delegate to a native function pointer and stores it in slot offset of the
        /// handle's table; in a 64-bit process, slot 3 lands at byte 24.
        /// </summary>
        private void AssignCallback<T>(CliprdrFunctions offset, T d)
        {
            var pointer = Marshal.GetFunctionPointerForDelegate(d);
            Marshal.WriteIntPtr(Handle, (int)offset * nint.Size, pointer);
        }

        /// <summary>
        /// Reads the pointer in slot offset and wraps it as a delegate of type T, so T must match
        /// the native function's signature.
        /// </summary>
        private T GetFunction<T>(CliprdrFunctions offset)
        {
            var ptr = Marshal.ReadIntPtr(Handle, (int)offset * nint.Size);

            return Marshal.GetDelegateForFunctionPointer<T>(ptr);
        }

        /// <summary>
        /// Announces the client capabilities after narrowing them to what the server supports; it
        /// changes ClientCapabilities, so later SupportFileTransfer and SupportLargeFiles checks
        /// see the negotiated value.
        /// </summary>
        private void SendClientCapabilities()
        {
            // Cross-check the server capabilities and see if we can disable some client capabilities
            if (!ServerCapabilities.HasFlag(GeneralCapabilities.UseLongFormatNames))
            {
                // Each of the five flags is cleared independently: client 0x002E checked against
                // server 0x0006 leaves 0x0006.
                ClientCapabilities &= ~GeneralCapabilities.UseLongFormatNames;
            }

            if (!ServerCapabilities.HasFlag(GeneralCapabilities.StreamFileclipEnabled))
            {
                ClientCapabilities &= ~GeneralCapabilities.StreamFileclipEnabled;
            }

            if (!ServerCapabilities.HasFlag(GeneralCapabilities.FileclipNoFilePaths))
            {
                ClientCapabilities &= ~GeneralCapabilities.FileclipNoFilePaths;
            }

            if (!ServerCapabilities.HasFlag(GeneralCapabilities.CanLockClipData))
            {
                ClientCapabilities &= ~GeneralCapabilities.CanLockClipData;
            }

            if (!ServerCapabilities.HasFlag(GeneralCapabilities.HugeFileSupportEnabled))
            {
                ClientCapabilities &= ~GeneralCapabilities.HugeFileSupportEnabled;
            }

            var clipboardGeneralCapabilitySet = new CLIPRDR_GENERAL_CAPABILITY_SET
            {
                capabilitySetType = (short)CliprdrCapabilities.CB_CAPSTYPE_GENERAL,
                capabilitySetLength = 12,
                version = (uint)CB_CAPS_VERSION_2,
                generalFlags = (uint)(short)ClientCapabilities,
            };

            var generalCapabilitySetPtr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_GENERAL_CAPABILITY_SET>());
            Marshal.StructureToPtr(clipboardGeneralCapabilitySet, generalCapabilitySetPtr, false);

            // Only one general set is sent; the outer structure points at it, so both blocks are
            // freed only after the call.
            var clipboardCapabilities = new CLIPRDR_CAPABILITIES
            {
                cCapabilitiesSets = 1,
                capabilitySets = generalCapabilitySetPtr,
            };

            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<CLIPRDR_CAPABILITIES>());

            Marshal.StructureToPtr(clipboardCapabilities, ptr, false);
            var function = GetFunction<Capabilities>(CliprdrFunctions.ClientCapabilities);

            try
            {
                var rc = function(Handle, ptr);

                if (rc != 0u)
                {
                    throw new ChannelException(rc);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
                Marshal.FreeHGlobal(generalCapabilitySetPtr);
            }
        }

        /// <summary>
        /// Without a prior capability set the client flags start from zero; the capabilities are
        /// sent and then the subclass hook runs, while a send failure is logged and its code
        /// returned without calling the hook.
        /// </summary>
        private uint OnMonitorReady(nint cliprdr, nint pMonitorReady)
        {
            if (!capabilitiesReceived)
            {
                ClientCapabilities = 0;
            }

            try
            {
                SendClientCapabilities();
            }
            catch (ChannelException e)
            {
                NativeRdp.WLog_ERR(Tag, $"{nameof(OnMonitorReady)}: ({e})");
                return e.Rc;
            }

            return (uint)OnMonitorReady();
        }

        /// <summary>
        /// Walks the server's capability sets, each starting with a 16-bit type and a 16-bit
        /// length, skips non-general sets by their length and stops at the first general one; it
        /// returns 0 even when no general set exists, which leaves capabilitiesReceived false.
        /// </summary>
        private uint OnServerCapabilities(nint cliprdr, nint pCapabilities)
        {
            var caps = Marshal.PtrToStructure<CLIPRDR_CAPABILITIES>(pCapabilities);

            var offset = 0;

            for (var i = 0; i < caps.cCapabilitiesSets; i++)
            {
                var pos = offset;

                var capabilityType = Marshal.ReadInt16(caps.capabilitySets, pos);
                pos += Marshal.SizeOf<short>();
                var capabilityLength = Marshal.ReadInt16(caps.capabilitySets, pos);
                pos += Marshal.SizeOf<short>();

                if (capabilityType == (short)CliprdrCapabilities.CB_CAPSTYPE_GENERAL)
                {
                    // Skip version
                    _ = Marshal.ReadInt32(caps.capabilitySets, pos);
                    pos += Marshal.SizeOf<int>();

                    var generalCapabilities = (uint)Marshal.ReadInt32(caps.capabilitySets, pos);
                    pos += Marshal.SizeOf<int>();

                    // The 32-bit flags are truncated to their low 16 bits to fit the short-based
                    // enum.
                    ServerCapabilities = (GeneralCapabilities)(short)generalCapabilities;
                    capabilitiesReceived = true;

                    break;
                }

                // Example: a 12-byte non-general set at offset 0 moves the next read to offset 12.
                offset += capabilityLength;
            }

            return 0;
        }

        /// <summary>
        /// OnBeforeServerCopy can veto the list; a veto still returns 0, and the subclass handler
        /// is not called.
        /// </summary>
        private uint OnServerFormatList(nint cliprdr, nint pFormatList)
        {
            if (OnBeforeServerCopy?.Invoke() == false)
            {
                return 0;
            }

            var list = Marshal.PtrToStructure<CLIPRDR_FORMAT_LIST>(pFormatList);
            OnServerFormatList(list);

            return 0;
        }

        /// <summary>
        /// Forwards the flags to the subclass and marks the channel ready on the first response,
        /// whether the server accepted or refused the list.
        /// </summary>
        private uint OnServerFormatListResponse(nint cliprdr, nint pFormatListResponse)
        {
            var response = Marshal.PtrToStructure<CLIPRDR_FORMAT_LIST_RESPONSE>(pFormatListResponse);
            OnServerFormatListResponse((MessageFlags)response.common.msgFlags);

            if (!ready)
            {
                ready = true;
            }

            return 0;
        }

        /// <summary>
        /// Lock and unlock notices are acknowledged with 0 and otherwise ignored.
        /// </summary>
        private uint OnServerLockClipboardData(nint cliprdr, nint pLockClipboardData)
        {
            return 0;
        }

        private uint OnServerUnlockClipboardData(nint cliprdr, nint pUnlockClipboardData)
        {
            return 0;
        }

        /// <summary>
        /// A zero handle or message pointer is logged and answered with a failure data response, so
        /// the server still gets a reply; the send's code becomes the return value.
        /// </summary>
        private uint OnServerFormatDataRequest(nint cliprdr, nint pFormatDataRequest)
        {
            if (cliprdr == IntPtr.Zero || pFormatDataRequest == IntPtr.Zero)
            {
                NativeRdp.WLog_ERR(Tag, "Invalid handle");
                return SendFormatDataResponse(IntPtr.Zero, 0);
            }

            var request = Marshal.PtrToStructure<CLIPRDR_FORMAT_DATA_REQUEST>(pFormatDataRequest);

            return (uint)OnServerFormatDataRequest(request);
        }

        private uint OnServerFormatDataResponse(nint cliprdr, nint pFormatDataResponse)
        {
            var response = Marshal.PtrToStructure<CLIPRDR_FORMAT_DATA_RESPONSE>(pFormatDataResponse);

            return (uint)OnServerFormatDataResponse(response);
        }

        private uint OnServerFileContentsRequest(nint cliprdr, nint pFileContentsRequest)
        {
            var fileContentsRequest = Marshal.PtrToStructure<CLIPRDR_FILE_CONTENTS_REQUEST>(pFileContentsRequest);

            // A request may ask for a size or for a range but not both; when both flags are set it
            // is answered with an error for its stream id and the subclass never sees it.
            if ((fileContentsRequest.dwFlags & (uint)(CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_SIZE | CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_RANGE)) == (uint)(CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_SIZE | CLIPRDR_FILECONTENTS_FLAG.FILECONTENTS_RANGE))
            {
                NativeRdp.WLog_DBG(Tag, $"Invalid {nameof(CLIPRDR_FILE_CONTENTS_REQUEST)}.{nameof(CLIPRDR_FILE_CONTENTS_REQUEST.dwFlags)}");
                return SendFileContentsResponseError(fileContentsRequest.streamId);
            }

            return (uint)OnServerFileContentsRequest(fileContentsRequest);
        }

        private uint OnServerFileContentsResponse(nint cliprdr, nint pFileContentsResponse)
        {
            CLIPRDR_FILE_CONTENTS_RESPONSE fileContentsResponse = Marshal.PtrToStructure<CLIPRDR_FILE_CONTENTS_RESPONSE>(pFileContentsResponse);
            return (uint)OnServerFileContentsResponse(fileContentsResponse);
        }
    }
}
