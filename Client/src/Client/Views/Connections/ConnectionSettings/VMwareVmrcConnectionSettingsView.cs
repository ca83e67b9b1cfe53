using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the VMware remote console entries. No part holds a GTK page for them, only the macOS controllers,
/// so this is their plainest page: the VMRC settings the built connector (VMwareVmrcConnector) reads: host, user,
/// password, the virtual machine's name and ID and the name's prompt.
/// </summary>
[EditorForTypeDescriptor(typeof(VMwareVmrcConnectionTypeDescriptor))]
public class VMwareVmrcConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly CheckButton chkPromptForVMName;
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Entry txtUsername;
    [Builder.Object] private readonly Entry txtVMName;
    [Builder.Object] private readonly Entry txtVMid;

    public VMwareVmrcConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtHost.Text = connection.VMRC.Hostname ?? string.Empty;
        this.txtUsername.Text = connection.VMRC.UserName ?? string.Empty;
        this.txtPassword.Text = connection.VMRC.Password ?? string.Empty;
        this.txtVMName.Text = connection.VMRC.VMName ?? string.Empty;
        this.txtVMid.Text = connection.VMRC.VMid ?? string.Empty;
        this.chkPromptForVMName.Active = connection.VMRC.PromptForVMName;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.VMRC.Hostname = this.txtHost.Text;
        connectionToSave.VMRC.UserName = this.txtUsername.Text;
        connectionToSave.VMRC.Password = this.txtPassword.Text;
        connectionToSave.VMRC.VMName = this.txtVMName.Text;
        connectionToSave.VMRC.VMid = this.txtVMid.Text;
        connectionToSave.VMRC.PromptForVMName = this.chkPromptForVMName.Active;
        return true;
    }
}
