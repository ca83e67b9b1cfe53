/*
 * Connects to a Secret Server web service through SSWebService and reads secrets from it. The
 * constructor authenticates once and keeps the token in _authenticateResult, which every later
 * lookup reuses. The constructor gets a credential from PasswordSecretServerResolver and makes up
 * to three attempts. On success it hands the credential back to the resolver, now carrying an
 * authenticate result, so a later instance can first try that token. Each lookup checks that the
 * service exists and the token has no errors, parses the numeric secret id, then calls GetSecret
 * or SearchSecrets. Disposing releases the web service client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Every public lookup quietly returns null, an empty string, false or an empty array when the
    /// constructor did not authenticate, so callers must check IsConnected to tell "not found" from
    /// "not connected".
    /// </summary>
    public class SecretServerWebReader82 : ISecretServerAdapter, IDisposable
    {
        /// <summary>
        /// Supplies the service URL and the configured username, domain and password field names
        /// that GetCredentials matches against.
        /// </summary>
        private readonly CredentialsConnection _credentialConnection;
        /// <summary>
        /// Null until Authenticate succeeds or fails; a non-null result with a non-empty Errors
        /// array also counts as not connected.
        /// </summary>
        private AuthenticateResult _authenticateResult;
        /// <summary>
        /// Left null when the URL is cloud-disabled, empty or malformed, and every method checks
        /// for that before using it.
        /// </summary>
        private readonly SSWebService _ssWebService;

        public SecretServerWebReader82(CredentialsConnection credentialConnection)
        {
            _credentialConnection = credentialConnection;

            //cloud disable
            if (credentialConnection.SecretServerWebUrl != null && credentialConnection.SecretServerWebUrl.ToLower().Contains(Daldevel.RemoteDesktopManager.Business.SecretServer.SecretServerDataSource.IsCloudDisabledUrl))
            {
                // Both fields stay null here, so IsConnected is false and every lookup returns its
                // empty value.
                _authenticateResult = null;
                return;
            }

            // Checked after the cloud test; a null URL skips the cloud test and is caught by this
            // check.
            if (string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) ||
                !Uri.IsWellFormedUriString(credentialConnection.SecretServerWebUrl, UriKind.RelativeOrAbsolute))
            {
                _authenticateResult = null;
                Kernel.LogService.LogInfo("No data has been entered into the 'Webservice URL' field, try to replace the database Password by SecretServer and reload your file to reenter it.");
                return;
            }

            // The client is created only after the URL passes both checks above, and Authenticate
            // depends on it existing.
            _ssWebService = new SSWebService();
            _ssWebService.Url = credentialConnection.SecretServerWebUrl;

            // Counts only attempts that actually obtained a credential, so at most three
            // authentications are made.
            int nbTry = 0;
            _authenticateResult = null;

            while (nbTry < 3)
            {
                SecretServerCredential credential = null;

                try
                {
                    // Any exception is logged and shown, leaving credential null, which ends the
                    // constructor on the next check.
                    credential = PasswordSecretServerResolver.GetCredential(credentialConnection);
                }
                catch (Exception ex)
                {
                    var logged = Kernel.LogService.LogSilentError(ex);
                    Kernel.UIService.ShowMessage(ex.Message);
                }
                // Returning here skips both the retry and the final "Authentication failed" log
                // line.
                if (credential == null)
                    return;

                nbTry++;

                // Every outcome other than Success shows its message and falls through to
                // RemoveDatabase, after which the loop asks the resolver for a credential again.
                switch (Authenticate(credential))
                {
                    case SecretServerResult.VerificationCodeNeeded:
                        Kernel.UIService.ShowErrorMessage(MsgResources.VerificationCodeNeeded, false);
                        break;
                    case SecretServerResult.VerificationCodeFailed:
                        Kernel.UIService.ShowErrorMessage(MsgResources.VerificationCodeFailed, false);
                        break;
                    case SecretServerResult.Success:
                        // Removing before adding replaces whatever the resolver held for this
                        // connection with the credential whose AuthenticateResult was just set or
                        // confirmed.
                        PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
                        PasswordSecretServerResolver.AddDatabase(credentialConnection, credential);
                        return;
                    case SecretServerResult.IncorrectServerURL:
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsInvalid, false);
                        break;
                    case SecretServerResult.FailedLogin:
                        Kernel.UIService.ShowErrorMessage(MsgResources.LoginFailed, false);
                        break;
                    case SecretServerResult.AccessDenied:
                        Kernel.UIService.ShowErrorMessage(MsgResources.AccessDenied, false);
                        break;
                    case SecretServerResult.UnknownError:
                        Kernel.UIService.ShowErrorMessage(MsgResources.UnknownError, false);
                        break;
                    default:
                        break;
                }

                // Clears the resolver's entry for this connection, including any cached token,
                // before the next attempt.
                PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
            }

            // Reached only after three attempts that all obtained a credential but none
            // authenticated.
            Kernel.LogService.LogInfo("Authentication failed with SecretServer.");
        }

        /// <summary>
        /// True only when a result exists and its Errors array is empty; a token reused from a
        /// credential gets an empty array in Authenticate, so it counts as connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_authenticateResult != null)
                {
                    return _authenticateResult.Errors.Length == 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Same effect as Dispose; both call the protected overload.
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Returns null when not connected or the id is not an integer, and an empty result when
        /// the server returns no secret. Otherwise it fills username, domain, password, passphrase
        /// and private key from the secret's items in a single pass.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (_ssWebService == null)
                return null;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return null;
            int id;

            if (!int.TryParse(secretId, out id))
                return null;

            var result = _ssWebService.GetSecret(_authenticateResult.Token, id);

            var credentialResult = new SecretServerGetCredentialsResult();

            if (result.Secret == null)
                return credentialResult;

            // These flags make the first item matching a configured field name win over any later
            // match.
            bool isUsernameSet = false;
            bool isDomainSet = false;
            bool isPasswordSet = false;

            foreach (var item in result.Secret.Items)
            {
                // A case-insensitive match on the configured username field sets the flag, so
                // later fallback matches can no longer overwrite it.
                if (!isUsernameSet && string.Equals(item.FieldName, _credentialConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentialResult.Username = item.Value;
                    isUsernameSet = true;
                }

                // The fallback does not set the flag, so a later fallback match overwrites an
                // earlier one and a later configured match still replaces it. For example, items
                // "User Name"=a then "Login"=b with "Login" configured yield b.
                if (!isUsernameSet)
                {
                    if (item.FieldName.ToUpper() == "USER NAME" || item.FieldName.ToUpper().StartsWith("USER, "))
                    {
                        credentialResult.Username = item.Value;
                    }
                }

                if (!isDomainSet && string.Equals(item.FieldName, _credentialConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentialResult.Domain = item.Value;
                    isDomainSet = true;
                }

                // Same scheme as the username: "DOMAIN" or "DOMAIN NAME" fill the value only until
                // a configured domain field is found.
                if (!isDomainSet && (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "DOMAIN NAME"))
                {
                    credentialResult.Domain = item.Value;
                }

                // A passphrase item always goes to PrivateKeyPassword. Otherwise the first
                // password item whose name matches the configured field wins, or the first
                // password item of any name when no field is configured.
                if (item.IsPassword)
                {
                    if (item.FieldName.ToUpper() == "PRIVATE KEY PASSPHRASE")
                    {
                        credentialResult.PrivateKeyPassword = item.Value;
                    }
                    else if (!isPasswordSet)
                    {
                        if (string.IsNullOrEmpty(_credentialConnection.SecretServerPasswordField) || item.FieldName.ToUpper() == _credentialConnection.SecretServerPasswordField.ToUpper())
                        {
                            credentialResult.Password = item.Value;
                            isPasswordSet = true;
                        }
                    }
                }

                // A file item named "PRIVATE KEY" is fetched as an attachment with the secret id
                // parsed above and its bytes turned into a string; a null download leaves
                // PrivateKey unset.
                if (item.FieldName.ToUpper() == "PRIVATE KEY" && item.IsFile)
                {
                    if (item.Id != null)
                    {
                        FileDownloadResult fileDownloadResult = _ssWebService.DownloadFileAttachmentByItemId(_authenticateResult.Token, id, item.Id.Value);
                        if (fileDownloadResult != null)
                        {
                            credentialResult.PrivateKey = StringUtils.FromBytes(fileDownloadResult.FileAttachment);
                        }
                    }
                }
            }

            return credentialResult;
        }

        /// <summary>
        /// Returns the first item named "DOMAIN" or "DOMAIN NAME"; unlike GetCredentials it ignores
        /// the configured domain field.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (_ssWebService == null)
                return string.Empty;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return string.Empty;

            int id;

            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = _ssWebService.GetSecret(_authenticateResult.Token, id);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "DOMAIN NAME")
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns every secret visible to the token, each tagged with the full path of its folder,
        /// or an empty array when not connected or the secret search gives no summaries.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            List<SecretServerEntry> entries = new List<SecretServerEntry>();
            if (!IsConnected)
            {
                return entries.ToArray();
            }

            if (_ssWebService == null)
                return entries.ToArray();
            //Folders
            SearchFolderResult searchFolderResult = _ssWebService.SearchFolders(_authenticateResult.Token, string.Empty);


            // Only the first error is logged and shown, and processing continues with whatever
            // Folders the result holds.
            if (searchFolderResult.Errors.Length != 0)
            {
                Kernel.LogService.LogSilentError(searchFolderResult.Errors[0]);
                Kernel.UIService.ShowErrorMessage(searchFolderResult.Errors[0].Replace("Exception when performing SearchFolders action: ", System.Environment.NewLine), false);
            }
            // Keyed by folder id so parents can be looked up while building paths; Add throws if
            // the server returns a duplicate id.
            var folders = new Dictionary<int, Folder>();
            if (searchFolderResult.Folders != null)
            {
                foreach (var folder in searchFolderResult.Folders)
                {
                    folders.Add(folder.Id, folder);
                }

                // Each folder's Name is rewritten in place to a full path by walking up its
                // parents. A parent may already hold a full path, so only its last segment is
                // prepended at each step. Example: A(1, parent -1), B(2, parent 1), C(3, parent
                // 2). B becomes A\B; for C, "B" is prepended, then "A", giving A\B\C.
                foreach (var folder in searchFolderResult.Folders)
                {
                    int parentId = folder.ParentFolderId;

                    // A negative parent id marks the root; a parent missing from the dictionary
                    // also ends the walk, leaving a partial path.
                    while (parentId > -1)
                    {
                        if (folders.ContainsKey(parentId))
                        {
                            var parentFolder = folders[parentId];

                            var split = parentFolder.Name.Split(Path.DirectorySeparatorChar);
                            if (split.Any() == false)
                                break;
                            var lastKey = split[split.Count() - 1];

                            folder.Name = lastKey + Path.DirectorySeparatorChar + folder.Name;

                            parentId = parentFolder.ParentFolderId;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            //Secret
            SearchSecretsResult searchSecretsResult = _ssWebService.SearchSecrets(_authenticateResult.Token, string.Empty);
            // Secret search errors are reported the same way as folder errors, without stopping.
            if (searchSecretsResult.Errors.Length != 0)
            {
                Kernel.LogService.LogSilentError(searchSecretsResult.Errors[0]);
                Kernel.UIService.ShowErrorMessage(searchSecretsResult.Errors[0].Replace("Exception when performing SearchFolders action: ", System.Environment.NewLine), false);
            }

            // With no summaries the folder work above is discarded and an empty array is returned.
            if (searchSecretsResult.SecretSummaries == null)
                return entries.ToArray();

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                string folderName = string.Empty;

                // Secrets whose folder id is not among the returned folders get an empty folder
                // name.
                if (folders.ContainsKey(secretSummary.FolderId))
                {
                    folderName = folders[secretSummary.FolderId].Name;
                }

                entries.Add(new SecretServerEntry(secretSummary.SecretId, secretSummary.FolderId, secretSummary.SecretName, secretSummary.SecretTypeId, secretSummary.SecretTypeName, folderName));
            }

            return entries.ToArray();
        }

        /// <summary>
        /// Searches all secrets twice: first for a case-insensitive exact name match, then for the
        /// first name containing the search text. For example, with "Web" and "Web Prod", "web
        /// prod" matches exactly, while "prod" matches "Web Prod" by containment. The id is
        /// formatted with the invariant culture.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return null;

            if (_ssWebService == null)
                return null;
            SearchSecretsResult searchSecretsResult = _ssWebService.SearchSecrets(_authenticateResult.Token, string.Empty);

            if (searchSecretsResult.SecretSummaries == null)
                return null;

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper() == secretName.ToUpper())
                {
                    int id = secretSummary.SecretId;
                    return id.ToString(CultureInfo.InvariantCulture);
                }
            }

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    int id = secretSummary.SecretId;
                    return id.ToString(CultureInfo.InvariantCulture);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs a full secret search on each call and scans it for the id, returning the secret's
        /// name or an empty string.
        /// </summary>
        public string GetName(string secretId)
        {
            if (_ssWebService == null)
                return string.Empty;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return string.Empty;
            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            SearchSecretsResult searchSecretsResult = _ssWebService.SearchSecrets(_authenticateResult.Token, string.Empty);

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first password item regardless of the configured password field, so it can
        /// differ from GetCredentials when a secret has several password items.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (_ssWebService == null)
                return string.Empty;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return string.Empty;
            int id;

            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = _ssWebService.GetSecret(_authenticateResult.Token, id);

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
        /// Returns the secret's type name from the search summaries, found by a linear scan like
        /// GetName.
        /// </summary>
        public string GetTemplate(string secretId)
        {
            if (_ssWebService == null)
                return string.Empty;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return string.Empty;
            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

            SearchSecretsResult searchSecretsResult = _ssWebService.SearchSecrets(_authenticateResult.Token, string.Empty);

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretTypeName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first item with a built-in username name, ignoring the configured field;
        /// GetCredentials instead keeps the last such match.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (_ssWebService == null)
                return string.Empty;
            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return string.Empty;
            int id;

            if (!int.TryParse(secretId, out id))
                return string.Empty;

            var result = _ssWebService.GetSecret(_authenticateResult.Token, id);

            if (result.Secret == null)
                return string.Empty;

            foreach (var item in result.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "USER NAME" || item.FieldName.ToUpper().StartsWith("USER, "))
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks existence against the full search result rather than by fetching the secret.
        /// </summary>
        public bool IsSecretIdExists(string secretId)
        {
            if (_ssWebService == null)
                return false;

            if (_authenticateResult == null || _authenticateResult.Errors.Length != 0)
                return false;

            int id;

            if (!int.TryParse(secretId, out id))
                return false;

            SearchSecretsResult searchSecretsResult = _ssWebService.SearchSecrets(_authenticateResult.Token, string.Empty);

            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Releases only the web service client; _authenticateResult is kept, so IsConnected can
        /// still report true after disposal. Close and Dispose each reach this, and nothing stops
        /// the client being disposed more than once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_ssWebService != null)
            {
                _ssWebService.Dispose();
            }
        }

        /// <summary>
        /// Reuses a token already held by the credential if the server still accepts it; otherwise
        /// it logs in with the credential's fields. Either way _authenticateResult is set and the
        /// outcome is mapped to a SecretServerResult for the constructor's switch.
        /// </summary>
        private SecretServerResult Authenticate(SecretServerCredential credential)
        {
            if (_ssWebService == null)
                return SecretServerResult.UnknownError;

            try
            {
                if (credential.AuthenticateResult != null)
                {
                    //double check since the token can expire
                    if (credential.AuthenticateResult.Errors.Length == 0)
                    {
                        // If the server rejects the token, control falls through to a full login
                        // below instead of failing.
                        var checkTokenResult = _ssWebService.GetTokenIsValid(credential.AuthenticateResult.Token);

                        if (checkTokenResult.Errors.Length == 0)
                        {
                            // A fresh result with an empty Errors array lets IsConnected and the
                            // lookup guards accept the reused token.
                            var secondResult = new AuthenticateResult()
                            {
                                Token = credential.AuthenticateResult.Token,
                                Errors = new string[0]
                            };
                            _authenticateResult = secondResult;

                            return SecretServerResult.Success;
                        }
                    }
                }

                // The RADIUS variant is used only when a RADIUS password is present.
                if (string.IsNullOrEmpty(credential.RadiusPassword))
                {
                    _authenticateResult = _ssWebService.Authenticate(credential.UserName, credential.Password,
                        credential.Organization, credential.Domain);
                }
                else
                {
                    _authenticateResult = _ssWebService.AuthenticateRADIUS(credential.UserName, credential.Password,
                        credential.Organization, credential.Domain, credential.RadiusPassword);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service calls are turned into a result code by the shared
                // handler instead of escaping to the constructor.
                return SecretServerBusinessLogic.HandleSecretServerException(ex);
            }

            if (_authenticateResult == null)
                return SecretServerResult.UnknownError;

            if (_authenticateResult.Errors.Length == 0)
            {
                // Storing the result on the credential lets the constructor's AddDatabase keep the
                // token, which a later Authenticate can try first.
                credential.AuthenticateResult = new SecretServerAuthenticateResult(_authenticateResult);
                return SecretServerResult.Success;
            }
            else
            {
                // Each error is logged. Only the exact account-locked message maps to FailedLogin;
                // any other error text ends as UnknownError.
                foreach (string error in _authenticateResult.Errors)
                {
                    Kernel.LogService.LogInfo(string.Format("Fail to authenticate, Error : {0}.", error));
                    if (String.CompareOrdinal(error, "Account locked due to too many failed attempts") == 0)
                    {
                        return SecretServerResult.FailedLogin;
                    }
                }
            }

            return SecretServerResult.UnknownError;
        }
    }
}
