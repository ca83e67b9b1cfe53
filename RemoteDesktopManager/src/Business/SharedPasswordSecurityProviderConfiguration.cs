/*
 * Creates and carries the stored material that a shared passphrase unlocks. The passphrase
 * constructor generates a random master key, a master-key salt and a checksum salt. It derives a
 * wrapping key from the unsalted passphrase derivation and the master-key salt, then keeps only
 * the encrypted master key and a checksum of it, all as Base64.
 * SharedPasswordSecurityProvider.Validate reverses these steps, so both sides must use the same
 * derivations.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfiguration
    {
        /// <summary>
        /// 256 / 8 = 32 bytes, used for the master key as well as for both salts.
        /// </summary>
        private const Int32 KEY_PBKDF2_SALT_LENGTH = 256 / 8;

        private String encryptedMasterkey;
        private String masterkeySalt;
        private String masterkeyChecksum;
        private String checksumSalt;
        private Boolean isRegistry = false;

        /// <summary>
        /// Leaves the key material null and IsRegistry false until the properties are set.
        /// </summary>
        public SharedPasswordSecurityProviderConfiguration()
        {
        }

        public SharedPasswordSecurityProviderConfiguration(String passphrase, bool isRegistry = false)
        {
            this.IsRegistry = isRegistry;

            byte[] masterkey = AdvancedEncryptionManager.GenerateRandomKey(KEY_PBKDF2_SALT_LENGTH);
            byte[] masterkeySalt = AdvancedEncryptionManager.GenerateRandomKey(KEY_PBKDF2_SALT_LENGTH);
            byte[] checksumSalt = AdvancedEncryptionManager.GenerateRandomKey(KEY_PBKDF2_SALT_LENGTH);
            // This is the same unsalted derivation PreparePassphrase applies, so the raw
            // passphrase used here matches the prepared one that Validate decodes.
            byte[] derivedkey = AdvancedEncryptionManager.DeriveKey(AdvancedEncryptionManager.DerivePasswordWithoutSalt(passphrase), masterkeySalt, 132);

            this.EncryptedMasterkey = Convert.ToBase64String(AdvancedEncryptionManager.FastEncrypt(masterkey, derivedkey));
            // The checksum lets Validate tell the right master key apart from bytes that merely
            // decrypt without error.
            this.MasterkeyChecksum = Convert.ToBase64String(AdvancedEncryptionManager.DeriveKey(masterkey, checksumSalt, 132));
            this.MasterkeySalt = Convert.ToBase64String(masterkeySalt);
            this.ChecksumSalt = Convert.ToBase64String(checksumSalt);
        }

        public String EncryptedMasterkey
        {
            get { return encryptedMasterkey; }
            set { encryptedMasterkey = value; }
        }

        public String MasterkeySalt
        {
            get { return masterkeySalt; }
            set { masterkeySalt = value; }
        }

        public String MasterkeyChecksum
        {
            get { return masterkeyChecksum; }
            set { masterkeyChecksum = value; }
        }

        public String ChecksumSalt
        {
            get { return checksumSalt; }
            set { checksumSalt = value; }
        }

        public Boolean IsRegistry
        {
            get { return isRegistry; }
            set { isRegistry = value; }
        }
    }
}
