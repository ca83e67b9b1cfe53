/*
 * Fetches one stored credential's password from a PassPortal server, reading the server address,
 * password ID, organization passphrase and MFA bypass code from the CredentialsConnection entry.
 * GetPassword chains three PassPortalHelper calls: request_user, then an authentication token from
 * the key and secret it returned, then a password view that uses the token. A refused step shows
 * the result's message and returns null, and any exception is logged and also gives null. The
 * request_user result is kept in an instance field, and CacheRequestUserResult also shares it with
 * other readers through a static dictionary keyed by user name. SetOrganizationPassphrase and
 * SetPassword prompt through UIService and write the user's choices back into the entry.
 */
using System;
using System.Collections.Generic;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalReader : IDisposable
    {
        public const string PASSPORTAL_APPID = "YOUR_PASSPORTAL_APP_ID";
        /// <summary>
        /// The numbered placeholders are positional, so whoever formats these must pass arguments
        /// in that order; for example PASSPORTAL_AUTH takes the key, then the secret, then the app
        /// ID.
        /// </summary>
        public const string PASSPORTAL_AUTH = "/api/auth?key={0}&secret={1}&app={2}";
        public const string PASSPORTAL_AUTH_2FA = "/api/auth/twofactor?key={0}&code={1}";
        public const string PASSPORTAL_CLIENTS = "/api/client?token={0}";
        public const string PASSPORTAL_CREDENTIALS = "/api/credential?token={0}";
        /// <summary>
        /// Url fills {0} with the entry's PassPortalEndPoint when the host mode is Public.
        /// </summary>
        public const string PASSPORTAL_DEFAULT_URL = "https://{0}.passportalmsp.com";
        public const string PASSPORTAL_FOLDERS = "/api/folder?token={0}";
        public const string PASSPORTAL_PASSWORD = "/api/password?token={0}";
        public const string PASSPORTAL_REQUESTUSER = "/api/request_user?email={0}&password={1}&passphrase={2}";
        public const string PASSPORTAL_VIEW_PASSWORD = "/api/password/view?token={0}&password_id={1}&phrase={2}&passphrase={3}";

        private readonly CredentialsConnection credentialConnection;
        private readonly string password;
        private readonly string username;

        /// <summary>
        /// Static, so it is shared by every reader in the process. A null Username is stored under
        /// the empty string. CacheRequestUserResult adds an entry only when Response is true, and
        /// GetPassword removes it when authentication or the password view fails.
        /// </summary>
        private static readonly Dictionary<string, PassPortalRequestUserResult> userResultCache = new Dictionary<string, PassPortalRequestUserResult>();

        //
        // This is the result of the current request_user. A request user has a shelf life, and it expires
        // a few moment after it was created, for optimization purposes it is cache on a per session basis 
        // until the connection itself is dropped.
        //
        private PassPortalRequestUserResult requestUserResultCache;

        /// <summary>
        /// username and password are what RequestUser sends to the server. They are readonly and
        /// stay fixed for the reader's lifetime; the entry supplies everything else.
        /// </summary>
        public PassPortalReader(CredentialsConnection credential, string username, string password)
        {
            this.credentialConnection = credential;
            this.username = username;
            this.password = password;
        }

        public string CustomDomain { get; set; }

        public string CustomPassword { get; set; }

        public string CustomUsername { get; set; }

        public string OrganizationPassphrase
        {
            get { return this.credentialConnection.PassPortalOrganizationPassphrase; }
        }

        public string DuoMFABypassCode
        {
            get { return this.credentialConnection.PassPortalDuoMFABypassCode;  }
        }

        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// The int ID is turned into text for the password view call, so a -1 written by
        /// SetPassword is sent as "-1".
        /// </summary>
        public string PasswordId
        {
            get { return credentialConnection.PassPortalPasswordID.ToString(); }
        }

        public bool PromptForOrganizationPassPhrase
        {
            get { return credentialConnection.PassPortalPromptForOrganizationPassphrase; }
        }

        public bool PromptForPasswordList
        {
            get { return credentialConnection.PassPortalPromptWithPasswordList; }
        }

        public string Url
        {
            get
            {
                // A Private host uses the entry's full URL unchanged. Any mode other than Public
                // or Private yields an empty string, and that empty base then reaches every helper
                // call.
                switch (credentialConnection.PassPortalHostMode)
                {
                    case PassPortalHostMode.Public:
                    {
                        return string.Format(PASSPORTAL_DEFAULT_URL, credentialConnection.PassPortalEndPoint);
                    }
                    case PassPortalHostMode.Private:
                    {
                        return credentialConnection.PassPortalUrl;
                    }
                }

                return string.Empty;
            }
        }

        public bool UseCustomCredentials { get; set; }

        public string Username
        {
            get { return username; }
        }

        /// <summary>
        /// The static userResultCache is not touched here, so shared request_user results outlive
        /// the reader.
        /// </summary>
        public void Dispose()
        {
        }

        public PassPortalPassword GetPassPortalPassword()
        {
            // Builds the value from the selection stored on the entry. The two int IDs are
            // converted to text, and the folder ID is passed through as it is.
            return new PassPortalPassword(
                credentialConnection.PassPortalPasswordID.ToString(),
                credentialConnection.PassPortalPasswordUserName,
                credentialConnection.PassPortalPasswordDescription,
                credentialConnection.PassPortalPasswordClientID.ToString(),
                credentialConnection.PassPortalPasswordClientName,
                credentialConnection.PassPortalPasswordCredentialName,
                credentialConnection.PassPortalPasswordFolderID);
        }

        public string GetPassword()
        {
            try
            {
                // Reuse the result of an earlier request_user on this instance;
                // SetOrganizationPassphrase replaces it and a failed auth or password view clears it.
                if (this.requestUserResultCache == null)
                {
                    requestUserResultCache = PassPortalHelper.RequestUser(this.Url, Username, Password, OrganizationPassphrase, DuoMFABypassCode);
                }

                if (requestUserResultCache == null)
                {
                    LogManager.LogDebug("GetPassword: requestUserResult is null.");
                    return null;
                }

                if (!requestUserResultCache.Response)
                {
                    UIService.ShowErrorMessage(requestUserResultCache.Message);
                    return null;
                }

                // A new token is requested on every call and is never kept, while the request_user
                // result is reused.
                PassPortalAuthenticationResult authResult = PassPortalHelper.GetAuthenticationToken(Url, requestUserResultCache.Key, requestUserResultCache.Secret);
                if (!authResult.Response)
                {
                    UIService.ShowErrorMessage(authResult.Message);
                    // Both the shared copy and the instance copy are dropped, so the next
                    // GetPassword call runs request_user again. That new result goes only into the
                    // instance field.
                    userResultCache.Remove(this.Username);
                    this.requestUserResultCache = null;
                    return null;
                }

                // The password view needs the token, the entry's password ID, the passphrase
                // returned by request_user and the organization passphrase.
                PassPortalPasswordResult passwordresult = PassPortalHelper.GetClientPassword(Url, authResult.Token, this.PasswordId, requestUserResultCache.Passphrase, OrganizationPassphrase);
                if (!passwordresult.Response)
                {
                    UIService.ShowErrorMessage(passwordresult.Message);
                    userResultCache.Remove(this.Username);
                    this.requestUserResultCache = null;
                    return null;
                }

                return passwordresult.Password;
            }
            catch (Exception e)
            {
                // Exceptions from any helper or UI call are logged quietly, and the caller gets
                // the same null as for a refused step.
                LogManager.LogSilentError(e);
            }

            return null;
        }

        /// <summary>
        /// Runs request_user once per user name (the result is shared by the readers through userResultCache) and
        /// keeps it for this reader. False when it fails: a server rejection is shown to the user, a null result logged.
        /// </summary>
        public bool CacheRequestUserResult()
        {
            // TryGetValue writes straight into the instance field and sets it to null on a miss.
            // For example, two readers for user "a": the first misses, calls RequestUser and
            // stores a successful result, and the second reuses it without a server call.
            if (!userResultCache.TryGetValue(this.Username ?? string.Empty, out this.requestUserResultCache))
            {
                this.requestUserResultCache = PassPortalHelper.RequestUser(this.Url, Username, Password, OrganizationPassphrase, DuoMFABypassCode);
                // A failed or null result is not shared, so the next reader for that user tries
                // again.
                if (this.requestUserResultCache?.Response == true)
                {
                    userResultCache[this.Username ?? string.Empty] = this.requestUserResultCache;
                }
            }

            if (this.requestUserResultCache == null)
            {
                LogManager.LogDebug("CacheRequestUserResult: requestUserResult is null.");
                return false;
            }

            if (!this.requestUserResultCache.Response)
            {
                UIService.ShowErrorMessage(this.requestUserResultCache.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the account name stored on the selected entry, not the login Username used for
        /// request_user.
        /// </summary>
        public string GetUserName()
        {
            return credentialConnection.PassPortalPasswordUserName;
        }

        public bool SetOrganizationPassphrase()
        {
            string organizationPassphrase = UIService.ShowPassPortalOrganizationPassphrase();
            // A cancelled or empty prompt returns false and leaves the entry and the cached result
            // unchanged.
            if (string.IsNullOrEmpty(organizationPassphrase))
            {
                return false;
            }
            credentialConnection.PassPortalOrganizationPassphrase = organizationPassphrase;

            // The request is rerun so the cached result matches the new passphrase. The outcome is
            // not checked, so true only means a passphrase was entered. The result goes into the
            // instance field only, not into userResultCache.
            requestUserResultCache = PassPortalHelper.RequestUser(this.Url, Username, Password, OrganizationPassphrase, DuoMFABypassCode);

            return true;
        }

        public bool SetPassword(bool allowUseCustomCredentials)
        {
            string url = Url;
            string organizationPassphrase = credentialConnection.PassPortalOrganizationPassphrase;

            // The current request_user result, which may be null, is handed to the dialog along
            // with the same login details.
            Core.ISelectPassPortalEntryResult result = UIService.ShowSelectPassPortalEntry(url, Username, Password, organizationPassphrase, DuoMFABypassCode, this.requestUserResultCache);
            if (result.Canceled)
            {
                return false;
            }
            // An ID that is not an integer is stored as -1. For example, an ID of "abc" gives
            // PassPortalPasswordID = -1.
            credentialConnection.PassPortalPasswordID = int.TryParse(result.ID, out var passwordID) ? passwordID : -1;
            credentialConnection.PassPortalPasswordUserName = result.Username;
            credentialConnection.PassPortalPasswordDescription = result.Description;
            credentialConnection.PassPortalPasswordClientID = int.TryParse(result.ClientID, out var clientID) ? clientID : -1;
            credentialConnection.PassPortalPasswordClientName = result.ClientName;
            credentialConnection.PassPortalPasswordCredentialName = result.CredentialName;

            return true;
        }
    }
}
