namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A hashed member name of EngineCurrencyManager: the main data source's engine. RDMProxy runs
    /// AutoOpenManager.Process with it where MainWindow passes DataSourceEngine, and the All view loads it.
    /// </summary>
    internal static class EngineCurrencyManagerE17132
    {
        extension(EngineCurrencyManager)
        {
            public static ConnectionEngine E17132 => EngineCurrencyManager.DataSourceEngine;
        }
    }
}
