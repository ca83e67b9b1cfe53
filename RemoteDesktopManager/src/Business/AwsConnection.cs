/*
 * Holds a cloud account connection: its identity fields, default region, and the quick-connect
 * credential and private key used when opening sessions from it. Each secret has a Safe* string
 * that XML stores and a plain property that runs EncryptionManager with the key from cryptoKey
 * whenever it is read or written. Credentials move out through GetQuickConnectCredentials and in
 * through SetQuickConnectCredentials, with the source enum converted each way. Private keys come
 * in through SetPrivateKey and go out either filtered by key type in GetQuickConnectPrivateKey or
 * unchanged in GetQuickConnectPrivateKeyExact.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Cloud account entry. Secrets are held only in the Safe* properties as encrypted text; the
    /// matching plain properties encrypt and decrypt on each access and are not serialized.
    /// </summary>
    [Serializable]
    public partial class AwsConnection : BaseConnection
    {
        #region Constructor

        /// <summary>
        /// Values set here match the DefaultValue attributes below. XmlSerializer leaves out
        /// members equal to their DefaultValue and does not assign missing elements on load, so the
        /// constructor value is what a reloaded entry gets for any omitted member.
        /// </summary>
        public AwsConnection()
        {
            AccessKeyId = string.Empty;
            FriendlyName = string.Empty;
            // Assigning the stored form skips EncryptBasic entirely; an empty string here makes
            // SecretAccessKey read back as empty.
            SafeSecretAccessKey = string.Empty;

            // Setting these through the plain properties stores an empty Safe* value, because
            // empty input skips encryption.
            QuickConnectUsername = String.Empty;
            QuickConnectPassword = String.Empty;
            // Custom is also this property's DefaultValue, so a new entry saves no element for it.
            QuickConnectCredentialSource = ToolCredentialSource.Custom;
            QuickConnectCredentialDynamicValue = String.Empty;
            QuickConnectCredentialConnectionID = String.Empty;
            QuickConnectCredentialDynamicDescription = String.Empty;
            QuickConnectCredentialConnectionGroup = String.Empty;
            QuickConnectCredentialUsage = AwsQuickConnectCredentialUsage.AskOnQuickConnect;

            // With NoKey, GetQuickConnectPrivateKey returns an all-empty key until SetPrivateKey
            // changes the type.
            QuickConnectPrivateKeyType = PrivateKeyType.NoKey;
            QuickConnectPrivateKeyConnectionID = String.Empty;
            QuickConnectPrivateKeyFileName = String.Empty;
            // True matches the DefaultValue on QuickConnectPrivateKeyPromptForPassPhrase, so a new
            // entry hides any stored passphrase from GetQuickConnectPrivateKey.
            QuickConnectPrivateKeyPromptForPassPhrase = true;

            QuickConnectUsername = String.Empty;
            SafeQuickConnectPassword = String.Empty;
            SafeQuickConnectPrivateKeyData = String.Empty;
            SafeQuickConnectPrivateKeyPassPhrase = String.Empty;
            SafeSecretAccessKey = String.Empty;
        }
        #endregion
        [DefaultValue("")]
        public string FriendlyName { get; set; }

        [DefaultValue("")]
        public string AccessKeyId { get; set; }

        /// <summary>
        /// Neither a DefaultValue nor a constructor value is given, so it keeps its type's default
        /// until assigned.
        /// </summary>
        public AmazonRegionEndpoint DefaultRegionEndpoint { get; set; }

        [DefaultValue("")]
        public string SafeSecretAccessKey { get; set; }

        [XmlIgnore]
        public string SecretAccessKey
        {
            // Decrypts on each read with this class's key. An empty stored value returns empty
            // without calling the decryptor.
            get
            {
                if (String.IsNullOrEmpty(this.SafeSecretAccessKey))
                    return string.Empty;

                // The stored text decrypts only with the key it was encrypted with, which is the
                // one from cryptoKey.
                return Managers.EncryptionManager.DecryptBasic(this.SafeSecretAccessKey, this.cryptoKey());
            }
            set
            {
                // Null and empty both store empty, so reading them back always gives an empty
                // string and never null.
                if (String.IsNullOrEmpty(value))
                    this.SafeSecretAccessKey = string.Empty;
                else this.SafeSecretAccessKey = Managers.EncryptionManager.EncryptBasic(value, this.cryptoKey());
            }
        }

        #region credential usage
        [DefaultValue("")]
        public string QuickConnectUsername { get; set; }

        /// <summary>
        /// The encrypted form behind QuickConnectPassword; this is the value XML persists.
        /// </summary>
        [DefaultValue("")]
        public string SafeQuickConnectPassword { get; set; }

        [XmlIgnore]
        public string QuickConnectPassword
        {
            get
            {
                if (String.IsNullOrEmpty(this.SafeQuickConnectPassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeQuickConnectPassword, this.cryptoKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    this.SafeQuickConnectPassword = string.Empty;
                else this.SafeQuickConnectPassword = Managers.EncryptionManager.EncryptBasic(value, this.cryptoKey());
            }
        }

        /// <summary>
        /// GetQuickConnectCredentials converts this with ToCredentialSource and
        /// SetQuickConnectCredentials converts back with ToToolCredentialSource, so a value keeps
        /// its meaning across a round trip only if both conversions map it back.
        /// </summary>
        [DefaultValue(ToolCredentialSource.Custom)]
        public ToolCredentialSource QuickConnectCredentialSource { get; set; }

        /// <summary>
        /// Not set in the constructor; false is both the bool default and the declared
        /// DefaultValue.
        /// </summary>
        [DefaultValue(false)]
        public bool QuickConnectPromptForCredentials { get; set; }

        [DefaultValue("")]
        public string QuickConnectCredentialDynamicValue { get; set; }

        [DefaultValue("")]
        public string QuickConnectCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string QuickConnectCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string QuickConnectCredentialConnectionGroup { get; set; }

        [DefaultValue(AwsQuickConnectCredentialUsage.AskOnQuickConnect)]
        public AwsQuickConnectCredentialUsage QuickConnectCredentialUsage { get; set; }
        #endregion

        /// <summary>
        /// All encrypted fields in this class use this key. Changing it makes values that were
        /// already saved impossible to read.
        /// </summary>
        private string cryptoKey()
        {
            return "bc4eea69-e576-4216-b8da-36f7b9130579";
        }

        /// <summary>
        /// Shallow copy. Encrypted secrets are strings, so sharing them with the source is
        /// harmless.
        /// </summary>
        public AwsConnection Copy()
        {
            // The as cast does not give null here, because MemberwiseClone keeps the runtime type
            // of this instance, which is this class or a subclass.
            return MemberwiseClone() as AwsConnection;
        }

        /// <summary>
        /// Builds a fresh credential object. The password is decrypted here and returned as plain
        /// text.
        /// </summary>
        public CredentialModeInfo GetQuickConnectCredentials()
        {
            // Reading QuickConnectPassword runs DecryptBasic, so the returned object holds the
            // password as plain text; an unset password comes back as an empty string, not null.
            CredentialModeInfo result = new CredentialModeInfo()
            {
                Password = QuickConnectPassword,
                UserName = QuickConnectUsername,
                CredentialSource = QuickConnectCredentialSource.ToCredentialSource(),
                PromptForCredentials = QuickConnectPromptForCredentials,
                CredentialDynamicValue = QuickConnectCredentialDynamicValue,
                CredentialConnectionID = QuickConnectCredentialConnectionID,
                CredentialDynamicDescription = QuickConnectCredentialDynamicDescription,
                CredentialConnectionGroup = QuickConnectCredentialConnectionGroup
            };
            // Each call builds a new object, so changing it does not touch this entry until it is
            // passed to SetQuickConnectCredentials.
            return result;
        }

        /// <summary>
        /// A null credential changes nothing. Otherwise every field is overwritten, and the
        /// password is encrypted again.
        /// </summary>
        public void SetQuickConnectCredentials(CredentialModeInfo credential)
        {
            if (credential == null)
                return;
            
            // The source goes through ToToolCredentialSource, the inverse of the conversion in
            // GetQuickConnectCredentials.
            this.QuickConnectCredentialSource = credential.CredentialSource.ToToolCredentialSource();
            // The user name is stored as given, with no encryption, and a null user name is kept
            // as null.
            this.QuickConnectUsername = credential.UserName;
            // Goes through the encrypting setter: a null or empty password stores an empty Safe
            // value, and any other password is stored encrypted.
            this.QuickConnectPassword = credential.Password;
            this.QuickConnectPromptForCredentials = credential.PromptForCredentials;
            this.QuickConnectCredentialDynamicValue = credential.CredentialDynamicValue;
            this.QuickConnectCredentialConnectionID = credential.CredentialConnectionID;
            this.QuickConnectCredentialDynamicDescription = credential.CredentialDynamicDescription;
            this.QuickConnectCredentialConnectionGroup = credential.CredentialConnectionGroup;
        }

        /// <summary>
        /// Copies the key exactly as given, with no cleanup for its type; a null key is ignored.
        /// </summary>
        public void SetPrivateKey(DataPrivateKey key)
        {
            if (key == null)
                return;

            this.QuickConnectPrivateKeyConnectionID = key.PrivateKeyConnectionID;
            // Data and passphrase pass through encrypting setters, so they are stored encrypted
            // although the key object carries them as plain text.
            this.QuickConnectPrivateKeyData = key.PrivateKeyData;
            this.QuickConnectPrivateKeyFileName = key.PrivateKeyFileName;
            // The type is copied without checking that the other fields fit it;
            // GetQuickConnectPrivateKey does that filtering when the key is read back.
            this.QuickConnectPrivateKeyType = key.PrivateKeyType;
            this.QuickConnectPrivateKeyPassPhrase = key.PrivateKeyPassPhrase;
            this.QuickConnectPrivateKeyPromptForPassPhrase = key.PrivateKeyPromptForPassPhrase;
        }

        /// <summary>
        /// Returns only the fields that matter for the stored key type and blanks the rest. The
        /// passphrase is dropped when the user is to be prompted for it.
        /// </summary>
        public DataPrivateKey GetQuickConnectPrivateKey()
        {
            // Fields a branch below does not assign keep the values the new DataPrivateKey starts
            // with.
            var key = new DataPrivateKey();
            key.PrivateKeyPassPhrase = string.Empty;
            key.PrivateKeyType = this.QuickConnectPrivateKeyType;
            // Example: a File key stored with file name k.pem, passphrase p and prompting off
            // returns k.pem and p; with prompting on it returns k.pem and an empty passphrase.
            switch (key.PrivateKeyType)
            {
                case PrivateKeyType.NoKey:
                    key.PrivateKeyType = PrivateKeyType.NoKey;
                    key.PrivateKeyConnectionID = string.Empty;
                    key.PrivateKeyFileName = string.Empty;
                    key.PrivateKeyData = string.Empty;
                    key.PrivateKeyPassPhrase = string.Empty;
                    break;

                // A file key returns only the path; any stored key data or linked entry ID is
                // blanked.
                case PrivateKeyType.File:
                    key.PrivateKeyType = PrivateKeyType.File;
                    key.PrivateKeyConnectionID = string.Empty;
                    key.PrivateKeyFileName = this.QuickConnectPrivateKeyFileName;
                    key.PrivateKeyData = string.Empty;
                    key.PrivateKeyPromptForPassPhrase = this.QuickConnectPrivateKeyPromptForPassPhrase;
                    // When prompting, the saved passphrase is never handed out, even if one is
                    // stored.
                    key.PrivateKeyPassPhrase = this.QuickConnectPrivateKeyPromptForPassPhrase ? string.Empty : this.QuickConnectPrivateKeyPassPhrase;
                    break;

                // Reading QuickConnectPrivateKeyData decrypts it, so the key text is returned as
                // plain text along with the file name.
                case PrivateKeyType.Data:
                    key.PrivateKeyType = PrivateKeyType.Data;
                    key.PrivateKeyConnectionID = string.Empty;
                    key.PrivateKeyFileName = this.QuickConnectPrivateKeyFileName;
                    key.PrivateKeyData = this.QuickConnectPrivateKeyData;
                    key.PrivateKeyPromptForPassPhrase = this.QuickConnectPrivateKeyPromptForPassPhrase;
                    key.PrivateKeyPassPhrase = this.QuickConnectPrivateKeyPromptForPassPhrase ? string.Empty : this.QuickConnectPrivateKeyPassPhrase;
                    break;

                // A linked key returns only the ID of the entry that holds it; the prompt flag is
                // not assigned and keeps the new object's value.
                case PrivateKeyType.Link:
                    key.PrivateKeyType = PrivateKeyType.Link;
                    key.PrivateKeyConnectionID = this.QuickConnectPrivateKeyConnectionID;
                    key.PrivateKeyFileName = string.Empty;
                    key.PrivateKeyData = string.Empty;
                    key.PrivateKeyPassPhrase = string.Empty;
                    break;

                // A type not listed here keeps the type and the new object's defaults, with an
                // empty passphrase.
                case PrivateKeyType.MyDefault:
                    key.PrivateKeyType = PrivateKeyType.MyDefault;
                    key.PrivateKeyConnectionID = string.Empty;
                    key.PrivateKeyFileName = string.Empty;
                    key.PrivateKeyData = string.Empty;
                    key.PrivateKeyPassPhrase = string.Empty;
                    break;
            }

            return key;
        }

        /// <summary>
        /// Returns every stored field unfiltered, including a passphrase that
        /// GetQuickConnectPrivateKey would hide.
        /// </summary>
        public DataPrivateKey GetQuickConnectPrivateKeyExact()
        {
            // Both QuickConnectPrivateKeyData and QuickConnectPrivateKeyPassPhrase are decrypted
            // here, so passing this result to SetPrivateKey stores the same values again.
            return new DataPrivateKey()
            {
                PrivateKeyConnectionID = this.QuickConnectPrivateKeyConnectionID,
                PrivateKeyData = this.QuickConnectPrivateKeyData,
                PrivateKeyFileName = this.QuickConnectPrivateKeyFileName,
                PrivateKeyType = this.QuickConnectPrivateKeyType,
                PrivateKeyPassPhrase = this.QuickConnectPrivateKeyPassPhrase,
                PrivateKeyPromptForPassPhrase = this.QuickConnectPrivateKeyPromptForPassPhrase
            };
        }

        #region private key
        /// <summary>
        /// This value selects which branch of GetQuickConnectPrivateKey runs and therefore which of
        /// the other private key fields are handed out.
        /// </summary>
        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType QuickConnectPrivateKeyType { get; set; }

        [DefaultValue("")]
        public string QuickConnectPrivateKeyConnectionID { get; set; }

        [DefaultValue("")]
        public string QuickConnectPrivateKeyFileName { get; set; }

        /// <summary>
        /// The encrypted form behind QuickConnectPrivateKeyData, written by SetPrivateKey through
        /// that property.
        /// </summary>
        [DefaultValue("")]
        public string SafeQuickConnectPrivateKeyData { get; set; }

        [XmlIgnore]
        public string QuickConnectPrivateKeyData
        {
            get
            {
                if (String.IsNullOrEmpty(this.SafeQuickConnectPrivateKeyData))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeQuickConnectPrivateKeyData, this.cryptoKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    this.SafeQuickConnectPrivateKeyData = string.Empty;
                else this.SafeQuickConnectPrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, this.cryptoKey());
            }
        }

        /// <summary>
        /// The encrypted form behind QuickConnectPrivateKeyPassPhrase; it stays stored even while
        /// prompting hides it from GetQuickConnectPrivateKey.
        /// </summary>
        [DefaultValue("")]
        public string SafeQuickConnectPrivateKeyPassPhrase { get; set; }

        [XmlIgnore]
        public string QuickConnectPrivateKeyPassPhrase
        {
            get
            {
                if (String.IsNullOrEmpty(this.SafeQuickConnectPrivateKeyPassPhrase))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeQuickConnectPrivateKeyPassPhrase, this.cryptoKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    this.SafeQuickConnectPrivateKeyPassPhrase = string.Empty;
                else this.SafeQuickConnectPrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, this.cryptoKey());
            }
        }

        /// <summary>
        /// When true, GetQuickConnectPrivateKey returns an empty passphrase for File and Data keys;
        /// GetQuickConnectPrivateKeyExact ignores this flag.
        /// </summary>
        [DefaultValue(true)]
        public bool QuickConnectPrivateKeyPromptForPassPhrase { get; set; }
        #endregion
    }
}
