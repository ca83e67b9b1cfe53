namespace Cytenia.SDK.Interfaces {
    /// <summary>
    /// Severity of a message passed to ILogger.SaveLog.
    /// </summary>
    public enum LogType {
        Debug,
        Info,
        Warning,
        Error
    }
}
