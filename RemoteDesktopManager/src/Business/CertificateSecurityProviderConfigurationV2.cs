using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The certificate the second version of the certificate security provider uses: where it is
    /// stored and its thumbprint. Defaults to the current user's personal store, matching the
    /// DefaultValue attributes.
    /// </summary>
    public class CertificateSecurityProviderConfigurationV2
    {
        public CertificateSecurityProviderConfigurationV2()
        {
            this.StoreName = StoreName.My;
            this.StoreLocation = StoreLocation.CurrentUser;
        }

        [DefaultValue(StoreLocation.CurrentUser)]
        public StoreLocation StoreLocation { get; set; }

        [DefaultValue(StoreName.My)]
        public StoreName StoreName { get; set; }

        /// <summary>The master key, encrypted with the certificate's public key (Base64).</summary>
        public string EncryptedKey { get; set; }

        public string Thumbprint { get; set; }
    }
}
