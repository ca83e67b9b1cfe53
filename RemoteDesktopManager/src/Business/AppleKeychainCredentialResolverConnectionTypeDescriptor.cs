/*
 * Describes the Apple Keychain credential type to the base descriptor with its display name, type
 * value and icon, and files it under OS-native credentials.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

public class AppleKeychainCredentialResolverConnectionTypeDescriptor
    : CredentialResolverConnectionTypeDescriptor
{
    public AppleKeychainCredentialResolverConnectionTypeDescriptor() :
        base(BusinessResources.CredentialResolverConnectionType_AppleKeychain,
            RemoteDesktopManager.CredentialResolverConnectionType.AppleKeychain, SvgNames.AppleKeychain)
    {
    }

    public override RemoteDesktopManager.CredentialCategory Category => RemoteDesktopManager.CredentialCategory.OSNative;

    /// <summary>
    /// Each call returns a new Keychain resolver bound to the given credentials connection.
    /// </summary>
    public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
    {
        return new CredentialAppleKeychainResolver(credentialsConnection);
    }
}
