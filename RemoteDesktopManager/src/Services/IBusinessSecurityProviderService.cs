/*
 * Declares how security providers are configured against a connection data source, and how to get
 * that source's configuration path and encrypt passphrase files. Shared-password setup comes in
 * legacy and current pairs with matching parameters.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBusinessSecurityProviderService
    {
        string GetConfigurationPath(IConnectionDataSource dataSource);
        void EncryptPassphraseFiles(bool oldApplicationPasswordEncrypt);

        /// <summary>
        /// The persist flag defaults to true. The client variants return a plain bool; the other
        /// configure methods return a SecurityProviderConfigurationResult.
        /// </summary>
        bool ConfigureClientSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true);

        bool ConfigureClientSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource, object configuration, bool persist = true);

        SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(ISecurityProvider provider, IConnectionDataSource dataSource);

        SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(ISecurityProvider provider, IConnectionDataSource dataSource);

        SecurityProviderConfigurationResult ConfigureCertificateProvider(ISecurityProvider provider, IConnectionDataSource dataSource);
    }
}
