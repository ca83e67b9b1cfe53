/*
 * Describes a run-as entry: the account (user name, domain, password) to run under, where those
 * credentials come from, and whether to prompt for them. The password lives only as ciphertext in
 * SafePassword, which is what gets serialized. Password encrypts and decrypts it through
 * EncryptionManager with this class's key. The three Set*FromCredentialConnection overrides accept
 * a resolved value only when CredentialSource is not None. ClearLoginInfo and ClearPassword extend
 * the base class's clearing with this class's own fields.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class RunAsConnection : BaseConnection
    {
        public RunAsConnection()
        {
            this.CredentialSource = RunAsCredentialSource.None;
            this.CredentialConnectionID = string.Empty;
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            // Going through the Password setter with an empty string stores an empty SafePassword
            // without encrypting anything, and the getter reads that back as empty.
            this.Password = string.Empty;
            this.PromptForCredentials = false;
        }

        [DefaultValue("")]
        public string CredentialConnectionID
        {
            get;
            set;
        }

        [DefaultValue(RunAsCredentialSource.None)]
        public RunAsCredentialSource CredentialSource
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Domain
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool NetOnly
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(false)]
        public bool PromptForCredentials
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// The name searched for in the user vault when the credentials are found by name.
        /// </summary>
        [DefaultValue("")]
        public string UserVaultSearchString
        {
            get;
            set;
        }

        /// <summary>
        /// Runs the base clearing first, then empties the four account fields. CredentialSource,
        /// NetOnly, PromptForCredentials and UserVaultSearchString are kept as they are.
        /// </summary>
        public override void ClearLoginInfo()
        {
            base.ClearLoginInfo();
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.Domain = string.Empty;
            this.CredentialConnectionID = string.Empty;
        }

        public override void ClearPassword()
        {
            base.ClearPassword();
            this.Password = string.Empty;
        }

        /// <summary>
        /// Shallow copy: the clone holds the same SafePassword ciphertext, so its Password decrypts
        /// to the same value. Any reference-typed members inherited from the base are shared, not
        /// duplicated.
        /// </summary>
        public RunAsConnection Clone()
        {
            var connection = this.MemberwiseClone() as RunAsConnection;
            return connection;
        }

        protected internal override bool SetDomainFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string domain)
        {
            // Returns false and leaves Domain unchanged when CredentialSource is None or no domain
            // was given. An empty string still counts as a value and is assigned. The connection,
            // type and ID arguments are not read here.
            if (CredentialSource == RunAsCredentialSource.None || domain == null)
            {
                return false;
            }

            this.Domain = domain;
            return true;
        }

        /// <summary>
        /// Same rule as for the domain. A password that is assigned goes through the Password
        /// setter, so it is stored encrypted.
        /// </summary>
        protected internal override bool SetPasswordFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string password)
        {
            if (CredentialSource == RunAsCredentialSource.None || password == null)
            {
                return false;
            }

            this.Password = password;
            return true;
        }

        /// <summary>
        /// Same rule again: null means there is nothing to take, and any other string, empty
        /// included, replaces UserName.
        /// </summary>
        protected internal override bool SetUsernameFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string username)
        {
            if (CredentialSource == RunAsCredentialSource.None || username == null)
            {
                return false;
            }

            this.UserName = username;
            return true;
        }

        /// <summary>
        /// Used by both the Password getter and setter. Existing SafePassword values were encrypted
        /// with the string returned here, so they decrypt correctly only while it stays the same.
        /// </summary>
        private static string Key()
        {
            return "RUN_AS_CONNECTION_KEY_PLACEHOLDER";
        }
    }
}
