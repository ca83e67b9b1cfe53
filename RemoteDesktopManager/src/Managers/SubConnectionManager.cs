namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Sub entries (entries under another entry): the vault allows them unless its settings turn them off.
    /// </summary>
    public static class SubConnectionManager
    {
        public static bool IsSupported => ConnectionManager.DataSourceSettings.AllowSubConnection != DefaultBoolean.False;
    }
}
