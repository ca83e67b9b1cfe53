namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a local PowerShell entry runs: its command line or its embedded script.
    /// </summary>
    public enum CommandScript
    {
        Command,
        Embedded
    }
}
