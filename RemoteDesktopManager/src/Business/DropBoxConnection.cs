/*
 * Holds the settings of a Dropbox connection: account email, default directory, local path,
 * display and transport flags, and a user token and secret. The token and secret are serialized
 * only in encrypted form through SafeUserToken and SafeUserSecret. The plain UserToken and
 * UserSecret properties are excluded from XML and convert on each access with the key from
 * GetTdesKey. Clone makes a field-by-field copy, and SetFieldUser writes a user value into Email
 * for DropBox connections.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class DropBoxConnection : BaseConnection
    {
        /// <summary>
        /// Each starting value equals the property's DefaultValue attribute. A property that
        /// XmlSerializer leaves out because it held its default therefore reads back the same after
        /// loading.
        /// </summary>
        public DropBoxConnection()
        {
            this.Email = string.Empty;
            this.UserToken = string.Empty;
            this.UserSecret = string.Empty;
            this.DefaultDirectory = string.Empty;
            this.ShowFilesInTreeView = false;
            this.UseCurrentDropBoxSession = true;
            this.ManualAuthentication = true;
            this.UseExpect100Continue = false;
            this.ForceSsl3 = false;
            this.LocalPath = string.Empty;
            this.ShowLocalFiles = true;
		}

        [DefaultValue("")]
        public string DefaultDirectory
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Email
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

        [DefaultValue(false)]
        public bool ForceSsl3
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UseExpect100Continue
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool ManualAuthentication
        {
            get;
            set;
        }

        /// <summary>
        /// Encrypted form of UserSecret; this, not the plain value, is what gets serialized.
        /// </summary>
        [DefaultValue("")]
        public string SafeUserSecret
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SafeUserToken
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

        [DefaultValue(true)]
        public bool UseCurrentDropBoxSession
        {
            get;
            set;
        }

        [XmlIgnore]
        public string UserSecret 
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeUserSecret))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafeUserSecret, GetTdesKey());
            }
            // Empty input clears the stored secret without encrypting, and the getter returns an
            // empty stored value as empty without decrypting.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeUserSecret = string.Empty;
                }
                else
                {
                    this.SafeUserSecret = Managers.EncryptionManager.EncryptBasic(value, GetTdesKey());
                }
            }
        }

        /// <summary>
        /// Follows the same empty and encryption rules as UserSecret, keeping its encrypted form in
        /// SafeUserToken.
        /// </summary>
        [XmlIgnore]
        public string UserToken
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeUserToken))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafeUserToken, GetTdesKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeUserToken = string.Empty;
                }
                else
                {
                    this.SafeUserToken = Managers.EncryptionManager.EncryptBasic(value, GetTdesKey());
                }
            }
        }

        /// <summary>
        /// A memberwise copy is enough for the members declared here, which are all strings and
        /// booleans.
        /// </summary>
        public DropBoxConnection Clone()
        {
            DropBoxConnection clone = this.MemberwiseClone() as DropBoxConnection;

            return clone;
        }
		
        /// <summary>
        /// Accepts only DropBox connections with a non-null value. The user value is stored as
        /// Email, and fieldName is not consulted.
        /// </summary>
        protected internal override bool SetFieldUser(Connection baseConnection, ConnectionType type, string fieldName, string value)
        {
			if (type != ConnectionType.DropBox || value == null)
            {
                return false;
            }

			this.Email = value;

			return true;
        }

		/// <summary>
		/// Key for all encryption of the token and secret; values encrypted under another key would
		/// not decrypt to their original text.
		/// </summary>
		private static string GetTdesKey()
		{
			return "DROPBOX_TDES_KEY_PLACEHOLDER";
		}

	}
}
