/*
 * Holds an S3 storage connection's settings as an XML-serializable BaseConnection model: the
 * access key, provider, region or endpoint, service URL, bucket, local path and tree-view display
 * options. The secret key is stored only encrypted, in SafeSecretAccessKeyID. SecretAccessKeyID is
 * an XmlIgnore view over it that encrypts on set and decrypts on get with a class-private key. The
 * clear and set-from-parent overrides extend BaseConnection's credential handling, so the key ID
 * and secret can be wiped or taken from an S3-typed parent.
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
    public class S3Connection : BaseConnection
	{
        /// <summary>
        /// Seeds strings with empty values and the display flags with the values their DefaultValue
        /// attributes name. AccessKeyId, ServiceURL, ForcePathStyle and both enum properties are
        /// not assigned here and keep their CLR defaults.
        /// </summary>
        public S3Connection()
		{
            this.SecretAccessKeyID = string.Empty;
            this.EndpointName = string.Empty;
            this.ForcedBucket = string.Empty;
            this.ShowFilesInTreeView = false;
            this.LargeIconsForRoot = true;
            this.LocalPath = string.Empty;
            this.ShowLocalFiles = true;
		}

        [DefaultValue("")]
        public string AccessKeyId { get; set; }

        [DefaultValue(AmazonRegionEndpoint.Default)]
        public AmazonRegionEndpoint AmazonRegionEndpoint { get; set; }

        [DefaultValue("")]
        public string EndpointName { get; set; }

        [DefaultValue("")]
        public string ForcedBucket { get; set; }

        [DefaultValue(true)]
        public bool LargeIconsForRoot { get; set; }

        [DefaultValue("")]
        public string LocalPath { get; set; }

        [DefaultValue(S3ProviderType.AmazonAws)]
        public S3ProviderType S3Provider { get; set; }

        [DefaultValue("")]
        public string SafeSecretAccessKeyID { get; set; }

        [DefaultValue("")]
        public string ServiceURL { get; set; }

        /// <summary>
        /// Null or empty maps to empty in both directions. For example, setting "" or null stores
        /// "" in SafeSecretAccessKeyID, and reading then returns "" without calling DecryptBasic.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string SecretAccessKeyID
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeSecretAccessKeyID)) return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeSecretAccessKeyID, PasswordEncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeSecretAccessKeyID = string.Empty;
                }
                else
                {
                    this.SafeSecretAccessKeyID = Managers.EncryptionManager.EncryptBasic(value, PasswordEncryptionKey);
                }
            }
        }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

        public override void ClearCredentials()
        {
            base.ClearCredentials();

            this.AccessKeyId = string.Empty;
        }

        public override void ClearPasswords()
        {
            base.ClearPasswords();
            this.SecretAccessKeyID = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies every field value one level deep, including those declared in the
        /// base class.
        /// </summary>
        public S3Connection ToDeepCopy()
        {
            var connection = this.MemberwiseClone() as S3Connection;

            return connection;
        }

        /// <summary>
        /// Takes the secret only from an S3-typed parent with a non-null value; the result reports
        /// whether it was applied.
        /// </summary>
        protected internal override bool SetPasswordFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
    	    {
			
			    if( parentType == ConnectionType.S3 && value != null )
	            {
	                this.SecretAccessKeyID = value;
	                return true;
	            }
	            return false;
            }

        /// <summary>
        /// Same rule as for the secret: only a non-null value from an S3-typed parent becomes
        /// AccessKeyId.
        /// </summary>
        protected internal override bool SetUserNameFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value)
        {
            if (parentType == ConnectionType.S3 && value != null)
            {
                this.AccessKeyId = value;
                return true;
            }
            return false;
        }

        #region Encryption Salt

        private static string PasswordEncryptionKey
        {
            get
            {
                return "dA3s0xNpDi8=";
            }
        }
        #endregion

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool ForcePathStyle { get; set; }
	}
}
