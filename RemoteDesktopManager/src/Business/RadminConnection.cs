/*
 * Holds Radmin connection settings as a serializable BaseConnection. The password is kept only as
 * the encrypted SafePassword, which the Password wrapper encrypts on set and decrypts on get with
 * a fixed key.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RadminConnection : BaseConnection
    {
        public RadminConnection()
            : base()
        {
            // The other properties have no attributes or assignments, so strings start as null.
            UsePhoneBookFile = false;
        }

        public RadminColor Color { get; set; }
        public string Domain { get; set; }
        public bool Fullscreen { get; set; }
        public string Host { get; set; }
        public RadminMode Mode { get; set; }

        /// <summary>
        /// Excluded from XML. Null or empty input stores "" without encrypting, and "" reads back
        /// as "".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    SafePassword = string.Empty;
                else
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
            }
        }

        public string PhonebookFileName { get; set; }
        public string SafePassword { get; set; }
        public RadminScreenMode ScreenMode { get; set; }
        public string Through { get; set; }
        public bool UsePhoneBookFile { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// Shallow MemberwiseClone, so the copy starts with the same values.
        /// </summary>
        public RadminConnection CloneRadmin()
        {
            RadminConnection conn = this.MemberwiseClone() as RadminConnection;
            return conn;
        }

        /// <summary>
        /// Both Password accessors use this key, so stored SafePassword values decrypt only while
        /// it stays the same.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "<RADMIN_ENCRYPTION_KEY>";
        }
    }
}
