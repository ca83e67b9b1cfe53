using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One row of an activity log grid or report: the log entry, with its times shown as text.
    /// </summary>
    public class ConnectionActivityLogReportItem
    {
        public ConnectionActivityLogReportItem(ConnectionLogEntity connectionLogEntity)
        {
            ConnectionLogEntity = connectionLogEntity;
        }

        public ConnectionLogEntity ConnectionLogEntity { get; }

        public string ActiveTime => ConnectionLogEntity.ActiveTimeText;
        public string ClosePrompt => ConnectionLogEntity.ClosePrompt;
        public Guid? ConnectionID => ConnectionLogEntity.ConnectionID;
        public string ConnectionName => ConnectionLogEntity.ConnectionName;
        public string ConnectionUsername => ConnectionLogEntity.ConnectionUsername;
        public string ConnectionTypeName => ConnectionLogEntity.ConnectionTypeName;
        public string Duration => ConnectionLogEntity.DurationText;
        public DateTime? EndDateTime => ConnectionLogEntity.EndDateTime;
        public DateTime? EndDateTimeUTC => ConnectionLogEntity.EndDateTimeUTC;
        public string GroupName => ConnectionLogEntity.GroupName;
        public Guid ID => ConnectionLogEntity.ID;
        public string LoggedUserName => ConnectionLogEntity.LoggedUserName;
        public string MachineName => ConnectionLogEntity.MachineName;
        public string Message => ConnectionLogEntity.Message;
        public string Prompt => ConnectionLogEntity.Prompt;
        public string RepositoryName => ConnectionLogEntity.RepositoryName;
        public DateTime? StartDateTime => ConnectionLogEntity.StartDateTime;
        public DateTime? StartDateTimeUTC => ConnectionLogEntity.StartDateTimeUTC;
        public string TicketNumber => ConnectionLogEntity.TicketNumber;
        public string Username => ConnectionLogEntity.Username;
    }

    public static class ConnectionActivityLogReportItemListExtensions
    {
        /// <summary>
        /// The log entries as report rows, in the same order; null entries are skipped. The engine the logs were read
        /// from is accepted for the callers that pass it; the rows need nothing from it.
        /// </summary>
        public static List<ConnectionActivityLogReportItem> ToConnectionActivityLogReportItems(this IEnumerable<ConnectionLogEntity> logs, ConnectionEngine engine = null)
        {
            return (logs ?? Enumerable.Empty<ConnectionLogEntity>()).Where(l => l != null).Select(l => new ConnectionActivityLogReportItem(l)).ToList();
        }
    }
}
