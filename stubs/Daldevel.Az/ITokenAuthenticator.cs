// Stand-in for Daldevel.Az (the maker's Azure library, not published): the token source its clients are
// handed (the core's AzureAuthenticator implements it).
namespace Daldevel.Az;

/// <summary>Hands out bearer tokens for a scope (AzureAuthenticator is the implementation).</summary>
public interface ITokenAuthenticator
{
    string GetToken(string scope, TokenAuthenticatorOptions options = null);

    bool TryGetToken(string scope, out string token, TokenAuthenticatorOptions options = null);
}
