namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetColors
    {
        Black,
        LightGray,
    }
}
