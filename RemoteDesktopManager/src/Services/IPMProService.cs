/*
 * Reads an account name and password from a credentials entry, and lists or resolves locally
 * stored tokens.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPMProService : IService
    {
        string GetAccountName(CredentialsConnection connection);

        string GetPassword(CredentialsConnection connection);

        PMProToken[] GetAllLocalTokens();

        string ResolveLocalToken(string storedToken);
    }
}
