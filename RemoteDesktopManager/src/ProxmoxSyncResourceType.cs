namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which Proxmox resources a synchronizer imports.
    /// </summary>
    public enum ProxmoxSyncResourceType
    {
        VirtualMachine,
        Container,
        All,
    }
}
