/*
 * Keeps a shortcut entry's host, domain, user name, source ID and password as an XML-serializable
 * BaseConnection model. The password lives only in SafePassword, encrypted with a class-private
 * key. Password is the XmlIgnore plain-text view over it and passes empty values through
 * unencrypted. The clear overrides wipe the password, or the user name and domain. The three
 * set-from-parent overrides copy the domain, user name or password only from a Shortcut-type
 * parent with a non-null value.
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
    public class ShortcutConnection : BaseConnection
	{
        /// <summary>
        /// Assigning Password "" stores an empty SafePassword, so every string property of a new
        /// instance is empty.
        /// </summary>
        public ShortcutConnection()
		{
            this.Host = string.Empty;
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
            this.SourceID = string.Empty;
		}

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Setting "" or null stores "" in SafePassword, and any other value is stored as
        /// EncryptBasic output. Reading an empty SafePassword returns "" without calling
        /// DecryptBasic.
        /// </summary>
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

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SourceID { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// MemberwiseClone copies field values one level deep, base class fields included.
        /// </summary>
        public ShortcutConnection ToDeepCopy()
        {
            var connection = this.MemberwiseClone() as ShortcutConnection;

            return connection;
        }

        public override void ClearPasswords()
		    {
			
	            base.ClearPasswords();
	            this.Password = string.Empty;
            }

        /// <summary>
        /// Clears both parts of the login identity, the user name and the domain, and leaves the
        /// password to ClearPasswords.
        /// </summary>
        public override void ClearCredentials()
            {

                base.ClearCredentials();
                this.UserName = string.Empty;
                this.Domain = string.Empty;
            }

        protected internal override bool SetDomainFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
    	    {
			
			    if( parentType == ConnectionType.Shortcut && value != null )
	            {
	                this.Domain = value;
	                return true;
	            }
	            return false;
            }

        protected internal override bool SetPasswordFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
		    {
		
                if( parentType == ConnectionType.Shortcut && value != null )
                {
                    this.Password = value;
                    return true;
                }

                return false;
            }

        protected internal override bool SetUserNameFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
		    {
		
                if( parentType == ConnectionType.Shortcut && value != null )
                {
                    this.UserName = value;
                    return true;
                }

                return false;
            }

        #region Encryption Salt

        private static string PasswordEncryptionKey
        {
            get
            {
                return "m94Fd2@jJe!d";
            }
        }
        #endregion
	}
}
