/*
 * Hosts a FreeRDP remote desktop session inside an AppKit view and drives it from connect through
 * reconnect to close. The constructor creates the client from the connection and builds the
 * contextual menu items. Connect attaches event handlers and starts the client. The connect,
 * authentication, certificate and disconnect events then update the view text, lay out the remote
 * view, and either schedule an automatic reconnect or call DisconnectRdp. Reconnect replaces the
 * client object, so BaseClient, its event subscriptions and the Reconnecting and
 * mDisconnectedByUser flags have to change in a fixed order. A 500 ms timer closes or unpins the
 * tab after a disconnect.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;

using AppKit;

using CoreGraphics;

using Daldevel.Drawing;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Foundation;

using PointF = CoreGraphics.CGPoint;
using RectangleF = CoreGraphics.CGRect;
using SizeF = CoreGraphics.CGSize;
using Timer = System.Timers.Timer;

using Exception = System.Exception;
using Like = System.String;
using Object = System.Object;
using Client;
using Client.Controls;
using Core;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedFreeRDPViewController : EmbeddedRDPViewController
    {
        #region Constants

        /// <summary>
        /// Keyboard scan codes passed to BaseClient.SendKey. Where SendKey gets a second code in
        /// this class, that code is Control or the left Windows key and acts as the modifier of the
        /// chord.
        /// </summary>
        private const ushort ScanCodeR = 19;
        private const ushort ScanCodeReturn = 28;
        private const ushort ScanCodeControl = 29;
        private const ushort ScanCodeA = 30;
        private const ushort ScanCodeZ = 44;
        private const ushort ScanCodeC = 46;
        private const ushort ScanCodeNumLock = 69;
        private const ushort ScanCodeLeftWindows = 91;

        /// <summary>
        /// Disconnect reasons that RdpClient_OnDisconnected handles on their own. The four RPC and
        /// logoff codes and the other-connection code turn off automatic reconnection. The
        /// taken-over code only sets a message. Any other reason keeps the reconnect decision made
        /// from ReconnectAttemptCount.
        /// </summary>
        private const int DisconnectReasonRpcInitiatedDisconnect = 1;
        private const int DisconnectReasonRpcInitiatedLogoff = 2;
        private const int DisconnectReasonDisconnectedByOtherConnection = 5;
        private const int DisconnectReasonRpcInitiatedDisconnectByUser = 11;
        private const int DisconnectReasonLogoffByUser = 12;
        private const int DisconnectReasonTakenOver = 464367618;

        #endregion

        #region Fields

        private readonly IToolStripMenuItem m_contextualSendCtrlAltDelActionToolStripMenuItem;
        private readonly IToolStripMenuItem m_contextualSendAppbarToolStripMenuItem;
        private readonly IToolStripMenuItem m_contextualSendAppSwitchToolStripMenuItem;
        private readonly IToolStripMenuItem m_contextualSendCharmsMenuToolStripMenuItem;
        private readonly IToolStripMenuItem m_contextualSendStartScreenToolStripMenuItem;
        private readonly IToolStripMenuItem m_contextualViewOnlyToolStripMenuItem;
        /// <summary>
        /// Fires every 500 ms once enabled, since AutoReset is left on. DisconnectRdp and the
        /// failed-connect path enable it. NotifyPinnedClose and CloseRdpClient disable it again
        /// before they act, so the close runs once.
        /// </summary>
        private readonly Timer TimerLateClose;
        /// <summary>
        /// Set by DisconnectRdp and cleared after Reconnect starts the new client. While it is
        /// true, Connected reports false and RdpClient_OnDisconnected ignores further events.
        /// </summary>
        private bool mDisconnectedByUser;
        /// <summary>
        /// Replaced by Reconnect with a new factory-made client. Handlers must be removed from the
        /// old instance before it is swapped, because RemoveEvents always works on the current
        /// value.
        /// </summary>
        private BaseFreeRDPClient BaseClient;
        /// <summary>
        /// Set once by WaitForFullScreen, so only the first prompt of the controller's life waits
        /// for the undocked window to enter full screen.
        /// </summary>
        private bool _fullScreenReady;
        /// <summary>
        /// Holds the read-only state last applied by mnuViewOnly_Click; SetControlStates uses it to
        /// choose the enabled or disabled view-only ribbon images.
        /// </summary>
        private bool _desactivateContextualViewOnly;
        /// <summary>
        /// Saved by Setup so RdcClient_OnWillReconnect can repeat Setup with the same mode on the
        /// replacement client.
        /// </summary>
        private OpenConnectionMode _openConnectionMode;
        /// <summary>
        /// Setup sets this only while _numLockSent is false. RDPClient_OnConnected sends NumLock,
        /// clears this and sets _numLockSent, so a reconnect, which runs Setup again, does not
        /// toggle NumLock a second time.
        /// </summary>
        private bool _sendNumLockAfterConnect;
        private bool _numLockSent;
        /// <summary>
        /// Guards Terminate so the client and view are released once even if Terminate is called
        /// again, for example by Release.
        /// </summary>
        private bool BeganClientClose;
        /// <summary>
        /// Each entry is the session host, a space, then the Base64 of the first certificate's DER
        /// bytes. An approval is therefore tied to both the host and the exact certificate.
        /// </summary>
        private readonly List<string> ApprovedCertificateHostList = new List<string>();

        #endregion

    	public EmbeddedFreeRDPViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
        {
            // The timer starts disabled; with no SynchronizingObject, its Elapsed handler runs on
            // a thread-pool thread, not the main thread.
            TimerLateClose = new Timer(500);
            TimerLateClose.Enabled = false;
            TimerLateClose.Elapsed += new ElapsedEventHandler(TimerLateClose_Elapsed);

            // All six items start with their default visibility. SetControlStates sets Visible and
            // Enabled later, and ContextualActions returns only the visible ones.
            m_contextualSendCtrlAltDelActionToolStripMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, RibbonLargeImage = ImageResources.RibbonControlAltDeleteLarge, RibbonSmallImage = ImageResources.RibbonControlAltDeleteSmall, Name = "contextualSendCtrlAltDelActionToolStripMenuItem", Text = Properties.UIResources.mnuSendCtrlAltDelete, Command = new Command { Target = this, Handler = new EventHandler(mnuSendCtrlAltDelete_Click) } };

            m_contextualViewOnlyToolStripMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonViewOnlyLarge, RibbonLargeImage = ImageResources.RibbonViewOnlyLarge, RibbonSmallImage = ImageResources.RibbonViewOnlySmall, Name = "contextualViewOnlyToolStripMenuItem", Text = Properties.UIResources.mnuViewOnly, Command = new Command { Target = this, Handler = new EventHandler(mnuViewOnly_Click) } };
            m_contextualSendCharmsMenuToolStripMenuItem = new ToolStripMenuItem { RibbonLargeImage = ImageResources.RibbonCharmsLarge, RibbonSmallImage = ImageResources.RibbonCharmsSmall, Name = "contextualSendCharmsMenuToolStripMenuItem", Text = Properties.UIResources.mnuSendRemoteSessionActionCharms, Command = new Command { Target = this, Handler = new EventHandler(mnuSendRemoteSessionActionCharms_Click) } };
            m_contextualSendAppbarToolStripMenuItem = new ToolStripMenuItem { RibbonLargeImage = ImageResources.RibbonAppBarLarge, RibbonSmallImage = ImageResources.RibbonAppBarSmall, Name = "contextualSendAppbarToolStripMenuItem", Text = Properties.UIResources.mnuSendRemoteSessionActionAppbar, Command = new Command { Target = this, Handler = new EventHandler(mnuSendRemoteSessionActionAppBar_Click) } };
            m_contextualSendStartScreenToolStripMenuItem = new ToolStripMenuItem { RibbonLargeImage = ImageResources.RibbonStartScreenLarge, RibbonSmallImage = ImageResources.RibbonStartScreenSmall, Name = "contextualSendStartScreenToolStripMenuItem", Text = Properties.UIResources.mnuSendRemoteSessionActionStartScreen, Command = new Command { Target = this, Handler = new EventHandler(mnuSendRemoteSessionActionStartScreen_Click) } };
            m_contextualSendAppSwitchToolStripMenuItem = new ToolStripMenuItem { RibbonLargeImage = ImageResources.RibbonAppSwitchLarge, RibbonSmallImage = ImageResources.RibbonAppSwitchSmall, Name = "contextualSendAppSwitchToolStripMenuItem", Text = Properties.UIResources.mnuSendRemoteSessionActionAppSwitch, Command = new Command { Target = this, Handler = new EventHandler(mnuSendRemoteSessionActionAppSwitch_Click) } };
            
            
            Daldevel.RemoteDesktopManager.Managers.SessionLogsManager.DeleteLogFile(Connection);
            // The client is created here, so Client is non-null from construction on; Reconnect is
            // the only place that replaces it.
            BaseClient = FreeRDPClientFactory.Create(Connection);
        }

    	#region Properties

        public override Boolean Connected
        {
            get
            {
                try
                {
                    // The session counts as connected while a client exists, DisconnectRdp has
                    // not run and the client reports itself connected.
                    return (Client != null && !mDisconnectedByUser && Client.Connected > 0);
                }
                catch (Exception ex)
                {
                    // Any exception thrown while reading the client's state is logged and treated
                    // as not connected, so callers never see it.
                    Boolean b = Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(ex, false); // Needed it here to have better stacktrace information
                    return false;
                }
            }
        }

        /// <summary>
        /// Built fresh on each read, in this fixed order, keeping only items that SetControlStates
        /// left visible. Before the first SetControlStates call it returns whatever default
        /// visibility the items have.
        /// </summary>
        public override IEnumerable<IToolStripMenuItem> ContextualActions => new List<IToolStripMenuItem>
        {
            m_contextualSendCtrlAltDelActionToolStripMenuItem,
            m_contextualSendCharmsMenuToolStripMenuItem,
            m_contextualSendAppbarToolStripMenuItem,
            m_contextualSendStartScreenToolStripMenuItem,
            m_contextualSendAppSwitchToolStripMenuItem,
            m_contextualViewOnlyToolStripMenuItem,
        }.Where(i => i.Visible).ToArray();

        /// <summary>
        /// Hides the base View to return it typed as RDMBaseView. Returns null when the base view
        /// is already disposed, which is why many callers here check View for null. LoadView always
        /// assigns an RDMBaseView, so the cast holds for views made here.
        /// </summary>
        public new RDMBaseView View
        {
            get
            {
                try
                {
                	return (RDMBaseView) base.View;
                }
                catch (System.ObjectDisposedException ex)
                {
                    LogManager.LogError(ex.ToString());
                    return null;
                }
            }

            set { base.View = value; }
        }
	    
        protected override IRDPClient Client => BaseClient;

        protected override Timer LateCloseTimer => TimerLateClose;
	    
	    /// <summary>
	    /// Rounds the view height down to a multiple of 4 for the remote desktop size: 603 becomes
	    /// 600, and 600 stays 600. It reads View.Frame, so the view must be loaded.
	    /// </summary>
	    private int CtrlScreenHeight
        {
            get
            {
                int val = (int)View.Frame.Size.Height;
                while ((val % 4) != 0)
                    val--;
                return val;
            }
        }

        /// <summary>
        /// Same rounding for the width: a 1021-point-wide view gives a 1020-pixel desktop.
        /// </summary>
        private int CtrlScreenWidth
        {
            get
            {
                int val = (int)View.Frame.Size.Width;
                while ((val % 4) != 0)
                    val--;
                return val;
            }
        }

        #endregion
	    
	    #region Methods

        /// <summary>
        /// Handlers must be attached before BaseClient.Connect, because authentication, certificate
        /// and connected events can be raised once the client starts connecting. A true result
        /// means the connect was started without throwing; a failure reported later arrives through
        /// RDPClient_OnConnected. A thrown exception resets the progress UI, closes the controller
        /// and returns false.
        /// </summary>
        public override bool Connect()
        {
            SetEvents(); // Important must be set before connect

            try
        	{
				View.Text = string.Format(Properties.RdmLangGeneral.LblConnectingToX, Client.Server).ToNSString();
                View.ShowProgressIndicator = true;
                EmbeddedContainer.IsProcessing = true;
                BaseClient.Connect();
        	}
            catch (Exception ex)
            {
                View.Text = Properties.MsgResources.UnableToConnectToTheHost.ToNSString();
                View.ShowProgressIndicator = false;
                EmbeddedContainer.IsProcessing = false;
                ShowProgressIndicatorError();
                Close();

                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(ex);
                return false;
            }

            Boolean result = Client.Focus();

            KeepAlive();
            
            return (true);
        }
		
		/// <summary>
		/// The view starts with a fixed 400 by 400 frame and the "connecting" text. The progress
		/// indicator stays off until Connect turns it on.
		/// </summary>
		public override void LoadView()
        {
        	View = new RDMBaseView(new RectangleF(0, 0, 400, 400));

            View.BackgroundColour = ColorConstants.DefaultBackground;
            View.Text = Properties.RdmLangGeneral.LblConnecting.ToNSString();
            View.ShowProgressIndicator = false;
            View.PreventDrawingWithSubViews = false;
            
            base.LoadView();
        }

        /// <summary>
        /// Runs only while both Connected and the client report an active session. Windows-role
        /// connections get Control with C; other connections get Windows+R, a 250 ms pause, then
        /// Control+A. Next the keystroke string chosen by the log-off option is typed, with
        /// LogOffUser also used for unknown values, and Return follows after 100 ms. IPC failures
        /// go to HandleRdpError, which disconnects without trying to reconnect.
        /// </summary>
        public override void LogOffMacro()
        {
            try
            {
                if (Connected && Client != null && Client.Connected >= 1 && BaseClient != null &&
                    BaseClient.Connected >= 1)
                {
                    
                    if (Connection != null && Connection.IsOfServerRole(ServerFeatureRole.Windows))
                    {
                        BaseClient.SendKey(ScanCodeC, ScanCodeControl);
                    }
                    else
                    {
                        BaseClient.SendKey(ScanCodeR, ScanCodeLeftWindows);
                        Kernel.UIService.Sleep(250);
                        BaseClient.SendKey(ScanCodeA, ScanCodeControl);
                    }

                    switch (OptionManager.Options.RDPLogOffMacroType)
                    {
                        case RDPLogOffMacroType.ShutDown:
                            BaseClient.SendKeystrokes("uuddsu");
                            break;
                        case RDPLogOffMacroType.RestartComputer:
                            BaseClient.SendKeystrokes("uuddsd");
                            break;
                        default:
                        case RDPLogOffMacroType.LogOffUser:
                            BaseClient.SendKeystrokes("uuddsl");
                            break;
                    }

                    Kernel.UIService.Sleep(100);
                    BaseClient.SendKey(ScanCodeReturn);
                }
            }
            catch (RdpIpcException ex)
            {
                HandleRdpError(ex);
            }
        }

        /// <summary>
        /// The timer is stopped first so its repeating Elapsed event does not call this again. The
        /// base call is routed through ThreadManager.Invoke because this method is reached from the
        /// timer's thread-pool callback.
        /// </summary>
        public override void NotifyPinnedClose()
        {
            TimerLateClose.Enabled = false;
            
            ThreadManager.Invoke(new Action(() => base.NotifyPinnedClose()), false, false);
        }

        public override void Reconnect()
        {
            // The parameterless form disconnects the current session first; TryAutoReconnection
            // uses the other form with false because the server has already dropped the session.
            Reconnect(true);
        }

        /// <summary>
        /// Does nothing without a container or client. Reconnecting is raised first so disconnect
        /// and connected events from the old client are ignored. Handlers are removed before the
        /// old client is disposed and replaced. RdcClient_OnWillReconnect then runs Setup on the
        /// new client. Handlers are attached, Reconnecting is cleared and Connect is called, in
        /// that order, so the new client's OnConnected is handled.
        /// </summary>
        public void Reconnect(Boolean disconnect)
        {
            if ((EmbeddedContainer == null) || (Client == null))
                return;

            Reconnecting = true;

            try
            {
                EmbeddedContainer.IsProcessing = true;

                // Clean-up
                RemoveEvents();

                // Disconnect
                if (disconnect)
                    BaseClient.Disconnect();

                // Remove from view
                HideRdpView();

                // Dispose
                BaseClient.Dispose();

                // Re-instantiate
                BaseClient = FreeRDPClientFactory.Create(Connection);

                // Re-setup
                RdcClient_OnWillReconnect(this, EventArgs.Empty);

                SetEvents();
                Reconnecting = false;

                Visible = true;

                BaseClient.Connect();

                mDisconnectedByUser = false;
            }
            catch (Exception ex)
            {
                // Any failure during the swap resets the progress UI, shows the connect error,
                // closes the controller and logs the exception.
                EmbeddedContainer.IsProcessing = false;

                if ((View != null))
                {
                    View.Text = Properties.MsgResources.UnableToConnectToTheHost.ToNSString();
                    View.ShowProgressIndicator = false;
                }

                ShowProgressIndicatorError();
                Close();

                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Terminate runs only when the base class agrees to release; otherwise the client stays
        /// alive and false is returned.
        /// </summary>
        public override Boolean Release()
        {
            if (base.Release() == false)
                return false;
            
            Terminate();

            return true;
        }

        #region ContextualAction Methods

        /// <summary>
        /// All six items are shown and enabled only when ConnectionManager is ready and a
        /// connection is given. The view-only check mark is read from the client. An IPC failure on
        /// that read goes through HandleIpcException, which can start an automatic reconnect.
        /// </summary>
        public override void SetControlStates(Connection currentConnection)
        {
            m_contextualSendCtrlAltDelActionToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualSendCtrlAltDelActionToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);

            m_contextualSendAppbarToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualSendAppbarToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);

            m_contextualSendCharmsMenuToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualSendCharmsMenuToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);

            m_contextualSendStartScreenToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualSendStartScreenToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);

            m_contextualSendAppSwitchToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualSendAppSwitchToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);

            m_contextualViewOnlyToolStripMenuItem.Visible = ConnectionManager.IsReady && (currentConnection != null);
            m_contextualViewOnlyToolStripMenuItem.Enabled = ConnectionManager.IsReady && (currentConnection != null);
            try
            {
                m_contextualViewOnlyToolStripMenuItem.Checked = BaseClient.IsReadOnly;
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }

            // The ribbon images show the view-only state this controller last set, not the Checked
            // value read above.
            if (_desactivateContextualViewOnly)
            {
                m_contextualViewOnlyToolStripMenuItem.RibbonSmallImage = ImageResources.RibbonViewOnlyDisableSmall;
                m_contextualViewOnlyToolStripMenuItem.RibbonLargeImage = ImageResources.RibbonViewOnlyDisableLarge;
            }
            else
            {
                m_contextualViewOnlyToolStripMenuItem.RibbonSmallImage = ImageResources.RibbonViewOnlySmall;
                m_contextualViewOnlyToolStripMenuItem.RibbonLargeImage = ImageResources.RibbonViewOnlyLarge;
            }
        }

        #endregion
        
        /// <summary>
        /// Records the mode and the NumLock decision, then sets the desktop size from the rounded
        /// view size before base.Setup runs. FreeRDP-specific options are applied only when
        /// base.Setup succeeds. Returns true only on that path. An RdpIpcException shows an error
        /// sheet and gives false; other exceptions propagate to the caller.
        /// </summary>
        public override Boolean Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _openConnectionMode = openConnectionMode;
            _sendNumLockAfterConnect = connection.RDP.SendNumLockAfterConnect && !_numLockSent;

            try
            {
                BaseClient.DesktopWidth = CtrlScreenWidth;
                BaseClient.DesktopHeight = CtrlScreenHeight;

                BaseClient.ExternalCertificateManagement = true;

                if (base.Setup(connection, openConnectionMode))
                {
                    BaseClient.WindowsKeyPassthrough = connection.RDP.WindowsKeyPassthroughMac;
                    // Cut and paste through the Windows key is enabled only when Windows key
                    // passthrough is on; otherwise it is forced off.
                    BaseClient.WindowsKeyCutPaste = connection.RDP.WindowsKeyPassthroughMac ? connection.RDP.WindowsKeyCutPasteMac : false;

                    // Restricted admin mode also forces a console session on the client.
                    if (connection.RDP.RestrictedAdminMode)
                    {
                        BaseClient.ConnectToServerConsole = true;
                        BaseClient.RestrictedAdminMode = true;
                    }

                    // The preferred size is taken before any window chrome is subtracted below, so
                    // it keeps the full rounded view size.
                    View.PreferredSize = new SizeF(BaseClient.DesktopWidth, BaseClient.DesktopHeight);

                    // Chrome is subtracted only for sizes other than AutoFit and AutoResize,
                    // outside PromptSettings mode, in an undocked window with the chrome option on
                    // and a BaseWindowController. For example, a height of 800 with a 28-point
                    // decoration becomes 772. AutoFitPreserveRatio also subtracts the chrome
                    // height.
                    if (connection.ScreenSize != ScreenSize.AutoFit && openConnectionMode != OpenConnectionMode.PromptSettings)
                    {
                        if (connection.ScreenSize != ScreenSize.AutoResize)
                        {
                            if (connection.Undocked)
                            {
                                // Substract the window's chrome offset
                                if (connection.RDP.AccomodateWindowChromeMac)
                                {
                                    if (View.Window.WindowController is BaseWindowController undockWindow)
                                    {
                                        BaseClient.DesktopHeight -= (int)undockWindow.WindowDecorationSize.Height;
                                        if (connection.ScreenSize == ScreenSize.AutoFitPreserveRatio)
                                        {
                                            BaseClient.DesktopHeight -= (int) undockWindow.WindowChromeSize.Height;
                                        }
                                    }

                                }
                            }
                        }
                    }

                    // Compression level is applied only when compression is on and the level is
                    // Level1 or higher; the enum's underlying value is passed as a uint.
                    if (connection.RDP.Compression)
                        if (connection.RDP.CompressionLevel >= RDPCompressionLevel.Level1)
                            BaseClient.CompressionLevel = (uint)connection.RDP.CompressionLevel;

                    // The SetMaskCode calls that follow each route one Mac modifier to the RDP
                    // modifier chosen for it. When two Mac modifiers map to the same RDP key, the
                    // later call wins; for example, Command overrides Alternate when both map to
                    // Alt.
                    BaseClient.InvertHungarianCharacter = connection.RDP.InvertHungarianCharactersMac;

                    // Mask code
                    SetMaskCode(NSEventModifierMask.AlternateKeyMask, connection.RDP.AlternateKeyMask);
                    SetMaskCode(NSEventModifierMask.CommandKeyMask, connection.RDP.CommandKeyMask);
                    SetMaskCode(NSEventModifierMask.ControlKeyMask, connection.RDP.ControlKeyMask);
                    SetMaskCode(NSEventModifierMask.ShiftKeyMask, connection.RDP.ShiftKeyMask);


                    // Map Shortcuts
                    BaseClient.MappedShortcuts = Managers.OptionManager.Options.RDPMappedShortcutsArray.Select(shortcut =>
                                                                                                                new NSDictionary("Enabled",
                                                                                                                                 new NSNumber(shortcut.Enabled),
                                                                                                                                 "LocalKeyCode",
                                                                                                                                 new NSNumber(shortcut.LocalKeyCode),
                                                                                                                                 "LocalMasks",
                                                                                                                                 new NSNumber(shortcut.LocalMasks),
                                                                                                                                 "RemoteKeyCode",
                                                                                                                                 new NSNumber(shortcut.RemoteKeyCode),
                                                                                                                                 "RemoteMasks",
                                                                                                                                 new NSNumber(shortcut.RemoteMasks))).ToArray();

                    // Codec

                    BaseClient.SupportMonitorLayoutPdu = false;
                    // Each mapped shortcut above, disabled ones included, is passed as one
                    // NSDictionary with the keys Enabled, LocalKeyCode, LocalMasks, RemoteKeyCode
                    // and RemoteMasks. A connection codec level of Unspecified falls back to the
                    // global option.
                    var codecLevel = connection.RDP.FreeRDPCodecLevel;
                    if (codecLevel == FreeRDPCodecLevel.Unspecified)
                        codecLevel = Kernel.OptionService.FreeRDPCodecLevel;

                    // Levels compare by underlying value. Level7 or higher turns on RemoteFX,
                    // fast-path output, large pointers and frame markers, and sets the RemoteFX
                    // colour depth. Level8 or higher also turns on the graphics pipeline, except
                    // for Console connections.
                    if (codecLevel >= FreeRDPCodecLevel.Level7)
                    {
                        BaseClient.RemoteFxCodec = true;
                        BaseClient.FastPathOutput = true;
                        BaseClient.LargePointerFlag = true;
                        BaseClient.FrameMarkerCommandEnabled = true;
                        BaseClient.ColorDepth = Kernel.RDPService.GetColorIntValue(ScreenColor.RfxColor);
                    }

                    if (connection.RDP.RDPType != RDPType.Console && codecLevel >= FreeRDPCodecLevel.Level8)
                        BaseClient.SupportGraphicPipeline = true;

                    return true;
                }
            }
            catch (RdpIpcException ex)
            {
                // The error is shown as a sheet on the controller's window and logged; Setup then
                // returns false.
                UIManager.ShowErrorMessage(Properties.UIResources.lblMessage, ex.Message, View.Window);
                LogManager.LogError(ex);
            }

            return false;
        }
        
        /// <summary>
        /// The client and view are released only on the first call; base.Terminate runs on every
        /// call.
        /// </summary>
        public override void Terminate()
        {
            if (!BeganClientClose)
            {
                BaseClient?.Dispose();
                View.Release();
                BeganClientClose = true;
            }

            base.Terminate();
        }

        #endregion

        #region Events Methods (Form)

        /// <summary>
        /// Acts only while the client reports a non-zero connected state. Because &amp;&amp; binds
        /// tighter than ||, the session is logged off when the global option is on and the
        /// connection setting is Default, or when the connection setting is True. Global on with
        /// connection False only disconnects.
        /// </summary>
        protected override void CloseClient()
        {
            if (Client.Connected != 0)
            {
                if (OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default || Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                    LogOffManager.LogOffConnection(Connection);
                else
                    Client.Disconnect();
            }
        }
        
        /// <summary>
        /// Ignored while a reconnect is swapping clients or after DisconnectRdp has run. The
        /// post-decrement consumes one attempt on every handled disconnect: a count of 2 gives true
        /// and leaves 1, and a count of 0 gives false and leaves -1.
        /// </summary>
        protected override void RdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            if (Reconnecting || mDisconnectedByUser)
                return;

            Boolean bAutoReconnect = ReconnectAttemptCount-- > 0;

            if ((View != null) && (e != null))
            {
                switch (e.discReason)
                {
                    case DisconnectReasonTakenOver:
                        View.Text = Properties.MsgResources.DisconnectedTakenOver.ToNSString();
                        break;

                    case DisconnectReasonRpcInitiatedDisconnect:
                    case DisconnectReasonRpcInitiatedLogoff:
                    case DisconnectReasonRpcInitiatedDisconnectByUser:
                    case DisconnectReasonLogoffByUser:
                        View.Text = Properties.MsgResources.Disconnected.ToNSString();
                        bAutoReconnect = false;
                        break;

                    case DisconnectReasonDisconnectedByOtherConnection:
                        // The description combines the main and extended disconnect reasons as the
                        // client reports them; it is shown and also logged.
                        string errorDescription = Client.GetErrorDescription((uint) e.discReason, (uint) Client.ExtendedDisconnectReason);
                        View.Text = errorDescription.ToNSString();
                        LogManager.LogError(errorDescription);

                        bAutoReconnect = false;
                        break;

                    // Unlisted reasons are shown and logged but keep the reconnect decision made
                    // from the attempt count.
                    default:
                        string desc = Client.GetErrorDescription((uint) e.discReason, (uint) Client.ExtendedDisconnectReason);
                        View.Text = desc.ToNSString();
                        LogManager.LogError(desc);
                        
                        break;
                }
            }
        	
            if (Client != null)
                ShowErrorToolTip();

            if (((OptionManager.Options.DebugLevel > 0)) && (e != null))
            {
                if (Client != null)
                    LogManager.LogInfo("RDP - disconnectReason = " + e.discReason + " ExtendedDisconnectReason = " + Client.ExtendedDisconnectReason);
            }

            // If the connection does not allow automatic reconnection, TryAutoReconnection returns
            // false and the session falls through to DisconnectRdp, even though an attempt was
            // counted.
            if (bAutoReconnect)
            {
                if (TryAutoReconnection())
                {
                    return;
                }
            }

            DisconnectRdp();
        }

        

        /// <summary>
        /// Checks only the connection's AutoReconnection flag; the caller has already consumed an
        /// attempt from ReconnectAttemptCount.
        /// </summary>
        private bool TryAutoReconnection()
        {
            if (Connection.AutoReconnection)
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogInfo("RDP - retry " + ReconnectAttemptCount);
                Reconnect(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The flag is set first so that later disconnect events are ignored and Connected reads
        /// false. Then the remote view is removed, the late-close timer is armed if tabs
        /// auto-close, and the main form's control states are refreshed.
        /// </summary>
        private void DisconnectRdp()
        {
            mDisconnectedByUser = true;

            if (EmbeddedContainer != null)
                EmbeddedContainer.IsProcessing = false;

            if ((View != null))
                View.ShowProgressIndicator = false;
            
            HideRdpView();

            if (OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                if (LateCloseTimer != null)
                    LateCloseTimer.Enabled = true;
            }

            ((Forms.IMainForm)UIManager.FrmMain).SetControlStates();
        }

        /// <summary>
        /// Places the client's view in one of two layouts. With smart sizing, the view is centred
        /// directly with flexible margins and resized by the client; for example, a 1000-wide
        /// container and an 800-wide view give x = 100. Otherwise it sits in a scroll view. Returns
        /// false on a missing view or an IPC error; the caller then closes.
        /// </summary>
        private Boolean ConfigureRdViewer()
        {
            if (View == null)
                return false;

            try
            {
                if (BaseClient.SmartSizing)
                {
                    BaseClient.RDPView.SetFrameOrigin(new PointF(
                        ((View.Bounds.Width - BaseClient.RDPView.Frame.Width)/ 2), 
                        ((View.Bounds.Height - BaseClient.RDPView.Frame.Height) / 2)
                    ));

                    BaseClient.RDPView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin; 
                    View.AddSubview(BaseClient.RDPView);
                    
                    BaseClient.SmartResize();
                }
                else
                {
                    var rdView = new FixedScrollView(View.Bounds);
                    rdView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    View.AddSubview(rdView);

                    rdView.DocumentView = BaseClient.RDPView;
                    rdView.ScrollerStyle = NSScrollerStyle.Legacy;
                    rdView.BorderType = NSBorderType.NoBorder;
                    rdView.HasHorizontalScroller = true;
                    rdView.HasVerticalScroller = true;
                    rdView.AutohidesScrollers = true;
                    rdView.BackgroundColor = View.BackgroundColour;

                    // Setting ContentView replaces the clip view that holds the document view, so
                    // the document view is captured first and assigned again to the new centring
                    // clip view.
                    var inner0 = (NSView) rdView.DocumentView;
                    var centeringClipView = new MRDPCenteringClipView(inner0.Frame);

                    rdView.ContentView = centeringClipView;
                    rdView.DocumentView = inner0;

                    centeringClipView.BackgroundColor = View.BackgroundColour;
                    centeringClipView.CenterView();
                }
            }
            catch (RdpIpcException ipc)
            {
                LogManager.LogError(ipc);
                return false;
            }

            Boolean result = BaseClient.Focus();
            return true;
        }

        private void DoAutoLogonProgram()
        {
            // Does nothing without an after-login program.
            if (String.IsNullOrEmpty(Connection.RDP.AfterLoginProgram))
                return;

            // The Timer constructor throws if AfterLoginDelay is zero or negative. It is created
            // after the empty-program check, so this applies only when a program is set.
            var autoLogonTimer = new Timer((double) Connection.RDP.AfterLoginDelay);
            // The timer is one-shot in effect because the handler stops it first. It runs on a
            // thread-pool thread and checks Connected again at that moment. It types Windows+R,
            // pauses 250 ms, sends Control+A and the program text, then presses Return after 100
            // ms.
            autoLogonTimer.Elapsed += delegate(Object sender, ElapsedEventArgs e)
            {
                autoLogonTimer.Stop();

                if (Connected)
                {
                    try
                    {
                        BaseClient.SendKey(ScanCodeR, ScanCodeLeftWindows);
                        Kernel.UIService.Sleep(250);
                        BaseClient.SendKey(ScanCodeA, ScanCodeControl);
                        BaseClient.SendKeystrokes(Connection.RDP.AfterLoginProgram);
                        Kernel.UIService.Sleep(100);
                        BaseClient.SendKey(ScanCodeReturn);
                    }
                    catch (RdpIpcException ex)
                    {
                        HandleIpcException(ex);
                    }
                }
            };

            autoLogonTimer.Start();
        }
        
        /// <summary>
        /// Logs, shows the connect error and disconnects, without consuming a reconnect attempt.
        /// </summary>
        private void HandleRdpError(RdpIpcException ipc)
        {
            LogManager.LogError(ipc);
            View.Text = Properties.MsgResources.UnableToConnectToTheHost.ToNSString();
            DisconnectRdp();
        }

        /// <summary>
        /// Also subscribed to the client's OnIpcException. Unlike HandleRdpError it consumes a
        /// reconnect attempt and, when one remains and the connection allows it, reconnects instead
        /// of disconnecting.
        /// </summary>
        private void HandleIpcException(RdpIpcException ipc)
        {
            LogManager.LogError(ipc);
            View.Text = Properties.MsgResources.UnableToConnectToTheHost.ToNSString();

            Boolean autoReconnect = ReconnectAttemptCount-- > 0;
            if (autoReconnect)
            {
                if (TryAutoReconnection())
                {
                    return;
                }
            }
            DisconnectRdp();
        }
        

        /// <summary>
        /// The local UI is reset and the remote view removed before the base fatal-error handling
        /// runs.
        /// </summary>
        protected override void RdpClient_OnFatalError(object sender, IMsTscAxEvents_OnFatalErrorEvent e)
        {
            View.Text = Properties.MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;

            ShowErrorToolTip();
            EmbeddedContainer.IsProcessing = false;
            HideRdpView();

            base.RdpClient_OnFatalError(sender, e);
        }

        protected override void SetEvents()
        {
            // Removing first makes the subscriptions idempotent: calling SetEvents twice on the
            // same client still leaves one handler per event.
            RemoveEvents();

            BaseClient.OnAuthenticate += RdpClient_OnAuthenticate;
            BaseClient.OnConnected += RDPClient_OnConnected;
            BaseClient.OnCertificateValidate += RDPClient_OnCertificateValidate;
            BaseClient.OnX509CertificateValidate += RDPClient_OnX509CertificateValidate;
            BaseClient.OnWillReconnect += RdcClient_OnWillReconnect;
            BaseClient.OnIpcException += HandleIpcException;

            base.SetEvents();
        }

        /* Events - Methods */

        #region Form Events

        private void RdpClient_OnAuthenticate(object sender, OnAuthenticateEventArgs e)
        {
            // In full screen, the prompt waits until the undocked window has finished entering
            // full screen, so the sheet attaches to it.
            WaitForFullScreen();

            // InvokeOnMainThread waits for the block, so the credentials or the refusal are
            // written to e before the handler returns. If building the prompt throws an IPC error,
            // the method returns without setting Authenticate. A cancelled sheet sets Authenticate
            // to false; null fields become empty strings.
            InvokeOnMainThread(() =>
            {
                RDPCredentialPromptViewController controller;

                try
                {
                    controller = new RDPCredentialPromptViewController(Client.Server)
                    {
                        Username = Client.UserName ?? String.Empty,
                        Domain = e.Domain,
                        ServerExplanation = string.Format(Properties.MsgResources.PleaseEnterYourCredentialsForX, e.ServerHostname),
                        Title = e.AuthenticateGateway ? Properties.UIResources.FrmRDPGatewayCredentials_WizardTitle : null
                    };
                }
                catch (RdpIpcException ipc)
                {
                    LogManager.LogError(ipc);
                    return;
                }

                Boolean result = DialogHelper.RunSheetForController(controller, View.Window) == System.Windows.Forms.DialogResult.OK;

                if ((result))
                {
                    e.Username = controller.Username ?? String.Empty;
                    e.Password = controller.Password ?? String.Empty;
                    e.Domain = controller.Domain ?? String.Empty;
                    e.Authenticate = true;
                }
                else
                    e.Authenticate = false;
            });
        }

        private void RDPClient_OnCertificateValidate(object sender, OnCertificateValidateEventArgs e)
        {
            void Validate()
            {
                // The confirmation result becomes IsValid directly; the block runs synchronously
                // on the main thread before the handler returns.
                e.IsValid = Kernel.UIService.ShowConfirmationMessage(Properties.MsgResources.CertificateNotVerified, string.Format(Properties.MsgResources.CertificateNotVerifiedWouldYouCntinue, e.CertificateFingerprint), Extensions.ToIWindow(View.Window));
            }

            WaitForFullScreen();
            InvokeOnMainThread(Validate);
        }

        private void RdcClient_OnWillReconnect(Object sender, EventArgs e)
        {
            // Repeats Setup on the current client with the saved mode. When the container sets the
            // size, the desktop size is then reset to the rounded view size, replacing any chrome
            // subtraction made in Setup.
            Boolean val = Setup(Connection, _openConnectionMode);

            if (ContainerSize)
            {
                BaseClient.DesktopWidth = CtrlScreenWidth;
                BaseClient.DesktopHeight = CtrlScreenHeight;
            }

            Reconnecting = false;
        }

        /* Events - Client */

        private void RDPClient_OnConnected(object sender, OnConnectedEventArgs e)
        {
            // Connected events raised during a client swap are ignored; the new client's event is
            // handled after Reconnecting is cleared.
            if (Reconnecting)
                return;

            if (EmbeddedContainer != null)
                EmbeddedContainer.IsProcessing = false;

            // Removes any earlier remote view before ConfigureRdViewer adds the new one.
            HideRdpView();

            if ((Managers.OptionManager.Options != null))
            {
                if (((Managers.OptionManager.Options.DebugLevel > 0) && (e != null)))
                    Daldevel.RemoteDesktopManager.Managers.LogManager.LogInfo("RDP - OnConnectedEventArgs client session properties xml:" + e.Message);
            }

            if ((e != null) && e.Connected)
            {
                // If the view cannot be set up, the controller closes and the auto-logon program
                // and NumLock steps below are skipped.
                if (!ConfigureRdViewer())
                {
                    Close();
                    return;
                }

                View.Text = Foundation.NSString.Empty;
                View.ShowProgressIndicator = false; // clear any old text.
            }
            else
            {
                // all other errors.
                if ((View != null) && (e != null))
                {
                    if (null != e.Message)
                    {
                        View.ShowProgressIndicator = false;
                        // A gateway system-failure denial is shown as "canceled" rather than as a
                        // failed connection, and it is not logged.
                        if (RDPHelper.GetConnectError(e.Result) !=
                            RDPHelper.ConnectError.AccessDeniedByGatewaySystemFailure)
                        {
                            View.Text =
                                (new NSString(
                                    Properties.MsgResources.ConnectionFailed + ": " +
                                    e.Message));
                            LogManager.LogError(e.Message);
                        }
                        else
                            View.Text = Properties.UIResources.lblCanceled.ToNSString();
                    }
                }

                if (Client != null)
                    ShowProgressIndicatorError();

                if (OptionManager.Options.AutoCloseTabOnDisconnect)
                {
                	if (LateCloseTimer != null)
                        LateCloseTimer.Enabled = true;
                }
            }

            ((Forms.IMainForm)UIManager.FrmMain).SetControlStates();

            // Runs after both the success and failure paths; the program timer checks Connected
            // again before typing anything.
            DoAutoLogonProgram();

            if (_sendNumLockAfterConnect)
            {
                SendNumLock();
                _sendNumLockAfterConnect = false;
                _numLockSent = true;
            }
        }

        /// <summary>
        /// The user is asked once per session host and certificate. After an approval, later
        /// validations for that host with the same certificate are accepted without prompting, for
        /// the life of this controller; another certificate prompts again. A rejection is not
        /// remembered, so the next connection prompts again.
        /// </summary>
        private void RDPClient_OnX509CertificateValidate(object sender, OnX509CertificateValidateEventArgs e)
        {
            // Only the first certificate of the trust chain forms the key, so the approval cache
            // matches host and leaf certificate together.
            string approvedCertificate = e.SessionHost + " " + System.Convert.ToBase64String(e.CertificateTrust[0].DerData.ToArray());

            void Validate()
            {
                var val = CertificateTrustPanel.SharedCertificateTrustPanel;
                val.AlternateButtonTitle = Properties.UIResources.butCancel;
                
                // A RunModal result of 0 is treated as rejection and is not cached, so the next
                // validation prompts again.
                if (val.RunModal(e.CertificateTrust.Handle, string.Format(Properties.UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, e.SessionHost)) == 0)
                {
                    e.IsValid = false;
                    return;
                }

                e.IsValid = true;
                ApprovedCertificateHostList.Add(approvedCertificate);
            }

            WaitForFullScreen();

            // A cached approval is accepted without dispatching the panel; the full-screen wait
            // above still runs first.
            if (ApprovedCertificateHostList.Contains(approvedCertificate))
            {
                e.IsValid = true;
                return;
            }
            
            ThreadManager.Invoke(new Action(Validate), false, false);
        }

        #endregion
        
        protected override void SetRedirectDrives(Connection connection, IMsRdpClientAdvancedSettings5 advancedSettings6)
        {
            // Does nothing without a connection, its RDP settings or a client.
            if (connection == null || connection.RDP == null || BaseClient == null)
                return;

            // The home and root drives are redirected only when the connection uses hard drives
            // and the matching Mac option is set.
            BaseClient.RedirectHomeDrive = connection.UsesHardDrives && connection.RDP.RedirectHomeMac;
            BaseClient.RedirectAllDrives = connection.UsesHardDrives && connection.RDP.RedirectRootMac;

            if (connection.RDP.RedirectDrivesMac)
            {
                if (connection.RDP.RedirectedDrivesMac != null)
                {
                    foreach (var drive in connection.RDP.RedirectedDrivesMac)
                    {
                        // A blank entry or "/" is shared as "Root File System"; any other path is
                        // named by its last segment, so "/Volumes/Data" is shared as "Data".
                        String driveName = String.IsNullOrWhiteSpace(drive) || drive == "/" ? "Root File System" : drive.Split('/').Last();
                        BaseClient.RedirectDrive(driveName, drive);
                    }
                }
            }
        }

        private void CloseConnectionResult()
        {
            if ((ConnectionResult != null))
                ConnectionResult.Close();
        }

        private void TimerLateClose_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Pinned connections are handed to NotifyPinnedClose; all others close the connection
            // result.
            if (Connection.PinEmbeddedMode == DefaultBoolean.True)
            {
                NotifyPinnedClose();
                return;
            }

            CloseRdpClient();
        }

        /// <summary>
        /// Stops the repeating timer, then closes the connection result on the main thread through
        /// a temporary NSObject, since this runs on the timer's thread.
        /// </summary>
        private void CloseRdpClient()
        {
            TimerLateClose.Enabled = false;
            if (ConnectionResult != null)
            {
                var foundationObject = new NSObject();

                foundationObject.InvokeOnMainThread(CloseConnectionResult);
            }
        }
        
        private FreeRDPGatewayTransport GetRdpGatewayTransportType(RDPConnection settings)
        {
            // Auto defers to the global FreeRDP gateway transport option; any other value is used
            // as set on the connection.
            if (settings.FreeRDPGatewayTransport == FreeRDPGatewayTransport.Auto)
                return Kernel.OptionService.FreeRDPGatewayTransport;
            
            return settings.FreeRDPGatewayTransport;
        }
        
        private Boolean IsWinSrv2008Gateway(RDPConnection settings)
        {
            // The gateway counts as enabled only with an explicit profile and a usage method other
            // than NeverUse.
            bool isWinServerGateway = settings.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit
                                      && settings.GatewayUsageMethod != RDPGatewayUsageMethod.NeverUse;

            return isWinServerGateway;
        }
        
        protected override void SetRdpClientTransportSettings2(Connection connection, IMsRdpClientTransportSettings2 rdpClientTransportSettings2)
        {
            // Configure RDP Gateway
            BaseClient.GatewayEnabled = IsWinSrv2008Gateway(connection.RDP);
            // Local addresses bypass the gateway only when usage is AutoDetected with an explicit
            // profile.
            BaseClient.GatewayBypassLocal = Connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.AutoDetected && Connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit;
            var transportType = GetRdpGatewayTransportType(Connection.RDP);
            // Transport is a flag set, and each transport is tested separately: a value carrying
            // both Http and Rpc enables both.
            BaseClient.GatewayHttpTransport = (transportType & FreeRDPGatewayTransport.Http) == FreeRDPGatewayTransport.Http;
            BaseClient.GatewayRPCTransport = (transportType & FreeRDPGatewayTransport.Rpc) == FreeRDPGatewayTransport.Rpc;

            BaseClient.CredentialsFromStdin = false;

            base.SetRdpClientTransportSettings2(connection, rdpClientTransportSettings2);
        }

        #region Macro Command

        /// <summary>
        /// Objective-C selector entry point; it forwards to the EventHandler overload with empty
        /// arguments.
        /// </summary>
        [Export("mnuSendCtrlAltDelete_Click:")]
        private void mnuSendCtrlAltDelete_Click(NSObject sender)
        {
            mnuSendCtrlAltDelete_Click(sender, EventArgs.Empty);
        }

        private void mnuSendCtrlAltDelete_Click(object sender, EventArgs e)
        {
            // IPC failures from any macro command go to HandleIpcException, which may reconnect.
            try
            {
                BaseClient.SendCtrlAltDelete();
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionAppBar_Click:")]
        private void mnuSendRemoteSessionActionAppBar_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppBar_Click(sender, EventArgs.Empty);
        }

        private void mnuSendRemoteSessionActionAppBar_Click(object sender, EventArgs e)
        {
            try
            {
                // Windows+Z is sent as the app bar chord.
                BaseClient.SendKey(ScanCodeZ, ScanCodeLeftWindows);
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionAppSwitch_Click:")]
        private void mnuSendRemoteSessionActionAppSwitch_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppSwitch_Click(sender, EventArgs.Empty);
        }

        private void mnuSendRemoteSessionActionAppSwitch_Click(object sender, EventArgs e)
        {
            try
            {
                BaseClient.SendAppSwitch();
            }
            catch (Daldevel.FreeRDP.Wrapper.RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionCharms_Click:")]
        private void mnuSendRemoteSessionActionCharms_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionCharms_Click(sender, EventArgs.Empty);
        }

        private void mnuSendRemoteSessionActionCharms_Click(object sender, EventArgs e)
        {
            try
            {
                // Windows+C is sent as the charms chord.
                BaseClient.SendKey(ScanCodeC, ScanCodeLeftWindows);
            }
            catch (Daldevel.FreeRDP.Wrapper.RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        [Export("mnuSendRemoteSessionActionStartScreen_Click:")]
        private void mnuSendRemoteSessionActionStartScreen_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionStartScreen_Click(sender, EventArgs.Empty);
        }

        private void mnuSendRemoteSessionActionStartScreen_Click(object sender, EventArgs e)
        {
            try
            {
                BaseClient.SendStart();
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        private void SendNumLock()
        {
            try
            {
                // A single NumLock press; RDPClient_OnConnected calls this at most once per
                // controller.
                BaseClient.SendKey(ScanCodeNumLock);
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        [Export("mnuViewOnly_Click:")]
        private void mnuViewOnly_Click(NSObject sender)
        {
            mnuViewOnly_Click(sender, EventArgs.Empty);
        }

        private void mnuViewOnly_Click(object sender, EventArgs e)
        {
            try
            {
                // Inverts the client's current read-only state. The new value goes to the client,
                // the container and the ribbon image flag, and the menu states are refreshed
                // afterwards even if the IPC call fails.
                _desactivateContextualViewOnly = !BaseClient.IsReadOnly;
                BaseClient.IsReadOnly = _desactivateContextualViewOnly;
                EmbeddedContainer.ReadOnly = _desactivateContextualViewOnly;
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }


            SetControlStates();
        }

        #endregion

        /// <summary>
        /// Removes only the first subview, which after ConfigureRdViewer is the remote view or the
        /// scroll view that contains it.
        /// </summary>
        private void HideRdpView()
        {
            if ((View != null && View.Subviews != null) && View.Subviews.Any())
                View.Subviews[0].RemoveFromSuperview();
        }

        /// <summary>
        /// Assigns the Mac modifier to the client property named for the chosen RDP key; values
        /// other than the four listed leave the client unchanged.
        /// </summary>
        void SetMaskCode(NSEventModifierMask mask, RDPKeyMask rdpKeyMask)
        {
            switch (rdpKeyMask)
            {
                case RDPKeyMask.Shift:
                    BaseClient.ShiftKeyMask = mask;
                    break;
                case RDPKeyMask.Ctrl:
                    BaseClient.ControlKeyMask = mask;
                    break;
                case RDPKeyMask.Alt:
                    BaseClient.AlternateKeyMask = mask;
                    break;
                case RDPKeyMask.WinKey:
                    BaseClient.CommandKeyMask = mask;
                    break;
                default:
                    break;
            }
        }

        #region UI Related Code

        /// <summary>
        /// Reads Client.Server for the message; if that read throws an IPC error, a generic
        /// embedded-error tooltip is shown instead.
        /// </summary>
        private void ShowErrorToolTip()
        {
            try
            {
                Kernel.UserNotificationService.ShowStatusToolTip("", string.Format(RdpEmbededWaitingToConnect, Client.Server), null);
            }
            catch (RdpIpcException ipc)
            {
                LogManager.LogError(ipc);
                Kernel.UserNotificationService.ShowStatusToolTip("", RdpEmbededError, null);
            }
        }

        /// <summary>
        /// Same pattern as ShowErrorToolTip, with the unable-to-connect texts.
        /// </summary>
        private void ShowProgressIndicatorError()
        {
            try
            {
                Kernel.UserNotificationService.ShowStatusToolTip("", string.Format(Properties.MsgResources.UnableToConnectToHostX, Client.Server), null);
            }
            catch (RdpIpcException ipc)
            {
                LogManager.LogError(ipc);
                Kernel.UserNotificationService.ShowStatusToolTip("", Properties.MsgResources.UnableToConnect, null);
            }
        }

        #endregion

        #region Method (Can be revised / moved up the hierarchy)

        private void RemoveEvents()
        {
            // Mirrors the SetEvents list and acts on the current BaseClient, so Reconnect calls it
            // before replacing the client.
            BaseClient.OnAuthenticate -= RdpClient_OnAuthenticate;
            BaseClient.OnConnected -= RDPClient_OnConnected;
            BaseClient.OnCertificateValidate -= RDPClient_OnCertificateValidate;
            BaseClient.OnX509CertificateValidate -= RDPClient_OnX509CertificateValidate;
            BaseClient.OnWillReconnect -= RdcClient_OnWillReconnect;
            BaseClient.OnIpcException -= HandleIpcException;
        }

        /// <summary>
        /// Waits only the first time and only in full screen. The window controller is looked up
        /// synchronously on the main thread; then the calling thread sleeps in 20 ms steps until
        /// the undocked window reports full screen. Without an undocked window the flag is set
        /// without waiting.
        /// </summary>
        private void WaitForFullScreen()
        {
            if (Client.FullScreen && !_fullScreenReady)
            {
                UndockedContainerWindowController undockedWindow = null;

                InvokeOnMainThread(() =>
                {
                    if (View != null && View.Window != null)
                        undockedWindow = View.Window.WindowController as UndockedContainerWindowController;
                });

                if (undockedWindow != null)
                {
                    while (!undockedWindow.FullScreen)
                        System.Threading.Thread.Sleep(20);
                }

                _fullScreenReady = true;
            }
        }

        #endregion

        #endregion
    }
}
