/*
 * Wraps a native RDP client library behind static methods that take an instance handle from
 * CreateInstance and pass it to the matching Ffi call until FreeInstance releases it. Each string
 * argument becomes a CString in a using declaration, so its native copy lives only until the
 * wrapper returns, after the native call has finished. SetConnectionInfo and SetGatewaySettings
 * run username and domain through Credentials.Parse before marshalling. GetCertificateDer copies a
 * native DER buffer into a managed array and frees the native copy. The partial class also
 * declares per-object state: callback delegates, channel objects, region-coalescing counters and
 * FreeRDP error class and code constants.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
  public partial class NativeRdp : IDisposable
  {
    /// <summary>
    /// Audio redirection modes are plain ints, the same type SetRedirectAudio takes for its
    /// redirectSound argument.
    /// </summary>
    public const int AUDIO_MODE_REDIRECT = 0;
    public const int AUDIO_MODE_PLAY_ON_SERVER = 1;
    public const int AUDIO_MODE_NONE = 2;
    /// <summary>
    /// Quality levels are ushort to match the qualityMode parameter of SetAudioQualityMode, so they
    /// can be passed without a cast.
    /// </summary>
    public const ushort DYNAMIC_QUALITY = 0;
    public const ushort MEDIUM_QUALITY = 1;
    public const ushort HIGH_QUALITY = 2;
    /// <summary>
    /// Being const, the native library name can be used in attribute arguments as well as in
    /// ordinary code.
    /// </summary>
    public const string LibName = "DaldevelRdp";

    private const string Tag = "Daldevel.Rdp";
    /// <summary>
    /// Nullable event handler; it stays null until a handler is assigned.
    /// </summary>
    private ErrorEventHandler? _onError;
    /// <summary>
    /// Declared as int, the same type WaitForSingleObject returns, so the two can be compared
    /// without conversion.
    /// </summary>
    private const int WaitTimeout = 258;
    /// <summary>
    /// Counter and window start for automatic region coalescing; both start at zero, so the first
    /// window begins at tick 0 until it is reset.
    /// </summary>
    private int autoCoalesceCount = 0;
    private long autoCoalesceWindowStart = 0;
    private Cliprdr? clipboardChannel;
    private CoalesceRegionUpdatesMode coalesceRegionUpdates;
    /// <summary>
    /// Set from TickCount64 when the object is constructed, so the first elapsed-time measure runs
    /// from creation and not from zero; TickCount64 counts milliseconds and doesn't wrap like the
    /// int TickCount.
    /// </summary>
    private long lastFlushTick = Environment.TickCount64;

    private NowProto? nowProtoChannel = null;
    private DvcPipeProxy? nowProtoProxy = null;

    /// <summary>
    /// Starts as RegionRect.Empty, meaning no region is waiting to be flushed.
    /// </summary>
    private RegionRect pendingRegion = RegionRect.Empty;

    // FreeRDP error classes
    private const uint FREERDP_ERROR_BASE = 0x0000;
    /// <summary>
    /// Error class identifiers; codes within each class are given separately below, with 0 as the
    /// success value and 0xFFFFFFFF as the "none" value.
    /// </summary>
    private const uint FREERDP_ERROR_ERRBASE_CLASS = 0x0000;
    private const uint ERRBASE_SUCCESS = 0x0000;
    private const uint ERRBASE_NONE = 0xFFFFFFFF;

    /// <summary>
    /// Class-independent success and "none" values, kept as uint so they compare directly with
    /// GetLastError's uint result.
    /// </summary>
    private const uint FREERDP_ERROR_SUCCESS = 0x0000;
    private const uint FREERDP_ERROR_NONE = 0xFFFFFFFF;

    private const uint FREERDP_ERROR_ERRINFO_CLASS = 0x0001;

    // FreeRDP error codes
    private const uint ERRINFO_SUCCESS = 0x00000000;

    /// <summary>
    /// Forwards the level and delegate unchanged; this method stores no reference to fn, so if
    /// native code calls it later the caller has to keep the delegate reachable.
    /// </summary>
    public static bool ConfigureLogCallback(int wlogLevel, LogCallback fn)
    {
      return Ffi.ConfigureLogCallback(wlogLevel, fn);
    }

    public static bool ConfigureLogFile(int wlogLevel, string logPath, string logName)
    {
      // Both CStrings are disposed when the method returns, which comes after Ffi.ConfigureLogFile
      // has used them.
      using var c_logPath = (CString)logPath;
      using var c_logName = (CString)logName;

      return Ffi.ConfigureLogFile(wlogLevel, c_logPath, c_logName);
    }

    /// <summary>
    /// Converts the native string pointer to a managed string; the return type is nullable, so
    /// callers must handle a null result. This method doesn't free the pointer.
    /// </summary>
    public static string? GetBuildConfig()
    {
      var ptr = Ffi.GetBuildConfig();
      return ptr.FromCString();
    }

    /// <summary>
    /// Connect-phase error class, with its own success (0) and "none" (0xFFFFFFFF) values below.
    /// </summary>
    private const uint FREERDP_ERROR_ERRCONNECT_CLASS = 0x0002;

    private const uint ERRCONNECT_SUCCESS = 0x00000000;
    private const uint ERRCONNECT_NONE = 0xFFFFFFFF;

    /// <summary>
    /// ERRINFO codes are the server-reported disconnect reasons; gaps in the numbering are values
    /// with no constant here.
    /// </summary>
    private const uint ERRINFO_NONE = 0xFFFFFFFF;
    private const uint ERRINFO_RPC_INITIATED_DISCONNECT = 0x00000001;
    private const uint ERRINFO_RPC_INITIATED_LOGOFF = 0x00000002;
    private const uint ERRINFO_IDLE_TIMEOUT = 0x00000003;
    private const uint ERRINFO_LOGON_TIMEOUT = 0x00000004;
    private const uint ERRINFO_DISCONNECTED_BY_OTHER_CONNECTION = 0x00000005;
    private const uint ERRINFO_OUT_OF_MEMORY = 0x00000006;
    private const uint ERRINFO_SERVER_DENIED_CONNECTION = 0x00000007;
    private const uint ERRINFO_SERVER_INSUFFICIENT_PRIVILEGES = 0x00000009;
    private const uint ERRINFO_SERVER_FRESH_CREDENTIALS_REQUIRED = 0x0000000A;
    private const uint ERRINFO_RPC_INITIATED_DISCONNECT_BY_USER = 0x0000000B;
    private const uint ERRINFO_LOGOFF_BY_USER = 0x0000000C;
    private const uint ERRINFO_CLOSE_STACK_ON_DRIVER_NOT_READY = 0x0000000F;
    private const uint ERRINFO_SERVER_DWM_CRASH = 0x00000010;
    private const uint ERRINFO_CLOSE_STACK_ON_DRIVER_FAILURE = 0x00000011;
    private const uint ERRINFO_CLOSE_STACK_ON_DRIVER_IFACE_FAILURE = 0x00000012;
    private const uint ERRINFO_SERVER_WINLOGON_CRASH = 0x00000017;
    private const uint ERRINFO_SERVER_CSRSS_CRASH = 0x00000018;

    // License errors (0x100-0x10A)
    private const uint ERRINFO_LICENSE_INTERNAL = 0x00000100;
    private const uint ERRINFO_LICENSE_NO_LICENSE_SERVER = 0x00000101;
    private const uint ERRINFO_LICENSE_NO_LICENSE = 0x00000102;
    private const uint ERRINFO_LICENSE_BAD_CLIENT_MSG = 0x00000103;
    private const uint ERRINFO_LICENSE_HWID_DOESNT_MATCH_LICENSE = 0x00000104;
    private const uint ERRINFO_LICENSE_BAD_CLIENT_LICENSE = 0x00000105;
    private const uint ERRINFO_LICENSE_CANT_FINISH_PROTOCOL = 0x00000106;
    private const uint ERRINFO_LICENSE_CLIENT_ENDED_PROTOCOL = 0x00000107;
    private const uint ERRINFO_LICENSE_BAD_CLIENT_ENCRYPTION = 0x00000108;
    private const uint ERRINFO_LICENSE_CANT_UPGRADE_LICENSE = 0x00000109;
    private const uint ERRINFO_LICENSE_NO_REMOTE_CONNECTIONS = 0x0000010A;

    // Connection broker errors (0x400-0x412)
    private const uint ERRINFO_CB_DESTINATION_NOT_FOUND = 0x00000400;
    private const uint ERRINFO_CB_LOADING_DESTINATION = 0x00000402;
    private const uint ERRINFO_CB_REDIRECTING_TO_DESTINATION = 0x00000404;
    private const uint ERRINFO_CB_SESSION_ONLINE_VM_WAKE = 0x00000405;
    private const uint ERRINFO_CB_SESSION_ONLINE_VM_BOOT = 0x00000406;
    private const uint ERRINFO_CB_SESSION_ONLINE_VM_NO_DNS = 0x00000407;
    private const uint ERRINFO_CB_DESTINATION_POOL_NOT_FREE = 0x00000408;
    private const uint ERRINFO_CB_CONNECTION_CANCELLED = 0x00000409;
    private const uint ERRINFO_CB_CONNECTION_ERROR_INVALID_SETTINGS = 0x00000410;
    private const uint ERRINFO_CB_SESSION_ONLINE_VM_BOOT_TIMEOUT = 0x00000411;
    private const uint ERRINFO_CB_SESSION_ONLINE_VM_SESSMON_FAILED = 0x00000412;

    // Protocol errors (0x10C9-0x10F8)
    private const uint ERRINFO_UNKNOWN_DATA_PDU_TYPE = 0x000010C9;
    private const uint ERRINFO_UNKNOWN_PDU_TYPE = 0x000010CA;
    private const uint ERRINFO_DATA_PDU_SEQUENCE = 0x000010CB;
    private const uint ERRINFO_CONTROL_PDU_SEQUENCE = 0x000010CD;
    private const uint ERRINFO_INVALID_CONTROL_PDU_ACTION = 0x000010CE;
    private const uint ERRINFO_INVALID_INPUT_PDU_TYPE = 0x000010CF;
    private const uint ERRINFO_INVALID_INPUT_PDU_MOUSE = 0x000010D0;
    private const uint ERRINFO_INVALID_REFRESH_RECT_PDU = 0x000010D1;
    private const uint ERRINFO_CREATE_USER_DATA_FAILED = 0x000010D2;
    private const uint ERRINFO_CONNECT_FAILED = 0x000010D3;
    private const uint ERRINFO_CONFIRM_ACTIVE_HAS_WRONG_SHAREID = 0x000010D4;
    private const uint ERRINFO_CONFIRM_ACTIVE_HAS_WRONG_ORIGINATOR = 0x000010D5;
    private const uint ERRINFO_PERSISTENT_KEY_PDU_BAD_LENGTH = 0x000010DA;
    private const uint ERRINFO_PERSISTENT_KEY_PDU_ILLEGAL_FIRST = 0x000010DB;
    private const uint ERRINFO_PERSISTENT_KEY_PDU_TOO_MANY_TOTAL_KEYS = 0x000010DC;
    private const uint ERRINFO_PERSISTENT_KEY_PDU_TOO_MANY_CACHE_KEYS = 0x000010DD;
    private const uint ERRINFO_INPUT_PDU_BAD_LENGTH = 0x000010DE;
    private const uint ERRINFO_BITMAP_CACHE_ERROR_PDU_BAD_LENGTH = 0x000010DF;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT = 0x000010E0;
    private const uint ERRINFO_VCHANNEL_DATA_TOO_SHORT = 0x000010E1;
    private const uint ERRINFO_SHARE_DATA_TOO_SHORT = 0x000010E2;
    private const uint ERRINFO_BAD_SUPPRESS_OUTPUT_PDU = 0x000010E3;
    private const uint ERRINFO_CONFIRM_ACTIVE_PDU_TOO_SHORT = 0x000010E5;
    private const uint ERRINFO_CAPABILITY_SET_TOO_SMALL = 0x000010E7;
    private const uint ERRINFO_CAPABILITY_SET_TOO_LARGE = 0x000010E8;
    private const uint ERRINFO_NO_CURSOR_CACHE = 0x000010E9;
    private const uint ERRINFO_BAD_CAPABILITIES = 0x000010EA;
    private const uint ERRINFO_VIRTUAL_CHANNEL_DECOMPRESSION = 0x000010EC;
    private const uint ERRINFO_INVALID_VC_COMPRESSION_TYPE = 0x000010ED;
    private const uint ERRINFO_INVALID_CHANNEL_ID = 0x000010EF;
    private const uint ERRINFO_VCHANNELS_TOO_MANY = 0x000010F0;
    private const uint ERRINFO_REMOTEAPP_NOT_ENABLED = 0x000010F3;
    private const uint ERRINFO_CACHE_CAP_NOT_SET = 0x000010F4;
    private const uint ERRINFO_BITMAP_CACHE_ERROR_PDU_BAD_LENGTH2 = 0x000010F5;
    private const uint ERRINFO_OFFSCREEN_CACHE_ERROR_PDU_BAD_LENGTH = 0x000010F6;
    private const uint ERRINFO_DRAWNINEGRID_CACHE_ERROR_PDU_BAD_LENGTH = 0x000010F7;
    private const uint ERRINFO_GDIPLUS_PDU_BAD_LENGTH = 0x000010F8;

    // More security data errors (0x1111-0x1126)
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT2 = 0x00001111;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT3 = 0x00001112;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT4 = 0x00001113;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT5 = 0x00001114;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT6 = 0x00001115;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT7 = 0x00001116;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT8 = 0x00001117;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT9 = 0x00001118;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT10 = 0x00001119;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT11 = 0x0000111A;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT12 = 0x0000111B;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT13 = 0x0000111C;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT14 = 0x0000111D;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT15 = 0x0000111E;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT16 = 0x0000111F;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT17 = 0x00001120;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT18 = 0x00001121;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT19 = 0x00001122;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT20 = 0x00001123;

    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT21 = 0x00001124;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT22 = 0x00001125;
    private const uint ERRINFO_SECURITY_DATA_TOO_SHORT23 = 0x00001126;

    // Additional errors (0x1129-0x1136, 0x1191-0x1195, 0x119)
    private const uint ERRINFO_BAD_MONITOR_DATA = 0x00001129;
    private const uint ERRINFO_VC_DECOMPRESSED_REASSEMBLE_FAILED = 0x0000112A;
    private const uint ERRINFO_VC_DATA_TOO_LONG = 0x0000112B;
    private const uint ERRINFO_BAD_FRAME_ACK_DATA = 0x0000112C;
    private const uint ERRINFO_GRAPHICS_MODE_NOT_SUPPORTED = 0x0000112D;
    private const uint ERRINFO_GRAPHICS_SUBSYSTEM_RESET_FAILED = 0x0000112E;
    private const uint ERRINFO_GRAPHICS_SUBSYSTEM_FAILED = 0x0000112F;
    private const uint ERRINFO_TIMEZONE_KEY_NAME_LENGTH_TOO_SHORT = 0x00001130;
    private const uint ERRINFO_TIMEZONE_KEY_NAME_LENGTH_TOO_LONG = 0x00001131;
    private const uint ERRINFO_DYNAMIC_DST_DISABLED_FIELD_MISSING = 0x00001132;
    private const uint ERRINFO_VC_DECODING_ERROR = 0x00001133;
    private const uint ERRINFO_VIRTUALDESKTOPTOOLARGE = 0x00001134;
    private const uint ERRINFO_MONITORGEOMETRYVALIDATIONFAILED = 0x00001135;
    private const uint ERRINFO_INVALIDMONITORCOUNT = 0x00001136;
    private const uint ERRINFO_UPDATE_SESSION_KEY_FAILED = 0x00001191;
    private const uint ERRINFO_DECRYPT_FAILED = 0x00001192;
    private const uint ERRINFO_ENCRYPT_FAILED = 0x00001193;
    private const uint ERRINFO_ENCRYPTION_PACKAGE_MISMATCH = 0x00001194;
    private const uint ERRINFO_DECRYPT_FAILED2 = 0x00001195;
    private const uint ERRINFO_PEER_DISCONNECTED = 0x00000119;

    // ERRCONNECT_* — connection error codes
    private const uint ERRCONNECT_PRE_CONNECT_FAILED = 0x00000001;
    private const uint ERRCONNECT_CONNECT_UNDEFINED = 0x00000002;
    private const uint ERRCONNECT_POST_CONNECT_FAILED = 0x00000003;
    private const uint ERRCONNECT_DNS_ERROR = 0x00000004;
    private const uint ERRCONNECT_DNS_NAME_NOT_FOUND = 0x00000005;
    private const uint ERRCONNECT_CONNECT_FAILED = 0x00000006;
    private const uint ERRCONNECT_MCS_CONNECT_INITIAL_ERROR = 0x00000007;
    private const uint ERRCONNECT_TLS_CONNECT_FAILED = 0x00000008;
    private const uint ERRCONNECT_AUTHENTICATION_FAILED = 0x00000009;
    private const uint ERRCONNECT_INSUFFICIENT_PRIVILEGES = 0x0000000A;
    private const uint ERRCONNECT_CONNECT_CANCELLED = 0x0000000B;
    private const uint ERRCONNECT_SECURITY_NEGO_CONNECT_FAILED = 0x0000000C;
    private const uint ERRCONNECT_CONNECT_TRANSPORT_FAILED = 0x0000000D;
    private const uint ERRCONNECT_PASSWORD_EXPIRED = 0x0000000E;
    private const uint ERRCONNECT_PASSWORD_CERTAINLY_EXPIRED = 0x0000000F;
    private const uint ERRCONNECT_CLIENT_REVOKED = 0x00000010;
    private const uint ERRCONNECT_KDC_UNREACHABLE = 0x00000011;
    private const uint ERRCONNECT_ACCOUNT_DISABLED = 0x00000012;
    private const uint ERRCONNECT_PASSWORD_MUST_CHANGE = 0x00000013;
    private const uint ERRCONNECT_LOGON_FAILURE = 0x00000014;
    private const uint ERRCONNECT_WRONG_PASSWORD = 0x00000015;
    private const uint ERRCONNECT_ACCESS_DENIED = 0x00000016;
    private const uint ERRCONNECT_ACCOUNT_RESTRICTION = 0x00000017;
    private const uint ERRCONNECT_ACCOUNT_LOCKED_OUT = 0x00000018;
    private const uint ERRCONNECT_ACCOUNT_EXPIRED = 0x00000019;
    private const uint ERRCONNECT_LOGON_TYPE_NOT_GRANTED = 0x0000001A;
    private const uint ERRCONNECT_NO_OR_MISSING_CREDENTIALS = 0x0000001B;
    private const uint ERRCONNECT_ACTIVATION_TIMEOUT = 0x0000001C;
    private const uint ERRCONNECT_HYBRID_REQUIRED_BY_SERVER = 0x0000001E;
    private const uint ERRCONNECT_NTLM_BLOCKED = 0x0000001F;
    /// <summary>
    /// Holding the delegates in instance fields keeps them reachable for as long as this object is,
    /// independent of the callers that created them.
    /// </summary>
    private AuthenticateCallback? authenticateCallback;
    private AuthenticateCallback? gatewayAuthenticateCallback;
    private UserNotificationCallback? userNotificationCallback;
    private ChannelConnectedCallback? channelConnectedCallback;
    private ChannelDisconnectedCallback? channelDisconnectedCallback;
    private ChannelReceivedDataCallback? channelReceivedDataCallback;
    private DefaultCursorCallback? defaultCursorCallback;
    private DesktopSizeChangedCallback? desktopSizeChangedCallback;
    private ErrorCallback? errorCallback;
    private FreeCursorCallback? freeCursorCallback;
    private LogonErrorInfoCallback? logonErrorInfoCallback;
    private NewCursorCallback? newCursorCallback;
    private PreConnectCallback? preConnectCallback;
    private PresentGatewayMessageCallback? presentGatewayMessageCallback;
    private RegionUpdatedCallback? regionUpdatedCallback;
    private SetCursorCallback? setCursorCallback;
    private VerifyCertificateCallback? verifyCertificateCallback;
    private VerifyX509CertificateCallback? verifyX509CertificateCallback;

    /// <summary>
    /// Asks the native side for the certificate's DER bytes and a length. A null pointer or zero
    /// length returns an empty array and skips the copy. Otherwise the length is converted to int
    /// under checked arithmetic, then copied; a 1200-byte certificate gives a new byte[1200].
    /// </summary>
    internal static byte[] GetCertificateDer(nint cert)
    {
      // The out parameter is a UIntPtr, pointer-sized and unsigned, so it has to be narrowed
      // before it can size a managed array.
      var derPtr = Ffi.freerdp_certificate_get_der(cert, out var derLength);

      if (derPtr == IntPtr.Zero || derLength == UIntPtr.Zero)
      {
        return Array.Empty<byte>();
      }

      try
      {
        // checked throws OverflowException if the length exceeds int.MaxValue, since a managed
        // array can't hold more; the finally block still frees the native buffer.
        var len = checked((int)derLength.ToUInt64());
        var data = new byte[len];
        // Marshal.Copy copies the bytes into managed memory, so the returned array stays valid
        // after the native buffer is freed below.
        Marshal.Copy(derPtr, data, 0, len);
        return data;
      }
      finally
      {
        // Runs on success and on exception, so the buffer is freed once whether or not the copy
        // worked.
        Ffi.free(derPtr);
      }
    }

    /// <summary>
    /// Returns the native handle that every other instance method takes as its first argument.
    /// </summary>
    public static nint CreateInstance()
    {
      return Ffi.CreateInstance();
    }

    /// <summary>
    /// After this call the handle must not be passed to any other method here.
    /// </summary>
    public static void FreeInstance(nint instance)
    {
      Ffi.FreeInstance(instance);
    }

    /// <summary>
    /// Passes the instance and a buffer pointer through; the bool is the native result.
    /// </summary>
    public static bool CheckEventHandles(nint instance, nint buffer)
    {
      return Ffi.CheckEventHandles(instance, buffer);
    }

    public static bool Connect(nint instance)
    {
      return Ffi.Connect(instance);
    }

    public static bool Disconnect(nint instance)
    {
      return Ffi.Disconnect(instance);
    }

    /// <summary>
    /// Forwards to the native abort call for this instance.
    /// </summary>
    public static bool AbortConnect(nint instance)
    {
      return Ffi.AbortConnect(instance);
    }

    /// <summary>
    /// Returns the raw uint error, in the same unsigned form as the class and code constants
    /// declared in this class.
    /// </summary>
    public static uint GetLastError(nint instance)
    {
      return Ffi.GetLastError(instance);
    }

    /// <summary>
    /// A separate query from GetLastError, for the SSPI error recorded during NLA.
    /// </summary>
    public static uint GetLastNlaSspiError(nint instance)
    {
      return Ffi.GetLastNlaSspiError(instance);
    }

    /// <summary>
    /// Name and path are marshalled separately, and both are released only after the native call
    /// returns.
    /// </summary>
    public static void RedirectDrive(nint instance, string name, string path)
    {
      using var c_name = (CString)name;
      using var c_path = (CString)path;

      Ffi.RedirectDrive(instance, c_name, c_path);
    }

    public static void SendClipboard(nint instance, string text)
    {
      using var c_text = (CString)text;

      Ffi.SendClipboard(instance, c_text);
    }

    /// <summary>
    /// SendCursorEvent and SendCursorEventEx take identical arguments and differ only in the native
    /// function they call.
    /// </summary>
    public static void SendCursorEvent(nint instance, int x, int y, int flags)
    {
      Ffi.SendCursorEvent(instance, x, y, flags);
    }

    public static void SendCursorEventEx(nint instance, int x, int y, int flags)
    {
      Ffi.SendCursorEventEx(instance, x, y, flags);
    }

    /// <summary>
    /// Toggle states travel as a short; the bool is the native result.
    /// </summary>
    public static bool SendFocusInEvent(nint instance, short toggleStates)
    {
      return Ffi.SendFocusInEvent(instance, toggleStates);
    }

    public static void SendScanCode(nint instance, int flags, uint scancode)
    {
      Ffi.SendScanCode(instance, flags, scancode);
    }

    public static bool SendSynchronizeEvent(nint instance, uint flags)
    {
      return Ffi.SendSynchronizeEvent(instance, flags);
    }

    /// <summary>
    /// This overload sends an int code point with no down/up flag, unlike the ushort overload below
    /// that takes an explicit key direction.
    /// </summary>
    public static void SendUnicode(nint instance, int unicode)
    {
      Ffi.SendUnicode(instance, unicode);
    }

    /// <summary>
    /// Sends a Unicode key event for a single UTF-16 code unit. Caller owns
    /// press/release lifetime. Should never be used for modifier keys because of stuck keys.
    /// </summary>
    /// <param name="instance">The RDP instance.</param>
    /// <param name="unicode">The UTF-16 code unit to transmit.</param>
    /// <param name="down"><c>true</c> for key-down, <c>false</c> for key-up.</param>
    public static void SendUnicode(nint instance, ushort unicode, bool down)
    {
      Ffi.SendUnicodeEx(instance, unicode, down);
    }

    /// <summary>
    /// Sends a virtual-keycode press (down) or release (up).
    /// </summary>
    /// <param name="instance">The RDP instance.</param>
    /// <param name="keycode">The Windows VK_* code to transmit.</param>
    /// <param name="down"><c>true</c> for key-down, <c>false</c> for key-up.</param>
    public static void SendVirtualKeyCode(nint instance, int keycode, bool down)
    {
      Ffi.SendVirtualKeyCode(instance, keycode, down);
    }

    /// <summary>
    /// Passes the buffer pointer through; this method takes no ownership of the memory.
    /// </summary>
    public static void SetInitialBuffer(nint instance, nint buffer)
    {
      Ffi.SetInitialBuffer(instance, buffer);
    }

    /// <summary>
    /// Returns the native uint result instead of a success flag.
    /// </summary>
    public static uint SetDesktopWidth(nint instance, uint desktopWidth)
    {
      return Ffi.SetDesktopWidth(instance, desktopWidth);
    }

    public static uint SetDesktopHeight(nint instance, uint desktopHeight)
    {
      return Ffi.SetDesktopHeight(instance, desktopHeight);
    }

    /// <summary>
    /// Credentials.Parse may split or rewrite username and domain according to parsingBehaviour
    /// (None by default), so the strings sent come from its result and not directly from the
    /// arguments. The hostname is trimmed first, so " host " is sent as "host". The password goes
    /// through a separate CString constructor with a second argument of true.
    /// </summary>
    public static bool SetConnectionInfo(
        nint instance,
        string hostname,
        string username,
        string password,
        string domain,
        uint colorDepth,
        uint port,
        int codecLevel,
        CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
    {
      var credentials = Credentials.Parse(username, domain, parsingBehaviour);

      using var c_hostname = (CString)hostname.Trim();
      using var c_username = (CString)credentials.Username;
      using var c_password = new CString(password, true);
      using var c_domain = (CString)credentials.Domain;

      return Ffi.SetConnectionInfo(instance, c_hostname, c_username, c_password, c_domain, colorDepth, port, codecLevel);
    }

    /// <summary>
    /// Same marshalling as the overload above, but also passes an explicit desktop width and height
    /// to a different native overload.
    /// </summary>
    public static bool SetConnectionInfo(
        nint instance,
        string hostname,
        string username,
        string password,
        string domain,
        uint width,
        uint height,
        uint colorDepth,
        uint port,
        int codecLevel,
        CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
    {
      var credentials = Credentials.Parse(username, domain, parsingBehaviour);

      using var c_hostname = (CString)hostname.Trim();
      using var c_username = (CString)credentials.Username;
      using var c_password = new CString(password, true);
      using var c_domain = (CString)credentials.Domain;

      return Ffi.SetConnectionInfo(instance, c_hostname, c_username, c_password, c_domain, width, height, colorDepth, port, codecLevel);
    }

    /// <summary>
    /// useRDP defaults to true, so callers that set only TLS and NLA still leave RDP security on.
    /// </summary>
    public static void SetSecurityInfo(nint instance, bool useTLS, bool useNLA, bool useRDP = true)
    {
      Ffi.SetSecurityInfo(instance, useTLS, useNLA, useRDP);
    }

    public static bool SetClientHostname(nint instance, string clientHostname)
    {
      using var c_clientHostname = (CString)clientHostname;

      return Ffi.SetClientHostname(instance, c_clientHostname);
    }

    /// <summary>
    /// Both flags are passed unchanged in one call.
    /// </summary>
    public static void SetConsoleMode(nint instance, bool useConsoleMode, bool useRestrictedAdminMode)
    {
      Ffi.SetConsoleMode(instance, useConsoleMode, useRestrictedAdminMode);
    }

    /// <summary>
    /// Credentials are parsed as for SetConnectionInfo, but the gateway hostname is passed without
    /// trimming. Port and the three transport and bypass flags go through unchanged.
    /// </summary>
    public static bool SetGatewaySettings(
        nint instance,
        string hostname,
        uint port,
        string username,
        string password,
        string domain,
        bool bypassLocal,
        bool httpTransport,
        bool rpcTransport,
        CredentialParsingBehaviour parsingBehaviour = CredentialParsingBehaviour.None)
    {
      var credentials = Credentials.Parse(username, domain, parsingBehaviour);

      using var c_hostname = (CString)hostname;
      using var c_username = (CString)credentials.Username;
      using var c_password = new CString(password, true);
      using var c_domain = (CString)credentials.Domain;

      return Ffi.SetGatewaySettings(instance, c_hostname, port, c_username, c_password, c_domain, bypassLocal, httpTransport, rpcTransport);
    }

    /// <summary>
    /// Converts the string to a CString and passes it to the native call unchanged.
    /// </summary>
    public static void SetHyperVInfo(nint instance, string pcb)
    {
      using var c_pcb = (CString)pcb;

      Ffi.SetHyperVInfo(instance, c_pcb);
    }

    public static void SetKeyboardLayout(nint instance, int layoutID)
    {
      Ffi.SetKeyboardLayout(instance, layoutID);
    }

    /// <summary>
    /// The info string is marshalled and released after the call, like the other string setters.
    /// </summary>
    public static void SetLoadBalanceInfo(nint instance, string info)
    {
      using var c_info = (CString)info;

      Ffi.SetLoadBalanceInfo(instance, c_info);
    }

    /// <summary>
    /// redirectSound is an int, matching the AUDIO_MODE_* constants; capture redirection is a
    /// separate flag.
    /// </summary>
    public static void SetRedirectAudio(nint instance, int redirectSound, bool redirectCapture)
    {
      Ffi.SetRedirectAudio(instance, redirectSound, redirectCapture);
    }

    /// <summary>
    /// Callback setters from here on pass the delegate to native code without storing it in this
    /// class's fields.
    /// </summary>
    public static void SetOnChannelConnected(nint instance, ChannelConnectedCallback fn)
    {
      Ffi.SetOnChannelConnected(instance, fn);
    }

    public static void SetOnChannelDisconnected(nint instance, ChannelDisconnectedCallback fn)
    {
      Ffi.SetOnChannelDisconnected(instance, fn);
    }

    public static void SetOnAuthenticate(nint instance, AuthenticateCallback fn)
    {
      Ffi.SetOnAuthenticate(instance, fn);
    }

    public static void SetOnUserNotification(nint instance, UserNotificationCallback fn)
    {
      Ffi.SetOnUserNotification(instance, fn);
    }

    public static void SetOnClipboardUpdate(nint instance, ClipboardUpdateCallback fn)
    {
      Ffi.SetOnClipboardUpdate(instance, fn);
    }

    /// <summary>
    /// Registers all four cursor callbacks in one native call.
    /// </summary>
    public static void SetOnCursorNotifications(nint instance, NewCursorCallback fnNewCursor, FreeCursorCallback fnFreeCursor,
        SetCursorCallback fnSetCursor, DefaultCursorCallback fnDefaultCursor)
    {
      Ffi.SetOnCursorNotifications(instance, fnNewCursor, fnFreeCursor, fnSetCursor, fnDefaultCursor);
    }

    public static void SetOnError(nint instance, ErrorCallback fn)
    {
      Ffi.SetOnError(instance, fn);
    }

    /// <summary>
    /// Gateway authentication has its own callback, separate from the one set by SetOnAuthenticate,
    /// though both use the AuthenticateCallback type.
    /// </summary>
    public static void SetOnGatewayAuthenticate(nint instance, AuthenticateCallback fn)
    {
      Ffi.SetOnGatewayAuthenticate(instance, fn);
    }

    public static void SetOnRegionUpdated(nint instance, RegionUpdatedCallback fn)
    {
      Ffi.SetOnRegionUpdated(instance, fn);
    }

    public static void SetOnDesktopSizeChanged(nint instance, DesktopSizeChangedCallback fn)
    {
      Ffi.SetOnDesktopSizeChanged(instance, fn);
    }

    public static void SetOnVerifyCertificate(nint instance, VerifyCertificateCallback fn)
    {
      Ffi.SetOnVerifyCertificate(instance, fn);
    }

    public static void SetOnVerifyX509Certificate(nint instance, VerifyX509CertificateCallback fn)
    {
      Ffi.SetOnVerifyX509Certificate(instance, fn);
    }

    public static void SetOnLogonErrorInfo(nint instance, LogonErrorInfoCallback fn)
    {
      Ffi.SetOnLogonErrorInfo(instance, fn);
    }

    public static void SetOnGatewayMessage(nint instance, PresentGatewayMessageCallback fn)
    {
      Ffi.SetOnGatewayMessage(instance, fn);
    }

    public static void SetOnPreConnect(nint instance, PreConnectCallback fn)
    {
      Ffi.SetOnPreConnect(instance, fn);
    }

    /// <summary>
    /// The home path is marshalled as a CString and released when the method returns.
    /// </summary>
    public static void SetPaths(nint instance, string home)
    {
      using var c_home = (CString)home;

      Ffi.SetPaths(instance, c_home);
    }

    public static void SetSupportDisplayControl(nint instance, bool supportDisplayControl)
    {
      Ffi.SetSupportDisplayControl(instance, supportDisplayControl);
    }

    /// <summary>
    /// Unlike SetSupportDisplayControl this setter returns the native bool result.
    /// </summary>
    public static bool SetDynamicResolutionUpdate(nint instance, bool dynamicResolutionUpdate)
    {
      return Ffi.SetDynamicResolutionUpdate(instance, dynamicResolutionUpdate);
    }

    public static void SetNetworkConnectionType(nint instance, uint connectionType)
    {
      Ffi.SetNetworkConnectionType(instance, connectionType);
    }

    /// <summary>
    /// Obsolete, so callers get a warning. The seven booleans are forwarded to the native call in
    /// the same order they are declared.
    /// </summary>
    [Obsolete("Please use SetPerformanceFlags(IntPtr, uint) instead")]
    public static void SetPerformanceFlags(
        nint instance,
        bool disableWallpaper,
        bool allowFontSmoothing,
        bool allowDesktopComposition,
        bool bitmapCacheEnabled,
        bool disableFullWindowDrag,
        bool disableMenuAnims,
        bool disableThemes)
    {
      Ffi.SetPerformanceFlags(
          instance,
          disableWallpaper,
          allowFontSmoothing,
          allowDesktopComposition,
          bitmapCacheEnabled,
          disableFullWindowDrag,
          disableMenuAnims,
          disableThemes);
    }

    /// <summary>
    /// Expects one of DYNAMIC_QUALITY, MEDIUM_QUALITY or HIGH_QUALITY, all ushort.
    /// </summary>
    public static void SetAudioQualityMode(nint instance, ushort qualityMode)
    {
      Ffi.SetAudioQualityMode(instance, qualityMode);
    }

    public static void SetAudioFormat(nint instance, ushort formatTag)
    {
      Ffi.SetAudioFormat(instance, formatTag);
    }

    /// <summary>
    /// The subsystem name is marshalled as a CString and released after the call.
    /// </summary>
    public static void SetAudioSubSystem(nint instance, string subsystem)
    {
      using var c_subsystem = (CString)subsystem;

      Ffi.SetAudioSubSystem(instance, c_subsystem);
    }

    public static void SetRedirectAllDrives(nint instance, bool redirect)
    {
      Ffi.SetRedirectAllDrives(instance, redirect);
    }

    public static void SetRedirectClipboard(nint instance, bool redirect)
    {
      Ffi.SetRedirectClipboard(instance, redirect);
    }

    public static void SetRedirectHomeDrive(nint instance, bool redirect)
    {
      Ffi.SetRedirectHomeDrive(instance, redirect);
    }

    public static void SetRedirectSmartCards(nint instance, bool redirect)
    {
      Ffi.SetRedirectSmartCards(instance, redirect);
    }

    /// <summary>
    /// Takes a single device path string rather than a bool, unlike the other redirect setters.
    /// </summary>
    public static void SetRedirectCameras(nint instance, string devicePath)
    {
      using var c_devicePath = (CString)devicePath;

      Ffi.SetRedirectCameras(instance, c_devicePath);
    }

    /// <summary>
    /// The two scale factors are separate values passed in this order: desktop, then device.
    /// </summary>
    public static void SetScaleFactor(nint instance, uint desktopScaleFactor, uint deviceScaleFactor)
    {
      Ffi.SetScaleFactor(instance, desktopScaleFactor, deviceScaleFactor);
    }

    public static void SetSmartSizing(nint instance, bool smartSizing)
    {
      Ffi.SetSmartSizing(instance, smartSizing);
    }

    public static void SetTcpAckTimeout(nint instance, uint value)
    {
      Ffi.SetTcpAckTimeout(instance, value);
    }

    /// <summary>
    /// Generic name/value setter; both strings are marshalled and the native bool result is
    /// returned.
    /// </summary>
    public static bool SetValueForName(nint instance, string name, string value)
    {
      using var c_name = (CString)name;
      using var c_value = (CString)value;

      return Ffi.SetValueForName(instance, c_name, c_value);
    }

    /// <summary>
    /// Returns the native bool result unchanged.
    /// </summary>
    public static bool ShallDisconnect(nint instance)
    {
      return Ffi.ShallDisconnect(instance);
    }

    /// <summary>
    /// Returns the raw int wait result, the same type as WaitTimeout.
    /// </summary>
    public static int WaitForSingleObject(nint instance)
    {
      return Ffi.WaitForSingleObject(instance);
    }
  }
}
