/*
 * Holds the settings of a remote-desktop connection: host, protocol, port, credentials, colour
 * depth, screen size and console flag. The password is stored only as encrypted text in
 * SafePassword, which is what XML serialization writes. Password encrypts on set and decrypts on
 * get through EncryptionManager with the key from GetCryptKey.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class JumpDesktopConnection : BaseConnection
    {
        /// <summary>
        /// Each value set here equals its property's DefaultValue, so a new object serializes with
        /// none of these elements.
        /// </summary>
        public JumpDesktopConnection()
        {
            Host = String.Empty;
            Protocol = JumpDesktopProtocol.RDP;
            Port = 0;
            // Goes through the Password setter, which stores an empty SafePassword without calling
            // the encryption.
            this.Password = String.Empty;
            Depth = JumpDesktopDepth.Eight;
            Username = String.Empty;
            Domain = String.Empty;
            Width = 1024;
            Height = 768;
            Console = false;
        }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(JumpDesktopProtocol.RDP)]
        public JumpDesktopProtocol Protocol { get; set; }

        [DefaultValue(0)]
        public int Port { get; set; }

        /// <summary>
        /// XmlIgnore keeps the readable password out of saved output; only SafePassword is
        /// persisted.
        /// </summary>
        [XmlIgnore()]
        public string Password 
        { 
            get
            { 
                // Empty cipher text maps straight to an empty password, so no decryption runs.
                if (string.IsNullOrEmpty(this.SafePassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetCryptKey());
            }
            set
            { 
                if (string.IsNullOrEmpty(value)) this.SafePassword = string.Empty;
                else this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetCryptKey());
            } 
        }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(JumpDesktopDepth.Eight)]
        public JumpDesktopDepth Depth { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue(1024)]
        public int Width { get; set; }

        [DefaultValue(768)]
        public int Height { get; set; }

        [DefaultValue(false)]
        public bool Console { get; set; }

        public JumpDesktopConnection Clone()
        {
            // Shallow copy: the copy shares the same SafePassword string, and any reference-type
            // fields from BaseConnection are shared rather than duplicated.
            JumpDesktopConnection con = this.MemberwiseClone() as JumpDesktopConnection;
            return con;
        }

        private static string GetCryptKey()
        {
            return "<CRYPT_KEY_PLACEHOLDER>";
        }
    }
}
