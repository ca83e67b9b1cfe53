/*
 * Holds the settings of a cloud drive entry: account ID, credentials, directory and display
 * options, macro delay, client and secret IDs and a refresh token, as serializable properties. The
 * password is kept only in SafePassword, encrypted with this class's own key.
 * SetConnectionUsername maps the user name onto LiveID. Both overrides accept only the SkyDrive
 * type.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;
using System.ComponentModel;


namespace Daldevel.RemoteDesktopManager.Business
{
    [global::System.Serializable()]
    public class SkyDriveConnection : BaseConnection
    {
        public SkyDriveConnection()
            : base()
        {
            this.LiveID = string.Empty;
            // This goes through the Password setter, which stores an empty SafePassword for an
            // empty value without calling the encryption.
            this.Password = string.Empty;
            this.DefaultDirectory = string.Empty;
            this.ShowFilesInTreeView = false;
            this.AlwaysAskForPassword = false;
            this.AutoSubmit = true;
            this.LocalPath = string.Empty;
            this.ShowLocalFiles = true;
            // This matches DefaultValue(2000), as AutoSubmit and ShowLocalFiles match their true
            // defaults, so omitted values load back the same.
            this.MacroDelay = 2000;
            this.ForBusinessClientID = string.Empty;
            this.ForBusinessSecretID = string.Empty;
            this.RefreshToken = string.Empty;
        }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool AutoAcceptAPIPermissions
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool AutoSubmit
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string DefaultDirectory
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ForBusinessClientID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ForBusinessSecretID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string LiveID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string LocalPath
        {
            get;
            set;
        }

        [DefaultValue(2000)]
        public int MacroDelay
        {
            get;
            set;
        }

        [DefaultValue(OneDriveType.Consumer)]
        public OneDriveType OneDriveType
        {
            get;
            set;
        }

        /// <summary>
        /// Only SafePassword is serialized. Null or empty maps to an empty string in both
        /// directions without calling the encryption manager.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;
                
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, _PasswordKEY);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePassword = string.Empty;
                else
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, _PasswordKEY);
            }
        }

        [DefaultValue("")]
        public string RefreshToken
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning this directly skips encryption, so it must contain EncryptBasic output made
        /// with this class's key.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool ShowLocalFiles
        {
            get;
            set;
        }

        /// <summary>
        /// This is a shallow copy, but the properties declared here are strings, ints, bools and an
        /// enum, so changes on the copy stay there.
        /// </summary>
        public SkyDriveConnection CloneConnection()
        {
            SkyDriveConnection retConnection = this.MemberwiseClone() as SkyDriveConnection;
            return retConnection;
        }

        protected override internal bool SetConnectionUsername(Connection parConnectionBase, ConnectionType parType, string parSubType, string parUsername)
        {
            // The user name is stored in LiveID. Another type or a null value returns false and
            // changes nothing, while an empty string is accepted.
            if (parType != ConnectionType.SkyDrive || parUsername == null) return false;
            this.LiveID = parUsername;
            return true;
        }

        protected override internal bool SetConnectionPassword(Connection parConnectionBase, ConnectionType parType, string parSubType, string parPassword)
        {
            // The same rule applies, and the value is stored encrypted through the Password
            // setter.
            if (parType != ConnectionType.SkyDrive || parPassword == null) return false;
            this.Password = parPassword;
            return true;
        }

        /// <summary>
        /// SafePassword is encrypted and decrypted with this key, so it must stay the same across
        /// saves and loads.
        /// </summary>
        private static string _PasswordKEY
        {
            get
            {
                return @"W$Y\9g}/?W""D+G@]2,rI$.c;dR}nL:@jW):Vu;W&Kr""BLk:vQ{`e.~""6m}P@t5!)m51|G65h?8]6""%Ro#bz,4szNN\6uH/!f/N;Fv/#[+&6""_[@{#}*^oQSP.e""lN>5";
            }
        }
    }
}
