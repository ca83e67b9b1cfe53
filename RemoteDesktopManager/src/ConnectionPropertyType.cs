namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionPropertyType
    {
        MultilineString,
    }
}
