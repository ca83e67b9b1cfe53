namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerVersion
    {
        Default,
        Cloud,
        Custom,
        Enterprise,
        Online,
        SS101,
        SS80,
        SS90,
        V8,
    }
}
