/*
 * Stores a TeamViewer entry on top of BaseConnection: the partner ID, connection type, wait time,
 * a prompt flag and an encrypted password. Password encrypts into and decrypts from SafePassword
 * with a class-private key and passes empty values through. Only a TeamViewer-type parent with a
 * non-null value can supply the password.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	#region using directives

	using System;
	using System.ComponentModel;
	using Daldevel.RemoteDesktopManager;

	using Daldevel.Utils;

	#endregion

	[Serializable()]
	public class TeamViewerConnection : BaseConnection
	{
        /// <summary>
        /// SafePassword is set directly, which gives the same empty result the Password setter
        /// would. WaitTime starts at 5000 to match its DefaultValue, while ConnectionType and
        /// PromptForPassword keep their CLR defaults.
        /// </summary>
        public TeamViewerConnection()
		{
            this.ID = string.Empty;
            this.SafePassword = string.Empty;
            this.WaitTime = 5000;
		}

        [DefaultValue(TeamViewerConnectionType.RemoteControl)]
        public TeamViewerConnectionType ConnectionType { get; set; }

        [DefaultValue("")]
        public string ID { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword)) return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, PasswordEncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, PasswordEncryptionKey);
                }
            }
        }

        [DefaultValue(false)]
        public bool PromptForPassword { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(5000)]
        public int WaitTime { get; set; }

        public override void ClearPasswords()
		    {
			
	            base.ClearPasswords();
	            this.Password = string.Empty;
            }

        /// <summary>
        /// ID is the credential this type clears, while the password is left to ClearPasswords.
        /// </summary>
        public override void ClearCredentials()
            {

                base.ClearCredentials();
                this.ID = string.Empty;
            }

        /// <summary>
        /// MemberwiseClone copies field values one level deep, base class fields included.
        /// </summary>
        public TeamViewerConnection ToDeepCopy()
        {
            var connection = this.MemberwiseClone() as TeamViewerConnection;

            return connection;
        }

        protected internal override bool SetPasswordFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
    	    {
			
			    if( parentType == Daldevel.RemoteDesktopManager.ConnectionType.TeamViewer && value != null )
	            {
	                this.Password = value;
	                return true;
	            }
	            return false;
            }

        #region Encryption Salt

        private static string PasswordEncryptionKey
        {
            get
            {
                return "HAjkl4diJ8akp";
            }
        }
        #endregion
	}
}
