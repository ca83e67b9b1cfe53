using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The Password Manager Pro service Kernel hands out: an entry's account and password and the local tokens, from PMProManager.
    /// </summary>
    public class PMProService : IPMProService
    {
        public string ServiceName => "PMProService";

        public string GetAccountName(CredentialsConnection connection) => PMProManager.GetAccountName(connection);

        public string GetPassword(CredentialsConnection connection) => PMProManager.GetPassword(connection);

        public PMProToken[] GetAllLocalTokens() => PMProManager.GetAllLocalTokens();

        public string ResolveLocalToken(string storedToken) => PMProManager.ResolveLocalToken(storedToken);
    }
}
