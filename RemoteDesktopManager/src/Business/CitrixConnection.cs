/*
 * Holds the settings for one Citrix connection as an XML-serializable object, with overrides that
 * tell the inherited web login flow which HTML control ids to fill and click. Password is marked
 * XmlIgnore, so it is not written out itself; its accessor encrypts into and decrypts from
 * SafePassword with a fixed key. ScreenSize is an enum whose numeric value indexes the two static
 * dimension tables, and the static helpers turn the result into an invariant-culture string. The
 * GetCustom* overrides accept an injected domain, user name or password only when the session type
 * is ICA or CitrixWeb.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{  
    #region CitrixConnection

    [Serializable]
    public partial class CitrixConnection : WebConnection
    {
        #region Properties

        /// <summary>
        /// XmlSerializer does not write members whose value equals their DefaultValue, so the
        /// constructor assigns these same values; otherwise an omitted element would deserialize to
        /// the CLR default, such as false for BitmapCaching instead of true.
        /// </summary>
        [DefaultValue("")]
        public string ApplicationName { get; set; }

        [DefaultValue("")]
        public string ApplicationPath { get; set; }

        [DefaultValue("")]
        public string ApplicationWorkingFolder { get; set; }

        /// <summary>
        /// The two parallel tables each have 21 entries, indexed by the numeric value of
        /// ScreenSize: index 2 gives 640 x 480 and index 4 gives 1024 x 768. Indexes 0, 1 and 20
        /// hold 0, which GetValidScreenWidth and GetValidScreenHeight treat as having no fixed
        /// size. A ScreenSize value outside 0..20 makes ScreenWidth and ScreenHeight throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly int[] ScreenHeights = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200,
                                                    1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0};
        public static readonly int[] ScreenWidths = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600,
                                                    1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0 };

        [DefaultValue(true)]
        public bool BitmapCaching { get; set; }

        [DefaultValue(CitrixType.ConfigFileName)]
        public CitrixType CitrixType { get; set; }

        [DefaultValue("")]
        public string ClientIni { get; set; }

        [DefaultValue("")]
        public string ConfigFileName { get; set; }

        [DefaultValue("")]
        public string CustomUserNameControlId { get; set; }

        [DefaultValue(CitrixColorDepth.Color24Bit)]
        public CitrixColorDepth DesiredColor { get; set; }

        [DefaultValue(true)]
        public bool DisableCtrlAltDel { get; set; }

        [DefaultValue("")]
        public string EmbeddedConfiguration { get; set; }

        [DefaultValue(true)]
        public bool EnableAudioMapping { get; set; }

        [DefaultValue(true)]
        public bool EnableCompression { get; set; }

        [DefaultValue(CitrixEncryptionStrength.Basic)]
        public CitrixEncryptionStrength EncryptionStrength { get; set; }

        [DefaultValue(null)]
        public byte[] FileData { get; set; }

        [DefaultValue("")]
        public string FileName { get; set; }

        [DefaultValue(false)]
        public bool ForceExternalApplication { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(false)]
        public bool IsCompressed { get; set; }

        /// <summary>
        /// A null or empty value is stored as an empty SafePassword and is read back as an empty
        /// string without calling the decryptor. Any other value goes through EncryptBasic and
        /// DecryptBasic using the key from GetCitrixKey.
        /// </summary>
        [XmlIgnore]
        public override string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, GetCitrixKey());
            }
            set
            {
                SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCitrixKey());
            }
        }

        /// <summary>
        /// When UsePasscode is set, the passcode field id is returned instead of the default
        /// password field id.
        /// </summary>
        public override string PasswordControlId
        {
            get
            {
                if (UsePasscode)
                    return "txtPasscode";

                return "passwd";
            }
        }

        [DefaultValue(0)]
        public int Port { get; set; }

        /// <summary>
        /// Looks up the height for the current ScreenSize; 0 means the table has no fixed size at
        /// that index.
        /// </summary>
        public int ScreenHeight { get { return ScreenHeights[(int)this.ScreenSize]; } }

        [DefaultValue(CitrixScreenSize.Default)]
        public CitrixScreenSize ScreenSize { get; set; }

        public int ScreenWidth { get { return ScreenWidths[(int)this.ScreenSize]; } }
        
        /// <summary>
        /// The getter reports true whenever UsePasscode is set, whatever was last assigned. The
        /// setter stores only the base value, so assigning false has no visible effect until
        /// UsePasscode is cleared.
        /// </summary>
        public override bool ScriptErrorsSuppressed
        {
            get
            {
                return UsePasscode || base.ScriptErrorsSuppressed;
            }
            set
            {
                base.ScriptErrorsSuppressed = value;
            }
        }

        [DefaultValue("")]
        public string ServerIni { get; set; }

        [DefaultValue(false)]
        public bool ShowDesktopToolbar { get; set; }

        /// <summary>
        /// An empty id is returned when DisableAutoSubmit is set, so no submit control is named.
        /// </summary>
        public override string SubmitControlId
        {
            get { return this.DisableAutoSubmit ? string.Empty : "btnLoginClass"; }
        }

        [DefaultValue("")]
        public string Url { get; set; }
        
        /// <summary>
        /// Has no DefaultValue attribute, so XmlSerializer always writes it.
        /// </summary>
        public bool UsePasscode { get; set; }

        /// <summary>
        /// A non-empty CustomUserNameControlId overrides the default "username" field id.
        /// </summary>
        public override string UserNameControlId
        {
            get
            {
                if (!string.IsNullOrEmpty(this.CustomUserNameControlId))
                    return this.CustomUserNameControlId;

                return "username";
                
            }
        }

        [DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Assigns every value that its DefaultValue attribute declares, so a new object and one
        /// deserialized from XML with omitted elements end up with the same values.
        /// </summary>
        public CitrixConnection()
        {
            this.DesiredColor = CitrixColorDepth.Color24Bit;
            this.ScreenSize = CitrixScreenSize.Default;
            this.EncryptionStrength = CitrixEncryptionStrength.Basic;
            // Goes through the Password setter, so SafePassword starts as an empty string rather
            // than null.
            ClearPassword();
            this.FileName = string.Empty;
            this.FileData = null;
            this.Host = string.Empty;
            this.Domain = string.Empty;
            this.UserName = string.Empty;
            this.ServerIni = string.Empty;
            this.ClientIni = string.Empty;
            this.EmbeddedConfiguration = string.Empty;
            this.Url = string.Empty;
            this.ApplicationName = string.Empty;
            this.ApplicationPath = string.Empty;
            this.ApplicationWorkingFolder = string.Empty;
            this.ConfigFileName = string.Empty;
            this.EnableCompression = true;
            this.EnableAudioMapping = true;
            this.BitmapCaching = true;
            this.DisableCtrlAltDel = true;
            this.CustomUserNameControlId = string.Empty;
        }
        #endregion 

        #region Public Members

        /// <summary>
        /// Returns the width as plain digits in the invariant culture, so the text does not depend
        /// on the current culture. For example, 1024 becomes "1024", and a size with no table entry
        /// becomes "4294967295".
        /// </summary>
        public static string ScreenWidthToString(CitrixConnection ctrxcon, CitrixScreenSize initialScreenSize)
        {
            long value = GetValidScreenWidth(ctrxcon, initialScreenSize);
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ScreenHeightToString(CitrixConnection ctrxcon, CitrixScreenSize initialScreenSize)
        {
            long value = GetValidScreenHeight(ctrxcon, initialScreenSize);
            return value.ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Runs the base clearing first, then empties user name, password and domain on this
        /// object.
        /// </summary>
        public override void ClearUserCredentials()
        {
            base.ClearUserCredentials();
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.Domain = string.Empty;
        }

        public override void ClearOnlyPasswordCredentials()
        {
            base.ClearOnlyPasswordCredentials();
            this.Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same FileData byte array as the
        /// original.
        /// </summary>
        public CitrixConnection Clone()
        {
            CitrixConnection connection = MemberwiseClone() as CitrixConnection;

            return connection;
        }

        /// <summary>
        /// Returns false, leaving Domain unchanged, for any other session type or for a null
        /// domain. An empty string is still accepted. On success it also forces DisableCtrlAltDel
        /// on, as GetCustomDomainUserName does.
        /// </summary>
        protected internal override bool GetCustomDomain(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string domain)
        {
            if (connectionType != ConnectionType.ICA && connectionType != ConnectionType.CitrixWeb)
                return false;

            if (domain == null)
                return false;
            this.Domain = domain;
            this.DisableCtrlAltDel = true;
            return true;
        }
        /// <summary>
        /// Uses the same type and null checks as GetCustomDomain. The value is encrypted through
        /// the Password setter, and DisableCtrlAltDel is not changed.
        /// </summary>
        protected internal override bool GetCustomDomainPassword(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string password)
        {
            if (connectionType != ConnectionType.ICA && connectionType != ConnectionType.CitrixWeb)
                return false;

            if (password == null)
                return false;
            this.Password = password;
            return true;
        }

        protected internal override bool GetCustomDomainUserName(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string userName)
        {
            if (connectionType != ConnectionType.ICA && connectionType != ConnectionType.CitrixWeb)
                return false;

            if (userName == null)
                return false;
            this.UserName = userName;
            this.DisableCtrlAltDel = true;
            return true;
        }
        #endregion

        #region Internals

        /// <summary>
        /// Supplies the fixed key shared by the Password getter and setter; values already in
        /// SafePassword can only be decrypted with the same key.
        /// </summary>
        private static string GetCitrixKey()
        {
            return "#1ta!ro";
        }

        /// <summary>
        /// Clears through the Password setter, so SafePassword becomes an empty string.
        /// </summary>
        private void ClearPassword()
        {
            this.Password = string.Empty;
        }

        /// <summary>
        /// Returns the table width when it is positive; otherwise it returns 0xffffffff, which fits
        /// in a long as a positive value. The initialScreenSize argument is not read.
        /// </summary>
        public static long GetValidScreenWidth(CitrixConnection ctrxcon, CitrixScreenSize initialScreenSize)
        {
            if( ctrxcon.ScreenWidth > 0)
                return ctrxcon.ScreenWidth;

            return 0xffffffff;
        }

        /// <summary>
        /// Applies the same rule as GetValidScreenWidth to the height table.
        /// </summary>
        public static long GetValidScreenHeight(CitrixConnection ctrxcon, CitrixScreenSize initialScreenSize)
        {
            if (ctrxcon.ScreenHeight > 0)
                return ctrxcon.ScreenHeight;

            return 0xffffffff;
        }

        #endregion
    }

    #endregion

}
