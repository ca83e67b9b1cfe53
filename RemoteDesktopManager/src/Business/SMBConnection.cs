using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an SMB (Windows file share) entry.
    /// </summary>
    [Serializable]
    public class SMBConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string UserName { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(SMBConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SMBConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public SMBConnection Copy()
        {
            return ((SMBConnection)this.MemberwiseClone());
        }
    }
}
