namespace Daldevel.RemoteDesktopManager
{
    public enum ToolConnectionType
    {
        Standard,
    }
}
