namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An activity-log record about an administration action (not tied to an entry): its kind and the name
    /// of what it acted on.
    /// </summary>
    public class LogAdministrationAuditInfo : LogAuditInfo
    {
        public LogAdministrationAuditInfo(string dataSourceId, ConnectionLogMessage logMessage, string name, string message = null) : base(dataSourceId)
        {
            this.LogMessage = logMessage;
            this.Name = name;
            this.Message = message;
        }

        public ConnectionLogMessage LogMessage { get; set; }

        public string Name { get; set; }

        /// <summary>The vault the action was done in, when it concerns one.</summary>
        public string RepositoryID { get; set; }
    }
}
