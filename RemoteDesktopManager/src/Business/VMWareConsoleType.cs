namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VMWareConsoleType
    {
        Default,
        ESXiOrVcenter,
        ExternalCommand,
        Horizon,
        PlayerDirect,
        Ticket,
        VMRC,
        VMWareFusion,
        VMWareMkms,
        VMWarePlayer,
        VMWareRemoteConsole,
        VMWareServer,
        VMWareWorkstation,
        VSphereClientVm,
        WebBrowser,
        WebUrl,
        Workstation,
        WorkstationPlayer,
        WSDLGeneric,
    }
}
