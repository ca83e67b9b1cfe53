/*
 * Describes the Windows Vault credential type by its display name, type value, credential-manager
 * icon and OS-native category, and overrides nothing else from the base descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

public class WindowsVaultCredentialResolverConnectionTypeDescriptor
    : CredentialResolverConnectionTypeDescriptor
{
    public WindowsVaultCredentialResolverConnectionTypeDescriptor() :
        base(BusinessResources.CredentialResolverConnectionType_WindowsVault,
        RemoteDesktopManager.CredentialResolverConnectionType.WindowsVault, SvgNames.WindowsCredentialManager)
    {
    }

    public override RemoteDesktopManager.CredentialCategory Category => RemoteDesktopManager.CredentialCategory.OSNative;
}
