namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a data source caches its entries; DoNotUse turns the session cache off.
    /// </summary>
    public enum CachingMode
    {
        Distributed,
        DoNotUse,
        Global,
        External,
        AlwaysFetchFromServer,
        Cache,
        Intelligent,
        InMemory,
        RedisCaching,
        Default = Distributed,
        None = DoNotUse,
        Disabled = DoNotUse,
        Auto = Distributed,
    }
}
