/*
 * Embeds a remote desktop session in an AppKit view. Setup turns a VNCConnectionInformation into
 * connection fields, Connect creates and connects the native VNClient handle on a
 * BackgroundWorker, and on success SetupView attaches the renderer while a ReadData thread reads
 * frames into the renderer's memory buffer until the connection drops or Disconnecting clears
 * m_connected. Native callbacks for display info, region updates, display size changes,
 * certificates and clipboard find their view through the static m_clients map, keyed by client
 * handle. Keyboard, modifier, mouse and wheel events become keysyms and pointer masks, with window
 * points mapped to remote pixels for either a scaled, centered renderer or an unscaled one inside
 * a scroll view. SetRendererView and Setup must run before Connect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Timers;
using CoreGraphics;
using Daldevel.NativeHelper;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Foundation;
using AppKit;
using Daldevel.Resources;
using Security;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using static Extensions;
using System.IO;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Client.Controls;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedARDView : RDMBaseView
    {
        /// <summary>
        /// Passed to ViewSetConnectionType in ARDConnect: this value when
        /// m_vncInfo.IsAppleRemoteDesktop is set, DefaultConnectionType otherwise.
        /// </summary>
        const byte ArdConnectionType = 2;
        const byte DefaultConnectionType = 1;
        /// <summary>
        /// Button values used by ConvertMouseButton to build the pointer byte sent with
        /// PostMouseEvent; the right button uses VproRightButtonMask instead of RightButtonMask on
        /// Vpro connections.
        /// </summary>
        const uint RightButtonMask = 4u;
        const uint VproRightButtonMask = 3u;
        const uint LeftButtonMask = 1u;
        const uint MiddleButtonMask = 2u;

        /// <summary>
        /// Maps each native client handle to the view that owns it, so the native callbacks can
        /// reach the right view's state. Entries are added in ARDConnect just before InitConnect
        /// and removed on connect failure or in Disconnecting.
        /// </summary>
        static readonly Dictionary<IntPtr, EmbeddedARDView> m_clients = new Dictionary<IntPtr, EmbeddedARDView>();

        /// <summary>
        /// Returns the view registered for a native handle, or null if it was never added or has
        /// been removed. The lock is needed because callbacks run on native or worker threads while
        /// the UI thread adds and removes entries.
        /// </summary>
        static EmbeddedARDView FindClient(IntPtr hInstance)
        {
            lock (m_clients)
            {
                EmbeddedARDView embedded;
                return m_clients.TryGetValue(hInstance, out embedded) ? embedded : null;
            }
        }

        /// <summary>
        /// Runs ARDConnect off the UI thread; its WorkerSupportsCancellation flag also records
        /// whether the 15 second watchdog and cancellation apply to this connection.
        /// </summary>
        BackgroundWorker m_connectThread;
        /// <summary>
        /// Set by the first non-Tab key pressed while the Super key is held, so that releasing
        /// Super does not also send a lone Super tap.
        /// </summary>
        bool m_launchedTab;
        /// <summary>
        /// True while a modifier mapped to the Super keysym is held locally; the Super press is
        /// withheld from the server until another key needs it.
        /// </summary>
        bool m_specialKeyDown;
        Timer m_watchTimer;
        /// <summary>
        /// Last display list accepted by DisplayInfoProc; m_displayIndex selects the entry in it
        /// that GetInvertCoordinates and the size comparison use.
        /// </summary>
        DisplayInfo2 m_displayInfo;
        DisplayInfo2Callback m_displayInfoCallback;
        bool m_fullScreenWaited;
        string m_host;
        /// <summary>
        /// One-shot flag that drops the next clipboard change in either direction, so text copied
        /// from one side is not echoed straight back.
        /// </summary>
        bool m_ignorePasteboard;
        string m_logName;
        string m_logPath;
        NSObject m_appResignActiveObserver;
        int m_port;
        uint m_authMethodMask;
        string m_proxyHost;
        /// <summary>
        /// The callback delegates are kept in fields so the objects handed to native code stay
        /// reachable for as long as the client can call them.
        /// </summary>
        RegionUpdatedCallback m_regionUpdatedCallback;
        /// <summary>
        /// Size in points of the remote image as drawn locally: the scaled renderer frame, or the
        /// remote size in scroll mode; mouse mapping divides by it.
        /// </summary>
        CGSize m_nativeSize;
        IRendererView m_renderer;
        Timer m_dirtyTimer;
        /// <summary>
        /// Set by DisplayInfoProc when the selected display's size changes; ReadData clears it and
        /// re-initializes the renderer at the new size.
        /// </summary>
        bool m_dirtyDisplay;
        /// <summary>
        /// True from a successful connect until Disconnecting or a failed frame read; ReadData
        /// loops only while it stays true.
        /// </summary>
        bool m_connected;
        DaldevelScrollView m_scrollView;
        ServerClipboardCallback m_serverClipboardCallback;
        /// <summary>
        /// Result of InitConnect; any negative value is treated as failure by ARDConnectFinished.
        /// </summary>
        int m_connectResult;
        /// <summary>
        /// Native client handle; IntPtr.Zero until ARDConnect creates it, and the mouse handlers
        /// return early while it is zero.
        /// </summary>
        IntPtr m_client;
        VncDisplayChangeCallback m_displayChangeCallback;
        VNCConnectionInformation m_vncInfo;
        VncVerifyCertificateCallback m_certificateVerificationCallback;
        /// <summary>
        /// Pending high surrogate per direction: index 1 for key down, index 0 for key up, so a
        /// press and a release never pair with each other's halves.
        /// </summary>
        readonly ushort[] m_unicodeSurrogate = new ushort[2];
        /// <summary>
        /// Pressed state indexed by the low byte of a keysym or ASCII key; KeyDown reads it to
        /// detect the Control+Shift+L scaling toggle.
        /// </summary>
        readonly bool[] m_keyPressed = new bool[256];
        /// <summary>
        /// Held mouse buttons: index 0 left, 1 middle, 2 right; ConvertMouseButton reads them to
        /// emulate a middle click.
        /// </summary>
        readonly bool[] m_mouseDown = new bool[5];
        /// <summary>
        /// -1 means no display has been chosen yet.
        /// </summary>
        int m_displayIndex = -1;
        string m_password = string.Empty;
        string m_username = string.Empty;
        bool m_showConnectFailure = true;
        /// <summary>
        /// Both encoding defaults equal the values Setup uses in its default cases.
        /// </summary>
        uint m_enabledEncodings = 5u;
        uint m_adaptiveEncoding = 5u;
        /// <summary>
        /// Toggled by Control+Shift+L in KeyDown and passed to ViewSetMode.
        /// </summary>
        bool m_autoScalingMode = true;

        public event EventHandler OnConnected;
        public event EventHandler OnConnectionLost;
        public event EventHandler OnDisconnect;
        /// <summary>
        /// Decodes text received from the server in ServerClipboardProc; Setup may replace it,
        /// while text sent to the server is always measured as UTF-8.
        /// </summary>
        public Encoding ClipboardEncoding { get; set; } = Encoding.UTF8;
        public bool PromptForCredentialsEnabled { get; set; } = true;

        #region Z: Constructors
        public EmbeddedARDView()
        {
            // Every constructor runs Init so the resign-active observer and resize debounce timer
            // exist whatever path AppKit uses to create the view.
            Init();
        }

        public EmbeddedARDView(NSCoder coder) : base(coder)
        {
            Init();
        }

        public EmbeddedARDView(IntPtr handle) : base(handle)
        {
            Init();
        }

        public EmbeddedARDView(CGRect frameRect) : base(frameRect)
        {
            Init();
        }
        #endregion

        /// <summary>
        /// Horizontal scroll offset of the visible part of the remote image; 0 in scaled mode,
        /// where there is no scroll view. InternalMouseEvent adds it so clicks land on the
        /// scrolled-to area.
        /// </summary>
        nfloat OriginX
        {
            get
            {
                if (m_scrollView == null)
                    return 0;
                return m_scrollView.DocumentVisibleRect.X;
            }
        }

        nfloat OriginY
        {
            get
            {
                if (m_scrollView == null)
                    return 0;
                return m_scrollView.DocumentVisibleRect.Y;
            }
        }

        public override bool AcceptsFirstResponder()
        {
            // The view must be able to become first responder to receive KeyDown, KeyUp and
            // FlagsChanged.
            return true;
        }

        public bool Connect()
        {
            // SSH and user/password authentication run without cancellation or the 15 second
            // watchdog, likely because they can wait on the user; every other type can be
            // cancelled.
            var backgroundReceive = m_vncInfo.AuthentificationType != VNCAuthentificationType.SSH && m_vncInfo.AuthentificationType != VNCAuthentificationType.UserPassword;
            m_connectThread = new BackgroundWorker
            {
                WorkerSupportsCancellation = backgroundReceive
            };

            m_connectThread.DoWork += ARDConnect;
            m_connectThread.RunWorkerCompleted += ARDConnectFinished;

            // The method returns before the connection finishes; success or failure is reported
            // later through OnConnected or OnDisconnect from ARDConnectFinished, so the return
            // value is always true.
            m_connectThread.RunWorkerAsync();

            if (backgroundReceive)
            {
                // If InitConnect is still running after 15 seconds, WatchTimer_Elapsed cancels the
                // worker and stops the native connection.
                m_watchTimer = new Timer(15000); // 15s timeout
                m_watchTimer.Elapsed += WatchTimer_Elapsed;

                m_watchTimer.Start();
            }

            return true;
        }

        public void Disconnecting()
        {
            // Tears the session down from the UI side; ReadData sees m_connected go false and
            // finishes the native cleanup on its own thread.
            NSNotificationCenter.DefaultCenter.RemoveObserver(m_appResignActiveObserver);

            CloseRenderer();

            if (m_connected)
            {
                // Clearing the flag first ends the ReadData loop and stops key, clipboard and
                // mouse mapping from posting to a handle being closed.
                m_connected = false;
                VNClient.Disconnect(m_client, false);
            }

            bool removed;
            lock (m_clients) removed = m_clients.Remove(m_client);

            if (m_connectThread != null)
            {
                if (m_connectThread.WorkerSupportsCancellation)
                {
                    // Still connecting: the failure message is suppressed because the user asked
                    // to disconnect, and StopConnection makes the blocking InitConnect return so
                    // ARDConnect can see the cancellation.
                    if (m_connectThread.IsBusy)
                    {
                        m_showConnectFailure = false;
                        m_connectThread.CancelAsync();
                        VNClient.StopConnection(m_client);
                    }
                }
            }

            if (m_watchTimer != null) m_watchTimer.Stop();
        }

        public override void FlagsChanged(NSEvent theEvent)
        {
            // Modifier keys arrive only as flag changes, not as KeyDown/KeyUp, so they are
            // translated here before the base class sees the event.
            FlagChanged(theEvent.ModifierFlags);
            base.FlagsChanged(theEvent);
        }

        public IMemoryBuffer GetBuffer()
        {
            return m_renderer.MemoryBuffer as IMemoryBuffer;
        }

        public CGSize GetSessionSize()
        {
            // Reports the remote framebuffer size as the native client currently knows it.
            return new CGSize(VNClient.GetWidth(m_client), VNClient.GetHeight(m_client));
        }

        public override void KeyDown(NSEvent theEvent)
        {
            // Nothing is sent before the connection is established or when the session is
            // view-only.
            if (!m_connected || m_vncInfo.ViewOnly)
                return;

            // In ASCII keyboard mode the key is first reduced to an ASCII code so key state can be
            // tracked; otherwise the event goes straight to Unicode keysym translation.
            if (VNClient.IsKeyboardAsciiMode(m_client))
            {
                uint key = KeyConversionHelper.GetAsciiKey(theEvent);
                if (key != 0)
                {
                    // Control+Shift+L toggles auto-scaling on the server side and is consumed
                    // locally, so the L is never sent.
                    if (m_keyPressed[(int)XKeySym.XK_Control_L & 0xff] && m_keyPressed[(int)XKeySym.XK_Shift_L & 0xff] && key == 'l')
                    {
                        m_autoScalingMode = !m_autoScalingMode;
                        VNClient.ViewSetMode(m_client, m_autoScalingMode, LocalizeMessage(MsgResources.EmbeddedArdViewFullScreenEnable));
                        return;
                    }

                    // Super chord handling: Tab ends the Super hold, while any other key sends a
                    // Super press first and a Super release right after this key, so the server
                    // receives Super+key.
                    if (m_specialKeyDown)
                    {
                        if (key == (uint)XKeySym.XK_Tab)
                        {
                            m_specialKeyDown = false;
                        }
                        else
                        {
                            m_launchedTab = true;
                            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Super_L, true);
                        }
                    }

                    m_keyPressed[(int)key & 0xff] = true;
                    ProcessKeyEvent(theEvent, true);

                    if (m_specialKeyDown)
                        VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Super_L, false);
                }
            }
            else
                ProcessKeyEvent(theEvent, true);
        }

        public override void KeyUp(NSEvent theEvent)
        {
            if (!m_connected || m_vncInfo.ViewOnly)
                return;

            if (VNClient.IsKeyboardAsciiMode(m_client))
            {
                uint key = KeyConversionHelper.GetAsciiKey(theEvent);
                if (key != 0)
                {
                    // Clearing the entry keeps the Control+Shift+L check from seeing keys that are
                    // no longer held.
                    m_keyPressed[(int)key & 0xff] = false;
                    ProcessKeyEvent(theEvent, false);
                }
            }
            else
                ProcessKeyEvent(theEvent, false);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // Clicking always takes keyboard focus, even when the session is view-only or not yet
            // connected.
            NSWindow currentWindow = this.Window;
            if (currentWindow != null)
                currentWindow.MakeFirstResponder(this);

            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            // Recorded before the mask is built so a right press that follows can turn into an
            // emulated middle click.
            m_mouseDown[0] = true;
            InternalMouseEvent(ConvertMouseButton(MouseButton.Left), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.MouseDown(theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;
            // Drags resend the left button mask with every move so the server sees the button
            // still held.
            InternalMouseEvent(ConvertMouseButton(MouseButton.Left), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.MouseDragged(theEvent);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            // A zero mask is a plain move with no buttons down.
            InternalMouseEvent(0, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.MouseMoved(theEvent);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            m_mouseDown[0] = false;
            // Release is sent as a move with mask 0 at the release point.
            InternalMouseEvent(0, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.MouseUp(theEvent);
        }

        public override void OtherMouseDown(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            m_mouseDown[1] = true;
            
            InternalMouseEvent(ConvertMouseButton(MouseButton.Middle), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.OtherMouseDown(theEvent);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;
            InternalMouseEvent(ConvertMouseButton(MouseButton.Middle), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.OtherMouseDragged(theEvent);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            m_mouseDown[1] = false;

            InternalMouseEvent(0, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.OtherMouseUp(theEvent);
        }

        public void PasteToDistantClipboard()
        {
            if (!m_connected)
                return;

            // The length passed is the UTF-8 byte count, not the character count; for example "é"
            // is one character but two bytes.
            string txt = PasteboardHelper.PasteboardContent;
            txt = StringUtils.NullToEmpty(txt);
            VNClient.SendClipboardData(m_client, txt, Encoding.UTF8.GetByteCount(txt));
        }

        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            // Shortcuts the app filters keep their normal local handling; every other key
            // equivalent is sent to the remote while this view has focus and is swallowed by
            // returning true.
            if (ShortcutManager.IsFilteredEvent(theEvent))
            {
                return base.PerformKeyEquivalent(theEvent);
            }

            if (this.IsFirstResponder())
            {
                KeyDown(theEvent);
                return true;
            }
            return false;
        }

        public void RequestDistantClipboard()
        {
            VNClient.RequestServerClipboardData(m_client);
        }

        public override bool ResignFirstResponder()
        {
            // Held modifiers are released on the server when focus leaves, because their key-up
            // events will not reach this view.
            ModifiersReleaseAll();
            return base.ResignFirstResponder();
        }

        public void ResizeControl()
        {
            NSView rendererView = m_renderer as NSView;

            // Only the scaled mode is laid out here; in scroll mode the renderer keeps the remote
            // size and the scroll view handles overflow.
            if (m_scrollView != null)
                return;

            if (rendererView == null
                || !m_connected
                || m_client == IntPtr.Zero)
                return;

            int vncWidth = (int)VNClient.GetWidth(m_client);
            int vncHeight = (int)VNClient.GetHeight(m_client);

            // Each call restarts the 500 ms dirty timer, so a burst of resizes results in one
            // DirtyTimer_Elapsed once resizing stops.
            if (VNClient.IsConnected(m_client)) //Handle ARD invalidated desktop size
            {
                m_dirtyTimer.Stop();
                m_dirtyTimer.Start();
            }

            //Calculate ratio
            nfloat contentRatio = Frame.Width / Frame.Height;
            // The renderer is fitted inside the view keeping the remote aspect ratio. Example: an
            // 800x600 view and a 1920x1080 remote give ratios 1.33 and 1.78, so width limits the
            // fit: 800/1920 = 0.4167.
            nfloat rectRatio = (nfloat)((float)vncWidth / vncHeight);

            //Scales using the smallest ratio
            float sizeRatio = (contentRatio > rectRatio) ? ((float)Frame.Height / vncHeight) : ((float)Frame.Width / vncWidth);
            // Continuing the example: 1920x1080 scaled by 0.4167 gives 800x450.
            int newWidth = (int)(vncWidth * sizeRatio);
            int newHeight = (int)(vncHeight * sizeRatio);

            //Calculates new coordinates (centers view)
            int newX = ((int)Frame.Width - newWidth) / 2;
            // The leftover space is split evenly: (800-800)/2 = 0 and (600-450)/2 = 75, so the
            // image is centered with a 75 point band above and below.
            int newY = ((int)Frame.Height - newHeight) / 2;

            rendererView.Frame = new CGRect(newX, newY, newWidth, newHeight);

            // Stored for InternalMouseEvent and GetInvertCoordinates, which map clicks through
            // this scaled size.
            m_nativeSize = rendererView.Frame.Size;
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            // Recorded so a left press while right is held becomes an emulated middle click.
            m_mouseDown[2] = true;

            InternalMouseEvent(ConvertMouseButton(MouseButton.Right), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.RightMouseDown(theEvent);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;
            InternalMouseEvent(ConvertMouseButton(MouseButton.Right), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.RightMouseDragged(theEvent);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            if (m_client == IntPtr.Zero || m_vncInfo.ViewOnly)
                return;

            m_mouseDown[2] = false;

            InternalMouseEvent(0, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            base.RightMouseUp(theEvent);
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
            // Vertical-only wheel handling: events with DeltaY 0, such as pure horizontal scrolls,
            // are dropped.
            if (theEvent.DeltaY == 0 || (m_client == IntPtr.Zero || m_vncInfo.ViewOnly))
                return;

            // Each wheel event becomes one press and release of the up or down wheel mask,
            // whatever the size of the delta.
            MouseButton mouseButton = theEvent.DeltaY > 0 ? MouseButton.Up : MouseButton.Down;

            InternalMouseEvent(ConvertMouseButton(mouseButton), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            InternalMouseEvent(0, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public void SendAltF4()
        {
            // Keys are pressed in order and released in reverse so the server sees a proper chord.
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Alt_L, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_F4, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_F4, false);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Alt_L, false);
        }

        public void SendCtrlAltDelete()
        {
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Control_L, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Alt_L, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Delete, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Delete, false);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Alt_L, false);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Control_L, false);
        }

        public void SendCtrlEscape()
        {
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Control_L, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Escape, true);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Escape, false);
            VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Control_L, false);
        }

        public void SetRendererView(RenderingEngine engine)
        {
            // Must be set before the connection completes, since SetupView, ReadData and the
            // callbacks all use m_renderer.
            m_renderer = RendererHelper.GetRendererView(engine);
        }

        public bool Setup(VNCConnectionInformation vncInfo)
        {
            this.m_logPath = vncInfo.LogPath;
            this.m_logName = vncInfo.LogName;

            m_host = vncInfo.Host;
            // Ports of zero or below fall back to 5900.
            m_port = vncInfo.Port > 0 ? vncInfo.Port : 5900;
            m_proxyHost = vncInfo.ProxyHost;

            // The delegates are created here and handed to the native client in ARDConnect.
            m_displayInfoCallback = new DisplayInfo2Callback(DisplayInfoProc);
            m_displayChangeCallback = new VncDisplayChangeCallback(RemoteDisplayChangeProc);
            m_certificateVerificationCallback = new VncVerifyCertificateCallback(CertificateVerificationProc);
            m_regionUpdatedCallback = new RegionUpdatedCallback(RegionUpdatedProc);
            m_serverClipboardCallback = new ServerClipboardCallback(ServerClipboardProc);

            // Credential order: username with MsPassword, then Password alone, then an interactive
            // prompt if allowed; cancelling the prompt aborts Setup with false and nothing else is
            // configured.
            if (!string.IsNullOrWhiteSpace(vncInfo.Username) && !string.IsNullOrWhiteSpace(vncInfo.MsPassword))
            {
                m_username = vncInfo.Username ?? string.Empty;
                m_password = vncInfo.MsPassword ?? string.Empty;
            }
            else if (!string.IsNullOrWhiteSpace(vncInfo.Password))
            {
                m_password = vncInfo.Password ?? string.Empty;
            }
            else if (PromptForCredentialsEnabled)
            {
                var res = Kernel.UIService.ShowVNCLogin(m_host, true, null, vncInfo.ConnectionType == ConnectionType.Vpro);

                if (!res.Cancel)
                {
                    m_username = Kernel.DomainService.GetUserFullName(res.Domain, res.UserName) ?? string.Empty;
                    m_password = res.Password ?? string.Empty;
                }
                else return false;
            }

            // Unscaled sessions show the remote screen at full size inside a scroll view; scaled
            // sessions add the renderer directly and fit it in ResizeControl.
            if (!vncInfo.Scaled)
            {
                m_scrollView = new DaldevelScrollView
                {
                    AutohidesScrollers = true,
                    HasHorizontalScroller = true,
                    HasVerticalScroller = true,
                    ScrollerStyle = NSScrollerStyle.Legacy,
                    DisableScrollWheel = true
                };
                // The custom clip view centers the remote image when it is smaller than the
                // visible area.
                m_scrollView.ContentView = new MouseIgnoreClip(m_scrollView.Frame)
                {
                    BackgroundColor = BackgroundColour
                };
            }

            // Authentication types not listed leave m_authMethodMask at its previous value, zero
            // for a new view.
            switch (vncInfo.AuthentificationType)
            {
                case VNCAuthentificationType.Ard:
                    m_authMethodMask = 30u;
                    break;
                case VNCAuthentificationType.UserPassword:
                    m_authMethodMask = 31u;
                    break;
                case VNCAuthentificationType.SSH:
                    m_authMethodMask = 32u;
                    break;
                case VNCAuthentificationType.Unencrypted:
                    m_authMethodMask = 113u;
                    break;
                case VNCAuthentificationType.Certificate:
                    m_authMethodMask = 17u;
                    break;
                case VNCAuthentificationType.Mikey:
                    m_authMethodMask = 2u;
                    break;
            }

            // Two masks are built from the same setting: one for the enabled encodings and one for
            // the adaptive encoding. Zlib maps to 6 in the first and 4 in the second; anything
            // unlisted gets 5 in both.
            switch (vncInfo.Encoding)
            {
                case VNCEncoding.Raw:
                    m_enabledEncodings = 0u;
                    break;
                case VNCEncoding.Tight:
                    m_enabledEncodings = 7u;
                    break;
                case VNCEncoding.Zlib:
                    m_enabledEncodings = 6u;
                    break;
                case VNCEncoding.ZRLE:
                    m_enabledEncodings = 16u;
                    break;
                default:
                    m_enabledEncodings = 5u;
                    break;
            }

            switch (vncInfo.Encoding)
            {
                case VNCEncoding.APPLE_JPEG:
                    m_adaptiveEncoding = 1u;
                    break;
                case VNCEncoding.APPLE_JPEG_SCALED:
                    m_adaptiveEncoding = 2u;
                    break;
                case VNCEncoding.APPLE_VIDEO:
                    m_adaptiveEncoding = 3u;
                    break;
                case VNCEncoding.Zlib:
                    m_adaptiveEncoding = 4u;
                    break;
                default:
                    m_adaptiveEncoding = 5u;
                    break;
            }

            // Unlisted clipboard encodings keep the current ClipboardEncoding, UTF-8 by default.
            switch (vncInfo.ClipboardEncoding)
            {
                case VNCClipboardEncoding.ASCII:
                    ClipboardEncoding = Encoding.ASCII;
                    break;
                case VNCClipboardEncoding.BigEndianUnicode:
                    ClipboardEncoding = Encoding.BigEndianUnicode;
                    break;
                case VNCClipboardEncoding.Unicode:
                    ClipboardEncoding = Encoding.Unicode;
                    break;
                case VNCClipboardEncoding.UTF7:
                    ClipboardEncoding = Encoding.UTF7;
                    break;
                case VNCClipboardEncoding.UTF8:
                    ClipboardEncoding = Encoding.UTF8;
                    break;
                case VNCClipboardEncoding.UTF32:
                    ClipboardEncoding = Encoding.UTF32;
                    break;
            }

            // Stored last; Connect and ARDConnect read these settings, so Setup must succeed
            // before Connect.
            m_vncInfo = vncInfo;

            return true;
        }

        static SessionSelectRequestType ConvertSessionSelectRequestType(ARDSessionSelectRequestType requestType)
        {
            // Ask and Share map one to one; every other request type becomes a virtual session
            // request.
            switch (requestType)
            {
                case ARDSessionSelectRequestType.Ask:
                    return SessionSelectRequestType.AskToShare;
                case ARDSessionSelectRequestType.Share:
                    return SessionSelectRequestType.Share;
                default:
                    return SessionSelectRequestType.Virtual;
            }
        }

        static Core.DataTable CreateDisplayTable(ushort numberOfDisplays, Display2[] displays)
        {
            // Builds the rows shown by the display selection dialog: a 1-based number, the primary
            // flag, then height and width as strings.
            Core.DataTable dt = new Core.DataTable();

            dt.Columns.Add(new Core.DataColumn(MsgResources.lblNumber));
            dt.Columns.Add(new Core.DataColumn(Models.Settings.PreferencesModel.General.PrimaryScreenColumnName));
            dt.Columns.Add(new Core.DataColumn(" "));
            dt.Columns.Add(new Core.DataColumn(" "));

            for (int i = 0; i < numberOfDisplays; i++)
            {
                var displayNumber = i + 1;
                var primary = displays[i].IsPrimary;
                var width = displays[i].Width;
                var height = displays[i].Height;

                dt.Rows.Add(displayNumber.ToString(), primary.ToString(), height.ToString(), width.ToString());
            }

            return dt;
        }

        void ARDConnect(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread; everything up to InitConnect only configures
            // the new native client.
            m_client = VNClient.Create(m_host, m_port, m_username, m_password, false);

            if (OptionManager.Options.EnableSessionLogging)
            {
                if (!string.IsNullOrWhiteSpace(m_logPath))
                {
                    if (!string.IsNullOrWhiteSpace(m_logName))
                    {
                        // Logging is set up only when session logging is enabled and both the log
                        // path and name are non-blank.
                        VNClient.SetUpLogProperty(m_logPath, m_logName);
                    }
                }
            }

            if (!string.IsNullOrEmpty(m_proxyHost))
            {
                VNClient.SetUpSocks5ProxyProperty(m_client, m_proxyHost);
            }

            VNClient.AddSecurityAuthMethod(m_client, m_authMethodMask);
            VNClient.AddAdaptiveEncoding(m_client, m_adaptiveEncoding);
            VNClient.AddEncoding(m_client, m_enabledEncodings);
            VNClient.ViewSetDelegateSessionDisplayCallback(m_client, m_displayInfoCallback);
            VNClient.ViewSetDelegateServerClipboard(m_client, m_serverClipboardCallback);
            VNClient.ViewSetDelegateServerClipboard2(m_client, m_serverClipboardCallback);
            VNClient.ViewSetDelegateRegionUpdate(m_client, m_regionUpdatedCallback);
            VNClient.ViewSetDelegateDisplaySizeChanged2(m_client, m_displayChangeCallback);
            VNClient.ViewSetDelegateVerifyCertificate(m_client, m_certificateVerificationCallback);
            VNClient.ViewSetConnectionType(m_client, m_vncInfo.IsAppleRemoteDesktop ? ArdConnectionType : DefaultConnectionType);
            VNClient.ViewSetSessionSelectRequestHandler(m_client, (uint)ConvertSessionSelectRequestType(m_vncInfo.SessionSelectRequestType));

            // Registered before InitConnect because certificate and display callbacks can fire
            // during the connect, and they find this view through m_clients.
            lock (m_clients) m_clients.Add(m_client, this);
            // Blocks until the connection succeeds, fails, or StopConnection is called from the
            // watchdog or Disconnecting.
            m_connectResult = VNClient.InitConnect(m_client);

            // A connect cancelled by the watchdog or Disconnecting is turned into a failure even
            // if InitConnect succeeded, and the native client is uninitialized so no half-open
            // session remains.
            if (m_connectThread.WorkerSupportsCancellation && m_connectThread.CancellationPending)
            {
                if (m_watchTimer != null)
                    m_watchTimer.Stop();

                if (m_connectResult >= 0)
                {
                    m_connectResult = -1;
                    VNClient.UnInit(m_client);
                }
            }
        }

        void ARDConnectFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_watchTimer != null)
                m_watchTimer.Stop();

            // On failure the handle is unregistered so late callbacks find nothing; the host
            // message is skipped when Disconnecting cancelled the connect.
            if (m_connectResult < 0)
            {
                lock (m_clients) m_clients.Remove(m_client);
                if (m_showConnectFailure)
                    Text = string.Format(MsgResources.UnableToConnectToHostX, m_host).ToNSString();
                if (OnDisconnect != null)
                {
                    OnDisconnect.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                // m_connected must be true before SetupView because ResizeControl returns early
                // without it, and before ReadData, whose loop tests it.
                m_connected = true;
                SetupView();

                if (OnConnected != null)
                {
                    OnConnected.Invoke(this, EventArgs.Empty);
                }
                // Frames are read on a dedicated thread for the life of the session; it exits when
                // m_connected goes false or a read fails.
                new Thread(new ThreadStart(ReadData)).Start();
                if (Window != null)
                    Window.MakeFirstResponder(this);
            }
        }

        CGPoint GetInvertCoordinates(int x, int y)
        {
            // In scroll mode the image is drawn 1:1, so points already are remote pixels.
            if (m_scrollView != null)
                return new CGPoint(x, y);

            var nativeWidth = m_nativeSize.Width;
            var nativeHeight = m_nativeSize.Height;

            // Host size is taken from the selected remote display when a display list is known,
            // otherwise from the whole framebuffer.
            var hostWidth = (int)(m_displayInfo.numberOfDisplays > 0 ? (uint)m_displayInfo.displays[m_displayIndex].Width : VNClient.GetWidth(m_client));
            var hostHeight = (int)(m_displayInfo.numberOfDisplays > 0 ? (uint)m_displayInfo.displays[m_displayIndex].Height : VNClient.GetHeight(m_client));

            // Scales from drawn size to host size. Example: drawn 800x450, host 1920x1080, click
            // at (400, 225) gives (960, 540).
            return new CGPoint((int)(x * hostWidth / nativeWidth), (int)(y * hostHeight / nativeHeight));
        }

        byte ConvertMouseButton(MouseButton button)
        {
            // Holds the right-button value for this connection type; the left and right cases swap
            // it with the left value when InvertMouseButtons is set.
            int mouseWheelUpDown = (m_vncInfo.ConnectionType == ConnectionType.Vpro ? (int)VproRightButtonMask : (int)RightButtonMask);

            int res = 0;
            switch (button)
            {
                case MouseButton.Left:
                    res = m_vncInfo.InvertMouseButtons ? mouseWheelUpDown : (int)LeftButtonMask;
                    // Middle emulation: pressing one of left or right while the other is held
                    // sends the middle mask instead.
                    if (m_vncInfo.EmulateMiddleMouseButton && m_mouseDown[2])
                    {
                        res = (int)MiddleButtonMask;
                    }
                    break;
                case MouseButton.Middle:
                    res = (int)MiddleButtonMask;
                    break;
                case MouseButton.Right:
                    res = m_vncInfo.InvertMouseButtons ? (int)LeftButtonMask : mouseWheelUpDown;
                    if (m_vncInfo.EmulateMiddleMouseButton && m_mouseDown[0])
                    {
                        res = (int)MiddleButtonMask;
                    }
                    break;
                case MouseButton.Up:
                    // Wheel up and down use masks 8 and 16, and are released by the mask 0 that
                    // ScrollWheel sends next.
                    res = 8;
                    break;
                case MouseButton.Down:
                    res = 16;
                    break;
            }
            return (byte)res;
        }

        bool InternalGenericEvent(VNCKeySymbol specialKey, bool pressed)
        {
            bool processed = false;

            // Only Super keysyms are handled here; returning false tells FlagChanged to post the
            // modifier normally.
            if (((int)specialKey == (int)XKeySym.XK_Super_L || (int)specialKey == (int)XKeySym.XK_Super_R))
            {
                if (pressed)
                {
                    // The press is held back; ProcessUnicodeKeyEvent decides whether it becomes
                    // part of a chord.
                    m_specialKeyDown = true;
                }
                else
                {
                    // Super released with no chorded key: a complete Super tap is sent now, since
                    // the press was never posted.
                    if (m_specialKeyDown && !m_launchedTab)
                    {
                        VNClient.PostKeyEvent(m_client, 0, (ushort)specialKey, true);
                        VNClient.PostKeyEvent(m_client, 0, (ushort)specialKey, false);
                    }
                    m_specialKeyDown = false;
                    m_launchedTab = false;
                }

                processed = true;
            }

            return processed;
        }

        uint DisplayInfoProc(IntPtr hInstance, IntPtr context, IntPtr displayInfo)
        {
            var selectedIndex = -1;

            // Called by the native client with the remote display list; the return value is the
            // displayId of the chosen display, or 0 when none is chosen.
            var embedded = FindClient(hInstance);
            if (embedded == null)
                return 0;

            var info = (DisplayInfo2)Marshal.PtrToStructure(displayInfo, typeof(DisplayInfo2));
            var numberOfDisplays = info.numberOfDisplays;

            if (numberOfDisplays == 0)
                return 0;

            var selectMode = embedded.m_vncInfo.SelectDisplay;
            // A Default setting on the connection defers to the global default selection mode.
            if (selectMode == VNCSelectDisplayMode.Default)
                selectMode = Kernel.OptionService.DefaultVNCSelectDisplayMode;

            switch (selectMode)
            {
                case VNCSelectDisplayMode.Specific:
                    // An out-of-range configured index leaves selectedIndex at -1, which falls
                    // back to the primary display below.
                    if (embedded.m_vncInfo.SelectDisplayIndex < numberOfDisplays)
                        selectedIndex = embedded.m_vncInfo.SelectDisplayIndex;
                    break;
                case VNCSelectDisplayMode.Prompt:
                    // A previous choice is reused while it is still valid, so display list updates
                    // do not prompt again.
                    if (embedded.m_displayIndex != -1 && embedded.m_displayIndex < numberOfDisplays)
                    {
                        selectedIndex = embedded.m_displayIndex;
                    }
                    else if (numberOfDisplays == 1)
                    {
                        selectedIndex = 0;
                    }
                    else
                    {
                        var displayTable = CreateDisplayTable(numberOfDisplays, info.displays);
                        // InvokeOnMainThread waits for the dialog to close, so selectedIndex holds
                        // the user's choice when this callback continues.
                        embedded.InvokeOnMainThread(() =>
                        {
                            selectedIndex = Kernel.UIService.ShowSelectScreenDisplay(displayTable);
                        });
                    }
                    break;
            }

            if (selectedIndex == -1)
            {
                // Fallback when nothing was chosen: the first display marked primary; if none is
                // primary, 0 is returned.
                for (int i = 0; i < numberOfDisplays; i++)
                {
                    if (info.displays[i].IsPrimary)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
            }

            if (selectedIndex > -1)
            {
                // Sizes of the previously selected display, or 0x0 the first time, so the first
                // selection always counts as a size change.
                int currentWidth = embedded.m_displayInfo.numberOfDisplays == 0 ? 0 : embedded.m_displayInfo.displays[embedded.m_displayIndex].Width;
                int currentHeight = embedded.m_displayInfo.numberOfDisplays == 0 ? 0 : embedded.m_displayInfo.displays[embedded.m_displayIndex].Height;
                Display2 selectedDisplay = info.displays[selectedIndex];

                if (currentWidth != selectedDisplay.Width || currentHeight != selectedDisplay.Height)
                    m_dirtyDisplay = true;
            }

            if (selectedIndex > -1)
            {
                // The whole list is stored with the index so later coordinate mapping reads the
                // same snapshot.
                embedded.m_displayInfo = info;
                embedded.m_displayIndex = selectedIndex;
            }

            if (selectedIndex <= -1)
                return 0;

            return info.displays[selectedIndex].displayId;
        }

        void ModifiersReleaseAll()
        {
            m_specialKeyDown = false;
            m_launchedTab = false;

            if (m_connected)
            {
                if (m_client != IntPtr.Zero)
                {
                    // Only the left Alt, Control and Shift keysyms are released, along with the
                    // local Super chord state.
                    VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Alt_L, false);
                    VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Control_L, false);
                    VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Shift_L, false);
                }
            }
        }

        void RegionUpdatedProc(IntPtr hInstance, int X, int Y, int Width, int Height)
        {
            var embedded = FindClient(hInstance);
            if (embedded != null)
            {
                // Tells the renderer which rectangle of its buffer the native client has just
                // written.
                embedded.m_renderer.RegionUpdated(new CGRect(X, Y, Width, Height));
            }
        }

        void ResetDimensions(IntPtr hInstance, int Width, int Height)
        {
            var embedded = FindClient(hInstance);
            if (embedded != null)
            {
                var nativeView = embedded.m_renderer as NSView;

                if (nativeView != null)
                {
                    if (m_scrollView != null)
                        nativeView.Frame = new CGRect(0, 0, Width, Height);
                    // Allocates 4 bytes per pixel; a 1920x1080 remote needs 1920*1080*4 =
                    // 8,294,400 bytes. In scroll mode the renderer frame is also set to the remote
                    // size so the scroll view can scroll it.
                    embedded.m_renderer.Initialize(UnmanagedMemoryBuffer.NewInstance(Width * Height * 4), Width, Height);
                }
            }
        }

        void ServerClipboardProc(IntPtr hInstance, IntPtr buf, int size)
        {
            // Empty or missing data is ignored.
            if (hInstance == IntPtr.Zero) return;
            if (buf == IntPtr.Zero) return;
            if (size < 1) return;

            string strData = null;
            try
            {
                byte[] data = new byte[size];
                // The native buffer is copied into managed memory before decoding; a decoding
                // exception is logged and the text dropped.
                System.Runtime.InteropServices.Marshal.Copy(buf, data, 0, size);
                strData = ClipboardEncoding.GetString(data);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }

            if (strData == null) return;
            // Drops the one server update that echoes text this view just sent from the local
            // clipboard.
            if (m_ignorePasteboard)
            {
                m_ignorePasteboard = false; // once
                return;
            }

            var owner = FindClient(hInstance);
            if (owner != null)
            {
                // Clipboard sync can be disabled per connection; the text is still received but
                // not placed on the local pasteboard.
                if (!owner.m_vncInfo.DisableClipboard)
                {
                    var subText = strData.Substring(0, strData.Length > size ? size : strData.Length);
                    InvokeOnMainThread(() =>
                    {
                        // Set before writing so the resulting local pasteboard change is not sent
                        // straight back to the server.
                        m_ignorePasteboard = true;
                        NSPasteboard _pasteBoard = NSPasteboard.GeneralPasteboard;
                        nint newChangeCount = _pasteBoard.ClearContents();
                        var result = _pasteBoard.SetStringForType(subText, NSPasteboard.NSStringType);
                    });
                }
            }
        }

        void RemoteDisplayChangeProc(IntPtr hInstance, IntPtr displayInfo)
        {
            var embedded = FindClient(hInstance);
            if (embedded != null)
            {
                // The renderer is re-initialized asynchronously on the main thread, and the native
                // client is pointed at the renderer's buffer right away.
                embedded.BeginInvokeOnMainThread(() =>
                {
                    embedded.ResetDimensions(m_client, (int)VNClient.GetWidth(m_client), (int)VNClient.GetHeight(m_client));
                });
                embedded.SetFrameBuffer();
            }
        }

        int CertificateVerificationProc(IntPtr hInstance, IntPtr certificate, int certificateLength)
        {
            var embedded = FindClient(hInstance);
            if (embedded != null)
            {
                // The watchdog is stopped so time spent in the trust dialog cannot cancel the
                // connection.
                if (embedded.m_watchTimer != null)
                    embedded.m_watchTimer.Stop();

                byte[] bytes = new byte[certificateLength];
                Marshal.Copy(certificate, bytes, 0, certificateLength);

                X509Certificate x509Cert = new X509Certificate(bytes);
                // Checks the server certificate with the system SSL policy for the host name;
                // Unspecified or Proceed accepts it with 0 and no prompt.
                var policy = SecPolicy.CreateSslPolicy(true, this.m_host);
                var trust = new SecTrust(x509Cert, policy);

                var evalResult = trust.Evaluate();
                if (evalResult == SecTrustResult.Unspecified || evalResult == SecTrustResult.Proceed)
                {
                    return 0;
                }

                // When the session starts full screen, the dialog waits until the container window
                // is full screen so it is shown against it.
                WaitForFullScreen();
                int certTrustResult = -1;

                // The certificate panel runs modally on the UI thread and this callback thread
                // blocks until it returns; its result minus one is returned, so the value 0 that
                // the trusted path uses can also come from the panel.
                Managers.ThreadManager.Invoke(
                () =>
                {
                    var certificateTrustPanel = CertificateTrustPanel.SharedCertificateTrustPanel;
                    certificateTrustPanel.AlternateButtonTitle = UIResources.butCancel;

                    //show the Certificate Trust dialog modal relative to the connection session window
                    certTrustResult = (int)certificateTrustPanel.RunModal(trust.Handle, string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, m_host)) - 1;
                }, false, false);
                return certTrustResult;
            }
            // -1 when no view is registered for the handle.
            return -1;
        }

        void SetupView()
        {
            NSView rendererView = m_renderer as NSView;
            var vncWidth = (int)VNClient.GetWidth(m_client);
            var vncHeight = (int)VNClient.GetHeight(m_client);

            if (m_scrollView != null)
            {
                // Scroll mode: the scroll view fills this view and tracks its size, and the
                // renderer becomes its document at the full remote size.
                m_scrollView.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
                m_scrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                m_scrollView.BorderType = NSBorderType.NoBorder;
                AddSubview(m_scrollView);

                m_nativeSize = new CGSize(vncWidth, vncHeight);

                m_scrollView.ContentView.DocumentView = rendererView;
            }
            else if (rendererView != null)
            {
                // Scaled mode: the renderer is fitted and centered by ResizeControl, then resizes
                // with this view.
                ResizeControl();
                rendererView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                AddSubview(rendererView);
            }

            NSTrackingAreaOptions trackingOptions = NSTrackingAreaOptions.ActiveAlways
                | NSTrackingAreaOptions.InVisibleRect
                | NSTrackingAreaOptions.MouseEnteredAndExited
                | NSTrackingAreaOptions.MouseMoved;

            // Tracking area with MouseMoved so plain pointer moves reach MouseMoved; InVisibleRect
            // keeps it matched to the visible area.
            AddTrackingArea(new NSTrackingArea(Bounds, trackingOptions, this, null));

            // Allocates the framebuffer before ReadData starts reading into it, and starts local
            // clipboard sync; ReadData unregisters the callback when the session ends.
            ResetDimensions(m_client, vncWidth, vncHeight);
            PasteboardHelper.RegisterCallback(LocalPasteboardChangedProc);
        }

        void CloseRenderer()
        {
            NSView rendererView = m_renderer as NSView;
            if (rendererView != null)
            {
                // The view is removed on the main thread because this can be called from
                // ReadData's thread.
                rendererView.InvokeOnMainThread(() => rendererView.RemoveFromSuperview());
            }
        }

        void Init()
        {
            // Releases held modifiers on the server when the app is deactivated, since their
            // key-up events never arrive; the observer is removed in Disconnecting.
            m_appResignActiveObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSApplication.DidResignActiveNotification, ApplicationResignedActive);

            // Debounce timer restarted by ResizeControl; it fires once, 500 ms after the last
            // restart.
            m_dirtyTimer = new Timer(500);
            m_dirtyTimer.Elapsed += DirtyTimer_Elapsed;
        }

        void DirtyTimer_Elapsed(object sender, EventArgs e)
        {
            // Stopped first so the timer fires once per burst of restarts.
            m_dirtyTimer.Stop();

            if (m_client == IntPtr.Zero)
                return;

            var width = VNClient.GetWidth(m_client);
            var height = VNClient.GetHeight(m_client);

            InvokeOnMainThread(() =>
            {
                // Runs on the main thread because it reads Frame and changes the renderer view. If
                // the remote already matches the view size nothing happens; otherwise the renderer
                // fills the view and the server is asked to resize to it, with the size truncated
                // to ushort.
                if (Frame.Width == width && Frame.Height == height)
                    return;

                var rendererView = m_renderer as NSView;
                if (rendererView == null)
                    return;

                rendererView.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
                m_nativeSize = rendererView.Frame.Size;
                VNClient.ViewResize(m_client, (ushort)Frame.Width, (ushort)Frame.Height);
            });
        }

        void ReadData()
        {
            while (m_connected)
            {
                // Each pass processes pending protocol events, reads one frame, then schedules a
                // redraw.
                VNClient.ViewProcessARDEvents(m_client);

                var res = -1;
                // The buffer lock keeps the renderer from drawing while the native client writes,
                // and the buffer handle is reset before each read in case ResetDimensions replaced
                // the buffer.
                lock (m_renderer.MemoryBuffer.Lock)
                {
                    SetFrameBuffer();
                    res = VNClient.ViewReadNextFrame(m_client);
                }

                // A negative read result ends the session: the renderer is removed and
                // OnConnectionLost is raised.
                if (res < 0)
                {
                    m_connected = false;
                    OnVncConnectionLost();
                    break;
                }

                var view = m_renderer as NSView;

                if (view != null)
                {
                    // A display size change reported by DisplayInfoProc is applied here by
                    // re-initializing the renderer at the current remote size.
                    if (m_dirtyDisplay)
                    {
                        m_dirtyDisplay = false;
                        var width = (int)VNClient.GetWidth(m_client);
                        var height = (int)VNClient.GetHeight(m_client);

                        InvokeOnMainThread(() => ResetDimensions(m_client, width, height));
                    }

                    InvokeOnMainThread(() =>
                    {
                        view.NeedsDisplay = true;
                    });
                }
            }

            // Cleanup runs once the loop ends, whether the connection dropped or Disconnecting
            // cleared m_connected, so UnInit runs on this thread after the last frame read.
            m_dirtyTimer.Stop();
            m_dirtyTimer.Elapsed -= DirtyTimer_Elapsed;

            PasteboardHelper.UnregisterCallback(LocalPasteboardChangedProc);
            VNClient.UnInit(m_client);

            m_renderer = null;
        }

        void WaitForFullScreen()
        {
            // Runs at most once per view. The window controller is read on the main thread, then
            // this thread polls every 20 ms until the container reports full screen; the wait is
            // skipped if the window is not in a container.
            if (m_vncInfo.StartFullscreen && !m_fullScreenWaited)
            {
                UndockedContainerWindowController container = null;
                InvokeOnMainThread(() =>
                {
                    if (Window != null)
                    {
                        container = Window.WindowController as UndockedContainerWindowController;
                    }
                });
                if (container != null)
                {
                    while (!container.FullScreen)
                    {
                        Thread.Sleep(20);
                    }
                }
                m_fullScreenWaited = true;
            }
        }

        void WatchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Fires once, 15 seconds after Connect; if the connect worker is still busy it is
            // cancelled and the native connection stopped, making InitConnect return and
            // ARDConnect report failure.
            m_watchTimer.Stop();

            if (m_connectThread.IsBusy)
            {
                m_connectThread.CancelAsync();
                VNClient.StopConnection(m_client);
            }
        }

        void OnVncConnectionLost()
        {
            CloseRenderer();

            if (OnConnectionLost != null)
            {
                OnConnectionLost.Invoke(this, EventArgs.Empty);
            }
        }

        void LocalPasteboardChangedProc(string clipboard)
        {
            // Local clipboard changes are sent only while connected.
            if (!m_connected) return;

            // Skips the one local change caused by ServerClipboardProc writing server text to the
            // pasteboard.
            if (m_ignorePasteboard)
            {
                m_ignorePasteboard = false;
                return;
            }

            clipboard = StringUtils.NullToEmpty(clipboard);
            var length = Encoding.UTF8.GetByteCount(clipboard);

            // Set before sending so the server's echo of this text is dropped once in
            // ServerClipboardProc.
            m_ignorePasteboard = true;
            VNClient.SendClipboardData(m_client, clipboard, length);
        }

        void ApplicationResignedActive(NSNotification notification)
        {
            ModifiersReleaseAll();
        }

        void ProcessKeyEvent(NSEvent theEvent, bool flag)
        {
            // Chooses which characters to send. A control character in s2, for example Ctrl+A
            // giving 0x01, sends s1 instead ("a"); ASCII text differing from s1 without Command,
            // for example Shift+1 giving "!", sends s2; otherwise s2 is used, upper-cased when
            // Shift or Caps Lock is combined with Command.
            var s1 = theEvent.CharactersIgnoringModifiers; // key without command key transforms
            var s2 = theEvent.Characters; // key with command key transforms
            string chars;
            NSEventModifierMask m = theEvent.ModifierFlags;

            // Caps Lock is applied to the modifier-free characters by hand.
            if ((m & NSEventModifierMask.AlphaShiftKeyMask) != 0)
                s1 = s1.ToUpper();

            // If key combo with command key, use s1 (key without modifier + command key), but handle control char, alt & shift key + command key
            // http://lists.apple.com/archives/cocoa-dev/2004/Aug/msg01331.html
            if (s2.Length > 0 && s2[0] < ' ')
            {
                chars = s1;
            }
            else if (s2.Length > 0 && s2[0] < 128 && ((m & NSEventModifierMask.CommandKeyMask) == 0) && !s2.Equals(s1))
            {
                // Shifted and Option-composed ASCII characters are sent as produced, so the server
                // gets the final character rather than a rebuilt combination.
                chars = s2;
            }
            else
            {
                chars = s2;
                if ((m & (NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlphaShiftKeyMask)) != 0 && (m & NSEventModifierMask.CommandKeyMask) != 0)
                {
                    chars = chars.ToUpper();
                }
            }

            foreach (char ch in chars)
            {
                ushort keyEvent = ch;
                // Keypad characters below 0x40 are moved into the 0xF600 block, for example keypad
                // '5' (0x35) becomes 0xF635, so they use the keypad table rather than the ordinary
                // digit.
                if ((m & NSEventModifierMask.NumericPadKeyMask) != 0 && ch < 0x40)
                {
                    keyEvent += 0xf600;
                }
                ProcessUnicodeKeyEvent(keyEvent, flag);
            }

            return;
        }

        void ProcessUnicodeKeyEvent(ushort unicoderepeat, bool flag)
        {
            // Keys are translated to keysyms in the style of rdesktop's keymap, by Unicode block.
            int index = flag ? 1 : 0;

            // based on http://rdesktop.svn.sourceforge.net/viewvc/rdesktop/rdesktop/trunk/xkeymap.c
            uint ev = 0;

            // UTF-16 surrogates: a high surrogate is stored until its low half arrives, then both
            // are combined into 0x1000000 plus the code point. Example: U+1F600 arrives as D83D
            // then DE00; (0x3D << 10) + 0x200 = 0xF600, and 0x1010000 + 0xF600 = 0x101F600.
            if ((unicoderepeat & 0xf800) == 0xd800)
            {
                if ((unicoderepeat & 0x400) != 0)
                {
                    // A low surrogate with no stored high half is dropped.
                    if (m_unicodeSurrogate[index] == 0)
                        return;
                    ev = (uint)(0x1010000 + ((m_unicodeSurrogate[index] - 0xd800) << 10) + (unicoderepeat - 0xdc00));
                    m_unicodeSurrogate[index] = 0;
                }
                else
                {
                    m_unicodeSurrogate[index] = unicoderepeat;
                    return;
                }
            }
            else
            {
                // A non-surrogate key clears any unpaired high half.
                m_unicodeSurrogate[index] = 0;
                // The key is looked up in the table for its 128-character block, indexed by the
                // low 7 bits; for example U+0416 is in block 0x0400 and uses GetPage4()[0x16].
                switch (unicoderepeat & 0xff80)
                {
                    case 0x0000:
                    case 0x0080:
                        // Latin-1 keys use the full value as the index; a zero entry means the key
                        // is not sent.
                        ev = KeyConversionHelper.GetPage0()[unicoderepeat];
                        if (ev == 0)
                        {
                            return;
                        }
                        break;

                    case 0x0100:
                        ev = KeyConversionHelper.GetPage1()[unicoderepeat & 0x7f];
                        break;

                    case 0x0380:
                        ev = KeyConversionHelper.GetPage3()[unicoderepeat & 0x7f];
                        break;

                    case 0x0400:
                        ev = KeyConversionHelper.GetPage4()[unicoderepeat & 0x7f];
                        break;

                    case 0x0580:
                        // Only the upper half of this block, 0x05C0 to 0x05FF, has a table.
                        if ((unicoderepeat & 0x40) != 0)
                        {
                            ev = KeyConversionHelper.GetPage5()[unicoderepeat & 0x3f];
                        }
                        break;

                    case 0x0600:
                        ev = KeyConversionHelper.GetPage6()[unicoderepeat & 0x7f];
                        break;

                    case 0x0e00:
                        ev = KeyConversionHelper.GetPagee()[unicoderepeat & 0x7f];
                        break;

                    case 0x3080:
                        ev = KeyConversionHelper.GetPage30()[unicoderepeat & 0x7f];
                        break;

                    case 0xf600:
                        // Keypad characters made by ProcessKeyEvent; unmapped ones are dropped.
                        if (unicoderepeat < 0xf640)
                        {
                            ev = KeyConversionHelper.GetPagef6()[unicoderepeat & 0x3f];
                            if (ev == 0)
                                return;
                        }
                        break;

                    case 0xf700:
                        // AppKit reports function and arrow keys as characters in the 0xF700
                        // block; unmapped ones are dropped.
                        ev = KeyConversionHelper.GetPagef7()[unicoderepeat & 0x7f];
                        if (ev == 0)
                            return;
                        break;
                }
                if (ev == 0)
                {
                    // Any other character, or one whose table entry is 0, is sent as 0x1000000
                    // plus its code, for example U+4E2D becomes 0x1004E2D.
                    ev = unicoderepeat + 0x1000000u;
                }
            }

            // Same Super chord rule as in KeyDown: Tab ends the Super hold, and any other key is
            // wrapped in a Super press and release.
            if (flag && m_specialKeyDown)
            {
                if (ev == (uint)XKeySym.XK_Tab)
                {
                    m_specialKeyDown = false;
                }
                else
                {
                    m_launchedTab = true;
                    VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Super_L, true);
                }
            }

            VNClient.PostKeyEvent(m_client, 0, ev, flag);

            if (flag && m_specialKeyDown)
                VNClient.PostKeyEvent(m_client, 0, (ushort)XKeySym.XK_Super_L, false);
        }

        void InternalMouseEvent(byte button, int x, int y)
        {
            // Translate to remote framebuffer pixels
            if (m_connected)
            {
                // Window point to remote pixel: subtract the view's window origin, add the scroll
                // offset, remove the centering offset in scaled mode, and flip Y from AppKit's
                // bottom-left origin to the remote's top-left origin.
                var rendererView = m_renderer as NSView;

                if (rendererView != null)
                {
                    CGRect windowRect;

                    if (m_scrollView != null)
                    {
                        var docView = m_scrollView.ContentView;
                        windowRect = docView.ConvertRectToView(docView.Bounds, null);
                    }
                    else
                    {
                        windowRect = ConvertRectToView(rendererView.Bounds, null);
                    }
                    nfloat offsetX = 0;
                    nfloat offsetY = 0;

                    if (m_scrollView == null)
                    {
                        // The centering band from ResizeControl; example: view 800x600, image
                        // 800x450 gives offsets 0 and 75.
                        offsetX = ((int)Frame.Width - m_nativeSize.Width) / 2;
                        offsetY = ((int)Frame.Height - m_nativeSize.Height) / 2;
                    }

                    int adjustedX = (int)(((int)x) - windowRect.X + OriginX - offsetX);
                    // Example with the view at the window origin: a click at window y = 525, the
                    // top edge of the image, gives (450 + 75) - 525 = 0, and y = 75 gives 450, the
                    // bottom row.
                    int adjustedY = (int)((m_nativeSize.Height + offsetY) - (y - windowRect.Y + OriginY));


                    var point = GetInvertCoordinates(adjustedX, adjustedY);

                    // Coordinates are truncated to ushort for the native call.
                    VNClient.PostMouseEvent(m_client, button, (ushort)point.X, (ushort)point.Y);
                }
            }
        }

        void SetFrameBuffer()
        {
            // Points the native client at the current renderer buffer so frames are decoded
            // directly into it.
            VNClient.ViewSetFrameBuffer(m_client, m_renderer.MemoryBuffer.Handle);
        }

        void FlagChanged(NSEventModifierMask mask)
        {
            // On each modifier flags change, all four modifiers are posted with their current up
            // or down state, using the keysyms configured per connection; Super keysyms are
            // diverted to InternalGenericEvent instead.
            if (!m_connected)
                return;

            if (InternalGenericEvent(m_vncInfo.AltKeySymbol, (mask & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask) != true)
            {
                VNClient.PostKeyEvent(m_client, 0, (ushort)m_vncInfo.AltKeySymbol, (mask & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask);
                // Key state is stored by the keysym's low byte, for example Control_L at 0xE3,
                // which is where KeyDown looks for Control and Shift.
                m_keyPressed[(int)m_vncInfo.AltKeySymbol & 0xff] = (mask & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask;
            }

            if (InternalGenericEvent(m_vncInfo.CtrlKeySymbol, (mask & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask) != true)
            {
                VNClient.PostKeyEvent(m_client, 0, (ushort)m_vncInfo.CtrlKeySymbol, (mask & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask);
                m_keyPressed[(int)m_vncInfo.CtrlKeySymbol & 0xff] = (mask & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask;
            }

            if (InternalGenericEvent(m_vncInfo.ShiftKeySymbol, (mask & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask) != true)
            {
                VNClient.PostKeyEvent(m_client, 0, (ushort)m_vncInfo.ShiftKeySymbol, (mask & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask);
                m_keyPressed[(int)m_vncInfo.ShiftKeySymbol & 0xff] = (mask & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask;
            }

            if (InternalGenericEvent(m_vncInfo.CommandKeySymbol, (mask & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask) != true)
            {
                VNClient.PostKeyEvent(m_client, 0, (ushort)m_vncInfo.CommandKeySymbol, (mask & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask);
                m_keyPressed[(int)m_vncInfo.CommandKeySymbol & 0xff] = (mask & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask;
            }
        }

        /// <summary>
        /// Clip view that centers a document smaller than the visible area instead of pinning it to
        /// the bottom-left corner.
        /// </summary>
        class MouseIgnoreClip : NSClipView
        {

            public MouseIgnoreClip(CGRect rect) : base(rect)
            {
            }

            public MouseIgnoreClip() : base()
            {
            }

            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                CGRect rect = base.ConstrainBoundsRect(proposedBounds);

                NSView docView = this.DocumentView;
                if (docView != null)
                {
                    CGRect docFrame = docView.Frame;
                    // A negative origin shifts the document inward; example: a 1000 point wide
                    // clip view and an 800 point document give X = -100, so 100 points show on
                    // each side. Larger documents keep the base constraint and scroll normally.
                    if (proposedBounds.Width >= docFrame.Width)
                    {
                        rect.X = (proposedBounds.Width - docFrame.Width) / -2;
                    }
                    if (proposedBounds.Height >= docFrame.Height)
                    {
                        rect.Y = (proposedBounds.Height - docFrame.Height) / -2;
                    }
                }
                return rect;
            }
        }

        /// <summary>
        /// Values match the m_mouseDown indexes for Left, Middle and Right; Up and Down stand for
        /// wheel directions.
        /// </summary>
        enum MouseButton
        {
            Left = 0,
            Middle = 1,
            Right = 2,
            Up = 3,
            Down = 4,
        }
    }
}
