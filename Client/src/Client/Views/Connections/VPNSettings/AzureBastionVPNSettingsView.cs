using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the Azure Bastion VPN. No part holds a GTK page for it, only the macOS controllers, so this is its
/// plainest page: what the built opener (VPNAzureBastionOpener) reads of the entry: the bastion host, subscription,
/// resource group and tenant.
/// </summary>
[EditorForTypeDescriptor(typeof(AzureBastionVPNTypeDescriptor))]
public class AzureBastionVPNSettingsView : BaseVPNSettingsView
{
    [Builder.Object] private readonly Entry txtHost;
    [Builder.Object] private readonly Entry txtResourceGroup;
    [Builder.Object] private readonly Entry txtSubscriptionID;
    [Builder.Object] private readonly Entry txtTenantID;

    public AzureBastionVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
    }

    public override VPNApplication Application => VPNApplication.AzureBastion;

    public override void LoadInControls(Connection connection)
    {
        this.txtHost.Text = connection.AzureBastion.Host ?? string.Empty;
        this.txtSubscriptionID.Text = connection.AzureBastion.SubscriptionID ?? string.Empty;
        this.txtResourceGroup.Text = connection.AzureBastion.ResourceGroup ?? string.Empty;
        this.txtTenantID.Text = connection.AzureBastion.TenantID ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.AzureBastion.Host = this.txtHost.Text;
        connectionToSave.AzureBastion.SubscriptionID = this.txtSubscriptionID.Text;
        connectionToSave.AzureBastion.ResourceGroup = this.txtResourceGroup.Text;
        connectionToSave.AzureBastion.TenantID = this.txtTenantID.Text;
        return true;
    }
}
