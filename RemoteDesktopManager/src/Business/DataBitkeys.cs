/*
 * Stores a private key only in encrypted form. PrivateKey encrypts on set and decrypts on get
 * through EncryptionService, while SafePrivateKey holds the ciphertext that gets serialized.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataBitkeys
    {
        public DataBitkeys()
        {
        }

        [XmlIgnore]
        public string PrivateKey
        {
            get
            {
                // Empty maps to empty in both directions, so an unset key never goes through the
                // cipher.
                if (string.IsNullOrEmpty(SafePrivateKey))
                {
                    return string.Empty;
                }

                return BusinessManager.EncryptionService.DecryptBasic(SafePrivateKey, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKey = string.Empty;
                    return;
                }

                SafePrivateKey = BusinessManager.EncryptionService.EncryptBasic(value, GetEncryptionKey());
            }
        }

        [DefaultValue("")]
        public string PublicAddress { get; set; }

        [DefaultValue("")]
        public string SafePrivateKey { get; set; }

        public bool IsEmpty()
        {
            // True only when both SafePrivateKey and PublicAddress are null or empty.
            return !(!string.IsNullOrEmpty(SafePrivateKey) || !string.IsNullOrEmpty(PublicAddress));
        }

        /// <summary>
        /// Both directions must use this same key, or previously stored values will not decrypt.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }
    }
}
