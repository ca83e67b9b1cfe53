/*
 * Settings for a terminal server connection: host, domain, user name, an encrypted password and an
 * auto-refresh flag. Password is an XmlIgnore view that encrypts into SafePassword on set and
 * decrypts from it on get with the key from DeviceOnlyPassword, mapping null or empty to empty
 * both ways. Clone returns a shallow copy.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TerminalServerConnection : BaseConnection
    {
        public TerminalServerConnection()
        {
            Host = string.Empty;
            Domain = string.Empty;
            UserName = string.Empty;
            SafePassword = string.Empty;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool AutoRefresh { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Domain { get; set; }
        
        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // Skips DecryptBasic when nothing is stored.
                if (string.IsNullOrEmpty(SafePassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafePassword, DeviceOnlyPassword());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Shallow copy; the fields declared here are strings and a bool, so changing the clone
        /// does not change the source.
        /// </summary>
        public TerminalServerConnection Clone()
        {
            var clone = MemberwiseClone() as TerminalServerConnection;
            return clone;
        }

        /// <summary>
        /// Same key for encrypt and decrypt; SafePassword is readable only with the key it was
        /// written under.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }
    }
}
