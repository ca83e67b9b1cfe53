/*
 * Picks the editor view for a connection data source by looking up its exact runtime type together
 * with a small integer tag, then builds that view by reflection. The static constructor fills the
 * table once, and CreateView must compute the tag the same way so its lookups match the registered
 * keys.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Collections.Generic;

namespace Client.Views.DataSources;

public static class DataSourceConnectionFactory
{
    static DataSourceConnectionFactory()
    {
        DataSourceConnectionFactory.ModelViewMapping = new();

        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(XmlConnectionDataSource), GetDataSourceTag(new XmlConnectionDataSource())), typeof(XmlConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(DaldevelOnlineDriveConnectionDataSource), GetDataSourceTag(new DaldevelOnlineDriveConnectionDataSource())), typeof(DODConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(RDMSConnectionDataSource), GetDataSourceTag(new RDMSConnectionDataSource())), typeof(RDMSConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(SQLiteConnectionDataSource), GetDataSourceTag(new SQLiteConnectionDataSource())), typeof(SQLiteConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(DropBoxConnectionDataSource), GetDataSourceTag(new DropBoxConnectionDataSource())), typeof(DropboxConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(SQLServerConnectionDataSource), GetDataSourceTag(new SQLServerConnectionDataSource())), typeof(SQLServerConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(GoogleDriveConnectionDataSource), GetDataSourceTag(new GoogleDriveConnectionDataSource())), typeof(GoogleDriveConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(HubConnectionDataSource), GetDataSourceTag(new HubConnectionDataSource())), typeof(HubConnectionView));
        // The same hub type is registered twice: tag 1 for personal hubs routes to the personal
        // view, tag 0 to the regular hub view.
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(HubConnectionDataSource), GetDataSourceTag(new HubConnectionDataSource { IsHubPersonal = true })), typeof(HubPersonalConnectionView));
        DataSourceConnectionFactory.ModelViewMapping.Add((typeof(HubPersonalConnectionDataSource), GetDataSourceTag(new HubPersonalConnectionDataSource())), typeof(HubPersonalConnectionView));
    }

    /// <summary>
    /// Keyed by exact runtime type, so a subclass without its own entry gets no view.
    /// </summary>
    private static Dictionary<(Type, int), Type> ModelViewMapping { get; }

    internal static BgalvoTecSourceView CreateView(BaseConnectionDataSource dataSource, bool isReadOnly = false)
    {
        // A missing pair yields null rather than an exception; a null dataSource fails at GetType.
        if (DataSourceConnectionFactory.ModelViewMapping.TryGetValue((dataSource.GetType(), GetDataSourceTag(dataSource)), out var viewType) is false)
        {
            return null;
        }

        // Each mapped view needs a constructor taking the data source and the read-only flag,
        // since those are the two arguments passed.
        return (BgalvoTecSourceView)Activator.CreateInstance(viewType, dataSource, isReadOnly);
    }

	/// <summary>
	/// Returns 1 only for a hub source flagged personal and 0 for every other source.
	/// </summary>
	private static int GetDataSourceTag(BaseConnectionDataSource dataSource)
    {
        if (dataSource is HubConnectionDataSource { IsHubPersonal: true })
        {
            return 1;
        }

        return 0;
    }
}
