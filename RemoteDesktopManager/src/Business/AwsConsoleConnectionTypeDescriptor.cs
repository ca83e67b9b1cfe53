/*
 * Describes a built-in web connection type whose host password is the secret access key stored on
 * the connection. It turns off connection overrides, external launch, credentials and the
 * credential repository.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AwsConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AwsConsoleConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_Aws, ConnectionType.AwsConsole, SvgNames.AwsConsole)
        {            
            this.SupportConnectionOverrides = false;       
            this.ConnectionCategory = ConnectionCategory.Web;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
            this.SupportBuiltIn = true;
            this.SupportExternal = false;
        }

        public override string[] Keywords
        {
            get { return new string[] { "ROLE", "INSTANCE" }; }
        }

        /// <summary>
        /// The secret access key is returned whatever the resolve mode is. A null connection gives
        /// an empty string instead of throwing.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Preview)
        {
            if (connection != null)
            {
                return connection.Aws.SecretAccessKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// The sub-type argument is ignored, so every sub-type of this connection type matches.
        /// </summary>
        public override bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return this.ConnectionType == connectionType;
        }
    }
}
