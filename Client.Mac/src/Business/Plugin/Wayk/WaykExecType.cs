namespace Daldevel.RemoteDesktopManager.Business.Plugin.Wayk
{
    /// <summary>
    /// The kinds of remote execution a Wayk session sends; each name is its menu label without spaces.
    /// </summary>
    public enum WaykExecType
    {
        RunInConsole,
        RunCommandInConsole,
        StartProcess,
        RunBatch,
        RunPowerShell,
    }
}
