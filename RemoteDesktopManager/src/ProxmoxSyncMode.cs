namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which Proxmox nodes a synchronizer reads.
    /// </summary>
    public enum ProxmoxSyncMode
    {
        ClusterWide,
        SingleNode,
    }
}
