/*
 * Holds the settings of one remote-control connection in a form suited to XML serialization, with
 * the password and shared secret kept only as encrypted strings. Password and SharedSecret are
 * XML-ignored wrappers that encrypt on set and decrypt on get through EncryptionManager with a
 * salt read from resources, so only the Safe properties are written out. The three reply handlers
 * copy a domain, password or user name into the object when the type and value qualify. The clear
 * methods go through the same wrappers.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable()]
    public class DamewareConnection : BaseConnection
    {
        /// <summary>
        /// Strings start empty to match their DefaultValue attributes, so XmlSerializer leaves
        /// these unchanged properties out of the output.
        /// </summary>
        public DamewareConnection()
        {
            this.AuthentificationMode = DamewareAuthentificationMode.Default;
            this.ByPassMRCHostEntry = true;
            this.Domain = string.Empty;
            this.SafePassword = string.Empty;
            this.SafeSharedSecret = string.Empty;
            this.Host = string.Empty;
            this.UserName = string.Empty;
        }

        [DefaultValue(DamewareAuthentificationMode.Default)]
        public DamewareAuthentificationMode AuthentificationMode { get; set; }

        [DefaultValue(false)]
        public bool AutoCloseOnDisconnect { get; set; }

        [DefaultValue(true)]
        public bool ByPassMRCHostEntry { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [XmlIgnoreAttribute()]
        public string Password
        {
            get
            {
                // Null or empty stored text returns empty without calling DecryptBasic.
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }
                else
                {
                    return Managers.EncryptionManager.DecryptBasic(this.SafePassword, CryptographySalt);
                }
            }
            set
            {
                // Null or empty input stores an empty string rather than an encrypted empty value,
                // keeping SafePassword equal to its default.
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, CryptographySalt);
                }
            }
        }

        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafeSharedSecret { get; set; }

        [XmlIgnoreAttribute()]
        public string SharedSecret
        {
            get
            {
                // As with Password, an empty or null stored secret yields empty without
                // decrypting.
                if (string.IsNullOrEmpty(this.SafeSharedSecret))
                {
                    return string.Empty;
                }
                else
                {
                    return Managers.EncryptionManager.DecryptBasic(this.SafeSharedSecret, DamewareConnection.CryptographySalt);
                }
            }
            set
            {
                // Null or empty input clears SafeSharedSecret instead of encrypting it.
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeSharedSecret = string.Empty;
                }
                else
                {
                    this.SafeSharedSecret = Managers.EncryptionManager.EncryptBasic(value, DamewareConnection.CryptographySalt);
                }
            }
        }

        [DefaultValue(false)]
        public bool UseMirrorDriver { get; set; }

        [DefaultValue(false)]
        public bool UseRDPProtocol { get; set; }

        [DefaultValue(false)]
        public bool UseVNCViewer { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Encryption and decryption both read this salt, so stored Safe values are decoded with
        /// the salt they were encoded with.
        /// </summary>
        private static string CryptographySalt { get { return Properties.Resources.Constants.DamewareConnectionCryptographySalt; } }

        public override void ClearCredential()
        {
            base.ClearCredential();
            this.Domain = string.Empty;
            this.UserName = string.Empty;
            // Assigning empty through the setter empties SafePassword; the shared secret is left
            // as it is.
            this.Password = string.Empty;
        }

        public override void ClearEpiloginOldSharedSecret()
        {
            // Only the shared secret is cleared, and the setter makes SafeSharedSecret empty.
            this.SharedSecret = string.Empty;
        }

        public DamewareConnection Clone()
        {
            // MemberwiseClone makes a shallow copy of all fields, including those of the base
            // class. The encrypted values are strings, so sharing them between the two copies does
            // no harm.
            var clone = this.MemberwiseClone() as DamewareConnection;
            return clone;
        }

        protected internal override bool ManageAfterCredentialEntryReply(Connection connection, ConnectionType connectionType, string username, string domain)
        {
            // A non-null domain is applied even when it is empty, overwriting the stored one. The
            // method returns true only when it applied the value.
            if (connectionType == ConnectionType.Dameware && domain != null)
            {
                this.Domain = domain;
                return true;
            }
            return false;

        }

        protected internal override bool ManageAfterPasswordEntryReply(Connection connection, ConnectionType connectionType, string username, string password)
        {
            // The password goes through the setter, so it is stored encrypted, and an empty reply
            // clears SafePassword.
            if (connectionType == ConnectionType.Dameware && password != null)
            {
                this.Password = password;
                return true;
            }
            return false;
        }

        protected internal override bool ManageAfterUserNameEntryReply(Connection connection, ConnectionType connectionType, string username, string newUserName)
        {
            // Any other connection type, or a null name, leaves UserName unchanged and returns
            // false.
            if (connectionType == ConnectionType.Dameware && newUserName != null)
            {
                this.UserName = newUserName;
                return true;
            }
            return false;
        }
    }

}
