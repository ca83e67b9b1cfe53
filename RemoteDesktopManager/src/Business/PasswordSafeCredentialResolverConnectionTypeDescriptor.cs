/*
 * Describes the Password Safe credential source: its category, the resolver that fetches the
 * credential, and whether an entry gets a dynamic value, which comes from a selection dialog.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordSafeCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PasswordSafeCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_PasswordSafe, CredentialResolverConnectionType.PasswordSafe, SvgNames.PasswordSafe) {}

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPasswordSafeResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Only Password Safe entries that prompt for the credential support a dynamic value.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordSafe && connection.Credentials.PromptForCredential;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(Connection credentials)
        {
            // Shows the entry-selection dialog for this entry's settings and returns the dynamic
            // parameter it carries.
            return Kernel.UIService.SelectPasswordSafeEntry(credentials.Credentials).CredentialDynamicParameter;
        }
    }
}
