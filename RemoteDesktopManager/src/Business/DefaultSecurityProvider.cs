namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The security provider a new database data source starts with: the built-in encryption of
    /// BaseSecurityProvider.
    /// </summary>
    public class DefaultSecurityProvider : BaseSecurityProvider
    {
        public static string ProviderName => Resources.ProviderNames.DefaultSecurityProvider;

        public override string Description => ProviderName;

        public override string Name => ProviderName;
    }
}
