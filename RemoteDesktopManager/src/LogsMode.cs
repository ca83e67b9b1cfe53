namespace Daldevel.RemoteDesktopManager
{
    public enum LogsMode
    {
        Always,
        Inherit,
        Inherited,
        Mandatory,
        Yes,
    }
}
