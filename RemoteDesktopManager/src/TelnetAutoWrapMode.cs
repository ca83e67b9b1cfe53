namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetAutoWrapMode
    {
        Auto,
        Off,
        On,
    }
}
