namespace Daldevel.RemoteDesktopManager
{
    public enum CompareMethod
    {
        BeginWith,
        Contain,
        EndWith,
        Equal,
    }
}
