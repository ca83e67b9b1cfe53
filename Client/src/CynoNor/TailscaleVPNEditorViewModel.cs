// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the Tailscale VPN editor the
// Tailscale page hosts, written from that page (what it loads, what it saves and resets).
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    /// <summary>The editor of an entry's Tailscale VPN: the parameters added after "tailscale up", and the unified VPN choice.</summary>
    public class TailscaleVPNEditorViewModel : IVPNSettingsViewModel
    {
        public bool Enabled { get; set; }

        public string AdditionalParameter { get; set; } = string.Empty;

        public bool UseUnifiedVPN { get; set; }

        public void LoadConnectionInControls(ConnectionEngine engine, Connection connection, string properties, SessionAddOnEditMode editMode = SessionAddOnEditMode.Normal)
        {
            AdditionalParameter = connection.VPN.TailscaleAdditionalParameter ?? string.Empty;
            UseUnifiedVPN = connection.VPN.UseUnifiedVPN;
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.TailscaleAdditionalParameter = AdditionalParameter;
            connection.VPN.UseUnifiedVPN = UseUnifiedVPN;
        }
    }
}
