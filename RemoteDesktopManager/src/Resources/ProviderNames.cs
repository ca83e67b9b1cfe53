namespace Daldevel.RemoteDesktopManager.Resources
{
    /// <summary>
    /// The names security providers are stored and looked up under (DataSourceSettings.SecurityProviderName).
    /// </summary>
    public static class ProviderNames
    {
        public const string NoSecurityProvider = nameof(NoSecurityProvider);

        public const string DefaultSecurityProvider = nameof(DefaultSecurityProvider);

        public const string SharedPasswordSecurityProvider = nameof(SharedPasswordSecurityProvider);
    }
}
