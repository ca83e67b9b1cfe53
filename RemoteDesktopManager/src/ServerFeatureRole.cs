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
        VMwareESXi,
        VMwareESXServer,
        VMwareServer,
        Windows,
        Xen,
        XenServer,
        Vmware = VMware,
    }
}
