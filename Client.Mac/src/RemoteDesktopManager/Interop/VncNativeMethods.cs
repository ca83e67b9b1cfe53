/*
 * Declares P/Invoke entry points into the DaldevelARD native library. ContextNew takes host, port,
 * credentials and the remote desktop flag in one call, and the returned handle links every
 * per-session call that follows. Security type, encoding, quality, proxy, connection mode and
 * session settings are applied through that handle. So are callback registrations, framebuffer and
 * clipboard requests, and key, pointer, resize and desktop-switch messages. Lifecycle calls return
 * int statuses, and no mapping of those values is made here.
 */
using System;
using System.Runtime.InteropServices;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Foundation;
using MSTSCLib;

namespace RemoteDesktopManager.Interop
{
    /// <summary>
    /// Cdecl bindings into the DaldevelARD library for VNC and Apple Remote Desktop sessions; all
    /// calls but SetLogOutput act on the handle from ContextNew.
    /// </summary>
    internal static class VncNativeMethods
    {
        [DllImport("DaldevelARD", EntryPoint = "freevnc_cancel_connection", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CancelConnection(IntPtr context);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_check_event_handles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr context);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr context);

        /// <summary>
        /// Credentials and the appleRemoteDesktop flag are given only here, and
        /// GetAppleRemoteDesktop reads the flag back. bool parameters here and below marshal as a
        /// 4-byte BOOL by default.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_context_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ContextNew(string hostname, int port, string username, string password, bool appleRemoteDesktop);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Disconnect(IntPtr context);

        /// <summary>
        /// Sizes come back as uint, while SetDesktopSize, SendSwitchDesktop and SendMouseInput take
        /// ushort. The caller therefore narrows them, and anything above 65535 does not fit.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_get_server_height", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetServerHeight(IntPtr context);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_get_server_width", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetServerWidth(IntPtr context);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_get_apple_remote_desktop", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetAppleRemoteDesktop(IntPtr context);

        /// <summary>
        /// In the RFB protocol, incremental false asks for the whole framebuffer, while true asks
        /// only for regions that changed since the last update.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_request_framebuffer_update", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestFramebufferUpdate(IntPtr context, bool incremental);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_request_server_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestServerClipboard(IntPtr context);

        /// <summary>
        /// length travels apart from the marshaled text, so its unit is up to the caller. If the
        /// text is marshaled as UTF-8, a character count and a byte count differ outside ASCII: "é"
        /// is one char but two bytes.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_send_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendClipboard(IntPtr context, string text, int length);

        /// <summary>
        /// x and y are ushort. An unchecked cast of the int 70000 wraps to 4464 rather than
        /// failing.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_send_switch_desktop", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendSwitchDesktop(IntPtr context, ushort x, ushort y);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_desktop_size", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDesktopSize(IntPtr context, ushort width, ushort height);

        /// <summary>
        /// This follows the RFB key event, which carries an X keysym and a down flag. Each press is
        /// a call with down true, followed later by a matching call with down false.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_send_keyboard_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyboardEvent(IntPtr context, uint keyCode, uint keySym, bool down);

        /// <summary>
        /// In the RFB pointer event, bit 0 is the left button, bit 1 the middle and bit 2 the
        /// right. The mask for middle is therefore 2 and for right is 4, the reverse of
        /// WaykNativeMethods' constants.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_send_mouse_input", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendMouseInput(IntPtr context, byte buttonMask, ushort x, ushort y);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_connection_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetConnectionMode(IntPtr context, byte mode);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_display_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDisplayBuffer(IntPtr context, IntPtr buffer);

        /// <summary>
        /// Takes no context, so it cannot target a single session.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_log_output", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogOutput(string logLevel, string logFilePath);

        /// <summary>
        /// As with every callback binding here, the delegate must stay referenced for as long as
        /// the context may invoke it.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freenvc_set_on_display_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnDisplayInfo(IntPtr context, DisplayInfo2Callback callback);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_on_region_updated", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnRegionUpdated(IntPtr context, RegionUpdatedCallback callback);

        /// <summary>
        /// Shares ServerClipboardCallback with SetOnServerCutText, so a single handler signature
        /// serves both registrations.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freenvc_set_on_server_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnServerClipboard(IntPtr context, ServerClipboardCallback callback);

        [DllImport("DaldevelARD", EntryPoint = "freenvc_set_on_display_change", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnDisplayChange(IntPtr context, VncDisplayChangeCallback callback);

        [DllImport("DaldevelARD", EntryPoint = "freenvc_set_on_verify_certificate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnVerifyCertificate(IntPtr context, VncVerifyCertificateCallback callback);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_proxy_hostname", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetProxyHostname(IntPtr context, string hostname);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_quality_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetQualityMode(IntPtr context, uint quality);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_security_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSecurityType(IntPtr context, uint securityType);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_session_select_request_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSessionSelectRequestType(IntPtr context, uint type);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_session_visibility", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSessionVisibility(IntPtr context, bool visible, string userName);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_preferred_encoding", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPreferredEncoding(IntPtr context, uint encoding);

        /// <summary>
        /// Returns nothing, unlike CheckEventHandles, which reports an int.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_waitforsingleobject", CallingConvention = CallingConvention.Cdecl)]
        public static extern void WaitForSingleObject(IntPtr context);

        [DllImport("DaldevelARD", EntryPoint = "freevnc_set_on_server_cut_text", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnServerCutText(IntPtr context, ServerClipboardCallback callback);

        /// <summary>
        /// Returns a 4-byte BOOL like GetAppleRemoteDesktop, and any nonzero native value reads as
        /// true.
        /// </summary>
        [DllImport("DaldevelARD", EntryPoint = "freevnc_is_remote_sizing_supported", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsRemoteSizingSupported(IntPtr context);
    }
}
