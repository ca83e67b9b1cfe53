using System;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Plain data holder for WebDAV settings. Every secret lives only in a Safe* string, which is
    /// the only form XmlSerializer writes. The matching plain property decrypts it on each read and
    /// encrypts on each write.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public partial class WebDavConnection : BaseConnection
    {
        /// <summary>
        /// Initializes a new instance of the WebDavConnection object.
        /// </summary>
        public WebDavConnection()
        {
            // Each value set here matches its [DefaultValue]. XmlSerializer leaves out members
            // equal to their default, so a mismatch would turn an omitted element into the wrong
            // value after a round trip.
            this.Directory = String.Empty;
            this.HomeDirectory = String.Empty;
            this.Host = String.Empty;
            // The Safe* values are cleared directly. Going through the encrypting setters with an
            // empty string would give the same empty result.
            this.SafePassword = String.Empty;
            this.UserName = String.Empty;
            this.OtherParams = String.Empty;
            this.SafeProxyPassword = String.Empty;
            this.ProxyHost = String.Empty;
            this.ProxyUserName = String.Empty;
            this.ProxyDomain = String.Empty;

            this.Port = 0;
            this.ProxyPort = 0;

            this.ProxyType = ProxyTunnelType.Http;
            this.ProxyAuthentication = ProxyAuthenticationType.Basic;

            this.ProxyBypassOnLocal = false;
            this.AllowCopy = true;
            this.ClearCommandChannel = true;

            this.CertificatePath = String.Empty;
            this.PrivateKeyType = PrivateKeyType.NoKey;
            this.PrivateKeyFileName = String.Empty;
            // This goes through the encrypting setter. An empty value stores SafePrivateKeyData as
            // empty rather than as a ciphertext of an empty string.
            this.PrivateKeyData = String.Empty;
            this.PrivateKeyPassPhrase = String.Empty;
            this.PrivateKeyUsernameOverride = String.Empty;
            this.PrivateKeyPromptForPassPhrase = true;

            this.UseWebDavOverSsh = false;
            this.SshHost = String.Empty;
            // This is the only non-zero numeric default. It must stay in step with
            // [DefaultValue(22)] on SshPort.
            this.SshPort = 22;
            this.SshUserName = String.Empty;
            this.SshPassword = String.Empty;
            this.SshAlwaysAskForPassword = false;

            this.LocalPath = String.Empty;
            this.ShowLocalFiles = true;

            this.CommandReplyLogEnabled = false;

            this.VerboseLevel = 0;
            this.LogPath = String.Empty;
            this.UseSsl = false;
        }

        /// <summary>
        /// Clear login/password parameter of the connection.
        /// </summary>
        public override void ClearCredentials()
        {
            // Only UserName is cleared here. The encrypted secrets are left alone unless
            // ClearPassword is also called.
            base.ClearCredentials();
            this.UserName = String.Empty;
        }

        /// <summary>
        /// Clear the password in the connection.
        /// </summary>
        public override void ClearPassword()
        {
            base.ClearPassword();
            // Setting an empty Password empties SafePassword, so no ciphertext remains to be
            // saved.
            this.Password = String.Empty;
        }

        /// <summary>
        /// Make a copy of the <see cref="WebDavConnection">WebDav Connection</see> Instance.
        /// </summary>
        /// <returns>Returns the copy of the connection.</returns>
        public WebDavConnection Clone()
        {
            // This is a shallow copy. The Safe* strings are shared, so the clone decrypts to the
            // same secrets, and later changes on either object replace strings rather than
            // altering the other.
            WebDavConnection wdc = this.MemberwiseClone() as WebDavConnection;

            return wdc;
        }

        /// <summary>
        /// Gets or sets the allow copy flag.
        /// </summary>
        /// <value>First if true if copy is allowed. First otherwise.</value>
        [DefaultValue(true)]
        public bool AllowCopy { get; set; }

        /// <summary>
        /// Gets or sets the always ask for password flag.
        /// </summary>
        /// <value>First if true always ask for password when connecting. First otherwise.</value>
        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        /// <summary>
        /// Gets or sets the anonymous value.
        /// </summary>
        /// <value>First true if the connection string is anonymous. First false otherwise.</value>
        [DefaultValue(false)]
        public bool Anonymous { get; set; }

        /// <summary>
        /// Gets or sets the certificate path.
        /// </summary>
        /// <value>The certificate path.</value>
        [DefaultValue("")]
        public string CertificatePath { get; set; }

        /// <summary>
        /// Gets or sets the clear command channel flag.
        /// </summary>
        /// <value>First if true clear command channel flag is set. First otherwise.</value>
        [DefaultValue(true)]
        public bool ClearCommandChannel { get; set; }

        /// <summary>
        /// Gets or sets the CommandReplyLogEnabled flag.
        /// </summary>
        /// <value>First if true CommandReplyLog is enabled. First otherwise.</value>
        [DefaultValue(false)]
        public bool CommandReplyLogEnabled { get; set; }

        /// <summary>
        /// Gets or sets the initial directory to open.
        /// </summary>
        /// <value>The initial directory to open.</value>
        [DefaultValue("")]
        public string Directory { get; set; }

        /// <summary>
        /// Gets or sets the home directory.
        /// </summary>
        /// <value>The home directory.</value>
        [DefaultValue("")]
        public string HomeDirectory { get; set; }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host of the connection.</value>
        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Gets or sets the local path.
        /// </summary>
        /// <value>The local path.</value>
        [DefaultValue("")]
        public string LocalPath { get; set; }

        /// <summary>
        /// Gets or sets the path to write the log.
        /// </summary>
        /// <value>The log path.</value>
        [DefaultValue("")]
        public string LogPath { get; set; }

        /// <summary>
        /// Gets or sets a boolean value.
        /// </summary>
        /// <value>First if true, log will be written in a file.</value>
        [DefaultValue(false)]
        public bool LogToFile { get; set; }

        /// <summary>
        /// Gets or sets the other params of the connection.
        /// </summary>
        /// <value>The other params of connection.</value>
        [DefaultValue("")]
        public string OtherParams { get; set; }

        /// <summary>
        /// Gets or sets the password of the connection.
        /// </summary>
        /// <value>The password of the connection.</value>
        [XmlIgnore]
        public string Password
        {
            get
            {
                // Null or empty ciphertext reads as empty, so Decrypt is never called for a secret
                // that was never set.
                if (string.IsNullOrEmpty(SafePassword))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafePassword, GetPasswordHashKey());
            }
            set
            {
                // Null and empty both store an empty string. Reading back therefore gives empty,
                // never null.
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePassword = String.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port of the connection.</value>
        [DefaultValue(0)]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the private key data.
        /// </summary>
        /// <value>The private key data.</value>
        [XmlIgnore]
        public string PrivateKeyData
        {
            get
            {
                // Same pattern as Password, using the same class-wide key.
                if (string.IsNullOrEmpty(SafePrivateKeyData))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyData, GetPasswordHashKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyData = String.Empty;
                }
                else
                {
                    this.SafePrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the private key File Name.
        /// </summary>
        /// <value>The private key File Name.</value>
        [DefaultValue("")]
        public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Gets or sets the private key override Password.
        /// </summary>
        /// <value>The private key override Password.</value>
        [XmlIgnore]
        public string PrivateKeyOverridePassword
        {
            get
            {
                // Same pattern as Password. This value is not cleared by ClearPassword.
                if (string.IsNullOrEmpty(SafePrivateKeyOverridePassword))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyOverridePassword, GetPasswordHashKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyOverridePassword = String.Empty;
                }
                else
                {
                    this.SafePrivateKeyOverridePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the private key override Username.
        /// </summary>
        /// <value>The private key override username.</value>
        [DefaultValue("")]
        public string PrivateKeyOverrideUsername { get; set; }

        /// <summary>
        /// Gets or sets the private key pass phrase.
        /// </summary>
        /// <value>The private key pass phrase.</value>
        [XmlIgnore]
        public string PrivateKeyPassPhrase
        {
            get
            {
                // Same pattern as Password. Whether a pass phrase is stored also controls the
                // prompt flag in UpdatePrivateKeyAttributes and GetPrivateKey.
                if (string.IsNullOrEmpty(SafePrivateKeyPassPhrase))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyPassPhrase, GetPasswordHashKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyPassPhrase = String.Empty;
                }
                else
                {
                    this.SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the private key pass phrase.
        /// </summary>
        /// <value>Tf true ask always ask the pass phrase on the connection. Key pass phrase.</value>
        [DefaultValue(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        /// <summary>
        /// Gets or sets the private key type.
        /// </summary>
        /// <value>The private key type.</value>
        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }

        /// <summary>
        /// Gets or sets the private key override Username.
        /// </summary>
        /// <value>The private key override username.</value>
        [DefaultValue("")]
        public string PrivateKeyUsernameOverride { get; set; }

        /// <summary>
        /// Gets or sets the proxy authentication.
        /// </summary>
        /// <value>The proxy authentication.</value>
        [DefaultValue(ProxyAuthenticationType.Basic)]
        public ProxyAuthenticationType ProxyAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the proxy bypass on local flag.
        /// </summary>
        /// <value>First if true proxy is bypassed on local. First otherwise.</value>
        [DefaultValue(false)]
        public bool ProxyBypassOnLocal { get; set; }

        /// <summary>
        /// Gets or sets the proxy domain.
        /// </summary>
        /// <value>The proxy domain .</value>
        [DefaultValue("")]
        public string ProxyDomain { get; set; }

        /// <summary>
        /// Gets or sets the proxy host.
        /// </summary>
        /// <value>The proxy host.</value>
        [DefaultValue("")]
        public string ProxyHost { get; set; }

        /// <summary>
        /// Gets or sets the proxy password.
        /// </summary>
        /// <value>The proxy password.</value>
        [XmlIgnore]
        public string ProxyPassword
        {
            get
            {
                // Same pattern as Password, applied to SafeProxyPassword.
                if (string.IsNullOrEmpty(SafeProxyPassword))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafeProxyPassword, GetPasswordHashKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeProxyPassword = String.Empty;
                }
                else
                {
                    this.SafeProxyPassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        /// <value>The proxy port.</value>
        [DefaultValue(0)]
        public int ProxyPort { get; set; }

        /// <summary>
        /// Gets or sets the value PPROXY type.
        /// </summary>
        /// <value>The proxy type.</value>
        [DefaultValue(ProxyTunnelType.Http)]
        public ProxyTunnelType ProxyType { get; set; }

        /// <summary>
        /// Gets or sets the proxy user name.
        /// </summary>
        /// <value>The proxy user name.</value>
        [DefaultValue("")]
        public string ProxyUserName { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the password.
        /// </summary>
        /// <value>The safe value of the password.</value>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the private key data.
        /// </summary>
        /// <value>The safe value of the private key data.</value>
        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the private key override password.
        /// </summary>
        /// <value>The safe value of the private key override password.</value>
        [DefaultValue("")]
        public string SafePrivateKeyOverridePassword { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the private key pass phrase.
        /// </summary>
        /// <value>The safe value of the pass phrase.</value>
        [DefaultValue("")]
        public string SafePrivateKeyPassPhrase { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the proxy password.
        /// </summary>
        /// <value>The safe value of the proxy password.</value>
        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }

        /// <summary>
        /// Gets or sets the safe value of the ssh password.
        /// </summary>
        /// <value>The safe value of the ssh password.</value>
        [DefaultValue("")]
        public string SafeSshPassword { get; set; }

        /// <summary>
        /// Gets or sets the secure transfers flag.
        /// </summary>
        /// <value>First if true, use SSL for dataChannel. First otherwise.</value>
        [DefaultValue(false)]
        public bool SecureTransfers { get; set; }

        /// <summary>
        /// Gets or sets the shows he files in tree view of file container.
        /// </summary>
        /// <value>First if true, files are shown in tree view. First otherwise.</value>
        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        /// <summary>
        /// Gets or sets the shows local files flag.
        /// </summary>
        /// <value>First if true show local files. First otherwise.</value>
        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

        /// <summary>
        /// Gets or sets the  SSH always ask for password flag.
        /// </summary>
        /// <value>First if true always ask for password. First otherwise</value>
        [DefaultValue(false)]
        public bool SshAlwaysAskForPassword { get; set; }

        /// <summary>
        /// Gets or sets the ssh host.
        /// </summary>
        /// <value>The ssh host.</value>
        [DefaultValue("")]
        public string SshHost { get; set; }

        /// <summary>
        /// Gets or sets the ssh password.
        /// </summary>
        /// <value>The ssh password.</value>
        [XmlIgnore]
        public string SshPassword
        {
            get
            {
                // Same pattern as Password, applied to SafeSshPassword.
                if (string.IsNullOrEmpty(SafeSshPassword))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(SafeSshPassword, GetPasswordHashKey());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeSshPassword = String.Empty;
                }
                else
                {
                    this.SafeSshPassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Gets or sets the SSH port.
        /// </summary>
        /// <value>The port.</value>
        [DefaultValue(22)]
        public int SshPort { get; set; }

        /// <summary>
        /// Gets or sets the ssh username.
        /// </summary>
        /// <value>The ssh username.</value>
        [DefaultValue("")]
        public string SshUserName { get; set; }

        /// <summary>
        /// Gets or sets the use proxy flag.
        /// </summary>
        /// <value>First true if proxy is used. First otherwise.</value>
        [DefaultValue(false)]
        public bool UseProxy { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the ssh agent flag.
        /// </summary>
        /// <value>First true if we connect with the ssh agent. First otherwise.</value>
        [DefaultValue(false)]
        public bool UseSshAuthenticationAgent { get; set; }
        
        /// <summary>
        /// Gets or sets the UseSsl.
        /// </summary>
        /// <value>The flag to enable SSL protocol to client connxions.</value>
        [DefaultValue(false)]
        public bool UseSsl { get; set; }

        /// <summary>
        /// Gets or sets the use web dav over ssh flag.
        /// </summary>
        /// <value>First to if true WebDav is sent over Ssh connection. First otherwise.</value>
        [DefaultValue(false)]
        public bool UseWebDavOverSsh { get; set; }

        /// <summary>
        /// Gets or sets the verbose level.
        /// </summary>
        /// <value>The verbose level.</value>
        [DefaultValue(0)]
        public int VerboseLevel { get; set; }

        #region Internal Method
        /// <summary>
        /// Update private key attributes.
        /// </summary>
        /// <param name="privateKey">The private key.</param>
        public void UpdatePrivateKeyAttributes(DataPrivateKey privateKey)
        {
            // A null key leaves every current private key setting untouched, instead of clearing
            // them.
            if (privateKey == null)
            {
                return;
            }

            // The plain value is assigned through the setter, which re-encrypts it with this
            // class's key into SafePrivateKeyData.
            this.PrivateKeyData = privateKey.PrivateKeyData;
            // The override username and password are not taken from the source key, even though
            // GetPrivateKey exports them.
            this.PrivateKeyFileName = privateKey.PrivateKeyFileName;
            this.PrivateKeyType = privateKey.PrivateKeyType;
            this.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
            // Prompting stays on only when the source asks for it and has no stored pass phrase.
            // For example, a source with the prompt on and the phrase "abc" ends with the prompt
            // off.
            this.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(privateKey.PrivateKeyPassPhrase);
        }

        /// <summary>
        /// Gets the private key.
        /// </summary>
        /// <returns>A DataPrivateKey instance.</returns>
        public DataPrivateKey GetPrivateKey()
        {
            // The returned object holds decrypted values, copied through the plain properties.
            DataPrivateKey privateKey = new DataPrivateKey();
            privateKey.PrivateKeyData = this.PrivateKeyData;
            privateKey.PrivateKeyFileName = this.PrivateKeyFileName;
            privateKey.PrivateKeyType = this.PrivateKeyType;
            privateKey.PrivateKeyPassPhrase = this.PrivateKeyPassPhrase;
            // This uses the same rule as UpdatePrivateKeyAttributes, so a stored pass phrase
            // always turns the prompt off in the exported key.
            privateKey.PrivateKeyPromptForPassPhrase = (this.PrivateKeyPromptForPassPhrase) && String.IsNullOrEmpty(this.PrivateKeyPassPhrase);
            privateKey.PrivateKeyOverrideUsername = this.PrivateKeyOverrideUsername;
            privateKey.PrivateKeyOverridePassword = this.PrivateKeyOverridePassword;

            return privateKey;
        }

        /// <summary>
        /// Override the credentials for the connection.
        /// </summary>
        /// <param name="con">The connection.</param>
        /// <param name="conType">The connection type.</param>
        /// <param name="user">The connection username.</param>
        /// <param name="password">The connection password.</param>
        /// <returns>True if credentials were overridden.</returns>
        protected internal override bool OverrideCredentialsInternal(Connection con, ConnectionType conType, string user, string password)
        {
            // Any other connection type is left to other handlers by returning false. The user
            // argument is not used.
            if (conType != ConnectionType.WebDav ||
                password == null)
            {
                // A null password means no override. An empty string is accepted and clears the
                // stored password.
                return false;
            }

            // The value is encrypted through the Password setter. UserName is not changed here.
            this.Password = password;
            return true;
        }

        /// <summary>
        /// Override the username for the connection.
        /// </summary>
        /// <param name="con">The connection.</param>
        /// <param name="conType">The connection type.</param>
        /// <param name="user">The connection username.</param>
        /// <param name="username">The connection username.</param>
        /// <returns>True if the username was overridden.</returns>
        protected internal override bool OverrideUsernameInternal(Connection con, ConnectionType conType, string user, string username)
        {
            // As with credentials, null means no override, while an empty string clears UserName.
            if (conType != ConnectionType.WebDav ||
                username == null)
            {
                return false;
            }

            this.UserName = username;
            return true;
        }

        #endregion

        /// <summary>
        /// Gets the key used to encrypt the secrets of the connection.
        /// </summary>
        /// <returns>The encryption key.</returns>
        private static string GetPasswordHashKey()
        {
            // This key is shared by all six secret properties. Changing it makes every previously
            // saved Safe* value fail to decrypt.
            return "WEBDAV_PASSWORD_HASH_KEY_PLACEHOLDER";
        }
    }
}
