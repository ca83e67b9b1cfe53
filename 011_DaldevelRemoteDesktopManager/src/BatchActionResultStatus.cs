namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionResultStatus
    {
        Unknown,
        Success,
        Error
    }
}
