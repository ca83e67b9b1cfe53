/*
 * Hosts a VNC session inside a GTK event box. Setup builds the session, its configuration and a
 * SessionView renderer from a Connection; Connect opens the session; PerformAfterConnect sizes the
 * view, binds the renderer to the session's frame buffer and starts updates. GTK mouse, scroll and
 * key events are turned into session input, while the session calls back into this control for
 * resized desktops, updated regions, display choice, server clipboard text and certificate checks.
 * Button state lives in mouseMask, mouseDowns and buttonMasks, and pressed keys in keysPressed.
 * Methods such as Connect and Disconnect call session directly, so Setup has to run first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Core;
using Client.Windows;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Vnc;
using Gdk;
using Gtk;
using MouseButton = Daldevel.NativeSessions.MouseButton;
using Client.Utils;
using Client.Enums;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;

namespace Client.Views.Controls.Sessions
{
    public class VNCControl : EventBox
    {
        protected const int DEFAULT_PORT = 5900;

        private bool ignoreClipboardUpdate;
        private int status = int.MaxValue;
        /// <summary>
        /// Bits of the buttons currently held; every pointer event sends this mask, presses set
        /// bits and releases clear them.
        /// </summary>
        protected int mouseMask;
        private KeyboardHook keyboardHook;

        /// <summary>
        /// Indexed by GUI button code and written only for codes from Left to ScrollDown.
        /// GetMouseButtonMask reads it to tell whether the opposite button is held for
        /// middle-button emulation.
        /// </summary>
        private readonly bool[] mouseDowns = new bool[5];
        /// <summary>
        /// Mask sent when each GUI button code was pressed, so release clears the same bits.
        /// </summary>
        private readonly int[] buttonMasks = new int[6];
        private readonly List<uint> keysPressed = [];

        public VNCControl()
        {
            // Pointer motion and scroll events are requested so the motion and scroll handlers
            // receive them. CanFocus lets the widget take keyboard focus for the key handlers.
            AddEvents((int)(EventMask.PointerMotionMask | EventMask.ScrollMask));
            CanFocus = true;
        }

        public virtual ConnectionEngine Engine { get; private set; }
        
        public DisplayStyle DisplayStyle { get; private set; }

        public SessionView SessionView { get; private set; }

        /// <summary>
        /// False before Setup, since session is still null then.
        /// </summary>
        public bool IsConnected => session?.IsRunning ?? false;

        internal IVNCSession session { get; set; }

        public void Cancel()
        {
            session.Cancel();
        }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
        }

        public int Connect()
        {
            return session.Connect();
        }

        public void Disconnect()
        {
            // The listener is removed before disconnecting, so local clipboard changes stop being
            // forwarded; PerformAfterConnect is where it is added.
            ClipboardManager.Listeners -= ClipboardUpdated;
            session.Disconnect();
        }

        public void DispatchInput(INPUT[] inputs)
        {
            foreach (var input in inputs)
            {
                // A key counts as pressed unless KEYUP is set in its flags, and the scan field is
                // sent as the key value.
                var isKey = (input.Data.Keyboard.Flags & KeyboardFlag.KEYUP) == 0;
                var key = input.Data.Keyboard.Scan;

                // Only 0x0A is remapped, to 0xff0d; every other code is passed through unchanged.
                if (key == 0x0A)
                    key = 0xff0d;
                
                session.SendKeyboardInput(key, isKey);
            }
        }

        public Gdk.Pixbuf GetThumbnail(int width, int height)
        {
            return SessionView.Renderer.GetThumbnail(width, height);
        }

        public virtual void LoadEngine(ConnectionEngine loadEngine)
        {
            Engine = loadEngine;
        }

        public void PerformAfterConnect()
        {
            // Order matters here: the view is sized and the renderer is bound to the session's
            // buffer before updates start, so region callbacks find an initialised renderer.
            SessionView.SetSize(session.Width, session.Height);
            SessionView.Renderer.Initialize(session.MemoryBuffer, session.Width, session.Height);

            session.StartUpdateProcess();

            ClipboardManager.Listeners += ClipboardUpdated;
        }

        public void ResetSessionViewSize()
        {
            SessionView.SetSize(session.Width, session.Height);
        }

        public void SendCtrlAltDel()
        {
            // Three key-down events are followed by the matching key-ups in reverse order, all
            // sent as one special command.
            session.SendSpecialCommandKeyboardInput(
            [
                (0xffe3, true), (0xffe9, true), (0xffff, true),
                (0xffff, false), (0xffe9, false), (0xffe3, false)
            ]);
        }

        public virtual bool Setup(ConnectionEngine engine, Connection connection)
        {
            LoadEngine(engine);

            DisplayStyle = connection.VNC.Scaled ? DisplayStyle.Scale : DisplayStyle.Scrollbar;
            SessionView = new SessionView(RendererType.Cairo, DisplayStyle);

            // The session's callbacks are wired to this control's private handlers before any
            // connection is made.
            session = new VNCSession
            {
                DesktopSizeChanged = DesktopSizeChanged,
                RegionUpdated = RegionUpdated,
                SelectDisplay = SelectDisplay,
                ServerClipboardChanged = ServerClipboardChanged,
                VerifyCertificate = VerifyCertificate
            };

            var (hostname, port) = GetHostnamePort(connection);
            var (username, password) = GetCredentials(connection);

            // Null credentials from GetCredentials become empty strings, and the password is
            // handed over as a SecureString.
            var configuration = new VNCConfiguration()
            {
                Host = hostname,
                Port = port,

                Username = username ?? string.Empty,
                Password = (password ?? string.Empty).ToSecureString(),

                Encoding = GetEncoding(connection.VNC.PreferredEncoding),
                DisableClipboard = connection.VNC.DisableClipboard,
                IsAppleRemoteDesktop = connection.ConnectionType == ConnectionType.AppleRemoteDesktop,
                ViewOnly = connection.VNC.ViewOnly,
                EmulateMiddleMouseButton = connection.VNC.EmulateThreeButton,
                InvertedMouseButtons = connection.VNC.SwapMouseButtons,

                CtrlKeyReplacement = (uint) connection.VNC.CtrlKeySymbol,
                AltKeyReplacement = (uint) connection.VNC.AltKeySymbol,
                ShiftKeyReplacement = (uint) connection.VNC.ShiftKeySymbol,
                WindowsKeyReplacement = (uint) connection.VNC.WindowskeySymbol,

                ProxyHostName = connection.VNC.ProxyHost,
                TrackMouseMovement = connection.VNC.TrackMouseMovement,
                PreConnectionBlob = connection.VNC.PreConnectionBlob
            };

            // Subclasses can adjust or replace the configuration through ApplySettings before it
            // is assigned to the session.
            ApplySettings(connection, ref configuration);

            // The hook mode is kept for the enter and leave handlers, which grab the keyboard only
            // in OnlyWhenFocus mode.
            keyboardHook = connection.KeyboardHook;

            session.Configuration = configuration;

            return true;
        }

        protected virtual void ApplySettings(Connection connection, ref VNCConfiguration configuration)
        {
        }

        protected virtual (string Hostname, int Port) GetHostnamePort(Connection connection)
        {
            string hostname = ConnectionBusinessHelper.TrimPort(connection.VNC.Host);
            // Example: when ExtractPort returns the -1 default, the connection's Port is used, and
            // a Port of 0 ends up as DEFAULT_PORT 5900.
            int port = ConnectionBusinessHelper.ExtractPort(connection.VNC.Host, -1);

            if (port == -1)
            {
                port = connection.VNC.Port;
            }

            return (hostname, port > 0 ? port : DEFAULT_PORT);
        }

        protected virtual (string Username, string Password) GetCredentials(Connection connection)
        {
            string username = null;
            string password = null;

            // Domain credentials take precedence. With MsUser set, the name is combined with
            // MsDomain and MsPassword is used; otherwise only the plain password is taken and
            // username stays null.
            if (!string.IsNullOrEmpty(connection.VNC.MsUser))
            {
                username = DomainManager.GetUserFullName(connection.VNC.MsDomain, connection.VNC.MsUser);
                password = connection.VNC.MsPassword;
            }
            else if (!string.IsNullOrEmpty(connection.VNC.Password))
            {
                password = connection.VNC.Password;
            }

            // A null password gives -1 and an empty one gives 0, so both open the prompt. A
            // cancelled prompt returns whatever was gathered before it.
            if ((password?.Length ?? -1) <= 0)
            {
                using var promptWindow = new VNCCredentialsPromptWindow(connection);

                if (promptWindow.Run() == (int)ResponseType.Cancel)
                {
                    return (username, password);
                }

                username = DomainManager.GetUserFullName(promptWindow.Domain, promptWindow.Username);
                password = promptWindow.Password;
            }

            return (username, password);
        }

        #region Event Handlers

        #region Mouse

        /// <summary>
        /// Each wheel step is sent as a press followed at once by its release; buttons still held
        /// stay in both masks. A direction other than up or down sends only the held buttons.
        /// </summary>
        protected override bool OnScrollEvent(EventScroll evnt)
        {
            var buttonMask = 0;

            if (evnt.Direction == ScrollDirection.Down)
            {
                buttonMask = GetMouseButtonMask((uint)GuiToMouseButtonCodes.ScrollDown);
            }
            else if (evnt.Direction == ScrollDirection.Up)
            {
                buttonMask = GetMouseButtonMask((uint)GuiToMouseButtonCodes.ScrollUp);
            }

            SendMouseInput(mouseMask | buttonMask, evnt.X, evnt.Y);
            SendMouseInput(mouseMask, evnt.X, evnt.Y);

            return true;
        }

        protected override bool OnButtonPressEvent(EventButton evnt)
        {
            // Clicking gives the widget keyboard focus, so following key events reach this
            // control.
            if (!HasFocus)
            {
                GrabFocus();
                HasFocus = true;
            }

            if (evnt.Button >= (uint)GuiToMouseButtonCodes.Left && evnt.Button <= (uint)GuiToMouseButtonCodes.ScrollDown)
            {
                mouseDowns[evnt.Button] = true;
            }

            // Codes not handled by the switch in GetMouseButtonMask get mask 0 and leave mouseMask
            // unchanged.
            var buttonMask = GetMouseButtonMask(evnt.Button);

            // Example: with middle-button emulation on, pressing Left while Right is held stores
            // the middle-button mask for Left. If Right is released first, Left's release still
            // clears the middle bit rather than ActionButton1.
            if (evnt.Button < buttonMasks.Length)
            {
                buttonMasks[evnt.Button] = buttonMask;
            }

            mouseMask |= buttonMask;

            SendMouseInput(mouseMask, evnt.X, evnt.Y);

            return true;
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            if (evnt.Button >= (uint)GuiToMouseButtonCodes.Left && evnt.Button <= (uint)GuiToMouseButtonCodes.ScrollDown)
            {
                mouseDowns[evnt.Button] = false;
            }

            // Codes beyond the array length fall back to computing the mask from the current
            // state.
            var buttonMask = evnt.Button < buttonMasks.Length ? buttonMasks[evnt.Button] : GetMouseButtonMask(evnt.Button);

            // Clears only the bit this button set when pressed; other held buttons stay set.
            mouseMask &= ~buttonMask;

            SendMouseInput(mouseMask, evnt.X, evnt.Y);

            return true;
        }

        protected override void OnDestroyed()
        {
            // When the widget is destroyed, the clipboard listener is removed and the session is
            // ended, as Disconnect does.
            base.OnDestroyed();
            ClipboardManager.Listeners -= ClipboardUpdated;
            session.Disconnect();
        }
        #endregion

        #region Enter/Leave

        protected override bool OnEnterNotifyEvent(EventCrossing evnt)
        {
            // In OnlyWhenFocus mode the keyboard is grabbed for this window while the pointer is
            // inside, and the grab is released on leave.
            if (keyboardHook == KeyboardHook.OnlyWhenFocus)
            {
                Display.DefaultSeat.Grab(Window, SeatCapabilities.Keyboard, true, null, null, null);
            }
            return base.OnEnterNotifyEvent(evnt);
        }

        protected override bool OnLeaveNotifyEvent(EventCrossing evnt)
        {
            if (keyboardHook == KeyboardHook.OnlyWhenFocus)
            {
                Display.DefaultSeat.Ungrab();
            }
            
            return base.OnLeaveNotifyEvent(evnt);
        }
        
        protected override bool OnFocusOutEvent(EventFocus evnt)
        {
            // Every key still tracked gets a key-up, so the server is not left holding keys after
            // focus moves away. Returning false lets GTK's own focus-out handling continue.
            foreach (var key in keysPressed)
                session.SendKeyboardInput(key, false);
            
            keysPressed.Clear();
            
            return false;
        }
        #endregion

        #region Keyboard

        protected override bool OnKeyPressEvent(EventKey evnt)
        {
            // Returning false while no session runs leaves the key to GTK's normal handling.
            if (session?.IsRunning != true)
            {
                return false;
            }

            // The GDK key value is sent as it is, without translation.
            uint lookupKey = evnt.KeyValue;

            session.SendKeyboardInput(lookupKey, true);

            // we track pressed keys so that we can send 'up' events for any hanging 'down' events
            keysPressed.Add(lookupKey);

            return true;
        }

        protected override bool OnKeyReleaseEvent(EventKey evnt)
        {
            if (session?.IsRunning != true)
            {
                return false;
            }

            uint lookupKey = evnt.KeyValue;

            session.SendKeyboardInput(lookupKey, false);

            // if the key was pressed we remove it from our tracking list
            if (keysPressed.Contains(lookupKey))
                keysPressed.Remove(lookupKey);

            return true;
        }

        #endregion

        protected override bool OnMotionNotifyEvent(EventMotion evnt)
        {
            // With movement tracking off, plain motion is not forwarded; presses, releases and
            // scrolls still send the pointer position.
            if (!session.Configuration.TrackMouseMovement)
            {
                return false;
            }

            // Motion over the view takes keyboard focus when the widget does not have it.
            if (!IsFocus)
            {
                GrabFocus();
            }

            // The current mouseMask is sent, so held buttons stay pressed during drags.
            SendMouseInput(mouseMask, evnt.X, evnt.Y);

            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();

            // The SessionView is added when the control is shown, so Setup must have created it by
            // then.
            Add(SessionView);
            ShowAll();
        }

        #endregion

        protected void SendMouseInput(int mask, double x, double y)
        {
            if (session?.IsRunning != true)
            {
                return;
            }

            // Widget coordinates are truncated to integers and mapped by the view to desktop
            // coordinates, which differ when the view is scaled.
            var (scaleX, scaleY) = SessionView.ScaleInput((int)x, (int)y);
            
            session.SendMouseInput(mask, scaleX, scaleY);
        }

        private void ClipboardUpdated(object sender, string text)
        {
            if (session?.IsRunning != true || session.Configuration.DisableClipboard)
            {
                return;
            }

            // A single notification is skipped after server text arrives and the flag is cleared,
            // so the next local change is sent again.
            if (this.ignoreClipboardUpdate)
            {
                this.ignoreClipboardUpdate = false;
                return;
            }

            session.SendClipboard(text);
        }

        private static DataTable GetDataTableDisplayInfos(ushort numOfDisplays, Display2[] displayInfos)
        {
            var table = new DataTable();

            table.Columns.Add(new DataColumn("DisplayNo"));
            table.Columns.Add(new DataColumn("IsPrimary"));
            table.Columns.Add(new DataColumn("Height"));
            table.Columns.Add(new DataColumn("Width"));

            // DisplayNo starts at 1 for the user. Values are stored as strings in column order,
            // height before width, and numOfDisplays must not exceed the length of displayInfos.
            for (int i = 0; i < numOfDisplays; i++)
            {
                var displayNo = i + 1;
                var isPrimary = displayInfos[i].IsPrimary;
                var width = displayInfos[i].Width;
                var height = displayInfos[i].Height;

                table.Rows.Add(displayNo.ToString(), isPrimary.ToString(), height.ToString(), width.ToString());
            }

            return table;
        }

        private static VncEncoding GetEncoding(VNCEncoding encoding)
        {
            // Any encoding without its own arm maps to HexTile.
            return encoding switch
            {
                VNCEncoding.Raw => VncEncoding.Raw,
                VNCEncoding.Tight => VncEncoding.Tight,
                VNCEncoding.Zlib => VncEncoding.Zlib,
                VNCEncoding.Zrle => VncEncoding.ZRLE,

                _ => VncEncoding.HexTile
            };
        }

        /// <summary>
        /// Turns a GUI button code into the session's button bit, applying swapped buttons and
        /// middle-button emulation; codes outside the switch give 0.
        /// </summary>
        private byte GetMouseButtonMask(uint button)
        {
            var mask = 0;

            switch (button)
            {
                case (uint)GuiToMouseButtonCodes.Left:
                    mask = (int)MouseButton.ActionButton1;

                    // With emulation on, Left pressed while Right is held becomes the middle
                    // button; the Right case mirrors this. The press handler sets mouseDowns
                    // before calling here.
                    if (session.Configuration.EmulateMiddleMouseButton && mouseDowns[(uint)GuiToMouseButtonCodes.Right])
                        mask = (int)MouseButton.MiddleButton;
                    break;

                case (uint)GuiToMouseButtonCodes.Middle:
                    // Swapping exchanges only the middle and right buttons; the left button is
                    // never affected.
                    mask = session.Configuration.InvertedMouseButtons
                               ? (int)MouseButton.ActionButton2
                               : (int)MouseButton.MiddleButton;
                    break;

                case (uint)GuiToMouseButtonCodes.Right:
                    mask = session.Configuration.InvertedMouseButtons
                               ? (int)MouseButton.MiddleButton
                               : (int)MouseButton.ActionButton2;

                    if (session.Configuration.EmulateMiddleMouseButton && mouseDowns[(uint)GuiToMouseButtonCodes.Left])
                        mask = (int)MouseButton.MiddleButton;
                    break;

                case (uint)GuiToMouseButtonCodes.ScrollUp:
                    mask = (int)MouseButton.WheelScrollUp;
                    break;

                case (uint)GuiToMouseButtonCodes.ScrollDown:
                    mask = (int)MouseButton.WheelScrollDown;
                    break;
            }

            return (byte)mask;
        }

        private void DesktopSizeChanged(int newWidth, int newHeight)
        {
            // This is a session callback, so the renderer is re-initialised on the UI thread with
            // the session's buffer at the new size.
            ThreadManager.Invoke(() =>
            {
                SessionView.Renderer?.Initialize(session.MemoryBuffer, newWidth, newHeight);
            });
        }

        private int VerifyCertificate(IntPtr data, int size, IntPtr hostname, ushort port, uint flags)
        {
            try
            {
                // The certificate bytes and hostname are copied out of native memory before
                // parsing; a null hostname pointer becomes an empty string.
                byte[] certBytes = new byte[size];
                Marshal.Copy(data, certBytes, 0, size);

                string certHostname = hostname != IntPtr.Zero ? Marshal.PtrToStringUTF8(hostname) : "";

                var certificate = X509CertificateLoader.LoadCertificate(certBytes);
                CertificateHelper.ResolveHostname(ref certHostname, session, certificate);

                // Trusted when the certificate validates and matches the hostname, or when the
                // current user's personal store holds the same thumbprint matching that hostname.
                // Any exception leads to ignore.
                var isValidated = CertificateManager.ValidateCertificate(certificate) && certificate.MatchesHostname(certHostname, true, true);

                // check the user certificate store to see if previously added
                var isUserCert = CertificateManager.FindCertificate(certificate.Thumbprint, StoreName.My, StoreLocation.CurrentUser)?.MatchesHostname(certHostname, true, true) ?? false;

                // A validated certificate is recorded against the hostname unless that pair is
                // already stored.
                if (isValidated && !CertificateManager.FindCertificateHostPair(certHostname, certificate))
                {
                    CertificateManager.AddHostCertificatePair(certHostname, certificate);
                }

                // return 0: trust, -1 : ignore
                return isValidated || isUserCert ? 0 : -1;
            }
            catch
            {
                return -1;
            }
        }

        private void RegionUpdated(int x, int y, int width, int height)
        {
            SessionView.Renderer.RegionUpdated(new Gdk.Rectangle(x, y, width, height));
        }

        private int SelectDisplay(DisplayInfo2 displays, int currentDisplayIndex)
        {
            // -1 means no choice has been made yet, which sends the method to the primary-display
            // search at the end.
            int displayIndex = -1;
            ushort numberOfDisplays = displays.numberOfDisplays;

            // With no display information, index 0 is returned.
            if (numberOfDisplays == 0)
            {
                return 0;
            }

            var displayMode = session.Configuration.DisplayMode;
            
            // Default defers to the application-wide setting.
            if (displayMode == VNCSelectDisplayMode.Default)
            {
                displayMode = OptionService.DefaultVNCSelectDisplayMode;
            }
            
            switch (displayMode)
            {
                case VNCSelectDisplayMode.UseSpecificScreen:
                    // Example: SelectDisplayIndex 2 with 2 displays is out of range, so the index
                    // stays -1 and the primary display is chosen.
                    if (session.Configuration.SelectDisplayIndex < numberOfDisplays)
                    {
                        displayIndex = session.Configuration.SelectDisplayIndex;
                    }
                    break;

                case VNCSelectDisplayMode.AlwaysPromptSelection:
                    // The current display is reused when it is valid, a single display skips the
                    // prompt, and otherwise the user is asked on the UI thread with the answer
                    // stored in the captured displayIndex.
                    if (currentDisplayIndex != -1 && currentDisplayIndex < numberOfDisplays)
                    {
                        displayIndex = currentDisplayIndex;
                    }
                    else if (numberOfDisplays == 1)
                    {
                        displayIndex = 0;
                    }
                    else
                    {
                        var displaySource = GetDataTableDisplayInfos(numberOfDisplays, displays.displays);

                        ThreadManager.Invoke(() =>
                        {
                            displayIndex = UIService.ShowSelectScreenDisplay(displaySource);
                        });
                    }
                    break;
            }

            // Use default display
            if (displayIndex == -1)
            {
                // Modes without their own arm also reach this search. When no display is flagged
                // primary, the method returns -1.
                for (int i = 0; i < numberOfDisplays; i++)
                {
                    if (displays.displays[i].IsPrimary)
                    {
                        displayIndex = i;
                        break;
                    }
                }
            }

            return displayIndex;
        }

        private void ServerClipboardChanged(string text)
        {
            // Unlike ClipboardUpdated, this checks only that a session exists, not that it is
            // running.
            if (session == null || session.Configuration.DisableClipboard)
            {
                return;
            }

            // The flag is set before SetText so the local notification that the write may raise is
            // ignored rather than sent back to the server.
            ignoreClipboardUpdate = true;
            ClipboardManager.SetText(text, ClipboardManager.Selection.Clipboard);
        }
    }
}
