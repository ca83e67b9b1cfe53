using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a Dell Remote Access Controller (iDRAC) entry.
    /// </summary>
    [Serializable]
    public class DellRemoteAccessControllerConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        public int Port { get; set; }

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(DellRemoteAccessControllerConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(DellRemoteAccessControllerConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public DellRemoteAccessControllerConnection Copy()
        {
            return ((DellRemoteAccessControllerConnection)this.MemberwiseClone());
        }
    }
}
