namespace Daldevel.RemoteDesktopManager
{
    public enum OpenVPNOTPSource
    {
        None,
        Manual,
        Entry,
        Fixed,
    }
}
