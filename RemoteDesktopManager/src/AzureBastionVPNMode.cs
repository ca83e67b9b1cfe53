namespace Daldevel.RemoteDesktopManager
{
    public enum AzureBastionVPNMode
    {
        Elevated,
        Global,
        Native,
        NativeClient,
        PortForwarding,
        ProvideInformationForVPNTunnelCreation,
        RemoteAccess,
        RemoteDesktop,
        Tunnel,
    }
}
