/*
 * Hosts a FreeRDP session inside an embedded macOS view and connects the client's events to the
 * view, menus and status tooltips. The constructor creates the client. Setup copies the
 * connection's size, keyboard, codec, gateway and drive settings onto it. Connect registers the
 * event handlers and starts the session. When the client reports a connection,
 * rdpClient_OnConnected attaches the remote view through SetupDisplay. On disconnects and IPC
 * failures the controller either rebuilds the client through Reconnect or ends in
 * CleanTimersAndEvents, which can start a half-second late-close timer that closes the tab or
 * notifies a pinned container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.NativeHelper;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using WIN = System.Windows.Forms;
using Core;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedFreeRDPViewController : EmbeddedRDPViewController
    {
        /// <summary>
        /// Each entry is a host name, a space and the Base64 DER of the first certificate the user
        /// accepted for it. The list lives only in memory, for the life of this controller.
        /// </summary>
        private readonly List<string> _trustedServers = new List<string>();
        private readonly ToolStripMenuItem _mnuSendCtrlAltDelete;
        private readonly ToolStripMenuItem _mnuSendRemoteSessionActionAppbar;
        private readonly ToolStripMenuItem _mnuSendRemoteSessionActionAppSwitch;
        private readonly ToolStripMenuItem _mnuSendRemoteSessionActionCharms;
        private readonly ToolStripMenuItem _mnuSendRemoteSessionActionStartScreen;
        private readonly ToolStripMenuItem _mnuViewOnly;
        /// <summary>
        /// Set once the first credential or certificate prompt has waited for the undocked window
        /// to reach full screen, so later prompts skip that wait.
        /// </summary>
        private bool _fullscreen;
        private BaseFreeRDPClient _freeRdpClient;
        /// <summary>
        /// Guards Terminate so that the client is disposed and the view released only once, even if
        /// Terminate runs again.
        /// </summary>
        private bool _clientDisposed;
        private bool _isViewOnly;
        /// <summary>
        /// Disabled until a failed connect or a final disconnect enables it. Its Elapsed handler
        /// then closes the tab, or notifies the pinned container.
        /// </summary>
        private readonly Timer _lateCloseTimer;
        private OpenConnectionMode _openConnectionMode;
        /// <summary>
        /// _sendNumlock asks for NumLock on the next successful connect; _numlockSent stops Setup
        /// from asking again after a reconnect.
        /// </summary>
        private bool _sendNumlock;
        private bool _numlockSent;
        /// <summary>
        /// True after CleanTimersAndEvents. It makes Connected report false and makes disconnect
        /// events be ignored until Reconnect clears it.
        /// </summary>
        private bool _terminated;

        public EmbeddedFreeRDPViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
        {
            // Fires every 500 ms while enabled, on a timer thread because no synchronizing object
            // is set. Each handler path disables it again.
            _lateCloseTimer = new Timer(500) { Enabled = false };
            _lateCloseTimer.Elapsed += late_close_timer_Elapsed;
            // Each ribbon item's Command targets this controller with the NSObject overload, which
            // is exported as an Objective-C selector further down.
            _mnuSendCtrlAltDelete = new ToolStripMenuItem() { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, RibbonLargeImage = ImageResources.RibbonControlAltDeleteLarge, RibbonSmallImage = ImageResources.RibbonControlAltDeleteSmall, Name = "mnuSendCtrlAltDelete", Text = UIResources.mnuSendCtrlAltDelete, Command = new Command { Target = this, Handler = mnuSendCtrlAltDelete_Click } };
            _mnuSendRemoteSessionActionCharms = new ToolStripMenuItem() { RibbonLargeImage = ImageResources.RibbonCharmsLarge, RibbonSmallImage = ImageResources.RibbonCharmsSmall, Name = "mnuSendRemoteSessionActionCharms", Text = UIResources.mnuSendRemoteSessionActionCharms, Command = new Command { Target = this, Handler = mnuSendRemoteSessionActionCharms_Click } };
            _mnuSendRemoteSessionActionAppbar = new ToolStripMenuItem() { RibbonLargeImage = ImageResources.RibbonAppBarLarge, RibbonSmallImage = ImageResources.RibbonAppBarSmall, Name = "mnuSendRemoteSessionActionAppbar", Text = UIResources.mnuSendRemoteSessionActionAppbar, Command = new Command { Target = this, Handler = mnuSendRemoteSessionActionAppBar_Click } };
            _mnuSendRemoteSessionActionStartScreen = new ToolStripMenuItem() { RibbonLargeImage = ImageResources.RibbonStartScreenLarge, RibbonSmallImage = ImageResources.RibbonStartScreenSmall, Name = "mnuSendRemoteSessionActionStartScreen", Text = UIResources.mnuSendRemoteSessionActionStartScreen, Command = new Command { Target = this, Handler = mnuSendRemoteSessionActionStartScreen_Click } };
            _mnuSendRemoteSessionActionAppSwitch = new ToolStripMenuItem() { RibbonLargeImage = ImageResources.RibbonAppSwitchLarge, RibbonSmallImage = ImageResources.RibbonAppSwitchSmall, Name = "mnuSendRemoteSessionActionAppSwitch", Text = UIResources.mnuSendRemoteSessionActionAppSwitch, Command = new Command { Target = this, Handler = mnuSendRemoteSessionActionAppSwitch_Click } };
            _mnuViewOnly = new ToolStripMenuItem() { LargeImage = ImageResources.RibbonViewOnlyLarge, RibbonLargeImage = ImageResources.RibbonViewOnlyLarge, RibbonSmallImage = ImageResources.RibbonViewOnlySmall, Name = "mnuViewOnly", Text = UIResources.mnuViewOnly, Command = new Command { Target = this, Handler = mnuViewOnly_Click } };

            // The session log file for this connection is deleted before any client exists, so the
            // log holds only this session.
            Managers.SessionLogsManager.DeleteLogFile(Connection);

            // The client is created here, not in Connect, because Setup and the size properties
            // read and write it before any connection starts.
            _freeRdpClient = FreeRDPClientFactory.Create(Connection);
        }

        public override bool Connected
        {
            get
            {
                try
                {
                    // The client must exist, this controller must not be terminated, and the
                    // client's Connected value must be positive. An exception while reading the
                    // client is logged and treated as not connected.
                    return Client != null && !_terminated && Client.Connected > 0;
                }
                catch (Exception e)
                {
                    Managers.LogManager.LogDebug(e, false, true);
                    return false;
                }
            }
        }

        public override IEnumerable<IToolStripMenuItem> ContextualActions
        {
            get
            {
                List<IToolStripMenuItem> items = new List<IToolStripMenuItem> { _mnuSendCtrlAltDelete, _mnuSendRemoteSessionActionCharms, _mnuSendRemoteSessionActionAppbar, _mnuSendRemoteSessionActionStartScreen, _mnuSendRemoteSessionActionAppSwitch, _mnuViewOnly };
                // Only items that SetControlStates made visible are returned. The array is a fresh
                // copy on each read.
                return items.Where(item => item.Visible).ToArray();
            }
        }

        public new RDMBaseView View
        {
            get
            {
                try
                {
                    // A disposed native view throws on access. It is logged and returned as null,
                    // which is why most callers below check View for null.
                    return (RDMBaseView) base.View;
                }
                catch (ObjectDisposedException e)
                {
                    LogManager.LogError(e.ToString());
                    return null;
                }
            }
            set => base.View = value;
        }

        protected override IRDPClient Client => _freeRdpClient;
        protected override Timer LateCloseTimer => _lateCloseTimer;

        int DesktopHeightMod4
        {
            get
            {
                // Rounds the view height down to a multiple of 4: 601 becomes 600 and 603 becomes
                // 600, while 600 stays 600.
                var newDesktopHeight = (int)View.Frame.Size.Height;
                while (newDesktopHeight % 4 != 0)
                    newDesktopHeight--;
                return newDesktopHeight;
            }
        }

        int DesktopWidthMod4
        {
            get
            {
                // Same rounding for width: a 1023-point frame gives a 1020-pixel desktop width.
                var newDesktopWidth = (int)View.Frame.Size.Width;
                while (newDesktopWidth % 4 != 0)
                    newDesktopWidth--;
                return newDesktopWidth;
            }
        }

        public override bool Connect()
        {
            // Handlers must be attached before Connect so that authentication, certificate and
            // connected events raised during the handshake reach this controller.
            SetEvents();

            try
            {
                View.Text = string.Format(UIResources.EmbeddedViewToolTip, Client.Server).ToNSString();
                View.ShowProgressIndicator = true;
                EmbeddedContainer.IsProcessing = true;
                // On failure the view shows the error, the processing state is cleared, a tooltip
                // is raised and the tab is closed. Connect then returns false without focusing or
                // starting keep-alive.
                _freeRdpClient.Connect();
            }
            catch (Exception ex)
            {
                View.Text = MsgResources.UnableToConnectToTheHost.ToNSString();
                View.ShowProgressIndicator = false;
                EmbeddedContainer.IsProcessing = false;
                ShowUnableToConnect();
                Close();
                LogManager.LogDebug(ex, false, true);
                return false;
            }
            Client.Focus();

            KeepAlive();
            return true;
        }

        public override void LoadView()
        {
            // Placeholder 400×400 frame showing the loading text. Setup later sizes the desktop
            // from this view's frame, so it should be laid out in its container by then.
            View = new RDMBaseView(new CGRect(0, 0, 400, 400))
            {
                BackgroundColour = ColorConstants.DefaultBackground,
                Text = UIResources.Loading.ToNSString(),
                ShowProgressIndicator = false,
                PreventDrawingWithSubViews = false
            };

            base.LoadView();
        }

        public override void LogOffMacro()
        {
            try
            {
                if (!Connected) return;
                // Both the IRDPClient view (Client) and the concrete client must report a
                // connection; either at zero or below ends the macro with nothing sent.
                if (Client == null || Client.Connected < 1 || _freeRdpClient == null || _freeRdpClient.Connected < 1) return;

                // Servers with the Remote Desktop Services role get a single key chord. Other
                // servers get two sends with a 250 ms pause between them.
                if (Connection != null && Connection.IsOfServerRole(ServerFeatureRole.RemoteDesktopServices))
                {
                    _freeRdpClient.SendKey(46, 29);
                }
                else
                {
                    _freeRdpClient.SendKey(19, 91);
                    Kernel.UIService.Sleep(250);
                    _freeRdpClient.SendKey(30, 29);
                }

                // The option picks which arrow key is typed next. Any value other than Left or
                // Right, including unknown ones, falls through to Down.
                switch (OptionManager.Options.RDPLogOffMacroType)
                {
                    case RDPLogOffMacroType.Left:
                        _freeRdpClient.SendKeystrokes("{LEFT}");
                        break;
                    case RDPLogOffMacroType.Right:
                        _freeRdpClient.SendKeystrokes("{RIGHT}");
                        break;
                    default:
                    case RDPLogOffMacroType.Down:
                        _freeRdpClient.SendKeystrokes("{DOWN}");
                        break;
                }

                // After a 100 ms pause one final key is sent. An IPC failure anywhere in the macro
                // tears the session down through ShowIPCDisconnect, with no reconnect.
                Kernel.UIService.Sleep(100);
                _freeRdpClient.SendKey(28);
            }
            catch (RdpIpcException e)
            {
                ShowIPCDisconnect(e);
            }
        }

        public override void NotifyPinnedClose()
        {
            // Stops the late-close timer so it cannot fire again while the pinned close runs
            // through ThreadManager.Invoke.
            _lateCloseTimer.Enabled = false;
            ThreadManager.Invoke(() => { base.NotifyPinnedClose(); }, false, false);
        }

        public override void Reconnect()
        {
            // A user-requested reconnect first disconnects the live session. ReconnectOnDisconnect
            // passes false because the session is already down.
            Reconnect(true);
        }

        public void Reconnect(bool disconnect)
        {
            if (EmbeddedContainer == null || Client == null)
                return;

            // Set before anything is torn down, so rdpClient_OnConnected and
            // RdpClient_OnDisconnected ignore events from either client while it is swapped.
            Reconnecting = true;

            try
            {
                EmbeddedContainer.IsProcessing = true;
                // Handlers come off the old client before it is disposed and the field is
                // replaced. Afterwards UnregisterClientEvents could only reach the new client.
                UnregisterClientEvents();
                if (disconnect)
                    _freeRdpClient.Disconnect();
                UnloadView();
                _freeRdpClient.Dispose();
                // OnWillReconnect reruns Setup against the new client, then SetEvents attaches the
                // handlers before Connect, following the same order as the first connect.
                _freeRdpClient = FreeRDPClientFactory.Create(Connection);
                OnWillReconnect(this, EventArgs.Empty);
                SetEvents();
                Reconnecting = false;
                Visible = true;
                _freeRdpClient.Connect();
                // Cleared only after Connect returns without throwing; a failure leaves the
                // controller closing with its previous terminated state.
                _terminated = false;
            }
            catch (Exception ex)
            {
                EmbeddedContainer.IsProcessing = false;
                if (View != null)
                {
                    View.Text = MsgResources.UnableToConnectToTheHost.ToNSString();
                    View.ShowProgressIndicator = false;
                }
                ShowUnableToConnect();
                Close();
                LogManager.LogDebug(ex, false, true);
            }
        }

        public override bool Release()
        {
            // The client is torn down only when the base class agrees to release; otherwise
            // nothing changes and false is returned.
            if (!base.Release()) return false;
            Terminate();
            return true;
        }

        public override void SetControlStates(Connection currentConnection)
        {
            // All six ribbon items share one rule: they are shown and enabled only when
            // ConnectionManager.IsReady is true and a connection is current.
            _mnuSendCtrlAltDelete.Visible = _mnuSendCtrlAltDelete.Enabled = ConnectionManager.IsReady && currentConnection != null;
            _mnuSendRemoteSessionActionCharms.Visible = _mnuSendRemoteSessionActionCharms.Enabled = ConnectionManager.IsReady && currentConnection != null;
            _mnuSendRemoteSessionActionAppbar.Visible = _mnuSendRemoteSessionActionAppbar.Enabled = ConnectionManager.IsReady && currentConnection != null;
            _mnuSendRemoteSessionActionStartScreen.Visible = _mnuSendRemoteSessionActionStartScreen.Enabled = ConnectionManager.IsReady && currentConnection != null;
            _mnuSendRemoteSessionActionAppSwitch.Visible = _mnuSendRemoteSessionActionAppSwitch.Enabled = ConnectionManager.IsReady && currentConnection != null;
            _mnuViewOnly.Visible = _mnuViewOnly.Enabled = ConnectionManager.IsReady && currentConnection != null;
            try
            {
                // The check mark follows the client's read-only state, while the icons below
                // follow the local _isViewOnly flag that mnuViewOnly_Click writes.
                _mnuViewOnly.Checked = (_freeRdpClient.IsReadOnly);
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }

            if (_isViewOnly)
            {
                _mnuViewOnly.RibbonSmallImage = ImageResources.RibbonViewOnlyDisableSmall;
                _mnuViewOnly.RibbonLargeImage = ImageResources.RibbonViewOnlyDisableLarge;
            }
            else
            {
                _mnuViewOnly.RibbonSmallImage = ImageResources.RibbonViewOnlySmall;
                _mnuViewOnly.RibbonLargeImage = ImageResources.RibbonViewOnlyLarge;
            }
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _openConnectionMode = openConnectionMode;
            // A connection that already had NumLock sent keeps _sendNumlock false, even though
            // OnWillReconnect calls Setup again.
            _sendNumlock = connection.RDP.SendNumLockAfterConnect && !_numlockSent;

            try
            {
                // The desktop size and external certificate handling are set before base.Setup,
                // which may read or change them.
                Client.DesktopWidth = DesktopWidthMod4;
                Client.DesktopHeight = DesktopHeightMod4;
                _freeRdpClient.ExternalCertificateManagement = true;
                if (base.Setup(connection, openConnectionMode))
                {
                    _freeRdpClient.WindowsKeyPassthrough = connection.RDP.WindowsKeyPassthroughMac;
                    _freeRdpClient.WindowsKeyCutPaste = connection.RDP.WindowsKeyPassthroughMac && connection.RDP.WindowsKeyCutPasteMac;

                    if (connection.RDP.RestrictedAdminMode)
                    {
                        _freeRdpClient.ConnectToServerConsole = true;
                        _freeRdpClient.RestrictedAdminMode = true;
                    }

                    // The preferred size is captured before the chrome subtraction below, so it
                    // keeps the full rounded view size.
                    View.PreferredSize = new CGSize(Client.DesktopWidth, Client.DesktopHeight);

                    // The window-chrome adjustment applies only to undocked connections whose
                    // screen size is not a fit-to-window mode and that are not opened for
                    // diagnostics.
                    if (!(connection.ScreenSize == ScreenSize.FitToWindow || openConnectionMode == OpenConnectionMode.ConnectionDiagnostic || connection.ScreenSize == ScreenSize.FitToWindowControlSize) && connection.Undocked)
                    {
                        //Handling the dimension of the resizable container window
                        if (connection.RDP.AccomodateWindowChromeMac)
                        {
                            if (View.Window.WindowController is BaseWindowController baseWindow)
                            {
                                // Example: a 900-point desktop height with a 28-point title bar
                                // becomes 872. Full-screen containers also lose the window chrome
                                // height.
                                Client.DesktopHeight -= (int)baseWindow.WindowDecorationSize.Height;

                                if (connection.ScreenSize == ScreenSize.FullScreenContainer)
                                {
                                    Client.DesktopHeight -= (int)baseWindow.WindowChromeSize.Height;
                                }
                            }
                        }
                    }

                    if (connection.RDP.Compression)
                    {
                        // Compression levels below zero are never passed on, so the client keeps
                        // its own level.
                        if ((int)connection.RDP.CompressionLevel >= 0)
                        {
                            _freeRdpClient.CompressionLevel = (uint)connection.RDP.CompressionLevel;
                        }
                    }

                    _freeRdpClient.InvertHungarianCharacter = connection.RDP.InvertHungarianCharactersMac;

                    SetRdpKeyMask(NSEventModifierMask.AlternateKeyMask, connection.RDP.AlternateKeyMask);
                    SetRdpKeyMask(NSEventModifierMask.CommandKeyMask, connection.RDP.CommandKeyMask);
                    SetRdpKeyMask(NSEventModifierMask.ControlKeyMask, connection.RDP.ControlKeyMask);
                    SetRdpKeyMask(NSEventModifierMask.ShiftKeyMask, connection.RDP.ShiftKeyMask);

                    // Each mapped shortcut becomes a dictionary with the five keys enabled,
                    // localKeyCode, localMask, remoteKeyCode and remoteMask, in that order of
                    // values.
                    _freeRdpClient.MappedShortcuts = OptionManager.Options.RDPMappedShortcutsArray.Select(shortcut => NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSNumber(shortcut.Enabled), new NSNumber(shortcut.LocalKeyCode), new NSNumber(shortcut.LocalMasks), new NSNumber(shortcut.RemoteKeyCode), new NSNumber(shortcut.RemoteMasks) }, new NSObject[] { new NSString("enabled"), new NSString("localKeyCode"), new NSString("localMask"), new NSString("remoteKeyCode"), new NSString("remoteMask") })).ToArray();

                    _freeRdpClient.SupportMonitorLayoutPdu = false;
                    FreeRDPCodecLevel codecLevel = connection.RDP.FreeRDPCodecLevel;
                    // OSDefault on the connection defers to the application-wide FreeRDP codec
                    // level.
                    if (codecLevel == FreeRDPCodecLevel.OSDefault)
                        codecLevel = Kernel.OptionService.FreeRDPCodecLevel;

                    // These checks depend on the codec enum order: Level7 and above turn on
                    // RemoteFX and its related output flags with 32-bit colour, and Level8 adds
                    // the graphics pipeline.
                    if (codecLevel >= FreeRDPCodecLevel.Level7)
                    {
                        _freeRdpClient.RemoteFxCodec = true;
                        _freeRdpClient.FastPathOutput = true;
                        _freeRdpClient.LargePointerFlag = true;
                        _freeRdpClient.FrameMarkerCommandEnabled = true;
                        _freeRdpClient.ColorDepth = Kernel.RDPService.GetColorIntValue(ScreenColor.HighColor32Bits);
                    }

                    //Microsoft Hyper-V enhanced session mode
                    if (connection.RDP.RDPType != RDPType.Hyper_V && codecLevel >= FreeRDPCodecLevel.Level8)
                        _freeRdpClient.SupportGraphicPipeline = true;

                    return true;
                }
            }
            catch (RdpIpcException ex)
            {
                View.ShowMessage(UIResources.RDP, ex.Message, View.Window);
                LogManager.LogError(ex);
            }

            return false;
        }

        public override void Terminate()
        {
            // The client is disposed and the view released at most once. base.Terminate still runs
            // on every call.
            if (!_clientDisposed)
            {
                _freeRdpClient?.Dispose();
                View.Release();
                _clientDisposed = true;
            }
            base.Terminate();
        }

        protected override void CloseClient()
        {
            // Nothing is sent when the client reports no connection. A per-connection True always
            // logs off, Default uses the global option, and any other value only disconnects.
            if (Client.Connected != 0)
            {
                if ((OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default)
                    || Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                {

                    Managers.LogOffManager.LogOffConnection(Connection, true);
                }
                else
                {
                    Client.Disconnect();
                }
            }
        }

        protected override void RdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            // Events raised while the client is being swapped, or after cleanup, are ignored.
            if (Reconnecting || _terminated) return;
            // The count before the decrement decides the retry. A count of 1 allows one retry and
            // leaves 0. A count of 0 allows none and leaves -1.
            int remainingTry = ReconnectAttemptCount;
            ReconnectAttemptCount--;
            bool retry = remainingTry > 0;

            if (View != null)
            {
                if (e != null)
                {
                    switch (e.discReason)
                    {
                        // This code only changes the text to the cancelled message, and the retry
                        // decision is left as it was.
                        case 0x1BADB002:
                            View.Text = UIResources.CanceledByUser.ToNSString();
                            break;
                        // These four reason codes show a plain disconnected message and always
                        // suppress a retry.
                        case 1:
                        case 2:
                        case 11:
                        case 12:
                            View.Text = MsgResources.Disconnected.ToNSString();
                            retry = false;
                            break;
                        // Reason 5 shows the client's error description, logs it and suppresses a
                        // retry. The default case does the same but keeps the retry decision.
                        case 5:
                            var errorDescription = Client.GetErrorDescription((uint)e.discReason, (uint)Client.ExtendedDisconnectReason);
                            View.Text = errorDescription.ToNSString();
                            LogManager.LogError(errorDescription);
                            retry = false;
                            break;
                        default:
                            errorDescription = Client.GetErrorDescription((uint)e.discReason, (uint)Client.ExtendedDisconnectReason);
                            View.Text = errorDescription.ToNSString();
                            LogManager.LogError(errorDescription);
                            break;
                    }
                }
            }

            if (Client != null)
                ShowDisconnected();

            if (OptionManager.Options.DebugLevel > 0 && e != null && Client != null)
                LogManager.LogInfo(UIResources.EmbeddedRDPViewControllerExitReason + e.discReason + " extended: " + Client.ExtendedDisconnectReason);

            // Reconnect happens only when a retry is allowed and the connection has
            // auto-reconnection on. Otherwise the session is finalised.
            if (retry && ReconnectOnDisconnect())
            {
                return;
            }

            CleanTimersAndEvents();
        }

        protected override void RdpClient_OnFatalError(object sender, IMsTscAxEvents_OnFatalErrorEvent e)
        {
            // Clears the progress state and removes the remote view before the base handler runs.
            View.Text = MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;
            ShowDisconnected();
            EmbeddedContainer.IsProcessing = false;
            UnloadView();
            base.RdpClient_OnFatalError(sender, e);
        }

        protected override void SetEvents()
        {
            // Removing first makes SetEvents safe to call more than once. Removing a handler that
            // was never added is a no-op for C# events, so no handler is attached twice.
            UnregisterClientEvents();
            _freeRdpClient.OnAuthenticate += rdpClient_OnAuthenticate;
            _freeRdpClient.OnConnected += rdpClient_OnConnected;
            _freeRdpClient.OnCertificateValidate += rdpClient_OnCertificateValidate;
            _freeRdpClient.OnX509CertificateValidate += _freeRdpClient_OnX509CertificateValidate;
            _freeRdpClient.OnWillReconnect += OnWillReconnect;
            _freeRdpClient.OnIpcException += OnIpcException;
            base.SetEvents();
        }

        protected override void SetRdpClientTransportSettings2(Connection connection, IMsRdpClientTransportSettings2 rdpClientTransportSettings2)
        {
            // The gateway is on only when the connection's own gateway server settings are used
            // and its usage method is not "don't use a gateway".
            _freeRdpClient.GatewayEnabled = UseGateway(connection.RDP);
            _freeRdpClient.GatewayBypassLocal = Connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.UseTheseGatewaySettings && Connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.UseTheseGatewayServerSettings;

            FreeRDPGatewayTransport gatewayTransport = GetGatewayTransport(Connection.RDP);
            // The transport is a flag set tested bit by bit. A value with both Http and Rpc set
            // enables both transports.
            _freeRdpClient.GatewayHttpTransport = ((gatewayTransport & FreeRDPGatewayTransport.Http) == FreeRDPGatewayTransport.Http);
            _freeRdpClient.GatewayRPCTransport = ((gatewayTransport & FreeRDPGatewayTransport.Rpc) == FreeRDPGatewayTransport.Rpc);

            _freeRdpClient.CredentialsFromStdin = false;
            base.SetRdpClientTransportSettings2(connection, rdpClientTransportSettings2);
        }

        protected override void SetRedirectDrives(Connection connection, IMsRdpClientAdvancedSettings5 advancedSettings6)
        {
            if (connection == null || connection.RDP == null || _freeRdpClient == null)
                return;

            // Home and root redirection need the connection's hard-drive option plus the
            // macOS-specific flag.
            _freeRdpClient.RedirectHomeDrive = connection.UsesHardDrives && connection.RDP.RedirectHomeMac;
            _freeRdpClient.RedirectAllDrives = connection.UsesHardDrives && connection.RDP.RedirectRootMac;

            if (connection.RDP.RedirectDrivesMac)
            {
                if (connection.RDP.RedirectedDrivesMac != null)
                {
                    foreach (var redirectedDriveMac in connection.RDP.RedirectedDrivesMac)
                    {
                        // The share name is the last path segment. For example, /Users/shared/Docs
                        // is shared as Docs, and an empty path or "/" uses the root-volume label.
                        var drive = string.IsNullOrWhiteSpace(redirectedDriveMac) || redirectedDriveMac == "/"
                            ? UIResources.RDPGeneralOptionsRootVolume
                            : redirectedDriveMac.Split('/').Last();
                        _freeRdpClient.RedirectDrive(drive, redirectedDriveMac);
                    }
                }
            }
        }

        private static FreeRDPGatewayTransport GetGatewayTransport(RDPConnection rdpConfig)
        {
            // OSDefault defers to the application-wide gateway transport option.
            return rdpConfig.FreeRDPGatewayTransport == FreeRDPGatewayTransport.OSDefault ? Kernel.OptionService.FreeRDPGatewayTransport : rdpConfig.FreeRDPGatewayTransport;
        }

        private bool ReconnectOnDisconnect()
        {
            if (Connection.AutoReconnection)
            {
                LogManager.LogInfo(UIResources.RDPConnectorTryToReconnect + ReconnectAttemptCount.ToString());
                // Passes false because the session is already gone, so Reconnect skips Disconnect
                // and only rebuilds the client. It returns true even if that rebuild then fails.
                Reconnect(false);
                return true;
            }
            return false;
        }

        private void CleanTimersAndEvents()
        {
            // Marks the session finished first, so Connected turns false and later disconnect
            // events are ignored.
            _terminated = true;

            if (EmbeddedContainer != null)
            {
                EmbeddedContainer.IsProcessing = false;
            }

            if (View != null)
            {
                View.ShowProgressIndicator = false;
            }
            UnloadView();

            // With auto-close on, the tab closes or notifies its pin about half a second later,
            // through the late-close timer.
            if (OptionManager.Options.AutoCloseTabOnDisconnect && LateCloseTimer != null)
                LateCloseTimer.Enabled = true;

            ((IMainForm) ApplicationManager.MainForm).SetControlStates();
        }

        private bool SetupDisplay()
        {
            if (View == null)
            {
                return false;
            }

            try
            {
                // With smart sizing the RDP view becomes a direct subview, centred and free to
                // resize on every side. Example: a 1000-wide view and an 800-wide RDP view give an
                // x origin of 100.
                if (_freeRdpClient.SmartSizing)
                {
                    _freeRdpClient.RDPView.SetFrameOrigin(new CGPoint((View.Bounds.Width - _freeRdpClient.RDPView.Frame.Width) / 2, (View.Bounds.Height - _freeRdpClient.RDPView.Frame.Height) / 2));
                    _freeRdpClient.RDPView.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.WidthSizable;
                    View.AddSubview(_freeRdpClient.RDPView);
                    _freeRdpClient.SmartResize();
                }
                else
                {
                    // Without smart sizing the RDP view keeps its desktop size inside a scroll
                    // view that fills this view.
                    var scrollView = new FixedScrollView(View.Bounds)
                    {
                        AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable
                    };
                    View.AddSubview(scrollView);

                    scrollView.DocumentView = _freeRdpClient.RDPView;
                    scrollView.ScrollerStyle = NSScrollerStyle.Legacy;
                    scrollView.BorderType = NSBorderType.NoBorder;
                    scrollView.HasHorizontalScroller = true;
                    scrollView.HasVerticalScroller = true;
                    scrollView.AutohidesScrollers = true;
                    scrollView.BackgroundColor = View.BackgroundColour;

                    NSView rdpView = (NSView)scrollView.DocumentView;
                    // Replacing ContentView brings in a new clip view with no document, so the RDP
                    // view is read out first and assigned again to the centering clip view.
                    var centeringClipView = new MRDPCenteringClipView(rdpView.Frame);
                    scrollView.ContentView = centeringClipView;
                    scrollView.DocumentView = rdpView;
                    centeringClipView.BackgroundColor = View.BackgroundColour;
                    centeringClipView.CenterView();
                }

            }
            catch (RdpIpcException ex)
            {
                // An IPC failure makes the caller close the tab; focus is given only after the
                // view is attached.
                LogManager.LogError(ex);
                return false;
            }
            _freeRdpClient.Focus();

            return true;
        }

        private void DoAfterLoginProgram()
        {
            if (String.IsNullOrEmpty(Connection.RDP.AfterLoginProgram)) return;
            // AfterLoginDelay is in milliseconds. The timer is stopped on its first tick, so the
            // program is typed at most once.
            var delay = new Timer(Connection.RDP.AfterLoginDelay);
            delay.Elapsed += delegate
            {
                delay.Stop();
                // The tick comes on a timer thread after the delay, so the session is checked
                // again before any key is sent.
                if (!Connected)
                    return;
                try
                {
                    // Sends the same opening sequence as the non-RDS log-off macro, then types the
                    // configured program text and sends one closing key.
                    _freeRdpClient.SendKey(19, 91);
                    Kernel.UIService.Sleep(250);
                    _freeRdpClient.SendKey(30, 29);
                    _freeRdpClient.SendKeystrokes(Connection.RDP.AfterLoginProgram);
                    Kernel.UIService.Sleep(100);
                    _freeRdpClient.SendKey(28);
                }
                catch (RdpIpcException ex)
                {
                    OnIpcException(ex);
                }
            };
            delay.Start();
        }

        private void ShowIPCDisconnect(RdpIpcException ex)
        {
            LogManager.LogError(ex);
            // Unlike OnIpcException, this always finalises the session and never tries to
            // reconnect.
            View.Text = UIResources.CanceledByUser.ToNSString();
            CleanTimersAndEvents();
        }

        void OnIpcException(RdpIpcException ex)
        {
            LogManager.LogError(ex);
            View.Text = UIResources.CanceledByUser.ToNSString();
            // The post-decrement compares the old count. A count of 0 or below cleans up at once.
            // Otherwise a reconnect is tried, and cleanup follows only if auto-reconnection is
            // off.
            if (ReconnectAttemptCount-- <= 0 || !ReconnectOnDisconnect())
                CleanTimersAndEvents();
        }

        void OnWillReconnect(object sender, EventArgs e)
        {
            // Runs both as a client event and directly from Reconnect, re-applying the stored open
            // mode to the current client.
            Setup(Connection, _openConnectionMode);
            // In container-size mode the desktop is sized again from the view's current frame,
            // rounded down to multiples of 4.
            if (ContainerSize)
            {
                Client.DesktopWidth = DesktopWidthMod4;
                Client.DesktopHeight = DesktopHeightMod4;
            }
            Reconnecting = false;
        }

        void rdpClient_OnAuthenticate(object sender, OnAuthenticateEventArgs e)
        {
            // Waits for any pending full-screen transition before showing the sheet, then builds
            // and runs the prompt on the main thread.
            WaitForFullscreen();
            InvokeOnMainThread(() =>
            {
                RDPCredentialPromptViewController credentialPromptViewController;
                try
                {
                    // If reading the client throws here, the handler returns without setting
                    // e.Authenticate.
                    credentialPromptViewController = new RDPCredentialPromptViewController(Client.Server) { Username = Client.UserName ?? string.Empty, Domain = e.Domain, ServerExplanation = String.Format(MsgResources.PleaseEnterYourCredentialsForX, e.ServerHostname), Title = e.AuthenticateGateway ? UIResources.FrmRDPGatewayCredentials_WizardTitle : null };
                }
                catch (RdpIpcException ex)
                {
                    LogManager.LogError(ex);
                    return;
                }

                // OK copies the entered values, with nulls turned into empty strings. Any other
                // result refuses authentication.
                if (DialogHelper.RunSheetForController(credentialPromptViewController,
                        View.Window) == WIN.DialogResult.OK)
                {
                    e.Username = credentialPromptViewController.Username ?? string.Empty;
                    e.Password = credentialPromptViewController.Password ?? string.Empty;
                    e.Domain = credentialPromptViewController.Domain ?? string.Empty;
                    e.Authenticate = true;
                }
                else
                {
                    e.Authenticate = false;
                }
            });
        }

        void rdpClient_OnCertificateValidate(object sender, OnCertificateValidateEventArgs e)
        {
            WaitForFullscreen();

            InvokeOnMainThread(() => //Ensuring GUI operations are on the same thread as main WIndow.
            {
                // The user's answer to the confirmation becomes the certificate's validity; this
                // path keeps no trust list.
                e.IsValid = Kernel.UIService.ShowConfirmationMessage(UIResources.RDPConnectorCertificateWarning, string.Format(UIResources.RDPConnectorCertificateWarningMessage, e.CertificateFingerprint), View.Window.ToIWindow(), false);
            });
        }

        private void rdpClient_OnConnected(object sender, OnConnectedEventArgs e)
        {
            // A connected event that arrives while the client is being swapped is ignored;
            // Reconnect's own flow handles the new client.
            if (Reconnecting) return;

            if (EmbeddedContainer != null)
            {
                EmbeddedContainer.IsProcessing = false;
            }
            // Removes any earlier remote view, so a new connection's SetupDisplay does not stack a
            // second one.
            UnloadView();

            if (OptionManager.Options != null)
            {
                if (OptionManager.Options.DebugLevel > 0 && e != null)
                    LogManager.LogInfo(UIResources.RDPConnectorStatusMessage + e.Message);
            }

            if (e != null && e.Connected)
            {
                // When the display cannot be attached, the tab is closed and neither the
                // after-login program nor NumLock runs.
                if (!SetupDisplay())
                {
                    Close();
                    return;
                }
                View.Text = NSString.Empty;
                View.ShowProgressIndicator = false;
            }
            else
            {
                if (View != null && e != null)
                {
                    if (e.Message != null)
                    {
                        View.ShowProgressIndicator = false;

                        // A connection the user prevented shows the cancelled label and is not
                        // logged as an error.
                        if (RDPHelper.GetConnectError(e.Result) != RDPHelper.ConnectError.UserPreventedConnection)
                        {
                            View.Text = new NSString(MsgResources.ConnectionFailed + " : " + e.Message);
                            LogManager.LogError(e.Message);
                        }
                        else
                        {
                            View.Text = UIResources.lblCanceled.ToNSString();
                        }
                    }
                }

                if (Client != null)
                    ShowUnableToConnect();

                // A failed connect uses the same delayed auto-close as a final disconnect.
                if (OptionManager.Options.AutoCloseTabOnDisconnect && LateCloseTimer != null)
                    LateCloseTimer.Enabled = true;
            }

            ((IMainForm)ApplicationManager.MainForm).SetControlStates();
            // Also called after a failed connect. Its timer checks Connected before sending
            // anything.
            DoAfterLoginProgram();

            // NumLock is sent only after the first connect, so a reconnect does not toggle it again.
            if (_sendNumlock)
            {
                SendNumlockKey();
                _sendNumlock = false;
                _numlockSent = true;
            }
        }

        void _freeRdpClient_OnX509CertificateValidate(object sender, OnX509CertificateValidateEventArgs e)
        {
            WaitForFullscreen();

            // A host accepted once with a certificate is trusted with that certificate for the rest
            // of this controller's life, reconnects included; another certificate asks again.
            string trustedCertificate = e.SessionHost + " " + System.Convert.ToBase64String(e.CertificateTrust[0].DerData.ToArray());
            // A match skips the panel entirely, so a reconnect to the same host with the same
            // certificate is silent.
            if (_trustedServers.Contains(trustedCertificate))
            {
                e.IsValid = true;
                return;
            }

            ThreadManager.Invoke(() => //Ensuring GUI operations are on the same thread as main Window.
            {
                CertificateTrustPanel certificateTrustPanel = CertificateTrustPanel.SharedCertificateTrustPanel;
                certificateTrustPanel.AlternateButtonTitle = UIResources.butCancel;
                // A result of 0 rejects the certificate. Any other result accepts it and remembers
                // the host and certificate pair.
                var result = certificateTrustPanel.RunModal(e.CertificateTrust.Handle, string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, e.SessionHost));

                if (result == 0)
                {
                    e.IsValid = false;
                }
                else
                {
                    e.IsValid = true;
                    _trustedServers.Add(trustedCertificate);
                }
            }, false, false);
        }

        private void CloseConnectionResult()
        {
            // Disables the timer first so a repeated tick cannot close the same result twice.
            _lateCloseTimer.Enabled = false;
            if (ConnectionResult != null)
            {
                new NSObject().InvokeOnMainThread(() =>
                {
                    // Checked again inside the main-thread block because ConnectionResult can
                    // change before the block runs.
                    if (ConnectionResult != null)
                        ((ConnectionResult)ConnectionResult).Close();
                });
            }
        }

        void late_close_timer_Elapsed(object sender, EventArgs e)
        {
            // Pinned connections stay open and only notify their container. Unpinned ones close
            // their connection result.
            if (Connection.PinEmbeddedMode == DefaultBoolean.True)
            {
                NotifyPinnedClose();
                return;
            }
            CloseConnectionResult();
        }

        private void SetRdpKeyMask(NSEventModifierMask keyMask, RDPKeyMask rdpValue)
        {
            // The native modifier is assigned to the client property that the setting names.
            // Example: Option set to CommandKeyMask makes the client's CommandKeyMask the
            // Alternate key. Values not listed leave the client unchanged, and a later call for
            // the same target overwrites an earlier one.
            switch (rdpValue)
            {
                case RDPKeyMask.AlternateKeyMask:
                    _freeRdpClient.AlternateKeyMask = keyMask;
                    break;
                case RDPKeyMask.CommandKeyMask:
                    _freeRdpClient.CommandKeyMask = keyMask;
                    break;
                case RDPKeyMask.ControlKeyMask:
                    _freeRdpClient.ControlKeyMask = keyMask;
                    break;
                case RDPKeyMask.ShiftKeyMask:
                    _freeRdpClient.ShiftKeyMask = keyMask;
                    break;
            }
        }

        private void ShowDisconnected()
        {
            try
            {
                // Reading Client.Server can fail over IPC. The fallback tooltip then leaves out
                // the server name.
                Kernel.UserNotificationService.ShowStatusToolTip(string.Empty, string.Format("Disconnected from {0}", Client.Server), null);
            }
            catch (RdpIpcException ex)
            {
                LogManager.LogError(ex);
                Kernel.UserNotificationService.ShowStatusToolTip(string.Empty, "Disconnected", null);
            }
        }

        private void ShowUnableToConnect()
        {
            try
            {
                // Same fallback as ShowDisconnected: without the server name if the client cannot
                // be reached.
                Kernel.UserNotificationService.ShowStatusToolTip(string.Empty, string.Format(MsgResources.UnableToConnectToHostX, Client.Server), null);
            }
            catch (RdpIpcException ex)
            {
                LogManager.LogError(ex);
                Kernel.UserNotificationService.ShowStatusToolTip(string.Empty, MsgResources.UnableToConnect, null);
            }
        }

        private void UnregisterClientEvents()
        {
            // Acts on the current _freeRdpClient, so it must run before that field is replaced.
            _freeRdpClient.OnAuthenticate -= rdpClient_OnAuthenticate;
            _freeRdpClient.OnConnected -= rdpClient_OnConnected;
            _freeRdpClient.OnCertificateValidate -= rdpClient_OnCertificateValidate;
            _freeRdpClient.OnX509CertificateValidate -= _freeRdpClient_OnX509CertificateValidate;
            _freeRdpClient.OnWillReconnect -= OnWillReconnect;
            _freeRdpClient.OnIpcException -= OnIpcException;
        }

        private bool UseGateway(RDPConnection rdpConfig)
        {
            // Gateway use needs both the connection's own server settings and a usage method other
            // than "don't use a gateway".
            return rdpConfig.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.UseTheseGatewayServerSettings &&
                   rdpConfig.GatewayUsageMethod != RDPGatewayUsageMethod.DontUseAGatewayServer;
        }

        private void UnloadView()
        {
            // Removes only the first subview, which is where SetupDisplay attaches the RDP view or
            // its scroll view.
            if (View != null && View.Subviews != null && View.Subviews.Any())
                View.Subviews[0].RemoveFromSuperview();
        }

        private void WaitForFullscreen()
        {
            // Only the first prompt in a full-screen session waits; later ones return at once.
            if (Client.FullScreen)
            {
                if (!_fullscreen)
                {
                    UndockedContainerWindowController undockedContainerWindowController = null;
                    // The window controller is looked up on the main thread. InvokeOnMainThread
                    // runs the block synchronously, so the variable is set before the check below.
                    InvokeOnMainThread(() =>
                    {
                        if (View != null)
                        {
                            if (View.Window != null)
                            {
                                undockedContainerWindowController = View.Window.WindowController as UndockedContainerWindowController;
                            }
                        }
                    });

                    if (undockedContainerWindowController != null)
                    {
                        // Polls every 20 ms and blocks the calling thread until the undocked
                        // container reports full screen. Other window controllers skip the wait.
                        while (!undockedContainerWindowController.FullScreen)
                        {
                            System.Threading.Thread.Sleep(20);
                        }
                    }

                    _fullscreen = true;
                }
            }

        }

        #region Events

        /// <summary>
        /// The exported selector receives the Cocoa menu action and forwards it to the EventArgs
        /// overload. Each menu item below follows this same pattern.
        /// </summary>
        [Export("mnuSendCtrlAltDelete_Click:")]
        void mnuSendCtrlAltDelete_Click(NSObject sender)
        {
            mnuSendCtrlAltDelete_Click(sender, EventArgs.Empty);
        }

        void mnuSendCtrlAltDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // An IPC failure from any menu action goes to OnIpcException, which may reconnect
                // or finalise the session.
                _freeRdpClient.SendCtrlAltDelete();
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionAppBar_Click:")]
        void mnuSendRemoteSessionActionAppBar_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppBar_Click(sender, EventArgs.Empty);
        }

        void mnuSendRemoteSessionActionAppBar_Click(object sender, EventArgs e)
        {
            try
            {
                // Each remote-session action sends its own fixed key chord or dedicated client
                // call; none of them changes controller state.
                _freeRdpClient.SendKey(44, 91);
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionAppSwitch_Click:")]
        void mnuSendRemoteSessionActionAppSwitch_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppSwitch_Click(sender, EventArgs.Empty);
        }

        void mnuSendRemoteSessionActionAppSwitch_Click(object sender, EventArgs e)
        {
            try
            {
                _freeRdpClient.SendAppSwitch();
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionCharms_Click:")]
        void mnuSendRemoteSessionActionCharms_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionCharms_Click(sender, EventArgs.Empty);
        }

        void mnuSendRemoteSessionActionCharms_Click(object sender, EventArgs e)
        {
            try
            {
                _freeRdpClient.SendKey(46, 91);
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionStartScreen_Click:")]
        void mnuSendRemoteSessionActionStartScreen_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionStartScreen_Click(sender, EventArgs.Empty);
        }

        void mnuSendRemoteSessionActionStartScreen_Click(object sender, EventArgs e)
        {
            try
            {
                _freeRdpClient.SendStart();
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }

        [Export("mnuViewOnly_Click:")]
        void mnuViewOnly_Click(NSObject sender)
        {
            mnuViewOnly_Click(sender, EventArgs.Empty);
        }

        void mnuViewOnly_Click(object sender, EventArgs e)
        {
            try
            {
                // The new state is the inverse of the client's current read-only flag. It is
                // mirrored to the container, and the menu is refreshed even when the toggle fails.
                _isViewOnly = !_freeRdpClient.IsReadOnly;
                _freeRdpClient.IsReadOnly = _isViewOnly;
                EmbeddedContainer.ReadOnly = _isViewOnly;
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
            SetControlStates();
        }

        private void SendNumlockKey()
        {
            try
            {
                // Sent once, from rdpClient_OnConnected, after the first successful connect; IPC
                // failures follow the usual reconnect-or-close path.
                _freeRdpClient.SendKey(69);
            }
            catch (RdpIpcException ex)
            {
                OnIpcException(ex);
            }
        }
        #endregion
    }
}
