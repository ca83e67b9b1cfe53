/*
 * Maps each pair of a connection data source class and a tag to the view type that edits it, and
 * builds views by reflection. The tag separates personal hub connections from standard ones, so
 * one class can map to two views. A static constructor fills the table once; CreateView looks up
 * the pair for a given data source, and DataSourceTypes makes one instance of each mapped class.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Views.DataSources;

public static class DataSourceConnectionFactory
{
    #region Private

    static DataSourceConnectionFactory()
    {
        ModelViewMapping = new();
        // Keys pair the data source class with a DataSourceTag as an int; duplicate pairs would
        // make Add throw while the type initializes.
        ModelViewMapping.Add((typeof(XmlConnectionDataSource), (int)DataSourceTag.Standard), typeof(XmlConnectionView));
        ModelViewMapping.Add((typeof(DaldevelOnlineDriveConnectionDataSource), (int)DataSourceTag.Standard), typeof(DODConnectionView));
        ModelViewMapping.Add((typeof(RDMSConnectionDataSource), (int)DataSourceTag.Standard), typeof(RDMSConnectionView));
        ModelViewMapping.Add((typeof(SQLiteConnectionDataSource), (int)DataSourceTag.Standard), typeof(SQLiteConnectionView));
        ModelViewMapping.Add((typeof(DropBoxConnectionDataSource), (int)DataSourceTag.Standard), typeof(DropboxConnectionView));
        ModelViewMapping.Add((typeof(SQLServerConnectionDataSource), (int)DataSourceTag.Standard), typeof(SQLServerConnectionView));
        ModelViewMapping.Add((typeof(GoogleDriveConnectionDataSource), (int)DataSourceTag.Standard), typeof(GoogleDriveConnectionView));
        ModelViewMapping.Add((typeof(HubConnectionDataSource), (int)DataSourceTag.Standard), typeof(HubConnectionView));
        // For example, a HubConnectionDataSource with IsHubPersonal true yields the key
        // (HubConnectionDataSource, 1) and gets HubPersonalConnectionView.
        ModelViewMapping.Add((typeof(HubConnectionDataSource), (int)DataSourceTag.HubPersonal), typeof(HubPersonalConnectionView));
        ModelViewMapping.Add((typeof(HubPersonalConnectionDataSource), (int)DataSourceTag.Standard), typeof(HubPersonalConnectionView));
    }

    private static Dictionary<ValueTuple<Type,int>, Type> ModelViewMapping { get; }

    /// <summary>
    /// One new instance of each data source class a view is mapped for.
    /// </summary>
    internal static BaseConnectionDataSource[] DataSourceTypes => ModelViewMapping.Keys.Select(k => k.Item1).Distinct().Select(t => (BaseConnectionDataSource)Activator.CreateInstance(t)).ToArray();

    #endregion

    #region Internal

    /// <summary>
    /// Each mapped view type needs a constructor taking the data source and the read-only flag,
    /// since both are passed to Activator. dataSource must not be null, because GetType is called
    /// on it. A pair with no mapping returns null.
    /// </summary>
    internal static BgalvoTecSourceView CreateView(BaseConnectionDataSource dataSource, bool isReadOnly = false)
    {
        if (ModelViewMapping.TryGetValue((dataSource.GetType(), GetDataSourceTag(dataSource)), out Type result))
        {
            return Activator.CreateInstance(result, [dataSource, isReadOnly]) as BgalvoTecSourceView;
        }

        return null;
    } 

    #endregion

    enum DataSourceTag
    {
        Standard,
        HubPersonal,
    }

    /// <summary>
    /// Only hub connections with IsHubPersonal set get the HubPersonal tag; every other data source
    /// is Standard.
    /// </summary>
    private static int GetDataSourceTag(BaseConnectionDataSource dataSource)
    {
        if (dataSource is HubConnectionDataSource { IsHubPersonal: true } hubConnectionDataSource)
        {
            return (int)DataSourceTag.HubPersonal;
        }

        return (int)DataSourceTag.Standard;
    }
}
