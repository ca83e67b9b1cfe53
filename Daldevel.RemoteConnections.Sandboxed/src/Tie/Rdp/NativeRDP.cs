/*
 * Declares the managed side of a native library named by LibName. The nested delegate types are
 * cdecl callbacks that native code calls back into. The extern methods are entry points, most of
 * which take an IntPtr instance handle of the kind CreateInstance returns. No CharSet is set
 * anywhere, so strings use the default ANSI marshaling, and each bool marshals as a four-byte
 * integer. A delegate passed to a SetOn registration is only kept alive by the marshaler for that
 * one call, so callers must hold a reference for as long as native code may invoke it.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Rdp
{
	/// <summary>
	/// Only constants, delegate types and extern declarations live here, so nothing runs and
	/// nothing is loaded until an extern method is first called.
	/// </summary>
	public static class NativeRDP
	{
		/// <summary>
		/// P/Invoke resolves this name lazily, so a missing library surfaces as
		/// DllNotFoundException at the first extern call, not when the class is touched.
		/// </summary>
		public const string LibName = "DaldevelRDP";

		/// <summary>
		/// The three ref strings travel as pointers to string pointers, so values the handler
		/// assigns to username, password and domain are marshaled back to native code on return;
		/// the bool result goes back as a four-byte value.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool AuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain);

		/// <summary>
		/// channelName arrives already converted to a managed string, but the payload does not;
		/// copy exactly size bytes from buffer, for example with Marshal.Copy into a byte array of
		/// that length.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ChannelReceivedDataCallback(IntPtr context, string channelName, IntPtr buffer, uint size);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ErrorCallback(IntPtr context, int code);

		/// <summary>
		/// length is signed, so a handler copying from buffer should treat a negative or zero value
		/// as nothing to read.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ClipboardUpdateCallback(IntPtr context, IntPtr buffer, int length);

		/// <summary>
		/// The handler's IntPtr result is handed to native code as a raw address, so whatever it
		/// points at must stay valid after the handler returns; an address inside an unpinned
		/// managed array would not.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr DesktopSizeChangedCallback(IntPtr context, int width, int height);

		/// <summary>
		/// The free and set delegates below receive only the uint id, so a handler that builds a
		/// cursor from data, w, h, hotX and hotY must store it under that id to act on those later
		/// calls.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void NewCursorCallback(IntPtr context, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr FreeCursorCallback(IntPtr context, uint id);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void SetCursorCallback(IntPtr context, uint id);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DefaultCursorCallback(IntPtr context);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool VerifyCertificateCallback(IntPtr context, string subject, string issuer, string fingerprint);

		/// <summary>
		/// Unlike VerifyCertificateCallback this returns an int, so native code reads the full
		/// 32-bit result rather than a yes/no; the certificate arrives as length raw bytes at data.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int VerifyX509CertificateCallback(IntPtr context, IntPtr data, int length, string hostname, int port, UInt32 flags);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

		/// <summary>
		/// All channel names travel in a single string; how they are separated is decided by the
		/// native side.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_create_virtual_channels", CallingConvention = CallingConvention.Cdecl)]
		public static extern int CreateVirtualChannels(IntPtr instance, string channelNames);

		[DllImport(LibName, EntryPoint = "csharp_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
		public static extern int CheckEventHandles(IntPtr instance, IntPtr buffer);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_connect", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Connect(IntPtr instance);

		/// <summary>
		/// Nothing here wraps the returned handle in a SafeHandle, so the caller owns its lifetime
		/// and releases it through FreeInstance.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_new", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateInstance();

		/// <summary>
		/// The name string is the only thing DestroySharedBuffer receives, so the caller must keep
		/// the same name to release this buffer later.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_create_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateSharedBuffer(string name,
			int size);

		[DllImport(LibName, EntryPoint = "csharp_destroy_shared_buffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern void DestroySharedBuffer(string name);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_disconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Disconnect(IntPtr instance);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_free", CallingConvention = CallingConvention.Cdecl)]
		public static extern void FreeInstance(IntPtr instance);

		/// <summary>
		/// Declared as IntPtr rather than string so the marshaler does not try to free native
		/// memory after the call; convert it with Marshal.PtrToStringAnsi.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_get_error_info_string", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GetErrorInfoString(int code);

		/// <summary>
		/// No import here sets SetLastError, so this value comes only from this native entry point
		/// and is unrelated to Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_get_last_error", CallingConvention = CallingConvention.Cdecl)]
		public static extern int GetLastError(IntPtr instance);

		[DllImport(LibName, EntryPoint = "csharp_get_scancode_from_vk", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetScanCodeFromVK(uint keycode, uint keyboardType);

		[DllImport(LibName, EntryPoint = "csharp_get_vk_from_keycode", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint GetVKFromKeyCode(uint keycode, uint flags);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_redirect_drive", CallingConvention = CallingConvention.Cdecl)]
		public static extern void RedirectDrive(IntPtr instance, string name, string path);

		/// <summary>
		/// length travels separately from text; with ANSI marshaling a non-ASCII character can take
		/// more than one byte, so text.Length and the marshaled byte count can differ.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_clipboard_data", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendClipboard(IntPtr instance, string text, int length);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_cursor_event", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendCursorEvent(IntPtr instance, int x, int y, int flags);

		/// <summary>
		/// down is sent as a four-byte BOOL, so a key press and its release are two separate calls.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_input", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendKeyEvent(IntPtr instance, int keycode, bool down);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_scancode", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendScanCode(IntPtr instance, int flags, uint scancode);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_unicode", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendUnicode(IntPtr instance, int unicode);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_send_vkcode", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SendVirtualKeyCode(IntPtr instance, int keycode, bool down);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_alternate_shell", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetAlternateShell(IntPtr instance, string shell);

		/// <summary>
		/// The four strings are positional and share one type, so swapping two of them still
		/// compiles; width, height, color_depth and port are unsigned, so a negative int cast to
		/// uint arrives as a large value.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_connection_info", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetConnectionInfo(IntPtr instance, string hostname, string username, string password, string domain, uint width, uint height, uint color_depth, uint port, int codecLevel);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_security_info", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetSecurityInfo(IntPtr instance, bool useTLS, bool useNLA);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_console_mode", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetConsoleMode(IntPtr instance, bool useConsoleMode, bool useRestrictedAdminMode);

		/// <summary>
		/// Three trailing bools follow the strings, and their order must match the native signature
		/// because nothing checks it at compile time.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_gateway_settings", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetGatewaySettings(IntPtr instance, string hostname, uint port, string username, string password, string domain, bool bypassLocal, bool httpTransport, bool rpcTransport);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_hyperv_info", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetHyperVInfo(IntPtr instance, string pcb);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_keyboard_layout", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetKeyboardLayout(IntPtr instance, int layoutID);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_load_balance_info", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetLoadBalanceInfo(IntPtr instance, string info);

		/// <summary>
		/// Takes no instance handle, unlike most entry points in this class.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_set_log_output", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetLogOutputFile(string path, string name);

		/// <summary>
		/// The fn delegate must stay referenced after this returns; if it is collected, native code
		/// is left holding a function pointer to freed code.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_set_on_authenticate", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnAuthenticate(IntPtr instance, AuthenticateCallback fn);

		/// <summary>
		/// Unlike the other registrations this returns a UInt32, which the caller can inspect.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_channel_set_on_received_data", CallingConvention = CallingConvention.Cdecl)]
		public static extern UInt32 SetOnChannelReceivedData(IntPtr instance, ChannelReceivedDataCallback callback);

		[DllImport(LibName, EntryPoint = "csharp_set_on_clipboard_update", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback fn);

		/// <summary>
		/// All four cursor delegates are registered in one call, and each of the four must be kept
		/// referenced separately.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_set_on_cursor_notifications", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor);

		/// <summary>
		/// The buffer address is handed to native code beyond this call, so the memory it points to
		/// has to remain allocated and unmoved while native code can use it.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_initial_buffer", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetInitialBuffer(IntPtr instance,
			IntPtr buffer);

		[DllImport(LibName, EntryPoint = "csharp_set_on_error", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnError(IntPtr instance, ErrorCallback fn);

		/// <summary>
		/// Reuses AuthenticateCallback, so one handler type serves both this and SetOnAuthenticate;
		/// keep this delegate referenced as well.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_set_on_gateway_authenticate", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnGatewayAuthenticate(IntPtr instance, AuthenticateCallback fn);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_on_desktop_size_changed", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnDesktopSizeChanged(IntPtr instance, DesktopSizeChangedCallback callback);

		[DllImport(LibName, EntryPoint = "csharp_set_on_verify_certificate", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnVerifyCertificate(IntPtr instance, VerifyCertificateCallback fn);

		[DllImport(LibName, EntryPoint = "csharp_set_on_verify_x509_certificate", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback fn);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_data_directory", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetPaths(IntPtr instance, string home);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_performance_flags", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetPerformanceFlags(IntPtr instance,
			bool disableWallpaper, bool allowFontSmoothing, bool allowDesktopComposition,
			bool bitmapCacheEnabled, bool disableFullWindowDrag, bool disableMenuAnims, bool disableThemes);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_all_drives", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetRedirectAllDrives(IntPtr instance, bool redirect);

		/// <summary>
		/// redirectAudio is an int rather than a bool, so it can carry more than two settings;
		/// redirectCapture is a separate switch.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_audio", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetRedirectAudio(IntPtr instance, int redirectAudio, bool redirectCapture);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_clipboard", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetRedirectClipboard(IntPtr instance, bool redirectClipboard);

		/// <summary>
		/// This and the two printer and smart card setters below return int, while most other
		/// setters here return bool.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_home_drive", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetRedirectHomeDrive(IntPtr instance, bool redirect);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_printers", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetRedirectPrinters(IntPtr instance, bool redirect);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_redirect_smartcards", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetRedirectSmartCards(IntPtr instance, bool redirect);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_scale_factor", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetScaleFactor(IntPtr instance, uint desktopScaleFactor, uint deviceScaleFactor);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_shell_working_directory", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SetShellWorkingDirectory(IntPtr instance, string directory);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_set_smart_sizing", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool SetSmartSizing(IntPtr instance, bool smartSizing);

		[DllImport(LibName, EntryPoint = "csharp_shall_disconnect", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool ShallDisconnect(IntPtr instance);

		[DllImport(LibName, EntryPoint = "csharp_freerdp_sync_toggle_keys", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SyncToggleKeys(IntPtr instance);

		/// <summary>
		/// message is marshaled as a BSTR, which is length-prefixed UTF-16 allocated and freed by
		/// the marshaler around the call, while channelName uses the default ANSI conversion; size
		/// is passed as given and is not derived from message.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_freerdp_channel_write", CallingConvention = CallingConvention.Cdecl)]
		public static extern UInt32 VirtualChannelWrite(IntPtr instance, string channelName, [MarshalAs(UnmanagedType.BStr)] string message, int size);

		/// <summary>
		/// Binds to csharp_waitforsingleobject in LibName, not to the operating system function of
		/// the same name, and takes only the instance handle, with no timeout argument.
		/// </summary>
		[DllImport(LibName, EntryPoint = "csharp_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
		public static extern int WaitForSingleObject(IntPtr instance);
	}
}
