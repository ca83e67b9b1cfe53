using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's security provider service derives from to take
    /// BusinessManager.SecurityProviderService (ServiceInitializer sets it): the configuration of each kind
    /// of security provider, with their prompts, which only the front end can show.
    /// </summary>
    public abstract class BusinessSecurityProviderServiceBase : IBusinessSecurityProviderService
    {
        public abstract SecurityProviderConfigurationResult ConfigureCertificateProvider(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract SecurityProviderConfigurationResult ConfigureCertificateProviderV2(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract bool ConfigureClientKeyfileSecurityProvider(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract bool ConfigureClientSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true);

        public abstract bool ConfigureClientSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true);

        public abstract bool ConfigureClientSharedPasswordProviderV3(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true);

        public abstract SecurityProviderConfigurationResult ConfigureKeyfileSecurityProvider(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource, string passphrase, bool isRegistry);

        public abstract SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract SecurityProviderConfigurationResult ConfigureSharedPasswordProviderV3(ISecurityProvider provider, IConnectionDataSource dataSource);

        public abstract void EncryptPassphraseFiles(bool oldApplicationPasswordEncrypt);

        public abstract string GetConfigurationPath(IConnectionDataSource dataSource);
    }
}
