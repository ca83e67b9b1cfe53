namespace Daldevel.RemoteDesktopManager
{
    public enum ServerFeatureRole
    {
        all,
        Database,
        farm,
        hosted,
        HyperV,
        HyperVServer,
        PrimaryServer,
        RDGateway,
        RemoteDesktopServices,
        RemoteDesktopSessionHost,
        standalone,
        Terminal,
        TerminalServer,
        VMware,
        Vmware,
        VMwareESXi,
        VMwareESXServer,
        VMwareServer,
        Windows,
        Xen,
        XenServer,
    }
}
