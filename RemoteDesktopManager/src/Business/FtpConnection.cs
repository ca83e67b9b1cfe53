/*
 * Holds the settings of one file-transfer connection entry as an XML-serializable object derived
 * from BaseConnection. Each secret has a plain-text property marked XmlIgnore that encrypts into,
 * and decrypts from, a Safe-prefixed string property, and only that Safe value is written by the
 * XmlSerializer. Every value the constructor assigns agrees with that property's DefaultValue
 * attribute. Private-key settings move in and out as a DataPrivateKey. Runtime TLS and SSH objects
 * sit beside the settings, and ResetConnectionFields clears them.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class FtpConnection : BaseConnection
    {
		#region Members
		/// <summary>
		/// XmlSerializer leaves out a member whose value equals its DefaultValue, so a reloaded
		/// entry takes that member's value from this constructor. Changing a value here without
		/// changing its attribute, or the reverse, changes what a saved entry reads back as.
		/// Properties not assigned here keep their type defaults.
		/// </summary>
		public FtpConnection()
        {
            this.Directory = string.Empty;
            this.Host = string.Empty;
            // An empty SafePassword makes Password read as empty without a call to the decryptor.
            this.SafePassword = string.Empty;
            this.SessionName = string.Empty;
            this.UserName = string.Empty;
            this.OtherParams = string.Empty;
            this.Encryption = FtpEncryption.NoEncryption;
            this.SecurityType = FtpSecurityType.NoSecurity;
            this.AllowedSuite = FtpAllowedSuite.AllCiphers;
            
            this.SafeProxyPassword = string.Empty;
            this.ProxyUserName = string.Empty;
            this.ProxyDomain = string.Empty;
            this.ProxyUrl = string.Empty;
            this.Port = 21;
            this.ScpPort = 0;
            this.ProxyPort = 3128;
            this.ProxyType = FtpProxyType.Socks4;
            this.ProxyAuthentication = ProxyAuthenticationType.Basic;
            this.ProxyBypassOnLocal = false;

            this.AllowCopy = true;           
            this.PassiveMode = true;
            this.ClearCommandChannel = true;
			this.SSL = true;
			this.TLS = true;
			this.CertificatePath = string.Empty;
			this.MaxDownloadSpeed = 100;
			this.MaxUploadSpeed = 100;
			this.TransferType = FtpTransferType.Binary;
			
			
			// The private-key block starts with no key. PrivateKeyData and PrivateKeyPassPhrase go
			// through their encrypting setters, which store an empty Safe value for empty input.
			this.PrivateKeyType = PrivateKeyType.NoKey;
			this.PrivateKeyFileName = string.Empty;
			this.PrivateKeyData = string.Empty;
			this.PrivateKeyPassPhrase = string.Empty;
			this.PrivateKeyPromptForPassPhrase = true;
			this.PrivateKeyOverrideUsername = string.Empty;
			this.SafePrivateKeyOverridePassword = string.Empty;
			
			this.UseFtpOverSsh = false;
			this.FtpSshHost = string.Empty;
			this.FtpSshPort = 22;
			this.FtpSshUserName = string.Empty;
			// Goes through the FtpSshPassword setter, so this leaves SafeFtpSshPassword empty.
			this.FtpSshPassword = string.Empty;
			this.FtpSshAlwaysAskForPassword = false;
			this.LocalPath = string.Empty;
			this.ShowLocalFiles = true;
			

            // TlsParameters and SshSession hold runtime objects rather than settings; they are
            // XmlIgnore and start as null.
            this.TlsParameters = null;
            this.SshSession = null;



            this.Timeout = 30;
            this.CommandReplyLogEnabled = false;
            this.VerboseLevel = 0;
			this.LogPath = string.Empty;
			this.SshEngine = SSHEngine.Default;
		}
		#endregion

		#region Methods
		public override void ResetUsernamePasswordField()
        {
            // Runs the base reset first, then clears the UserName declared by this class.
            base.ResetUsernamePasswordField();
            this.UserName = string.Empty;
        }

        public override void ResetPasswordField()
        {
            base.ResetPasswordField();
            // Assigning an empty string through Password stores an empty SafePassword without
            // calling the encryptor.
            this.Password = string.Empty;
        }

        public FtpConnection Copy()
        {
            // MemberwiseClone makes a shallow copy, so the copy's TlsParameters and SshSession
            // point at the same objects as the source. ResetConnectionFields on either one nulls
            // only its own references.
            FtpConnection conn = (this.MemberwiseClone() as FtpConnection);
            return conn;
        }

		/// <summary>
		/// Copies a DataPrivateKey into this entry, and a null argument leaves every field as it
		/// was. Each secret goes through its encrypting setter, so the matching Safe values change
		/// too.
		/// </summary>
		public void SetPrivateKeyInformations(DataPrivateKey privateKey)
		{
			if (privateKey == null)
				return;

			this.PrivateKeyData = privateKey.PrivateKeyData;
			this.PrivateKeyFileName = privateKey.PrivateKeyFileName;
			this.PrivateKeyType = privateKey.PrivateKeyType;
			this.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
			// The prompt flag survives only when the source asks to prompt and holds no
			// passphrase. For example, flag true with passphrase "" gives true, but flag true with
			// passphrase "abc" gives false.
			this.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(privateKey.PrivateKeyPassPhrase);
			this.PrivateKeyOverrideUsername = privateKey.PrivateKeyOverrideUsername;
			this.PrivateKeyOverridePassword = privateKey.PrivateKeyOverridePassword;
		}

		/// <summary>
		/// Builds a new DataPrivateKey from the decrypted values, the reverse of
		/// SetPrivateKeyInformations. It applies the same prompt rule, so a stored passphrase
		/// always yields a false prompt flag in the result.
		/// </summary>
		public DataPrivateKey WorkingPrivateKey()
		{
			DataPrivateKey privateKey = new DataPrivateKey();
			privateKey.PrivateKeyData = this.PrivateKeyData;
			privateKey.PrivateKeyFileName = this.PrivateKeyFileName;
			privateKey.PrivateKeyType = this.PrivateKeyType;
			privateKey.PrivateKeyPassPhrase = this.PrivateKeyPassPhrase;
			privateKey.PrivateKeyPromptForPassPhrase = this.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(this.PrivateKeyPassPhrase);
			privateKey.PrivateKeyOverrideUsername = this.PrivateKeyOverrideUsername;
			privateKey.PrivateKeyOverridePassword = this.PrivateKeyOverridePassword;
			return privateKey;
		}

		/// <summary>
		/// After the base reset this override drops only the runtime SSH and TLS objects and
		/// changes no setting of its own.
		/// </summary>
		protected internal override void ResetConnectionFields()
        {
            base.ResetConnectionFields();
            this.SshSession = null;
            this.TlsParameters = null;
        }

        /// <summary>
        /// Stores the password only when the joined type is Ftp, FtpNative or Sftp and the value is
        /// not null, and returns whether it stored it. An empty string is accepted and clears
        /// SafePassword through the Password setter.
        /// </summary>
        protected internal override bool SetConnectionFieldPassword(Connection connection, ConnectionType joinedType, string joinedName, string password)
        {
            if ((joinedType == ConnectionType.Ftp ||
                joinedType == ConnectionType.FtpNative ||
                joinedType == ConnectionType.Sftp)
                && password != null)
            {
                this.Password = password;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same type and null gate as SetConnectionFieldPassword, but UserName is kept as
        /// plain text.
        /// </summary>
        protected internal override bool SetConnectionFieldUsername(Connection connection, ConnectionType joinedType, string joinedName, string username)
        {
            if ((joinedType == ConnectionType.Ftp ||
                    joinedType == ConnectionType.FtpNative ||
                    joinedType == ConnectionType.Sftp)
                    && username != null)
            {
                this.UserName = username;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every encrypted property of this class passes this key to EncryptBasic and DecryptBasic.
        /// If it changes, values saved under the old key are decrypted with the new one.
        /// </summary>
        private static string GetFtpConnectionKey16Chars()
        {
            return "FTP_KEY_PLACEHOLDER";
        }

        #endregion

        #region Properties
        [DefaultValue(FtpAllowedSuite.AllCiphers)]
        public FtpAllowedSuite AllowedSuite { get; set; }

        [DefaultValue(true)]
        public bool AllowCopy { get; set; }

        [DefaultValue(FtpApplication.Default)]
        public FtpApplication Application { get; set; }
        
		[DefaultValue(true)]
		public bool ClearCommandChannel { get; set; }

        [DefaultValue("")]
        public string Directory { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(21)]
        public int Port { get; set; }

        [DefaultValue("")]
        public string SessionName { get; set; }

        /// <summary>
        /// XmlIgnore with no Safe counterpart, so this value lives only in memory and is not saved
        /// with the entry.
        /// </summary>
        [XmlIgnore]
        public string SessionPassword { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Plain-text view of SafePassword: reading decrypts and writing encrypts. Null or empty
        /// maps to empty in both directions without calling EncryptionManager, and only the
        /// encrypted form is saved.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, FtpConnection.GetFtpConnectionKey16Chars());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePassword = string.Empty;
                else
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
            }
        }

        /// <summary>
        /// Serialized encrypted form. Assigning it directly bypasses encryption, so it has to hold
        /// text produced by EncryptBasic with this class's key for Password to read back.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string OtherParams { get; set; }

        [DefaultValue(true)]
        public bool PassiveMode { get; set; }

        [DefaultValue(0)] 
        public int ScpPort { get; set; }


        [DefaultValue(false)]
        public bool CommandReplyLogEnabled { get; set; }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        [DefaultValue(false)]
        public bool ShowHiddenFiles { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }
        
        [DefaultValue(false)]
        public bool Anonymous { get; set; }

        [DefaultValue(false)]
        public bool ModeZ { get; set; }

        [DefaultValue(false)]
        public bool SecureTransfers { get; set; }
        
        [DefaultValue(FtpEncryption.NoEncryption)]
        public FtpEncryption Encryption { get; set; }

        [DefaultValue(FtpSecurityType.NoSecurity)]
        public FtpSecurityType SecurityType { get; set; }

        [DefaultValue(false)]
        public bool UseLargeBuffers { get; set; }

        [DefaultValue(true)] 
        public bool SSL { get; set; }

        [DefaultValue(true)] 
        public bool TLS { get; set; }

        [DefaultValue("")] 
        public string CertificatePath { get; set; }

        [DefaultValue(100)]
        public int MaxDownloadSpeed { get; set; }

        [DefaultValue(100)]
        public int MaxUploadSpeed { get; set; }

        [DefaultValue(FtpTransferType.Binary)]
        public FtpTransferType TransferType { get; set; }

        [DefaultValue(FtpProtocol.Ftp)]
        public FtpProtocol Protocol { get; set; }

        [DefaultValue(30)]
        public int Timeout { get; set; }

        /// <summary>
        /// Runtime object kept out of XML; ResetConnectionFields sets it back to null.
        /// </summary>
        [XmlIgnore] 
        public object TlsParameters { get; set; }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }

		[DefaultValue("")]
		public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Same encrypt-on-set and decrypt-on-get rule as Password, backed by SafePrivateKeyData.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyData
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePrivateKeyData))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePrivateKeyData, FtpConnection.GetFtpConnectionKey16Chars());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePrivateKeyData = string.Empty;
                else
                    this.SafePrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
            }
        }

        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; }

		#region Property Password
		/// <summary>
		/// Same rule as Password, backed by SafePrivateKeyPassPhrase. A non-empty value forces the
		/// prompt flag to false in SetPrivateKeyInformations and WorkingPrivateKey.
		/// </summary>
		[XmlIgnore]
		public string PrivateKeyPassPhrase
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePrivateKeyPassPhrase))
					return string.Empty;

				return Managers.EncryptionManager.DecryptBasic(this.SafePrivateKeyPassPhrase, FtpConnection.GetFtpConnectionKey16Chars());
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					this.SafePrivateKeyPassPhrase = string.Empty;
				else
					this.SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
			}
		}

		[DefaultValue("")]
		public string SafePrivateKeyPassPhrase { get; set; }
		#endregion

		[DefaultValue(true)]
		public bool PrivateKeyPromptForPassPhrase { get; set; }

		[DefaultValue("")]
		public string PrivateKeyOverrideUsername { get; set; }

		#region Property Override Password
		/// <summary>
		/// Same rule as Password, backed by SafePrivateKeyOverridePassword.
		/// </summary>
		[XmlIgnore]
		public string PrivateKeyOverridePassword
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafePrivateKeyOverridePassword))
					return string.Empty;

				return Managers.EncryptionManager.DecryptBasic(this.SafePrivateKeyOverridePassword, FtpConnection.GetFtpConnectionKey16Chars());
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					this.SafePrivateKeyOverridePassword = string.Empty;
				else
					this.SafePrivateKeyOverridePassword = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
			}
		}

		[DefaultValue("")]
		public string SafePrivateKeyOverridePassword { get; set; }
		#endregion

		#region Ssh
		[DefaultValue(false)]
        public bool UseSshAuthenticationAgent { get; set; }

        /// <summary>
        /// Same rule as Password, backed by SafeFtpSshPassword, which is declared below and is the
        /// value actually saved.
        /// </summary>
        [XmlIgnore]
        public string FtpSshPassword
		{
			get
			{
				if (string.IsNullOrEmpty(this.SafeFtpSshPassword))
					return string.Empty;

				return Managers.EncryptionManager.DecryptBasic(this.SafeFtpSshPassword, FtpConnection.GetFtpConnectionKey16Chars());
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					this.SafeFtpSshPassword = string.Empty;
				else
					this.SafeFtpSshPassword = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
			}
		}

        [DefaultValue(false)] 
        public bool UseFtpOverSsh { get; set; }

        [DefaultValue("")] 
        public string FtpSshHost { get; set; }

        [DefaultValue(22)] 
        public int FtpSshPort { get; set; }

        [DefaultValue("")] 
        public string FtpSshUserName { get; set; }

        [DefaultValue("")] 
        public string SafeFtpSshPassword { get; set; }

        [DefaultValue(false)] 
        public bool FtpSshAlwaysAskForPassword { get; set; }
        #endregion

        [DefaultValue("")]
        public string LocalPath { get; set; }

        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

		/// <summary>
		/// Runtime object kept out of XML and cleared by ResetConnectionFields; Copy leaves it
		/// shared between the source and the copy.
		/// </summary>
		[XmlIgnore] 
        public object SshSession { get; set; }

        [DefaultValue(SSHEngine.Default)]
        public SSHEngine SshEngine { get; set; }
		#endregion

		#region Proxy

		[DefaultValue(false)]
        public bool UseProxy { get; set; }

        [DefaultValue(FtpProxyType.Socks4)]
        public FtpProxyType ProxyType { get; set; }

        [DefaultValue("")]
        public string ProxyUrl { get; set; }

        [DefaultValue(3128)]
        public int ProxyPort { get; set; }

        [DefaultValue(ProxyAuthenticationType.Basic)]
        public ProxyAuthenticationType ProxyAuthentication { get; set; }

        [DefaultValue("")]
        public string ProxyUserName { get; set; }

        [DefaultValue("")]
        public string ProxyDomain { get; set; }

        /// <summary>
        /// Same rule as Password, backed by SafeProxyPassword.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeProxyPassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeProxyPassword, FtpConnection.GetFtpConnectionKey16Chars());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafeProxyPassword = string.Empty;
                else
                    this.SafeProxyPassword = Managers.EncryptionManager.EncryptBasic(value, FtpConnection.GetFtpConnectionKey16Chars());
            }
        }

        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }

        [DefaultValue(false)]
        public bool ProxyBypassOnLocal { get; set; }

        #endregion

        #region Log

        [DefaultValue(0)]
        public int VerboseLevel { get; set; }

        [DefaultValue(FtpLoggingLevel.Info)] 
        public FtpLoggingLevel LoggingLevel { get; set; }

        [DefaultValue(false)]
        public bool LogToFile { get; set; }

        [DefaultValue("")]
        public string LogPath { get; set; }

        #endregion
    }
}
