using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials an override (of an entry, its VPN, gateway or tools) puts in place of the entry's own: a linked
    /// credential entry, a personal or PAM credential, or a user name, domain and password given here. The editors fill
    /// it, and ConnectionOverride's Save...FromControls methods read it.
    /// </summary>
    public class CredentialOverrideData
    {
        public bool OverrideCredential { get; set; }

        public string CredentialConnectionID { get; set; } = string.Empty;

        public string CredentialConnectionGroup { get; set; } = string.Empty;

        public string CredentialDynamicDescription { get; set; } = string.Empty;

        public string CredentialDynamicValue { get; set; } = string.Empty;

        public string PersonalCredentialConnectionID { get; set; } = string.Empty;

        public string PamCredentialId { get; set; } = string.Empty;

        public string PamCredentialName { get; set; } = string.Empty;

        public string PamCredentialVaultId { get; set; } = string.Empty;

        /// <summary>The embedded credentials, when the override holds its own credential settings.</summary>
        public CredentialsConnection Credentials { get; set; }

        public string UserName { get; set; } = string.Empty;

        public string Domain { get; set; } = string.Empty;

        /// <summary>The password, encrypted: the only form kept.</summary>
        public string SafePassword { get; set; } = string.Empty;

        public string Password
        {
            get => string.IsNullOrEmpty(SafePassword) ? string.Empty : EncryptionManager.DecryptBasic(SafePassword, EncryptionManager.GetKey());
            set => SafePassword = string.IsNullOrEmpty(value) ? string.Empty : EncryptionManager.EncryptBasic(value, EncryptionManager.GetKey());
        }
    }
}
