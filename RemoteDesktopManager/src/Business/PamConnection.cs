using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The privileged account settings of a PAM entry: its account, provider and password rotation.
    /// </summary>
    [Serializable]
    public class PamConnection : BaseConnection
    {
        public Guid Id { get; set; }

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Domain { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(PamConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(PamConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        public PamConnectionType PamType { get; set; }

        [DefaultValue("")]
        public string ConnectionSubType { get; set; } = string.Empty;

        public Guid? ProviderId { get; set; }

        [DefaultValue("")]
        public string ProviderName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AnyIdentityTemplateID { get; set; } = string.Empty;

        public int ScheduleFrequency { get; set; }

        public PamResetPasswordFrequencyUnit ScheduleFrequencyUnit { get; set; }

        public PamHeartbeatInfo Heartbeat { get; set; } = new PamHeartbeatInfo();

        public DateTime LastPasswordUpdate { get; set; }

        public DateTime? LastHeartbeatDateTime { get; set; }

        public bool LastHeartbeatSuccessful { get; set; }

        public bool IsOtpConfigured { get; set; }

        public bool IsUnManaged { get; set; }

        public PamScriptCommandType[] EnabledTemplateCommandType { get; set; } = Array.Empty<PamScriptCommandType>();

        [XmlIgnore]
        public PamCheckout[] Checkouts { get; set; }

        [XmlIgnore]
        public PamPermissions Permissions { get; set; }

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public PamConnection Copy()
        {
            return ((PamConnection)this.MemberwiseClone());
        }
    }
}
