/*
 * Controls an embedded view that lists a connection's Jetsocat listeners and allow rules and shows
 * whether the Jetsocat process is still running. AwakeFromNib copies listeners and rules into two
 * array controllers, then StartConnect checks the process once and starts a two-second timer only
 * if the process is alive. Each tick stops the timer, checks again, passes the status update
 * through ThreadManager.Invoke, and restarts the timer only while the process is connected, so
 * polling ends after the first failed check. Close stops the timer and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using CoreAnimation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Core.Utils.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("EmbeddedDaldevelGatewayTunnelViewController")]
    public class EmbeddedDaldevelGatewayTunnelViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Holds the allow rules copied from the connection; whether it is empty decides ShowRules.
        /// </summary>
        private readonly SortableBindingList<JmuxRule> allowRulesDataSource = [];
        private readonly SortableBindingList<JetsocatListener> listenersDataSource = [];
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the tick
        /// handler routes its property updates through ThreadManager.Invoke.
        /// </summary>
        private readonly Timer monitorTimer = new();
        private string connectionStatus;
        private bool isConnected;
        private bool showRules;

        public EmbeddedDaldevelGatewayTunnelViewController(NativeHandle handle) : base(handle)
        {
        }

        public EmbeddedDaldevelGatewayTunnelViewController(ConnectionEngine engine,
            EmbeddedConnectionResult embeddedConnectionResult) : base(engine, embeddedConnectionResult,
            "EmbeddedDaldevelGatewayTunnelView")
        {
            monitorTimer.Interval = (int)TimeSpan.FromSeconds(2).TotalMilliseconds;
            monitorTimer.Elapsed += MonitorTimer_OnTick;

            // This runs before the nib loads, because AwakeFromNib reads
            // ConnectionModel.Connection.
            ConnectionModel = new ConnectionModel(engine, Connection.Clone());
        }

        [Export("connectionModel")]
        public ConnectionModel ConnectionModel
        {
            get => connectionModel;
            set
            {
                // Wrapping the assignment in WillChangeValue and DidChangeValue sends key-value
                // observing notifications, so bindings on this exported key refresh. The other
                // exported properties use the same pattern.
                WillChangeValue("connectionModel");
                connectionModel = value;
                DidChangeValue("connectionModel");
            }
        }

        ConnectionModel connectionModel = null;

        public new EmbeddedDaldevelGatewayTunnelView View => (EmbeddedDaldevelGatewayTunnelView)base.View;

        /// <summary>
        /// This is the bound status text, and only SetControlStates sets it.
        /// </summary>
        [Export("connectionStatus")]
        string ConnectionStatus
        {
            get => connectionStatus;
            set
            {
                WillChangeValue("connectionStatus");
                connectionStatus = value;
                DidChangeValue("connectionStatus");
            }
        }

        /// <summary>
        /// StartConnect writes this directly, and timer ticks write it through
        /// ThreadManager.Invoke.
        /// </summary>
        [Export("isConnected")]
        bool IsConnected
        {
            get => isConnected;
            set
            {
                WillChangeValue("isConnected");
                isConnected = value;
                DidChangeValue("isConnected");
            }
        }

        /// <summary>
        /// Exposed for binding, this is true only when the connection has at least one allow rule.
        /// </summary>
        [Export("showRules")]
        bool ShowRules
        {
            get => showRules;
            set
            {
                WillChangeValue("showRules");
                showRules = value;
                DidChangeValue("showRules");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The model's connection is used only when Connection is still null.
            Connection ??= ConnectionModel.Connection;

            // If the Jetsocat data or its Listeners is null, the listener list stays empty instead
            // of throwing.
            if (ConnectionModel.Connection.TempConnectionData.Jetsocat?.Listeners != null)
            {
                listenersDataSource.AddRange(ConnectionModel.Connection.TempConnectionData.Jetsocat.Listeners);
            }

            // Each listener is wrapped in a model object, and the controller receives a mutable
            // copy of the resulting NSArray.
            acListeners.Content = NSArray.FromNSObjects(listenersDataSource
                .Select(g => new JetsocatListenerModel(Engine, g))
                .ToArray()).MutableCopy();

            if (ConnectionModel.Connection.DaldevelGatewayTunnel.AllowRules != null)
            {
                allowRulesDataSource.AddRange(ConnectionModel.Connection.DaldevelGatewayTunnel.AllowRules);
            }

            acRules.Content = NSArray.FromNSObjects(allowRulesDataSource
                .Select(g => new JmuxRuleModel(Engine, g))
                .ToArray()).MutableCopy();

            // Null rules are skipped above and leave the list empty, so ShowRules becomes false.
            ShowRules = allowRulesDataSource.Any();

            // This checks the process status once, and polling starts only if the process is
            // already running.
            StartConnect();
        }

        public override void Close()
        {
            // This stops polling and kills the process before the base class cleanup runs.
            Disconnect();
            base.Close();
        }

        public override bool Release()
        {
            // This unsubscribes the tick handler before the base release.
            monitorTimer.Elapsed -= MonitorTimer_OnTick;
            return base.Release();
        }

        public override void SetControlStates()
        {
            // The label text and its colour change together: green when connected, red otherwise.
            if (IsConnected)
            {
                ConnectionStatus = UIResources.lblConnectionStatusConnected;
                lblConnectionStatus.TextColor = ThemeManager.ColorGreen;
            }
            else
            {
                ConnectionStatus = UIResources.lblConnectionStatusNotConnected;
                lblConnectionStatus.TextColor = ThemeManager.ColorRed;
            }

            base.SetControlStates();
        }

        private bool CheckConnected()
        {
            // When the connection, its Jetsocat data or its Pid is missing, the method reports not
            // connected without touching the process table.
            if (Connection?.TempConnectionData.Jetsocat?.Pid is not { } pid)
            {
                return false;
            }

            try
            {
                // GetProcessById throws when no process has that id. A successful lookup means the
                // process is alive, and the returned handle is disposed at once.
                System.Diagnostics.Process.GetProcessById(pid).Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Disconnect()
        {
            // Stopping the timer first prevents further ticks from being scheduled while the
            // process is killed.
            monitorTimer.Stop();

            try
            {
                Connection?.TempConnectionData.Jetsocat?.Kill();
            }
            catch (Exception e)
            {
                // A failed kill is only logged, so Close still reaches base.Close.
                LogManager.LogDebugErrorWithoutErrorHandling(e);
            }
        }

        private void MonitorTimer_OnTick(object sender, EventArgs e)
        {
            // Stopping on entry prevents ticks from overlapping while the check runs.
            monitorTimer.Stop();

            var connected = CheckConnected();
            // The handler runs on a timer thread, so property and label updates go through
            // ThreadManager.Invoke.
            ThreadManager.Invoke(() =>
            {
                IsConnected = connected;
                SetControlStates();
            });

            // A disconnected result leaves the timer stopped, and nothing shown here restarts it.
            if (connected)
            {
                monitorTimer.Start();
            }
        }

        private void StartConnect()
        {
            // Unlike the tick handler, this sets IsConnected directly on the thread that called
            // AwakeFromNib.
            IsConnected = CheckConnected();
            ThreadManager.Invoke(SetControlStates);

            if (IsConnected)
            {
                monitorTimer.Start();
            }
        }

        /// <summary>
        /// These outlets are connected when the nib loads, and ReleaseDesignerOutlets disposes and
        /// clears them.
        /// </summary>
        [Outlet]
        NSArrayController acListeners { get; set; }

        [Outlet]
        NSArrayController acRules { get; set; }

        [Outlet]
        NSTextField lblConnectionStatus { get; set; }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is null-checked, so a second call or a call before the nib loads does
            // nothing for that outlet.
            if (lblConnectionStatus != null)
            {
                lblConnectionStatus.Dispose();
                lblConnectionStatus = null;
            }

            if (acListeners != null)
            {
                acListeners.Dispose();
                acListeners = null;
            }

            if (acRules != null)
            {
                acRules.Dispose();
                acRules = null;
            }
        }
    }
}
