using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the playlist entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: what the built connector (PlayListConnector, through PlayListManager.ExecutePlayList) reads: the
/// entries of the playlist, checked among the data source's entries, and the wait between them.
/// </summary>
[EditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor))]
public class PlayListConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly Box boxEntries;
    [Builder.Object] private readonly SpinButton sbWaitTime;

    private readonly Dictionary<CheckButton, Connection> entries = new Dictionary<CheckButton, Connection>();

    public PlayListConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        foreach (var entry in engine.Connections.Where(c => c.ID != connection.ID && c.ConnectionType != ConnectionType.Group))
        {
            var check = new CheckButton(entry.Name) { Active = connection.PlayList.ConnectionPlayList.Exists(entry.ID) };
            this.entries.Add(check, entry);
            this.boxEntries.Add(check);
        }

        this.boxEntries.ShowAll();
        this.sbWaitTime.Value = connection.PlayList.ConnectionPlayList.WaitTime;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        var playList = connectionToSave.PlayList.ConnectionPlayList;
        playList.ClearItemList();
        foreach (var (check, entry) in this.entries.Where(e => e.Key.Active))
        {
            playList.AddItem(new ConnectionPlayListItem(entry.DataSourceID, entry.ID, entry.GroupMain));
        }

        playList.WaitTime = this.sbWaitTime.ValueAsInt;
        return true;
    }
}
