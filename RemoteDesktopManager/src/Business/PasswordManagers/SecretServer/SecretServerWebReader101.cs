/*
 * Connects to a password server through a SOAP web service client and reads secrets (credentials,
 * names, templates, folders) from it. The constructor checks the connection's URL, creates the
 * service client, and tries up to three times to get a credential from
 * PasswordSecretServerResolver and authenticate with it. It keeps the resulting token in SsAuth.
 * Every query method first checks that the service client exists and that SsAuth holds no errors,
 * then parses the secret id and calls the service with the stored token. GetEntries builds folder
 * paths through GetFolders and attaches one to each secret.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SSWebService101;
using Daldevel.Utils;
using Microsoft.Win32;
using SecretSummary = Daldevel.RemoteDesktopManager.SSWebService101.SecretSummary;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerWebReader101 : ISecretServerAdapter, IDisposable
    {
        #region Variables

        /// <summary>
        /// Supplies the configured username, domain and password field names that GetCredentials
        /// matches against secret items.
        /// </summary>
        private readonly CredentialsConnection _credentialConnection;

        /// <summary>
        /// Credential last returned by the resolver. Authenticate writes its successful result back
        /// into it, so the resolver can hand the same token to a later instance.
        /// </summary>
        private readonly SecretServerCredential _credential;

        /// <summary>
        /// Service client. It stays null when the constructor returns early on the URL checks, and
        /// each query method tests for that first.
        /// </summary>
        private readonly SSWebService101.SSWebService _ssService;

        /// <summary>
        /// Null until Authenticate runs. After a failed attempt it can hold a result with errors,
        /// which is why callers check Errors.Length as well as null.
        /// </summary>
        private SecretServerAuthenticateResult SsAuth;

        #endregion

        #region Constructors

        public SecretServerWebReader101(CredentialsConnection credentialConnection)
        {
            this._credentialConnection = credentialConnection;

            // A URL containing this host (compared lower-cased) ends construction with no service
            // client and no authentication, so IsConnected is false and every query returns its
            // empty value.
            if (!string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) && credentialConnection.SecretServerWebUrl.ToLower().Contains("secretserver.com"))
            {
                this.SsAuth = null;
                return;
            }

            // RelativeOrAbsolute means a well-formed relative string also passes this check.
            if (string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) || !Uri.IsWellFormedUriString(credentialConnection.SecretServerWebUrl, UriKind.RelativeOrAbsolute))
            {
                this.SsAuth = null;
                LogManager.LogInfo("SecretServerWebReader101 - Invalid url...");
                return;
            }
            
            this._ssService = new SSWebService101.SSWebService {Url = credentialConnection.SecretServerWebUrl};
            
            // Counts only attempts that reached Authenticate, because tries is incremented after a
            // credential is obtained; three failed attempts end the loop.
            int tries = 0;

            this.SsAuth = null;

            while (tries < 3)
            {
                // Reset on each pass so that a resolver exception leaves it null and the check
                // below ends the constructor without logging the failure message.
                this._credential = null;

                try
                {
                    this._credential = PasswordSecretServerResolver.GetCredential(credentialConnection);
                }
                catch (Exception e)
                {
                    bool b = LogManager.LogSilentError(e, true);
                    UIService.ShowMessage(e.Message);
                }

                if (this._credential == null)
                {
                    return;
                }

                tries++;

                // Authenticate assigns SsAuth even when it fails, so the final state after the
                // loop is the last attempt's result.
                SecretServerResult result = this.Authenticate(this._credential);

                switch (result)
                {
                    case SecretServerResult.Success:
                        // The stored entry for this connection is replaced with the credential
                        // that now carries the validated token.
                        PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
                        PasswordSecretServerResolver.AddDatabase(credentialConnection, this._credential);
                        return;

                    case SecretServerResult.AccessDenied:
                        UIService.ShowErrorMessage(MsgResources.AccessDenied, false);
                        break;

                    case SecretServerResult.LoginFailed:
                        var i3 = UIService.ShowErrorMessage(MsgResources.LoginFailed, false);
                        break;

                    case SecretServerResult.InvalidUrl:
                        var i4 = UIService.ShowErrorMessage(MsgResources.TheServerUrlIsInvalid, false);
                        break;

                    case SecretServerResult.UnknownError:
                        var i5 = UIService.ShowErrorMessage(MsgResources.UnknownError, false);
                        break;
                    case SecretServerResult.VerificationCodeNeeded:
                        UIService.ShowErrorMessage(MsgResources.VerificationCodeNeeded, false);
                        break;
                    case SecretServerResult.VerificationCodeFailed:
                        var i6 = UIService.ShowErrorMessage(MsgResources.VerificationCodeFailed, false);
                        break;
                    case SecretServerResult.PasswordChangeNeeded:
                        // Authenticate as shown returns only Success, InvalidUrl, LoginFailed or
                        // UnknownError, so this case and the verification-code cases are not
                        // reached from it.
                        break;
                }

                // After any failed attempt the stored credential for this connection is removed
                // before the next pass asks the resolver again.
                PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
            }

            // Reached only after three attempts have all failed.
            LogManager.LogInfo("SecretServerWebReader101 - Failed to authenticate...");
        }

        #endregion

        public bool IsConnected
        {
            // True only when the last Authenticate call produced a result with an empty error
            // list.
            get { return this.SsAuth != null && this.SsAuth.Errors.Length == 0; }
        }

        /// <summary>
        /// Close and Dispose both end in Dispose(bool), which releases the service client.
        /// </summary>
        public void Close()
        {
            this.Dispose(true);
        }
        
        public void Dispose()
        {
            this.Dispose(true);
        }

        #region Methods

        /// <summary>
        /// Unlike the other lookups, the guards here return null rather than an empty value. The
        /// order of calls is: read the checkout status, optionally check the secret in, fetch the
        /// secret, answer a required-comment prompt, then map the secret's items to the result
        /// fields.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (this._ssService == null)
            {
                return null;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return null;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return null;
            }

            // The checkout status is read before the secret so the user can be offered a check-in
            // first. The same status is reused below for the CheckOutRequired message.
            var checkout = this._ssService.GetCheckOutStatus(this.SsAuth.Token, id);
            if (checkout.IsCheckedOut)
            {
                var user = this._ssService.WhoAmI(this.SsAuth.Token);

                if (user != null)
                {
                    // The prompt appears only when someone else holds the checkout; if WhoAmI
                    // returns null or the current user holds it, the code goes on to fetch the
                    // secret.
                    if (user.UserId != checkout.CheckOutUserId)
                    {
                        var time = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(checkout.CheckOutMinutesRemaining));
                        if (UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.ThisSecretServerCredentialIsCurrentlyCheckedOutByXForYDoYouWishToCheckInTheCredential, checkout.CheckOutUserDisplayName, time)) == System.Windows.Forms.DialogResult.Yes)
                        {
                            var result = this._ssService.CheckIn(this.SsAuth.Token, id);
                            if (result.Errors.Length != 0)
                            {
                                bool btn = UIService.ShowErrorMessage(MsgResources.TheCheckInFailedMakeSureYouHaveSufficientPermissions, false);
                                // UserCancelConnectionException abandons the connection, both when
                                // the check-in fails and when the user declines it.
                                throw new UserCancelConnectionException();
                            }
                        }
                        else
                        {
                            throw new UserCancelConnectionException();
                        }
                    }
                }
            }

            // The first request sends no code responses; a comment is supplied only on the retry
            // below.
            var secret = this._ssService.GetSecret(this.SsAuth.Token, id, true, null);

            if (secret.SecretError != null)
            {
                // CheckOutRequired returns an empty result with no ErrorMessage set, after the
                // user has been told who holds the secret and for how long.
                if ((secret.SecretError.ErrorCode == "CheckOutRequired"))
                {
                    var time = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(checkout.CheckOutMinutesRemaining));
                    UIService.ShowErrorMessage(string.Format(MsgResources.YouCannotAccessThisSecretServerCredentialAsItIsCurrentlyCheckedOutByXForY, checkout.CheckOutUserDisplayName, time), false);
                    return new SecretServerGetCredentialsResult();
                }
            }
            
            // Only the first matching error triggers a retry, and break stops the loop there. The
            // retry needs SecretError to be non-null even when it is the error text that matches.
            foreach (string error in secret.Errors)
            {
                if (secret.SecretError != null && (secret.SecretError.ErrorCode == "CommentRequired" || error.Contains("Please select the Access 'Required Comment'")))
                {
                    var comment = UIService.GetSecretServerCommentary();
                    // An empty or cancelled comment abandons the connection instead of sending a
                    // request that has no comment.
                    if (string.IsNullOrEmpty(comment))
                    {
                        throw new UserCancelConnectionException();
                    }

                    CodeResponse response = new CodeResponse { ErrorCode = secret.SecretError.ErrorCode, Comment = comment };
                    // Builds a one-element array holding the comment response, sent with the
                    // retried GetSecret call.
                    var responses = new CodeResponse[] { };
                    responses = ArrayUtils.AddToArray(responses, response);
                    secret = this._ssService.GetSecret(this.SsAuth.Token, id, true, responses);
                    break;
                }
            }

            SecretServerGetCredentialsResult credentials = new SecretServerGetCredentialsResult();

            // An error that is still present after the optional retry is passed back as
            // ErrorMessage with no credential fields filled in.
            if (secret.SecretError != null)
            {
                credentials.ErrorMessage = secret.SecretError.ErrorMessage;
                return credentials;
            }
            
            if (secret.Secret == null)
            {
                return credentials;
            }

            // The configured field name wins over the generic names. For example, with the
            // configured username field "Login" and items "Username", then "Login": the first item
            // sets Username through the fallback but leaves userFound false, and the second
            // overrides it and sets userFound. If the configured name never matches, the last item
            // whose name is USERNAME or starts with USER NAME supplies the value, because the
            // fallback never sets the flag.
            bool userFound = false, domainFound = false, passwordFound = false;
            foreach (SecretItem si in secret.Secret.Items)
            {
                if (!userFound)
                {
                    if (string.Equals(si.FieldName, this._credentialConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        credentials.Username = si.Value;
                        userFound = true;
                    }
                }

                if (!userFound)
                {
                    if (si.FieldName.ToUpper() == "USERNAME" || si.FieldName.ToUpper().StartsWith("USER NAME"))
                    {
                        credentials.Username = si.Value;
                    }
                }

                // Domain works the same way: a match on the configured domain field is final,
                // otherwise the last item named DOMAIN or DOMAIN NAME is kept.
                if (!domainFound)
                {
                    if (string.Equals(si.FieldName, this._credentialConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        credentials.Domain = si.Value;
                        domainFound = true;
                    }
                }

                if (!domainFound)
                {
                    if (si.FieldName.ToUpper() == "DOMAIN" || si.FieldName.ToUpper() == "DOMAIN NAME")
                    {
                        credentials.Domain = si.Value;
                    }
                }


                // Password items named PRIVATE KEY PASSWORD always go to PrivateKeyPassword, and
                // the last such item wins. Any other password item is taken as Password only once:
                // it must match the configured field case-insensitively, or be the first one found
                // when no field is configured.
                if (si.IsPassword)
                {
                    if (si.FieldName.ToUpper() == "PRIVATE KEY PASSWORD")
                    {
                        credentials.PrivateKeyPassword = si.Value;
                    }
                    else if (!passwordFound)
                    {
                        if (string.IsNullOrEmpty(this._credentialConnection.SecretServerPasswordField) || si.FieldName.ToUpper() == this._credentialConnection.SecretServerPasswordField.ToUpper())
                        {
                            credentials.Password = si.Value;
                            passwordFound = true;
                        }
                    }
                }

                // A PRIVATE KEY item is used only when it is a file attachment with an item id.
                // Its bytes are downloaded and turned into text by StringUtils.FromBytes.
                if (si.FieldName.ToUpper() == "PRIVATE KEY")
                {
                    if (si.IsFile)
                    {
                        if (si.Id.HasValue)
                        {
                            var privatekey = this._ssService.DownloadFileAttachmentByItemId(this.SsAuth.Token, id, si.Id.Value);

                            if (privatekey != null)
                            {
                                credentials.PrivateKey = StringUtils.FromBytes(privatekey.FileAttachment);
                            }
                        }
                    }
                }
                
            }
            
            
            return credentials;
        }

        /// <summary>
        /// Uses GetSecretLegacy and returns the first item named DOMAIN or DOMAIN NAME. The
        /// configured domain field is ignored, and a SecretError in the result is not reported.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (this._ssService == null)
            {
                return string.Empty;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return string.Empty;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }

            GetSecretResult secretResult = this._ssService.GetSecretLegacy(this.SsAuth.Token, id);
            
            if (secretResult.Secret == null)
            {
                return string.Empty;
            }

            foreach (SecretItem si in secretResult.Secret.Items)
            {
                if (si.FieldName.ToUpper() == "DOMAIN" || si.FieldName.ToUpper() == "DOMAIN NAME")
                {
                    return si.Value;
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Runs two passes over a search made with empty text: an exact case-insensitive name match
        /// first, then a substring match. For example, looking up "web" among "Webserver" and then
        /// "web" returns the id of "web", because the exact pass runs before the substring pass.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if ((this.SsAuth == null) || (this.SsAuth.Errors.Length != 0))
            {
                return null;
            }

            if (this._ssService == null)
            {
                return null;
            }

            SearchSecretsResult searchItems = this._ssService.SearchSecrets(this.SsAuth.Token, string.Empty, false, true);
            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                if (summary.SecretName.ToUpper() == secretName.ToUpper())
                {
                    // The id is written with the invariant culture as a plain integer string, the
                    // form the other methods parse back with int.TryParse.
                    return summary.SecretId.ToString(CultureInfo.InvariantCulture);
                }
            }

            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                if (summary.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    return summary.SecretId.ToString(CultureInfo.InvariantCulture);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the name by scanning every secret summary for a matching id; it returns an empty
        /// string when none matches.
        /// </summary>
        public string GetName(string secretId)
        {
            if (this._ssService == null)
            {
                return string.Empty;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return string.Empty;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            
            SearchSecretsResult searchItems = this._ssService.SearchSecrets(this.SsAuth.Token, string.Empty, false, true);
            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                if (summary.SecretId == id)
                {
                    return summary.SecretName;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Returns the value of the first item flagged as a password, regardless of its field name,
        /// unlike the field matching in GetCredentials.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (this._ssService == null)
            {
                return string.Empty;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return string.Empty;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            
            GetSecretResult secretResult = this._ssService.GetSecretLegacy(this.SsAuth.Token, id);
            
            if (secretResult.Secret == null)
            {
                return string.Empty;
            }

            foreach (SecretItem si in secretResult.Secret.Items)
            {
                if (si.IsPassword)
                {
                    return si.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The template name comes from the secret summary's SecretTypeName, found by a full search
        /// matched on id.
        /// </summary>
        public string GetTemplate(string secretId)
        {
            if (this._ssService == null)
            {
                return string.Empty;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
                return string.Empty;


            int id;
            if (!int.TryParse(secretId, out id))
                return string.Empty;

        
            SearchSecretsResult searchItems = this._ssService.SearchSecrets(this.SsAuth.Token, string.Empty, false, true);
            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                if (summary.SecretId == id)
                {
                    return summary.SecretTypeName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike GetDomain and GetPassword, a SecretError here is both logged and shown to the
        /// user before the method returns an empty string.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (this._ssService == null)
            {
                return string.Empty;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return string.Empty;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            
            GetSecretResult secretResult = this._ssService.GetSecretLegacy(this.SsAuth.Token, id);

            if (secretResult.SecretError != null)
            {
                LogManager.LogSilentError(string.Format("{0}",secretResult.SecretError.ErrorMessage), true);

                UIService.ShowErrorMessage(secretResult.SecretError.ErrorMessage, false);
                return string.Empty;
            }

            if (secretResult.Secret == null)
            {
                return string.Empty;
            }

            foreach (SecretItem si in secretResult.Secret.Items)
            {
                if (si.FieldName.ToUpper() == "USERNAME" || si.FieldName.ToUpper().StartsWith("USER NAME"))
                {
                    return si.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Existence is decided by scanning a full search for the id, not by fetching the secret.
        /// </summary>
        public bool IsSecretIdExists(string secretId)
        {
            if (this._ssService == null)
            {
                return false;
            }

            if (this.SsAuth == null || this.SsAuth.Errors.Length != 0)
            {
                return false;
            }

            int id;
            if (!int.TryParse(secretId, out id))
            {
                return false;
            }
            
            SearchSecretsResult searchItems = this._ssService.SearchSecrets(this.SsAuth.Token, string.Empty, false, true);
            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                if (summary.SecretId == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every secret with its folder path (parent names joined by the directory separator); a
        /// secret outside the listed folders gets an empty path.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            var entries = new List<SecretServerEntry>();
            if (!this.IsConnected || this._ssService == null)
            {
                return entries.ToArray();
            }

            // Folders are fetched first so each summary's FolderId can be mapped to a path. When
            // no connection exists this returns an empty map and every path would be empty.
            var folders = this.GetFolders();
            SearchSecretsResult searchItems = this._ssService.SearchSecrets(this.SsAuth.Token, string.Empty, false, true);
            // Only the first search error is logged; the method still builds entries from whatever
            // summaries came back.
            if (searchItems.Errors != null && searchItems.Errors.Length != 0)
            {
                LogManager.LogInfo(string.Format("SecretServerWebReader101 - SearchSecrets : {0}", searchItems.Errors[0]));
            }

            foreach (SecretSummary summary in searchItems.SecretSummaries ?? new SecretSummary[0])
            {
                folders.TryGetValue(summary.FolderId, out var path);
                entries.Add(new SecretServerEntry(summary.SecretId, summary.FolderId, summary.SecretName, summary.SecretTypeId, summary.SecretTypeName, path ?? string.Empty));
            }

            return entries.ToArray();
        }

        /// <summary>
        /// Each folder id with its path from the top folder.
        /// </summary>
        public Dictionary<int, string> GetFolders()
        {
            var paths = new Dictionary<int, string>();
            if (!this.IsConnected || this._ssService == null)
            {
                return paths;
            }

            var result = this._ssService.SearchFolders(this.SsAuth.Token, string.Empty);
            if (result.Errors != null && result.Errors.Length != 0)
            {
                LogManager.LogInfo(string.Format("SecretServerWebReader101 - SearchFolders : {0}", result.Errors[0]));
            }

            // ToDictionary throws if two folders share an id. The path walk below looks parents up
            // in this map.
            var folders = (result.Folders ?? new Folder[0]).ToDictionary(f => f.Id);
            foreach (var folder in folders.Values)
            {
                // Starts from the folder's own name and prepends each parent's name. For example,
                // with folders 1 "A" (parent -1), 2 "B" (parent 1) and 3 "C" (parent 2), folder 3
                // becomes "C", then "B" + separator + "C", then "A" + separator + "B" + separator
                // + "C".
                var path = folder.Name;
                // A parent id of -1, or one not listed, ends the walk.
                for (var id = folder.ParentFolderId; folders.TryGetValue(id, out var parent) && parent != folder; id = parent.ParentFolderId)
                {
                    path = parent.Name + Path.DirectorySeparatorChar + path;
                }

                paths[folder.Id] = path;
            }

            return paths;
        }

        /// <summary>
        /// The folder id limits the search, and the caller's folderName becomes the path of every
        /// returned entry without any lookup.
        /// </summary>
        public SecretServerEntry[] GetSecretsByFolder(int folderId, string folderName)
        {
            if (!this.IsConnected || this._ssService == null)
            {
                return new SecretServerEntry[0];
            }

            SearchSecretsResult searchItems = this._ssService.SearchSecretsByFolder(this.SsAuth.Token, string.Empty, folderId, false, false, true);
            return (searchItems.SecretSummaries ?? new SecretSummary[0])
                .Select(s => new SecretServerEntry(s.SecretId, s.FolderId, s.SecretName, s.SecretTypeId, s.SecretTypeName, folderName))
                .ToArray();
        }

        #endregion

        /// <summary>
        /// The disposing flag is not consulted; the service client is disposed whenever it exists.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._ssService != null)
            {
                this._ssService.Dispose();
            }
        }
        
        /// <summary>
        /// Reuses the credential's cached token when the server still accepts it. Otherwise it logs
        /// in again and turns the outcome into a SecretServerResult for the constructor's retry
        /// loop.
        /// </summary>
        private SecretServerResult Authenticate(SecretServerCredential credential)
        {
            if (this._ssService == null)
            {
                return SecretServerResult.UnknownError;
            }
            try
            {
                // The cached path does not write back to the credential, because the token already
                // came from it.
                if (credential.AuthenticateResult != null && credential.AuthenticateResult.Errors.Length == 0)
                {
                    {
                        TokenIsValidResult token = this._ssService.GetTokenIsValid(credential.AuthenticateResult.Token);
                        if (token.Errors.Length == 0)
                        {
                            this.SsAuth = credential.AuthenticateResult;
                            return SecretServerResult.Success;
                        }
                    }
                }
                  
                // An empty RadiusPassword selects the plain login; otherwise the RADIUS login also
                // sends that password. Either reply is wrapped in a SecretServerAuthenticateResult
                // and stored in SsAuth.
                this.SsAuth = string.IsNullOrEmpty(credential.RadiusPassword) ? new SecretServerAuthenticateResult(this._ssService.Authenticate(credential.UserName, credential.Password, credential.Organization, credential.Domain)) : new SecretServerAuthenticateResult(this._ssService.AuthenticateRADIUS(credential.UserName, credential.Password, credential.Organization, credential.Domain, credential.RadiusPassword));
            }
            catch (Exception e)
            {
                bool b = LogManager.LogSilentError(e, true);
                // A failure whose message contains SS_NET_SSLNOTTRUSTED maps to InvalidUrl. Any
                // other exception shows its message and maps to UnknownError.
                if (e.Message.Contains("SS_NET_SSLNOTTRUSTED"))
                {
                    UIService.ShowErrorMessage("SecretServerInvalidSSLCertificateMessage", false);
                    return SecretServerResult.InvalidUrl;
                }

                bool b2 = UIService.ShowErrorMessage(e.Message, false);
                return SecretServerResult.UnknownError;
            }

            if (this.SsAuth == null)
            {
                return SecretServerResult.UnknownError;
            }

            if (this.SsAuth.Errors.Length == 0)
            {
                // The result is written into the _credential field, not the parameter; from the
                // constructor both refer to the same object, which the resolver then stores.
                this._credential.AuthenticateResult = this.SsAuth;
                return SecretServerResult.Success;
            }
            
            // Each error is logged until the first exact TOTPCodeRequired, which returns
            // LoginFailed at once; a list of only other errors yields UnknownError.
            foreach (string error in this.SsAuth.Errors)
            {
                LogManager.LogInfo(string.Format("SecretServerWebReader101 - Authenticate : {0}", error));

                if (string.CompareOrdinal(error, "TOTPCodeRequired") == 0)
                {
                    return SecretServerResult.LoginFailed;
                }
            }

            return SecretServerResult.UnknownError;
        }
    }
}
