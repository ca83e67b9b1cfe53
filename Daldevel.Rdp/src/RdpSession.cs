/*
 * Runs one RDP connection through a native client context and bridges it to the session framework.
 * Settings are pushed into the context, the update loop pumps native events against the renderer's
 * buffer, and keyboard, mouse, clipboard and Unicode input are forwarded as RDP events. Native
 * notifications arrive at static callbacks that carry only the context pointer, so each connected
 * session is registered in a shared context-to-session map and looked up from there. ConnectCore
 * must run before any input is sent: it creates the context, registers the session, applies
 * options and callbacks, then connects. UpdateProcessEnd undoes this: callbacks are cleared, the
 * context is disconnected, and the map entry is removed.
 */
using Daldevel.Rdp.Native;
using Daldevel.Sessions;
using Daldevel.Sessions.Input;
using Daldevel.Sessions.Rendering;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp
{
    public class RdpSession : UpdateProcessSession, IScanCodeSession, IMouseSession
    {
        /// <summary>
        /// The caller's own settings object, not a copy: ConnectCore writes default Width and
        /// Height back into it.
        /// </summary>
        private readonly RdpSessionSettings settings;
        /// <summary>
        /// Native client handle returned by CreateInstance and passed to every NativeRdp call; it
        /// is also the key under which this session is registered in sessionByContext.
        /// </summary>
        private IntPtr context;

        /// <summary>
        /// Compared against scan codes after FixScanCode to follow the up and down state of the
        /// Windows and Alt keys.
        /// </summary>
        private const uint LWinScanCode = 0x5B;
        private const uint RWinScanCode = 0x5C;
        private const uint AltScanCode = 0x38;

        /* To avoid intercepting by mistake keys like alt-tab, we keep track of winkey down*/
        private bool winkeyDown = false;
        /// <summary>
        /// Like winkeyDown, set on an Alt press and cleared on its release whatever
        /// SendKeyboardShortcuts says; the flags only block input when that setting is false.
        /// </summary>
        private bool altKeyDown = false;

        /// <summary>
        /// Callback delegates live in static fields so they stay reachable for the garbage
        /// collector as long as native code may call them; being static, they are shared by all
        /// sessions and find their instance through the context argument.
        /// </summary>
        private static readonly NativeRdp.AuthenticateCallback authenticateCallback = new(AuthenticateCallback);
        private static readonly NativeRdp.AuthenticateCallback gatewayAuthenticateCallback = new(GatewayAuthenticateCallback);
        private static readonly NativeRdp.ClipboardUpdateCallback clipboardUpdateCallback = new(ClipboardUpdateCallback);
        private static readonly NativeRdp.DefaultCursorCallback defaultCursorCallback = new(DefaultCursorCallback);
        private static readonly NativeRdp.ErrorCallback errorCallback = new(ErrorCallback);
        private static readonly NativeRdp.FreeCursorCallback freeCursorCallback = new(FreeCursorCallback);
        private static readonly NativeRdp.NewCursorCallback newCursorCallback = new(NewCursorCallback);
        private static readonly NativeRdp.RegionUpdatedCallback regionUpdatedCallback = new(RegionUpdatedCallback);
        private static readonly NativeRdp.DesktopSizeChangedCallback desktopSizeChangedCallback = new(DesktopSizeChangedCallback);
        private static readonly NativeRdp.SetCursorCallback setCursorCallback = new(SetCursorCallback);
        private static readonly NativeRdp.VerifyCertificateCallback verifyCertificateCallback = new(VerifyCertificateCallback);
        private static readonly NativeRdp.VerifyX509CertificateCallback verifyX509CertificateCallback = new(VerifyX509CertificateCallback);
        private static readonly NativeRdp.ChannelReceivedDataCallback channelReceivedDataCallback = new(ChannelReceivedDataCallback);

        /// <summary>
        /// Routes native callbacks, which only receive the context pointer, to their session.
        /// Entries are added in ConnectCore and removed in UpdateProcessEnd; every access locks the
        /// dictionary itself.
        /// </summary>
        private static readonly Dictionary<IntPtr, RdpSession> sessionByContext = new Dictionary<IntPtr, RdpSession>();

        /// <summary>
        /// Returns false for a context that is not registered yet or was already removed, and each
        /// callback then returns its default (false, IntPtr.Zero or nothing) without raising
        /// events.
        /// </summary>
        private static bool TryGetSession(IntPtr context, out RdpSession session)
        {
            lock (sessionByContext)
                return sessionByContext.TryGetValue(context, out session);
        }

        public delegate void ChannelDataReceivedEventHandler(RdpSession session, string channelName, string data);
        /// <summary>
        /// Subscribers can replace the username, password and domain through the ref parameters;
        /// the returned bool goes back to the native side, and with no subscriber it is false.
        /// </summary>
        public delegate bool AuthenticationEventHandler(ref string username, ref string password, ref string domain);
        public delegate void DesktopSizeChangedEventHandler(int width, int height);
        public delegate void ErrorEventHandler(int code);
        public delegate void RdpSessionEventHandler(RdpSession session);
        public delegate void RegionUpdatedEventHandler(int x, int y, int width, int height);
        public delegate void ServerClipboardEventHandler(string text);
        /// <summary>
        /// Both certificate handlers return a bool that the callbacks pass back to native code
        /// unchanged; without a subscriber the answer is false.
        /// </summary>
        public delegate bool VerifyCertificateEventHandler(string subject, string issuer, string fingerprint);
        public delegate bool VerifyX509CertificateEventHandler(string data, string hostname, int port, uint flags);

        public event AuthenticationEventHandler OnAuthentication;
        public event ErrorEventHandler OnError;
        public event AuthenticationEventHandler OnGatewayAuthentication;
        public event ServerClipboardEventHandler OnServerClipboard;
        public event VerifyCertificateEventHandler OnVerifyCertificate;
        public event VerifyX509CertificateEventHandler OnVerifyX509Certificate;

        public override ISessionSettings Settings => this.settings;

        public RdpSession(IRenderer renderer, RdpSessionSettings settings) : base(renderer)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Clearing the events drops references to subscribers; a native callback that still finds
        /// this session in sessionByContext then sees no handler and returns false or does nothing.
        /// </summary>
        public override void Dispose()
        {
            this.OnAuthentication = null;
            this.OnError = null;
            this.OnGatewayAuthentication = null;
            this.OnServerClipboard = null;
            this.OnVerifyCertificate = null;
            this.OnVerifyX509Certificate = null;

            base.Dispose();
        }

        /// <summary>
        /// Creates and registers the native context, settles the desktop size, applies options and
        /// callbacks, then connects; IsConnected, which gates every input method, is true only when
        /// Connect returns a positive value.
        /// </summary>
        protected override bool ConnectCore(bool reconnecting)
        {
            this.context = NativeRdp.CreateInstance();
            // On this failure nothing has been registered yet, so there is nothing to undo.
            if (this.context == IntPtr.Zero)
            {
                this.Logger.Error("Failed to create RDP context", null);
                return false;
            }

            // Registered before RegisterCallbacks and Connect so that callbacks fired during
            // connection can already resolve this session. Dictionary.Add throws if the same
            // context pointer is already present.
            lock (sessionByContext)
                sessionByContext.Add(this.context, this);

            // Zero or negative sizes fall back to 1024 by 768, written into settings so
            // SetConnectionInfo later sends the same values; a width of 1920 with a height of 0
            // becomes 1920 by 768.
            if (this.settings.Width <= 0) 
                this.settings.Width = 1024;
            if (this.settings.Height <= 0)
                this.settings.Height = 768;

            // The renderer is resized before SetOptions, which hands Renderer.Buffer.Handle to the
            // native context as its initial buffer.
            this.Renderer.Resize(this.settings.Width, this.settings.Height);
            this.Renderer.Scaled = this.settings.SmartSizing;

            this.SetOptions();
            this.RegisterCallbacks();

            this.IsConnected = NativeRdp.Connect(this.context) > 0;
            return this.IsConnected;
        }

        /// <summary>
        /// Native teardown happens in UpdateProcessEnd, so nothing is done here.
        /// </summary>
        protected override void DisconnectCore(bool reconnecting)
        {

        }

        /// <summary>
        /// One iteration of the update loop: blocks until the native context signals, then
        /// processes pending events with the renderer's buffer handle; a negative result returns
        /// false.
        /// </summary>
        protected override bool UpdateProcessTick()
        {
            NativeRdp.WaitForSingleObject(this.context);
            var res = NativeRdp.CheckEventHandles(this.context, this.Renderer.Buffer.Handle);

            return res >= 0;
        }

        /// <summary>
        /// Reverses ConnectCore in order: callbacks are cleared before the context is disconnected,
        /// and the session leaves sessionByContext last, after which any callback for this context
        /// is ignored.
        /// </summary>
        protected override void UpdateProcessEnd()
        {
            this.UnregisterCallbacks();
            NativeRdp.Disconnect(this.context);
            lock (sessionByContext)
                sessionByContext.Remove(this.context);
        }

        /// <summary>
        /// Installs the shared static delegates on this context; each receives the context pointer
        /// back and resolves the session through TryGetSession. UnregisterCallbacks passes null for
        /// the same set.
        /// </summary>
        private void RegisterCallbacks()
        {
            NativeRdp.SetOnAuthenticate(this.context, authenticateCallback);
            NativeRdp.SetOnRegionUpdated(this.context, regionUpdatedCallback);
            NativeRdp.SetOnDesktopSizeChanged(this.context, desktopSizeChangedCallback);
            NativeRdp.SetOnClipboardUpdate(this.context, clipboardUpdateCallback);
            NativeRdp.SetOnGatewayAuthenticate(this.context, gatewayAuthenticateCallback);
            NativeRdp.SetOnChannelReceivedData(this.context, channelReceivedDataCallback);
            NativeRdp.SetOnVerifyCertificate(this.context, verifyCertificateCallback);
            NativeRdp.SetOnVerifyX509Certificate(this.context, verifyX509CertificateCallback);
            NativeRdp.SetOnError(this.context, errorCallback);
            NativeRdp.SetOnCursorNotifications(this.context, newCursorCallback, freeCursorCallback, setCursorCallback, defaultCursorCallback);
        }

        private void UnregisterCallbacks()
        {
            NativeRdp.SetOnAuthenticate(this.context, null);
            NativeRdp.SetOnRegionUpdated(this.context, null);
            NativeRdp.SetOnDesktopSizeChanged(this.context, null);
            NativeRdp.SetOnClipboardUpdate(this.context, null);
            NativeRdp.SetOnGatewayAuthenticate(this.context, null);
            NativeRdp.SetOnChannelReceivedData(this.context, null);
            NativeRdp.SetOnVerifyCertificate(this.context, null);
            NativeRdp.SetOnVerifyX509Certificate(this.context, null);
            NativeRdp.SetOnError(this.context, null);
            NativeRdp.SetOnCursorNotifications(this.context, null, null, null, null);
        }

        /// <summary>
        /// Gateway credentials go to OnGatewayAuthentication and server credentials to
        /// OnAuthentication; both hand the ref strings to the subscriber so its edits reach the
        /// native caller.
        /// </summary>
        private static bool GatewayAuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain)
        {
            if (!TryGetSession(context, out RdpSession session)) return false;
            return session.OnGatewayAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        }

        private static bool AuthenticateCallback(IntPtr context, ref string username, ref string password, ref string domain)
        {
            if (!TryGetSession(context, out RdpSession session)) return false;
            return session.OnAuthentication?.Invoke(ref username, ref password, ref domain) ?? false;
        }

        private static void ClipboardUpdateCallback(IntPtr context, IntPtr buffer, int length)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            // length - 1 characters are read, so a length of 6 yields a 5-character string;
            // PtrToStringAuto uses the platform's default character width.
            session.OnServerClipboard?.Invoke(Marshal.PtrToStringAuto(buffer, length - 1));
        }

        /// <summary>
        /// RdpSession itself does not declare IRdpCursorHandler, so cursor notifications act only
        /// when the runtime type of the session implements it; otherwise they are ignored.
        /// </summary>
        private static void DefaultCursorCallback(IntPtr context)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            (session as IRdpCursorHandler)?.SetDefaultCursor();
        }

        /// <summary>
        /// Returns whatever the handler gives for the freed cursor, or IntPtr.Zero when the session
        /// is unknown or has no cursor handler.
        /// </summary>
        private static IntPtr FreeCursorCallback(IntPtr context, uint id)
        {
            if (!TryGetSession(context, out RdpSession session)) return IntPtr.Zero;
            return (session as IRdpCursorHandler)?.FreeCursor(id) ?? IntPtr.Zero;
        }

        /// <summary>
        /// Position, size and hotspot are forwarded as received, together with the native image
        /// pointer.
        /// </summary>
        private static void NewCursorCallback(IntPtr context, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            (session as IRdpCursorHandler)?.RegisterNewCursor(id, data, x, y, w, h, hotX, hotY);
        }

        /// <summary>
        /// Looks up the session but answers IntPtr.Zero in every case.
        /// </summary>
        private static IntPtr DesktopSizeChangedCallback(IntPtr context, int width, int height)
        {
            if (!TryGetSession(context, out RdpSession session)) return IntPtr.Zero;
            return IntPtr.Zero;
        }

        private static void ChannelReceivedDataCallback(IntPtr context, string channelName, IntPtr buffer, uint size)
        {
            if (!TryGetSession(context, out RdpSession session)) return;

            // size is a byte count read as UTF-16, so 10 bytes become 5 characters.
            var data = Marshal.PtrToStringUni(buffer, (int)size / 2);
        }

        private static void SetCursorCallback(IntPtr context, uint id)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            (session as IRdpCursorHandler)?.SetCursor(id);
        }

        private static void ErrorCallback(IntPtr context, int code)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            session.OnError?.Invoke(code);
        }

        private static void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height)
        {
            if (!TryGetSession(context, out RdpSession session)) return;
            // Forwards the changed rectangle to the renderer unchanged.
            session.Renderer.UpdateRegion(x, y, width, height);
        }

        private static bool VerifyCertificateCallback(IntPtr context, string subject, string issuer, string fingerprint)
        {
            if (!TryGetSession(context, out RdpSession session)) return false;
            return session.OnVerifyCertificate?.Invoke(subject, issuer, fingerprint) ?? false;
        }

        private static bool VerifyX509CertificateCallback(IntPtr context, IntPtr data, int length, string hostname, int port, uint flags)
        {
            if (!TryGetSession(context, out RdpSession session)) return false;
            // The certificate data becomes a string of length characters before reaching the
            // handler along with host, port and flags.
            return session.OnVerifyX509Certificate?.Invoke(Marshal.PtrToStringAuto(data, length), hostname, port, flags) ?? false;
        }

        /// <summary>
        /// Pushes the settings into the native context; it must run after the renderer is resized
        /// and before Connect, which ConnectCore guarantees.
        /// </summary>
        private void SetOptions()
        {
            // Native paths are based on the user's Documents folder.
            NativeRdp.SetPaths(this.context, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            NativeRdp.SetConsoleMode(this.context, this.settings.ConsoleMode, this.settings.RestrictedAdminMode);
            NativeRdp.SetInitialBuffer(this.context, this.Renderer.Buffer.Handle);
            NativeRdp.SetRedirectClipboard(this.context, this.settings.RedirectClipboard);
            NativeRdp.SetScaleFactor(this.context, this.settings.DesktopScaleFactor, this.settings.DeviceScaleFactor);
            NativeRdp.SetSmartSizing(this.context, this.settings.SmartSizing);
            NativeRdp.SetKeyboardLayout(this.context, this.settings.KeyboardLayout);
            NativeRdp.SetRedirectAllDrives(this.context, this.settings.RedirectAllDrives);
            NativeRdp.SetRedirectHomeDrive(this.context, this.settings.RedirectHomeDrive);
            NativeRdp.SetRedirectSmartCards(this.context, this.settings.RedirectSmartDevices);
            NativeRdp.SetSecurityInfo(this.context, true, this.settings.NetworkLevelAuthentication);
            NativeRdp.SetRedirectAudio(this.context, this.settings.RedirectAudio ? 0 : 1, this.settings.RedirectCapture);

            // Null strings are sent as empty strings; Width and Height are already positive here,
            // so the uint casts keep their values.
            NativeRdp.SetConnectionInfo(this.context,
                this.settings.Hostname ?? string.Empty,
                this.settings.Username ?? string.Empty,
                this.settings.Password ?? string.Empty,
                this.settings.Domain ?? string.Empty,
                (uint)this.settings.Width,
                (uint)this.settings.Height,
                (uint)this.settings.ColorDepth,
                this.settings.Port,
                this.settings.CodecLevel);

            NativeRdp.SetPerformanceFlags(this.context,
                this.settings.DisableWallpaper,
                this.settings.AllowFontSmoothing,
                this.settings.AllowDesktopComposition,
                this.settings.BitmapCacheEnabled,
                this.settings.DisableFullWindowDrag,
                this.settings.DisableMenuAnims,
                this.settings.DisableThemes);

            // Load-balance and pre-connection data are sent only when they contain non-whitespace
            // text.
            if (!string.IsNullOrWhiteSpace(this.settings.LoadBalanceInfo))
                NativeRdp.SetLoadBalanceInfo(this.context, this.settings.LoadBalanceInfo);

            if (!string.IsNullOrWhiteSpace(this.settings.PreConnectionBlob))
                NativeRdp.SetHyperVInfo(this.context, this.settings.PreConnectionBlob);

            // Gateway settings are sent only with a non-empty hostname; a whitespace-only hostname
            // still passes this check, and the other gateway strings go through as given.
            if (!string.IsNullOrEmpty(this.settings.GatewayHostname))
            {
                NativeRdp.SetGatewaySettings(this.context,
                    this.settings.GatewayHostname,
                    this.settings.GatewayPort,
                    this.settings.GatewayUsername,
                    this.settings.GatewayPassword,
                    this.settings.GatewayDomain,
                    this.settings.GatewayBypassLocal,
                    this.settings.GatewayHttpTransport,
                    this.settings.GatewayRpcTransport);
            }

            // A null drive list means no extra drives; each entry is redirected by its Name and
            // Path.
            if (this.settings.RedirectedDrives != null)
            {
                foreach (var drive in this.settings.RedirectedDrives)
                    NativeRdp.RedirectDrive(this.context, drive.Name, drive.Path);
            }

            // Three virtual channels are requested through one comma-separated list of names.
            NativeRdp.CreateVirtualChannels(this.context, "RDMJump,RDMCmd,RDMLog");
        }

        /// <summary>
        /// Static: sets the native log output target independently of any session context.
        /// </summary>
        public static void SetLogPath(string path, string fileName)
        {
            NativeRdp.SetLogOutputFile(path, fileName);
        }

        /// <summary>
        /// Returns true only when the scan code was sent. With SendKeyboardShortcuts off, a Win or
        /// Alt press, and any key pressed while either is still held, returns false without
        /// sending.
        /// </summary>
        public bool HandleKeyDown(uint scanCode, bool extended)
        {
            if (!this.IsConnected) return false;

            (scanCode, extended) = FixScanCode(scanCode, extended);

            if (scanCode == LWinScanCode || scanCode == RWinScanCode)
                this.winkeyDown = true;
            if (scanCode == AltScanCode)
                this.altKeyDown = true;
            // Example with shortcuts off: Alt down sets altKeyDown and is not sent, a following
            // Tab down is not sent either, and keys go out again only after Alt is released.
            if (!this.settings.SendKeyboardShortcuts && (winkeyDown || altKeyDown))
                return false;
            

            NativeRdp.SendScanCode(this.context, this.GetKeyboardMask(true, extended), scanCode);
            return true;
        }

        /// <summary>
        /// Mirrors HandleKeyDown: the Win or Alt flag is cleared first, then the same block
        /// applies, so releasing Tab while Alt is still held is not sent.
        /// </summary>
        public bool HandleKeyUp(uint scanCode, bool extended)
        {
            if (!this.IsConnected) return false;

            (scanCode, extended) = FixScanCode(scanCode, extended);

            // publish becomes false only for a Win or Alt release with shortcuts off, so that
            // release never reaches the server, just like its press.
            var publish = true;

            if (scanCode == LWinScanCode || scanCode == RWinScanCode)
            {
                this.winkeyDown = false;
                publish = this.settings.SendKeyboardShortcuts;
            }

            if (scanCode == AltScanCode)
            {
                this.altKeyDown = false;
                publish = this.settings.SendKeyboardShortcuts;
            }

            if (!this.settings.SendKeyboardShortcuts && (winkeyDown || altKeyDown))
                return false;

            if (!publish)
                return false;

            NativeRdp.SendScanCode(this.context, this.GetKeyboardMask(false, extended), scanCode);
            return true;
        }

        /// <summary>
        /// Sends the text with its length in UTF-16 code units; does nothing before a connection.
        /// </summary>
        public void SendClipboard(string text)
        {
            if (!this.IsConnected) return;

            NativeRdp.SendClipboard(context, text, text.Length);
        }

        /// <summary>
        /// Sends one Unicode event per UTF-16 code unit, so a character outside the basic plane
        /// goes out as two events; a null string or no connection sends nothing.
        /// </summary>
        public void SendUnicode(string str)
        {
            if (!this.IsConnected) return;
            if (str == null) return;

            foreach (var chr in str)
                this.SendUnicode(chr);
        }

        /// <summary>
        /// Convert.ToInt32 yields the code unit value, so 'A' is sent as 65.
        /// </summary>
        public void SendUnicode(char chr)
        {
            if (!this.IsConnected) return;
            NativeRdp.SendUnicode(this.context, Convert.ToInt32(chr));
        }

        /// <summary>
        /// Only an extended 54 is rewritten, to a non-extended 42; a plain 54 and every other code
        /// pass through, and the Win and Alt checks see the rewritten value.
        /// </summary>
        private (uint, bool) FixScanCode(uint scanCode, bool extended) => scanCode switch
        {
            54 when extended => (42, false),
            _ => (scanCode, extended)
        };

        /// <summary>
        /// Combines the press or release flag with the extended flag when it is set.
        /// </summary>
        private int GetKeyboardMask(bool down, bool extended)
        {
            return (down ? NativeRdp.KBD_FLAGS_DOWN : NativeRdp.KBD_FLAGS_RELEASE) | (extended ? NativeRdp.KBD_FLAGS_EXTENDED : 0);
        }

        /// <summary>
        /// Each button event sends one cursor event whose flags come from the changed button alone;
        /// a press adds the down flag and a release sends the button flag without it.
        /// </summary>
        public void HandleMouseDown(int x, int y, MouseButton button, MouseButton buttons)
        {
            if (!this.IsConnected) return;
            NativeRdp.SendCursorEvent(this.context, x, y, this.GetMouseButtonMask(button, true));
        }

        public void HandleMouseMove(int x, int y, MouseButton buttons)
        {
            if (!this.IsConnected) return;
            // Moves send only the move flag, whatever buttons are held.
            NativeRdp.SendCursorEvent(this.context, x, y, NativeRdp.PTRFLAGS_MOVE);
        }

        public void HandleMouseUp(int x, int y, MouseButton button, MouseButton buttons)
        {
            if (!this.IsConnected) return;
            NativeRdp.SendCursorEvent(this.context, x, y, this.GetMouseButtonMask(button, false));
        }

        public void HandleMouseWheel(int x, int y, int delta, MouseButton buttons)
        {
            if (!this.IsConnected || delta == 0) return;
            // Only the sign of delta matters: any positive delta sends rotation 0x78 and any
            // negative one sets the negative flag with 0x88, so deltas of 1 and 360 produce the
            // same event; zero was rejected above.
            var mask = NativeRdp.PTRFLAGS_WHEEL | ((delta > 0 ? 0x78 : NativeRdp.PTRFLAGS_WHEEL_NEGATIVE | 0x88));
            NativeRdp.SendCursorEvent(this.context, x, y, mask);
        }

        /// <summary>
        /// Left, right and middle map to their pointer flags; any other button contributes no
        /// button bit, so only the down flag, or nothing, is sent.
        /// </summary>
        private int GetMouseButtonMask(MouseButton button, bool down) => (button switch
        {
            MouseButton.Left => NativeRdp.PTRFLAGS_LBUTTON,
            MouseButton.Right => NativeRdp.PTRFLAGS_RBUTTON,
            MouseButton.Middle => NativeRdp.PTRFLAGS_MBUTTON,
            _ => 0
        }) | (down ? NativeRdp.PTRFLAGS_DOWN : 0);

    }
}
