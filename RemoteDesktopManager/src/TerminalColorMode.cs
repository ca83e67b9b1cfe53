namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalColorMode
    {
        Default,
    }
}
