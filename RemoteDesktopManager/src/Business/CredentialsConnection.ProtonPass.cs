using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Proton Pass credential entry's account and sign-in settings, which its editor (ProtonPassCredentialSettingsViewController) reads and writes.
    /// </summary>
    public partial class CredentialsConnection
    {
        [DefaultValue("")]
        public string ProtonPassAccountId { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProtonPassAccountName { get; set; } = string.Empty;

        public bool ProtonPassUseMyAccountSettings { get; set; }

        public bool ProtonPassAlwaysAskPassword { get; set; }

        [DefaultValue("")]
        public string ProtonPassUsername { get; set; } = string.Empty;

        [XmlIgnore]
        public string ProtonPassPassword
        {
            get => string.IsNullOrEmpty(this.SafeProtonPassPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeProtonPassPassword, passphrase);
            set => this.SafeProtonPassPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeProtonPassPassword { get; set; } = string.Empty;

        [XmlIgnore]
        public string ProtonPassExtraPassword
        {
            get => string.IsNullOrEmpty(this.SafeProtonPassExtraPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeProtonPassExtraPassword, passphrase);
            set => this.SafeProtonPassExtraPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeProtonPassExtraPassword { get; set; } = string.Empty;
    }
}
