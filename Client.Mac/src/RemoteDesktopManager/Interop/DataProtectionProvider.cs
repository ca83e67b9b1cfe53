/*
 * Declares P/Invoke entry points into the DaldevelWayk native library, plus the two callback
 * delegate types it invokes. The opaque IntPtr context from ContextNew ties the calls together.
 * Host, auth type, quality mode, display choice and surface buffer are set on it. Update and
 * surface callbacks are registered on it, it is connected and run, and keyboard, mouse and scroll
 * input is sent through it. ContextFree releases it. Only marshaling happens here, and all session
 * state lives behind the handle on the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace RemoteDesktopManager.Interop
{
    /// <summary>
    /// Cdecl bindings into the DaldevelWayk library; every call except ContextNew, I18nInit,
    /// GetI18nString and GetVkFromKeycode takes the context handle returned by ContextNew.
    /// </summary>
    internal static class WaykNativeMethods
    {
        /// <summary>
        /// Byte codes for SendMouseEvent's button argument. Each is a single bit, and right is 2
        /// while middle is 4, so the values do not follow their declaration order.
        /// </summary>
        public const byte MouseLeftButton = 1;
        public const byte MouseMiddleButton = 4;
        public const byte MouseRightButton = 2;

        /// <summary>
        /// A bool return uses the default marshaling of a 4-byte Win32 BOOL, so any nonzero native
        /// int reads as true. The same holds for GetViewOnlyMode and Run.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Connect(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_context_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ContextFree(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_surface_height", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceHeight(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_surface_width", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceWidth(IntPtr context);

        /// <summary>
        /// Takes no context, so key translation does not need a session. The uint result must be
        /// narrowed to fit SendKeyboardEvent's ushort code.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_vk_from_keycode", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetVkFromKeycode(uint keyCode, uint flags);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_display", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDisplay(IntPtr context, int index);

        /// <summary>
        /// Reports the display at index twice: as a raw pointer return value, and through the out
        /// struct that the marshaller fills from native memory.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_display_struct", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDisplayStruct(IntPtr context, int index, out Daldevel.Wayk.UnmanagedStruct display);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_display_count", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDisplayCount(IntPtr context);

        /// <summary>
        /// Takes no argument besides the context. GetViewOnlyMode is the way to read the resulting
        /// state back.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_view_only_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetViewOnlyMode(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_view_only_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetViewOnlyMode(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_surfaceId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSurfaceId(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_display", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDisplay(IntPtr context, int displayId);

        /// <summary>
        /// Like GetI18nString, this needs no context. The language string crosses as a
        /// null-terminated native string.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_i18n_init", CallingConvention = CallingConvention.Cdecl)]
        public static extern void I18nInit(string language);

        /// <summary>
        /// With a string return type, the interop marshaller copies the native characters and then
        /// frees the returned pointer itself. The library must therefore hand back memory that can
        /// be released that way.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_get_i18nstring", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetI18nString(string key);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_context_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ContextNew();

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_request_clipboard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestClipboard(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_request_file_transfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestFileTransfer(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_request_interact", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestInteract(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_request_viewing", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RequestViewing(IntPtr context);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_run", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Run(IntPtr context);

        /// <summary>
        /// code is a ushort, so a value from GetVkFromKeycode must be narrowed. An unchecked cast
        /// of 0x10041 gives 0x0041.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_send_keyboard_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendKeyboardEvent(IntPtr context, byte flags, ushort code);

        /// <summary>
        /// button takes the Mouse*Button constants above. x and y go out as signed ints.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_send_mouse_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendMouseEvent(IntPtr context, byte button, int x, int y);

        /// <summary>
        /// delta is signed, so one call carries either scroll direction.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_send_scroll_event", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendScrollEvent(IntPtr context, int delta);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_host", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHost(IntPtr context, string hostname);

        /// <summary>
        /// Each Set* callback binder gives native code a function pointer that stays valid only
        /// while the delegate object is reachable. The caller must therefore keep a reference for
        /// as long as the context may call back, or a later callback lands on collected code.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_authenticate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnAuthenticate(IntPtr context, Daldevel.Wayk.AuthenticateCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_close", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnClose(IntPtr context, Daldevel.Wayk.CloseCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_pfp_answer_challenge", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnPfpAnswerChallenge(IntPtr context, Daldevel.Wayk.PfpAnswerChallengeCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_pfp_challenge", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnPfpChallenge(IntPtr context, Daldevel.Wayk.PfpChallengeCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_surface_change", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnSurfaceChange(IntPtr context, WaykSurfaceChangeCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_on_update", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOnUpdate(IntPtr context, WaykUpdateCallback callback);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_preferred_auth_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPreferredAuthType(IntPtr context, int type);

        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_quality_mode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetQualityMode(IntPtr context, uint mode);

        /// <summary>
        /// The buffer must stay at a fixed address and stay valid for as long as the context may
        /// write to it. stride is passed apart from width so that rows may carry padding.
        /// </summary>
        [DllImport("DaldevelWayk", EntryPoint = "wayknow_set_surface_buffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSurfaceBuffer(IntPtr context, IntPtr buffer, int width, int height, int stride);
    }

    /// <summary>
    /// Cdecl matches the DllImports, so the native caller and this delegate agree on the calling
    /// convention. The context argument identifies which session raised the change.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WaykSurfaceChangeCallback(IntPtr context, int width, int height);

    /// <summary>
    /// All four values arrive unsigned, so a negative origin cannot be expressed. The context comes
    /// first, as in the surface change callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WaykUpdateCallback(IntPtr context, uint x, uint y, uint width, uint height);
}
