/*
 * Registers the Kaspersky Password Manager credential type in the password category. It supplies a
 * new Kaspersky in-memory credential object on each request and offers the entry list prompt only
 * for connections of this type that are set to always prompt with a list.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KasperskyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public KasperskyCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager, CredentialResolverConnectionType.KasperskyPasswordManager, SvgNames.Kaspersky)
        { }

        public override CredentialCategory Category => CredentialCategory.Password;

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            // The resolver and connection arguments are ignored; every call returns a fresh
            // instance.
            return new KasperskyInMemoryCredentials();
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.KasperskyPasswordManager && connection.Credentials.KasperskyAlwaysPromptWithList;
        }
    }
}
