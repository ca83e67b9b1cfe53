/*
 * Encrypts and decrypts connection data with a master key that a shared passphrase unlocks. An
 * Initialize overload resets state, reads the serialized
 * SharedPasswordSecurityProviderConfiguration and gets the passphrase in its prepared Base64 form.
 * That passphrase comes either from the caller or from the OS keychain, where SaveKeyData stored
 * it wrapped by KeyData and then by DPAPI. Validate uses it to decrypt the stored master key and
 * checks the result against a checksum before keeping it in Masterkey. Encrypt and Decrypt then
 * derive a separate key for each connection from Masterkey and the connection ID, so they depend
 * on a successful Validate having set it.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProvider : BaseSecurityProvider
    {
        /// <summary>
        /// What the passphrase protects (the user vault, for instance), for the prompts to name it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SourceName { get; set; }

        /// <summary>
        /// Wraps a passphrase for storage: setting Key encrypts it into EncryptedKey, and reading
        /// Key decrypts it. The application-password scheme is used when application-password
        /// encryption is on and an application password is set. Otherwise a basic scheme is used,
        /// whose key string GetBasicKey builds from the machine name, processor count and user
        /// name. The setting is checked on every get and set, so reading uses whichever scheme is
        /// in force at that moment, not the one that wrote the value.
        /// </summary>
        public class KeyData  
        {
            /// <summary>
            /// This is the only serialized state: Key is XmlIgnore and always computed from this
            /// value.
            /// </summary>
            private string encryptedKey;

            /// <summary>
            /// Leaves EncryptedKey null; GetAndStoreSharedPasswordProviderPassphrase uses this
            /// constructor and then assigns EncryptedKey directly.
            /// </summary>
            public KeyData()
            {
            }

            public KeyData(string key)
            {
                this.Key = key;
            }

            public string EncryptedKey
            {
                get { return encryptedKey; }
                set { encryptedKey = value; }
            }

            [XmlIgnore]
            public string Key
            {
                get
                {
                    if(BusinessManager.OptionService.ApplicationPasswordEncrypt && BusinessManager.OptionService.ApplicationPassword != null)
                        return Encoding.UTF8.GetString(AdvancedEncryptionManager.ApplicationPasswordDecrypt(EncryptedKey));
                    return EncryptionManager.DecryptBasic(this.EncryptedKey, SharedPasswordSecurityProvider.GetBasicKey());
                }
                set
                {
                    if (BusinessManager.OptionService.ApplicationPasswordEncrypt && BusinessManager.OptionService.ApplicationPassword != null)
                        this.encryptedKey = Convert.ToBase64String(AdvancedEncryptionManager.ApplicationPasswordEncrypt(value));
                    else
                        this.encryptedKey = EncryptionManager.EncryptBasic(value, SharedPasswordSecurityProvider.GetBasicKey());
                }
            }
        }

        /// <summary>
        /// Passed as the last DeriveKey argument for per-connection keys in both Encrypt and
        /// Decrypt; the two must use the same value or stored connections no longer decrypt.
        /// </summary>
        private const int MASTERKEY_TYPE = 1;
        public static String ProviderName => Daldevel.RemoteDesktopManager.Resources.ProviderNames.SharedPasswordSecurityProvider;

        /// <summary>
        /// Holds the prepared Base64 passphrase, not the typed text; Reset clears it, and
        /// GetAndStoreSharedPasswordProviderPassphrase caches the keychain value here.
        /// </summary>
        private SecureString passphrase;
        private SecureString alwaysPromptForPassphrase;
        /// <summary>
        /// Copied from each configuration an Initialize overload loads.
        /// </summary>
        private bool IsRegistry = false;

        /// <summary>
        /// Null means locked; Validate sets it only after the checksum matches, and Reset clears
        /// it.
        /// </summary>
        private byte[] Masterkey = null;

        /// <summary>
        /// Guards the keychain load so concurrent callers don't both read and unwrap it.
        /// </summary>
        private readonly object _lock = new object();

        public SharedPasswordSecurityProvider()
        {
        }

        public SecureString AlwaysPromptForPassphrase
        {
            get { return alwaysPromptForPassphrase; }
            set { alwaysPromptForPassphrase = value; }
        }
        public override String Description
        {
            get { return Daldevel.RemoteDesktopManager.Properties.UIResources.lblHelp_SharedPasswordSecurityProvider; }
        }
        public override String Name => ProviderName;
        public override Boolean NeedConfiguration => true;

        public SecureString Passphrase
        {
            get { return passphrase; }
            set { passphrase = value; }
        }

        /// <summary>
        /// Produces the form the rest of the class works with: Validate Base64-decodes this string
        /// back into the derived bytes. SharedPasswordSecurityProviderConfiguration's constructor
        /// derives the same bytes from the raw passphrase, so a configuration created from a
        /// passphrase opens with PreparePassphrase of that same passphrase.
        /// </summary>
        public static String PreparePassphrase(String passphrase) => Convert.ToBase64String(AdvancedEncryptionManager.DerivePasswordWithoutSalt(passphrase));

        public override SecurityProviderConfigurationResult Configure(Daldevel.RemoteDesktopManager.Business.DataSources.IConnectionDataSource dataSource)
        {
            return BusinessManager.SecurityProviderService.ConfigureSharedPasswordProvider(this, dataSource);
        }

        /// <summary>
        /// Turns a value produced by Encrypt back into text, using the key derived from Masterkey
        /// and connectionID; null, empty or already decrypted values come back unchanged.
        /// </summary>
        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            if (IsDecrypted(value))
            {
                return value;
            }

            try
            {
                // The connection ID's string form, as UTF-8, feeds the derivation, so each
                // connection gets its own key and decryption needs the same ID that Encrypt used.
                byte[] id = Encoding.UTF8.GetBytes(connectionID.ToString());
                byte[] derivedkey = AdvancedEncryptionManager.DeriveKey(this.Masterkey, id, MASTERKEY_TYPE);

                return Encoding.UTF8.GetString(AdvancedEncryptionManager.FastDecrypt(value, derivedkey));
            }
            catch
            {
                // Any exception during derivation or decryption returns the input as it came in,
                // so the result is not guaranteed to be plaintext.
                return value;
            }
        }

        /// <summary>
        /// Serializes the whole connection and encrypts it under a key derived from Masterkey and
        /// connection.ID, returning Base64; unlike Decrypt, it lets exceptions propagate.
        /// </summary>
        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            String connectionString = SerializationManager.SaveObjectToString(connection);

            byte[] id = Encoding.UTF8.GetBytes(connection.ID.ToString());
            byte[] derivedkey = AdvancedEncryptionManager.DeriveKey(this.Masterkey, id, MASTERKEY_TYPE);

            return Convert.ToBase64String(AdvancedEncryptionManager.FastEncrypt(connectionString, derivedkey));
        }

        public override bool Initialize(Daldevel.RemoteDesktopManager.Business.DataSources.IConnectionDataSource dataSource, String configuration)
        {
            // Clears any master key left from an earlier data source first; without this, Validate
            // would return true at once on the old key.
            Reset();

            if (String.IsNullOrEmpty(configuration))
            {
                return false;
            }

            SharedPasswordSecurityProviderConfiguration config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfiguration>(configuration);
            this.IsRegistry = config.IsRegistry;

            // Reset has just cleared Passphrase, so this reads the keychain; a null result makes
            // Validate fail and leads to the fallback below.
            this.Passphrase = GetAndStoreSharedPasswordProviderPassphrase(dataSource);

            if (Validate(config, this.Passphrase) == true)
            {
                return true;
            }
            else
            {
                // When the stored passphrase is missing or does not open the configuration, the
                // configuration goes to ConfigureClientSharedPasswordProvider, and its answer
                // becomes this method's result.
                return BusinessManager.SecurityProviderService.ConfigureClientSharedPasswordProvider(this, dataSource, config, true);
            }
        }
        
        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            Reset();

            // The result is expected to be a SharedPasswordSecurityProviderConfigurationResult,
            // whose Passphrase is already prepared; this path sets Masterkey but leaves Passphrase
            // null.
            SharedPasswordSecurityProviderConfigurationResult configResult = configurationResult as SharedPasswordSecurityProviderConfigurationResult;

            if (String.IsNullOrEmpty(configurationResult.Configuration))
            {
                return false;
            }

            SharedPasswordSecurityProviderConfiguration config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfiguration>(configurationResult.Configuration);
            IsRegistry = config.IsRegistry;
            return Validate(config, configResult.Passphrase.ToSecureString()) == true;
        }

        /// <summary>
        /// Opens the provider with a passphrase already prepared (PreparePassphrase) and the stored configuration,
        /// without asking anyone; false when either is missing or the passphrase doesn't open it.
        /// </summary>
        public bool Initialize(string passphrase, string configuration)
        {
            Reset();

            if (String.IsNullOrEmpty(configuration) || passphrase == null)
            {
                return false;
            }

            SharedPasswordSecurityProviderConfiguration config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfiguration>(configuration);
            IsRegistry = config.IsRegistry;
            return Validate(config, passphrase.ToSecureString()) == true;
        }

        /// <summary>
        /// Takes only the prepared Base64 passphrase. Masterkey is assigned only on success, so a
        /// failed forced validation leaves an earlier master key in place.
        /// </summary>
        public Boolean Validate(SharedPasswordSecurityProviderConfiguration config, SecureString passphrase, bool forceValidation = false)
        {
            if (passphrase == null)
            {
                return false;
            }

            // At this point, already unlocked, maybe from a previous datasource initialization
            // No need to validate again, unless forced with OpenDataSource
            if (this.Masterkey != null)
            {
                if(forceValidation == false)
                    return true;
            }

            byte[] masterkey;
            byte[] checksum;

            try
            {
                // The passphrase and salt are Base64-decoded and turned into the wrapping key; bad
                // Base64 or a failed decrypt lands in the catch and returns false.
                byte[] derivedkey = AdvancedEncryptionManager.DeriveKey(Convert.FromBase64String(passphrase.FromSecureString()), Convert.FromBase64String(config.MasterkeySalt), 132);
                masterkey = AdvancedEncryptionManager.FastDecrypt(Convert.FromBase64String(config.EncryptedMasterkey), derivedkey);
            }
            catch
            {
                return false;
            }

            // Decrypting without an exception is not enough: the recovered key, derived again with
            // ChecksumSalt, must reproduce the stored checksum, or the passphrase is rejected.
            checksum = AdvancedEncryptionManager.DeriveKey(masterkey, Convert.FromBase64String(config.ChecksumSalt), 132);

            if (Convert.ToBase64String(checksum) != config.MasterkeyChecksum)
            {
                return false;
            }

            this.Masterkey = masterkey;
            return true;
        }

        private static string GetBasicKey()
        {
            // Joins machine name, processor count (invariant culture) and user name; for example
            // HOST, 8 and user give "HOST8user", so a change in any of the three gives a different
            // key.
            return $"{Environment.MachineName}{Convert.ToString(Environment.ProcessorCount, System.Globalization.CultureInfo.InvariantCulture)}{Environment.UserName}";
        }

        private static String GetKeychainPath(IConnectionDataSource dataSource)
        {
            // Returns an empty string when the service has no configuration path; otherwise it
            // returns a file in that folder named after the data source ID with a .ktr extension.
            string configurationPath = BusinessManager.SecurityProviderService.GetConfigurationPath(dataSource);

            if (String.IsNullOrEmpty(configurationPath))
                return String.Empty;

            return Path.Combine(configurationPath, $"{dataSource.ID}.ktr");
        }
        
        private void Reset()
        {
            this.Passphrase = null;
            this.Masterkey = null;
        }

        /// <summary>
        /// Stores the passphrase under the data source ID and the application name. KeyData
        /// encrypts it, the result is Base64-decoded to bytes, and DPAPI wraps those bytes for the
        /// current user. GetAndStoreSharedPasswordProviderPassphrase undoes these steps in reverse.
        /// Returns true whenever no exception occurs.
        /// </summary>
        public static bool SaveKeyData(IConnectionDataSource dataSource, String passphrase, bool isRegistry = false)
        {
            SharedPasswordSecurityProvider.KeyData data = new SharedPasswordSecurityProvider.KeyData(passphrase);

            byte[] encryptedData = Convert.FromBase64String(data.EncryptedKey);

            encryptedData = ProtectedData.Protect(encryptedData, null, DataProtectionScope.CurrentUser);

            var success = Kernel.KeychainService.SaveByteArrayToKeychain(dataSource.ID.ToString(), Kernel.ApplicationService.ApplicationName, encryptedData);
            return true;
        }

        /// <summary>
        /// Drops the key SaveKeyData stored for the data source: the keychain service has no removal, so the
        /// data source's item is emptied, which the passphrase lookup reads as no saved key.
        /// </summary>
        public static void DeleteKeyData(IConnectionDataSource dataSource)
        {
            Kernel.KeychainService.SaveByteArrayToKeychain(dataSource.ID.ToString(), Kernel.ApplicationService.ApplicationName, Array.Empty<byte>());
        }

        private SecureString GetAndStoreSharedPasswordProviderPassphrase(IConnectionDataSource dataSource)
        {
            // This check runs without the lock; the second check inside the lock catches a
            // passphrase loaded by another thread while this one waited.
            if (this.Passphrase.IsNullOrEmpty() == false)
            {
                return this.Passphrase;
            }

            lock (this._lock)
            {
                if (this.Passphrase.IsNullOrEmpty() == false)
                {
                    return this.Passphrase;
                }

                try
                {
                    byte[] encryptedData = Kernel.KeychainService.LoadByteArrayFromKeychain(dataSource.ID.ToString(), Kernel.ApplicationService.ApplicationName);

                    // No stored item gives null rather than a prompt.
                    if (encryptedData == null)
                    {
                        return null;
                    }

                    encryptedData = ProtectedData.Unprotect(encryptedData, null, DataProtectionScope.CurrentUser);

                    SharedPasswordSecurityProvider.KeyData data = new SharedPasswordSecurityProvider.KeyData();
                    // Re-encoding the unwrapped bytes as Base64 restores the EncryptedKey text
                    // SaveKeyData produced, and Key then decrypts it under the current KeyData
                    // scheme.
                    data.EncryptedKey = Convert.ToBase64String(encryptedData);
                    this.Passphrase = data.Key.ToSecureString();

                    return this.Passphrase;
                }
                catch
                {
                    // Any failure, including data DPAPI cannot unwrap for this user, gives null,
                    // which Initialize treats like a missing passphrase.
                    return null;
                }
            }
        }
    }
}
