using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What every activity-log record carries: the data source, the message, a comment and when it started.
    /// </summary>
    public abstract class LogAuditInfo
    {
        protected LogAuditInfo(string dataSourceId)
        {
            this.DataSourceID = dataSourceId;
            this.StartDateTime = DateTime.Now;
            this.StartDateTimeUtc = DateTime.UtcNow;
        }

        public string Comment { get; set; }

        public string DataSourceID { get; set; }

        /// <summary>False when the caller handles a failure to write the record itself.</summary>
        public bool HandleException { get; set; } = true;

        public string Message { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime StartDateTimeUtc { get; set; }

        /// <summary>
        /// The message with its {0} placeholder (if any) filled with the entry's name.
        /// </summary>
        public static string FormatMessage(string message, Connection connection)
        {
            if (string.IsNullOrEmpty(message) || connection == null || !message.Contains("{0}"))
                return message;

            return string.Format(CultureInfo.CurrentCulture, message, connection.Name);
        }
    }
}
