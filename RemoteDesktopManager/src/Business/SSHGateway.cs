using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One SSH gateway (jump host) of a list an entry goes through, with its own credentials and private key. The
    /// password, key data and passphrase are stored only encrypted, in the Safe* properties.
    /// </summary>
    [Serializable]
    public class SSHGateway
    {
        [DefaultValue("")]
        public string ID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        [XmlIgnore]
        public string Password
        {
            get => Decrypt(SafePassword);
            set => SafePassword = Encrypt(value);
        }

        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        public ToolCredentialSource CredentialSource { get; set; } = ToolCredentialSource.Custom;

        public bool PromptForCredentials { get; set; }

        [DefaultValue("")]
        public string CredentialConnectionGroup { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialDynamicDescription { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialDynamicValue { get; set; } = string.Empty;

        public PrivateKeyType PrivateKeyType { get; set; } = PrivateKeyType.NoKey;

        [DefaultValue("")]
        public string PrivateKeyConnectionID { get; set; } = string.Empty;

        [XmlIgnore]
        public string PrivateKeyData
        {
            get => Decrypt(SafePrivateKeyData);
            set => SafePrivateKeyData = Encrypt(value);
        }

        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PrivateKeyFileName { get; set; } = string.Empty;

        [XmlIgnore]
        public string PrivateKeyPassPhrase
        {
            get => Decrypt(SafePrivateKeyPassPhrase);
            set => SafePrivateKeyPassPhrase = Encrypt(value);
        }

        [DefaultValue("")]
        public string SafePrivateKeyPassPhrase { get; set; } = string.Empty;

        [DefaultValue(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; } = true;

        /// <summary>
        /// The name searched in the user's private vault when the key is taken from there.
        /// </summary>
        [DefaultValue("")]
        public string PrivateKeyPrivateVaultString { get; set; } = string.Empty;

        /// <summary>
        /// The name searched in the user's private vault when the credentials are taken from there.
        /// </summary>
        [DefaultValue("")]
        public string PrivateVaultString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PublicKeyComment { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PublicKeyValue { get; set; } = string.Empty;

        /// <summary>The port as the editors show it.</summary>
        public string PortString => Port.ToString();

        /// <summary>
        /// The gateway's credentials as the entry's gateway fields give them (see TerminalConnection.GetCredential).
        /// </summary>
        public CredentialModeInfo GetCredentialModeInfo() => new CredentialModeInfo
        {
            Password = this.Password,
            UserName = this.Username,
            CredentialSource = this.CredentialSource.ToCredentialSource(),
            PromptForCredentials = this.PromptForCredentials,
            CredentialDynamicValue = this.CredentialDynamicValue,
            CredentialConnectionID = this.CredentialConnectionID,
            CredentialDynamicDescription = this.CredentialDynamicDescription,
            CredentialConnectionGroup = this.CredentialConnectionGroup
        };

        /// <summary>
        /// The key settings, with decrypted data and passphrase; the prompt flag is passed through unchanged.
        /// </summary>
        public DataPrivateKey ToPrivateKey() => new DataPrivateKey
        {
            PrivateKeyConnectionID = this.PrivateKeyConnectionID,
            PrivateKeyData = this.PrivateKeyData,
            PrivateKeyFileName = this.PrivateKeyFileName,
            PrivateKeyType = this.PrivateKeyType,
            PrivateKeyPassPhrase = this.PrivateKeyPassPhrase,
            PrivateKeyPromptForPassPhrase = this.PrivateKeyPromptForPassPhrase
        };

        /// <summary>A copy that the gateway dialog edits, so that a cancelled dialog leaves the gateway as it was.</summary>
        public SSHGateway Clone() => (SSHGateway)this.MemberwiseClone();

        /// <summary>
        /// Takes the credentials chosen in the gateway dialog (the reverse of GetCredentialModeInfo).
        /// </summary>
        public void SaveCredentialModeInfo(CredentialModeInfo info)
        {
            this.Password = info.Password;
            this.Username = info.UserName;
            this.CredentialSource = info.CredentialSource.ToToolCredentialSource();
            this.PromptForCredentials = info.PromptForCredentials;
            this.CredentialDynamicValue = info.CredentialDynamicValue;
            this.CredentialConnectionID = info.CredentialConnectionID;
            this.CredentialDynamicDescription = info.CredentialDynamicDescription;
            this.CredentialConnectionGroup = info.CredentialConnectionGroup;
        }

        /// <summary>
        /// Takes the key settings chosen in the gateway dialog (the reverse of ToPrivateKey).
        /// </summary>
        public void SetPrivateKey(DataPrivateKey privateKey)
        {
            this.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
            this.PrivateKeyData = privateKey.PrivateKeyData;
            this.PrivateKeyFileName = privateKey.PrivateKeyFileName;
            this.PrivateKeyType = privateKey.PrivateKeyType;
            this.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
            this.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase;
        }

        private static string Decrypt(string value) => string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.DecryptBasic(value, CipherKey);

        private static string Encrypt(string value) => string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, CipherKey);

        /// <summary>
        /// Fixed key; changing it makes every stored gateway secret unreadable.
        /// </summary>
        private const string CipherKey = "SSHGateway";
    }
}
