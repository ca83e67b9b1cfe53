/*
 * Declares the managed side of a native RDP client library: enums and flag constants for settings
 * and input, Cdecl delegate types for callbacks, and P/Invoke entry points bound by name to the
 * library in LibName. A session is an opaque IntPtr from CreateInstance. It is passed as the first
 * argument to the per-instance setters, input senders, callback registrations and lifecycle calls,
 * and finally to FreeInstance. Managed code never reads through it. The static constructor loads
 * the embedded library before any extern method here is first called.
 */
using System;
using System.Runtime.InteropServices;
using Tie.Helpers;

namespace Tie.FreeRdp
{
    /// <summary>
    /// Each value equals its bits per pixel, so a cast gives the raw depth (Bpp24 becomes 24),
    /// which fits SetConnectionInfo's uint color_depth parameter.
    /// </summary>
    public enum FreeRdpColorDepth
    {
        Bpp8 = 8,
        Bpp15 = 15,
        Bpp16 = 16,
        Bpp24 = 24,
        Bpp32 = 32,
    }

    public enum FreeRdpCodecLevel
    {
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
    }

    /// <summary>
    /// Each member is one distinct bit, so options combine with OR: DisableWallpaper |
    /// DisableThemes is 0x41. SetPerformanceFlags takes the same seven options as separate bools in
    /// the same order as these bits, 0x01 to 0x40, so converting a value means testing each bit in
    /// turn.
    /// </summary>
    [Flags]
    public enum FreeRdpPerformanceFlags
    {
        None = 0,
        DisableWallpaper = 0x01,
        AllowFontSmoothing = 0x02,
        AllowDesktopComposition = 0x04,
        EnableBitmapCache = 0x08,
        DisableFullWindowDrag = 0x10,
        DisableMenuAnimations = 0x20,
        DisableThemes = 0x40
    }

    public static class NativeFreeRdp
    {
        /* Keyboard event flags, see [MS-RDPBCGR] 2.2.8.1.1.3.1.1.1 Keyboard Event (TS_KEYBOARD_EVENT) */

        public const int KeyDown = 0x4000;
        /// <summary>
        /// KeyDown and KeyUp reuse the values of MouseMiddle and MouseDown, so keyboard and pointer
        /// flags must only be combined within their own event kind. An extended-key press combines
        /// to KeyDown | KeyExtended = 0x4100.
        /// </summary>
        public const int KeyExtended = 0x100;
        public const int KeyUp = 0x8000;

        /* Cursor event flags, see [MS-RDPBCGR] 2.2.8.1.1.3.1.1.3 Pointer Event (TS_POINTER_EVENT) */

        public const int MouseDown = 0x8000;
        /// <summary>
        /// Pointer flags combine with OR into one int, such as the flags parameter of
        /// SendCursorEvent; a left-button press is MouseLeft | MouseDown = 0x9000.
        /// </summary>
        public const int MouseMove = 0x0800;
        public const int MouseWheelDown = 0x0200;
        /// <summary>
        /// MouseWheelUp is 0x0300 and contains the MouseWheelDown bit 0x0200, so a value must be
        /// compared against the full 0x0300; testing only flags &amp; MouseWheelDown is true for
        /// both directions.
        /// </summary>
        public const int MouseWheelUp = 0x0100 | 0x0200;

        public const int MouseLeft = 0x1000;
        public const int MouseRight = 0x2000;
        public const int MouseMiddle = 0x4000;

        /// <summary>
        /// Serves both as the DllImport target of every entry point below and as the name given to
        /// the loader in the static constructor, so the two always agree.
        /// </summary>
        public const string LibName = "DaldevelRDP";

        // callbacks
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool AuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain);

        /// <summary>
        /// Like every delegate type here, this is marshalled to a Cdecl function pointer when
        /// passed to a SetOn call. That pointer stays valid only while the managed delegate is
        /// reachable, so the caller must hold a reference for as long as native code may invoke it.
        /// Clipboard data arrives as a raw pointer and length, leaving decoding to the handler.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ClipboardUpdateCallback(IntPtr context, IntPtr buffer, int length);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DefaultCursorCallback(IntPtr context);

        /// <summary>
        /// Unlike the void notifications, this returns an IntPtr to the native caller, as
        /// FreeCursorCallback also does.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DesktopSizeChangedCallback(IntPtr context, int width, int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ErrorCallback(IntPtr context, int code);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr FreeCursorCallback(IntPtr context, uint id);

        /// <summary>
        /// Carries the cursor image as a raw pointer with position, size w by h and hotspot. The
        /// uint id has the same type that FreeCursorCallback and SetCursorCallback receive, and
        /// SetOnCursorNotifications registers all four cursor delegates in one call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void NewCursorCallback(IntPtr context, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetCursorCallback(IntPtr context, uint id);

        /// <summary>
        /// Subject, issuer and fingerprint arrive as narrow LPStr strings and are converted to
        /// managed strings before the handler runs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool VerifyCertificateCallback(IntPtr context, [MarshalAs(UnmanagedType.LPStr)]string subject, [MarshalAs(UnmanagedType.LPStr)]string issuer, [MarshalAs(UnmanagedType.LPStr)]string fingerprint);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int VerifyX509CertificateCallback(IntPtr context, IntPtr buffer, int length, [MarshalAs(UnmanagedType.LPStr)]string hostname, int port, uint flags);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_check_event_handles")]
        public extern static int CheckEventHandles(IntPtr instance, IntPtr buffer);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_connect")]
        public extern static int Connect(IntPtr instance);

        /// <summary>
        /// Returns the opaque session handle that each per-instance entry point below takes as its
        /// first argument.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_new")]
        public extern static IntPtr CreateInstance();

        /// <summary>
        /// Shared buffers are identified by name alone: DestroySharedBuffer takes only the name, so
        /// both calls must use the same string. Neither takes an instance handle.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_create_shared_buffer")]
        public extern static IntPtr CreateSharedBuffer([MarshalAs(UnmanagedType.LPStr)]string name, int size);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_destroy_shared_buffer")]
        public extern static void DestroySharedBuffer([MarshalAs(UnmanagedType.LPStr)]string name);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_disconnect")]
        public extern static void Disconnect(IntPtr instance);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_free")]
        public extern static void FreeInstance(IntPtr instance);

        /// <summary>
        /// Returning IntPtr keeps the marshaller from freeing the native string, as it would for a
        /// string return type; callers convert it themselves, for example with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_get_error_info_string")]
        public extern static IntPtr GetErrorInfoString(int code);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_get_last_error")]
        public extern static int GetLastError(IntPtr instance);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_get_scancode_from_vk")]
        public extern static uint GetScanCodeFromVK(uint keycode, uint keyboardType);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_get_vk_from_keycode")]
        public extern static uint GetVKFromKeyCode(uint keycode, uint flags);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_redirect_drive")]
        public extern static void RedirectDrive(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)]string name, [MarshalAs(UnmanagedType.LPStr)]string path);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_clipboard_data")]
        public extern static void SendClipboard(IntPtr instance, [MarshalAs(UnmanagedType.LPWStr)]string text, int length);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_cursor_event")]
        public extern static void SendCursorEvent(IntPtr instance, int x, int y, int flags);

        /// <summary>
        /// SendKeyEvent and SendVirtualKeyCode share one signature but bind to different native
        /// entry points, so swapping them still compiles yet runs different native code.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_input")]
        public extern static void SendKeyEvent(IntPtr instance, int keycode, bool down);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_scancode")]
        public extern static void SendScanCode(IntPtr instance, int flags, uint scancode);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_unicode")]
        public extern static void SendUnicode(IntPtr instance, int unicode);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_send_vkcode")]
        public extern static void SendVirtualKeyCode(IntPtr instance, int keycode, bool down);

        /// <summary>
        /// The hostname is marshalled as a narrow ANSI string, while username, password and domain
        /// go as UTF-16. Width, height, depth and port are uint, so FreeRdpColorDepth needs a cast.
        /// Like every bool here, the result uses default 4-byte Win32 BOOL marshalling, since no
        /// MarshalAs is given.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_connection_info")]
        public extern static bool SetConnectionInfo(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)]string hostname, [MarshalAs(UnmanagedType.LPWStr)]string username, [MarshalAs(UnmanagedType.LPWStr)]string password, [MarshalAs(UnmanagedType.LPWStr)]string domain, uint width, uint height, uint color_depth, uint port, int codecLevel, int security);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_console_mode")]
        public extern static bool SetConsoleMode(IntPtr instance, bool useConsoleMode, bool useRestrictedAdminMode);

        /// <summary>
        /// Uses the same string rules as SetConnectionInfo, but here the port follows the hostname
        /// directly.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_gateway_settings")]
        public extern static bool SetGatewaySettings(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)]string hostname, uint port, [MarshalAs(UnmanagedType.LPWStr)]string username, [MarshalAs(UnmanagedType.LPWStr)]string password, [MarshalAs(UnmanagedType.LPWStr)]string domain, bool bypassLocal);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_hyperv_info")]
        public extern static bool SetHyperVInfo(IntPtr instance, [MarshalAs(UnmanagedType.LPWStr)]string pcb);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_keyboard_layout")]
        public extern static bool SetKeyboardLayout(IntPtr instance, int layoutID);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_load_balance_info")]
        public extern static bool SetLoadBalanceInfo(IntPtr instance, [MarshalAs(UnmanagedType.LPWStr)]string info);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_log_output")]
        public extern static void SetLogOutputFile([MarshalAs(UnmanagedType.LPStr)]string path, [MarshalAs(UnmanagedType.LPStr)]string name);

        /// <summary>
        /// The handler's ref string arguments let it read and replace username, password and
        /// domain, and its bool result goes back to native code. SetOnGatewayAuthenticate takes the
        /// same delegate type.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_authenticate")]
        public extern static void SetOnAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_clipboard_update")]
        public extern static void SetOnClipboardUpdate(IntPtr instance, ClipboardUpdateCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_cursor_notifications")]
        public extern static void SetOnCursorNotifications(IntPtr instance, NewCursorCallback newCursor, FreeCursorCallback freeCursor, SetCursorCallback setCursor, DefaultCursorCallback defaultCursor);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_error")]
        public extern static void SetOnError(IntPtr instance, ErrorCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_gateway_authenticate")]
        public extern static void SetOnGatewayAuthenticate(IntPtr instance, AuthenticateCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_on_region_updated")]
        public extern static void SetOnRegionUpdated(IntPtr instance, RegionUpdatedCallback callback);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_on_desktop_size_changed")]
        public extern static void SetOnDesktopSizeChanged(IntPtr instance, DesktopSizeChangedCallback callback);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_verify_certificate")]
        public extern static void SetOnVerifyCertificate(IntPtr instance, VerifyCertificateCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_set_on_verify_x509_certificate")]
        public extern static void SetOnVerifyX509Certificate(IntPtr instance, VerifyX509CertificateCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_data_directory")]
        public extern static void SetPaths(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)]string home);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_performance_flags")]
        public extern static bool SetPerformanceFlags(IntPtr instance, bool disableWallpaper, bool allowFontSmoothing, bool allowDesktopComposition, bool bitmapCacheEnabled, bool disableFullWindowDrag, bool disableMenuAnims, bool disableThemes);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_redirect_all_drives")]
        public extern static void SetRedirectAllDrives(IntPtr instance, bool redirect);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_redirect_audio")]
        public extern static bool SetRedirectAudio(IntPtr instance, int redirectAudio, bool redirectCapture);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_redirect_clipboard")]
        public extern static bool SetRedirectClipboard(IntPtr instance, bool redirectClipboard);

        /// <summary>
        /// Returns int while the neighbouring redirect setters return bool, so callers must compare
        /// the value instead of treating it as a bool.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_redirect_home_drive")]
        public extern static int SetRedirectHomeDrive(IntPtr instance, bool redirect);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_scale_factor")]
        public extern static bool SetScaleFactor(IntPtr instance, uint desktopScaleFactor, uint deviceScaleFactor);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_set_smart_sizing")]
        public extern static bool SetSmartSizing(IntPtr instance, bool smartSizing);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_shall_disconnect")]
        public extern static bool ShallDisconnect(IntPtr instance);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_freerdp_sync_toggle_keys")]
        public extern static void SyncToggleKeys(IntPtr instance);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "csharp_waitforsingleobject")]
        public extern static int WaitForSingleObject(IntPtr instance);

        /// <summary>
        /// Because the class declares an explicit static constructor, the runtime runs it before
        /// the first call to any of its static methods, so the library is loaded before a native
        /// call resolves LibName. Reading the const fields does not trigger it, because constants
        /// are compiled into the caller.
        /// </summary>
        static NativeFreeRdp()
        {
            NativeLibraryHelper.LoadEmbeddedLibrary(typeof(NativeFreeRdp).Assembly, "Tie.Lib", LibName);
        }
    }
}
