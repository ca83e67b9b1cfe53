/*
 * Checks whether a host is reachable for a connection, first by ping and then by scanning the
 * resolved port, and shows each result as a picture. A one-shot timer drives each check round on a
 * pool thread. When auto-refresh is on, each round re-arms the timer for three seconds later. The
 * user can ask to open the connection as soon as the port answers, or only once the port has
 * failed and then answered again. Either request first passes through a one-second delay timer. A
 * volatile close flag, set when the dialog closes, makes in-flight rounds stop before they touch
 * the UI or open a connection.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Client.Windows
{
    public class CheckIsOnlineWindow : BaseModalDialog
    {
        [UI] private readonly Label lblTitle;
        [UI] private readonly Label lblPing;
        [UI] private readonly Label lblPortScan;
        [UI] private readonly Label lblNoPort;
        [UI] private readonly Image imgPing;
        [UI] private readonly Image imgPortScan;
        [UI] private readonly CheckButton chkAutoRefresh;
        [UI] private readonly Button butRefresh;
        [UI] private readonly Button butConnectWhenAvailable;
        [UI] private readonly Button butConnectAfterFailedScan;
        [UI] private readonly Button butCancel;
        [UI] private readonly Button butOk;
        [UI] private readonly Stack stkPing;
        [UI] private readonly Stack stkPort;
        
        private readonly Connection connection;
        private readonly string host;
        /// <summary>
        /// Supplies the port to scan; the connection that is finally opened is the unresolved
        /// connection field.
        /// </summary>
        private readonly Connection resolvedConnection;
        private readonly int resolvedPort;
        /// <summary>
        /// Keeps the lambda attached to the delay timer so it can be detached later, since an
        /// anonymous handler cannot otherwise be removed.
        /// </summary>
        private readonly List<ElapsedEventHandler> handlers = new List<ElapsedEventHandler>();
        private readonly Timer timer = new Timer();
        private readonly Timer timerDelayWhenAvailable = new Timer();
        /// <summary>
        /// Lets only one check round run at a time when the timer fires again during a slow ping or
        /// scan.
        /// </summary>
        private readonly object timerLock = new object();
        private bool autoRefreshEnabled;
        private volatile bool closeRequested;
        /// <summary>
        /// Set when the user asks to connect once the port has failed and then succeeded;
        /// scanFailed records that the failure has been seen.
        /// </summary>
        private bool openAfterFailedScan;
        private bool openIfOnline;
        private bool scanFailed;

        private enum CheckIsOnlineEventType
        {
            ConnectWhenAvailable,
            ConnectAfterFailedScan
        }
        
        public CheckIsOnlineWindow(Connection connectionToCheck, Connection resolvedConnection, string host) : this(connectionToCheck, resolvedConnection, host, BuilderHelper.CreateBuilder())
        {
        }
        
        private CheckIsOnlineWindow(Connection connectionToCheck, Connection resolvedConnection, string host, Builder builder) : base(builder.GetRawOwnedObject("CheckIsOnlineWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null connection ends the dialog at once and leaves the remaining fields unset.
            if (connectionToCheck == null)
            {
                Respond(ResponseType.Close);
                return;
            }

            connection = connectionToCheck;
            this.host = host;
            this.resolvedConnection = resolvedConnection;
            lblTitle.Text = host;
            
            UIHelper.SetBoolPicture(imgPing, false);
            UIHelper.SetBoolPicture(imgPortScan, false);

            // A host port of 0 or below falls back to the default port for the connection type. If
            // that is also 0 or below, the no-port label is shown and port scans are skipped.
            resolvedPort = this.resolvedConnection.HostPort <= 0 ? ConnectionTypeManager.GetDefaultPort(this.resolvedConnection) : this.resolvedConnection.HostPort;
            lblPortScan.Text = resolvedPort > 0 ? string.Format(UIResources.lblScanPortX, resolvedPort) : UIResources.lblScanPort;
            lblNoPort.Visible = resolvedPort <= 0;

            // One-shot: each round decides for itself whether to schedule the next one.
            timer.AutoReset = false;
            timer.Elapsed += TimerOnElapsed;

            SetControlStates();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                timerDelayWhenAvailable.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SetControlStates()
        {
            // Once either connect request is pending, the refresh and connect controls are locked,
            // and Cancel replaces OK so the pending request can be withdrawn.
            butRefresh.Sensitive = !openIfOnline && !openAfterFailedScan;
            chkAutoRefresh.Sensitive = !openIfOnline && !openAfterFailedScan;
            butConnectWhenAvailable.Sensitive = !openIfOnline && !openAfterFailedScan;
            butConnectAfterFailedScan.Sensitive = !openIfOnline && !openAfterFailedScan;
            butOk.Visible = !openIfOnline && !openAfterFailedScan;
            butCancel.Visible = openIfOnline || openAfterFailedScan;
        }

        private void RefreshAsync()
        {
            if (closeRequested)
                return;

            // Restarting with a one-second interval makes a refresh run soon, and it replaces any
            // longer wait already scheduled.
            timer.Stop();
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            timer.Start();
        }

        private void DisposeHandlers()
        {
            foreach (var handler in handlers)
            {
                timerDelayWhenAvailable.Elapsed -= handler;
            }
            handlers.Clear();
        }
        
        /// <summary>
        /// Schedules a one-second delay before the connect request takes effect and shows a wait
        /// message meanwhile. Old handlers are removed first, so only the latest request's handler
        /// fires.
        /// </summary>
        private void StartDelayTimer(CheckIsOnlineEventType eventType)
        {
            timerDelayWhenAvailable.Enabled = true;
            timerDelayWhenAvailable.AutoReset = false;
            DisposeHandlers();

            ElapsedEventHandler handler = (sender, e) => TimerDelayWhenAvailableOnElapse(eventType);
            handlers.Add(handler);
            timerDelayWhenAvailable.Elapsed += handler;

            timerDelayWhenAvailable.Interval = 1000;
            timerDelayWhenAvailable.Start();
            UIService.ShowWaitProgress(MsgResources.WaitingForHost);
        }
        
        private void TimerDelayWhenAvailableOnElapse(CheckIsOnlineEventType eventType)
        {
            // Runs on a timer pool thread, so the wait message is hidden on the UI thread. The
            // flags are set on this thread, and the control states are then refreshed on the UI
            // thread.
            ThreadManager.Invoke(UIService.HideWaitProgress);
            timerDelayWhenAvailable.Enabled = false;
            timerDelayWhenAvailable.Stop();

            switch (eventType)  
            {
                case CheckIsOnlineEventType.ConnectWhenAvailable:
                    openIfOnline = true;
                    break;
                case CheckIsOnlineEventType.ConnectAfterFailedScan:
                    openAfterFailedScan = true;
                    // Clearing scanFailed means a failure must be seen after the request before a
                    // success can open the connection.
                    scanFailed = false;
                    break;
            }
            ThreadManager.Invoke(SetControlStates);
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (closeRequested)
                return;

            bool lockTaken = false;
            try
            {
                // A zero timeout means a tick that finds a round still running is dropped instead
                // of queued.
                Monitor.TryEnter(timerLock, TimeSpan.Zero, ref lockTaken);
                if (lockTaken)
                {
                    // Checked again inside the lock because closing may have happened while the
                    // lock was being taken.
                    if (closeRequested)
                        return;

                    UpdateIsOnlineState(imgPing, stkPing, PingConnectionMethod.Ping);

                    if (!closeRequested)
                        UpdateIsOnlineState(imgPortScan, stkPort, PingConnectionMethod.PortScan);

                    if (closeRequested || !autoRefreshEnabled)
                        return;

                    // Auto-refresh schedules the next round three seconds after this one ends, so
                    // rounds never overlap.
                    timer.Interval = TimeSpan.FromSeconds(3).TotalMilliseconds;
                    timer.Start();
                }
            }
            finally 
            {
                if (lockTaken)
                    Monitor.Exit(timerLock);
            }
        }

        private void UpdateIsOnlineState(Image pictureBox, Stack progressPanel, PingConnectionMethod pingConnectionMethod)
        {
            if (closeRequested)
                return;

            // Without a usable port, the port indicator stays on its progress child and no scan is
            // made.
            if(resolvedPort <= 0 && pingConnectionMethod == PingConnectionMethod.PortScan)
            {
                ThreadManager.Invoke(() =>progressPanel?.SetVisibleChildFull("progress", StackTransitionType.None));
                return;
            }

            var isOnlineparameter = new IsOnlineParameter(host, resolvedPort);
            ThreadManager.Invoke(() => progressPanel?.SetVisibleChildFull("progress", StackTransitionType.None));

            var start = DateTime.UtcNow;

            isOnlineparameter.Method = pingConnectionMethod;
            var pingResult = PingManager.IsOnline(isOnlineparameter);

            var end = DateTime.UtcNow;
            var elapsedTime = end.Subtract(start);
            // Makes each check take at least 100 ms so the progress child is seen. For example, a
            // 30 ms ping sleeps for the other 70 ms; a 150 ms ping does not sleep.
            var minimumWaitTimeMilliseconds = TimeSpan.FromMilliseconds(100).Subtract(elapsedTime);
            if (minimumWaitTimeMilliseconds > TimeSpan.Zero)
            {
                Thread.Sleep(minimumWaitTimeMilliseconds);
            }

            if (closeRequested)
                return;

            ThreadManager.Invoke(() =>
            {
                if (pictureBox != null)
                    UIHelper.SetBoolPicture(pictureBox, pingResult);
                progressPanel?.SetVisibleChildFull("picture", StackTransitionType.None);
            });

            // With connect-when-available pending, the first successful port scan opens the
            // connection and closes the dialog. The close flag is checked again on the UI thread
            // just before opening.
            if (pingResult && isOnlineparameter.Method == PingConnectionMethod.PortScan && openIfOnline)
            {
                ThreadManager.Invoke(() =>
                {
                    if (closeRequested)
                        return;
                    ConnectionManager.OpenConnection(connection, OpenConnectionMode.Default);
                    Respond(ResponseType.Close);
                });
                return;
            }

            // With connect-after-failed-scan pending, a failed scan only marks the failure. A
            // later success opens the connection only if such a failure was seen, so the sequence
            // must be fail then succeed.
            if (isOnlineparameter.Method == PingConnectionMethod.PortScan && openAfterFailedScan)
            {
                if (!pingResult)
                {
                    scanFailed = true;
                    return;
                }

                if (scanFailed)
                {
                    ThreadManager.Invoke(() =>
                    {
                        if (closeRequested)
                            return;
                        ConnectionManager.OpenConnection(connection, OpenConnectionMode.Default);
                        Respond(ResponseType.Close);
                    });
                }
            }
        }

        private void OnShown(object sender, EventArgs args)
        {
            // Sets the checkbox from the stored option and then starts the first round about a
            // second later.
            this.chkAutoRefresh.Active = OptionManager.OptionExtension.CheckIsOnlineAutoRefresh;
            RefreshAsync();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshAsync();
        }
        
        private void OnConnectAfterFailedScan(object sender, EventArgs e)
        {
            // If a delay is already pending, the flag is set at once instead of starting another
            // delay.
            if (!timerDelayWhenAvailable.Enabled)
                StartDelayTimer(CheckIsOnlineEventType.ConnectAfterFailedScan);
            else
            {
                scanFailed = false;
                openAfterFailedScan = true;
            }
            // Turning auto-refresh on keeps rounds coming, so the pending request can be met.
            chkAutoRefresh.Active = true;
            SetControlStates();
        }

        private void OnOpenIfOnline(object sender, EventArgs e)
        {
            if (!timerDelayWhenAvailable.Enabled)
                StartDelayTimer(CheckIsOnlineEventType.ConnectWhenAvailable);
            else
                openIfOnline = true;
            chkAutoRefresh.Active = true;
            SetControlStates();
        }

        private void OnAutoRefreshChange(object sender, EventArgs args)
        {
            OptionManager.OptionExtension.CheckIsOnlineAutoRefresh = chkAutoRefresh.Active;
            if (chkAutoRefresh.Active)
            {
                autoRefreshEnabled = true;
                RefreshAsync();
            }
            else
            {
                autoRefreshEnabled = false;
                // Stops the next scheduled round; a round already running ends without re-arming
                // because autoRefreshEnabled is now false.
                timer.Enabled = false;
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Withdraws any pending connect request and unlocks the controls; the delay timer is
            // not stopped here.
            openIfOnline = false;
            openAfterFailedScan = false;
            scanFailed = false;
            SetControlStates();
        }

        private void OnClosing(object sender, ResponseArgs args)
        {
            // The flag is set before the timers stop so rounds already running on pool threads
            // return at their next check.
            closeRequested = true;
            timer.Stop();
            timer.Elapsed -= TimerOnElapsed;
            // The wait message is shown only while a delay is pending, so it is hidden only in
            // that case.
            if (timerDelayWhenAvailable.Enabled)
                UIService.HideWaitProgress();
            timerDelayWhenAvailable.Stop();
            DisposeHandlers();
        }
    }
}
