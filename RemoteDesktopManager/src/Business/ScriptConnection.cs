/*
 * Stores settings for a script entry: a file name with arguments or an embedded script body, a
 * host, credentials and the RunAsAdministrator and Run64BitsMode flags. The embedded script is
 * kept GZip-compressed in EmbeddedScriptCompressed, with EmbeddedScript as its XmlIgnore text
 * view. The password is kept encrypted in SafePassword behind the Password view. The parent-set
 * overrides take the domain, user name and password only from a HostSessionTool parent.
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
    public class ScriptConnection : BaseConnection
	{
        public ScriptConnection()
		{
            this.Arguments = string.Empty;
            this.Host = string.Empty;
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
            this.FileName = string.Empty;
		}
        #region Properties

        [DefaultValue("")]
        public string Arguments { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// Reading decompresses EmbeddedScriptCompressed and writing replaces it with a newly
        /// compressed array, both in DotNetGZipStream mode, so the two sides must keep the same
        /// mode. Each read decompresses again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string EmbeddedScript
        {
            get
            {
                 return CompressionUtils.DecompressAsString(this.EmbeddedScriptCompressed, CompressionUtilsMode.DotNetGZipStream);
            }

            set
            {
                bool result;
                this.EmbeddedScriptCompressed = CompressionUtils.CompressString(value, 0, CompressionUtilsMode.DotNetGZipStream, out result);
            }
        }

        /// <summary>
        /// These bytes are what XmlSerializer writes for the script, since EmbeddedScript is
        /// ignored.
        /// </summary>
        public byte[] EmbeddedScriptCompressed { get; set; }


        #region Encryption Salt

        private static string PasswordEncryptionKey
        {
            get
            {
                return "0x4jFda1aR";
            }
        }
        #endregion

        [DefaultValue("")]
        public string FileName { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(false)]
        public bool IsEmbeddedScript { get; set; }

        /// <summary>
        /// Null or empty maps to an empty SafePassword without encryption, and an empty
        /// SafePassword reads back as "" without decryption. For example, Password = null stores ""
        /// and then returns "".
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

        [DefaultValue(false)]
        public bool Run64BitsMode { get; set; }

        [DefaultValue(false)]
        public bool RunAsAdministrator { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Follows XmlSerializer's XxxSpecified convention. The getter lets
        /// EmbeddedScriptCompressed be written only when it holds at least one byte. The empty
        /// setter means a value set during deserialization has no effect.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool EmbeddedScriptCompressedSpecified
        {
            get
            {
                return this.IsScriptEmbedded();
            }

            set
            {

            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MemberwiseClone copies fields one level deep, so the copy shares the original's
        /// EmbeddedScriptCompressed array. Assigning EmbeddedScript on either one swaps in a new
        /// array and leaves the other untouched.
        /// </summary>
        public ScriptConnection ToDeepCopy()
        {
            var connection = this.MemberwiseClone() as ScriptConnection;

            return connection;
        }

        /// <summary>
        /// Checks the compressed bytes, not IsEmbeddedScript; this class does not keep the two in
        /// step.
        /// </summary>
        public bool IsScriptEmbedded()
        {
            return ArrayUtils.IsNullOrEmpty(this.EmbeddedScriptCompressed)==false;
        }

        public override void ClearPasswords()
		    {
			
	            base.ClearPasswords();
	            this.Password = string.Empty;
            }

        public override void ClearCredentials()
            {

                base.ClearCredentials();
                this.UserName = string.Empty;
                this.Domain = string.Empty;
            }

        /// <summary>
        /// Domain, password and user name are each taken only from a HostSessionTool parent with a
        /// non-null value, and the result tells the caller whether it was applied.
        /// </summary>
        protected internal override bool SetDomainFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
    	    {
			
			    if( parentType == ConnectionType.HostSessionTool && value != null )
	            {
	                this.Domain = value;
	                return true;
	            }
	            return false;
            }

        protected internal override bool SetPasswordFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
		    {
		
                if( parentType == ConnectionType.HostSessionTool && value != null )
                {
                    this.Password = value;
                    return true;
                }

                return false;
            }

        protected internal override bool SetUserNameFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
		    {
		
                if( parentType == ConnectionType.HostSessionTool && value != null )
                {
                    this.UserName = value;
                    return true;
                }

                return false;
            }

        #endregion
	}
}
