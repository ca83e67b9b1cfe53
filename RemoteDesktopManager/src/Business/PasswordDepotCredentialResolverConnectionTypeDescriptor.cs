/*
 * Registers the Password Depot credential type in the password category. It supplies a new
 * Password Depot in-memory credential object on each request and offers the entry list prompt only
 * for connections of this type that are set to always prompt with a list.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordDepotCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PasswordDepotCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_PasswordDepot, CredentialResolverConnectionType.PasswordDepot, SvgNames.PasswordDepot)
        { }

        public override CredentialCategory Category => CredentialCategory.Password;

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            // The resolver and connection arguments are ignored; every call returns a fresh
            // instance.
            return new PasswordDepotInMemoryCredentials();
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordDepot && connection.Credentials.PasswordDepotAlwaysPromptWithList;
        }
    }
}
