using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of an HP Integrated Lights-Out (iLO) entry.
    /// </summary>
    [Serializable]
    public class HPIntegratedLightsOutConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        public int Port { get; set; }

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(HPIntegratedLightsOutConnection));
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(HPIntegratedLightsOutConnection));
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public HPIntegratedLightsOutConnection Copy()
        {
            return ((HPIntegratedLightsOutConnection)this.MemberwiseClone());
        }
    }
}
