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

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public PamProviderConnection Copy()
        {
            return ((PamProviderConnection)this.MemberwiseClone());
        }
    }
}
