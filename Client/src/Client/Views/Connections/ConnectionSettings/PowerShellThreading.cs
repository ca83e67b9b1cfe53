namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// The apartment the PowerShell entry runs in, as the settings page offers it; Sta and Mta set the
    /// entry's flags of those names, Default sets neither.
    /// </summary>
    public enum PowerShellThreading
    {
        Default,
        Sta,
        Mta
    }
}
