namespace Daldevel.RemoteDesktopManager
{
    public enum TodoStatus
    {
        None,
        Complete,
        Deleted,
        NotStarted,
        Open,
        UnDefined,
    }
}
