using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an Apple Remote Management entry.
    /// </summary>
    [Serializable]
    public class AppleRemoteManagementConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        public int Port { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(AppleRemoteManagementConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(AppleRemoteManagementConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public AppleRemoteManagementConnection Copy()
        {
            return ((AppleRemoteManagementConnection)this.MemberwiseClone());
        }
    }
}
