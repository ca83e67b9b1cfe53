namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The terminal's size: the default (80 columns by 24 rows, the session's own) or the entry's Columns and Rows.
    /// </summary>
    public enum TerminalSize
    {
        Default,
        Custom,
    }
}
