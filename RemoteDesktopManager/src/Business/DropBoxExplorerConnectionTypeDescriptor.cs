/*
 * Registers the DropBox explorer as a built-in, embeddable cloud storage connection type.
 * Credentials, the credential repository and connection overrides are turned off, and the account
 * email is exposed as the connection's parameter text.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DropBoxExplorerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {

        public DropBoxExplorerConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_DropBox, ConnectionType.DropBoxExplorer, Managers.SvgNames.DropBox)
        {
            this.ConnectionCategory = ConnectionCategory.CloudStorage;
            this.SupportConnectionOverrides = false;
            this.SupportEmbedded = true;
            this.SupportExternal = false;
            this.SupportBuiltIn = true;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
        }

        public override string GetParameter(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // Expects a non-null connection with DropBox settings, since both are dereferenced
            // without a check.
            return connection.DropBox.Email;
        }
    }
}
