using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An activity-log record about one entry.
    /// </summary>
    public class LogConnectionInfo : LogAuditInfo
    {
        public LogConnectionInfo(Connection connection, string dataSourceId, string repositoryId) : base(dataSourceId)
        {
            this.Connection = connection;
            this.RepositoryID = repositoryId;
        }

        public Connection Connection { get; set; }

        /// <summary>
        /// The ID of the logged entry as text; null without an entry.
        /// </summary>
        public string ConnectionID => Connection?.IDString;

        public string ConnectionUserName { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? EndDateTimeUtc { get; set; }

        public string Prompt { get; set; }

        public string RepositoryID { get; set; }

        public string TicketNumber { get; set; }
    }
}
