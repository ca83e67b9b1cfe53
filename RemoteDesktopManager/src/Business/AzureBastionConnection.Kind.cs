using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an Azure Bastion entry.
    /// </summary>
    [Serializable]
    public class AzureBastionConnection : BaseConnection
    {
        [DefaultValue("")]
        public string LoginHint { get; set; } = string.Empty;

        public AzureBastionVPNMode VPNMode { get; set; }

        public AzureCloud AzureCloud { get; set; }

        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ResourceGroup { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SubscriptionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TenantID { get; set; } = string.Empty;

        public bool AzCliAuthentication { get; set; }

        public bool InteractiveAuthentication { get; set; }

        public bool PowerShellAuthentication { get; set; }

        public bool UseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string CredentialConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialRepositoryID { get; set; } = string.Empty;

        public AzureBastionProxyType ProxyType { get; set; }

        [DefaultValue("")]
        public string ProxyHost { get; set; } = string.Empty;

        public int ProxyHostPort { get; set; }

        [DefaultValue("")]
        public string ProxyUsername { get; set; } = string.Empty;

        [XmlIgnore]
        public string ProxyPassword
        {
            get => string.IsNullOrEmpty(this.SafeProxyPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeProxyPassword, nameof(AzureBastionConnection));
            set => this.SafeProxyPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(AzureBastionConnection));
        }

        [DefaultValue("")]
        public string SafeProxyPassword { get; set; } = string.Empty;

        public bool ProxyUseCredentialRepository { get; set; }

        [DefaultValue("")]
        public string ProxyCredentialConnectionID { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public AzureBastionConnection Copy()
        {
            return ((AzureBastionConnection)this.MemberwiseClone());
        }
    }
}
