namespace Daldevel.RemoteDesktopManager
{
    public enum SpiceworksToolDeviceMode
    {
        Default,
    }
}
