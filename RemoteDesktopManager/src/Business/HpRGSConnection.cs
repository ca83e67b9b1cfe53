/*
 * Describes an HP RGS remote session: target server and port, credentials, display, audio, USB and
 * clipboard options, timeouts, and extra properties kept as free text. The constructor fills in
 * the same values that the [DefaultValue] attributes declare, so a fresh object serializes without
 * those members. The password is stored in EncryptedPassword and reached through Password, which
 * encrypts and decrypts with a per-class salt. UserNameFull and Properties derive values from the
 * stored fields: a domain-qualified user name, and key/value pairs parsed from OtherProperties.
 * The _set overrides change credentials only for the HpRgs type.
 */
using System;
using System.Collections.Generic;
using Daldevel.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class HpRGSConnection : BaseConnection
    {
        /// <summary>
        /// The Password setter here has no empty-value shortcut, so after construction
        /// EncryptedPassword holds whatever EncryptBasic returns for an empty string.
        /// </summary>
        public HpRGSConnection()
        {

            OtherProperties = string.Empty;
            Server = string.Empty;
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            Port = 42966;

            EmbeddedConfiguration = string.Empty;
            ConfigFileName = string.Empty;           

            MatchDisplayResolution = true;
            MatchDisplayLayout = true;
            Stereo = true;
            AudioQuality = HpRGSAudio.Medium;
            EnableClipboard = true;
            EnableUSB = true;
            EnableMic = true;
            EnableAudio = true;
            IsMenuBar = true;
            IsAutoMenubarEnabled = true;
            TimeoutWarning = 10000;
            TimeoutDialog = 20000;
            TimeoutError = 30000;
        }
        
        [DefaultValue(HpRGSAudio.Medium)]
        public HpRGSAudio AudioQuality { get; set; }

        public string UserNameFull
        {
            get
            {
                if (string.IsNullOrEmpty(UserName)) return UserName;

                string username = UserName;
                if (!username.Contains("\\"))
                {
                    if (!string.IsNullOrEmpty(Domain))
                    {
                        username = StringUtils.EnsureTraillingSlash(Domain) + username;
                    }
                }
                return username;
            }
        }

        [DefaultValue("")]
        public string ConfigFileName { get; set; }

        [DefaultValue("")]
        public string EmbeddedConfiguration { get; set; }

        [DefaultValue(true)]
        public bool EnableAudio { get; set; }

        [DefaultValue(true)]
        public bool EnableClipboard { get; set; }

        [DefaultValue(true)]
        public bool EnableMic { get; set; }

        [DefaultValue(true)]
        public bool EnableUSB { get; set; }

        [DefaultValue("")]
        public string EncryptedPassword { get; set; }

        [DefaultValue(false)]
        public bool ForceExternalApplication { get; set; }

        [DefaultValue(false)]
        public bool IsBordersEnabled { get; set; }

        [DefaultValue(true)]
        public bool IsMenuBar { get; set; }

        [DefaultValue(true)]
        public bool MatchDisplayLayout { get; set; }

        [DefaultValue(true)]
        public bool MatchDisplayResolution { get; set; }

        [DefaultValue("")]
        public string OtherProperties { get; set; }

        /// <summary>
        /// Every get and set goes through DecryptBasic or EncryptBasic with no check for an empty
        /// value. Only EncryptedPassword is serialized.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return Managers.EncryptionManager.DecryptBasic(EncryptedPassword, salt()); }
            set { EncryptedPassword = Managers.EncryptionManager.EncryptBasic(value, salt()); }
        }

        [DefaultValue(42966)]
        public int Port { get; set; }

        /// <summary>
        /// The result is rebuilt from OtherProperties on every read, and there is no setter.
        /// </summary>
        public KeyValuePair<string, string>[] Properties
        {
            get
            {
                List<KeyValuePair<string, string>> lstProperties = new List<KeyValuePair<string, string>>();

                // A null or empty OtherProperties yields an empty array.
                if (!string.IsNullOrEmpty(OtherProperties))
                {
                    //  We first replace the white space since we use a white space as a delimiter. 
                    //  Also, to support older version, we used to define newline as \r to identify each properties.  You need to do this in this order!!!
                    string properties = OtherProperties.Replace("\r\n", " ").Replace("\r", " ");

                    //  We now split all properties into an array
                    string[] arrProperties = properties.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    //After the split, we have to split each properties into their name and values
                    foreach (string property in arrProperties)
                    {
                        // Example: "a=1\r\nb=2 c x=y=z" becomes the tokens a=1, b=2, c and x=y=z.
                        // The token c is skipped here because it has no =, and x=y=z splits into
                        // three parts and fails the length check, leaving (a,1) and (b,2). A lone
                        // \n is not a delimiter, and spaces around = break a pair into tokens that
                        // are all dropped.
                        if (string.IsNullOrEmpty(property) || !property.Contains("="))
                            continue;

                        // RemoveEmptyEntries means "=v" or "k=" gives a single part, so only
                        // tokens with text on both sides of exactly one = survive.
                        string[] arrProp = property.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrProp.Length == 2)
                        {
                            lstProperties.Add(new KeyValuePair<string, string>(arrProp[0].Trim(), arrProp[1].Trim()));
                        }
                    }
                }

                return lstProperties.ToArray();
            }
        }

        [DefaultValue("")]
        public string Server { get; set; }

        [DefaultValue(false)]
        public bool ShowLoginDialog { get; set; }

        [DefaultValue(false)]
        public bool ShowSplashScreen { get; set; }

        [DefaultValue(true)]
        public bool Stereo { get; set; }

        [DefaultValue(20000)]
        public int TimeoutDialog { get; set; }

        [DefaultValue(30000)]
        public int TimeoutError { get; set; }

        [DefaultValue(10000)]
        public int TimeoutWarning { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }
        [DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The members added in this class are strings,
        /// enums, ints and bools, so nothing else is duplicated here.
        /// </summary>
        public HpRGSConnection Clone()
        {
            HpRGSConnection clone = MemberwiseClone() as HpRGSConnection;
            return clone;
        }

        public override void ClearPasswordOnPolicy()
        {
            base.ClearPasswordOnPolicy();
            Password = string.Empty;
        }

        /// <summary>
        /// This clears Password as well as UserName and Domain, so the user-name policy alone also
        /// drops the stored password for this type.
        /// </summary>
        public override void ClearUserNameOnPolicy()
        {
            base.ClearUserNameOnPolicy();
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// It returns false for any type other than HpRgs or for a null newPassword; otherwise it
        /// stores the value through the encrypting Password setter.
        /// </summary>
        protected internal override bool _setPassword(Connection connection, ConnectionType type, string password, string newPassword)
        {
            if (type != ConnectionType.HpRgs || newPassword == null)
                return false;
            Password = newPassword;
            return true;
        }

        protected internal override bool _setUserName(Connection connection, ConnectionType type, string password, string userName)
        {
            if (type != ConnectionType.HpRgs || userName == null)
                return false;
            UserName = userName;
            return true;
        }

        /// <summary>
        /// It applies the same type and null rule to the domain. An empty string is accepted and
        /// clears Domain, which also changes what UserNameFull returns.
        /// </summary>
        protected internal override bool _setDomain(Connection connection, ConnectionType type, string imageId, string domain)
        {
            if (type != ConnectionType.HpRgs || domain == null)
                return false;
            Domain = domain;
            return true;
        }

        /// <summary>
        /// This salt is used for both directions of Password, so EncryptedPassword values written
        /// here are read back with the same salt.
        /// </summary>
        private static readonly System.Security.SecureString _p76 = StringUtils.ToSecureString("76");

        private static string salt() { return StringUtils.UnSecureStringToString(_p76); }
        [DefaultValue(true)]
        public bool IsAutoMenubarEnabled { get; set; }
    }
}
