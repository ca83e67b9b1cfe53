/*
 * Describes the Psono credential type as a password manager and decides when its entries offer a
 * dynamic value.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PsonoCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PsonoCredentialResolverConnectionTypeDescriptor()
       : base(BusinessResources.CredentialResolverConnectionType_PsonoPasswordManager, CredentialResolverConnectionType.PsonoPasswordManager, SvgNames.Psono)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        /// <summary>
        /// Offered only for a Psono credential set to always prompt with the list; otherwise no
        /// picker appears.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PsonoPasswordManager && connection.Credentials.PsonoAlwaysPromptWithList;
        }
    }
}
