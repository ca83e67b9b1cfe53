/*
 * Connects to a Secret Server web service for one credentials connection and reads secrets from
 * it. The constructor builds the service proxy and makes up to three logins through
 * PasswordSecretServerResolver, then keeps the resulting authentication result in serverToken.
 * Every reader method first checks that the proxy exists and that the token carries no errors, and
 * only then calls the service with that token. GetCredentials is the main path: it settles
 * check-out conflicts and required comments, then maps secret fields to username, domain, password
 * and private key using the connection's configured field names or fixed fallback names. The other
 * getters each issue a fresh search or legacy fetch per call, and Dispose releases the proxy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SSWebService90;
using Daldevel.Utils;

using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// When the constructor returns early, service or serverToken stays null, and every reader then
    /// returns its empty value (null, empty string, false or an empty array) instead of calling the
    /// server.
    /// </summary>
    public class SecretServerWebReader90 : ISecretServerAdapter, IDisposable
    {
        private readonly CredentialsConnection credentialConnection;
        private readonly SecretServerCredential loginCredential;
        private readonly SSWebService90.SSWebService service;
        /// <summary>
        /// Set only by GetCredentialError; null, or a result whose Errors is non-empty, means not
        /// connected.
        /// </summary>
        private SecretServerAuthenticateResult serverToken;

        public SecretServerWebReader90(CredentialsConnection credentialConnection)
        {
            this.credentialConnection = credentialConnection;

            // The lower-cased copy is used only for the host check below; the original string is
            // what gets validated and assigned to the proxy.
            var serverUrl = (credentialConnection.SecretServerWebUrl ?? string.Empty).ToLower();
            // For URLs containing this host, neither the proxy nor a token is created, so
            // IsConnected is false and no log entry is written.
            if (serverUrl.Contains("cs.sysaza.com"))
            {
                this.serverToken = null;
                return;
            }
            else if (string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) ||
                     !Uri.IsWellFormedUriString(credentialConnection.SecretServerWebUrl, UriKind.RelativeOrAbsolute))
            {
                // A missing or malformed URL also leaves service null, so Dispose and every reader
                // skip the server.
                this.serverToken = null;
                LogManager.LogInfo("SecretSErver no URL");
                return;
            }

            this.service = new SSWebService();
            this.service.Url = credentialConnection.SecretServerWebUrl;

            // count rises only after a credential is obtained, so the loop ends on success, on a
            // null credential, or after the third authentication that did not succeed.
            var count = 0;
            this.serverToken = null;

            while (count < 3)
            {
                loginCredential = null;
                try
                {
                    // Exceptions from the resolver are logged and shown, then reach the null check
                    // below and end the constructor.
                    loginCredential = PasswordSecretServerResolver.GetCredential(credentialConnection);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    Kernel.UIService.ShowMessage(ex.Message);
                }

                // Returning here skips the "failed to connect" log line.
                if (loginCredential == null)
                    return;

                count++;

                var authentication = this.GetCredentialError(loginCredential);

                switch (authentication)
                {
                    case SecretServerResult.Success:

                        // Remove-then-add replaces any stored entry for this connection with the
                        // credential that just worked, which now carries the AuthenticateResult
                        // cached by GetCredentialError.
                        PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
                        PasswordSecretServerResolver.AddDatabase(credentialConnection, loginCredential);

                        return;
                    case SecretServerResult.AccessDenied:
                        Kernel.UIService.ShowErrorMessage(MsgResources.AccessDenied, false);
                        break;
                    case SecretServerResult.FailedLogin:
                        Kernel.UIService.ShowErrorMessage(MsgResources.LoginFailed, false);
                        break;
                    case SecretServerResult.IncorrectServerURL:
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsInvalid, false);
                        break;
                    case SecretServerResult.UnknownError:
                        Kernel.UIService.ShowErrorMessage(MsgResources.UnknownError, false);
                        break;
                    case SecretServerResult.VerificationCodeFailed:
                        Kernel.UIService.ShowErrorMessage(MsgResources.VerificationCodeFailed, false);
                        break;
                    case SecretServerResult.VerificationCodeNeeded:
                        Kernel.UIService.ShowErrorMessage(MsgResources.VerificationCodeNeeded, false);
                        break;
                    // Default shows no message but still counts as an attempt.
                    case SecretServerResult.Default:
                        break;
                }

                // After any non-success result, the stored entry is removed before the next
                // attempt.
                PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
            }

            // Reached only after three attempts that did not succeed.
            LogManager.LogInfo("SecretServer failed to connect.");
        }

        public bool IsConnected
        {
            get
            {
                // Connected means a token exists and the server reported no errors with it.
                if (this.serverToken != null)
                    return this.serverToken.Errors.Length == 0;
                return false;
            }
        }

        /// <summary>
        /// Close and Dispose do the same thing; when the constructor returned before creating the
        /// proxy, nothing is released.
        /// </summary>
        public void Close()
        {
            this.Dispose(true);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Returns null when not connected or when secretId is not an integer. Throws
        /// UserCancelConnectionException when the user declines a check-in, when the check-in
        /// fails, or when no comment is entered. Otherwise returns a result that is empty, carries
        /// only ErrorMessage, or holds the mapped fields.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (this.service == null)
                return null;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return null;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return null;

            var checkOutStatusResult = this.service.GetCheckOutStatus(this.serverToken.Token, intSecretId);

            // Only a check-out by a different user triggers the check-in prompt; if WhoAmI returns
            // null or the same user holds it, the code goes straight to fetching.
            if (checkOutStatusResult.IsCheckedOut)
            {
                var userInfoResult = this.service.WhoAmI(this.serverToken.Token);

                if (userInfoResult != null)
                {
                    if (userInfoResult.UserId != checkOutStatusResult.CheckOutUserId)
                    {
                        // Remaining minutes become a TimeSpan for display, for example 90 minutes
                        // becomes one hour thirty minutes before FormatManager formats it.
                        var toolTimeSpan = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(checkOutStatusResult.CheckOutMinutesRemaining));

                        if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.ThisSecretServerCredentialIsCurrentlyCheckedOutByXForYDoYouWishToCheckInTheCredential,
                            checkOutStatusResult.CheckOutUserDisplayName, toolTimeSpan)) == DialogResult.Yes)
                        {
                            var checkInResult = this.service.CheckIn(this.serverToken.Token, intSecretId);

                            if (checkInResult.Errors.Length != 0)
                            {
                                Kernel.UIService.ShowErrorMessage(MsgResources.TheCheckInFailedMakeSureYouHaveSufficientPermissions, false);

                                throw new UserCancelConnectionException();
                            }
                        }
                        else
                            throw new UserCancelConnectionException();
                    }
                }
            }

            // The first fetch sends no code responses; a server demand for notes is answered
            // further down.
            var result = this.service.GetSecret(this.serverToken.Token, intSecretId, true, null);

            if (result.SecretError != null)
            {
                // The secret is still held by someone else, so an empty result is returned instead
                // of null: no error message and no fields.
                if (result.SecretError.ErrorCode == "ConsumerSecretCheckedOutToOtherUser")
                {
                    var toolTimeSpan = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(checkOutStatusResult.CheckOutMinutesRemaining));

                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.YouCannotAccessThisSecretServerCredentialAsItIsCurrentlyCheckedOutByXForY,
                        checkOutStatusResult.CheckOutUserDisplayName, toolTimeSpan), false);

                    return new SecretServerGetCredentialsResult();
                }
            }

            // At most one retry happens. The first error that matches the notes condition triggers
            // a second GetSecret carrying the user's comment, then the loop stops. The condition
            // needs a non-null SecretError and matches either its code or the error text.
            foreach (var error in result.Errors)
            {
                if (result.SecretError != null && (result.SecretError.ErrorCode == "ConsumerErrorNotesRequired" || error.Contains("notes are required")))
                {
                    var comment = Kernel.UIService.GetSecretServerCommentary();

                    if (string.IsNullOrEmpty(comment))
                        throw new UserCancelConnectionException();

                    var codeResponse = new CodeResponse();
                    codeResponse.ErrorCode = result.SecretError.ErrorCode;
                    codeResponse.Comment = comment;

                    // Builds a one-element array holding the comment response.
                    var c = new CodeResponse[0];
                    c = ArrayUtils.AddToArray(c, codeResponse);

                    result = this.service.GetSecret(this.serverToken.Token, intSecretId, true, c);
                    break;
                }
            }

            var passwordResult = new SecretServerGetCredentialsResult();

            // A SecretError still present after the optional retry is reported only through
            // ErrorMessage, with no fields filled.
            if (result.SecretError != null)
            {
                passwordResult.ErrorMessage = result.SecretError.ErrorMessage;
                return passwordResult;
            }

            if (result.Secret == null)
                return passwordResult;

            var alreadyHadDomain = false;
            var alreadyHadUsername = false;
            var alreadyHadPassword = false;

            // A configured username field, matched ignoring case, wins and locks the value. The
            // fallback names USERNAME or USERNAME@... set the value without locking, so a later
            // fallback overwrites an earlier one and a later configured field still replaces them.
            // Example: items Username then Login, with Login configured, yield the Login value.
            // Domain follows the same rule.
            foreach (var item in result.Secret.Items)
            {
                if (!alreadyHadUsername && string.Equals(item.FieldName, this.credentialConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                {
                    passwordResult.Username = item.Value;
                    alreadyHadUsername = true;
                }
                else if (!alreadyHadUsername && (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USERNAME@")))
                {
                    passwordResult.Username = item.Value;
                }

                if (!alreadyHadDomain && string.Equals(item.FieldName, this.credentialConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                {
                    passwordResult.Domain = item.Value;
                    alreadyHadDomain = true;
                }
                else if (!alreadyHadDomain && (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "REMOTE DESKTOP DOMAIN"))
                {
                    passwordResult.Domain = item.Value;
                }

                // A field named PRIVATE KEY PASSWORD always goes to PrivateKeyPassword, never to
                // Password. For other password fields, the first one wins when no password field
                // is configured; otherwise only the field whose upper-cased name matches is used.
                if (item.IsPassword)
                {
                    if (item.FieldName.ToUpper() == "PRIVATE KEY PASSWORD")
                    {
                        passwordResult.PrivateKeyPassword = item.Value;
                    }
                    else if (!alreadyHadPassword)
                    {
                        if (string.IsNullOrEmpty(this.credentialConnection.SecretServerPasswordField) || (item.FieldName.ToUpper() == this.credentialConnection.SecretServerPasswordField.ToUpper()))
                        {
                            passwordResult.Password = item.Value;
                            alreadyHadPassword = true;
                        }
                    }
                }

                // Each private-key file item with an Id costs one extra download call; its bytes
                // are converted by StringUtils.FromBytes.
                if (item.FieldName.ToUpper() == "PRIVATE KEY" && item.IsFile)
                {
                    if (item.Id.HasValue)
                    {
                        var file = this.service.DownloadFileAttachmentByItemId(this.serverToken.Token, intSecretId, item.Id.Value);
                        if (file != null)
                        {
                            passwordResult.PrivateKey = StringUtils.FromBytes(file.FileAttachment);
                        }
                    }
                }
            }

            return passwordResult;
        }

        /// <summary>
        /// Uses the legacy fetch and returns the first field with a fixed domain name, ignoring the
        /// configured domain field; returns an empty string on any failed check.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (this.service == null)
                return string.Empty;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return string.Empty;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return string.Empty;

            var result = this.service.GetSecretLegacy(this.serverToken.Token, intSecretId);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "REMOTE DESKTOP DOMAIN")
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty array when not connected. Errors from the folder or secret search are
        /// logged and shown, but listing continues with whatever data came back.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            var returnval = new List<SecretServerEntry>();

            if (!this.IsConnected)
                return returnval.ToArray();

            if (this.service == null)
                return returnval.ToArray();

            var folders = this.service.SearchFolders(this.serverToken.Token, string.Empty);
            if (folders.Errors.Length != 0)
            {
                LogManager.LogSilentError(folders.Errors[0]);
                Kernel.UIService.ShowErrorMessage(folders.Errors[0].Replace(". If you need further access assistance, please contact the system administrator.", Environment.NewLine), false);
            }

            var folderPaths = new Dictionary<int, Folder>();

            // Folder ids must be unique, because Dictionary.Add throws on a duplicate key.
            if (folders.Folders != null)
            {
                foreach (var folder in folders.Folders)
                {
                    folderPaths.Add(folder.Id, folder);
                }

                // Rewrites each folder name in place into a path by walking ParentFolderId upward
                // until the id is below zero or unknown. Parents may already hold a full path, so
                // only the last backslash segment of each ancestor is prefixed. Example: A(1,-1),
                // B(2,1), C(3,2) in that order gives B = A\B; for C, B's last segment gives B\C,
                // then A gives A\B\C.
                foreach (var folder in folders.Folders)
                {
                    var id = folder.ParentFolderId;
                    while (id > -1)
                    {
                        if (folderPaths.ContainsKey(id))
                        {
                            var f = folderPaths[id];
                            var folderBreakdown = f.Name.Split(new[] { @"\" }, StringSplitOptions.None);
                            if (!folderBreakdown.Any())
                                break;
                            var parentName = folderBreakdown[folderBreakdown.Count() - 1];
                            folder.Name = parentName + Path.DirectorySeparatorChar + folder.Name;
                            id = f.ParentFolderId;
                            continue;
                        }
                        break;
                    }
                }
            }

            var resultSS = this.service.SearchSecrets(this.serverToken.Token, string.Empty, false, true);

            if (resultSS.Errors.Length != 0)
            {
                LogManager.LogSilentError(resultSS.Errors[0]);
                Kernel.UIService.ShowErrorMessage(resultSS.Errors[0].Replace(". If you need further access assistance, please contact the system administrator.", Environment.NewLine), false);
            }

            if (resultSS.SecretSummaries == null)
            {
                return returnval.ToArray();
            }

            foreach (var ss in resultSS.SecretSummaries)
            {
                var path = string.Empty;

                // Secrets whose folder the search did not return get an empty path.
                if (folderPaths.ContainsKey(ss.FolderId))
                {
                    path = folderPaths[ss.FolderId].Name;
                }

                returnval.Add(new SecretServerEntry(ss.SecretId, ss.FolderId, ss.SecretName, ss.SecretTypeId, ss.SecretTypeName, path));
            }

            return returnval.ToArray();
        }

        /// <summary>
        /// Compares names by upper-casing them. An exact match anywhere wins over substring
        /// matches; otherwise the first name containing the text wins. Example: searching web over
        /// Webserver then WEB returns WEB's id. Returns null when nothing matches.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return null;

            if (this.service == null)
                return null;

            var result = this.service.SearchSecrets(this.serverToken.Token, string.Empty, false, true);

            if (result.SecretSummaries == null)
                return null;

            foreach (var ss in result.SecretSummaries)
            {
                if (ss.SecretName.ToUpper() == secretName.ToUpper())
                    return ss.SecretId.ToString(CultureInfo.InvariantCulture);
            }

            foreach (var ss in result.SecretSummaries)
            {
                if (ss.SecretName.ToUpper().Contains(secretName.ToUpper()))
                    return ss.SecretId.ToString(CultureInfo.InvariantCulture);
            }

            return null;
        }

        /// <summary>
        /// Each call runs a full secret search and scans it in order; an unknown id gives an empty
        /// string.
        /// </summary>
        public string GetName(string secretId)
        {
            if (this.service == null)
                return string.Empty;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return string.Empty;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return string.Empty;

            var result = this.service.SearchSecrets(this.serverToken.Token, string.Empty, false, true);

            if (result.SecretSummaries == null)
                return string.Empty;

            foreach (var secret in result.SecretSummaries)
            {
                if (secret.SecretId == intSecretId)
                {
                    return secret.SecretName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike GetCredentials, returns the first item marked as a password whatever its name,
        /// ignoring the configured password field.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (this.service == null)
                return string.Empty;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return string.Empty;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return string.Empty;

            var result = this.service.GetSecretLegacy(this.serverToken.Token, intSecretId);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.IsPassword)
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the secret's type name from a full search, or an empty string when the id is not
        /// found.
        /// </summary>
        public string GetTemplate(string secretId)
        {
            if (this.service == null)
                return string.Empty;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return string.Empty;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return string.Empty;

            var result = this.service.SearchSecrets(this.serverToken.Token, string.Empty, false, true);

            if (result.SecretSummaries == null)
                return string.Empty;

            foreach (var secret in result.SecretSummaries)
            {
                if (secret.SecretId == intSecretId)
                {
                    return secret.SecretTypeName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the fixed username names only, taking the first match; a SecretError is logged and
        /// shown, and an empty string is returned.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (this.service == null)
                return string.Empty;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return string.Empty;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return string.Empty;

            var result = this.service.GetSecretLegacy(this.serverToken.Token, intSecretId);

            if (result.SecretError != null)
            {
                LogManager.LogSilentError(string.Format("Unable to get Secret Server username: {0}", result.SecretError.ErrorMessage));
                Kernel.UIService.ShowErrorMessage(result.SecretError.ErrorMessage, false);
                return string.Empty;
            }

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USERNAME@"))
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when a full search lists a secret with exactly this integer id.
        /// </summary>
        public bool IsSecretIdExists(string secretId)
        {
            if (this.service == null)
                return false;

            if (this.serverToken == null || this.serverToken.Errors.Length != 0)
                return false;

            int intSecretId;

            if (!int.TryParse(secretId, out intSecretId))
                return false;

            var result = this.service.SearchSecrets(this.serverToken.Token, string.Empty, false, true);

            if (result.SecretSummaries == null)
                return false;

            foreach (var secret in result.SecretSummaries)
            {
                if (secret.SecretId == intSecretId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The disposing flag is not read; the proxy is released whenever it exists.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.service != null)
                this.service.Dispose();
        }

        /// <summary>
        /// Maps one login attempt to a SecretServerResult and, on success, leaves the token in
        /// serverToken.
        /// </summary>
        private SecretServerResult GetCredentialError(SecretServerCredential loginCredential)
        {
            if (this.service == null)
                return SecretServerResult.UnknownError;

            try
            {
                // A cached result is reused only if it has no errors and the server still accepts
                // its token, which avoids a new login.
                if (loginCredential.AuthenticateResult != null)
                    if (loginCredential.AuthenticateResult.Errors.Length == 0)
                        if (this.service.GetTokenIsValid(loginCredential.AuthenticateResult.Token).Errors.Length == 0)
                        {
                            this.serverToken = loginCredential.AuthenticateResult;
                            return SecretServerResult.Success;
                        }

                // RADIUS authentication is used when RadiusPassword is non-empty; otherwise a
                // plain login. Both wrap the raw response in SecretServerAuthenticateResult.
                this.serverToken = string.IsNullOrEmpty(loginCredential.RadiusPassword) ?
                    new SecretServerAuthenticateResult(this.service.Authenticate(loginCredential.UserName, loginCredential.Password, loginCredential.Organization, loginCredential.Domain)) :
                    new SecretServerAuthenticateResult(this.service.AuthenticateRADIUS(loginCredential.UserName, loginCredential.Password, loginCredential.Organization, loginCredential.Domain, loginCredential.RadiusPassword));
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);

                // This message is shown here, and the constructor then shows its own message for
                // the returned result as well.
                if (ex.Message.Contains("Connection failed"))
                {
                    Kernel.UIService.ShowErrorMessage("The Server URL appears to be invalid.", false);
                    return SecretServerResult.IncorrectServerURL;    
                }

                Kernel.UIService.ShowErrorMessage(ex.Message, false);

                return SecretServerResult.UnknownError;
            }


            if (this.serverToken == null)
                return SecretServerResult.UnknownError;

            if (this.serverToken.Errors.Length == 0)
            {
                // Caching the result on the credential lets the token-validity check above reuse
                // it for a later login with the same credential.
                loginCredential.AuthenticateResult = this.serverToken;
                return SecretServerResult.Success;
            }

            // Errors are logged in order up to the first one equal to "Login failed." (ordinal),
            // which gives FailedLogin; any other errors give UnknownError.
            foreach (var error in this.serverToken.Errors)
            {
                LogManager.LogInfo(string.Format("SecretServer failed to connect with error: {0}", error));
                if (string.CompareOrdinal(error, "Login failed.") == 0)
                    return SecretServerResult.FailedLogin;
            }

            return SecretServerResult.UnknownError;
        }
    }
}
