namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// The prompt mode of the PowerShell entry, as the settings page offers it; Interactive and
    /// NonInteractive set the entry's flags of those names, Default sets neither.
    /// </summary>
    public enum PowerShellPromptMode
    {
        Default,
        Interactive,
        NonInteractive
    }
}
