using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a Remote Desktop Gateway entry.
    /// </summary>
    [Serializable]
    public class RDGatewayConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Domain { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(RDGatewayConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(RDGatewayConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public RDGatewayConnection Copy()
        {
            return ((RDGatewayConnection)this.MemberwiseClone());
        }
    }
}
