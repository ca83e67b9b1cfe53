/*
 * Describes the Proton Pass credential type as an entry-category type, which offers list-based
 * dynamic value selection only when the entry is of this type and its always-prompt-with-list
 * option is set.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class ProtonPassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public ProtonPassCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_ProtonPass, CredentialResolverConnectionType.ProtonPass, SvgNames.ProtonPass)
        {

        }
        public override CredentialCategory Category => CredentialCategory.Entry;

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.ProtonPass && connection.Credentials.ProtonPassAlwaysPromptWithList;
        }
    }
}
