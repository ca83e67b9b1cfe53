/*
 * Describes the CyberArk credential-resolver type by its display name, enum value and icon, files
 * it under privileged access, and builds a CredentialCyberArkResolver for the credentials
 * connection handed to CreateResolver.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An account of a CyberArk vault.
    /// </summary>
    public class CyberArkCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public CyberArkCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_CyberArk, CredentialResolverConnectionType.CyberArk, SvgNames.CyberArk)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PrivilegedAccess;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            // Each call constructs a new resolver; none is cached or shared between connections.
            return new CredentialCyberArkResolver(credentialsConnection);
        }
    }
}
