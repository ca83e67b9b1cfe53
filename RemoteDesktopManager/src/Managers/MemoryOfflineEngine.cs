/*
 * Keeps an offline cache of connections and named string properties entirely in memory, in two
 * concurrent dictionaries keyed by connection ID and property name. AddOrUpdate stores the result
 * of Copy() tagged with the caller's original data, and DoGetOriginalData returns that data or
 * serializes the stored connection when none was given. Expiration and version are only held in
 * fields, offline edits are always an empty list, and cache analysis, cache ID and version loading
 * do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// A connection engine that can be used as cache that does not write anything to disk.
/// </summary>
public class MemoryOfflineEngine: BaseOfflineEngine
{
    private DateTime expiration;
    private readonly ConcurrentDictionary<Guid, Connection> connections = new();
    private readonly ConcurrentDictionary<string, string> properties = new();

    public MemoryOfflineEngine(ConnectionEngine engine) : base(engine)
    {
    }

    /// <summary>
    /// With no file to check, existence means IsLoaded, which becomes true after any add or remove.
    /// </summary>
    public override bool Exists => IsLoaded;
    public override OfflineEngineType OfflineEngineType => OfflineEngineType.CloudMemory;
    public override string OfflineFileName => string.Empty;
    internal override string ConnectionString => string.Empty;
    protected override List<Connection> Connections => connections.Values.ToList();

    public override void AddOrUpdate(Connection connection, string originalData)
    {        
        if (connection == null)
        {
            return;
        }

        // The copy, not the caller's instance, is what gets stored and tagged with
        // OfflineOriginalData.
        connection = connection.Copy();

        connection.OfflineOriginalData = originalData;
        // TryAdd leaves an existing key untouched and returns false, so an older entry with this
        // ID has to be gone first for the update to take effect.
        Remove(connection);

        connections.TryAdd(connection.ID, connection);
        IsLoaded = true;
    }

    /// <summary>
    /// Both flags are ignored: all connections and properties, including data source settings, are
    /// dropped, and IsLoaded is left as it was.
    /// </summary>
    public override void ClearOfflineFile(bool saveChanges, bool includeMeta = true)
    {
        properties.Clear();
        connections.Clear();
    }

    public override string DoGetProperty(string propertyName)
    {
        return properties.GetValueOrDefault(propertyName);
    }

    public override void DoInitialize(bool force = false)
    {
        DataSource.IsOfflineInitialized = true;
    }

    public override void DoSetProperty(string propertyName, string value)
    {
        // Last write wins for an existing name.
        properties.AddOrUpdate(propertyName, value, (_, _) => value);
    }

    public override string GetDataSourceSettings()
    {
        return GetProperty(DATA_SOURCE_SETTING);
    }

    public override void PerformCacheAnalysis(Action<string> report)
    {
    }

    internal override void DoAdd(List<Connection> list)
    {
        using (DebugStopwatchManager.Create("Offline.AddOrUpdateConnection"))
        {
            // Null original data means DoGetOriginalData will later serialize these connections
            // instead.
            list.ForEach(c => AddOrUpdate(c, null));
            IsLoaded = true;
        }
    }

    internal override DateTime? DoGetExpiration()
    {
        // Returns DateTime.MinValue until UpdateOffline sets a date; never null here.
        return expiration;
    }

    internal override string DoGetOriginalData(Connection connection)
    {
        if (connection is null)
        {
            return null;
        }

        if (!connections.TryGetValue(connection.ID, out var c))
        {
            return null;
        }

        // Null or empty original data falls through to serializing the stored copy.
        if (!string.IsNullOrEmpty(c.OfflineOriginalData))
        {
            return c.OfflineOriginalData;
        }

        return SerializeConnection(c);
    }

    internal override void DoRemove(Connection connection)
    {
        if (connection == null)
        {
            return;
        }

        connections.TryRemove(connection.ID, out _);
        IsLoaded = true;
    }

    internal override void DoSetVersion(byte[] rollbackVersion)
    {
        Version = rollbackVersion;
    }

    internal override List<OfflineChange> GetOfflineEdits()
    {
        return new();
    }

    internal override void UpdateDataSourceSettings()
    {
        // Stored as XML under the same key that GetDataSourceSettings reads back.
        SetProperty(DATA_SOURCE_SETTING, DataSource.Context.DataSourceSettings.ToXml());
    }

    internal override void UpdateOffline(DateTime expirationDate)
    {
       expiration  = expirationDate;
    }

    protected override void DoLoadCacheID()
    {
    }

    protected override void DoLoadVersion()
    {
    }
}
