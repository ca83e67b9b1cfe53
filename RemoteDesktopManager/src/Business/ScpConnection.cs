/*
 * Holds the settings for an SCP connection: host, port, credentials, private key, proxy, display
 * and logging, all serialized to XML. Each secret has a plain XmlIgnore property that encrypts
 * into, and decrypts from, a matching Safe string with one shared EncryptionKey, so only the Safe
 * forms are stored. The secrets are the password, proxy password, private key data, pass phrase
 * and override password. Private key settings can be copied in from, and out to, a DataPrivateKey.
 * The TrySave overrides accept a credential only for the Scp connection type.
 */
using System;
using System.ComponentModel;
using Daldevel.Utils;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public partial class ScpConnection : BaseConnection
    {
        public ScpConnection()
        {
            // These values mirror the DefaultValue attributes below. XmlSerializer omits members
            // equal to their default, and a reload then keeps whatever the constructor set, so
            // Port 22 and ProxyPort 80 must stay in step with their attributes.
            this.ProxyUrl = string.Empty;
            this.Directory = string.Empty;
            this.HomeDirectory = string.Empty;
            this.Host = string.Empty;
            this.SafePassword = string.Empty;
            this.UserName = string.Empty;
            this.OtherParams = string.Empty;

            this.SafeProxyPassword = string.Empty;
            this.ProxyHost = string.Empty;
            this.ProxyUserName = string.Empty;
            this.ProxyDomain = string.Empty;
            this.Port = 22;
            this.ProxyPort = 80;
            this.ProxyType = ProxyTunnelType.Http;
            this.ProxyAuthentication = ProxyAuthenticationType.Basic;
            this.ProxyBypassOnLocal = false;
            this.AllowCopy = true;
            this.PassiveMode = true;
            this.ClearCommandChannel = true;
            this.CertificatePath = string.Empty;
            this.PrivateKeyType = PrivateKeyType.NoKey;
            this.PrivateKeyFileName = string.Empty;
            // Goes through the encrypting setter, whose empty branch sets SafePrivateKeyData to
            // empty; PrivateKeyPassPhrase below behaves the same way.
            this.PrivateKeyData = string.Empty;
            this.PrivateKeyPassPhrase = string.Empty;
            this.PrivateKeyUsernameOverride = string.Empty;
            // Prompting for the pass phrase is on by default. InitializeFromPrivateKeyConnection
            // and ToDataPrivateKey switch it off when a pass phrase is present.
            this.PrivateKeyPromptForPassPhrase = true;
            this.LocalPath = string.Empty;
            this.ShowLocalFiles = true;
            this.LogPath = string.Empty;
            this.VerboseLevel = 0;
        }

        [DefaultValue(true)]
        public bool AllowCopy { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [DefaultValue(false)]
        public bool Anonymous { get; set; }

        [DefaultValue("")]
        public string CertificatePath { get; set; }

        [DefaultValue("")]
        public string ProxyUrl { get; set; }

        [DefaultValue(true)]
        public bool ClearCommandChannel { get; set; }

        [DefaultValue("")]
        public string Directory { get; set; }

        [DefaultValue("")]
        public string HomeDirectory { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue("")]
        public string LocalPath { get; set; }

        [DefaultValue("")]
        public string LogPath { get; set; }

        [DefaultValue(false)]
        public bool LogToFile { get; set; }

        [DefaultValue("")]
        public string OtherParams { get; set; }

        [DefaultValue(true)]
        public bool PassiveMode { get; set; }

        /// <summary>
        /// Not written to XML; the value is kept encrypted in SafePassword. An empty SafePassword
        /// reads as empty without decrypting, and assigning null or empty stores empty without
        /// encrypting.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, EncryptionKey); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                    return;
                }
                this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue(22)]
        public int Port { get; set; }

        /// <summary>
        /// Same pattern as Password, backed by SafePrivateKeyData.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyData
        {
            get { return string.IsNullOrEmpty(SafePrivateKeyData) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePrivateKeyData, EncryptionKey); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyData = string.Empty;
                    return;
                }
                this.SafePrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue("")]
        public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Backed by SafePrivateKeyOverridePassword, which the constructor does not set, so it
        /// starts null. The getter still returns empty for that null.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyOverridePassword
        {
            get
            {
                return string.IsNullOrEmpty(SafePrivateKeyOverridePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePrivateKeyOverridePassword, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyOverridePassword = string.Empty;
                    return;
                }
                this.SafePrivateKeyOverridePassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue("")]
        public string PrivateKeyOverrideUsername { get; set; }

        /// <summary>
        /// Backed by SafePrivateKeyPassPhrase. The prompt flag in both DataPrivateKey conversions
        /// depends on whether this reads as empty.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyPassPhrase
        {
            get { return string.IsNullOrEmpty(SafePrivateKeyPassPhrase) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePrivateKeyPassPhrase, EncryptionKey); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePrivateKeyPassPhrase = string.Empty;
                    return;
                }
                this.SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }

        [DefaultValue("")]
        public string PrivateKeyUsernameOverride { get; set; }

        [DefaultValue(ProxyAuthenticationType.Basic)]
        public ProxyAuthenticationType ProxyAuthentication { get; set; }

        [DefaultValue(false)]
        public bool ProxyBypassOnLocal { get; set; }

        [DefaultValue("")]
        public string ProxyDomain { get; set; }

        [DefaultValue("")]
        public string ProxyHost { get; set; }

        /// <summary>
        /// Same pattern again, backed by SafeProxyPassword, which the constructor sets to empty
        /// directly.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get { return string.IsNullOrEmpty(SafeProxyPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeProxyPassword, EncryptionKey); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeProxyPassword = string.Empty;
                    return;
                }
                this.SafeProxyPassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue(80)]
        public int ProxyPort { get; set; }

        [DefaultValue(ProxyTunnelType.Http)]
        public ProxyTunnelType ProxyType { get; set; }

        [DefaultValue("")]
        public string ProxyUserName { get; set; }

        /// <summary>
        /// Stored form of Password. XML holds this encrypted text, and the empty DefaultValue
        /// applies to it rather than to the plain value.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; }

        [DefaultValue("")]
        public string SafePrivateKeyOverridePassword { get; set; }

        [DefaultValue("")]
        public string SafePrivateKeyPassPhrase { get; set; }

        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }

        [DefaultValue(false)]
        public bool SecureTransfers { get; set; }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        [DefaultValue(false)]
        public bool ShowHiddenFiles { get; set; }

        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

        [DefaultValue(false)]
        public bool ShowLogs { get; set; }

        [DefaultValue(false)]
        public bool UseProxy { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(false)]
        public bool UseSshAuthenticationAgent { get; set; }

        [DefaultValue(0)]
        public int VerboseLevel { get; set; }

        /// <summary>
        /// Runs the base clearing first, then empties the UserName held by this type.
        /// </summary>
        public override void ClearUsername()
        {
            base.ClearUsername();
            UserName = string.Empty;
        }

        /// <summary>
        /// Goes through the Password setter, which stores an empty SafePassword without encrypting.
        /// </summary>
        public override void ClearPassword()
        {
            base.ClearPassword();
            Password = string.Empty;
        }

        /// <summary>
        /// Shallow copy. The encrypted Safe strings are copied as they are, so the clone decrypts
        /// to the same secrets with no re-encryption.
        /// </summary>
        public ScpConnection Clone()
        {
            ScpConnection clone = this.MemberwiseClone() as ScpConnection;
            return clone;
        }

        /// <summary>
        /// A null source leaves every setting unchanged. Values assigned here pass through this
        /// class's encrypting setters and are stored under EncryptionKey.
        /// </summary>
        public void InitializeFromPrivateKeyConnection(DataPrivateKey dataPrivateKey)
        {
            if (dataPrivateKey == null)
                return;

            PrivateKeyData = dataPrivateKey.PrivateKeyData;
            PrivateKeyFileName = dataPrivateKey.PrivateKeyFileName;
            PrivateKeyType = dataPrivateKey.PrivateKeyType;
            PrivateKeyPassPhrase = dataPrivateKey.PrivateKeyPassPhrase;
            // Prompting is kept only when the source asks for it and has no pass phrase. Prompt
            // true with pass phrase "x" gives false; prompt true with an empty pass phrase gives
            // true.
            PrivateKeyPromptForPassPhrase = dataPrivateKey.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(dataPrivateKey.PrivateKeyPassPhrase);
        }

        /// <summary>
        /// Builds a DataPrivateKey from the decrypted properties, applying the same prompt rule as
        /// InitializeFromPrivateKeyConnection. It also carries the override username and password.
        /// </summary>
        public DataPrivateKey ToDataPrivateKey()
        {
            return new DataPrivateKey()
            {
                PrivateKeyData = PrivateKeyData,
                PrivateKeyFileName = PrivateKeyFileName,
                PrivateKeyType = PrivateKeyType,
                PrivateKeyPassPhrase = PrivateKeyPassPhrase,
                PrivateKeyPromptForPassPhrase = PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(PrivateKeyPassPhrase),
                PrivateKeyOverrideUsername = PrivateKeyOverrideUsername,
                PrivateKeyOverridePassword = PrivateKeyOverridePassword,
            };
        }

        protected internal override bool TrySavePassword(Connection currentDsConnection, ConnectionType connectionType, string text, string password)
        {
            // Accepts only the Scp connection type with a non-null password. An empty string is
            // accepted and clears the stored password through the setter.
            if (connectionType != ConnectionType.Scp|| password == null)
            {
                return false;
            }

            Password = password;
            return true;
        }

        protected internal override bool TrySaveUsername(Connection currentDsConnection, ConnectionType connectionType, string text, string username)
        {
            // Same rule as TrySavePassword: the Scp type and a non-null username, with an empty
            // string allowed.
            if (connectionType != ConnectionType.Scp || username == null)
            {
                return false;
            }

            UserName = username;
            return true;
        }

        /// <summary>
        /// Serves as the key for all five Safe values in both directions, so saved values depend on
        /// it staying the same.
        /// </summary>
        private static string EncryptionKey
        {
            get { return "47aa6d98-ab0d-46cd-8a57-a6c5be719731"; }
        }
    }
}
