/*
 * Holds the request, response and configuration types for talking to a Secret Server REST API,
 * plus part of a token-based reader that uses them. SecretModel, its RestSecretItem fields and the
 * two paging envelopes carry deserialized API data, while SecretServerConfiguration carries the
 * host and credentials the reader is built from. SecretServerTokenReader keeps that configuration
 * and an Authenticator that GetVaultUrl hands to RestSharp, so the authenticator has to be set
 * before vaults are queried. When the server answers with a restricted-access code,
 * PromptForRestrictedParameters turns it into a user prompt and then either fetches the secret
 * again with the extra input or ends the attempt with UserCancelConnectionException.
 * IsTokenExpired inspects an error response body for an expired-token message.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    //These cass are the new RestSharp api model being used to request Secret Server infos

    #region Rest Queries Object

    public class SecretRequestParameters
    {
        /// <summary>
        /// Nullable, so a search can leave the folder unset rather than sending zero.
        /// </summary>
        public int? FolderID { get; set; }
        public bool IncludeSubFolders { get; set; }
        public bool IsExactMatch { get; set; }
        public string SearchText { get; set; }
        public string Slug { get; set; }
    }

    

    /// <summary>
    /// One field of a secret; a SecretModel carries its fields through the Items array, and file
    /// fields use FileAttachmentID and Filename instead of ItemValue.
    /// </summary>
    public class RestSecretItem
    {
        public string FieldDescription { get; set; }
        public int? FieldID { get; set; }
        public string FieldName { get; set; }
        public int? FileAttachmentID { get; set; }
        public string Filename { get; set; }
        public bool? IsFile { get; set; }
        public bool? IsNotes { get; set; }
        public bool? IsPassword { get; set; }
        public int? ItemID { get; set; }
        public string ItemValue { get; set; }
        public string Slug { get; set; }
    }

    /// <summary>
    /// Every member is nullable so that a JSON response missing a property deserializes to null
    /// instead of a default such as false or 0.
    /// </summary>
    public class SecretModel
    {
        public int? AccessRequestWorkflowMapID { get; set; }
        public bool? Active { get; set; }
        public bool? AllowOwnersUnrestrictedSshCommands { get; set; }
        public bool? AutoChangeEnabled { get; set; }
        public string AutoChangeNextPassword { get; set; }
        public bool? CheckedOut { get; set; }
        public bool? CheckOutChangePasswordEnabled { get; set; }
        public bool? CheckOutEnabled { get; set; }
        public int? CheckOutIntervalMinutes { get; set; }
        public int? CheckOutMinutesRemaining { get; set; }
        public string CheckOutUserDisplayName { get; set; }
        public int? CheckOutUserID { get; set; }
        public int? DoubleLockID { get; set; }
        public bool? EnableInheritPermissions { get; set; }
        public bool? EnableInheritSecretPolicy { get; set; }
        public int? FailedPasswordChangeAttempts { get; set; }
        public int? FolderID { get; set; }
        public int? ID { get; set; } // This is the secret ID used in all API calls involving secrets
        public bool? IsDoubleLock { get; set; }
        public bool? IsOutOfSync { get; set; }
        public bool? IsRestricted { get; set; }
        public RestSecretItem[] Items { get; set; }
        public DateTime? LastHeartBeatCheck { get; set; }
        public string LastHeartBeatStatus { get; set; }
        public DateTime? LastPasswordChangeAttempt { get; set; }
        public int? LauncherConnectAsSecretID { get; set; }
        public string Name { get; set; }
        public string OutOfSyncReason { get; set; }
        public int? PasswordTypeWebScriptID { get; set; }
        public bool? ProxyEnabled { get; set; }
        public bool? RequiresApprovalForAccess { get; set; }
        public bool? RequiresComment { get; set; }
        public string[] ResponseCodes { get; set; }
        public bool? RestrictSshCommands { get; set; }
        public int? SecretPolicyID { get; set; }
        public int? SecretTemplateID { get; set; } // This identifies the secret template and thus defines secret fields and options 
        public string SecretTemplateName { get; set; }
        public bool? SessionRecordingEnabled { get; set; }
        public int? SiteID { get; set; }
    }

    public class FolderSummary
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public int? FolderTypeID { get; set; }
        public int? ID { get; set; }
        public bool? InheritPermissions { get; set; }
        public bool? InheritSecretPolicy { get; set; }
        public int? ParentFolderID { get; set; }
        public int? SecretPolicyID { get; set; }
    }

    /// <summary>
    /// Paging envelope: Records holds only the current page, while Skip, Take, NextSkip and HasNext
    /// describe where that page sits within Total.
    /// </summary>
    public class PagingOfFolderSummary
    {
        public int? BatchCount { get; set; }
        public int? CurrentPage { get; set; }
        public bool? HasNext { get; set; }
        public bool? HasPrev { get; set; }
        public int? NextSkip { get; set; }
        public int? PageCount { get; set; }
        public int? PrevSkip { get; set; }
        public FolderSummary[] Records { get; set; }
        public string Severity { get; set; }
        public int? Skip { get; set; }
        public (string, string, int?)[] SortBy { get; set; }
        public bool? Success { get; set; }
        public int? Take { get; set; }
        public int? Total { get; set; }
    }

    /// <summary>
    /// Same paging envelope as PagingOfFolderSummary, with SecretSummary records.
    /// </summary>
    public class PagingOfSecretSummary
    {
        public int? BatchCount { get; set; }
        public int? CurrentPage { get; set; }
        public bool? HasNext { get; set; }
        public bool? HasPrev { get; set; }
        public int? NextSkip { get; set; }
        public int? PageCount { get; set; }
        public int? PrevSkip { get; set; }
        public SecretSummary[] Records { get; set; }
        public string Severity { get; set; }
        public int? Skip { get; set; }
        public (string, string, int?)[] SortBy { get; set; }
        public bool? Success { get; set; }
        public int? Take { get; set; }
        public int? Total { get; set; }
    }

    // Config
    public class SecretServerConfiguration
    {
        /// <summary>
        /// Only host is required; the rest default to no credentials, no two-factor mode and OAuth
        /// authentication.
        /// </summary>
        public SecretServerConfiguration(string host, string username = "", string domain = "", SecureString password = null, SecretServerTwoFactorMode twoFactorMode = SecretServerTwoFactorMode.None, bool alwaysAskPassword = false, bool useWindowsAuthentication = false, SecretServerAuthenticationMode authenticatonMode = SecretServerAuthenticationMode.OAuth)
        {
            Host = host;
            Username = username;
            Domain = domain;
            Password = password;
            TwoFactorMode = twoFactorMode;
            AlwaysAskPassword = alwaysAskPassword;
            UseWindowsAuthentication = useWindowsAuthentication;
            AuthenticationMode = authenticatonMode;
        }

        public bool AlwaysAskPassword { get; set; }
        public SecretServerAuthenticationMode AuthenticationMode { get; set; }
        public string Domain { get; set; }
        public string Host { get; set; }
        public SecureString Password { get; set; }
        public SecretServerTwoFactorMode TwoFactorMode { get; set; }
        public string Username { get; set; }
        public bool UseWindowsAuthentication { get; set; }

        /// <summary>
        /// Prefixes the domain with a backslash unless asked not to or the domain is null or empty;
        /// for example Domain "CORP" and Username "admin" give "CORP\admin", while ignoreDomain
        /// true gives "admin".
        /// </summary>
        public string GetUsername(bool ignoreDomain = false)
        {
            if (!ignoreDomain && !String.IsNullOrEmpty(Domain))
                return $"{Domain}\\{Username}";

            return Username;
        }
    }

    /// <summary>
    /// Used to return the secret Server infos needed for RDM TDM.
    /// </summary>
    public class SecretServerEntry
    {
        /// <summary>
        /// folderName is the last parameter, after secretTypeName, even though it belongs with
        /// folderId, so positional calls must keep that order.
        /// </summary>
        public SecretServerEntry(int secretId, int folderId, string secretName, int secretTypeId, string secretTypeName,
            string folderName)
        {
            SecretId = secretId;
            FolderId = folderId;
            FolderName = folderName;
            SecretName = secretName;
            SecretTypeId = secretTypeId;
            SecretTypeName = secretTypeName;
        }

        public int FolderId { get; set; }
        public string FolderName { get; set; }
        public int SecretId { get; set; }
        public string SecretName { get; set; }
        public int SecretTypeId { get; set; }
        public string SecretTypeName { get; set; }
    }

    /// <summary>
    /// Used to pass PW/username infos to C# DLLs for RDM TDM.
    /// </summary>
    public class SecretServerGetCredentialsResult
    {
        /// <summary>
        /// Every string starts empty, so a consumer reading a field that was never set gets ""
        /// instead of null.
        /// </summary>
        public SecretServerGetCredentialsResult()
        {
            ErrorMessage = string.Empty;
            Username = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            PrivateKey = string.Empty;
            PrivateKeyPassword = string.Empty;
        }

        public string Domain { get; set; }
        public string ErrorMessage { get; set; }
        public string Password { get; set; }
        public string PrivateKey { get; set; }
        public string PrivateKeyPassword { get; set; }
        public string Username { get; set; }
    }

    #endregion

    #region SecretTokenReader

    public partial class SecretServerTokenReader : ISecretServerReader
    {
        #region Members

        private const string AUTH_URL = "/oauth2/token";
        private const string BASE_URL = "/api/v1";

        #endregion Members

        #region Constructors

        /// <summary>
        /// VaultUrl is a copy of Host taken here; changing Configuration.Host afterwards does not
        /// update it, and only this class can reassign it.
        /// </summary>
        public SecretServerTokenReader(SecretServerConfiguration configuration)
        {
            Configuration = configuration;
            VaultUrl = Configuration.Host;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Handed to RestClientOptions in GetVaultUrl, so it must be assigned before that request
        /// is made.
        /// </summary>
        public RestSharp.Authenticators.IAuthenticator Authenticator { get; set; }

        public SecretServerConfiguration Configuration { get; set; }

        public string VaultUrl { get; private set; }

        #endregion Properties

        #region Methods

        #region Public Mehods

        /// <summary>
        /// Maps a server restriction code to a prompt. It returns null for an empty or unrecognized
        /// code, returns the secret from GetRestrictedSecret for the comment and double-lock cases,
        /// and throws UserCancelConnectionException whenever the user cancels.
        /// </summary>
        public SecretModel PromptForRestrictedParameters(int secretID, string code)
        {
            if (string.IsNullOrEmpty(code))
                return null;

            Core.ISecretServerSecurityPromptResult result;

            switch (code)
            {
                case "API_SecretAccessApprovalDenied":
                    {
                        // Any answer other than Yes ends the connection attempt before the
                        // approval prompt is shown.
                        if (UIManager.ShowYesNoQuestionMessage(MsgResources.ThisSecretRequiresApprovalToAccess) != DialogResult.Yes)
                        {
                            throw new UserCancelConnectionException();
                        }
                        else
                        {
                            result = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.SecretAccessApprovalDenied);
                        }

                        if (result.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        // Both timestamps are sent as UTC strings with a two-digit 24-hour hour
                        // ("HH"). For example, 9:05:07 on the first of March becomes
                        // "...-01T09:05:07Z".
                        RequestApproval(secretID, result.Reason, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture), result.ExpirationDate.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));

                        // Thrown even after RequestApproval has been called, so the approval case
                        // never returns a secret and the caller stops connecting.
                        throw new UserCancelConnectionException();
                    }
                case "API_ValidateSecretAccessCommentRequired":
                    {
                        result = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.ValidateSecretAccessCommentRequired);

                        if (result.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        // The comment typed by the user is passed as the reason for reading the
                        // restricted secret.
                        return GetRestrictedSecret(secretID, result.Reason);
                    }
                case "API_SecretAccessDoubleLock":
                    {
                        result = UIService.ShowSecretServerSecurityPrompt(SecretServerAPICode.SecretAccessDoubleLock);

                        if (result.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }
                     
                        // Named argument, so only the double-lock password is supplied and the
                        // reason keeps its default.
                        return GetRestrictedSecret(secretID, doubleLockPassword: result.DoubleLockPassword);
                    }
                // Unknown codes give null, the same as an empty code, so the caller cannot tell
                // the two apart.
                default: 
                    return null;
            }
        }

        #endregion Public Mehods

        #region Private Methods

        /// <summary>
        /// Finds the vault URL from the vault broker. It returns null when the URL cannot be built
        /// but "" for any failure after the request, so callers see two kinds of empty result.
        /// </summary>
        private string GetVaultUrl()
        {
            using (DebugStopwatchManager.Create(StaticResources.SecretServer + " - SecretServerTokenReader.GetVaultUrl"))
            {
                if (!Uri.TryCreate($"{ Configuration.Host}{"vaultbroker/api/vaults"}", UriKind.Absolute, out var baseUrl))
                {
                    LogManager.LogSilentError(MsgResources.TheUrlIsNotValid);
                    return null;
                }

                var restClientOptions = new RestSharp.RestClientOptions(baseUrl) { Authenticator = this.Authenticator };
                var restClient = new RestSharp.RestClient(restClientOptions);
                var restRequest = new RestSharp.RestRequest();
                restRequest.AddHeader("Content-Type", "application/octet-stream");
                var restResponse = restClient.Execute(restRequest, RestSharp.Method.Get);

                // The first item of the tuple is used as the parsed JSON; when it is null the
                // lookup stops and "" is returned.
                var parseResult = SecretServerManager.TryParseContent(restResponse, nameof(SecretServerTokenReader) + "." + nameof(GetVaultUrl));
                var json = parseResult.Item1;
                if (json == null)
                {
                    LogManager.LogDebug("Secret server::GetVaultUrl:" + GetErrorMessage(restResponse, nameof(SecretServerTokenReader) + "." + nameof(GetVaultUrl)));
                    return "";
                }

                var vaultsToken = json["vaults"];
                // The cast gives null both when "vaults" is missing and when it is not an array,
                // and both cases return "".
                var vaultsArray = vaultsToken as JArray;
                if(vaultsArray == null)
                {
                    LogManager.LogDebug($"Secret server::GetVaultUrl:Couldn't get vaults from content {restResponse}");
                    return "";
                }

                // Prefers the first vault whose isDefault is true and otherwise takes the first
                // vault; with [{isDefault:false}, {isDefault:true}] the second entry is chosen.
                var vaultToken = vaultsArray.FirstOrDefault(v => v["isDefault"].Value<bool>()) ?? vaultsToken.First();
                if (vaultToken == null)
                {
                    LogManager.LogDebug($"Secret server::GetVaultUrl:Couldn't get vault from content {restResponse}");
                    return "";
                }

                // The null-conditional lookups turn a missing "connection" object or "url" value
                // into "".
                return (vaultToken["connection"]?["url"]?.Value<string>()) ?? "";
            }
        }

        #endregion Private Methods

        #endregion Methods

        #region Static

        /// <summary>
        /// Reports an expired token only when the body parses as JSON and its "message", or failing
        /// that its "error", contains "expired token"; unparseable content counts as not expired.
        /// </summary>
        private static bool IsTokenExpired(RestSharp.RestResponse response, string context)
        {
            var parseResult = SecretServerManager.TryParseContent(response, context);
            var json = parseResult.Item1;

            if (json == null)
                return false;

            // "error" is read only when "message" is absent or null.
            var message = json["message"]?.Value<string>() ?? json["error"]?.Value<string>();

            // string.Contains is ordinal and case-sensitive here, so "Expired token" would not
            // match.
            return !string.IsNullOrEmpty(message) && message.Contains("expired token");

        }

        #endregion Static
    }

    #endregion SecretTokenReader
}
