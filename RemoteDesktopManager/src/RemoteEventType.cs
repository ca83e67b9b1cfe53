namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Classic Windows Event Log entry type.
    /// </summary>
    public enum RemoteEventType
    {
        /// <summary>
        /// All is value 0, so a default value matches every entry type.
        /// </summary>
        All,
        Error,
        Warning,
        Information,
        SecurityAuditSuccess,
        SecurityAuditFailure,
    }
}
