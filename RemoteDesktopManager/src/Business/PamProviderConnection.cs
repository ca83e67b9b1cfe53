using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a PAM provider entry: the system whose accounts PAM entries manage.
    /// </summary>
    [Serializable]
    public class PamProviderConnection : BaseConnection
    {
        public PamConnectionType PamType { get; set; }

        [DefaultValue("")]
        public string ConnectionSubType { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AnyIdentityTemplateID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ClientID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TenantID { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(PamProviderConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(PamProviderConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialConnectionID { get; set; } = string.Empty;

        public PamHeartbeatInfo Heartbeat { get; set; } = new PamHeartbeatInfo();

        public PamAccountLifecyclePolicyInfo AccountLifecyclePolicy { get; set; } = new PamAccountLifecyclePolicyInfo();

        public SerializableKeyValuePair<string, string>[] CustomProperties { get; set; }

        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        public int Port { get; set; }

        [DefaultValue("")]
        public string IpAddress { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DomainName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DomainController { get; set; } = string.Empty;

        public bool LDAPSEnable { get; set; }

        public bool UseCredSSP { get; set; }

        [DefaultValue("")]
        public string DatabaseName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AuthenticationDatabase { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Sid { get; set; } = string.Empty;

        public int Timeout { get; set; }

        [DefaultValue("")]
        public string CredentialRepositoryID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelGatewayID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ParentProviderID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PasswordTemplateID { get; set; } = string.Empty;

        public SSHKeyType SshKeyRotationType { get; set; }

        public int SshKeyRotationBitCount { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.PowershellResolutionMode PowershellResolutionMode { get; set; }

        public string[] ConnectionStringProperties { get; set; }

        public PamAwsInfo AWS { get; set; } = new PamAwsInfo();

        public PamCheckoutPolicyInfo CheckoutPolicy { get; set; } = new PamCheckoutPolicyInfo();

        public PamJitElevationInfo JitElevation { get; set; } = new PamJitElevationInfo();

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public PamProviderConnection Copy()
        {
            return ((PamProviderConnection)this.MemberwiseClone());
        }
    }
}
