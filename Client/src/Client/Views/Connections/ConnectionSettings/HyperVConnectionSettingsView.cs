using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the Hyper-V entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: the Hyper-V settings the built connector's console (EmbeddedHyperVConsoleView) reads: host,
/// virtual machine ID, user, domain and password.
/// </summary>
[EditorForTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor))]
public class HyperVConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Entry txtDomain;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtMachineID;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;

    public HyperVConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtHost.Text = connection.HyperV.Host ?? string.Empty;
        this.txtMachineID.Text = connection.HyperV.MachineID ?? string.Empty;
        this.txtUsername.Text = connection.HyperV.UserName ?? string.Empty;
        this.txtDomain.Text = connection.HyperV.Domain ?? string.Empty;
        this.txtPassword.Text = connection.HyperV.Password ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.HyperV.Host = this.txtHost.Text;
        connectionToSave.HyperV.MachineID = this.txtMachineID.Text;
        connectionToSave.HyperV.UserName = this.txtUsername.Text;
        connectionToSave.HyperV.Domain = this.txtDomain.Text;
        connectionToSave.HyperV.Password = this.txtPassword.Text;
        return true;
    }
}
