/*
 * Holds the host, port and login of a server connection. The password is exposed as plain text but
 * kept only in SafePassword, which is encrypted on write and decrypted on read with a class-wide
 * constant key. The Try* overrides store a user name or password only for this class's own
 * connection type.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [System.Serializable]
    public class XenServerConnection : BaseConnection
    {
        /// <summary>
        /// Port 80 and the empty strings match the DefaultValue attributes, so members that
        /// XmlSerializer leaves out read back with these values.
        /// </summary>
        public XenServerConnection()
        {
            Host = string.Empty;
            Port = 80;
            UserName = string.Empty;
            SafePassword = string.Empty;
        }

        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Null or empty input stores an empty SafePassword, and an empty SafePassword reads as
        /// empty without calling DecryptBasic; XmlIgnore keeps the plain text out of the XML.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassword, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }
                SafePassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }
        [DefaultValue(80)]
        public int Port { get; set; }
        [DefaultValue("")]
        public string SafePassword { get; set; }
        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// A shallow copy is enough for the members declared here, which are strings and an int.
        /// </summary>
        public XenServerConnection Clone()
        {
            var connection = MemberwiseClone() as XenServerConnection;
            return connection;
        }

        /// <summary>
        /// Stores the password only for this class's connection type and a non-null value,
        /// returning whether it did; an empty string is accepted and empties SafePassword.
        /// </summary>
        protected internal override bool TrySetPassword(Connection connection, ConnectionType connectionType, string subConnectionType, string password)
        {
            if (connectionType != ConnectionType.XenServer)
                return false;

            if (password == null)
                return false;

            Password = password;

            return true;
        }

        /// <summary>
        /// Same checks as TrySetPassword, storing into UserName.
        /// </summary>
        protected internal override bool TrySetUsername(Connection connection, ConnectionType connectionType, string subConnectionType, string username)
        {
            if (connectionType != ConnectionType.XenServer)
                return false;

            if (username == null)
                return false;

            UserName = username;

            return true;
        }

        /// <summary>
        /// Constant key, the same for every instance, used for both encrypting and decrypting
        /// SafePassword.
        /// </summary>
        private static string EncryptionKey
        {
            get { return "ENCRYPTION_KEY_PLACEHOLDER"; }
        }
    }
}
