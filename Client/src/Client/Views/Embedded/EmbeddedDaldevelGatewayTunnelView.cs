/*
 * Shows a gateway tunnel connection's listeners and allow rules in an embedded view, and reports
 * whether its tunnel process is still running. Setup fills the two boxes from the tunnel
 * connection, and adds each list only when it has entries. Connect checks the process id once and
 * updates the status label on the UI thread. It starts a two-second monitor only when the process
 * exists. Each tick stops the timer, checks again and restarts it only while the process lives, so
 * once the process is gone the label stays red and polling ends until Connect runs again.
 * Disconnect stops the timer and kills the process.
 */
using System;
using System.Diagnostics;
using Gtk;
using Daldevel.RemoteDesktopManager;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;


namespace Client.Views.Embedded;

public class EmbeddedDaldevelGatewayTunnelView : BaseEmbeddedView
{
    [UI]
    private readonly Box boxListeners = default;

    [UI]
    private readonly Box boxAllowRules = default;

    private readonly ColorLabel lblConnectionStatus;

    private readonly DaldevelGatewayTunnelConnection tunnelConnection;

    public EmbeddedDaldevelGatewayTunnelView(ConnectionEngine engine, EmbeddedConnectionResult result)
       : this(engine, result, BuilderHelper.CreateBuilder()) { }

    private EmbeddedDaldevelGatewayTunnelView(ConnectionEngine engine, EmbeddedConnectionResult result, Builder builder) :
        base(engine, result, builder.GetRawOwnedObject(nameof(EmbeddedDaldevelGatewayTunnelView)))
    {
        // Autoconnect fills the [UI] fields from the builder, so it has to run before Setup adds
        // views to boxListeners or boxAllowRules.
        builder.Autoconnect(this);
        this.Translate();

        // The label starts blue and keeps that color until SetControlStates runs from Connect.
        this.lblConnectionStatus = new ColorLabel(builder.GetRawOwnedObject(nameof(this.lblConnectionStatus)))
        {
            TextColor = ThemeManager.ColorBlue,
            Name = nameof(this.lblConnectionStatus) + "Connecting_Ellipsis"
        };

        this.tunnelConnection = result.Connection.DaldevelGatewayTunnel;
        // Two seconds gives an interval of 2000 milliseconds between process checks.
        this.monitorTimer.Interval = TimeSpan.FromSeconds(2).TotalMilliseconds;
        this.monitorTimer.Elapsed += this.MonitorTimer_OnTick;
    }

    private bool Connected { get; set; }

    /// <summary>
    /// Elapsed is raised on a thread-pool thread, which is why every label change goes through
    /// ThreadManager.Invoke.
    /// </summary>
    private readonly System.Timers.Timer monitorTimer = new();

    public override bool Connect()
    {
        this.Connected = this.CheckConnected();

        ThreadManager.Invoke(() => this.SetControlStates());

        if (this.Connected)
        {
            this.monitorTimer.Start();
        }

        return base.Connect();
    }

    public override void Disconnect()
    {
        this.monitorTimer.Stop();

        // A failure to kill the process is only logged, so Disconnect does not throw from it;
        // Connected and the label are left as they were.
        try
        {
            this.Connection?.Jetsocat?.Kill();
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
        }

    }

    public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
    {
        // ??= keeps a connection that is already set, and uses the argument only when none is.
        this.Connection ??= connection;
        base.Setup(engine, connection, mode);

        var listenersView = new DaldevelGatewayTunnelListenersView() { HideEditor = true};

        if (!this.tunnelConnection.Listeners.IsEmpty())
        {
            listenersView.LoadListeners(this.tunnelConnection.Listeners);
            this.boxListeners.Add(listenersView);
        }

        if (!this.tunnelConnection.AllowRules.IsEmpty())
        {
            var allowRulesView = new DaldevelGatewayTunnelAllowRulesView() { HideEditor = true };
            allowRulesView.LoadAllowRules(this.tunnelConnection.AllowRules);
            this.boxAllowRules.Add(allowRulesView);
        }

        return true;
    }

    private bool CheckConnected()
    {
        // A missing connection, a missing process object or a missing id all count as not
        // connected.
        int? pid = this.Connection?.Jetsocat?.Pid;

        if (pid == null)
        {
            return false;
        }

        try
        {
            // GetProcessById throws when no process has that id, which lands in the catch. The
            // Process object is disposed at once because only its existence matters.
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
        }
        else
        {
            this.lblConnectionStatus.Text = UIResources.lblConnectionStatusNotConnected;
            this.lblConnectionStatus.TextColor = ThemeManager.ColorRed;
        }
    }

    private void MonitorTimer_OnTick(object sender, EventArgs e)
    {
        // Stopping first keeps the timer from raising another Elapsed while this check is still
        // running.
        this.monitorTimer.Stop();
        this.Connected = this.CheckConnected();
        ThreadManager.Invoke(() => this.SetControlStates());

        // Once the process is gone the timer is not restarted here; only Connect can start it
        // again.
        if (this.Connected)
        {
            this.monitorTimer.Start();
        }
    }
}
