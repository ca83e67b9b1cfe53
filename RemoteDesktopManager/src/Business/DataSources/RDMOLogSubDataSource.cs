/*
 * Provides connection log and version history operations for an RDMO connection data source by
 * sending each request to the parent data source's web client, wrapped in HandleWebException. Many
 * methods first check OfflineManager.IsOffline and return false, null or an empty array without
 * calling the client. Log writes depend on IsSupported, which mirrors
 * DataSourceAllowConnectionLogs as set from outside. GetLog copies the filter into a transport
 * entity, loads the returned XML into a DataTable, converts start and end times to UTC, then hands
 * the table to LogConverterHelper.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMOLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// Defaults to false, so IsSupported stays false until the owner sets the property.
        /// </summary>
        private bool _dataSourceAllowConnectionLogs;

        public RDMOLogSubDataSource()
        {
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of XML serialization, so a deserialized instance starts
        /// with it false.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowConnectionLogs
        {
            get => _dataSourceAllowConnectionLogs;
            set => _dataSourceAllowConnectionLogs = value;
        }

        public override bool IsDeleteLogSupported => false;
        public override bool IsGetOpenedConnectionsFromAllVaultsSupported => false;
        /// <summary>
        /// Only the flag decides support; offline state is checked separately in each method.
        /// </summary>
        public override bool IsSupported => DataSourceAllowConnectionLogs;
        public override bool IsVersionHistoryDeleteSupported => true;
        public override bool IsVersionHistorySupported => true;

        /// <summary>
        /// The "as" cast gives null when Parent is another type, and every client call below
        /// dereferences this property.
        /// </summary>
        protected RDMOConnectionDataSource DataSource => Parent as RDMOConnectionDataSource;

        public override bool DeleteHistory(DeleteHistoryFilter filter)
        {
            if (OfflineManager.IsOffline)
                return false;

            var h = DataSource.HandleWebException(() => DataSource.Client.DeleteHistory(filter.ConnectionID, filter.HistoryID, filter.ModifiedDate));
            // A null reply from HandleWebException, or any result other than SaveResult.New,
            // counts as failure.
            return h != null && h.Result == SaveResult.New;
        }

        /// <summary>
        /// Unlike GetHistory there is no offline check here; a null reply becomes null through
        /// ?.Data.
        /// </summary>
        public override string[] GetGroupNames() => DataSource.HandleWebException(() => DataSource.Client.GetGroupNames()?.Data);

        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return null;

            return DataSource.HandleWebException(() => DataSource.Client.GetHistory(connectionID)?.Data);
        }

        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (OfflineManager.IsOffline)
                return null;

            // The history payload comes back encrypted; a null or empty payload returns null
            // before decryption is attempted.
            string data = DataSource.HandleWebException(() => DataSource.Client.GetHistoryData(connectionID, historyID)?.Data);
            if (string.IsNullOrEmpty(data))
                return null;

            // Decryption is keyed by the owning data source and the connection ID, and must happen
            // before the XML is deserialized into a Connection.
            data = DataSource.Engine.SecurityProvider.Decrypt((IConnectionDataSource)Parent, connectionID, data);
            return (Connection)SerializationManager.LoadObjectFromString(data, typeof(Connection), false, null);
        }

        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            if (OfflineManager.IsOffline)
                return null;

            return DataSource.HandleWebException(() => DataSource.Client.GetHistoryDeleted()?.Data);
        }

        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[0];

            LogFilterEntity f = new LogFilterEntity
            {
                ConnectionId = filter.ConnectionID,
                StartDate = filter.StartDate,
                EndDate = filter.EndDate,
                StartDateUTC = filter.StartDateUTC,
                EndDateUTC = filter.EndDateUTC,
                LoggedUserName = filter.LoggedUserName,
                MachineName = filter.MachineName,
                ConnectionName = filter.ConnectionName,
                UserName = filter.UserName,
                GroupName = filter.GroupName,
                Message = filter.Message,
                Comment = filter.Comment,
                Prompt = filter.Prompt,
                TicketNumber = filter.TicketNumber
            };

            var log = DataSource.HandleWebException(() => DataSource.Client.GetLogEntries(f)?.Data);
            DataTable conn = new DataTable();
            // Without data the table stays empty with no rows, so the loop is skipped and an empty
            // conversion results.
            if (log != null && !string.IsNullOrEmpty(log.Data))
                conn.ReadXml(new StringReader(log.Data));
            foreach(DataRow r in conn.Rows)
            {
                // Each cell is parsed from its text and replaced with UTC; cells that fail to
                // parse keep their original value. Text without an offset parses as Unspecified
                // and is treated as local, so 10:00 on a UTC+2 machine becomes 08:00 UTC.
                if (DateTime.TryParse(r[KnownColumn.DateTimeStart.ToString()].ToString(), out var sd))
                    r[KnownColumn.DateTimeStart.ToString()] = sd.ToUniversalTime();
                if (DateTime.TryParse(r[KnownColumn.DateTimeEnd.ToString()].ToString(), out var ed))
                    r[KnownColumn.DateTimeEnd.ToString()] = ed.ToUniversalTime();
            }
            return LogConverterHelper.ToConnectionLogEntities(conn);
        }

        public override string[] GetMachineNames() => DataSource.HandleWebException(() => DataSource.Client.GetMachineNames()?.Data);

        /// <summary>
        /// Offline returns an empty array rather than null, matching GetLog.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[0];

            return DataSource.HandleWebException(() => DataSource.Client.GetOpenedConnectionInfo(connectionID)?.Data);
        }

        public override ConnectionLogEntity[] GetOpenedConnections() => DataSource.HandleWebException(() => DataSource.Client.GetOpenedConnections()?.Data);

        public override string[] GetUserNames() => DataSource.HandleWebException(() => DataSource.Client.GetUserNames()?.Data);

        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            DateTime? endDate = info.EndDateTime;
            // A missing end time falls back to local DateTime.Now, not UTC.
            if (!endDate.HasValue)
                endDate = DateTime.Now;

            // ResultID is converted to a Guid inside the wrapped call; the reply is discarded.
            var v = DataSource.HandleWebException(() => DataSource.Client.UpdateLogEntry4(new Guid(info.ResultID), endDate.Value, info.ClosePrompt));
        }

        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            // Checks IsSupported rather than offline state, unlike LogConnectionClosed.
            if (!IsSupported || connectionLog == null)
                return;

            LogEntryEntity e = RDMOBusinessHelper.ToLogEntryEntity(connectionLog);
            var r = DataSource.HandleWebException(() => DataSource.Client.UpdateLogEntry3(e));
        }

        private void AddLog(LogEntryEntity e)
        {
            // Uses the same IsSupported gate as UpdateLog; the client's result is ignored.
            if (!IsSupported)
                return;

            var r = DataSource.HandleWebException(() => DataSource.Client.AddLogEntry(e));
        }

        private bool TruncateHistory(DateTime limitDate)
        {
            if (OfflineManager.IsOffline)
                return false;

            var v = DataSource.HandleWebException(() => DataSource.Client.TruncateHistory(limitDate));
            // Success follows the same rule as DeleteHistory: a non-null reply whose result is
            // SaveResult.New.
            return v != null && v.Result == SaveResult.New;
        }
    }
}
