/*
 * Holds the settings of one Google Cloud connection in an XML-serializable object: general
 * options, proxy settings and four secrets kept only in encrypted form. Each secret pairs an
 * XmlIgnore'd plain property with a Safe-prefixed property. The plain property encrypts on set and
 * decrypts on get, and the Safe-prefixed one holds the ciphertext and is what gets written to XML.
 * CleanPasswords wipes the user name and every stored secret, ShallowCopy clones the object, and
 * FromConnectionXml takes a user name from raw text when the type is GoogleCloud.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class GoogleCloudConnection : BaseConnection
    {
        /// <summary>
        /// Static, so one value is shared by every instance. XmlSerializer writes only public
        /// instance members, so neither this nor ClientSecret is saved with a connection.
        /// </summary>
        public static string ClientID;
        public static string ClientSecret;

        /// <summary>
        /// Sets the listed properties to the values their DefaultValue attributes name.
        /// XmlSerializer omits values equal to the default on write and does not assign missing
        /// elements on read, so an omitted element comes back as the value set here. Booleans not
        /// listed, such as Anonymous, start at false.
        /// </summary>
        public GoogleCloudConnection()
        {
            Directory = string.Empty;
            HomeDirectory = string.Empty;
            UserName = string.Empty;
            SafePassword = string.Empty;
            SafeProxyPassword = string.Empty;
            ProxyHost = string.Empty;
            ProxyUserName = string.Empty;
            ProxyDomain = string.Empty;
            ProxyPort = 0;
            ProxyType = ProxyTunnelType.Http;
            ProxyAuthentication = ProxyAuthenticationType.Basic;
            ProxyBypassOnLocal = false;
            AllowCopy = true;
            ClearCommandChannel = true;
            CertificatePath = string.Empty;
            FirstSave = true;
            AutoSubmit = true;
            LocalPath = string.Empty;
            ShowLocalFiles = true;
            CommandReplyLogEnabled = false;
            VerboseLevel = 0;
            LogPath = string.Empty;
            SafeRefreshToken = string.Empty;
            SafeRefreshTokenAndroid = string.Empty;
        }
        [DefaultValue(true)]
        public bool AllowCopy { get; set; }
        [DefaultValue(false)]
        public bool Anonymous { get; set; }
        [DefaultValue(true)]
        public bool AutoSubmit { get; set; }
        [DefaultValue("")]
        public string CertificatePath { get; set; }
        [DefaultValue(true)]
        public bool ClearCommandChannel { get; set; }
        [DefaultValue(false)]
        public bool CommandReplyLogEnabled { get; set; }
        [DefaultValue("")]
        public string Directory { get; set; }
        [DefaultValue(true)]
        public bool FirstSave { get; set; }
        [DefaultValue("")]
        public string HomeDirectory { get; set; }
        [DefaultValue("")]
        public string LocalPath { get; set; }
        [DefaultValue("")]
        public string LogPath { get; set; }
        [DefaultValue(false)]
        public bool LogToFile { get; set; }
        /// <summary>
        /// Not serialized itself; SafePassword carries the stored form. Empty or null storage reads
        /// as an empty string without calling DecryptBasic, and an empty or null value is stored as
        /// an empty string without calling EncryptBasic. All four secret properties pass the same
        /// second argument to both calls.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, "UILabel.ElasticPassword");
            }
            set
            {
                this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, "UILabel.ElasticPassword");
            }
        }
        [DefaultValue(ProxyAuthenticationType.Basic)]
        public ProxyAuthenticationType ProxyAuthentication { get; set; }
        [DefaultValue(false)]
        public bool ProxyBypassOnLocal { get; set; }
        [DefaultValue("")]
        public string ProxyCredentialConnectionID { get; set; }
        [DefaultValue("")]
        public string ProxyDomain { get; set; }
        [DefaultValue("")]
        public string ProxyHost { get; set; }
        /// <summary>
        /// Same encrypt-on-set, decrypt-on-get pairing as Password, backed by SafeProxyPassword.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get
            {
				return string.IsNullOrEmpty(SafeProxyPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeProxyPassword, "UILabel.ElasticPassword");
            }
            set
            {
                this.SafeProxyPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, "UILabel.ElasticPassword");
            }
        }
        [DefaultValue(0)]
        public int ProxyPort { get; set; }
        [DefaultValue(ProxyTunnelType.Http)]
        public ProxyTunnelType ProxyType { get; set; }
        [DefaultValue(false)]
        public bool ProxyUseCredentialRepository { get; set; }
        [DefaultValue("")]
        public string ProxyUserName { get; set; }
        /// <summary>
        /// Backed by SafeRefreshToken; empty input and empty storage both map to an empty string.
        /// </summary>
        [XmlIgnore]
        public string RefreshToken
        {
            get
            {
                return string.IsNullOrEmpty(SafeRefreshToken) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeRefreshToken, "UILabel.ElasticPassword");
            }
            set
            {
                this.SafeRefreshToken = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, "UILabel.ElasticPassword");
            }
        }
        /// <summary>
        /// Backed by SafeRefreshTokenAndroid, a ciphertext kept apart from RefreshToken's.
        /// </summary>
        [XmlIgnore]
        public string RefreshTokenAndroid
        {
            get
            {
                return string.IsNullOrEmpty(SafeRefreshTokenAndroid) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeRefreshTokenAndroid, "UILabel.ElasticPassword");
            }
            set
            {
                this.SafeRefreshTokenAndroid = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, "UILabel.ElasticPassword");
            }
        }

        /// <summary>
        /// Holds the ciphertext written by the Password setter and is the form saved to XML.
        /// Assigning it directly skips encryption, so Password reads back correctly only if the
        /// text came from EncryptBasic.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }
        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }
        [DefaultValue("")]
        public string SafeRefreshToken { get; set; }
        [DefaultValue("")]
        public string SafeRefreshTokenAndroid { get; set; }
        [DefaultValue(false)]
        public bool SecureTransfers { get; set; }
        [DefaultValue(false)]
        public bool SharedWithMe { get; set; }
        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }
        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }
        [DefaultValue(false)]
        public bool UseCredentialRepository { get; set; }
        [DefaultValue(false)]
        public bool UseMyAccountSettings { get; set; }
        [DefaultValue(false)]
        public bool UseProxy { get; set; }
        [DefaultValue("")]
        public string UserName { get; set; }
        [DefaultValue(0)]
        public int VerboseLevel { get; set; }
        /// <summary>
        /// Base cleanup runs first, then the user name and all four encrypted fields are emptied.
        /// Password, ProxyPassword and both refresh token properties then read as empty strings,
        /// because their getters return early on empty storage.
        /// </summary>
        public override void CleanPasswords()
        {
            base.CleanPasswords();
            UserName = string.Empty;
            SafeRefreshToken = string.Empty;
            SafePassword = string.Empty;
            SafeProxyPassword = string.Empty;
            SafeRefreshTokenAndroid = string.Empty;
        }
        /// <summary>
        /// MemberwiseClone is shallow. The strings, numbers and enums here can be reassigned on the
        /// copy without affecting the original, but any reference-type field, including those of
        /// BaseConnection, is shared.
        /// </summary>
        public GoogleCloudConnection ShallowCopy()
        {
            GoogleCloudConnection connection = (GoogleCloudConnection)this.MemberwiseClone();
            return connection;
        }
        /// <summary>
        /// Only type GoogleCloud with non-null text is accepted: the whole string, unparsed,
        /// becomes UserName and true is returned, and an empty string counts as accepted. Any other
        /// type, or null text, returns false and changes nothing.
        /// </summary>
        protected internal override bool FromConnectionXml(Connection connection, ConnectionType connectionType, string version, string connectionXml)
        {
            if (connectionType == ConnectionType.GoogleCloud && connectionXml != null)
            {
                this.UserName = connectionXml;
                return true;
            }
            return false;
        }
    }
}
