/*
 * Describes the access-code credential type, whose resolver is created per credentials connection,
 * and adjusts the shared descriptor settings for an entry that holds only a secret.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

public class SecretCodeCredentialResolverConnectionTypeDescriptor
    : CredentialResolverConnectionTypeDescriptor
{
    public SecretCodeCredentialResolverConnectionTypeDescriptor() :
        base(BusinessResources.CredentialResolverConnectionType_AccessCode,
        RemoteDesktopManager.CredentialResolverConnectionType.SecretCode, SvgNames.AccessCode)
    {
        // Only the secret can be copied here, because copying the username and the domain is
        // turned off.
        this.SupportCopyUsername = false;
        this.SupportCopyDomain = false;
        this.IsExcludedFromFree = false;
    }

    /// <summary>
    /// Search terms let the type be found by the words "access" or "code".
    /// </summary>
    public override string[] Keywords => ["access", "code"];

    /// <summary>
    /// The password field is labelled as a secret instead of a password.
    /// </summary>
    public override string PasswordLabel => UIResources.lblSecret;

    public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
    {
        return new CredentialSecretCodeResolver(credentialsConnection);
    }
}
