/*
 * Models a ScreenConnect session entry on top of BaseConnection: host, user name, password,
 * session group, session type, selection filters, action and display-name choices. The password is
 * held only as SafePassword, produced by EncryptBasic with a class-private key, and Password is
 * the XmlIgnore plain-text view over it. ClearCredentials, ClearPasswords and
 * SetPasswordFromParent hook into BaseConnection's credential flow to wipe the user name or
 * password, or to take a password from a parent connection.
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
    public class ScreenConnectConnection : BaseConnection
	{
        /// <summary>
        /// Each assigned option gets the value its DefaultValue attribute names, and XmlSerializer
        /// omits values equal to that attribute. TrustThisDevice, UseOneTimePassword and Version
        /// are not assigned and keep their CLR defaults. Password goes through its encrypting
        /// setter, so SafePassword becomes whatever EncryptBasic returns for an empty string.
        /// </summary>
        public ScreenConnectConnection()
		{
            this.InvitationEmail = string.Empty;
            this.SessionMachineName = string.Empty;
            this.Host = string.Empty;
            this.Password = string.Empty;
            this.UserName = string.Empty;
            this.ConnectionType = ScreenConnectConnectionType.Host;
            this.SecureCode = string.Empty;
            this.SessionGroup = ScreenConnectSessionGroup.UserSessions;
            this.SessionType = ScreenConnectSessionType.Code;
            this.AutoCreateSession = false;
            this.AlwaysAskForSession = false;
            this.AlwaysAskForPassword = false;
            this.SessionNameAsFilter = false;
            this.GroupFilter = string.Empty;
            this.Action = ScreenConnectAction.AlwaysAsk;
            this.UserDisplayName = ScreenConnectUserDisplayName.Default;
		}

        [DefaultValue(ScreenConnectAction.AlwaysAsk)]
        public ScreenConnectAction Action { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForSession { get; set; }

        [DefaultValue(false)]
        public bool AutoCreateSession { get; set; }

        [DefaultValue(ScreenConnectConnectionType.Host)]
        public ScreenConnectConnectionType ConnectionType { get; set; }

        [DefaultValue("")]
        public string GroupFilter { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue("")]
        public string InvitationEmail { get; set; }

        /// <summary>
        /// Encrypts on every set and decrypts on every get, passing the value straight to
        /// EncryptBasic or DecryptBasic with no null or empty check. How empty input comes out is
        /// therefore decided by those methods.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Password
        {
            get
            {
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, PasswordEncryptionKey);
            }
            set
            {
                this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, PasswordEncryptionKey);
            }
        }

        /// <summary>
        /// This encrypted form is what goes into the XML. Assigning it directly bypasses
        /// encryption, so it must hold EncryptBasic output for Password to read back.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SecureCode { get; set; }

        [DefaultValue(ScreenConnectSessionGroup.UserSessions)]
        public ScreenConnectSessionGroup SessionGroup { get; set; }

        [DefaultValue("")]
        public string SessionMachineName { get; set; }

        [DefaultValue(false)]
        public bool SessionNameAsFilter { get; set; }

        [DefaultValue(ScreenConnectSessionType.Code)]
        public ScreenConnectSessionType SessionType { get; set; }

        [DefaultValue(false)]
        public bool TrustThisDevice { get; set; }

        [DefaultValue(false)]
        public bool UseOneTimePassword { get; set; }

        [DefaultValue(ScreenConnectUserDisplayName.Default)]
        public ScreenConnectUserDisplayName UserDisplayName { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(ScreenConnectVersion.Default)]
        public ScreenConnectVersion Version { get; set; }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            this.UserName = string.Empty;
        }

        public override void ClearPasswords()
        {
            base.ClearPasswords();
            this.Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies field values one level deep, base class fields included.
        /// </summary>
        public ScreenConnectConnection ToDeepCopy()
        {
            var connection = this.MemberwiseClone() as ScreenConnectConnection;

            return connection;
        }

        /// <summary>
        /// Accepts a parent's password only when the parent type is ConnectionType.TeamViewer and
        /// the value is non-null. It returns true when applied; otherwise Password is left
        /// unchanged and it returns false.
        /// </summary>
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
                return "jda@Af8aYXAa";
            }
        }
        #endregion
	}
}
