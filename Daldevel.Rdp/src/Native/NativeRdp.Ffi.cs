/*
 * Declares the managed side of a native RDP client library: protocol constants for touch input,
 * keyboard layout queries, channel status codes, clipboard messages, file descriptors and
 * attributes, plus Cdecl P/Invoke entry points into the DaldevelRdp library and libc.
 * CreateInstance yields the opaque IntPtr handle that most other entry points take as their first
 * argument. Configuration setters and callback registrations fill that handle, input senders push
 * events through it, and FreeInstance releases it. Settings are read and written through a second
 * pointer from GetSettings, with integer keys looked up by name. String arguments are mostly
 * native IntPtr buffers or raw byte arrays, so managed callers do the encoding and lifetime work
 * themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    internal static partial class Ffi
    {
        // RDPEDISP topology constants
        // DISPLAY_CONTROL_MONITOR_PRIMARY
        internal const UInt32 DISPLAY_CONTROL_MONITOR_PRIMARY = 0x00000001;

        // Touch event flags
        internal const UInt32 FREERDP_TOUCH_DOWN = 0x00000001;

        /// <summary>
        /// Each touch flag occupies its own bit, so they combine with OR: a press that also carries
        /// pressure is FREERDP_TOUCH_DOWN | FREERDP_TOUCH_HAS_PRESSURE = 0x01 | 0x10 = 0x11, which
        /// fits the uint flags argument of HandleTouch.
        /// </summary>
        internal const UInt32 FREERDP_TOUCH_UP = 0x00000002;

        internal const UInt32 FREERDP_TOUCH_MOTION = 0x00000004;

        internal const UInt32 FREERDP_TOUCH_CANCEL = 0x00000008;

        internal const UInt32 FREERDP_TOUCH_HAS_PRESSURE = 0x00000010;

        // RDP keyboard layout type flags
        internal const uint RDP_KEYBOARD_LAYOUT_TYPE_STANDARD = 1;
        /// <summary>
        /// Layout type flags are single bits forming the types mask of
        /// freerdp_keyboard_get_layouts; asking for standard and variant layouts together passes 1
        /// | 2 = 3, and all three kinds pass 1 | 2 | 4 = 7.
        /// </summary>
        internal const uint RDP_KEYBOARD_LAYOUT_TYPE_VARIANT = 2;
        internal const uint RDP_KEYBOARD_LAYOUT_TYPE_IME = 4;

        // Channel return codes
        internal const UInt32 CHANNEL_RC_OK = 0x00000000;
        /// <summary>
        /// Status codes run consecutively from 0 to 0x14 and are plain values, not bit flags, so
        /// compare them with equality; CHANNEL_RC_OK is the only success value among them, and any
        /// other listed value is an error.
        /// </summary>
        internal const UInt32 CHANNEL_RC_ALREADY_INITIALIZED = 0x00000001;
        internal const UInt32 CHANNEL_RC_NOT_INITIALIZED = 0x00000002;
        internal const UInt32 CHANNEL_RC_ALREADY_CONNECTED = 0x00000003;
        internal const UInt32 CHANNEL_RC_NOT_CONNECTED = 0x00000004;
        internal const UInt32 CHANNEL_RC_TOO_MANY_CHANNELS = 0x00000005;
        internal const UInt32 CHANNEL_RC_BAD_CHANNEL = 0x00000006;
        internal const UInt32 CHANNEL_RC_BAD_CHANNEL_HANDLE = 0x00000007;
        internal const UInt32 CHANNEL_RC_NO_BUFFER = 0x00000008;
        internal const UInt32 CHANNEL_RC_BAD_INIT_HANDLE = 0x00000009;
        internal const UInt32 CHANNEL_RC_NOT_OPEN = 0x0000000A;
        internal const UInt32 CHANNEL_RC_BAD_PROC = 0x0000000B;
        internal const UInt32 CHANNEL_RC_NO_MEMORY = 0x0000000C;
        internal const UInt32 CHANNEL_RC_UNKNOWN_CHANNEL_NAME = 0x0000000D;
        internal const UInt32 CHANNEL_RC_ALREADY_OPEN = 0x0000000E;
        internal const UInt32 CHANNEL_RC_NOT_IN_VIRTUALCHANNELENTRY = 0x0000000F;
        internal const UInt32 CHANNEL_RC_NULL_DATA = 0x00000010;
        internal const UInt32 CHANNEL_RC_ZERO_LENGTH = 0x00000011;
        internal const UInt32 CHANNEL_RC_INVALID_INSTANCE = 0x00000012;
        internal const UInt32 CHANNEL_RC_UNSUPPORTED_VERSION = 0x00000013;
        internal const UInt32 CHANNEL_RC_INITIALIZATION_ERROR = 0x00000014;

        // Clipboard format IDs
        public const UInt32 CF_RAW = 0;

        /// <summary>
        /// Standard clipboard format IDs are consecutive integers starting at CF_RAW = 0, so a
        /// format can be identified by a simple equality test on its numeric ID.
        /// </summary>
        public const UInt32 CF_TEXT = 1;
        public const UInt32 CF_BITMAP = 2;
        public const UInt32 CF_METAFILEPICT = 3;
        public const UInt32 CF_SYLK = 4;
        public const UInt32 CF_DIF = 5;
        public const UInt32 CF_TIFF = 6;
        public const UInt32 CF_OEMTEXT = 7;
        public const UInt32 CF_DIB = 8;
        public const UInt32 CF_PALETTE = 9;
        public const UInt32 CF_PENDATA = 10;
        public const UInt32 CF_RIFF = 11;
        public const UInt32 CF_WAVE = 12;
        /// <summary>
        /// CF_UNICODETEXT carries UTF-16LE text ending in a two-byte NUL, whereas CF_TEXT and
        /// CF_OEMTEXT hold 8-bit text in the ANSI and OEM code pages, so the decoder has to be
        /// chosen from this ID.
        /// </summary>
        public const UInt32 CF_UNICODETEXT = 13;
        public const UInt32 CF_ENHMETAFILE = 14;
        public const UInt32 CF_HDROP = 15;
        public const UInt32 CF_LOCALE = 16;
        public const UInt32 CF_DIBV5 = 17;
        /// <summary>
        /// CF_MAX is one past the last standard ID (CF_DIBV5 = 17), so it works as an exclusive
        /// bound: id &lt; CF_MAX means a predefined format, while larger IDs belong to formats
        /// registered by name.
        /// </summary>
        public const UInt32 CF_MAX = 18;

        // Clipboard constants
        internal const short CB_MONITOR_READY = 0x0001;
        /// <summary>
        /// Clipboard PDU message types are sequential identifiers, not flags, declared as short to
        /// match the 16-bit msgType field of the clipboard PDU header.
        /// </summary>
        internal const short CB_FORMAT_LIST = 0x0002;
        internal const short CB_FORMAT_LIST_RESPONSE = 0x0003;
        internal const short CB_FORMAT_DATA_REQUEST = 0x0004;
        internal const short CB_FORMAT_DATA_RESPONSE = 0x0005;
        internal const short CB_TEMP_DIRECTORY = 0x0006;
        internal const short CB_CLIP_CAPS = 0x0007;
        internal const short CB_FILECONTENTS_REQUEST = 0x0008;
        internal const short CB_FILECONTENTS_RESPONSE = 0x0009;
        internal const short CB_LOCK_CLIPDATA = 0x000A;
        internal const short CB_UNLOCK_CLIPDATA = 0x000B;

        // Response constants
        internal const short CB_RESPONSE_OK = 0x0001;
        /// <summary>
        /// CB_RESPONSE_OK and CB_RESPONSE_FAIL are alternatives for the message flags of a response
        /// PDU, while CB_ASCII_NAMES is a separate bit marking format names as 8-bit text; it
        /// belongs to format lists rather than to responses.
        /// </summary>
        internal const short CB_RESPONSE_FAIL = 0x0002;
        internal const short CB_ASCII_NAMES = 0x0004;

        // Clipboard capabilities
        public const short CB_CAPSTYPE_GENERAL = 0x0001; 
        /// <summary>
        /// The length is the sum of its fields: 2-byte capability type + 2-byte length + 4-byte
        /// version + 4-byte general flags = 12.
        /// </summary>
        public const short CB_CAPSTYPE_GENERAL_LEN = 0x000C; // 12 bytes

        /// <summary>
        /// Version numbers for the version field of the general capability set; they are compared
        /// as values, not masked.
        /// </summary>
        public const short CB_CAPS_VERSION_1 = 0x00000001;
        public const short CB_CAPS_VERSION_2 = 0x00000002;
        /// <summary>
        /// General capability flags are bits ORed into the flags field; enabling long names, file
        /// streaming and locking gives 0x02 | 0x04 | 0x10 = 0x16. CB_USE_LONG_FORMAT_NAMES has the
        /// same value 2 as CB_CAPS_VERSION_2, so each must be tested only against its own field.
        /// </summary>
        internal const short CB_USE_LONG_FORMAT_NAMES = 0x00000002;
        internal const short CB_STREAM_FILECLIP_ENABLED = 0x00000004;
        internal const short CB_FILECLIP_NO_FILE_PATHS = 0x00000008;
        internal const short CB_CAN_LOCK_CLIPDATA = 0x00000010;
        internal const short CB_HUGE_FILE_SUPPORT_ENABLED = 0x00000020;

        // File contents flags
        public const short FILECONTENTS_SIZE = 0x00000001;

        /// <summary>
        /// A file contents request asks either for the size of a file (FILECONTENTS_SIZE) or for a
        /// byte range of it (FILECONTENTS_RANGE); the two values select different request kinds
        /// rather than being combined.
        /// </summary>
        public const short FILECONTENTS_RANGE = 0x00000002;

        // File descriptor flags
        public const uint FD_ATTRIBUTES = 0x00000004;

        /// <summary>
        /// Descriptor flags mark which optional fields of a file descriptor are valid; a descriptor
        /// with attributes, size and write time sets 0x04 | 0x40 | 0x20 = 0x64, and a field whose
        /// bit is clear should be ignored by the reader.
        /// </summary>
        public const uint FD_FILESIZE = 0x00000040;
        public const uint FD_WRITESTIME = 0x00000020;
        public const uint FD_SHOWPROGRESSUI = 0x00004000;

        // File attributes (Windows constants, commonly used in RDP)
        public const uint FILE_ATTRIBUTE_READONLY = 0x00000001;

        /// <summary>
        /// Attribute bits combine with OR; a read-only file marked for archiving is 0x01 | 0x20 =
        /// 0x21, so a directory is recognized with (attributes &amp; FILE_ATTRIBUTE_DIRECTORY) != 0
        /// rather than by equality.
        /// </summary>
        public const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        public const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        public const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
        /// <summary>
        /// FILE_ATTRIBUTE_NORMAL is only meaningful on its own and is not combined with any other
        /// attribute bit.
        /// </summary>
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        // Compression type constants

        // BI_RGB
        internal const uint BI_RGB = 0x00000000;

        // BI_RLE8
        internal const uint BI_RLE8 = 0x00000001;

        // BI_RLE4
        internal const uint BI_RLE4 = 0x00000002;

        // BI_BITFIELDS
        internal const uint BI_BITFIELDS = 0x00000003;

        // BI_JPEG
        internal const uint BI_JPEG = 0x00000004;

        // BI_PNG
        internal const uint BI_PNG = 0x00000005;


        // libc free() function for freeing native memory
        [DllImport("libc", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void free(IntPtr ptr);

        // DER certificate accessor
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr freerdp_certificate_get_der(IntPtr cert, out nuint pLength);

        /// <summary>
        /// The U1 return marshaling reads a single-byte C bool; without it the runtime would expect
        /// a 4-byte Win32 BOOL and could pick up stray upper bytes. The same attribute appears on
        /// every bool-returning and bool-taking entry point below. Here buffer is handed to native
        /// code as a raw pointer.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool CheckEventHandles(IntPtr instance, IntPtr buffer);

        /// <summary>
        /// The delegate is turned into a native function pointer, so it must stay referenced from
        /// managed code (for example in a static field) for as long as native logging may call it;
        /// otherwise the garbage collector can reclaim it and a later log line calls into freed
        /// memory.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_configure_log_callback", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ConfigureLogCallback(Int32 wlogLevel, LogCallback fn);

        /// <summary>
        /// logPath and logName are NUL-terminated native strings the caller allocates (for example
        /// with Marshal.StringToCoTaskMemUTF8) and keeps valid at least until the call returns,
        /// then frees itself.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_configure_log_file", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ConfigureLogFile(Int32 wlogLevel, IntPtr logPath, IntPtr logName);

        /// <summary>
        /// Each byte[] is passed as a pointer to its first element, and the marshaler adds no
        /// terminator, so tag, file, function and message must already be encoded and end in a 0
        /// byte; "abc" becomes the four bytes 0x61 0x62 0x63 0x00.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_print_message", CallingConvention = CallingConvention.Cdecl)]
        public static extern void PrintMessage(byte[] tag, Int32 level, UInt32 line, byte[] file, byte[] function, byte[] message);

        /// <summary>
        /// Static query with no instance argument; the IntPtr it returns points to a native string
        /// to be read with one of the Marshal.PtrToString methods.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_build_config", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetBuildConfig();

        /// <summary>
        /// Takes the handle produced by CreateInstance; the result is a one-byte bool.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_connect", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Connect(IntPtr instance);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_abort_connect", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AbortConnect(IntPtr instance);

        /// <summary>
        /// Returns the opaque handle that every instance-taking entry point here expects; it should
        /// be checked against IntPtr.Zero before being passed on, and is released with
        /// FreeInstance.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateInstance();

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_disconnect", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Disconnect(IntPtr instance);

        /// <summary>
        /// Counterpart of CreateInstance; once it returns, the handle value must not be passed to
        /// any other entry point, so the owner should clear its stored copy.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeInstance(IntPtr instance);

        /// <summary>
        /// The UInt32 code returned here has the same type as the uint argument of
        /// GetLastErrorName, GetLastErrorString and GetLastErrorCategory, so it can be passed to
        /// those static calls to get readable text.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_get_last_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetLastError(IntPtr instance);

        /// <summary>
        /// Separate from GetLastError: it returns the NLA SSPI status as a raw UInt32, a value of
        /// the same type that GetSecurityStatusString accepts.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_get_nla_sspi_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetLastNlaSspiError(IntPtr instance);

        /// <summary>
        /// Returns the native settings pointer that the freerdp_settings_get_* and
        /// freerdp_settings_set_* accessors take as their first argument.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_get_settings", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSettings(IntPtr instance);

        /// <summary>
        /// name and path are both caller-supplied NUL-terminated native strings.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_redirect_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RedirectDrive(IntPtr instance, IntPtr name, IntPtr path);

        /// <summary>
        /// This overload lets the runtime marshal text with the default DllImport string marshaling
        /// (no CharSet is given) and sends an explicit length. The IntPtr overload below instead
        /// takes an already encoded, NUL-terminated native string with no length.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_clipboard_data", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr instance, string text, Int32 length);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_clipboard_text", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr instance, IntPtr text);

        /// <summary>
        /// x and y are Int32 coordinates and flags carries the event bits in a single Int32; the Ex
        /// variant reaches a separate native entry with the same argument layout.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_cursor_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendCursorEvent(IntPtr instance, Int32 x, Int32 y, Int32 flags);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_cursor_event_ex", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendCursorEventEx(IntPtr instance, Int32 x, Int32 y, Int32 flags);

        /// <summary>
        /// toggleStates is a 16-bit mask sent with the focus-in event, while SendSynchronizeEvent
        /// below carries its flags as a 32-bit value.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_input_send_focus_in_event", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SendFocusInEvent(IntPtr instance, Int16 toggleStates);

        /// <summary>
        /// There is no separate down argument, unlike SendVirtualKeyCode and SendKeyEvent, so any
        /// press or release distinction has to travel inside flags next to the scancode.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_scancode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendScanCode(IntPtr instance, Int32 flags, UInt32 scancode);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_input_send_synchronize_event", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SendSynchronizeEvent(IntPtr instance, UInt32 flags);

        /// <summary>
        /// SendUnicode takes the character as an Int32, while SendUnicodeEx takes a UInt16 plus an
        /// explicit down flag.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_unicode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendUnicode(IntPtr instance, Int32 unicode);

        /// <summary>
        /// Only one UTF-16 code unit fits in character, so a character above U+FFFF would need its
        /// high and low surrogate units sent as separate calls.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_unicode_ex", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendUnicodeEx(IntPtr instance, UInt16 character, [MarshalAs(UnmanagedType.U1)] bool down);

        /// <summary>
        /// keycode is a virtual-key code; GetScanCodeFromVK and GetVKFromKeyCode convert between
        /// code spaces without needing an instance.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_vkcode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendVirtualKeyCode(IntPtr instance, Int32 keycode, [MarshalAs(UnmanagedType.U1)] bool down);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_initial_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetInitialBuffer(IntPtr instance, IntPtr buffer);

        /// <summary>
        /// Two overloads reach different native entries and are told apart by argument count. This
        /// one also sets width and height; the _ex form below omits them, leaving desktop size to
        /// SetDesktopWidth and SetDesktopHeight. The string arguments are caller-supplied native
        /// pointers.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_connection_info", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetConnectionInfo(IntPtr instance, IntPtr hostname, IntPtr username, IntPtr password, IntPtr domain, UInt32 width, UInt32 height, UInt32 color_depth, UInt32 port, Int32 codecLevel);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_connection_info_ex", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetConnectionInfo(IntPtr instance, IntPtr hostname, IntPtr username, IntPtr password, IntPtr domain, UInt32 color_depth, UInt32 port, Int32 codecLevel);

        /// <summary>
        /// Width and height each go through their own call on the same handle and each returns a
        /// UInt32 from the native setter.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_desktop_width", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 SetDesktopWidth(IntPtr instance, UInt32 desktopWidth);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_desktop_height", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 SetDesktopHeight(IntPtr instance, UInt32 desktopHeight);

        /// <summary>
        /// Three positional bools select TLS, NLA and standard RDP security; because they share one
        /// type, swapping two arguments still compiles and silently changes which protocols are
        /// enabled.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_security_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSecurityInfo(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool useTLS, [MarshalAs(UnmanagedType.U1)] bool useNLA, [MarshalAs(UnmanagedType.U1)] bool useRDP);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_client_hostname", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetClientHostname(IntPtr instance, IntPtr clientHostname);

        /// <summary>
        /// Two positional bools: console mode first, restricted admin mode second.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_console_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetConsoleMode(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool useConsoleMode, [MarshalAs(UnmanagedType.U1)] bool useRestrictedAdminMode);

        /// <summary>
        /// The three trailing bools are positional: bypassLocal, then HTTP transport, then RPC
        /// transport. Port comes right after hostname here, unlike SetConnectionInfo, where it
        /// follows color depth.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_gateway_settings", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetGatewaySettings(IntPtr instance, IntPtr hostname, UInt32 port, IntPtr username, IntPtr password, IntPtr domain, [MarshalAs(UnmanagedType.U1)] bool bypassLocal, [MarshalAs(UnmanagedType.U1)] bool httpTransport, [MarshalAs(UnmanagedType.U1)] bool rpcTransport);

        /// <summary>
        /// pcb is passed as a caller-supplied native string pointer.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_hyperv_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHyperVInfo(IntPtr instance, IntPtr pcb);

        /// <summary>
        /// layoutID is Int32 while freerdp_keyboard_get_layout_id_from_name returns uint, so a
        /// looked-up ID needs a cast. In the default unchecked context, IDs at or above 0x80000000
        /// turn negative but keep their bit pattern.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_keyboard_layout", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetKeyboardLayout(IntPtr instance, Int32 layoutID);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_load_balance_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLoadBalanceInfo(IntPtr instance, IntPtr info);

        /// <summary>
        /// redirectSound is an int mode value rather than a bool, while capture redirection is a
        /// plain one-byte bool.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_audio", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectAudio(IntPtr instance, int redirectSound, [MarshalAs(UnmanagedType.U1)] bool redirectCapture);

        /// <summary>
        /// Connected and disconnected notifications are registered separately; keeping both
        /// delegates in fields of the object that owns the instance handle keeps them alive
        /// alongside it.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_on_channel_connected", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnChannelConnected(IntPtr instance, ChannelConnectedCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_on_channel_disconnected", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnChannelDisconnected(IntPtr instance, ChannelDisconnectedCallback fn);

        /// <summary>
        /// The same AuthenticateCallback delegate type is used by SetOnGatewayAuthenticate, so one
        /// handler method can serve both registrations.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_user_notification", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnUserNotification(IntPtr instance, UserNotificationCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_clipboard_update", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback fn);

        /// <summary>
        /// All four cursor delegates are installed in one call. The marshaler builds a separate
        /// native thunk for each delegate, so each one needs its own long-lived managed reference.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_cursor_notifications", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_error", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnError(IntPtr instance, ErrorCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_gateway_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnGatewayAuthenticate(IntPtr instance, AuthenticateCallback fn);

        /// <summary>
        /// Region and desktop-size notifications are registered with their own delegate types, and
        /// each delegate must stay reachable while the instance can raise it.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_on_desktop_size_changed", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnDesktopSizeChanged(IntPtr instance, DesktopSizeChangedCallback callback);

        /// <summary>
        /// Two certificate-verification registrations exist with different delegate types; each is
        /// set through its own call.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_verify_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyCertificate(IntPtr instance, VerifyCertificateCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_verify_x509_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_logon_error_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnLogonErrorInfo(IntPtr instance, LogonErrorInfoCallback fn);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_set_on_gateway_message", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnGatewayMessage(IntPtr instance, PresentGatewayMessageCallback fn);

        /// <summary>
        /// The pre-connect delegate is registered on the instance like the other callbacks and
        /// follows the same lifetime rule.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_on_pre_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnPreConnect(IntPtr instance, PreConnectCallback fn);

        /// <summary>
        /// The managed name differs from the native symbol given in EntryPoint; home is a
        /// caller-supplied native string.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_data_directory", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetPaths(IntPtr instance, IntPtr home);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_support_display_control", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSupportDisplayControl(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool supportDisplayControl);

        /// <summary>
        /// Unlike SetSupportDisplayControl, which returns nothing, this setter reports a one-byte
        /// bool result.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_dynamic_resolution_update", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetDynamicResolutionUpdate(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool dynamicResolutionUpdate);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_network_connection_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNetworkConnectionType(IntPtr instance, UInt32 connectionType);

        /// <summary>
        /// Seven positional bools in this order: disable wallpaper, font smoothing, desktop
        /// composition, bitmap cache, disable full-window drag, disable menu animations, disable
        /// themes. Note that the "disable" and "allow" meanings alternate, so passing true does not
        /// mean "more effects" for every slot.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_performance_flags", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPerformanceFlags(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool disableWallpaper, [MarshalAs(UnmanagedType.U1)] bool allowFontSmoothing, [MarshalAs(UnmanagedType.U1)] bool allowDesktopComposition, [MarshalAs(UnmanagedType.U1)] bool bitmapCacheEnabled, [MarshalAs(UnmanagedType.U1)] bool disableFullWindowDrag, [MarshalAs(UnmanagedType.U1)] bool disableMenuAnims, [MarshalAs(UnmanagedType.U1)] bool disableThemes);

        /// <summary>
        /// Audio quality mode and format tag are both 16-bit values; SetAudioSubSystem takes a
        /// native string instead.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_audio_quality_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAudioQualityMode(IntPtr instance, UInt16 qualityMode);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_audio_format", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAudioFormat(IntPtr instance, UInt16 formatTag);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_audio_subsystem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAudioSubSystem(IntPtr instance, IntPtr subsystem);

        /// <summary>
        /// Drive, clipboard, home drive, smart card and printer redirection are each toggled by a
        /// one-byte bool on the instance.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_all_drives", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectAllDrives(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool redirect);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectClipboard(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool redirectClipboard);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_home_drive", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectHomeDrive(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool redirect);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_smartcards", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectSmartCards(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool redirect);

        /// <summary>
        /// Unlike the other redirection setters, camera redirection takes a native string
        /// devicePath rather than a bool.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_cameras", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectCameras(IntPtr instance, IntPtr devicePath);

        /// <summary>
        /// Two independent UInt32 factors are passed: the desktop scale factor first, then the
        /// device scale factor.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_scale_factor", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetScaleFactor(IntPtr instance, UInt32 desktopScaleFactor, UInt32 deviceScaleFactor);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_smart_sizing", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSmartSizing(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool smartSizing);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_tcpacktimeout", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTcpAckTimeout(IntPtr instance, UInt32 value);

        /// <summary>
        /// name and value are both native NUL-terminated strings, and the result is a one-byte
        /// bool.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_value_for_name", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetValueForName(IntPtr instance, IntPtr name, IntPtr value);

        /// <summary>
        /// Returns a one-byte bool queried from the instance.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_shall_disconnect", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ShallDisconnect(IntPtr instance);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_sync_toggle_keys", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SyncToggleKeys(IntPtr instance);

        /// <summary>
        /// Despite sharing its name with the Win32 wait function, it takes the client instance
        /// rather than a wait handle, and its Int32 result comes from the native wrapper.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaitForSingleObject(IntPtr instance);

        /// <summary>
        /// The IntPtr[] is passed as a pointer to its elements, and count tells the native side how
        /// many to read, so count must not exceed p.Length.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_add_dynamic_channel", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AddDynamicChannel(IntPtr instance, nuint count, IntPtr[] p);

        /// <summary>
        /// channelNames is a single native pointer, and the native side returns an Int32 result.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_create_virtual_channels", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CreateVirtualChannels(IntPtr instance, IntPtr channelNames);

        /// <summary>
        /// message is marshaled as a BSTR, a length-prefixed UTF-16 string that the marshaler
        /// allocates for the call and frees afterwards; size is supplied separately by the caller.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_channel_write", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 VirtualChannelWrite(IntPtr instance, IntPtr channelName, [MarshalAs(UnmanagedType.BStr)] string message, Int32 size);

        // Channel received-data callback
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_channel_set_on_received_data", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 SetOnChannelReceivedData(IntPtr instance, ChannelReceivedDataCallback callback);

        /// <summary>
        /// Static conversion with no instance; keyboardType is passed through to the native lookup.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_get_scancode_from_vk", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetScanCodeFromVK(UInt32 keycode, UInt32 keyboardType);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_get_vk_from_keycode", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetVKFromKeyCode(UInt32 keycode, UInt32 flags);

        /// <summary>
        /// Sends a key by code with an explicit down flag, mapped to the native entry named in
        /// EntryPoint.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_input", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyEvent(IntPtr instance, Int32 keycode, [MarshalAs(UnmanagedType.U1)] bool down);

        /// <summary>
        /// shell and directory are caller-supplied native strings.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_alternate_shell", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAlternateShell(IntPtr instance, IntPtr shell);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_shell_working_directory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetShellWorkingDirectory(IntPtr instance, IntPtr directory);

        /// <summary>
        /// The shared buffer is identified by name, so DestroySharedBuffer has to be called with
        /// the same name string used at creation.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_create_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool CreateSharedBuffer(IntPtr name, Int32 size);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_destroy_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroySharedBuffer(IntPtr name);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_set_redirect_printers", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRedirectPrinters(IntPtr instance, [MarshalAs(UnmanagedType.U1)] bool redirect);

        /// <summary>
        /// Takes an instance-style pointer and releases it natively.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_deallocate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Deallocate(IntPtr instance);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_performance_flags_split", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SplitPerformanceFlags(IntPtr instance);

        /// <summary>
        /// finger is the contact ID that links down, motion and up events of one touch. pressure
        /// accompanies FREERDP_TOUCH_HAS_PRESSURE in flags, and x and y are signed coordinates.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_client_handle_touch", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool HandleTouch(IntPtr handle, uint flags, uint finger, uint pressure, int x, int y);

        /// <summary>
        /// Registers a pen by deviceId with its maximum pressure as a double; IsPen later checks
        /// the same deviceId.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_register_pen", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool RegisterPen(IntPtr instance, uint flags, int deviceId, double maxPressure);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_is_pen", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsPen(IntPtr instance, int deviceId);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_pen_cancel_all", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool PenCancelAll(IntPtr instance);

        /// <summary>
        /// The HandlePen family has one fixed-signature entry per subset of the four optional axes
        /// (2^4 = 16 entries). Optional arguments always follow x and y in the order pressure
        /// (double), rotation (uint), tiltx (int), tilty (int), so a caller picks the entry whose
        /// name lists exactly the data it has.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePen(IntPtr instance, uint flags, int deviceId, int x, int y);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressure(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_rotation", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenRotation(IntPtr instance, uint flags, int deviceId, int x, int y, uint rotation);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_tiltx", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenTiltX(IntPtr instance, uint flags, int deviceId, int x, int y, int tiltx);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, int tilty);

        /// <summary>
        /// For example, pressure 0.5 with rotation 90 and no tilt goes through this entry as
        /// (instance, flags, deviceId, x, y, 0.5, 90).
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_rotation", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureRotation(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, uint rotation);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_tiltx", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureTiltX(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, int tiltx);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, int tilty);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_rotation_tiltx", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenRotationTiltX(IntPtr instance, uint flags, int deviceId, int x, int y, uint rotation, int tiltx);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_rotation_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenRotationTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, uint rotation, int tilty);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_tiltx_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenTiltXTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, int tiltx, int tilty);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_rotation_tiltx", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureRotationTiltX(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, uint rotation, int tiltx);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_rotation_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureRotationTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, uint rotation, int tilty);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_tiltx_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureTiltXTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, int tiltx, int tilty);

        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_rotation_tiltx_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenRotationTiltXTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, uint rotation, int tiltx, int tilty);

        /// <summary>
        /// The entry with all four axes takes pressure, rotation, tiltx and tilty in that order
        /// after the coordinates.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_handle_pen_pressure_rotation_tiltx_tilty", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HandlePenPressureRotationTiltXTiltY(IntPtr instance, uint flags, int deviceId, int x, int y, double pressure, uint rotation, int tiltx, int tilty);

        /// <summary>
        /// Sends a single-monitor layout from one target width and height, while the Ex form takes
        /// a count and a native pointer to that many monitor entries.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_monitor_layout", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool SendMonitorLayout(IntPtr instance, UInt32 targetWidth, UInt32 targetHeight);

        /// <summary>
        /// monitors must point to unmanaged memory holding numMonitors entries for the duration of
        /// the call; DISPLAY_CONTROL_MONITOR_PRIMARY is the flag that marks the primary entry.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_freerdp_send_monitor_layout_ex", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool SendMonitorLayoutEx(IntPtr instance, UInt32 numMonitors, IntPtr monitors);

        /// <summary>
        /// freerdp_keyboard_layouts_free takes the same pointer and count that
        /// freerdp_keyboard_get_layouts hands back.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void freerdp_keyboard_layouts_free(IntPtr layouts, nuint count);

        /// <summary>
        /// types is a mask of the RDP_KEYBOARD_LAYOUT_TYPE_* bits, and count is written back by
        /// reference with the number of entries in the returned array.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr freerdp_keyboard_get_layouts(uint types, ref nuint count);

        /// <summary>
        /// Looks up a layout name by numeric ID; the IntPtr result is a native string pointer.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr freerdp_keyboard_get_layout_name_from_id(uint keyboardLayoutId);

        /// <summary>
        /// The name is passed as a native string pointer, and the ID comes back as a uint.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint freerdp_keyboard_get_layout_id_from_name(IntPtr name);

        /// <summary>
        /// Maps a scancode to a native string pointer holding its name.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr freerdp_keyboard_scancode_name(uint scancode);

        // SmartCard enumeration
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool smartcard_enumerateCerts(IntPtr settings, out IntPtr scCertsArray, out UIntPtr retCount, [MarshalAs(UnmanagedType.U1)] bool gateway);

        /// <summary>
        /// Takes the array pointer and count produced by smartcard_enumerateCerts.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern void smartcardCertList_Free(IntPtr pscCert, UIntPtr count);

        /// <summary>
        /// Turns a uint status into a native string pointer.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "csharp_get_security_status_string", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetSecurityStatusString(uint status);


        /// <summary>
        /// Returns a pointer-sized integer key, not an address; FreeRDP yields -1 for an unknown
        /// name. The key is then passed as the key argument of the typed accessors below.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr freerdp_settings_get_key_for_name(IntPtr value);

        /// <summary>
        /// Each typed getter and setter pair takes the settings pointer from GetSettings and a key
        /// from freerdp_settings_get_key_for_name. The accessor type has to match the type of the
        /// setting, and setters report success as a one-byte bool.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_get_bool(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_bool(IntPtr settings, IntPtr key, [MarshalAs(UnmanagedType.U1)] bool param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 freerdp_settings_get_int16(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_int16(IntPtr settings, IntPtr key, Int16 param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 freerdp_settings_get_uint16(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_uint16(IntPtr settings, IntPtr key, UInt16 param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 freerdp_settings_get_int32(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_int32(IntPtr settings, IntPtr key, Int32 param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 freerdp_settings_get_uint32(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_uint32(IntPtr settings, IntPtr key, UInt32 param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int64 freerdp_settings_get_int64(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_int64(IntPtr settings, IntPtr key, Int64 param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 freerdp_settings_get_uint64(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_uint64(IntPtr settings, IntPtr key, UInt64 param);

        /// <summary>
        /// The string getter returns a native pointer that is read with a Marshal.PtrToString
        /// method, and the setter takes a caller-supplied NUL-terminated native string.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr freerdp_settings_get_string(IntPtr settings, IntPtr key);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_string(IntPtr settings, IntPtr key, IntPtr param);

        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr freerdp_settings_get_pointer(IntPtr settings, IntPtr key);

        /// <summary>
        /// data points to len elements for the setting.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_pointer_len(IntPtr settings, IntPtr key, IntPtr data, nuint len);

        /// <summary>
        /// offset selects the slot of the array setting that data is written to.
        /// </summary>
        [DllImport("DaldevelRdp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool freerdp_settings_set_pointer_array(IntPtr settings, IntPtr key, nuint offset, IntPtr data);

        /// <summary>
        /// Name, description and category lookups all take the same uint error code and return
        /// native string pointers.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_last_error_name", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLastErrorName(uint code);

        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_last_error_string", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLastErrorString(uint code);

        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_last_error_category", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLastErrorCategory(uint code);

        /// <summary>
        /// Logon error type and data values are each turned into a native string pointer by their
        /// own lookup.
        /// </summary>
        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_logon_error_info_type", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLogonErrorInfoType(uint type);

        [DllImport("DaldevelRdp", EntryPoint = "freerdp_get_logon_error_info_data", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLogonErrorInfoData(uint data);
    }
}
