using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The default proxy of the options, as the proxy settings screen edits it. Only SafePassword is written out;
    /// Password is its plain-text view.
    /// </summary>
    [Serializable]
    public class ProxySettings
    {
        public ProxySettingType ProxySettingType { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        public string BypassList { get; set; }

        public bool BypassOnLocal { get; set; }

        public ProxyCredentialSettingType ProxyCredentialSettingType { get; set; }

        /// <summary>
        /// The macOS screen's check box over the same setting: checked is Custom.
        /// </summary>
        [XmlIgnore]
        public bool UseSpecificCredential
        {
            get => ProxyCredentialSettingType == ProxyCredentialSettingType.Custom;
            set => ProxyCredentialSettingType = value ? ProxyCredentialSettingType.Custom : ProxyCredentialSettingType.MatchProxy;
        }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string SafePassword { get; set; }

        [XmlIgnore]
        public string Password
        {
            get => string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, nameof(ProxySettings));
            set => SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(ProxySettings));
        }
    }
}
