using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings;

/// <summary>
/// Settings page for the iDRAC entries. No part holds a GTK page for them, only the macOS controllers, so this is their
/// plainest page: what the built connector (IDracConnector, through WebBrowserService.OpenBrowser) reads: the URL.
/// </summary>
[EditorForTypeDescriptor(typeof(IDracConnectionTypeDescriptor))]
public class IDracConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Entry txtUrl;

    public IDracConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtUrl.Text = connection.IDrac.Url ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.IDrac.Url = this.txtUrl.Text;
        return true;
    }
}
