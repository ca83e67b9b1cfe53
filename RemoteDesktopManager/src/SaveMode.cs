namespace Daldevel.RemoteDesktopManager
{
    public enum SaveMode
    {
        None,
        Add,
        Delete,
        Edit,
        Edition,
        Modify,
        Move,
        New,
    }
}
