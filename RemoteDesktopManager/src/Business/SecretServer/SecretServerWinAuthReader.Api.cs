using RestSharp;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The calls of the Windows reader: the Windows-authenticated API of the same server, signed in with the
    /// Windows user's own credentials, so there is no token (Authenticate does nothing).
    /// </summary>
    public partial class SecretServerWinAuthReader
    {
        private string ApiUrl => Configuration.Host.TrimEnd('/') + BASE_URL;

        private RestClient Client => new RestClient(new RestClientOptions { UseDefaultCredentials = true, Authenticator = this.Authenticator });

        public string GetAttachment(string secretID, string fieldName) => SecretServerApi.GetAttachment(Client, ApiUrl, secretID, fieldName);

        public FolderSummary[] GetFolders() => SecretServerApi.GetFolders(Client, ApiUrl);

        public SecretModel GetRestrictedSecret(int secretID, string comment = "", string doubleLockPassword = "") =>
            SecretServerApi.GetRestrictedSecret(Client, ApiUrl, secretID, comment, doubleLockPassword);

        public SecretModel GetSecret(int secretID) => SecretServerApi.GetSecret(Client, ApiUrl, secretID, code => PromptForRestrictedParameters(secretID, code));

        public SecretSummary[] GetSecrets(SecretRequestParameters parameters = null) => SecretServerApi.GetSecrets(Client, ApiUrl, parameters);

        public void RequestApproval(int secretId, string requestComment, string startDate, string expirationDate) =>
            SecretServerApi.RequestApproval(Client, ApiUrl, secretId, requestComment, startDate, expirationDate);
    }
}
