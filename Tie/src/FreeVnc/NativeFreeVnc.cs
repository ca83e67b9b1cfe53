/*
 * Declares the managed side of the native VNC library: a packed display record, bit values for the
 * mouse button mask, callback delegate types, and P/Invoke entry points. CreateContext returns an
 * IntPtr context, and every other native call here takes that context as its first argument.
 * Setters register managed callbacks that native code later invokes. The static constructor loads
 * the embedded library before the first call into this class reaches native code.
 */
using System;
using System.Runtime.InteropServices;
using Tie.FreeVnc;
using Tie.Helpers;

namespace Tie.FreeVnc
{
    /// <summary>
    /// Pack = 1 lays the fields out in declaration order with no padding, so offsets match the
    /// native record byte for byte. Reordering or retyping any field shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FreeVncDisplay2
    {
        public double BackingScaleFactor;
        public double DisplayScaleFactor;

        public UInt32 DisplayID;
        public Int16 DisplayTop;
        public Int16 DisplayLeft;
        public Int16 DisplayBottom;
        public Int16 DisplayRight;
        public Int16 BackingTop;
        public Int16 BackingLeft;
        public Int16 BackingBottom;
        public Int16 BackingRight;

        public UInt32 DisplayFlags;
        public PixelFormat PixelFormat;

        /// <summary>
        /// This is measured on the backing rectangle, not the display one. The Int16 operands are
        /// promoted to int before subtracting, so the result cannot wrap. BackingLeft -100 and
        /// BackingRight 200 give 300.
        /// </summary>
        public int Width { get => BackingRight - BackingLeft; }

        public int Height { get => BackingBottom - BackingTop; }

        /// <summary>
        /// Only bit 0 of DisplayFlags is tested: flags 0x1 and 0x3 both read as primary, and 0x2
        /// does not.
        /// </summary>
        public bool IsPrimary { get => (DisplayFlags & 0x00000001) != 0; }
    }

    public static class NativeFreeVnc
    {
        public const int VncMouseLeft = 1;
        public const int VncMouseMiddle = 2;
        public const int VncMouseRight = 4;

        /// <summary>
        /// The ARD table swaps middle and right relative to the VNC one, so a right click is 2 here
        /// but 4 above. The table used has to match the server in use.
        /// </summary>
        public const int ArdMouseLeft = 1;
        public const int ArdMouseMiddle = 4;
        public const int ArdMouseRight = 2;

        /// <summary>
        /// Wheel steps go in the same button mask byte, as bits 8 and 16, and are usually sent as a
        /// press followed by a release.
        /// </summary>
        public const int MouseWheelDown = 16;
        /// <summary>
        /// Button and wheel bits share one byte. Holding left while scrolling up sends 1 | 8 = 9 as
        /// the buttonMask of SendMouseInput.
        /// </summary>
        public const int MouseWheelUp = 8;

        public const string LibName = "DaldevelARD";

        /// <summary>
        /// Native code calls this through a cdecl function pointer and reads back the uint it
        /// returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint DisplayInfo2Callback(IntPtr context, IntPtr updateRect, ref FreeVncDisplayInfo2 displayInfo2);

        public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

        /// <summary>
        /// SetOnServerClipboard and SetOnVncServerCutText both take this one delegate type.
        /// </summary>
        public delegate void ServerClipboardCallback(IntPtr context, string text, int length);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VncDisplayChangeCallback(IntPtr context, IntPtr updateRect);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_check_event_handles")]
        public static extern int CheckEventHandles(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_connect")]
        public static extern int Connect(IntPtr context);

        /// <summary>
        /// Strings use default ANSI marshalling (UTF-8 on non-Windows .NET) and are passed as
        /// temporary null-terminated copies.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_context_new")]
        public static extern IntPtr CreateContext(string host, int port, string username, string password);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_disconnect")]
        public static extern int Disconnect(IntPtr context);

        /// <summary>
        /// By default bool is marshalled as a 4-byte BOOL, so any nonzero native result reads as
        /// true.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_get_apple_remote_desktop")]
        public static extern bool IsAppleRemoteDesktop(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_get_server_height")]
        public static extern uint GetServerHeight(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_get_server_width")]
        public static extern uint GetServerWidth(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_send_keyboard_event")]
        public static extern void SendKeyboardInput(IntPtr context, uint keycode, uint keysym, bool down);

        /// <summary>
        /// Coordinates are ushort, so they are limited to 0..65535.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_send_mouse_input")]
        public static extern void SendMouseInput(IntPtr context, byte buttonMask, ushort x, ushort y);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_connection_mode")]
        public static extern void SetConnectionMode(IntPtr context, byte mode);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_session_select_request_type")]
        public static extern void SetSessionSelectRequestType(IntPtr context, uint type);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_session_visibility")]
        public static extern void SetSessionVisibility(IntPtr context, bool visibility, string message);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_security_type")]
        public static extern void SetSecurityType(IntPtr context, uint securityType);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_quality_mode")]
        public static extern void SetQualityMode(IntPtr context, uint qualityMode);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_preferred_encoding")]
        public static extern void SetPreferredEncoding(IntPtr context, uint encoding);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_proxy_hostname")]
        public static extern void SetProxyHostname(IntPtr context, string host);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_waitforsingleobject")]
        public static extern void WaitForSingleObject(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_send_clipboard")]
        public static extern void SendClipboard(IntPtr context, string text, int length);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_display_buffer")]
        public static extern int SetDisplayBuffer(IntPtr context, IntPtr buffer);

        /// <summary>
        /// Native code keeps only a function pointer, and that pointer does not keep the delegate
        /// alive. The caller must hold a reference to fn for as long as callbacks can arrive, or
        /// the collector may reclaim it. The same applies to every setter below.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freenvc_set_on_display_info")]
        public static extern void SetOnDisplayInfo(IntPtr context, DisplayInfo2Callback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freenvc_set_on_server_clipboard")]
        public static extern void SetOnServerClipboard(IntPtr context, ServerClipboardCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freenvc_set_on_display_change")]
        public static extern void SetOnVncDisplayChange(IntPtr context, VncDisplayChangeCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_on_server_cut_text")]
        public static extern void SetOnVncServerCutText(IntPtr context, ServerClipboardCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_set_on_region_updated")]
        public static extern void SetOnRegionUpdated(IntPtr context, RegionUpdatedCallback fn);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_request_server_clipboard")]
        public static extern void RequestServerClipboard(IntPtr context);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "freevnc_send_switch_desktop")]
        public static extern void SendUltraSwitchDesktop(IntPtr context, ushort x, ushort y);

        /// <summary>
        /// This runs once, before the first call to any method of this class. The const fields are
        /// compiled into their callers, so reading them does not trigger it.
        /// </summary>
        static NativeFreeVnc()
        {
            // The loader is given the same LibName that every DllImport above binds to, so the two
            // must change together.
            NativeLibraryHelper.LoadEmbeddedLibrary(typeof(NativeFreeVnc).Assembly, "Tie.Lib", LibName);
        }
    }
}
