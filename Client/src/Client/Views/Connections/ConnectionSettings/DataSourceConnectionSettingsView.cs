using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the data source entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: what the built connector (DataSourceConnector) reads: the data source to switch to, by its DBID,
/// chosen from the configured data sources.
/// </summary>
[EditorForTypeDescriptor(typeof(DataSourceConnectionTypeDescriptor))]
public class DataSourceConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly ComboBoxText cbDataSource;

    public DataSourceConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        foreach (var dataSource in DataSourceManager.DataSources)
        {
            this.cbDataSource.Append(dataSource.DBID, dataSource.Name);
        }

        this.cbDataSource.ActiveId = connection.SwitchDataSourceID;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.SwitchDataSourceID = this.cbDataSource.ActiveId;
        return true;
    }
}
