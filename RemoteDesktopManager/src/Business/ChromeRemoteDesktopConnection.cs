/*
 * Holds the stored settings of one connection entry of this type: host, username, PIN options and
 * two secrets. Password and PIN are XmlIgnore views; each setter encrypts into SafePassword or
 * SafePIN with EncryptionManager.EncryptBasic and the key from DeviceOnlyPassword, and each getter
 * decrypts with DecryptBasic, so only the encrypted strings reach the XML. The constructor sets
 * every string to empty so it equals its DefaultValue and is left out of the XML while unchanged.
 * HandleCredentialUsername and HandleCredentialPassword are overrides through which the base class
 * hands credentials in.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ChromeRemoteDesktopConnection : BaseConnection
    {
        public ChromeRemoteDesktopConnection()
        {
            SafePassword = string.Empty;
            Username = string.Empty;
            Host = string.Empty;
            SafePIN = string.Empty;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool AlwaysAskForPIN { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool AutoSubmit { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // An unset SafePassword, null or empty, returns empty without calling
                // DecryptBasic.
                if (string.IsNullOrEmpty(SafePassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafePassword, DeviceOnlyPassword());
            }
            set
            {
                // Null and empty both store an empty SafePassword instead of an encrypted value,
                // so the stored form stays equal to its DefaultValue.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        /// <summary>
        /// Plain-text view over SafePIN; set encrypts, get decrypts, and only SafePIN
        /// reaches the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.DefaultValue("")]
        public string PIN
        {
            get
            {
                if (string.IsNullOrEmpty(SafePIN)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafePIN, DeviceOnlyPassword());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePIN = string.Empty;
                    return;
                }

                SafePIN = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafePIN { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Username { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields shallowly; the fields declared here are strings and bools,
        /// so changing them on the clone leaves the source alone, but any reference fields held by
        /// BaseConnection are shared.
        /// </summary>
        public ChromeRemoteDesktopConnection Clone()
        {
            var clone = MemberwiseClone() as ChromeRemoteDesktopConnection;
            return clone;
        }

        /// <summary>
        /// A null pwd returns false and leaves the password unchanged; an empty pwd returns true
        /// and clears SafePassword through the Password setter. The connection, type and URL
        /// arguments are not used here.
        /// </summary>
        internal protected override bool HandleCredentialPassword(Connection connection, ConnectionType conType, string baseUrl, string pwd)
        {
            if (pwd == null) return false;

            Password = pwd;

            return true;
        }

        /// <summary>
        /// Same pattern as the password handler: null is refused with false, any other string,
        /// empty included, is stored as is.
        /// </summary>
        internal protected override bool HandleCredentialUsername(Connection connection, ConnectionType conType, string baseUrl, string username)
        {
            if (username == null) return false;

            Username = username;

            return true;
        }

        /// <summary>
        /// Key for every EncryptBasic and DecryptBasic call in this class; a value stored under one
        /// key can only be read back with the same key.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }
    }
}
