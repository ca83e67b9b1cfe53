/*
 * Lets the user check whether a host answers, first by ping and then by a port scan on the
 * resolved connection's port. It can also open the connection automatically once the host is
 * reachable. A one-shot timer drives the checks: RefreshAsync arms it for one second. Each elapsed
 * run probes on a thread-pool thread and re-arms itself every three seconds while auto refresh is
 * on. A second timer holds the two connect modes behind a one-second wait display before setting
 * their flags. Port-scan results then open the connection and close the dialog. The volatile
 * closeRequested, set on closing, is checked between steps so background work stops touching the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.PluginEngine;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Timer = System.Timers.Timer;
using Monitor = System.Threading.Monitor;

namespace Client.Windows
{
    public class CheckIsOnlineWindow : BaseModalDialog
    {
        [UI] private readonly Label lblTitle = null;

        [UI] private readonly Label lblPing = null;
        [UI] private readonly Label lblPortScan = null;
        [UI] private readonly Label lblNoPort = null;
        
        [UI] private readonly Image imgPing = null;
        [UI] private readonly Image imgPortScan = null;

        [UI] private readonly CheckButton chkAutoRefresh = null;
        [UI] private readonly Button butRefresh = null;
        [UI] private readonly Button butConnectWhenAvailable = null;
        [UI] private readonly Button butConnectAfterFailedScan = null;
        [UI] private readonly Button butCancel = null;
        [UI] private readonly Button butOk = null;

        [UI] private readonly Stack stkPing = null;
        [UI] private readonly Stack stkPort = null;

        /// <summary>
        /// Tells the shared delay-timer callback which mode flag to set when it fires.
        /// </summary>
        private enum CheckIsOnlineEventType
        {
            ConnectWhenAvailable,
            ConnectAfterFailedScan
        }
        
        private readonly Connection connection;
        private readonly string host;
        /// <summary>
        /// Supplies the port for the checks, while connection is the one that gets opened.
        /// </summary>
        private readonly Connection resolvedConnection;
        /// <summary>
        /// Zero or less means no port is known, so the port scan is skipped and the no-port notice
        /// is shown.
        /// </summary>
        private readonly int resolvedPort;
        
        private bool autoRefreshEnabled;
        /// <summary>
        /// Written on the UI thread and read on timer threads, hence volatile.
        /// </summary>
        private volatile bool closeRequested;
        /// <summary>
        /// In this mode the connection opens only when a successful port scan follows a failed one.
        /// </summary>
        private bool openAfterFailedScan;
        /// <summary>
        /// In this mode the connection opens at the first successful port scan.
        /// </summary>
        private bool openIfOnline;
        /// <summary>
        /// Records a failed scan in the failed-scan mode. It is cleared when that mode starts and
        /// when the user cancels.
        /// </summary>
        private bool scanFailed;

        /// <summary>
        /// Keeps the lambdas attached to the delay timer so they can be detached later; anonymous
        /// handlers cannot otherwise be removed.
        /// </summary>
        private readonly List<ElapsedEventHandler> handlers = new List<ElapsedEventHandler>();
        private readonly Timer timer = new Timer();
        private readonly Timer timerDelayWhenAvailable = new Timer();
        
        public CheckIsOnlineWindow(Connection connectionToCheck, Connection resolvedConnection, string host) : this(connectionToCheck, resolvedConnection, host, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Taken with a zero-wait TryEnter, so an elapsed run that finds a check in progress is
        /// skipped rather than queued.
        /// </summary>
        private readonly object timerLock = new object();
        
        private CheckIsOnlineWindow(Connection connectionToCheck, Connection resolvedConnection, string host, Builder builder) : base(builder.GetRawOwnedObject(nameof(CheckIsOnlineWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // With no connection the dialog responds Close at once and the remaining fields stay
            // unset.
            if (connectionToCheck == null)
            {
                this.Respond(ResponseType.Close);

                return;
            }

            this.connection = connectionToCheck;
            this.host = host;
            
            this.resolvedConnection = resolvedConnection;

            this.lblTitle.Text = host;

            this.imgPing.SetBoolPicture(false);
            this.imgPortScan.SetBoolPicture(false);

            // Example: HostPort 0 falls back to the connection type's default port, while HostPort
            // 22 is used as given.
            this.resolvedPort = this.resolvedConnection.HostPort <= 0 ? ConnectionTypeManager.GetDefaultPort(this.resolvedConnection) : this.resolvedConnection.HostPort;

            this.lblPortScan.Text = this.resolvedPort > 0 ? string.Format(UIResources.lblScanPortX, this.resolvedPort) : UIResources.lblScanPort; 
            this.lblNoPort.Visible = this.resolvedPort <= 0;

            // With AutoReset off, each run re-arms the timer itself after finishing, so periodic
            // runs do not stack up.
            this.timer.AutoReset = false;
            this.timer.Elapsed += this.TimerOnElapsed;

            SetControlStates();
        }

        /// <summary>
        /// The timers are disposed only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.timer.Dispose();
                this.timerDelayWhenAvailable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// While either connect mode is active, the manual controls are disabled and Ok is replaced
        /// by Cancel, which leaves the mode.
        /// </summary>
        private void SetControlStates()
        {
            this.butRefresh.Sensitive = !openIfOnline && !openAfterFailedScan;
            this.chkAutoRefresh.Sensitive = !openIfOnline && !openAfterFailedScan;
            this.butConnectWhenAvailable.Sensitive = !openIfOnline && !openAfterFailedScan;
            this.butConnectAfterFailedScan.Sensitive = !openIfOnline && !openAfterFailedScan;

            this.butOk.Visible = !this.openIfOnline && !this.openAfterFailedScan;
            this.butCancel.Visible = this.openIfOnline || this.openAfterFailedScan;
        }
        
        /// <summary>
        /// Stop resets any pending countdown, so repeated calls push the next check one second out
        /// instead of adding runs.
        /// </summary>
        private void RefreshAsync()
        {
            if (closeRequested)
            {
                return;
            }

            this.timer.Stop();
            this.timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            this.timer.Start();
        }

        private void DisposeHandlers()
        {
            foreach (var handler in this.handlers)
            {
                this.timerDelayWhenAvailable.Elapsed -= handler;
            }

            this.handlers.Clear();
        }

        /// <summary>
        /// Replaces any earlier handler so only the latest mode is applied. It shows the wait
        /// display that the elapsed callback later hides.
        /// </summary>
        private void StartDelayTimer(CheckIsOnlineEventType eventType)
        {
            timerDelayWhenAvailable.Enabled = true;
            timerDelayWhenAvailable.AutoReset = false;

            DisposeHandlers();

            var handler = new ElapsedEventHandler((sender, e) => TimerDelayWhenAvailableOnElapse(eventType));
            this.handlers.Add(handler);

            this.timerDelayWhenAvailable.Elapsed += handler;
            this.timerDelayWhenAvailable.Interval = 1000;
            this.timerDelayWhenAvailable.Start();
            
            UIService.ShowWaitProgress(MsgResources.WaitingForHost);
        }

        /// <summary>
        /// Runs on a timer thread. The hide and the control update are marshalled to the UI thread,
        /// while the flags are written here.
        /// </summary>
        private void TimerDelayWhenAvailableOnElapse(CheckIsOnlineEventType eventType)
        {
            ThreadManager.Invoke(UIService.HideWaitProgress); 

            timerDelayWhenAvailable.Enabled = false;
            timerDelayWhenAvailable.Stop();

            switch (eventType)
            {
                case CheckIsOnlineEventType.ConnectWhenAvailable:
                    this.openIfOnline = true;
                    break;
                case CheckIsOnlineEventType.ConnectAfterFailedScan:
                    this.openAfterFailedScan = true;
                    // Clears scanFailed so that only a failure seen after the mode starts can lead
                    // to an open.
                    this.scanFailed = false;
                    break;
            }

            ThreadManager.Invoke(SetControlStates);
        }
        
        /// <summary>
        /// Runs on a thread-pool thread. It checks closeRequested before and between the probes
        /// because each probe can take time. It re-arms after three seconds only while auto refresh
        /// is on.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (this.closeRequested)
            {
                return;
            }

            bool taken = false;

            try
            {
                // When another run holds the lock, taken stays false and the method does nothing.
                Monitor.TryEnter(this.timerLock, TimeSpan.Zero, ref taken);

                if (taken)
                {
                    if (this.closeRequested)
                    {
                        return;
                    }

                    UpdateIsOnlineState(this.imgPing, this.stkPing, PingConnectionMethod.Ping);

                    if (this.closeRequested)
                    {
                        return;
                    }

                    UpdateIsOnlineState(this.imgPortScan, this.stkPort, PingConnectionMethod.PortScan);

                    if (this.closeRequested || !this.autoRefreshEnabled)
                    {
                        return;
                    }

                    this.timer.Interval = TimeSpan.FromSeconds(3).TotalMilliseconds;
                    this.timer.Start();
                }
            }
            finally
            {
                if (taken)
                {
                    Monitor.Exit(this.timerLock);
                }
            }
        }

        /// <summary>
        /// Shows the progress child, runs the probe, then shows the result picture. The progress
        /// lasts at least 100 ms: a 30 ms probe sleeps another 70 ms, while a 150 ms probe does not
        /// sleep.
        /// </summary>
        private void UpdateIsOnlineState(Image pictureBox, Stack progressPanel, PingConnectionMethod pingConnectionMethod)
        {
            if (this.closeRequested)
            {
                return;
            }

            // Without a port, the port row is left on its progress child and no probe is made.
            if (resolvedPort <= 0 && pingConnectionMethod == PingConnectionMethod.PortScan)
            {
                ThreadManager.Invoke(() => progressPanel?.SetVisibleChildFull("progress", StackTransitionType.None));
                return;
            }
            
            var isOnlineParameter = new IsOnlineParameter(this.host, this.resolvedPort);

            ThreadManager.Invoke(() => progressPanel?.SetVisibleChildFull("progress", StackTransitionType.None));

            var pingDateTimeStart = DateTime.UtcNow;
            
            isOnlineParameter.Method = pingConnectionMethod;
            var pingResult = PingManager.IsOnline(isOnlineParameter);

            var pingDateTimeEnd = DateTime.UtcNow;

            var pingLapsedTime = pingDateTimeEnd.Subtract(pingDateTimeStart);

            var delai = TimeSpan.FromMilliseconds(100).Subtract(pingLapsedTime);

            if (delai > TimeSpan.Zero)
            {
                Thread.Sleep(delai);
            }
            
            ThreadManager.Invoke(() =>
            {
                pictureBox?.SetBoolPicture(pingResult);
                progressPanel?.SetVisibleChildFull("picture", StackTransitionType.None);
            });

            // Only a successful port scan triggers the open in this mode; ping results never do.
            if (pingResult && isOnlineParameter.Method == PingConnectionMethod.PortScan && openIfOnline)
            {
                ThreadManager.Invoke(() =>
                {
                    // Rechecked on the UI thread because the dialog may have closed between the
                    // probe and this callback.
                    if (this.closeRequested)
                    {
                        return;
                    }

                    ConnectionManager.OpenConnection(this.Engine, this.connection);
                    this.Respond(ResponseType.Close);
                });
                
            }
            else if (isOnlineParameter.Method == PingConnectionMethod.PortScan && openAfterFailedScan)
            {
               // A failure only records scanFailed. The next success after a failure opens the
               // connection, and a success with no earlier failure does nothing.
               if (!pingResult)
               {
                   scanFailed = true;
               }
               else if (scanFailed)
               {
                   ThreadManager.Invoke(() =>
                   {
                       if (this.closeRequested)
                       {
                           return;
                       }

                       ConnectionManager.OpenConnection(this.Engine, this.connection);
                       this.Respond(ResponseType.Close);
                   });
               }
            }
        }

        private void OnShown(object sender, EventArgs args)
        {
            this.chkAutoRefresh.Active = OptionManager.OptionExtension.CheckIsOnlineAutoRefresh;
            this.RefreshAsync();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshAsync();
        }

        /// <summary>
        /// When a delay is already pending, the mode is set at once; otherwise the delay timer sets
        /// it when it fires.
        /// </summary>
        private void OnConnectAfterFailedScan(object sender, EventArgs e)
        {
            if (!this.timerDelayWhenAvailable.Enabled)
            {
                StartDelayTimer(CheckIsOnlineEventType.ConnectAfterFailedScan);
            }
            else
            {
                this.scanFailed = false;
                this.openAfterFailedScan = true;
            }

            // Ticks auto refresh on, because both connect modes rely on repeated port scans.
            this.chkAutoRefresh.Active = true;
            this.SetControlStates();
        }

        private void OnOpenIfOnline(object sender, EventArgs e)
        {
            if (!this.timerDelayWhenAvailable.Enabled)
            {
                StartDelayTimer(CheckIsOnlineEventType.ConnectWhenAvailable);
            }           
            else
            {
                this.openIfOnline = true;
            }
            
            this.chkAutoRefresh.Active = true;
            this.SetControlStates();
        }

        /// <summary>
        /// Saves the choice as an option, which OnShown reads next time. Turning it off disables
        /// the timer, so a pending run is dropped; a run already in progress finishes without
        /// re-arming.
        /// </summary>
        private void OnAutoRefreshChange(object sender, EventArgs args)
        {
            OptionManager.OptionExtension.CheckIsOnlineAutoRefresh = this.chkAutoRefresh.Active;

            if (this.chkAutoRefresh.Active)
            {
                this.autoRefreshEnabled = true;
                this.RefreshAsync();
            }
            else
            {
                this.autoRefreshEnabled = false;

                this.timer.Enabled = false;
            }
        }

        /// <summary>
        /// Leaves both connect modes and clears the failure record. The auto refresh setting is
        /// left as it is.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            this.openIfOnline = false;
            this.openAfterFailedScan = false;

            this.scanFailed = false;
            
            this.SetControlStates();
        }
        
        /// <summary>
        /// Sets closeRequested first so background work stops at its next check, then detaches the
        /// handlers. The wait display is hidden only while a delay is pending, because otherwise
        /// the delay callback has already hidden it.
        /// </summary>
        private void OnClosing(object sender, ResponseArgs args)
        {
            this.closeRequested = true;

            this.timer.Stop();
            this.timer.Elapsed -= this.TimerOnElapsed;

            if (this.timerDelayWhenAvailable.Enabled)
            {
                UIService.HideWaitProgress();
            }

            this.timerDelayWhenAvailable.Stop();

            this.DisposeHandlers();
        }
    }
}
