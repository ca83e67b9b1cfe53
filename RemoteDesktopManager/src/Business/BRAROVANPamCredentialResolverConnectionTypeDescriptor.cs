using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A privileged account checked out of the password server.
    /// </summary>
    public class BRAROVANPamCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public BRAROVANPamCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_DpsPam, CredentialResolverConnectionType.DaldevelPAM, SvgNames.BRAROVANPam)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PrivilegedAccess;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialBRAROVANPamResolver(credentialsConnection);
        }
    }
}
