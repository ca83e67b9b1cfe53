/*
 * Describes the RoboForm credential resolver type: it files the type under the text-file category
 * and creates RoboFormInMemoryCredentials for it. It offers dynamic list browsing only when an
 * entry asks for it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RoboFormCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public RoboFormCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_RoboForm, CredentialResolverConnectionType.RoboForm, SvgNames.RoboForm)
        {
        }

        public override CredentialCategory Category => CredentialCategory.TextFile;

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new RoboFormInMemoryCredentials();
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // True only when the entry's credential type is RoboForm and its
            // always-prompt-with-list option is set.
            return connection.Credentials.CredentialType is CredentialResolverConnectionType.RoboForm && connection.Credentials.RoboFormAlwaysPromptWithList;
        }
    }
}
