/*
 * Describes the CyberArk AIM credential type with its display name, type value, icon and
 * secret-management category, and creates a CyberArk AIM resolver for each credentials connection
 * it is given.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

public class CyberArkAimCredentialResolverConnectionTypeDescriptor
    : CredentialResolverConnectionTypeDescriptor
{
    public CyberArkAimCredentialResolverConnectionTypeDescriptor() :
        base(BusinessResources.CredentialResolverConnectionType_CyberArkAim,
        RemoteDesktopManager.CredentialResolverConnectionType.CyberArkAim, SvgNames.CyberArkAim)
    {
        // Copying credentials is turned off for this type, and the type is excluded from the free
        // edition.
        this.SupportCopyCredentials = false;
        this.IsExcludedFromFree = true;
    }

    public override RemoteDesktopManager.CredentialCategory Category => RemoteDesktopManager.CredentialCategory.SecretManagement;

    public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
    {
        return new CredentialCyberArkAimResolver(credentialsConnection);
    }
}
