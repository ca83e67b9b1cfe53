/*
 * Encrypts and decrypts connection data with a shared passphrase kept in the system keychain for
 * each data source. SaveKeyData stores the passphrase in a KeyData record. GetPassphraseToUse
 * later loads that record, turns the passphrase into the working key through PreparePassphrase and
 * caches the key in Passphrase. Initialize clears that cache, reloads the key and checks it
 * against the configuration's stamp, which CreateStamp builds and Validate tests. Encrypt and
 * Decrypt use the cached key with the connection ID as salt, so both must be given the same ID.
 */
using System;
using System.Security;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderLegacy : BaseSecurityProvider
    {
        /// <summary>
        /// Keychain record for the passphrase, in which only PassphraseOld and SafePassphrgalvoTec
        /// are stored; PassphrgalvoTec is computed from them.
        /// </summary>
        public class KeyData
        {
            private string _passphrase = null;
            private string _safePassphrgalvoTec;

            public KeyData()
            {
                // Starting empty means the getter's fallback yields an empty string rather than
                // null when nothing else is loaded.
                this.PassphraseOld = string.Empty;
            }

            /// <summary>
            /// Kept out of XML; reading decrypts SafePassphrgalvoTec and writing encrypts into it,
            /// both under StampHashString.
            /// </summary>
            [XmlIgnore]
            public string PassphrgalvoTec
            {
                get
                {
                    // An empty SafePassphrgalvoTec falls back to the plain "Passphrase" element, so
                    // records saved in that form still load.
                    if (string.IsNullOrEmpty(this.SafePassphrgalvoTec))
                    {
                        return this.PassphraseOld;
                    }

                    return Managers.BusinessManager.EncryptionService.DecryptBasic(this.SafePassphrgalvoTec, StampHashString);
                }
                set
                {
                    // A null or empty value clears the stored form to an empty string, which the
                    // getter then treats as absent and falls back to PassphraseOld.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.SafePassphrgalvoTec = string.Empty;
                    }
                    else
                    {
                        this.SafePassphrgalvoTec = Managers.BusinessManager.EncryptionService.EncryptBasic(value, StampHashString);
                    }
                }
            }          

            [XmlElement("Passphrase")]
            public string PassphraseOld
            { 
                get => _passphrase;
                set => _passphrase = value;
            }

            public string SafePassphrgalvoTec
            {
                get => _safePassphrgalvoTec;
                set => _safePassphrgalvoTec = value;
            }

            public bool ShouldSerializePassphrase()
            {
                return false;
            }            
        }

        private const string StampName = "STAMP";

        public static string ProviderName => Properties.UIResources.SharedPasswordSecurityProvider;

        /// <summary>
        /// Cached working key, which is the prepared passphrase rather than the plain text;
        /// GetPassphraseToUse sets it and Initialize clears it.
        /// </summary>
        private SecureString _passphrase;
        private SecureString _alwaysPromptForPassphrase;

        private readonly object  _LockObject = new object();

        public SecureString AlwaysPromptForPassphrase
        {
            get => _alwaysPromptForPassphrase;
            set => _alwaysPromptForPassphrase = value;
        }

        public override string Description => Properties.UIResources.lblHelp_SharedPasswordSecurityProvider;

        public override string Name
        {
            get
            {
                return SharedPasswordSecurityProviderLegacy.ProviderName;
            }
        }
        
        public override bool NeedConfiguration => true;

        public SecureString Passphrase
        {
            get { return _passphrase; }
            set { _passphrase = value; }
        }

        public SharedPasswordSecurityProviderLegacy() { }

        /// <summary>
        /// Encrypts the fixed validation string with the prepared key and Guid.Empty as salt.
        /// Validate reverses this, so it must be given PreparePassphrase of the same plain key.
        /// </summary>
        public static string CreateStamp(string plainKey)
        {
            return Managers.BusinessManager.EncryptionService.EncryptWithSalt(Kernel.PassphraseValidationRootString, StringUtils.FromSecureString(PreparePassphrase(plainKey)), Guid.Empty.ToString());
        }

        /// <summary>
        /// The working key is the plain passphrase passed through EncryptBasic under
        /// StampHashString, not the passphrase itself.
        /// </summary>
        public static SecureString PreparePassphrase(string plainKey)
        {
            var key = Managers.BusinessManager.EncryptionService.EncryptBasic(plainKey, StampHashString);
            return key.ToSecureString();
        }

        /// <summary>
        /// Returns false on an empty stamp or passphrase and when decryption throws, so a wrong key
        /// yields false rather than an exception.
        /// </summary>
        public static bool Validate(string passphraseStamp, SecureString passphrase)
        {
            if (string.IsNullOrEmpty(passphraseStamp) || passphrase.IsNullOrEmpty())
            {
                return false;
            }

            try
            {
                return Managers.BusinessManager.EncryptionService.DecryptWithSalt(passphraseStamp, passphrase.FromSecureString(), Guid.Empty.ToString()) == Kernel.PassphraseValidationRootString;
            }
            catch
            {
                return false;
            }
        }

        public override SecurityProviderConfigurationResult Configure(DataSources.IConnectionDataSource dataSource)
        {
            return Managers.BusinessManager.SecurityProviderService.ConfigureSharedPasswordProviderLegacy(this, dataSource);
        }

        /// <summary>
        /// Null or empty input, values IsDecrypted reports true for, and values whose decryption
        /// throws are returned unchanged; otherwise the connection ID is the salt, as in Encrypt.
        /// </summary>
        public override string Decrypt(DataSources.IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (IsDecrypted(value))
            {
                return value;
            }

            try
            {
                var keyToUse = this.GetPassphraseToUse(dataSource);
                return Managers.BusinessManager.EncryptionService.DecryptWithSalt(value, keyToUse.FromSecureString(), connectionID.ToString());
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Serializes the whole connection to a string and encrypts it with the cached or keychain
        /// key, salted with the connection's ID.
        /// </summary>
        public override string Encrypt(DataSources.IConnectionDataSource dataSource, Connection connection)
        {
            var data = Managers.SerializationManager.SaveObjectToString(connection);
            return Managers.BusinessManager.EncryptionService.EncryptWithSalt(data, this.GetPassphraseToUse(dataSource).FromSecureString(), connection.ID.ToString());
        }

        /// <summary>
        /// Clearing first forces the key to be reloaded from the keychain for this data source
        /// instead of being reused.
        /// </summary>
        public override bool Initialize(DataSources.IConnectionDataSource dataSource, string configuration)
        {
            this.CleanupPassphrase();

            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            var passphrase = this.GetPassphraseToUse(dataSource);
            var clientConfig = Managers.SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfigurationLegacy>(configuration, false);

            // When the stamp does not match the loaded key, the service is asked to configure the
            // client, and its result becomes the return value.
            if (!Validate(clientConfig.PassphraseStamp, passphrase))
            {
                return Managers.BusinessManager.SecurityProviderService.ConfigureClientSharedPasswordProviderLegacy(this, dataSource, clientConfig, true);
            }

            return true;
        }
        
        /// <summary>
        /// Ignores the configuration result and succeeds only when a passphrase has already been
        /// set on this instance.
        /// </summary>
        public override bool Initialize(DataSources.IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            return !StringUtils.IsNullOrEmpty(this.Passphrase);
        }

        private static string StampHashString => $"{Kernel.VersionKeyString}";

        private void CleanupPassphrase()
        {
            this.Passphrase = null;
        }

        /// <summary>
        /// Stores the passphrase under the data source ID and the application name; the KeyData
        /// setter encrypts it before the keychain service saves the record.
        /// </summary>
        public static bool SaveKeyData(DataSources.IConnectionDataSource dataSource, string passphrase)
        {
            var keyName = dataSource.ID.ToString();
            var servicename = Kernel.ApplicationService.ApplicationName;
            var data = new KeyData() { PassphrgalvoTec = passphrase };
            return Kernel.KeychainService.SaveObjectToEncryptedKeychainPassword(keyName, servicename, data, dataSource.ID.ToString());
        }

        private SecureString GetPassphraseToUse(DataSources.IConnectionDataSource dataSource)
        {
            // Fast path once a key is cached. The check is repeated inside the lock because
            // another thread may have loaded the key in the meantime.
            if (!StringUtils.IsNullOrEmpty(this.Passphrase))
            {
                return this.Passphrase;
            }

            lock (this._LockObject)
            {
                if (!StringUtils.IsNullOrEmpty(this.Passphrase))
                {
                    return this.Passphrase;
                }

                try
                {
                    var keyName = dataSource.ID.ToString();
                    var servicename = Kernel.ApplicationService.ApplicationName;
                    var data = Kernel.KeychainService.LoadObjectFromEncryptedKeychainPassword<KeyData>(keyName, servicename, null);
                    // A missing record, or any exception while loading, yields null and leaves
                    // Passphrase unset, so the next call tries the keychain again.
                    if (data == null)
                    {
                        return null;
                    }

                    this.Passphrase = PreparePassphrase(data.PassphrgalvoTec);

                    return this.Passphrase;
                }
                catch (Exception ex)
                {
                    Kernel.LogService.LogDebug(ex);
                    return null;
                }
            }
        }
    }
}
