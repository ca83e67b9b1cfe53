namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetColorScheme
    {
        Color,
    }
}
