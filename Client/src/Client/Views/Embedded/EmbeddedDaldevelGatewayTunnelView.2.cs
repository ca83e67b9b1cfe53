/*
 * Shows the live status of a gateway tunnel and a read-only list of its listeners and allow rules.
 * Connect checks whether the process whose id is held in Connection.Jetsocat.Pid still exists,
 * shows the result in the status label and, if it does, starts a timer that repeats the check
 * every two seconds. Each tick stops the timer, checks again and restarts it only while the
 * process is alive, so polling ends once the process is gone. Disconnect stops the timer and kills
 * the process. Setup fills the listener and allow-rule boxes from the tunnel settings taken in the
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Timers;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Embedded
{
    public class EmbeddedDaldevelGatewayTunnelView : BaseEmbeddedView
    {
        [UI] private readonly Gtk.Box boxListeners;
        [UI] private readonly Gtk.Box boxAllowRules;
        
        private readonly ColorLabel lblConnectionStatus;
        private readonly System.Timers.Timer monitorTimer = new System.Timers.Timer();
        private readonly DaldevelGatewayTunnelConnection tunnelConnection;

        public EmbeddedDaldevelGatewayTunnelView(EmbeddedConnectionResult result) : this(result, BuilderHelper.CreateBuilder())
        {
        }

        private EmbeddedDaldevelGatewayTunnelView(EmbeddedConnectionResult result, Gtk.Builder builder) : base(result, builder.GetRawOwnedObject(nameof(EmbeddedDaldevelGatewayTunnelView)))
        {
            // Autoconnect binds the [UI] fields, so the boxes used later in Setup are filled from
            // the builder here.
            builder.Autoconnect(this);
            this.Translate();

            this.lblConnectionStatus = new ColorLabel(builder.GetRawOwnedObject(nameof(this.lblConnectionStatus)))
            {
                TextColor = ThemeManager.ColorBlue,
                Name = "lblConnectionStatusConnecting_Ellipsis"
            };

            this.tunnelConnection = result.Connection.DaldevelGatewayTunnel;
            
            // 2 seconds gives an Interval of 2000 milliseconds.
            this.monitorTimer.Interval = TimeSpan.FromSeconds(2).TotalMilliseconds;
            // Elapsed is raised off the UI thread, so the handler passes SetControlStates to
            // ThreadManager.Invoke instead of setting the label directly.
            this.monitorTimer.Elapsed += MonitorTimer_OnTick;
        }

        private bool Connected { get; set; }
        
        public override bool Connect()
        {
            this.Connected = this.CheckConnected();
            ThreadManager.Invoke(this.SetControlStates);
            
            if (this.Connected)
            {
                this.monitorTimer.Start();
            }
            
            return base.Connect();
        }

        public override void Disconnect()
        {
            this.monitorTimer.Stop();

            try
            {
                this.Connection?.Jetsocat?.Kill();
            }
            catch (Exception e)
            {
                // A kill failure is only logged, so Disconnect never throws to its caller.
                LogManager.LogDebugErrorWithoutErrorHandling(e);
            }
        }

        /// <summary>
        /// Reports true only when a pid is recorded and Process.GetProcessById finds a process with
        /// it; that call throws when no such process exists, and the catch turns this into false.
        /// The Process object is disposed at once because only its existence matters.
        /// </summary>
        private bool CheckConnected()
        {
            int? pid = this.Connection?.Jetsocat?.Pid;

            if (!pid.HasValue)
            {
                return false;
            }

            try
            {
                Process.GetProcessById(pid.Value).Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void SetControlStates()
        {
            if (this.Connected)
            {
                this.lblConnectionStatus.Text = UIResources.lblConnectionStatusConnected;
                this.lblConnectionStatus.TextColor = ThemeManager.ColorGreen;
                return;
            }

            this.lblConnectionStatus.Text = UIResources.lblConnectionStatusNotConnected;
            this.lblConnectionStatus.TextColor = ThemeManager.ColorRed;
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            // A connection set earlier is kept; the argument is used only when none is set yet.
            this.Connection ??= connection;
            
            base.Setup(connection, mode);
            
            var listenersView = new DaldevelGatewayTunnelListenersView
            {
                HideEditor = true
            };
            
            // Each section is added only when its collection has items; with no listeners the
            // listeners view is built but never shown.
            if (!this.tunnelConnection.Listeners.IsEmpty())
            {
                listenersView.LoadListeners(this.tunnelConnection.Listeners);
                this.boxListeners.Add(listenersView);
            }

            if (!this.tunnelConnection.AllowRules.IsEmpty())
            {
                var allowRulesView = new DaldevelGatewayTunnelAllowRulesView
                {
                    HideEditor = true
                };

                allowRulesView.LoadAllowRules(this.tunnelConnection.AllowRules);
                this.boxAllowRules.Add(allowRulesView);
            }

            // Returns true whatever base.Setup returned.
            return true;
        }

        private void MonitorTimer_OnTick(object sender, EventArgs e)
        {
            // Stopping before the check keeps a slow check from overlapping the next tick.
            this.monitorTimer.Stop();
            this.Connected = this.CheckConnected();
            ThreadManager.Invoke(this.SetControlStates);

            // Once the process has exited the timer stays stopped and the label stays at not
            // connected until Connect runs again.
            if (this.Connected)
            {
                this.monitorTimer.Start();
            }
        }
    }
}
