namespace Daldevel.RemoteDesktopManager
{
    public enum TestDatabaseConnectionCode
    {
        Ok,
    }
}
