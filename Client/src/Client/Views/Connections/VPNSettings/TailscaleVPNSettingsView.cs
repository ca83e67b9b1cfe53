using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.VPNSettings;

/// <summary>
/// VPN page for the Tailscale VPN. No part holds a GTK page for it (the macOS controller hosts an Avalonia editor over
/// TailscaleVPNEditorViewModel, whose view is in no part), so this is its plainest page: what that editor saves and the
/// built opener (VPNTailscaleOpener) passes: the parameters added after "tailscale up".
/// </summary>
[EditorForTypeDescriptor(typeof(TailscaleVPNTypeDescriptor))]
public class TailscaleVPNSettingsView : BaseVPNSettingsView
{
    [Builder.Object] private readonly Entry txtAdditionalParameter;

    public TailscaleVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {
    }

    public override VPNApplication Application => VPNApplication.Tailscale;

    public override void LoadInControls(Connection connection)
    {
        this.txtAdditionalParameter.Text = connection.VPN.TailscaleAdditionalParameter ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.VPN.TailscaleAdditionalParameter = this.txtAdditionalParameter.Text;
        return true;
    }
}
