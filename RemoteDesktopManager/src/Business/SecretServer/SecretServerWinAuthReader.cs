/*
 * Handles the restricted-access codes Secret Server returns when a secret is read over its
 * Windows-authentication path. PromptForRestrictedParameters maps each code to a user prompt. For
 * approval-required it asks for a reason and expiry and files an approval request. For
 * comment-required it fetches the secret again with the reason, and for double-lock it fetches it
 * again with the entered password. A cancel at any prompt throws UserCancelConnectionException,
 * and an unrecognized code gives null.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Windows.Forms;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    #region INTERFACE
    public partial class SecretServerWinAuthReader : ISecretServerReader
    {
        private const string BASE_URL = "/winauthwebservices/api/v1";

        public SecretServerWinAuthReader(SecretServerConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public IAuthenticator Authenticator { get; set; }

        public SecretServerConfiguration Configuration { get; set; }

        public void Authenticate(bool refreshToken = false)
        {

        }

        public SecretModel PromptForRestrictedParameters(int secretID, string code)
        {
            // A null or empty code yields null, the same result as an unrecognized code in the
            // default branch.
            if (string.IsNullOrEmpty(code)) { return null; }


            switch (code)
            {
                case "API_SecretAccessApprovalDenied":
                    // Declining this confirmation or the following prompt aborts with the cancel
                    // exception before any request is sent.
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.ThisSecretRequiresApprovalToAccess) != DialogResult.Yes)
                    {
                        throw new UserCancelConnectionException();
                    }

                    var promptResult2 = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.ApprovalRequestComment);
                    if (promptResult2.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // Both times are formatted in the same pattern, with a literal Z suffix and a
                    // two-digit hour, so 9 AM gives "09:00:00Z".
                    RequestApproval(secretID, promptResult2.Reason, DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture), promptResult2.ExpirationDate.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
                    // Even after the approval request goes out, this branch ends in the cancel
                    // exception, so only the comment-required and double-lock branches ever return
                    // a secret.
                    throw new UserCancelConnectionException();

                case "API_ValidateSecretAccessCommentRequired":
                    var promptResult = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.CheckoutReasonComment);
                    if (promptResult.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }
                    // The comment is sent with an empty double-lock password; the double-lock
                    // branch below does the reverse.
                    return GetRestrictedSecret(secretID, promptResult.Reason, "");

                case "API_SecretAccessDoubleLock":
                    var promptResult3 = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.DoubleLockPassword);
                    if (promptResult3.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }
                    return GetRestrictedSecret(secretID, "", promptResult3.DoubleLockPassword);
                default:
                    return null;
            }
        }

     
        #endregion


    }
}
