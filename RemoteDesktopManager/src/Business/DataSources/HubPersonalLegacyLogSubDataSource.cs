/*
 * Connects the history, recently-used and password-history features of a Hub Personal legacy data
 * source to the static members of DaldevelHubPersonalLegacyDataSourceManager and
 * DaldevelHubPersonalLegacyManager, which are imported so calls such as GetConnectionHistory read
 * unqualified. Each of the three classes reaches its data source through Parent. Each also sends
 * HubPersonalApiException to the parent through its own copy of HandleApiException, returning
 * false, null, a count, an empty list or a base result instead. Server entries and history records
 * are turned back into Connection objects by ConvertEntryToConnection with the key from
 * GetDataKey. Those objects are then reshaped into ConnectionHistoryEntity or PasswordHistory
 * values.
 */
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using static Daldevel.RemoteDesktopManager.Managers.DaldevelHubPersonalLegacyDataSourceManager;
using static Daldevel.RemoteDesktopManager.Managers.DaldevelHubPersonalLegacyManager;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Provides version history, deleted-entry listing, resurrection and history deletion for the
    /// data source, all through the server API.
    /// </summary>
    public class HubPersonalLegacyLogSubDataSource : LogSubDataSource
    {
        /// <summary>
        /// This flag is not serialized, so it has to be set at runtime; IsSupported follows it,
        /// making connection logs available only while it is true.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowConnectionLogs { get; set; }

        public override bool IsCustomResurrectSupported => true;
        public override bool IsDeleteLogSupported => true;
        public override bool IsSupported => DataSourceAllowConnectionLogs;
        public override bool IsVersionHistoryDeleteSupported => true;
        public override bool IsVersionHistorySupported => true;
        public override bool UseLegacyDeleteHistoryMethods => false;

        /// <summary>
        /// Null when Parent is not a HubPersonalConnectionDataSource.
        /// </summary>
        protected HubPersonalConnectionDataSource DataSource => Parent as HubPersonalConnectionDataSource;

        public override Boolean DeleteHistory(ConnectionEngine engine, Entities.DeleteHistoryFilter filter)
        {
            // A null filter is replaced by a new one, so that filter's default values pick the
            // branch taken below.
            if (filter == null)
            {
                filter = new Entities.DeleteHistoryFilter();
            }

            try
            {
                // The checks run in a fixed order: DeleteBefore mode first, then a connection,
                // then a date alone. A connection removes one history record when HistoryUuid is
                // also set, and otherwise the entry. With nothing set, all entries are deleted.
                // Reordering the checks would change what gets removed for a filter that sets
                // several fields.
                if (filter.Mode == DeleteHistoryMode.DeleteBefore)
                {
                    if (!filter.ModifiedDate.HasValue)
                    {
                        // DeleteBefore without a date deletes nothing and reports false.
                        return false;
                    }

                    return DeleteEntryHistoryBefore(DataSource.ID, filter.ModifiedDate.Value);
                }

                if (filter.ConnectionID != null)
                {
                    if (filter.HistoryUuid != null)
                    {
                        DeleteEntryHistory(DataSource.ID, filter.ConnectionID.Value, filter.HistoryUuid.Value);

                        return true;
                    }

                    DeleteEntry(DataSource.ID, filter.ConnectionID.Value);

                    return true;
                }
                
                if (filter.ModifiedDate != null)
                {
                    // With no connection chosen, a date clears deleted entries older than it, and
                    // the manager's result is returned.
                    return ClearDeletedEntriesBefore(DataSource.ID, filter.ModifiedDate.Value);
                }

                // This is reached only when no connection and no date are set.
                DeleteAllEntries(DataSource.ID);

                return true;
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                return false;
            }
        }
        public override Connection GetConnectionFromHistory(Guid connectionID, Int32 historyID, Guid historyUuid)
        {
            try
            {
                // historyID is not used; the record is looked up by historyUuid.
                var historyEntry = GetConnectionHistory(DataSource.ID, connectionID, historyUuid);

                // The stored history data is turned back into a Connection with the source's data
                // key and passed on as is.
                return ConvertEntryToConnection(GetDataKey(DataSource.ID), historyEntry.Data);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                return null;
            }
        }
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            try
            {
                // Records that do not convert come back null from the converter and are filtered
                // out, rather than failing the whole list.
                return GetConnectionHistory(DataSource.ID, connectionID)
                    .Select(ConvertEntryHistoryToConnectionHistoryEntity)
                    .Where(conn => conn != null)
                    .ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                return Array.Empty<ConnectionHistoryEntity>();
            }
        }
        public override ConnectionHistoryEntity[] GetHistoryDeleted(ConnectionEngine engine)
        {
            try
            {
                return GetDeletedEntries(DataSource.ID)
                    .Select(entry =>
                    {
                        // The converter's Uuid, modified date and type are overwritten below.
                        // Deleted entries are listed by their entry ID and server timestamp and
                        // get type "d".
                        var trashedHistoryEntity = ConvertEntryToConnectionHistoryEntity(entry);

                        if (trashedHistoryEntity == null)
                        {
                            return null;
                        }

                        trashedHistoryEntity.Uuid = entry.Id;
                        trashedHistoryEntity.ModifiedDate = ((FromJsonTableEntity)entry).Timestamp;
                        trashedHistoryEntity.HistoryType = "d";

                        return trashedHistoryEntity;
                    })
                    .Where(conn => conn != null)
                    .ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                return Array.Empty<ConnectionHistoryEntity>();
            }
        }
        public override Int32 ResurrectEntries(ConnectionHistoryEntity[] connectionHistoryEntities)
        {
            // This starts at 0 and is filled through the out argument; the catch returns whatever
            // value it holds.
            var failedEntryRestoration = 0;

            try
            {
                return DaldevelHubPersonalLegacyDataSourceManager.ResurrectEntries(DataSource.ID, connectionHistoryEntities, out failedEntryRestoration);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                return failedEntryRestoration;
            }
        }

        /// <summary>
        /// Copies the listing fields from a Connection and serializes the whole connection into
        /// Data.
        /// </summary>
        private static ConnectionHistoryEntity ConvertConnectionToHistoryEntity(Connection connection)
        {
            var trashedHistoryEntity = new ConnectionHistoryEntity();

            trashedHistoryEntity.ConnectionID = connection.ID;
            trashedHistoryEntity.ConnectionType = (Int32)connection.ConnectionType;
            trashedHistoryEntity.ConnectionSubType = connection.ConnectionSubType;
            trashedHistoryEntity.GroupName = connection.Group;
            trashedHistoryEntity.Name = connection.Name;
            trashedHistoryEntity.CreationDate = connection.CreationDateTime;
            // UpdatedBy wins when set; a connection that was never updated shows its creator.
            trashedHistoryEntity.ModifiedUsername = string.IsNullOrEmpty(connection.UpdatedBy) ? connection.CreatedBy : connection.UpdatedBy;
            trashedHistoryEntity.ModifiedLoggedUserName = string.IsNullOrEmpty(connection.UpdatedBy) ? connection.CreatedBy : connection.UpdatedBy;
            trashedHistoryEntity.Data = SerializationManager.SaveObjectToString(connection);

            // ModifiedDate takes UpdateDateTime unless it is missing or DateTime.MinValue, and
            // then takes CreationDateTime; with neither, it keeps its default.
            if (!connection.UpdateDateTime.HasValue || connection.UpdateDateTime == DateTime.MinValue)
            {
                if (connection.CreationDateTime.HasValue)
                {
                    trashedHistoryEntity.ModifiedDate = connection.CreationDateTime.Value;
                }
            }
            else
            {
                trashedHistoryEntity.ModifiedDate = connection.UpdateDateTime.Value;
            }

            return trashedHistoryEntity;
        }
        /// <summary>
        /// Example: created at 10:00 and updated at 11:00 gives "u"; updated at exactly 10:00, or
        /// never updated (null or MinValue), gives "i".
        /// </summary>
        private static string GetHistoryType(Connection connection)
        {
            if (!(connection.UpdateDateTime == null || connection.UpdateDateTime == DateTime.MinValue) && connection.UpdateDateTime != connection.CreationDateTime)
            {
                return "u";
            }

            return "i";
        }
        /// <summary>
        /// Used for the history of a live entry: Uuid comes from the history record, and the type
        /// is worked out from the version's own dates.
        /// </summary>
        private ConnectionHistoryEntity ConvertEntryHistoryToConnectionHistoryEntity(EntryHistory entryHistory)
        {
            var trashedConnection = ConvertEntryToConnection(GetDataKey(DataSource.ID), entryHistory.Data);

            if (trashedConnection is null)
            {
                return null;
            }

            var trashedHistoryEntity = ConvertConnectionToHistoryEntity(trashedConnection);

            trashedHistoryEntity.Uuid = entryHistory.Id;
            trashedHistoryEntity.HistoryType = GetHistoryType(trashedConnection);

            return trashedHistoryEntity;
        }
        /// <summary>
        /// Used for deleted entries; GetHistoryDeleted sets Uuid, date and type itself.
        /// </summary>
        private ConnectionHistoryEntity ConvertEntryToConnectionHistoryEntity(Entry entry)
        {
            var trashedConnection = ConvertEntryToConnection(GetDataKey(DataSource.ID), entry);

            if (trashedConnection is null)
            {
                return null;
            }

            return ConvertConnectionToHistoryEntity(trashedConnection);
        }

        private void HandleApiException(HubPersonalApiException e)
        {
            if (Parent is IHubPersonalLegacyApiExceptionHandler apiExceptionHandler)
            {
                apiExceptionHandler.HandleApiException(e);
            }
        }
    }

    /// <summary>
    /// Keeps the recently used list on the server; while Parent is offline, every call is skipped
    /// and reads give an empty list.
    /// </summary>
    public class HubPersonalLegacySELROVIASubDataSource : SELROVIASubDataSource
    {
        public override bool IsRemote => true;

        protected HubPersonalConnectionDataSource DataSource => Parent as HubPersonalConnectionDataSource;

        public override void AddSELROVIA(Connection connection)
        {
            // Offline, the usage is dropped without any API call.
            if (Parent.IsOffline)
            {
                return;
            }

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.AddRecentlyUsed(DataSource.ID, connection);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }
        public override void ClearMRUs()
        {
            if (Parent.IsOffline)
            {
                return;
            }

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.ClearRecentlyUsed(DataSource.ID);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }
        public override List<SELROVIAConnection> GetMRUs()
        {
            if (Parent.IsOffline)
            {
                return new List<SELROVIAConnection>();
            }

            try
            {
                return DaldevelHubPersonalLegacyDataSourceManager.GetRecentlyUsed(DataSource.ID);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                // A failure looks the same to callers as being offline.
                return new List<SELROVIAConnection>();
            }
        }

        private void HandleApiException(HubPersonalApiException e)
        {
            if (Parent is IHubPersonalLegacyApiExceptionHandler apiExceptionHandler)
            {
                apiExceptionHandler.HandleApiException(e);
            }
        }
    }

    /// <summary>
    /// Builds password histories from the connection's stored history plus every server-side
    /// version of the entry.
    /// </summary>
    public class HubPersonalLegacyPasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        public override bool AllowClearHistory => false;
        public override bool ArePasswordAndEntryHistoriesLinked => true;
        public override bool IsRemote => true;

        protected HubPersonalConnectionDataSource DataSource => Parent as HubPersonalConnectionDataSource;

        public override PasswordHistory[] Get(Connection connection)
        {
            var entriesPasswordHistory = new List<PasswordHistory>();
            // MetaInformation.PasswordHistory is read before the try, so it must not be null;
            // List.AddRange throws on null.
            entriesPasswordHistory.AddRange(connection.MetaInformation.PasswordHistory);

            var results = new List<PasswordHistory>();

            try
            {
                var entryHistoryList = DaldevelHubPersonalLegacyDataSourceManager.GetConnectionHistory(Parent.ID, connection.ID);
                foreach (var entryHistory in entryHistoryList)
                {
                    var passwordHistory = new PasswordHistory();

                    // Each server version is converted back to a Connection; versions that fail to
                    // convert are skipped.
                    var previousVersion = ConvertEntryToConnection(DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(Parent.ID), entryHistory.Data);
                    if (previousVersion is not null)
                    {
                        SetPasswordHistoryCommon(previousVersion, passwordHistory);

                        passwordHistory.Password = ConnectionManager.ExtractPassword(previousVersion, CredentialResolveMode.OnlyConnectionsInformation, false);

                        entriesPasswordHistory.Add(passwordHistory);
                    }
                }

                // Entries are sorted by an ordinal comparison of the modified date strings, so the
                // order is that of the text, not of parsed dates.
                entriesPasswordHistory.Sort(delegate (PasswordHistory a, PasswordHistory b)
                {
                    return string.CompareOrdinal(a.ModifiedDateTimeString, b.ModifiedDateTimeString);
                });

                // Empty passwords are dropped, and a password equal to the one just kept is
                // skipped, so only changes remain. Example: A, A, empty, B, B, C gives A, B, C.
                foreach (var entry in entriesPasswordHistory)
                {
                    if (!string.IsNullOrEmpty(entry.Password))
                    {
                        if (results.Count == 0 || results.Last().Password != entry.Password)
                        {
                            results.Add(entry);
                        }
                    }
                }

                // Reversed so the newest comes first: A, B, C becomes C, B, A.
                results.Reverse();

                return results.ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                // On API failure the server versions are dropped, and the base class's result for
                // the connection is returned instead.
                return base.Get(connection);
            }
        }
        /// <summary>
        /// Applies the same merge, sort and change-only filtering as Get, limited to one
        /// PasswordList item. Stored entries are matched on ItemID, and each server version on the
        /// item's Id.
        /// </summary>
        public override PasswordHistory[] GetForPasswordList(Connection connection, String passwordListItemId)
        {
            // The resolved password goes on a copy, so the connection's own history objects keep
            // their stored values.
            var entriesPasswordHistory = connection.MetaInformation.PasswordHistory
                .Where(p => p.ItemID == passwordListItemId)
                .Select(p => new PasswordHistory
                {
                    IsRevealed = p.IsRevealed,
                    ItemID = p.ItemID,
                    LoggedModifiedBy = p.LoggedModifiedBy,
                    ModifiedBy = p.ModifiedBy,
                    ModifiedDateTimeString = p.ModifiedDateTimeString,
                    PasswordAgeDateTimeString = p.PasswordAgeDateTimeString,
                    Password = DaldevelHubPersonalLegacyDataSourceManager.ResolvePassword(DataSource.ID, p.Password)
                });

            // AddRange enumerates the deferred query, so ResolvePassword runs here, outside the
            // try, once per matching stored entry.
            var temporaryEntryPasswordHistory = new List<PasswordHistory>();
            temporaryEntryPasswordHistory.AddRange(entriesPasswordHistory);

            var results = new List<PasswordHistory>();

            try
            {
                var entryHistoryList = DaldevelHubPersonalLegacyDataSourceManager.GetConnectionHistory(Parent.ID, connection.ID);
                foreach (var entryHistory in entryHistoryList)
                {
                    var connectionFromHistory = ConvertEntryToConnection(DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(Parent.ID), entryHistory.Data);
                    if (connectionFromHistory is not null)
                    {
                        // A version without that item adds nothing, so versions from before the
                        // item existed leave no record.
                        var previousVersion = connectionFromHistory.Credentials.PasswordList.FirstOrDefault(item => item.Id == passwordListItemId);
                        if (previousVersion is not null)
                        {
                            var passwordHistory = new PasswordHistory();

                            SetPasswordHistoryCommon(connectionFromHistory, passwordHistory);

                            // The historical password is resolved through the manager, the same
                            // way as the stored entries above.
                            passwordHistory.Password = DaldevelHubPersonalLegacyDataSourceManager.ResolvePassword(DataSource.ID, previousVersion.Password);

                            temporaryEntryPasswordHistory.Add(passwordHistory);
                        }
                    }
                }

                temporaryEntryPasswordHistory.Sort(delegate (PasswordHistory a, PasswordHistory b)
                {
                    return string.CompareOrdinal(a.ModifiedDateTimeString, b.ModifiedDateTimeString);
                });

                foreach (var entry in temporaryEntryPasswordHistory)
                {
                    if (!string.IsNullOrEmpty(entry.Password))
                    {
                        if (results.Count == 0 || results.Last().Password != entry.Password)
                        {
                            results.Add(entry);
                        }
                    }
                }

                results.Reverse();

                return results.ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);

                // On API failure this falls back to base.Get for the whole connection, as Get
                // does.
                return base.Get(connection);
            }
        }

        /// <summary>
        /// The who and when come from UpdatedBy and UpdateDateTimeString, falling back to CreatedBy
        /// and CreationDateTimeString for a version that was never updated.
        /// </summary>
        private static void SetPasswordHistoryCommon(Connection previousVersion, PasswordHistory passwordHistory)
        {
            passwordHistory.ItemID = previousVersion.IDString;
            passwordHistory.LoggedModifiedBy = string.IsNullOrEmpty(previousVersion.UpdatedBy) ? previousVersion.CreatedBy : previousVersion.UpdatedBy;
            passwordHistory.ModifiedBy = string.IsNullOrEmpty(previousVersion.UpdatedBy) ? previousVersion.CreatedBy : previousVersion.UpdatedBy;
            passwordHistory.ModifiedDateTimeString = string.IsNullOrEmpty(previousVersion.UpdateDateTimeString) ? previousVersion.CreationDateTimeString : previousVersion.UpdateDateTimeString;
        }

        /// <summary>
        /// Forwards errors the same way as the other sub data sources: without an
        /// IHubPersonalLegacyApiExceptionHandler parent, the error is dropped.
        /// </summary>
        private void HandleApiException(HubPersonalApiException e)
        {
            if (Parent is IHubPersonalLegacyApiExceptionHandler apiExceptionHandler)
            {
                apiExceptionHandler.HandleApiException(e);
            }
        }
    }
}
