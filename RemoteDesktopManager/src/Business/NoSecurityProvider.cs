namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The provider of a data source with no security provider set: entries keep the built-in encryption
    /// of BaseSecurityProvider.
    /// </summary>
    public class NoSecurityProvider : BaseSecurityProvider
    {
        public static readonly NoSecurityProvider Empty = new NoSecurityProvider();

        public static string ProviderName => Resources.ProviderNames.NoSecurityProvider;

        public override string Description => ProviderName;

        public override string Name => ProviderName;
    }
}
