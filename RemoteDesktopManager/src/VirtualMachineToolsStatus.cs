namespace Daldevel.RemoteDesktopManager
{
    public enum VirtualMachineToolsStatus
    {
        toolsNotInstalled,
        toolsNotRunning,
        toolsOk,
        toolsOld,
    }
}
