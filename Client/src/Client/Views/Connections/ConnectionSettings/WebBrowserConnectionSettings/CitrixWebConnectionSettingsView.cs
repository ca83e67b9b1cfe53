using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings;

/// <summary>
/// Settings page for the Citrix web entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: what the built connector (CitrixWebConnector, through WebBrowserService.OpenBrowser) reads: the
/// URL.
/// </summary>
[EditorForTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor))]
public class CitrixWebConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Entry txtUrl;

    public CitrixWebConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtUrl.Text = connection.Citrix.Url ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.Citrix.Url = this.txtUrl.Text;
        return true;
    }
}
