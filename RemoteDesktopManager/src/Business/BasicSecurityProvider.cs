namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The basic security provider: the built-in encryption of BaseSecurityProvider, under its own name for the
    /// data sources whose settings name it.
    /// </summary>
    public class BasicSecurityProvider : BaseSecurityProvider
    {
        public static string ProviderName => nameof(BasicSecurityProvider);

        public override string Description => ProviderName;

        public override string Name => ProviderName;
    }
}
