/*
 * Stores one named custom value that is persisted only in encrypted form: setting Value encrypts
 * it into SafeValue with a fixed key string, and reading Value decrypts it back.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PasswordListCustomValue
    {
        /// <summary>
        /// The same key string is shared by every instance and used both to encrypt and to decrypt.
        /// </summary>
        private static readonly string _C_Nonce = "asasasasasasasasasasasasasasasasasasasasasas";

        public PasswordListCustomValue()
        {
            Name = string.Empty;
            // This runs through the Value setter, so SafeValue also starts empty without calling
            // the encryption manager.
            Value = string.Empty;
        }

        [DefaultValue(false)]
        public bool IsProtected { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// This is the serialized form of Value.
        /// </summary>
        [DefaultValue("")]
        public string SafeValue { get; set; }

        /// <summary>
        /// Not serialized; it is derived from SafeValue. An empty or null value round-trips as an
        /// empty string.
        /// </summary>
        [XmlIgnore]
        public string Value
        {
            get
            {
                return string.IsNullOrEmpty(SafeValue) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeValue, _C_Nonce);
            }
            set
            {
                this.SafeValue = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, _C_Nonce);
            }
        }
    }
}
