namespace Daldevel.RemoteDesktopManager.Business.PowerShellRun
{
    /// <summary>
    /// Where a runspace runs: Windows PowerShell in this process, or PowerShell Core hosted in this process.
    /// </summary>
    public enum PowerShellRunspaceMode
    {
        PowerShell,
        PowerShellCoreInProcess
    }
}
