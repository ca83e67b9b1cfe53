/*
 * Holds a user name, a workstation and a token, and keeps the token only in encrypted form.
 * SafeToken carries the ciphertext and is what XML serialization writes. The XmlIgnore-d Token
 * property encrypts on set and decrypts on get through EncryptionManager, using the key from
 * Key(). XmlSerializer looks for pregenerated serializers for this type in the Core.XmlSerializers
 * assembly.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class PMProToken
    {
        public PMProToken()
        {
            this.Workstation = string.Empty;
            this.UserName = string.Empty;
            this.Token = string.Empty;
        }

        [DefaultValue("")]
        public string SafeToken
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Token
        {
            get
            {
                // Empty values skip encryption in both directions: assigning null or empty stores
                // an empty SafeToken, and an empty SafeToken reads back as empty. So the
                // constructor's Token = string.Empty leaves SafeToken empty.
                if (string.IsNullOrEmpty(this.SafeToken))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafeToken, Key());
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeToken = string.Empty;
                }
                else
                {
                    this.SafeToken = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Workstation
        {
            get;
            set;
        }

        public override string ToString()
        {
            return this.UserName;
        }

        private static string Key()
        {
            return "PMPRO_TOKEN_KEY_PLACEHOLDER";
        }
    }
}
