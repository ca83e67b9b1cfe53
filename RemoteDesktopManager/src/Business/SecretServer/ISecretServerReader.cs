/*
 * Contract for a REST reader of Secret Server, built on RestSharp's IAuthenticator:
 * authenticating, listing folders and secrets, and fetching a secret or an attachment by integer
 * id. It also handles restricted secrets through a comment, a double-lock password, a prompt code
 * or an approval request.
 */
using RestSharp.Authenticators;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    public interface ISecretServerReader
    {
        IAuthenticator Authenticator { get; set; }
        SecretServerConfiguration Configuration { get; set; }

        void Authenticate(bool refreshToken = false);
        string GetAttachment(string secretID, string fieldName);
        FolderSummary[] GetFolders();
        SecretModel GetRestrictedSecret(int secretID, string comment = "", string doubleLockPassword = "");
        SecretModel GetSecret(int secretID);
        SecretSummary[] GetSecrets(SecretRequestParameters parameters = null);
        SecretModel PromptForRestrictedParameters(int secretID, string code);
        void RequestApproval(int secretId, string requestComment, string startDate, string expirationDate);
    }
}
