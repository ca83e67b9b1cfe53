namespace Daldevel.RemoteDesktopManager
{
    public enum TeamViewerConsoleMode
    {
        Default,
    }
}
