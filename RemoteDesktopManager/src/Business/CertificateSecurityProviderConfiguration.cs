/*
 * Holds the settings used to find a certificate: store name and store location, plus thumbprint
 * and hash strings. The constructor presets My under CurrentUser to match the DefaultValue
 * attributes, so XML serialization leaves those values out while they are unchanged.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CertificateSecurityProviderConfiguration
    {

        public CertificateSecurityProviderConfiguration()
        {
            this.StoreName = StoreName.My;
            this.StoreLocation = StoreLocation.CurrentUser;
        }

        public string Hash { get; set; }
        [DefaultValue(StoreLocation.CurrentUser)]
        public StoreLocation StoreLocation { get; set; }

        [DefaultValue(StoreName.My)]
        public StoreName StoreName { get; set; }
        public string Thumbprint { get; set; }
    }
}
