/*
 * Checks whether a connection's host answers an ICMP ping and a TCP connect on its port, shows
 * each result as a status image, and can open the connection once the host is reachable. A
 * one-shot timer runs each round of checks on a thread-pool thread, and when auto refresh is on
 * the elapsed handler rearms it every 3 seconds. The two connect buttons set flags, either at once
 * or after a delay timer, and UpdateIsOnlineState reads those flags after each TCP check to decide
 * whether to open the connection and close the dialog. UI changes go through ThreadManager.Invoke,
 * and Release sets closeRequested so pending timer work stops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using Timer = System.Timers.Timer;

namespace Client.Views.Connections
{
    public class CheckIsOnlineViewController : BaseViewController
    {
        #region Fields

        private readonly Daldevel.RemoteDesktopManager.Business.Connection connection;

        /// <summary>
        /// Delegates currently attached to timerDelayWhenAvailable, kept so DisposeHandlers can
        /// detach them; without this each StartDelayTimer call would stack another handler.
        /// </summary>
        private readonly List<ElapsedEventHandler> handlers = new List<ElapsedEventHandler>();

        private readonly string host;
        /// <summary>
        /// Port used for the TCP check; a value of 0 or less means no port row is shown and the TCP
        /// check is skipped.
        /// </summary>
        private readonly int port;
        /// <summary>
        /// One-shot check timer; its elapsed handler runs a round of ICMP and TCP checks.
        /// </summary>
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Delay before a connect request is armed, sized by ConnectWhenAvailableSeconds.
        /// </summary>
        private readonly Timer timerDelayWhenAvailable = new Timer();
        /// <summary>
        /// Held by TimerOnElapsed so two check rounds never run at the same time.
        /// </summary>
        private readonly object timerLock = new object();
        private UICheckBoxCell autoRefreshCheckbox;
        private bool autoRefreshChecked;
        private bool autoRefreshEnabled;
        /// <summary>
        /// Volatile because it is set on the UI side and read on timer threads between check steps.
        /// </summary>
        private volatile bool closeRequested;
        private UIButtonCell connectAfterFailedScanBtn;
        private UIButtonCell connectWhenAvailableBtn;
        private bool openAfterFailedScan;
        private bool openIfOnline;
        private UIImageCell pingImg;
        private UIImageCell portImg;
        private UIButtonCell refreshBtn;
        /// <summary>
        /// Set when a TCP check fails while openAfterFailedScan is armed; a later successful check
        /// opens the connection only if this is true.
        /// </summary>
        private bool scanFailed;

        #endregion

        #region Constructors

        public CheckIsOnlineViewController(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connectionToCheck, Daldevel.RemoteDesktopManager.Business.Connection resolvedConnection, string host) : base(engine)
        {
            // With no connection the dialog closes and the fields keep their defaults, so port
            // stays 0 and the timer is never wired.
            if (connectionToCheck == null)
                DialogHost.Close();
            else
            {
                connection = connectionToCheck;
                this.host = host;
                // Example: HostPort 0 on the resolved connection falls back to the default port
                // for its connection type; any positive HostPort is used as is.
                port = resolvedConnection.HostPort <= 0 ? ConnectionTypeManager.GetDefaultPort(resolvedConnection) : resolvedConnection.HostPort;
                // Not auto-resetting, so the next round is scheduled only after the current checks
                // finish.
                timer.AutoReset = false;
                timer.Elapsed += TimerOnElapsed;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// autoRefreshCheckbox is created in LoadView, so this assumes the view has loaded.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { autoRefreshCheckbox.NativeButton };

        /// <summary>
        /// Exported for Cocoa bindings; the checkbox's value is bound to this key in LoadView.
        /// </summary>
        [Export("autoRefreshChecked")]
        bool AutoRefreshChecked
        {
            get => autoRefreshChecked;
            set
            {
                WillChangeValue("autoRefreshChecked");
                autoRefreshChecked = value;
                // Runs between the change notifications so the saved option and the refresh timer
                // follow the new value.
                AutoRefreshChanged();
                DidChangeValue("autoRefreshChecked");
            }
        }

        #endregion

        #region Methods

        public override void LoadView()
        {
            base.LoadView();

            UIGrid grid = new UIGrid(Class.Name);

            HeaderView header = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false, Title = host, Image = ImageResources.DashboardCheckIsOnlineLarge };
            header.EmbedUnder(View);

            UIBox box = grid.CreateBox();

            pingImg = new UIImageCell(NSImage.ImageNamed(NSImageName.StatusNone));
            box.CreateStandardRow(new UILabelCell(BusinessResources.AlternateHostMode_Ping, 150f), pingImg);
            // With no usable port, portImg stays null; UpdateIsOnlineState checks for that before
            // setting an image.
            if (port > 0)
            {
                portImg = new UIImageCell(NSImage.ImageNamed(NSImageName.StatusNone));
                box.CreateStandardRow(new UILabelCell(UIResources.lblScanPort + " (" + port + ")", 150f), portImg);
            }
            else
            {
                UILabelCell lblNoPort = new UILabelCell(UIResources.lblNoPort, 150f, false);
                lblNoPort.NativeLabel.Alignment = NSTextAlignment.Left;
                box.CreateStandardRow(new UILabelCell(UIResources.lblScanPort, 150f), lblNoPort);
            }

            // The OK button doubles as Close or Cancel; OnBeforeOKClick decides which.
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.lblClose;

            autoRefreshCheckbox = new UICheckBoxCell(UIResources.lblAutoRefresh, 150f) { TopPadding = 9 };
            // Two-way binding: clicking the checkbox sets AutoRefreshChecked, and setting the
            // property updates the checkbox.
            autoRefreshCheckbox.NativeButton.Bind("value", this, "self.autoRefreshChecked", null); ;

            refreshBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Refresh), false);
            EventSubscriptionHandler.RegisterEventHandler(ButRefresh_Click, handler => refreshBtn.NativeButton.Activated += handler, handler => refreshBtn.NativeButton.Activated -= handler);
            refreshBtn.RightPadding = 1;

            connectWhenAvailableBtn = new UIButtonCell(UIResources.gbConnectWhenAvailable, 250f, false);
            EventSubscriptionHandler.RegisterEventHandler(ButOpenIfOnline_Click, handler => connectWhenAvailableBtn.NativeButton.Activated += handler, handler => connectWhenAvailableBtn.NativeButton.Activated -= handler);
            connectWhenAvailableBtn.NativeButton.Image = NSImage.ImageNamed(NSImageName.Go);
            connectWhenAvailableBtn.RightPadding = 1;
            connectWhenAvailableBtn.NativeButton.ImagePosition = NSCellImagePosition.ImageLeft;
            connectWhenAvailableBtn.NativeButton.Alignment = NSTextAlignment.Right;

            connectAfterFailedScanBtn = new UIButtonCell(UIResources.lblConnectAfterFailedScan, 250f, false);
            EventSubscriptionHandler.RegisterEventHandler(ButConnectAfterFailedScan_Click, handler => connectAfterFailedScanBtn.NativeButton.Activated += handler, handler => connectAfterFailedScanBtn.NativeButton.Activated -= handler);
            connectAfterFailedScanBtn.NativeButton.Image = NSImage.ImageNamed(NSImageName.Go);
            connectAfterFailedScanBtn.RightPadding = 1;
            connectAfterFailedScanBtn.NativeButton.ImagePosition = NSCellImagePosition.ImageLeft;
            connectAfterFailedScanBtn.NativeButton.Alignment = NSTextAlignment.Right;

            box.CreateStandardRow(new UISpaceCell(150), refreshBtn);
            box.CreateStandardRow(new UISpaceCell(150), connectWhenAvailableBtn);
            box.CreateStandardRow(new UISpaceCell(150), connectAfterFailedScanBtn);
            var size = grid.GetMinimumSize();
            // Adds 75 points of height beyond the grid's minimum size.
            size.Height += 75;
            View.PreferredSize = size;

            grid.EmbedUnder(View, header);

            // Restores the saved option; setting AutoRefreshChecked writes the option back and
            // starts a refresh.
            if (OptionManager.OptionExtension.CheckIsOnlineAutoRefresh)
                TurnAutoRefreshOn();
            
            // First check starts 0.2 seconds after the view loads, whether or not auto refresh is
            // on.
            RefreshAsync();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;
            UIManager.HideWaitProgress();

            // While a connect request is pending or its delay is running, OK acts as Cancel: it
            // clears the flags, stops the delay, re-enables controls and returns false so the
            // dialog stays open.
            if (openIfOnline || openAfterFailedScan || timerDelayWhenAvailable.Enabled)
            {
                openIfOnline = false;
                openAfterFailedScan = false;
                scanFailed = false;
                timerDelayWhenAvailable.Enabled = false;
                timerDelayWhenAvailable.Stop();
                SetControlStates();
                return false;
            }

            return true;
        }

        public override bool Release()
        {
            if (!base.Release()) return false;
            // Set before stopping the timer so a round already running exits at its next check and
            // does not rearm.
            closeRequested = true;
            StopTimer();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            timer.Dispose();
            timerDelayWhenAvailable.Dispose();
        }

        #endregion

        /// <summary>
        /// Persists the choice; turning it on triggers an immediate refresh, turning it off stops
        /// the check timer.
        /// </summary>
        private void AutoRefreshChanged()
        {
            OptionManager.OptionExtension.CheckIsOnlineAutoRefresh = AutoRefreshChecked;

            if (AutoRefreshChecked)
                StartAutoRefresh();
            else
                StopAutoRefresh();
        }

        private void ButConnectAfterFailedScan_Click(object sender, EventArgs e)
        {
            // With a positive delay setting the request is armed later by the delay timer;
            // otherwise it is armed now. scanFailed is reset so only a failure seen after arming
            // counts.
            if (OptionManager.Options.ConnectWhenAvailableSeconds > 0 && !timerDelayWhenAvailable.Enabled)
                StartDelayTimer(CheckIsOnlineEventType.ConnectAfterFailedScan);
            else
            {
                scanFailed = false;
                openAfterFailedScan = true;
            }

            // Auto refresh is forced on so checks keep running until the host state changes.
            TurnAutoRefreshOn();
            SetControlStates();
        }

        private void ButOpenIfOnline_Click(object sender, EventArgs e)
        {
            if (OptionManager.Options.ConnectWhenAvailableSeconds > 0 && !timerDelayWhenAvailable.Enabled)
                StartDelayTimer(CheckIsOnlineEventType.ConnectWhenAvailable);
            else
                openIfOnline = true;

            TurnAutoRefreshOn();
            SetControlStates();
        }

        private void ButRefresh_Click(object sender, EventArgs e)
        {
            RefreshAsync();
        }

        private void DisposeHandlers()
        {
            foreach (var handler in handlers)
            {
                timerDelayWhenAvailable.Elapsed -= handler;
            }

            handlers.Clear();
        }

        private void RefreshAsync()
        {
            // Stopping then starting replaces any pending tick with one 0.2 seconds away.
            if (closeRequested) return;
            StopTimer();
            StartTimer(TimeSpan.FromSeconds(0.2));
        }

        private void SetControlStates()
        {
            // Marshalled to the UI thread because it is also called from the delay timer's thread.
            ThreadManager.Invoke(() =>
            {
                // Controls are disabled while a connect request is pending, and the OK title
                // switches to Cancel to match OnBeforeOKClick.
                bool enabled = !timerDelayWhenAvailable.Enabled && !openIfOnline && !openAfterFailedScan;

                refreshBtn.Enabled = enabled;
                autoRefreshCheckbox.Enabled = enabled;
                connectWhenAvailableBtn.Enabled = enabled;
                connectAfterFailedScanBtn.Enabled = enabled;

                if (enabled)
                    DialogHost.OKButton.Title = UIResources.lblClose;
                else
                    DialogHost.OKButton.Title = UIResources.lblCancel;
            });
        }

        private void StartAutoRefresh()
        {
            if (closeRequested) return;
            autoRefreshEnabled = true;
            RefreshAsync();
        }

        private void StartDelayTimer(CheckIsOnlineEventType eventType)
        {
            timerDelayWhenAvailable.Enabled = true;
            timerDelayWhenAvailable.AutoReset = false;
            // Removes the previous callback first, so only the latest event type fires.
            DisposeHandlers();

            void OnClose(object sender, ElapsedEventArgs e) => TimerDelayWhenAvailableOnElapse(eventType);
            handlers.Add(OnClose);
            timerDelayWhenAvailable.Elapsed += OnClose;
            // Seconds to milliseconds: a setting of 5 gives an interval of 5000.
            timerDelayWhenAvailable.Interval = OptionManager.Options.ConnectWhenAvailableSeconds * 1000;
            timerDelayWhenAvailable.Start();
            UIManager.ShowWaitProgress(MsgResources.WaitingForHost);
        }

        private void StartTimer(TimeSpan interval)
        {
            // No new rounds are scheduled once the dialog is closing.
            if (closeRequested) return;
            timer.Interval = interval.TotalMilliseconds;
            timer.Start();
        }

        private void StopAutoRefresh()
        {
            autoRefreshEnabled = false;
            StopTimer();
        }

        private void StopTimer()
        {
            // Only cancels a pending tick; a round already running continues until its own
            // closeRequested checks.
            timer.Enabled = false;
        }

        /// <summary>
        /// Runs on a timer thread. It only sets the flag; the connection is opened by a later TCP
        /// check from the auto refresh timer.
        /// </summary>
        private void TimerDelayWhenAvailableOnElapse(CheckIsOnlineEventType eventType)
        {
            UIManager.HideWaitProgress();
            timerDelayWhenAvailable.Enabled = false;
            timerDelayWhenAvailable.Stop();

            switch (eventType)
            {
                case CheckIsOnlineEventType.ConnectWhenAvailable:
                    openIfOnline = true;
                    break;
                case CheckIsOnlineEventType.ConnectAfterFailedScan:
                    openAfterFailedScan = true;
                    scanFailed = false;
                    break;
            }

            SetControlStates();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            var timerLockTaken = false;
            try
            {
                // Zero timeout: if a previous round still holds the lock, this tick is dropped
                // instead of waiting.
                Monitor.TryEnter(timerLock, TimeSpan.Zero, ref timerLockTaken);
                if (!timerLockTaken)
                    return;

                if (closeRequested) return;

                // ICMP always runs first, then TCP; closeRequested is checked between them so a
                // closing dialog is not updated.
                UpdateIsOnlineState(PingConnectionMethod.Icmp);
                if (closeRequested) return;
                UpdateIsOnlineState(PingConnectionMethod.TcpConnection);

                if (closeRequested || !autoRefreshEnabled)
                    return;
                // Rearms only with auto refresh on, so a manual refresh runs one round.
                StartTimer(TimeSpan.FromSeconds(3));
            }
            finally
            {
                if (timerLockTaken)
                    Monitor.Exit(timerLock);
            }
        }

        private void TurnAutoRefreshOn()
        {
            if (!AutoRefreshChecked)
                AutoRefreshChecked = true;
        }

        private void UpdateIsOnlineState(PingConnectionMethod pingConnectionMethod)
        {
            // No port configured, so there is nothing to connect to for the TCP check.
            if (port <= 0 && pingConnectionMethod == PingConnectionMethod.TcpConnection)
                return;

            ThreadManager.Invoke(() =>
            {
                // Clears the status image before the check so the user sees a new result arrive.
                var statusImg = pingConnectionMethod == PingConnectionMethod.Icmp ? pingImg : portImg;
                if (statusImg != null)
                    statusImg.NativeImage.Image = NSImage.ImageNamed(NSImageName.StatusNone);
            });

            var isOnlineParam = new IsOnlineParameter(host, port);

            var timeSent = DateTime.UtcNow;

            isOnlineParam.Method = pingConnectionMethod;
            // Blocking call on the timer thread.
            var pingResult = PingManager.IsOnline(isOnlineParam);

            //Ensure the method does not return too fast from host.
            var timeRecv = DateTime.UtcNow;
            var timeElapsed = timeRecv.Subtract(timeSent);
            // Example: a check taking 30 ms sleeps a further 70 ms; one taking 150 ms gives a
            // negative wait and no sleep.
            var timeToWait = TimeSpan.FromMilliseconds(100).Subtract(timeElapsed);
            if (timeToWait > TimeSpan.Zero)
                Thread.Sleep(timeToWait);

            ThreadManager.Invoke(() =>
            {
                var statusImg = pingConnectionMethod == PingConnectionMethod.Icmp ? pingImg : portImg;
                if (statusImg != null)
                    statusImg.NativeImage.Image = pingResult ? NSImage.ImageNamed(NSImageName.StatusAvailable) : NSImage.ImageNamed(NSImageName.StatusUnavailable);
            });

            // Only a successful TCP check opens the connection; an ICMP success alone never does.
            if (pingResult && isOnlineParam.Method == PingConnectionMethod.TcpConnection && openIfOnline)
            {
                ThreadManager.Invoke(() =>
                {
                    ConnectionManager.OpenConnection(Engine, connection);
                    DialogHost.Close();
                });
            }
            else if (isOnlineParam.Method == PingConnectionMethod.TcpConnection && openAfterFailedScan)
            {
                // Needs at least one failed TCP check after arming, then a success. Example: fail
                // sets scanFailed, the next successful round opens; if the first round after
                // arming succeeds, nothing happens.
                if (!pingResult)
                    scanFailed = true;
                else if (scanFailed)
                {
                    ThreadManager.Invoke(() =>
                    {
                        ConnectionManager.OpenConnection(Engine, connection);
                        DialogHost.Close();
                    });
                }
            }
        }

        /// <summary>
        /// Tells the delay timer callback which connect flag to set when it fires.
        /// </summary>
        private enum CheckIsOnlineEventType
        {
            ConnectWhenAvailable,
            ConnectAfterFailedScan
        }
    }
}
