using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the HP Integrated Lights-Out entries. No part holds a GTK page for them (the ILO page edits the
/// ILO kind's web settings), so this is their plainest page: the settings the built connector's session
/// (HPIntegratedLightsOutSessionViewModel) reads: host, port, user and password.
/// </summary>
[EditorForTypeDescriptor(typeof(HPIntegratedLightsOutConnectionTypeDescriptor))]
public class HPIntegratedLightsOutConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Box boxPort;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;

    private readonly PortSelectorButton portSelector = new PortSelectorButton(443);

    public HPIntegratedLightsOutConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.boxPort.Add(this.portSelector);

        this.txtHost.Text = connection.HPIntegratedLightsOut.Host ?? string.Empty;
        this.portSelector.Port = connection.HPIntegratedLightsOut.Port;
        this.txtUsername.Text = connection.HPIntegratedLightsOut.Username ?? string.Empty;
        this.txtPassword.Text = connection.HPIntegratedLightsOut.Password ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.HPIntegratedLightsOut.Host = this.txtHost.Text;
        connectionToSave.HPIntegratedLightsOut.Port = this.portSelector.Port;
        connectionToSave.HPIntegratedLightsOut.Username = this.txtUsername.Text;
        connectionToSave.HPIntegratedLightsOut.Password = this.txtPassword.Text;
        return true;
    }
}
