/*
 * Declares the managed side of an interface to a native library: fixed-layout message and
 * configuration structs, enums for states, error codes and identifiers, and Cdecl delegate types
 * for callbacks that cross between managed and native code. The NativeNowUpdateGraphicsMsg,
 * NowAssociateInfoMessage, NowAuthenticateFailureMessage and NowSurfaceListReqMsg messages open
 * with a 4-byte size followed by four single bytes. The clipboard messages instead open with
 * subtype and flags bytes and are overlaid in one explicit-layout union. Fixed-size text and
 * arrays sit inline through ByValArray or a fixed buffer, so each struct has one marshaled size.
 * Changing a field's type, its order or a Pack value shifts every later offset.
 */
namespace Daldevel.Wayk.Native
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default sequential layout puts code at offset 0 and flags at 2, and one padding byte rounds
    /// the size to 4. A zeroed instance has code 0, which names no NowInputAction member, and flags
    /// NONE.
    /// </summary>
    public struct NativeNowInputActionDef
    {
        public NowInputAction code;
        public NowInputActionFlags flags;
    }

    /// <summary>
    /// Pack = 2 caps field alignment at two bytes. updateFlags lands at offset 14 rather than 16,
    /// updateRect spans 18 to 26, updateSize sits at 26 and updateData at 30, for 38 bytes in a
    /// 64-bit process and 34 in a 32-bit one. Without it, the int and the pointer would move to 4-
    /// and 8-byte boundaries and every later offset would change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct NativeNowUpdateGraphicsMsg
    {
        public uint msgSize;
        public byte msgFlags;
        public byte msgType;
        public byte subType;
        public byte flags;
        public ushort codecId;
        public ushort surfaceId;
        public ushort frameId;
        public int updateFlags;
        /// <summary>
        /// Marshaled as four ushorts inline rather than as a pointer, so the managed array needs
        /// four elements when the struct is copied to native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] updateRect;
        public uint updateSize;
        /// <summary>
        /// The marshaler does not follow an IntPtr, so getting the bytes out takes an explicit
        /// Marshal.Copy of updateSize bytes, with the uint cast to int.
        /// </summary>
        public IntPtr updateData;
    }

    /// <summary>
    /// No StructLayout attribute, so default sequential layout with natural alignment applies. The
    /// eight header bytes fill offsets 0 to 7 and flags takes 8 and 9. Two padding bytes follow, so
    /// sessionId starts at 12 and the struct is 16 bytes. All fields are blittable, so
    /// Marshal.PtrToStructure reads it with no conversion.
    /// </summary>
    public struct NowAssociateInfoMessage
    {
        public uint msgSize;
        public byte msgFlags;
        public byte msgType;
        public byte subType;
        /// <summary>
        /// reserved fills the byte that the other headers here name flags, which keeps the ushort
        /// flags below at offset 8.
        /// </summary>
        public byte reserved;
        public ushort flags;
        public uint sessionId;
    }

    /// <summary>
    /// These values reach fnAuthOnStateTransition as srcState and dstState. An out-of-range number
    /// still casts to this type without error, so only Enum.IsDefined tells it apart from a listed
    /// state.
    /// </summary>
    public enum NowAuthState
    {
        NOW_AUTH_STATE_INITIAL = 0,
        NOW_AUTH_STATE_CONTINUE = 1,
        NOW_AUTH_STATE_FINISH = 2,
        NOW_AUTH_STATE_SUCCESS = 3,
        NOW_AUTH_STATE_CANCEL = 4,
        NOW_AUTH_STATE_FAILURE = 5,
        NOW_AUTH_STATE_FINAL = 6
    }

    /// <summary>
    /// The byte backing makes this one byte wide wherever it is embedded. Each alias below shares a
    /// value with a short name, so Enum.Parse accepts either spelling. ToString on such a value may
    /// return either name, since .NET leaves the choice among equal-valued names unspecified.
    /// </summary>
    public enum NowAuthType : byte
    {
        None = 0,
        Pfp = 1,
        Srp = 2,
        /// <summary>
        /// The defined values 1, 2 and 8 leave 3 to 7 unused. The type has no [Flags] attribute, so
        /// a combined value such as 3 prints as a plain number.
        /// </summary>
        Srd = 8,
        // The names the viewer uses. PFP is Pfp; the values of PASSWORD (a password alone) and TASKIN
        // (a username and a password) appear nowhere: they are taken as Srp and Srd.
        NOW_AUTH_TYPE_PFP = Pfp,
        NOW_AUTH_TYPE_PASSWORD = Srp,
        NOW_AUTH_TYPE_TASKIN = Srd
    }

    /// <summary>
    /// Pack = 1 removes all padding: reserved sits at offset 8 and status at 10, for 14 bytes.
    /// Under default alignment status would move to 12 and the struct would grow to 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NowAuthenticateFailureMessage
    {
        public uint msgSize;
        public byte msgFlags;
        public byte msgType;
        public byte subType;
        public byte flags;
        public ushort reserved;
        public uint status;
    }

    /// <summary>
    /// RAW at 0 comes before the six named components numbered 1 to 6, and it is the value of any
    /// zero-initialized field of this type.
    /// </summary>
    public enum NowCertInfoRdn
    {
        NOW_CERT_INFO_RDN_RAW = 0,
        NOW_CERT_INFO_RDN_COUNTRY = 1,
        NOW_CERT_INFO_RDN_ORGANIZATION = 2,
        NOW_CERT_INFO_RDN_ORGANIZATIONAL_UNIT = 3,
        NOW_CERT_INFO_RDN_LOCALITY = 4,
        NOW_CERT_INFO_RDN_STATE = 5,
        NOW_CERT_INFO_RDN_COMMON_NAME = 6
    }

    /// <summary>
    /// These values are delivered by fnChannelManagerOnChannelStateChange. INVALID_CHANNEL is
    /// numbered 7, after FINAL, rather than inside the 0 to 6 run.
    /// </summary>
    public enum NowChannelState
    {
        NOW_CHANNEL_STATE_INITIAL = 0,
        NOW_CHANNEL_STATE_OPEN = 1,
        NOW_CHANNEL_STATE_STARTED = 2,
        NOW_CHANNEL_STATE_SUSPENDED = 3,
        NOW_CHANNEL_STATE_STOPPED = 4,
        NOW_CHANNEL_STATE_CLOSED = 5,
        NOW_CHANNEL_STATE_FINAL = 6,
        NOW_CHANNEL_STATE_INVALID_CHANNEL = 7
    }

    /// <summary>
    /// The chat presence delegates pass this by value as a 4-byte int. UNKNOWN at 0 is what a
    /// zeroed value reads as.
    /// </summary>
    public enum NowChatStatus
    {
        NOW_CHAT_STATUS_UNKNOWN = 0,
        NOW_CHAT_STATUS_AVAILABLE = 1,
        NOW_CHAT_STATUS_AWAY = 2,
        NOW_CHAT_STATUS_IDLE = 3,
        NOW_CHAT_STATUS_BUSY = 4,
        NOW_CHAT_STATUS_DO_NOT_DISTURB = 5,
        NOW_CHAT_STATUS_INVISIBLE = 6,
        NOW_CHAT_STATUS_OFFLINE = 7
    }

    /// <summary>
    /// Like every clipboard variant, this opens with the subtype and flags bytes that
    /// NowClipboardMsgHeader overlays. sequenceId at offset 2 and formatId at 4 bring the size to 8
    /// bytes.
    /// </summary>
    public struct NowClipboardFormatDataReqMsg
    {
        public byte subtype;
        public byte flags;
        public ushort sequenceId;
        public uint formatId;
    }

    /// <summary>
    /// formatData points at bytes held outside the struct. formatSize ends at offset 12, so in a
    /// 64-bit process four padding bytes push the pointer to 16 and the struct to 24 bytes. In a
    /// 32-bit process the pointer sits at 12 and the struct is 16 bytes.
    /// </summary>
    public struct NowClipboardFormatDataRspMsg
    {
        public byte subtype;
        public byte flags;
        public ushort sequenceId;
        public uint formatId;
        public uint formatSize;
        public IntPtr formatData;
    }

    public struct NowClipboardFormatDef
    {
        public uint id;
        public NowString256 name;
    }

    /// <summary>
    /// count says how many of the 256 inline slots hold real entries. Slots past count are present
    /// in memory but carry no meaning, so count above 256 cannot be represented. items holds the
    /// 256 NowClipboardFormatDef slots (264 bytes each) as raw words, so the struct holds no object
    /// reference and can share the NowClipboardMsg union; read a slot with Marshal.PtrToStructure.
    /// </summary>
    public unsafe struct NowClipboardFormatList
    {
        public ushort count;
        /// <summary>
        /// 256 × 264 / 4 is 16896 words, or 67584 bytes. The ushort count before it leaves two
        /// padding bytes, so items starts at offset 4 and the struct is 67588 bytes. Slot i begins
        /// i × 264 bytes into items, so slot 3 begins at byte 792. A fixed buffer is reachable only
        /// in unsafe code, through a fixed statement when the struct lives on the heap.
        /// </summary>
        public fixed uint items[256 * 264 / 4];
    }

    /// <summary>
    /// The format list is embedded inline after 4 header bytes, making this variant 67592 bytes.
    /// That is far larger than any other member, so it alone sets the size of NowClipboardMsg.
    /// </summary>
    public struct NowClipboardFormatListReqMsg
    {
        public byte subtype;
        public byte flags;
        public ushort sequenceId;
        public NowClipboardFormatList formats;
    }

    /// <summary>
    /// Only subtype, flags and sequenceId are carried, 4 bytes in all, with no payload.
    /// </summary>
    public struct NowClipboardFormatListRspMsg
    {
        public byte subtype;
        public byte flags;
        public ushort sequenceId;
    }

    public struct NowClipboardFormatMapping
    {
        public uint localId;
        public uint remoteId;
        public NowString256 name;
    }

    /// <summary>
    /// Unlike NowClipboardFormatList, items here is a managed array marshaled ByValArray. Every
    /// conversion therefore copies all 256 entries, and the array needs 256 elements. Because it
    /// holds an object reference, this struct cannot overlap other fields in an explicit-layout
    /// union.
    /// </summary>
    public struct NowClipboardFormatMappings
    {
        public ushort count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public NowClipboardFormatMapping[] items;
    }

    /// <summary>
    /// All five members start at offset 0, so writing one overwrites the others, and the union is
    /// as large as formatListReq. Each variant begins with subtype and flags, so those two bytes
    /// can be read through header before picking a member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct NowClipboardMsg
    {
        [FieldOffset(0)]
        public NowClipboardMsgHeader header;

        [FieldOffset(0)]
        public NowClipboardFormatListReqMsg formatListReq;

        [FieldOffset(0)]
        public NowClipboardFormatListRspMsg formatListRsp;

        [FieldOffset(0)]
        public NowClipboardFormatDataReqMsg formatDataReq;

        [FieldOffset(0)]
        public NowClipboardFormatDataRspMsg formatDataRsp;
    }

    public struct NowClipboardMsgHeader
    {
        public byte subtype;
        public byte flags;
    }

    /// <summary>
    /// username is a fixed 128-byte inline buffer. This declaration sets no text encoding or
    /// terminator for it, so conversion to and from a string happens outside the struct.
    /// </summary>
    public struct NowCredStoreEntryData
    {
        public uint flags;
        public GUID id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] username;
    }

    /// <summary>
    /// Five 128-byte buffers lie end to end with no padding, 640 bytes in all: routerUrl at 0,
    /// lucidUrl at 128, pickyUrl at 256, realm at 384 and waykClientId at 512. A managed array
    /// shorter than 128 elements makes marshaling fail, so each one must be full length before the
    /// struct is passed out.
    /// </summary>
    public struct NowDenConfigurationStruct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] routerUrl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] lucidUrl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] pickyUrl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] realm;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] waykClientId;
    }

    /// <summary>
    /// The codes run from 0 to 27 with no gaps. NOW_DEN_NO_ERROR is a second name for 0, so the two
    /// compare equal and ToString on 0 may return either one.
    /// </summary>
    public enum NowDenError
    {
        NOW_DEN_ERROR_SUCCESS = 0,
        NOW_DEN_NO_ERROR = NOW_DEN_ERROR_SUCCESS,
        NOW_DEN_ERROR_INTERNAL = 1,
        NOW_DEN_ERROR_VERSION = 2,
        NOW_DEN_ERROR_TIMEOUT = 3,
        NOW_DEN_ERROR_PROTOCOL = 4,
        NOW_DEN_ERROR_CAPABILITIES = 5,
        NOW_DEN_ERROR_NOT_SUPPORTED = 6,
        NOW_DEN_ERROR_NOT_FOUND = 7,
        NOW_DEN_ERROR_NOT_AVAILABLE = 8,
        NOW_DEN_ERROR_UNRESOLVED = 9,
        NOW_DEN_ERROR_UNREACHABLE = 10,
        NOW_DEN_ERROR_UNEXPECTED_VALUE = 11,
        NOW_DEN_ERROR_UNEXPECTED_TYPE = 12,
        NOW_DEN_ERROR_INVALID_ARGUMENT = 13,
        NOW_DEN_ERROR_INVALID_FLAGS = 14,
        NOW_DEN_ERROR_BAD_REQUEST = 15,
        NOW_DEN_ERROR_UNAUTHORIZED = 16,
        NOW_DEN_ERROR_FORBIDDEN = 17,
        NOW_DEN_ERROR_LOOPBACK = 18,
        NOW_DEN_ERROR_PEER_ID_CONFLICT = 19,
        NOW_DEN_ERROR_INCOMPATIBLE_VERSION = 20,
        NOW_DEN_ERROR_BAD_CERTIFICATE = 21,
        NOW_DEN_ERROR_PEER_NOT_FOUND = 22,
        NOW_DEN_ERROR_DISABLED = 23,
        NOW_DEN_ERROR_NETWORK = 24,
        NOW_DEN_ERROR_CANCELLED = 25,
        NOW_DEN_ERROR_TIME = 26,
        NOW_DEN_ERROR_TARGET_UNAVAILABLE = 27
    }

    public enum NowDenState
    {
        NOW_DEN_STATE_INITIAL = 0,
        NOW_DEN_STATE_IDLE = 1,
        NOW_DEN_STATE_CONNECTING = 2,
        NOW_DEN_STATE_CONNECTED = 3,
        NOW_DEN_STATE_DISCONNECTING = 4,
        NOW_DEN_STATE_DISCONNECTED = 5,
        NOW_DEN_STATE_RECONNECTING = 6,
        NOW_DEN_STATE_FAILURE = 7,
        NOW_DEN_STATE_FINAL = 8
    }

    /// <summary>
    /// Every delegate type from here on is marked Cdecl, so a native pointer made from it, by
    /// Marshal.GetFunctionPointerForDelegate or by marshaling it as a struct field, uses the C
    /// calling convention. The delegate instance must stay referenced from managed code as long as
    /// native code can call it. Pointer and string arguments arrive as raw IntPtr values.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NowDispatchCallback(uint type, IntPtr wParam, IntPtr lParam);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAccessControlOnEnable(IntPtr param, IntPtr access, ushort id);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAccessControlOnFailure(IntPtr param, IntPtr access, ushort id, ushort reason);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAccessControlOnRequest(IntPtr param, IntPtr access, ushort id, ushort timeout);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAccessControlStateChange(IntPtr param, IntPtr access, ushort id, ushort flags);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthCredentials(IntPtr ctx, IntPtr credentials);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnClientBegin(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnFailure(IntPtr ctx, IntPtr failure);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnPfpChallenge(IntPtr ctx, IntPtr pfp, IntPtr challenge);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnPfpNegotiate(IntPtr ctx, IntPtr pfp, IntPtr negotiate);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnPfpResponse(IntPtr ctx, IntPtr pfp, IntPtr response);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnServerAuthSuccess(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnServerAuthenticating(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnServerBegin(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnStateTransition(IntPtr ctx, IntPtr sharer, NowAuthState srcState, NowAuthState dstState);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnAuthOnSuccess(IntPtr ctx, IntPtr success);
    /// <summary>
    /// A bool return is marshaled by default as a 4-byte Win32 BOOL, where zero is false and any
    /// nonzero value is true, not as a one-byte C bool. The same rule covers isTyping in
    /// fnChatOnTyping and fnChatSendTyping.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool fnCLIOnAttachConsole(IntPtr param);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnCLIOnBeforeCommand(IntPtr param, IntPtr command);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnCLIOnCommand(IntPtr param, IntPtr command, int argc, IntPtr argv);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnCLIOnDetachConsole(IntPtr param);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelHostClose(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChannelHostFree(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChannelHostGetByName(IntPtr ctx, IntPtr name);
    /// <summary>
    /// This one takes no arguments and returns a pointer, while every other channel host delegate
    /// takes an IntPtr ctx as its first argument.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChannelHostNew();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelHostOpen(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelHostStart(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerClose(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChannelManagerOnChannelStateChange(IntPtr ctx, IntPtr name, NowChannelState state);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerOpen(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStart(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStartChannelHost(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStartSystemHost(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStop(IntPtr ctx, IntPtr name, uint id, IntPtr iface);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStopChannelHost(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerStopSystemHost(IntPtr ctx);
    /// <summary>
    /// length is a signed 32-bit int, so one call cannot describe a buffer larger than int.MaxValue
    /// bytes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChannelManagerWrite(IntPtr ctx, IntPtr data, int length);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint fnChatGetCapabilities(IntPtr ctx);
    /// <summary>
    /// The chat getters that return IntPtr hand back an unconverted pointer. Reading it as text
    /// needs a Marshal.PtrToString call whose encoding matches the native data, and this
    /// declaration does not fix that encoding.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChatGetLocalFriendlyName(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate NowChatStatus fnChatGetLocalPresence(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChatGetLocalStatusText(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChatGetRemoteFriendlyName(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate NowChatStatus fnChatGetRemotePresence(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChatGetRemoteStatusText(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnChatOnGetLogDir(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnNameChange(IntPtr ctx, uint timestamp, IntPtr friendlyName);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnPoke(IntPtr ctx, uint timestamp);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnRead(IntPtr ctx, uint timestamp, uint messageId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnStart(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnStatusChange(IntPtr ctx, uint timestamp, NowChatStatus presence, IntPtr text);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnSync(IntPtr ctx, uint timestamp, uint capabilities, IntPtr friendlyName, NowChatStatus presence, IntPtr statusText);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnText(IntPtr ctx, byte flags, uint timestamp, uint messageId, IntPtr text);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatOnTyping(IntPtr ctx, uint timestamp, bool isTyping);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChatSendPoke(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChatSendRead(IntPtr ctx, uint messageId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChatSendText(IntPtr ctx, IntPtr text, byte flags);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnChatSendTyping(IntPtr ctx, bool isTyping);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatSetCapabilities(IntPtr ctx, uint capabilities);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatSetFriendlyName(IntPtr ctx, IntPtr friendlyName);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnChatSetStatus(IntPtr ctx, NowChatStatus presence, IntPtr statusText);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardCheckEventHandle(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardGetControlState(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnClipboardGetEventHandle(IntPtr ctx);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardOnChannelEvent(IntPtr ctx, uint eventId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvCapabilitiesReq(IntPtr ctx, IntPtr capabilitiesReq);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvCapabilitiesRsp(IntPtr ctx, IntPtr capabilitiesRsp);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvControlReq(IntPtr ctx, IntPtr controlReq);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvControlRsp(IntPtr ctx, IntPtr controlRsp);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvFormatDataReq(IntPtr ctx, IntPtr formatDataReq);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnClipboardRecvFormatDataRsp(IntPtr ctx, IntPtr formatDataRsp);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NowNngNotificationCallback(IntPtr ctx, IntPtr arg);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr NowNngRequestCallback(IntPtr ctx, IntPtr arg);

    /// <summary>
    /// [Flags] makes ToString name set bits. Only bit 0, DISABLED, is defined, so a value with any
    /// other bit set prints as a plain number.
    /// </summary>
    [Flags]
    public enum NowInputActionFlags : byte
    {
        NOW_INPUT_ACTION_FLAG_NONE = 0,
        NOW_INPUT_ACTION_FLAG_DISABLED = 1
    }

    /// <summary>
    /// Ten fields in fixed declaration order. Under sequential layout, inserting or reordering one
    /// shifts the position of every field after it.
    /// </summary>
    public struct NowExecSession
    {
        public fnExecSessionGetId GetId;
        public fnExecSessionGetParam GetParam;
        public fnExecSessionIsHost IsHost;
        public fnExecSessionDeferStart DeferStart;
        public fnExecSessionGetProcessEnded GetProcessEnded;
        public fnExecSessionSetProcessEnded SetProcessEnded;
        public fnExecSessionGetExecStyle GetExecStyle;
        public fnExecSessionGetOutputToDisk GetOutputToDisk;
        public fnExecSessionGetOutputPath GetOutputPath;
        public fnExecSessionGetCommandSummary GetCommandSummary;
    }

    /// <summary>
    /// command is a bare pointer, while the other text fields are inline buffers: four of 512 bytes
    /// in a row, 2048 bytes, and two of 256 after outputToDisk.
    /// </summary>
    public struct NowExecSessionParameters
    {
        public uint execStyle;
        public uint execFlags;
        public IntPtr command;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] parameters;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] directory;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] shell;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public byte[] outputPath;
        /// <summary>
        /// A bool field is marshaled as a 4-byte BOOL by default, so it takes four bytes in the
        /// native layout, not one.
        /// </summary>
        public bool outputToDisk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] username;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] password;
    }

    /// <summary>
    /// fileSize is a ulong with 8-byte alignment, so under default packing four padding bytes
    /// follow sessionId and fileSize starts at offset 8. In a 64-bit process fileName then begins
    /// at 16.
    /// </summary>
    public struct NowFileTransferCreateReqMessage
    {
        public byte subType;
        public byte flags;
        public ushort sessionId;
        public ulong fileSize;
        /// <summary>
        /// Only a length and a pointer are embedded here; the name text itself stays outside the
        /// struct.
        /// </summary>
        public NowString fileName;
    }

    public enum NowIceState
    {
        ICE_STATE_INACTIVE = 0,
        ICE_STATE_NEW = 1,
        ICE_STATE_GATHERING = 2,
        ICE_STATE_CHECKING = 3,
        ICE_STATE_CONNECTED = 4,
        ICE_STATE_COMPLETED = 5,
        ICE_STATE_FAILED = 6,
        ICE_STATE_DISCONNECTED = 7,
        ICE_STATE_CLOSED = 8
    }

    /// <summary>
    /// The ushort-backed codes fall in three bands: 1, 16 to 23, and 32 to 34. Numbers between the
    /// bands are undefined, so Enum.IsDefined returns false for 2 or 24. A zeroed value, 0, names
    /// no member.
    /// </summary>
    public enum NowInputAction : ushort
    {
        NOW_INPUT_ACTION_SAS_ID = 1,
        NOW_INPUT_ACTION_CLIPBOARD_CUT_ID = 16,
        NOW_INPUT_ACTION_CLIPBOARD_COPY_ID = 17,
        NOW_INPUT_ACTION_CLIPBOARD_PASTE_ID = 18,
        NOW_INPUT_ACTION_CLIPBOARD_COPY_SPECIAL_ID = 19,
        NOW_INPUT_ACTION_CLIPBOARD_PASTE_SPECIAL_ID = 20,
        NOW_INPUT_ACTION_SELECT_ALL_ID = 21,
        NOW_INPUT_ACTION_UNDO_ID = 22,
        NOW_INPUT_ACTION_REDO_ID = 23,
        NOW_INPUT_ACTION_SHUTDOWN_ID = 32,
        NOW_INPUT_ACTION_REBOOT_ID = 33,
        NOW_INPUT_ACTION_REBOOT_SAFE_ID = 34
    }

    /// <summary>
    /// Auto at 0 is the value any uninitialized field of this type holds.
    /// </summary>
    public enum NowLanguageId
    {
        Auto = 0,
        En = 1,
        Fr = 2,
        De = 3,
        It = 4,
        Pl = 5,
        Zh_CN = 6,
        Zh_TW = 7
    }

    /// <summary>
    /// Levels rise from TRACE at 0 to FATAL at 5, with OFF at 6 above them all, so numeric order
    /// matches the listed order.
    /// </summary>
    public enum NowLoggingLevel : uint
    {
        WLOG_TRACE = 0,
        WLOG_DEBUG = 1,
        WLOG_INFO = 2,
        WLOG_WARN = 3,
        WLOG_ERROR = 4,
        WLOG_FATAL = 5,
        WLOG_OFF = 6
    }

    public enum NowLoginSessionType : uint
    {
        Automatic = 0,
        Physical = 1,
        Virtual = 2
    }

    /// <summary>
    /// Numbering starts at 1, so a zeroed value, such as osType in a default NowSystemOsInfo, names
    /// no member.
    /// </summary>
    public enum NowOsType : byte
    {
        Windows = 1,
        Mac = 2,
        Linux = 3,
        IOS = 4,
        Android = 5
    }

    /// <summary>
    /// Numbering starts at 1, so default(NowQualityMode) is 0 and matches no member.
    /// </summary>
    public enum NowQualityMode : uint
    {
        Low = 1,
        Medium = 2,
        High = 3,
        Full = 4
    }

    public enum NowState
    {
        NOW_STATE_INITIAL = 0,
        NOW_STATE_HANDSHAKE = 1,
        NOW_STATE_NEGOTIATE = 2,
        NOW_STATE_AUTHENTICATE = 3,
        NOW_STATE_ASSOCIATE = 4,
        NOW_STATE_CAPABILITIES = 5,
        NOW_STATE_CHANNELS = 6,
        NOW_STATE_ACTIVE = 7,
        NOW_STATE_FINAL = 8
    }

    /// <summary>
    /// Default alignment puts str at offset 8 in a 64-bit process, after six padding bytes, for 16
    /// bytes in all. In a 32-bit process str is at 4 and the struct is 8 bytes. len is a ushort, so
    /// it cannot exceed 65535.
    /// </summary>
    public struct NowString
    {
        public ushort len;
        public IntPtr str;
    }

    /// <summary>
    /// Every field is two bytes wide, so sequential layout adds no padding: the twelve scalars take
    /// 24 bytes and nativeRect adds 8, for 32. left and top are signed and can go down to −32768,
    /// while right and bottom are unsigned and top out at 65535.
    /// </summary>
    public struct NowSurfaceDefStruct
    {
        public ushort size;
        public ushort flags;
        public ushort surfaceId;
        public ushort orientation;
        public short left;
        public short top;
        public ushort right;
        public ushort bottom;
        public ushort dpiX;
        public ushort dpiY;
        public ushort pctScaleX;
        public ushort pctScaleY;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] nativeRect;
    }

    /// <summary>
    /// surfaceCount sits at offset 14 and one padding byte follows, so surfaces starts at 16 and
    /// the struct is 24 bytes. surfaces always marshals four slots inline, whatever surfaceCount
    /// holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct NowSurfaceListReqMsg
    {
        public int msgSize;
        public byte msgFlags;
        public byte msgType;
        public byte subtype;
        public byte flags;
        public ushort sequenceId;
        public ushort desktopWidth;
        public ushort desktopHeight;
        public byte surfaceCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] surfaces;
    }

    /// <summary>
    /// osInfo is embedded by value, so every NowSystemOsInfo field is part of this struct's inline
    /// layout.
    /// </summary>
    public struct NowSystemCapset
    {
        public ushort size;
        public NowString64 name;
        public uint flags;
        public NowSystemOsInfo osInfo;
    }

    /// <summary>
    /// The leading fields pack with no padding: type and flags fill offsets 0 to 3, osType and
    /// osArch the single bytes at 4 and 5, and the three version ushorts 6 to 11.
    /// </summary>
    public struct NowSystemOsInfo
    {
        public ushort type;
        public ushort flags;
        public NowOsType osType;
        public byte osArch;
        public ushort versionMajor;
        public ushort versionMinor;
        public ushort versionPatch;
        public NowString16 osBuild;
        public NowString64 osName;
        public NowString16 kernelName;
        public NowString16 kernelArch;
        public NowString32 kernelRelease;
        public NowString128 kernelVersion;
        public ushort extraFlags;
        public ushort productFlags;
        public uint ubr;
        public uint releaseId;
        public ushort servicePackMajor;
        public ushort servicePackMinor;
        public NowString32 editionId;
        public NowString64 productName;
    }
}
