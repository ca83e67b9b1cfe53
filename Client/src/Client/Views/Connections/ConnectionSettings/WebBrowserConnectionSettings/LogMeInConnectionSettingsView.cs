using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings;

/// <summary>
/// Settings page for the LogMeIn entries. No part holds a GTK page for them, only the macOS controllers, so this is their
/// plainest page: what the built connector (LogMeInConnector, through WebBrowserService.OpenBrowser) reads: the URL.
/// </summary>
[EditorForTypeDescriptor(typeof(LogMeInConnectionTypeDescriptor))]
public class LogMeInConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Entry txtUrl;

    public LogMeInConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtUrl.Text = connection.LogMeIn.Url ?? string.Empty;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.LogMeIn.Url = this.txtUrl.Text;
        return true;
    }
}
