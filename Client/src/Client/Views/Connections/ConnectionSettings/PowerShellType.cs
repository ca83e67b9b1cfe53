namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// What the PowerShell entry runs, as the settings page offers it: its command, its embedded
    /// script or a script file.
    /// </summary>
    public enum PowerShellType
    {
        Command,
        EmbeddedScript,
        ScriptFile
    }
}
