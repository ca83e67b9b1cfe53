namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>Hands out bearer tokens for a scope (AzureAuthenticator is the implementation).</summary>
public interface ITokenAuthenticator
{
    string GetToken(string scope, TokenAuthenticatorOptions options = null);

    bool TryGetToken(string scope, out string token, TokenAuthenticatorOptions options = null);
}
