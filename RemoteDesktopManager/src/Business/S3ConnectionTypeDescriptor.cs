/*
 * Describes the S3 connection type as an embeddable, built-in cloud storage type that supports
 * credentials, a credential repository and session recording. It maps the generic user name onto
 * the S3 access key ID and the generic password onto the secret access key.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class S3ConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public S3ConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_S3, ConnectionType.S3, Managers.SvgNames.S3)
        {
            this.ConnectionCategory = ConnectionCategory.CloudStorage;
            this.SupportEmbedded = true;
            this.SupportExternal = false;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = false;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.SupportSessionRecording = true;
        }

        public override string DefaultOS
        {
            get
            {
                // The default OS is the literal string "None", not null.
                return "None";
            }
        }

        public override string[] Keywords
        {
            get
            {
                return new string[] { "AMAZON", "CLOUD" };
            }
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ResolveWithDescriptor)
        {
            if (connection == null)
            {
                // A null connection yields null instead of throwing, but a null S3 object is not
                // checked.
                return null;
            }
            return connection.S3.SecretAccessKeyID;
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.S3.AccessKeyId;
        }

        public override string GetParameter(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // Shows the access key ID, the same value GetHostUserName returns, but without that
            // method's null check.
            return connection.S3.AccessKeyId;
        }


    }
}
