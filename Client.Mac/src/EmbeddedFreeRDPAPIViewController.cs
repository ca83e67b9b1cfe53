/*
 * Hosts one embedded remote desktop session view and manages its whole lifecycle: LoadView builds
 * the view, Setup wires its callbacks and observers, Connect starts the session, and Terminate
 * tears everything down once. Three timers run in the background: one refills the
 * reconnect-attempt budget every minute, one waits half a second after the last resize before a
 * smart reconnect, and one closes the tab (or notifies a pinned close) after a disconnect or
 * failed retry when auto-close is on. Disconnect, termination and error callbacks from the view
 * are marshalled to the UI thread and routed through Retry, which spends the shared counter
 * m_retryReconnect. The controller also supplies scaled, centred frames for session recording,
 * ribbon actions that send key combinations, and jump messaging through the view acting as the
 * jump client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Client.ViewControllers;
using Client.Views;
using CoreGraphics;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Timers;


namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddedFreeRDPAPIViewController : BaseEmbeddedViewController, IJumpView, IRecordingViewController
    {
        #region Variables
        /// <summary>
        /// Started in the constructor and auto-resetting, so it fires every 60 s until Terminate
        /// stops it; its handler refills m_retryReconnect, so the attempt budget is restored each
        /// minute rather than once per session.
        /// </summary>
        private readonly Timer m_smartReconnectTimer;
        /// <summary>
        /// 500 ms timer, created disabled; a disconnect or a failed retry enables it only while
        /// AutoCloseTabOnDisconnect is set, and its handler path disables it again before closing.
        /// </summary>
        private readonly System.Timers.Timer m_intervalRetryReconnectTimer;
        /// <summary>
        /// Ribbon items built in the constructor; SetControlStates sets their visibility, and
        /// ContextualActions returns only the visible ones.
        /// </summary>
        readonly IToolStripMenuItem m_mnuSendCtrlAltDelete;
        readonly IToolStripMenuItem m_mnuSendRemoteSessionActionAppbar;
        readonly IToolStripMenuItem m_mnuSendRemoteSessionActionAppSwitch;
        readonly IToolStripMenuItem m_mnuSendRemoteSessionActionCharms;
        readonly IToolStripMenuItem m_mnuSendRemoteSessionActionStartscreen;
        readonly IToolStripMenuItem m_mnuViewOnly;
        /// <summary>
        /// Delay timer for resizes: ResizeScreen stops and restarts it on each qualifying resize,
        /// so SmartReconnect runs only 500 ms after the last one, and the handler stops it so it
        /// fires once per restart.
        /// </summary>
        private readonly Timer m_smartResolutionTimer;
        /// <summary>
        /// Set at the end of the first Terminate call; it keeps teardown from running twice and
        /// silences late callbacks.
        /// </summary>
        private bool m_connectionWasTerminated;
        private OpenConnectionMode m_openConnectionMode;
        /// <summary>
        /// Set at the start of Terminate, before cleanup, so Connected reports false and retry
        /// callbacks are ignored while teardown is under way.
        /// </summary>
        private bool m_connectionTerminated;
        /// <summary>
        /// Holds the view's read-only state after a toggle; SetControlStates uses it for the menu
        /// check mark and icon.
        /// </summary>
        private bool m_viewOnly;
        /// <summary>
        /// Remaining automatic reconnect attempts. Both Retry() and View_OnError post-decrement it,
        /// so a value of N allows N attempts before the test fails.
        /// </summary>
        private int m_retryReconnect;
        /// <summary>
        /// Set when retries run out or are refused; while set, View_OnConnectionTerminated does
        /// nothing, until a successful connect clears it in View_OnDidConnect.
        /// </summary>
        private bool m_errorRestartNeeded;
        #endregion Variables

        #region Constructors
        public EmbeddedFreeRDPAPIViewController(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult)
        {
            // Falls back to 5 attempts when the connection result or its connection is null.
            m_retryReconnect = embeddedConnectionResult?.Connection?.RDP.AutoReconnectionAttempts ?? 5;

            // Created disabled; it only starts counting once a disconnect or a failed retry
            // enables it.
            m_intervalRetryReconnectTimer = new System.Timers.Timer(500) {Enabled = false};

            m_intervalRetryReconnectTimer.Elapsed += M_IntervalRetryReconnectTimer_Elapsed;

            m_smartReconnectTimer = new System.Timers.Timer(60000);
            m_smartReconnectTimer.Elapsed += m_smartReconnectTimer_Elapsed;

            // Started at once so the budget refresh covers the whole controller lifetime.
            m_smartReconnectTimer.Start();

            // Not started here; ResizeScreen starts it when a smart-resolution resize is needed.
            m_smartResolutionTimer = new System.Timers.Timer(500);
            m_smartResolutionTimer.Elapsed += M_smartResolutionTimer_Elapsed;

            // Each command targets this controller, so clicks on the ribbon item come back to the
            // matching handler in the Events region.
            m_mnuSendCtrlAltDelete = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                RibbonLargeImage = ImageResources.RibbonControlAltDeleteLarge,
                RibbonSmallImage = ImageResources.RibbonControlAltDeleteSmall,
                Name = "mnuSendCtrlAltDelete",
                Text = Properties.UIResources.mnuSendCtrlAltDelete,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendCtrlAltDelete_Click
                }
            };

            m_mnuSendRemoteSessionActionCharms = new ToolStripMenuItem
            {
                RibbonLargeImage = ImageResources.RibbonCharmsLarge,
                RibbonSmallImage = ImageResources.RibbonCharmsSmall,
                Name = "mnuSendRemoteSessionActionCharms",
                Text = Properties.UIResources.mnuSendRemoteSessionActionCharms,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendRemoteSessionActionCharms_Click
                }
            };

            m_mnuSendRemoteSessionActionAppbar = new ToolStripMenuItem
            {
                RibbonLargeImage = ImageResources.RibbonAppBarLarge,
                RibbonSmallImage = ImageResources.RibbonAppBarSmall,
                Name = "mnuSendRemoteSessionActionAppbar",
                Text = Properties.UIResources.mnuSendRemoteSessionActionAppbar,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendRemoteSessionActionAppBar_Click
                }
            };

            m_mnuSendRemoteSessionActionStartscreen = new ToolStripMenuItem
            {
                RibbonLargeImage = ImageResources.RibbonStartScreenLarge,
                RibbonSmallImage = ImageResources.RibbonStartScreenSmall,
                Name = "mnuSendRemoteSessionActionStartScreen",
                Text = Properties.UIResources.mnuSendRemoteSessionActionStartScreen,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendRemoteSessionActionStartScreen_Click
                }
            };

            m_mnuSendRemoteSessionActionAppSwitch = new ToolStripMenuItem
            {
                RibbonLargeImage = ImageResources.RibbonAppSwitchLarge,
                RibbonSmallImage = ImageResources.RibbonAppSwitchSmall,
                Name = "mnuSendRemoteSessionActionAppSwitch",
                Text = Properties.UIResources.mnuSendRemoteSessionActionAppSwitch,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendRemoteSessionActionAppSwitch_Click
                }
            };

            m_mnuViewOnly = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonViewOnlyLarge,
                RibbonLargeImage = ImageResources.RibbonViewOnlyLarge,
                RibbonSmallImage = ImageResources.RibbonViewOnlySmall,
                Name = "mnuViewOnly",
                Text = Properties.UIResources.mnuViewOnly,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuViewOnly_Click
                }
            };
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// False as soon as Terminate has begun or when the View getter returns null; otherwise it
        /// takes the view's own state.
        /// </summary>
        public override bool Connected => !m_connectionTerminated && View != null && View.Connected;

        public override IEnumerable<IToolStripMenuItem> ContextualActions
        {
            get
            {
                List<IToolStripMenuItem> toolStripMenuItems = new List<IToolStripMenuItem>();
                toolStripMenuItems.Add(m_mnuSendCtrlAltDelete);
                toolStripMenuItems.Add(m_mnuSendRemoteSessionActionCharms);
                toolStripMenuItems.Add(m_mnuSendRemoteSessionActionAppbar);
                toolStripMenuItems.Add(m_mnuSendRemoteSessionActionStartscreen);
                toolStripMenuItems.Add(m_mnuSendRemoteSessionActionAppSwitch);
                toolStripMenuItems.Add(m_mnuViewOnly);

                // A new array each call, holding only the items that SetControlStates has made
                // visible.
                return toolStripMenuItems.Where(c => c.Visible).ToArray();
            }
        }

        /// <summary>
        /// A null channel name is passed, so the check does not ask for a specific channel.
        /// </summary>
        public bool IsAgentLogOffAvailable =>
            RegistrationManager.IsEnterpriseEdition && JumpManager.IsChannelOpened(JumpClient, null);

        public override bool IsRDP => true;

        /// <summary>
        /// The session view doubles as the jump client, so this is null whenever View is null.
        /// </summary>
        public IJumpClient JumpClient => View;

        public new EmbeddedFreeRDPAPIView View
        {
            get
            {
                // Reading base.View can throw ObjectDisposedException once the native view is
                // gone; the error is logged silently and null is returned, so callers' null checks
                // take over.
                try
                {
                    return base.View as EmbeddedFreeRDPAPIView;
                }
                catch(ObjectDisposedException e)
                {
                    LogManager.LogSilentError(e);
                    return null;
                }
            }
            set => base.View = value;
        }
        #endregion Properties

        #region Methods

        public override bool Connect()
        {
            // Needs Setup to have run first, because the view gets its connection and callbacks
            // there.
            return View.Connect();
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            // Runs after the base handling so the session is logged off, disconnected or closed as
            // the final step.
            DisconnectSession();
        }

        private void DisconnectSession()
        {
            if (Connected)
            {
                // Because && binds tighter than ||, an explicit True on the connection always logs
                // off, Default follows the global option, and an explicit False never logs off.
                // Example: global option off and connection set to True still logs off.
                if (OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default || Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                {
                    LogOffManager.LogOffConnection(Connection, true);
                }
                else
                {
                    View.Disconnecting();
                }
            }
            else
            {
                // When the session is not connected there is nothing to log off, so the view
                // session is just closed.
                View.CloseSession();
            }

            // Recording stops on every branch, connected or not.
            RecorderManager.StopRecording(this);
        }

        public ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
        {
            // While the view is reconnecting, the recorder gets a black frame instead of a frame
            // read from the session buffer.
            if (View.SmartReconnecting || View.Reconnecting)
            {
                return new ThumbnailInfo(this, RecorderManager.InsertBlackScreen());
            }
            // The source context wraps the view's current buffer at session size; it and its image
            // are disposed once the frame has been drawn into the output.
            using (CGBitmapContext bitmapContext = GetBitmapContext())
            {
                using (CGImage cgimage = bitmapContext.ToImage())
                {
                    CGSize recorderSize = new CGSize(recorderWidth, recorderHeight);

                    CGSize imageSize = new CGSize(cgimage.Width, cgimage.Height);
                    // The frame is fitted into the recorder size and centred. Example: a 1024x768
                    // session into 1280x720 gives scale min(1.25, 0.9375) = 0.9375, so 960x720
                    // drawn at x = (1280 - 960) / 2 = 160, y = 0.
                    CGSize imageSizeScaled = GetImageSizeScaled(imageSize, recorderSize);


                    int x = Convert.ToInt16((recorderWidth - imageSizeScaled.Width) / 2);
                    int y = Convert.ToInt16((recorderHeight - imageSizeScaled.Height) / 2);

                    CGRect imageRect = new CGRect(x, y, imageSizeScaled.Width, imageSizeScaled.Height);

                    // The output context allocates its own memory (IntPtr.Zero), 4 bytes per pixel
                    // with the same pixel layout as the source; it is handed to ThumbnailInfo and
                    // not disposed here.
                    CGBitmapContext outputContext = new CGBitmapContext(IntPtr.Zero, recorderWidth, recorderHeight, 8, recorderWidth * 4, bitmapContext.ColorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
                    outputContext.DrawImage(imageRect, cgimage);

                    return new ThumbnailInfo(this, outputContext);
                }
            }
        }

        /// <summary>
        /// A connection set to Default defers to the global RDP rendering engine option; any other
        /// value wins.
        /// </summary>
        private static RenderingEngine GetRenderingEngine(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // if default use option
            if (connection.RDP.RenderingEngineMac == RenderingEngine.Default)
            {
                return OptionManager.Options.RDPRenderingEngine;
            }

            return connection.RDP.RenderingEngineMac;
        }

        /// <summary>
        /// The empty default channel name is passed through to JumpManager unchanged.
        /// </summary>
        public bool IsChannelOpened(string channelName = "")
        {
            return JumpManager.IsChannelOpened(JumpClient, channelName);
        }

        public void Jump(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Timeout and wait-dialog settings come from this controller's Connection, not from
            // the target connection being jumped to.
            JumpManager.SendJumpMessage(JumpClient, connection, null, Connection.MetaInformation.AgentConnectionTimeOut, Connection.MetaInformation.JumpShowWaitDialog);
        }

        private void M_smartResolutionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so the auto-resetting timer fires only once per restart from
            // ResizeScreen.
            m_smartResolutionTimer.Stop();

            try
            {
                SmartReconnect();
            }
            catch (Exception exception)
            {
                // Runs on a timer thread, so failures are only logged at debug level and never
                // reach the UI.
                LogManager.LogDebug(exception);
            }
        }

        public override void LoadView()
        {
            // The rendering engine is fixed when the view is built; the placeholder text stays
            // until OnWillConnect replaces it.
            View = new EmbeddedFreeRDPAPIView(GetRenderingEngine(Connection))
            {
                BackgroundColour = ColorConstants.DefaultBackground,
                Text = "Connecting...".ToNSString(),
                PreventDrawingWithSubViews = false,
            };

            // Detached again in Cleanup; Setup adds the termination, error and resize hooks
            // separately.
            View.OnWillConnect += View_OnWillConnect;
            View.OnDidConnect += View_OnDidConnect;
            View.OnDidDisconnect += View_OnDidDisconnect;
        }

        public void LogOff()
        {
            // Without the enterprise edition or an open channel this does nothing and sends no
            // message.
            if (RegistrationManager.IsEnterpriseEdition && IsChannelOpened())
            {
                LogManager.LogDebug("Sending JumpAgentMessageType.LOGOFF");
                JumpMessage jumpMessage = new JumpMessage
                {
                    Type = JumpMessageType.Logoff
                };

                JumpManager.SendJumpMessage(JumpClient, jumpMessage);
            }
        }


        public override void LogOffMacro()
        {
            // The key macro is only sent to a live session.
            if(!Connected)
            {
                return;
            }

            View.UserInitiatedLogOff = true;

            // A null Connection counts as not having the role and takes the else branch.
            if (Connection?.HasServerFeatureRole("TerminalServer") ?? false)
            {
                View.SendKey(46, 29, 0, 0);
            }
            else
            {
                View.SendKey(19, 91, 0, Daldevel.RemoteConnections.RDPConstants.KBD_FLAGS_EXTENDED);
                // Short pause between key sends, and another of 100 ms before the final key below.
                UIService.Sleep(250);
                View.SendKey(30, 29, 0, 0);
            }

            // The click text sent comes from the global log-off macro option; any value not listed
            // falls to the WinKeyR branch.
            switch (OptionManager.Options.RDPLogOffMacroType)
            {
                case RDPLogOffMacroType.LSuperClick:
                    View.ClickText("(-415, 95)");
                    break;
                case RDPLogOffMacroType.RSuperClick:
                    View.ClickText("(287, 95)");
                    break;
                case RDPLogOffMacroType.WinKeyR:
                default:
                    View.ClickText("(-878, 38)");
                    break;
            }

            UIService.Sleep(100);
            View.SendKey(28, 0);
        }

        public override void NotifyPinnedClose()
        {
            // The auto-close timer auto-resets every 500 ms and this method is called from its
            // handler, so it is disabled first to stop repeat firings while the base close is
            // dispatched.
            m_intervalRetryReconnectTimer.Enabled = false;
            // Called from a timer thread, so the base handling is dispatched through
            // ThreadManager.
            ThreadManager.Invoke(NotifyPinnedCloseCallBack, false);
        }

        private void NotifyPinnedCloseCallBack()
        {
            base.NotifyPinnedClose();
        }

        /// <summary>
        /// Handles the "bounds" observer registered in Setup. During a live resize it does nothing,
        /// because View_DidEndLiveResize does the same work once the drag ends; other key paths go
        /// to the base.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (keyPath == "bounds" && observed == View)
            {
                if (!View.InLiveResize)
                {
                    // Smart resolution takes precedence over smart sizing when both are on.
                    if (View.SmartResolution)
                    {
                        ResizeScreen();
                    }
                    else if (View.SmartSizing)
                    {
                        View.SmartResize();
                    }
                    View.UpdateTrackingArea();
                }
                return;
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        public override void Reconnect()
        {
            base.Reconnect();

            // Reconnects the existing view in place; Setup is not run again.
            ReconnectSession(false);
        }

        public CGSize RecordingSize(CGSize recorderSize)
        {
            // Uses the same never-upscale scaling as GetThumbnailInfo, so the recording size
            // matches the drawn frame.
            CGSize currentSize = View.GetSessionSize();
            CGSize recordingSize = GetImageSizeScaled(currentSize, recorderSize);

            return recordingSize;
        }

        public void SendMessage(Connection connection)
        {
            if (JumpClient == null)
            {
                return;
            }

            // Unlike Jump, this always shows the wait dialog and does not check the target
            // connection for null.
            JumpManager.SendJumpMessage(JumpClient, connection, null, Connection.MetaInformation.AgentConnectionTimeOut, true);
        }

        public void SendMessage(JumpMessage message)
        {
            if (JumpClient == null)
            {
                return;
            }

            JumpManager.SendJumpMessage(JumpClient, message, null);
        }

        public void SendMessage(string channelName,Guid jumpID, JumpMessageType messageType)
        {
            if (JumpClient == null)
            {
                return;
            }

            // If the named channel is not open, the message is dropped without notice.
            if (IsChannelOpened(channelName))
            {
                JumpMessage jumpMessage = new JumpMessage
                {
                    Type = messageType,
                    JumpID = jumpID
                };

                JumpManager.SendJumpMessage(JumpClient, jumpMessage, null);
            }
        }

        public override void SetControlStates(Connection currentConnection)
        {
            // All six ribbon items share one condition: the connection manager is ready and a
            // connection is current.
            var mustBeVisible = ConnectionManager.IsReady && currentConnection != null;

            m_mnuSendCtrlAltDelete.Visible = mustBeVisible;
            m_mnuSendCtrlAltDelete.Enabled = mustBeVisible;

            m_mnuSendRemoteSessionActionCharms.Visible = mustBeVisible;
            m_mnuSendRemoteSessionActionCharms.Enabled = mustBeVisible;

            m_mnuSendRemoteSessionActionAppbar.Visible = mustBeVisible;
            m_mnuSendRemoteSessionActionAppbar.Enabled = mustBeVisible;

            m_mnuSendRemoteSessionActionStartscreen.Visible = mustBeVisible;
            m_mnuSendRemoteSessionActionStartscreen.Enabled = mustBeVisible;

            m_mnuSendRemoteSessionActionAppSwitch.Visible = mustBeVisible;
            m_mnuSendRemoteSessionActionAppSwitch.Enabled = mustBeVisible;

            m_mnuViewOnly.Visible = mustBeVisible;
            m_mnuViewOnly.Enabled = mustBeVisible;
            // The check mark and icon pair follow m_viewOnly, which mnuViewOnly_Click updates
            // before it calls this.
            m_mnuViewOnly.Checked = m_viewOnly;

            if (m_viewOnly)
            {
                m_mnuViewOnly.RibbonSmallImage = ImageResources.RibbonViewOnlyDisableSmall;
                m_mnuViewOnly.RibbonLargeImage = ImageResources.RibbonViewOnlyDisableLarge;
            }
            else
            {
                m_mnuViewOnly.RibbonSmallImage = ImageResources.RibbonViewOnlySmall;
                m_mnuViewOnly.RibbonLargeImage = ImageResources.RibbonViewOnlyLarge;
            }
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            m_openConnectionMode = openConnectionMode;

            // The view receives the termination and error callbacks here; the bounds observer and
            // live-resize handler added next are removed in Cleanup.
            var result = View.Setup(connection, openConnectionMode, View_OnConnectionTerminated, View_OnError);
            View.AddObserver(this, "bounds", NSKeyValueObservingOptions.New, IntPtr.Zero);
            View.DidEndLiveResize += View_DidEndLiveResize;
            // Full screen can come from the connection's screen size or from the open mode;
            // DisableInitialSmartReconnect then makes ResizeScreen skip the smart reconnect.
            if(connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.FullScreen)
            {
                View.FullScreen = true;
                View.DisableInitialSmartReconnect = true;
            }

            return result;
        }

        private void ResizeScreen()
        {
            if (View == null)
            {
                return;
            }

            // Frames under 300 points on either side are ignored, so tiny intermediate sizes never
            // trigger a reconnect.
            if (View.Frame.Width < 300 || View.Frame.Height < 300)
            {
                return;
            }

            if (View.SmartResolution && !View.DisableInitialSmartReconnect)
            {
                // While full screen is toggling, the reconnect is deferred by setting a flag on
                // the view instead of starting the timer.
                if (View.IsTogglingFullscreen)
                {
                    View.ShouldSmartReconnectAfterFullScreenToggle = true;
                    return;
                }

                // Stop then Start restarts the 500 ms countdown, so a run of resizes produces one
                // SmartReconnect after the last of them.
                m_smartResolutionTimer.Stop();
                m_smartResolutionTimer.Start();
            }
        }

        /// <summary>
        /// Runs once a live resize ends and does the same work that ObserveValue skips during the
        /// drag, but only when the session is connected.
        /// </summary>
        private void View_DidEndLiveResize()
        {
            if (View.Connected)
            {
                if (View.SmartResolution)
                {
                    ResizeScreen();
                }
                else if (View.SmartSizing)
                {
                    View.SmartResize();
                }
                View.UpdateTrackingArea();
            }
        }

        void View_OnWillConnect()
        {
            // Connecting text, spinner and processing state are only shown when the controller is
            // hosted in a container.
            if (EmbeddedContainer != null)
            {
                View.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.StrConnecting.ToNSString();
                View.ShowProgressIndicator = true;
                EmbeddedContainer.IsProcessing = true;
            }
        }

        private void View_OnConnectionTerminated()
        {
            // After Terminate has begun or finished, terminations are ignored so a closing session
            // is not reconnected.
            if (m_connectionWasTerminated || m_connectionTerminated)
            {
                return;
            }

            // Once retries have run out, further terminations do not start another attempt.
            if (m_errorRestartNeeded)
            {
                return;
            }

            // Retry reads and changes shared state, so it runs on the UI thread.
            UIService.Invoke(Retry);
        }

        void View_OnDidConnect()
        {
            if (EmbeddedContainer != null)
            {
                View.Text = NSString.Empty;
                View.ShowProgressIndicator = false;
                EmbeddedContainer.IsProcessing = false;
            }

            // Recording starts only on the first connect, not after a reconnect or smart
            // reconnect; if the recorder refuses, the controller closes.
            if (!View.SmartReconnecting && !View.Reconnecting)
            {
                if (!RecorderManager.StartRecording(this))
                {
                    Close();
                }
            }

            // A successful connect lets later terminations start retries again.
            m_errorRestartNeeded = false;
        }
        void View_OnDidDisconnect(string title, string message)
        {
            // UI updates are marshalled to the UI thread; StopRecording below is called on the
            // callback's own thread.
            UIService.Invoke(() =>
            {
                if (View != null)
                {
                    View.ShowProgressIndicator = false;
                    if (string.IsNullOrEmpty(title))
                    {
                        View.Text = Properties.MsgResources.Disconnected.ToNSString();
                    }
                    else
                    {
                        // Title and message are shown together, but only the message is logged.
                        View.Text = String.Format("{0} : {1}", title, message).ToNSString();
                        LogManager.LogError(message);
                    }
                }

                if (EmbeddedContainer != null)
                {
                    EmbeddedContainer.IsProcessing = false;
                }

                // The auto-close timer is armed only when the global option asks for tabs to close
                // on disconnect.
                if (m_intervalRetryReconnectTimer != null)
                {
                    if (OptionManager.Options.AutoCloseTabOnDisconnect)
                    {
                        m_intervalRetryReconnectTimer.Enabled = true;
                    }
                }
            });

            RecorderManager.StopRecording(this);
        }
        private void M_IntervalRetryReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Pinned connections are not closed; they go through NotifyPinnedClose, which also
            // disables this timer.
            if (Connection.PinEmbeddedMode == DefaultBoolean.True)
            {
                NotifyPinnedClose();
                return;
            }

            CloseConnectionResult();
        }

        private void CloseConnectionResult()
        {
            m_intervalRetryReconnectTimer.Enabled = false;
            if (ConnectionResult != null)
            {
                // ConnectionResult is checked again on the main thread because it may be cleared
                // before the block runs.
                new NSObject().InvokeOnMainThread(() =>
                {
                    if (ConnectionResult != null)
                    {
                        ConnectionResult.Close();
                    }
                });
            }
        }

        void Retry()
        {
            // Post-decrement: with 1 left the test is true and the counter drops to 0; the next
            // call tests 0, gets false and leaves -1.
            bool result = m_retryReconnect-- > 0;
            Retry(result);
        }

        void Retry(bool result)
        {
            if (result)
            {
                // Even with attempts left, a connection without AutoReconnection takes the failure
                // path below.
                if (Connection.AutoReconnection)
                {
                    LogManager.LogInfo("Try to reconnect to the server - remaining attempt(s): " + m_retryReconnect);
                    ReconnectSession(false);
                    return;
                }
            }

            // Failure path: blocks further termination-driven retries and, if auto-close is on,
            // arms the close timer.
            m_errorRestartNeeded = true;

            if (m_intervalRetryReconnectTimer != null)
            {
                if (OptionManager.Options.AutoCloseTabOnDisconnect)
                {
                    m_intervalRetryReconnectTimer.Enabled = true;
                }
            }
        }

        void ReconnectSession(bool setupAgain)
        {
            // The controller is made visible before any reconnect, in case it was hidden.
            Visible = true;

            // With setupAgain false the existing view reconnects in place; with true, Setup runs
            // again with the saved open mode, followed by Connect.
            if (!setupAgain)
            {
                View.Reconnect();
                return;
            }

            if (Setup(Connection, m_openConnectionMode))
            {
                var result = Connect();
            }
        }

        public override void Terminate()
        {
            // Teardown runs only once; later calls skip straight to the base.
            if (!m_connectionWasTerminated)
            {
                // Set first so callbacks arriving during teardown are ignored and Connected
                // reports false.
                m_connectionTerminated = true;

                if (m_intervalRetryReconnectTimer != null)
                {
                    // Each timer is stopped and its handler detached so no elapsed event reaches a
                    // torn-down controller.
                    m_intervalRetryReconnectTimer.Stop();
                    m_intervalRetryReconnectTimer.Elapsed -= M_IntervalRetryReconnectTimer_Elapsed;
                }
                
                if (m_smartResolutionTimer != null)
                {
                    m_smartResolutionTimer.Stop();
                    m_smartResolutionTimer.Elapsed -= M_smartResolutionTimer_Elapsed;
                }

                if (m_smartReconnectTimer != null)
                {
                    m_smartReconnectTimer.Stop();
                    m_smartReconnectTimer.Elapsed -= m_smartReconnectTimer_Elapsed;
                }
                // Detaches the view's observer and event handlers, then releases the view.
                Cleanup();

                m_connectionWasTerminated = true;
            }

            // The base Terminate runs on every call, including repeats.
            base.Terminate();
        }

        public override bool Release()
        {
            // If the base refuses the release, the session is left running and false is returned.
            if (!base.Release())
            {
                return false;
            }

            Terminate();

            return true;
        }

        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            if (View != null && View.Window != null) 
            {
                // Making the session view first responder sends keyboard input to the remote
                // session.
                var result = View.Window.MakeFirstResponder(View);
            }
        }

        private void Cleanup()
        {
            // Undoes the registrations made in Setup and LoadView; it needs a non-null View.
            View.RemoveObserver(this, "bounds", IntPtr.Zero);
            View.DidEndLiveResize -= View_DidEndLiveResize;

            View.OnWillConnect -= View_OnWillConnect;
            View.OnDidConnect -= View_OnDidConnect;
            View.OnDidDisconnect -= View_OnDidDisconnect;

            var result = View.Release();
        }

        CGSize GetImageSizeScaled(CGSize imageSize, CGSize toSize)
        {
            double scale = GetImageScale(imageSize, toSize);
            // The scaled sizes are truncated to whole units by the nint cast.
            nint width = (nint)(imageSize.Width * scale);
            nint height = (nint)(imageSize.Height * scale);
            return new CGSize(width, height);
        }

        /// <summary>
        /// The image can be smaller than the recorder container, so it should not be bigger, we limit it to 1d
        /// </summary>
        /// <returns>The image scale.</returns>
        /// <param name="imageSize">Image size.</param>
        /// <param name="toSize">To size.</param>
        double GetImageScale(CGSize imageSize, CGSize toSize)
        {
            // The smaller ratio fits both sides; it is capped at 1 so smaller sessions keep their
            // native size. Example: 800x600 into 1280x720 gives min(1.6, 1.2) = 1.2, capped to 1.
            var d = Math.Min((toSize.Width / imageSize.Width), (toSize.Height / imageSize.Height));

            if (d > 1f)
            {
                d = 1d;
            }

            return d;
        }

        private CGBitmapContext GetBitmapContext()
        {
            // The context is built directly over the view's buffer handle at session size, with a
            // row stride of width * 4 and 32-bit little-endian pixels that skip the first byte.
            var buffer = View.GetBuffer();
            var size = View.GetSessionSize();
            CGBitmapContext bitmapContext;

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                bitmapContext = new CGBitmapContext(buffer.Handle, (nint)size.Width, (nint)size.Height, 8, (nint)size.Width * 4, colorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
            }

            return bitmapContext;
        }
        #endregion Methods
        #region Events
        /// <summary>
        /// Explicit interface implementation that forwards to the base ConnectionResult.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult Client.IRecordingViewController.ConnectionResult
        {
            get => base.ConnectionResult;
            set => base.ConnectionResult = value;
        }

        /// <summary>
        /// Exported selectors let AppKit call these handlers; each NSObject overload forwards to
        /// its EventArgs overload.
        /// </summary>
        [Export("mnuSendCtrlAltDelete_Click:")]
        private void mnuSendCtrlAltDelete_Click(NSObject sender)
        {
            mnuSendCtrlAltDelete_Click(sender, EventArgs.Empty);
        }
        private void mnuSendCtrlAltDelete_Click(object sender, EventArgs e)
        {
            View.SendCtrlAltDelete();
        }

        [Export("mnuSendRemoteSessionActionAppBar_Click:")]
        private void mnuSendRemoteSessionActionAppBar_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppBar_Click(sender, EventArgs.Empty);
        }
        private void mnuSendRemoteSessionActionAppBar_Click(object sender, EventArgs e)
        {
            View.SendWindowsZ();
        }

        [Export("mnuSendRemoteSessionActionAppSwitch_Click:")]
        private void mnuSendRemoteSessionActionAppSwitch_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionAppSwitch_Click(sender, EventArgs.Empty);
        }
        private void mnuSendRemoteSessionActionAppSwitch_Click(object sender, EventArgs e)
        {
            View.SendWindowsTab();
        }

        [Export("mnuSendRemoteSessionActionCharms_Click:")]
        private void mnuSendRemoteSessionActionCharms_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionCharms_Click(sender, EventArgs.Empty);
        }
        private void mnuSendRemoteSessionActionCharms_Click(object sender, EventArgs e)
        {
            View.SendWindowsC();
        }

        [Export("mnuSendRemoteSessionActionStartScreen_Click:")]
        private void mnuSendRemoteSessionActionStartScreen_Click(NSObject sender)
        {
            mnuSendRemoteSessionActionStartScreen_Click(sender, EventArgs.Empty);
        }
        private void mnuSendRemoteSessionActionStartScreen_Click(object sender, EventArgs e)
        {
            View.SendWindowsKey();
        }

        [Export("mnuViewOnly_Click:")]
        private void mnuViewOnly_Click(NSObject sender)
        {
            mnuViewOnly_Click(sender, EventArgs.Empty);
        }
        private void mnuViewOnly_Click(object sender, EventArgs e)
        {
            // The new state is taken from the view's current read-only flag, so the field stays in
            // step with the view even if the two drifted apart.
            m_viewOnly = !View.IsReadOnly;
            View.IsReadOnly = m_viewOnly;

            // Refreshes the ribbon so the check mark and icon show the new state.
            SetControlStates();
        }

        private void View_OnError(int errorCode)
        {
            // Errors after Terminate are ignored so a closing session is not retried.
            if (m_connectionWasTerminated || m_connectionTerminated)
            {
                return;
            }

            UIService.Invoke(() =>
                {
                    // Every error uses up an attempt here, even the codes below that then force
                    // result to false.
                    bool result = m_retryReconnect-- > 0;

                    if (View != null)
                    {
                        switch (errorCode)
                        {
                            // This code shows retry text and keeps result, so it retries while
                            // attempts remain.
                            case 464367618:
                                View.Text = "Retrying ...".ToNSString();
                                break;
                            // These codes show the disconnected text and never retry.
                            case 1:
                            case 2:
                            case 11:
                            case 12:
                                View.Text = Properties.MsgResources.Disconnected.ToNSString();
                                result = false;
                                break;
                            // Shows and logs the view's description of the error, and never
                            // retries.
                            case 5:
                                string message = View.GetErrorDescription(errorCode);
                                View.Text = message.ToNSString();
                                LogManager.LogSilentError(message);
                                result = false;
                                break;
                            // Unlisted codes show and log the description but keep result, so they
                            // retry while attempts remain.
                            default:
                                message = View.GetErrorDescription(errorCode);
                                View.Text = message.ToNSString();
                                LogManager.LogSilentError(message);
                                break;
                        }
                    }

                    // Retry still runs when View is null, using the already decremented result.
                    Retry(result);
                });
        }
        #endregion Events

        void m_smartReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Same fallback as the constructor: 5 attempts when Connection is null.
            m_retryReconnect = Connection?.RDP.AutoReconnectionAttempts ?? 5;
        }

        private void SmartReconnect()
        {
            try
            {
                // The view's SmartReconnect runs on the UI thread; a failure caught here is logged
                // at debug level on the UI thread too.
                UIService.Invoke(() => View.SmartReconnect());
            }
            catch (Exception e)
            {
                UIService.Invoke(() =>
                    {
                        LogManager.LogDebug(e, false);
                    });
            }
        }

    }
}
