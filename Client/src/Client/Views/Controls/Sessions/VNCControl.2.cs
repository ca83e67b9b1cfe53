/*
 * Embeds a VNC session in a focusable widget and relays input, clipboard and display events
 * between GTK and the session. Setup must run first: it creates the SessionView and the session
 * with its callbacks and builds the configuration from the connection, prompting for credentials
 * when no password results. Connect then starts the session, and PerformAfterConnect sizes the
 * view, binds the renderer to the session's frame buffer, starts updates and joins the clipboard
 * listeners. Mouse events keep a running button bit mask, key events send GDK key values and track
 * held keys, and the ignoreClipboardUpdate flag stops server clipboard text from being echoed
 * back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using Gtk;

using Core;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Vnc;
using Client.Enums;
using Client.Windows;

namespace Client.Views.Controls.Sessions {

    public class VNCControl : EventBox {

        private const int DEFAULT_PORT = 5900;
        /// <summary>
        /// Bit in an INPUT's keyboard flags that marks a key release.
        /// </summary>
        private const uint KEYEVENTF_KEYUP = 0x0002;

        /// <summary>
        /// Set when server text is written to the local clipboard so the listener call that write
        /// triggers is skipped once.
        /// </summary>
        private bool ignoreClipboardUpdate;
        /// <summary>
        /// Bits of the buttons currently held, as sent with every pointer message.
        /// </summary>
        private int mouseMask;
        private IVNCSession session;
        private KeyboardHook keyboardHook;
        /// <summary>
        /// Indexed by GDK button number 1 to 5; index 0 is not used.
        /// </summary>
        private readonly bool[] mouseDowns = new bool[6];
        /// <summary>
        /// Mask sent when each GDK button 1 to 5 was pressed, so release clears the same bits.
        /// </summary>
        private readonly int[] buttonMasks = new int[6];
        /// <summary>
        /// Key values sent as pressed and not yet released; each press appends and a release
        /// removes one entry, so focus loss can release what remains.
        /// </summary>
        private readonly List<uint> keysPressed = new List<uint>();
        /// <summary>
        /// Last Connect result; int.MaxValue until Connect runs.
        /// </summary>
        private int status = int.MaxValue;

        public VNCControl() {

            // Scroll and motion events must be requested to reach the handlers, and CanFocus lets
            // the widget receive key events.
            this.AddEvents((int)(Gdk.EventMask.ScrollMask | Gdk.EventMask.PointerMotionMask));
            this.CanFocus = true;
        }

        public Enums.DisplayStyle DisplayStyle { get; private set; }

        public SessionView SessionView { get; private set; }

        /// <summary>
        /// False before Setup creates a session.
        /// </summary>
        public bool IsConnected => this.session?.IsRunning ?? false;

        public void Cancel() {

            this.session.Cancel();
        }

        /// <summary>
        /// Needs a prior Setup, as the session is only created there.
        /// </summary>
        public int Connect() {

            this.status = this.session.Connect();
            return this.status;
        }

        public void Disconnect() {

            ClipboardManager.Listeners -= this.ClipboardUpdated;
            this.session.Disconnect();
        }

        /// <summary>
        /// Each INPUT is a key press unless its flags carry KEYEVENTF_KEYUP; the Scan field is sent
        /// as the key value, with a newline (10) turned into the GDK Return key. Example: Flags
        /// 0x0002 with Scan 'a' sends 'a' released.
        /// </summary>
        public void DispatchInput(INPUT[] inputs) {

            foreach (INPUT input in inputs) {

                bool isKeyDown = (input.Data.Keyboard.Flags & KEYEVENTF_KEYUP) == 0;
                ushort key = input.Data.Keyboard.Scan;
                if (key == '\n') {
                    key = (ushort)Gdk.Key.Return;
                }

                this.session.SendKeyboardInput(key, isKeyDown);
            }
        }

        public Gdk.Pixbuf GetThumbnail(int width, int height) {

            return this.SessionView.Renderer.GetThumbnail(width, height);
        }

        /// <summary>
        /// Must follow a successful Connect, because the session size and memory buffer are read
        /// here; the clipboard listener added here is removed by Disconnect and OnDestroyed.
        /// </summary>
        public void PerformAfterConnect() {

            this.SessionView.SetSize(this.session.Width, this.session.Height);
            this.SessionView.Renderer.Initialize(this.session.MemoryBuffer, this.session.Width, this.session.Height);
            this.session.StartUpdateProcess();
            ClipboardManager.Listeners += this.ClipboardUpdated;
        }

        public void ResetSessionViewSize() {

            this.SessionView.SetSize(this.session.Width, this.session.Height);
        }

        public void SendCtrlAltDel() {

            // Presses Control, Alt and Delete, then releases them in reverse order.
            this.session.SendSpecialCommandKeyboardInput(new (uint, bool)[] {
                ((uint)Gdk.Key.Control_L, true),
                ((uint)Gdk.Key.Alt_L, true),
                ((uint)Gdk.Key.Delete, true),
                ((uint)Gdk.Key.Delete, false),
                ((uint)Gdk.Key.Alt_L, false),
                ((uint)Gdk.Key.Control_L, false)
            });
        }

        public bool Setup(Connection connection) {

            // The view and session are created anew on each call, with every callback wired before
            // the configuration is attached.
            this.DisplayStyle = connection.VNC.Scaled ? Enums.DisplayStyle.Scaled : Enums.DisplayStyle.Original;
            this.SessionView = new SessionView(RendererType.Cairo, this.DisplayStyle);
            this.session = new VNCSession {
                DesktopSizeChanged = this.DesktopSizeChanged,
                RegionUpdated = this.RegionUpdated,
                SelectDisplay = this.SelectDisplay,
                ServerClipboardChanged = this.ServerClipboardChanged,
                VerifyCertificate = this.VerifyCertificate
            };

            // A port of zero or less falls back to 5900; the password comes from MsPassword when
            // MsUser is set and from Password otherwise.
            VNCConfiguration configuration = new VNCConfiguration {
                Host = connection.VNC.Host,
                Port = connection.VNC.Port <= 0 ? DEFAULT_PORT : connection.VNC.Port,
                Username = DomainManager.GetUserFullName(connection.VNC.MsDomain, connection.VNC.MsUser),
                Password = StringUtils.ToSecureString(string.IsNullOrEmpty(connection.VNC.MsUser) ? connection.VNC.Password : connection.VNC.MsPassword),
                Encoding = this.GetEncoding(connection.VNC.PreferredEncoding),
                AuthenticationType = this.GetAuthenticationType(connection.VNC.AuthentificationType),
                DisableClipboard = connection.VNC.DisableClipboard,
                IsAppleRemoteDesktop = connection.ConnectionType == ConnectionType.AppleRemoteDesktop,
                ViewOnly = connection.VNC.ViewOnly,
                EmulateMiddleMouseButton = connection.VNC.EmulateThreeButton,
                InvertedMouseButtons = connection.VNC.SwapMouseButtons,
                CtrlKeyReplacement = (uint)connection.VNC.CtrlKeySymbol,
                AltKeyReplacement = (uint)connection.VNC.AltKeySymbol,
                ShiftKeyReplacement = (uint)connection.VNC.ShiftKeySymbol,
                WindowsKeyReplacement = (uint)connection.VNC.WindowskeySymbol,
                ProxyHostName = connection.VNC.ProxyHost,
                TrackMouseMovement = connection.VNC.TrackMouseMovement
            };

            this.keyboardHook = connection.KeyboardHook;

            // An empty password opens the credentials prompt; cancelling it returns false and
            // leaves the session without a configuration, and the using declaration disposes the
            // prompt when the block ends.
            if (configuration.Password.Length <= 0) {

                using VNCCredentialsPromptWindow prompt = new VNCCredentialsPromptWindow(connection);
                if (prompt.Run() == (int)ResponseType.Cancel) {
                    return false;
                }

                configuration.Username = DomainManager.GetUserFullName(prompt.Domain, prompt.Username);
                configuration.Password = StringUtils.ToSecureString(prompt.Password);
            }

            this.session.Configuration = configuration;
            return true;
        }

        /// <summary>
        /// Session callback for the server certificate: copies size bytes from native memory,
        /// validates them as an X.509 certificate at WarnMe level, and answers 0 to accept or -1 to
        /// reject, also -1 when any step throws.
        /// </summary>
        private int VerifyCertificate(IntPtr data, int size) {

            try {

                byte[] rawData = new byte[size];
                Marshal.Copy(data, rawData, 0, size);
                return CertificateManager.ValidateCertificate(new X509Certificate2(rawData), AuthentificationLevel.WarnMe) ? 0 : -1;
            }
            catch {
                return -1;
            }
        }

        protected override bool OnScrollEvent(Gdk.EventScroll evnt) {

            int mask = 0;
            if (evnt.Direction == Gdk.ScrollDirection.Down) {
                // VNC sends a scroll step as button 4 (up) or 5 (down) being pressed, followed by
                // its release; buttons still held stay in both masks.
                mask = this.GetMouseButtonMask(5);
            }
            else if (evnt.Direction == Gdk.ScrollDirection.Up) {
                mask = this.GetMouseButtonMask(4);
            }

            // Example: with the left button held (mask 1) a downward scroll sends 17 then 1; other
            // directions send the current mask twice.
            this.SendMouseInput(this.mouseMask | mask, evnt.X, evnt.Y);
            this.SendMouseInput(this.mouseMask, evnt.X, evnt.Y);
            return true;
        }

        protected override bool OnButtonPressEvent(Gdk.EventButton evnt) {

            // Grabs focus on click so later key events reach this widget.
            if (!this.HasFocus) {

                this.GrabFocus();
                this.HasFocus = true;
            }

            if (evnt.Button > 0 && evnt.Button < 6) {
                this.mouseDowns[evnt.Button] = true;
            }

            int mask = this.GetMouseButtonMask(evnt.Button);
            if (evnt.Button > 0 && evnt.Button < 6) {
                // Storing the mask chosen at press time lets release clear the same bits even when
                // emulation would now pick another.
                this.buttonMasks[evnt.Button] = mask;
            }
            this.mouseMask |= mask;
            this.SendMouseInput(this.mouseMask, evnt.X, evnt.Y);
            return true;
        }

        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt) {

            if (evnt.Button > 0 && evnt.Button < 6) {
                this.mouseDowns[evnt.Button] = false;
            }

            // Buttons outside 1 to 5 fall back to a fresh mask, which is 0 for them, so the held
            // bits stay as they are.
            int mask = evnt.Button > 0 && evnt.Button < 6 ? this.buttonMasks[evnt.Button] : this.GetMouseButtonMask(evnt.Button);
            this.mouseMask &= ~mask;
            this.SendMouseInput(this.mouseMask, evnt.X, evnt.Y);
            return true;
        }

        protected override void OnDestroyed() {

            base.OnDestroyed();
            ClipboardManager.Listeners -= this.ClipboardUpdated;
            this.session.Disconnect();
        }

        protected override bool OnEnterNotifyEvent(Gdk.EventCrossing evnt) {

            if (this.keyboardHook == KeyboardHook.OnTheRemoteComputer) {
                // While the pointer is inside and the hook option targets the remote computer, the
                // keyboard is grabbed so key events come to this window; leaving releases the
                // grab.
                this.Display.DefaultSeat.Grab(this.Window, Gdk.SeatCapabilities.Keyboard, true, null, null, null);
            }

            return base.OnEnterNotifyEvent(evnt);
        }

        protected override bool OnLeaveNotifyEvent(Gdk.EventCrossing evnt) {

            if (this.keyboardHook == KeyboardHook.OnTheRemoteComputer) {
                this.Display.DefaultSeat.Ungrab();
            }

            return base.OnLeaveNotifyEvent(evnt);
        }

        protected override bool OnFocusOutEvent(Gdk.EventFocus evnt) {

            // Releases every tracked key on the remote side so none stays held after focus moves
            // away; false lets default focus handling run.
            foreach (uint key in this.keysPressed) {
                this.session.SendKeyboardInput(key, false);
            }

            this.keysPressed.Clear();
            return false;
        }

        protected override bool OnKeyPressEvent(Gdk.EventKey evnt) {

            // Returning false when no session runs lets the key propagate to other handlers.
            if (this.session == null || !this.session.IsRunning) {
                return false;
            }

            uint key = evnt.KeyValue;
            this.session.SendKeyboardInput(key, true);
            this.keysPressed.Add(key);
            return true;
        }

        protected override bool OnKeyReleaseEvent(Gdk.EventKey evnt) {

            if (this.session == null || !this.session.IsRunning) {
                return false;
            }

            uint key = evnt.KeyValue;
            this.session.SendKeyboardInput(key, false);
            if (this.keysPressed.Contains(key)) {
                this.keysPressed.Remove(key);
            }
            return true;
        }

        protected override bool OnMotionNotifyEvent(Gdk.EventMotion evnt) {

            // Pointer motion is only forwarded when TrackMouseMovement is on; hovering then also
            // takes focus.
            if (!this.session.Configuration.TrackMouseMovement) {
                return false;
            }

            if (!this.IsFocus) {
                this.GrabFocus();
            }

            this.SendMouseInput(this.mouseMask, evnt.X, evnt.Y);
            return true;
        }

        protected override void OnShown() {

            base.OnShown();
            // The session view is added as the child when the widget is shown.
            this.Add(this.SessionView);
            this.ShowAll();
        }

        private void ClipboardUpdated(object sender, string text) {

            if (this.session == null || !this.session.IsRunning || this.session.Configuration.DisableClipboard) {
                return;
            }

            // Consumes the flag set by ServerClipboardChanged, so only the one local update caused
            // by the server is not sent back.
            if (this.ignoreClipboardUpdate) {

                this.ignoreClipboardUpdate = false;
                return;
            }

            this.session.SendClipboard(text);
        }

        private void DesktopSizeChanged(int newWidth, int newHeight) {

            // Runs on the UI thread through ThreadManager, rebinding the renderer to the session
            // buffer at the new size.
            ThreadManager.Invoke(() => {
                this.SessionView.Renderer?.Initialize(this.session.MemoryBuffer, newWidth, newHeight);
            }, false, false);
        }

        private VncAuthenticationType GetAuthenticationType(VNCAuthentificationType type) {

            // Types not listed map to plain Vnc.
            switch (type) {
                case VNCAuthentificationType.AppleDiffieHellman:
                    return VncAuthenticationType.AppleDiffieHellman;
                case VNCAuthentificationType.AppleKerberos:
                    return VncAuthenticationType.AppleKerberos;
                case VNCAuthentificationType.AppleDirectSrp:
                    return VncAuthenticationType.AppleDirectSrp;
                case VNCAuthentificationType.MsLogon2:
                    return VncAuthenticationType.MsLogonII;
                case VNCAuthentificationType.UltraVnc:
                    return VncAuthenticationType.Ultra;
                default:
                    return VncAuthenticationType.Vnc;
            }
        }

        /// <summary>
        /// Builds a string table for the display picker with one row per display, numbered from 1;
        /// example: index 0 becomes DisplayNo "1".
        /// </summary>
        private static DataTable GetDataTableDisplayInfos(ushort numOfDisplays, Display2[] displayInfos) {

            DataTable table = new DataTable();
            table.Columns.Add(new DataColumn("DisplayNo"));
            table.Columns.Add(new DataColumn("IsPrimary"));
            table.Columns.Add(new DataColumn("Height"));
            table.Columns.Add(new DataColumn("Width"));

            for (int i = 0; i < numOfDisplays; i++) {

                int displayNo = i + 1;
                bool isPrimary = displayInfos[i].IsPrimary;
                int width = displayInfos[i].Width;
                int height = displayInfos[i].Height;
                table.Rows.Add(new object[] { displayNo.ToString(), isPrimary.ToString(), height.ToString(), width.ToString() });
            }

            return table;
        }

        private VncEncoding GetEncoding(VNCEncoding encoding) {

            // Encodings not listed map to Hextile.
            switch (encoding) {
                case VNCEncoding.Raw:
                    return VncEncoding.Raw;
                case VNCEncoding.Tight:
                    return VncEncoding.Tight;
                case VNCEncoding.Zlib:
                    return VncEncoding.Zlib;
                case VNCEncoding.ZRLE:
                    return VncEncoding.Zrle;
                default:
                    return VncEncoding.Hextile;
            }
        }

        /// <summary>
        /// Maps a GDK button to a VNC button bit: 1, 2, 3 give 1, 2, 4 (with 2 and 3 swapped when
        /// InvertedMouseButtons is set), 4 and 5 give the scroll bits 8 and 16, and anything else
        /// gives 0. With middle-button emulation, left pressed while right is held, or right while
        /// left is held, gives 2: right down sends 4, then left sends 2, so the held mask is 6.
        /// </summary>
        private byte GetMouseButtonMask(uint button) {

            int mask = 0;
            switch (button) {
                case 1:
                    mask = 1;
                    if (this.session.Configuration.EmulateMiddleMouseButton && this.mouseDowns[3]) {
                        mask = 2;
                    }
                    break;
                case 2:
                    mask = this.session.Configuration.InvertedMouseButtons ? 4 : 2;
                    break;
                case 3:
                    mask = this.session.Configuration.InvertedMouseButtons ? 2 : 4;
                    if (this.session.Configuration.EmulateMiddleMouseButton && this.mouseDowns[1]) {
                        mask = 2;
                    }
                    break;
                case 4:
                    mask = 8;
                    break;
                case 5:
                    mask = 16;
                    break;
            }

            return (byte)mask;
        }

        private void RegionUpdated(int x, int y, int width, int height) {

            this.SessionView.Renderer.RegionUpdated(new Gdk.Rectangle(x, y, width, height));
        }

        /// <summary>
        /// Drops input while no session runs; widget coordinates are truncated to integers and
        /// passed through SessionView.ScaleInput to get session coordinates.
        /// </summary>
        private void SendMouseInput(int mask, double x, double y) {

            if (this.session == null || !this.session.IsRunning) {
                return;
            }

            (int scaledX, int scaledY) = this.SessionView.ScaleInput((int)x, (int)y);
            this.session.SendMouseInput(mask, scaledX, scaledY);
        }

        /// <summary>
        /// Session callback that returns the index of the display to show, or 0 when the server
        /// reports none.
        /// </summary>
        private int SelectDisplay(DisplayInfo2 displays, int currentDisplayIndex) {

            int displayIndex = -1;
            ushort numberOfDisplays = displays.numberOfDisplays;
            if (numberOfDisplays == 0) {
                return 0;
            }

            VNCSelectDisplayMode displayMode = this.session.Configuration.DisplayMode;
            // Default defers to the application-wide option.
            if (displayMode == VNCSelectDisplayMode.Default) {
                displayMode = Kernel.OptionService.DefaultVNCSelectDisplayMode;
            }

            switch (displayMode) {
                case VNCSelectDisplayMode.Specific:
                    // An out-of-range configured index leaves -1, which falls through to the
                    // primary search below.
                    if (this.session.Configuration.SelectDisplayIndex < numberOfDisplays) {
                        displayIndex = this.session.Configuration.SelectDisplayIndex;
                    }
                    break;
                case VNCSelectDisplayMode.Prompt:
                    // Reuses a valid current index and takes the only display without asking;
                    // otherwise the user picks through a dialog run via ThreadManager.
                    if (currentDisplayIndex != -1 && currentDisplayIndex < numberOfDisplays) {
                        displayIndex = currentDisplayIndex;
                    }
                    else if (numberOfDisplays == 1) {
                        displayIndex = 0;
                    }
                    else {
                        DataTable dataTable = GetDataTableDisplayInfos(numberOfDisplays, displays.displays);
                        ThreadManager.Invoke(() => {
                            displayIndex = Kernel.UIService.ShowSelectScreenDisplay(dataTable);
                        }, false, false);
                    }
                    break;
            }

            // Without a choice the first primary display is used; if none is primary the result
            // stays -1. Example: three displays, Specific index 5, display 1 primary gives 1.
            if (displayIndex == -1) {

                for (int i = 0; i < numberOfDisplays; i++) {

                    if (displays.displays[i].IsPrimary) {
                        displayIndex = i;
                        break;
                    }
                }
            }

            return displayIndex;
        }

        private void ServerClipboardChanged(string text) {

            if (this.session == null || this.session.Configuration.DisableClipboard) {
                return;
            }

            // The flag is set before writing, so the listener call this write triggers is not sent
            // back to the server.
            this.ignoreClipboardUpdate = true;
            ClipboardManager.SetText(text, ClipboardManager.Selection.Clipboard);
        }
    }
}
