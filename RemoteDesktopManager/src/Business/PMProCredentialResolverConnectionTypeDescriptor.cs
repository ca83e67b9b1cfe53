/*
 * Lets a user pick a PMPro resource and account as a dynamic credential value, after first getting
 * an access token for the workstation. GetCredentialDynamicParameterBrowseResult copies the
 * credentials with Clone and passes the copy to ResolveLocalAuthToken. That method finds a token
 * and stores it on the copy. Only when that succeeds does it open the entry selection dialog. The
 * chosen resource and account are turned into a value and description pair. BrowseDynamicValue
 * hands off to this path.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PMProCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public static readonly string ApplicationName = "Password Manager Pro";

        public PMProCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_PMPro, CredentialResolverConnectionType.PMPro, SvgNames.PMPro)
        {
        }

        public override CredentialCategory Category { get { return CredentialCategory.SharingTool; } }

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            return GetCredentialDynamicParameterBrowseResult(credentials);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPMProResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // True only for PMPro credentials that either prompt each time or have both the
            // resource ID and the account ID empty. With a resource ID of "12" and no prompt, the
            // method returns false.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PMPro && (connection.Credentials.PromptForCredential || (string.IsNullOrEmpty(connection.Credentials.PMProResourceID) && string.IsNullOrEmpty(connection.Credentials.PMProAccountID)));
        }

        /// <summary>
        /// Returns false when no token can be found. The error message is shown only when the final
        /// token is null. The no-tokens and cancelled-selection cases return without any message.
        /// </summary>
        private static bool ResolveLocalAuthToken(CredentialsConnection connection)
        {
            string token;
            // Stored local tokens are used only for a Local host source when the policy does not
            // disable My Account settings. Any other case resolves the token already on the
            // connection.
            if (connection.HostCredentialSource == CredentialHostResolvingSource.Local && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                PMProToken[] tokens = PMProManager.GetAllLocalTokens();

                // A single stored token is used with no prompt. Several tokens make the user
                // choose one. Zero tokens end the method.
                if (tokens.Length == 1)
                {
                    token = tokens[0].Token;
                }
                else
                {
                    if (tokens.Length > 1)
                    {
                        // A null result means the user closed the account selection without
                        // choosing, so the method reports failure.
                        PMProToken? pmProToken = GetProToken();

                        if (pmProToken == null)
                        {
                            return false;
                        }

                        token = pmProToken.Token;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                token = PMProManager.ResolveLocalToken(connection.PMProAuthToken);
            }

            if (token == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAccesTokenIsMissingForThisWorkstation);
                return false;
            }

            // The token is written onto the object passed in. From
            // GetCredentialDynamicParameterBrowseResult, that object is the result of Clone, and
            // the dialog that follows reads it.
            connection.PMProAuthToken = token;

            return true;
        }

        public static PMProToken? GetProToken()
        {
            return Kernel.UIService.ShowSelectPMProAccount();
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(Connection credentials)
        {
            // Resolving the token writes to the credentials object, so it runs on the result of
            // Clone, not on credentials.Credentials itself.
            CredentialsConnection clonedCredentialsConnectionCredentials = credentials.Credentials.Clone();

            if (ResolveLocalAuthToken(clonedCredentialsConnectionCredentials))
            {
                ISelectPMProEntry dialogSelectPMProEntry = Kernel.UIService.ShowSelectPMProEntry(clonedCredentialsConnectionCredentials);

                if (!dialogSelectPMProEntry.Canceled)
                {
                    // The value joins the IDs with a dot and the description joins the names with
                    // a space. Resource 12 and account 34 give "12.34".
                    return new CredentialDynamicParameterBrowseResult(true, dialogSelectPMProEntry.ResourceID + "." + dialogSelectPMProEntry.AccountID, dialogSelectPMProEntry.ResourceName + " " + dialogSelectPMProEntry.AccountName);
                }
            }

            // Reached when no token was found or the dialog was cancelled.
            return new CredentialDynamicParameterBrowseResult(false);
        }
    }
}
