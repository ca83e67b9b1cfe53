/*
 * Wraps the vault REST API for the remote desktop application: sign-in in several authentication
 * modes, listing and editing accounts, safes, platforms, users and favourites, password retrieval,
 * access requests and PSM session files. Each call builds a fresh HttpWebRequest or HttpClient
 * from a CyberArkContext, which supplies the API URL, the Authorization token and a cookie
 * container shared by all calls on that context. Most calls run inside a while(true) loop guarded
 * by a tryLogin flag. The first 401 triggers one re-sign-in through the private Login(context),
 * which writes the new Token into the same context, and then the request is sent again. Successful
 * sign-ins are cached in the static Contexts collection, keyed by URL, virtual directory, user and
 * authentication mode, so the public Login returns a cached context while its token is set.
 * Failures are mostly logged and turned into null, Empty, zero or empty results rather than
 * thrown.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no state except the Contexts cache, so every method takes the context it works on.
    /// Callers share one context object across calls, and a re-sign-in updates that object's Token
    /// and cookies in place rather than handing back a new one.
    /// </summary>
    public static class CyberArkManager
    {
        #region Constants
        /// <summary>
        /// Path segments passed to CyberArkContext.GenerateApiUrl, which builds the request URL
        /// from them. Several are also reused as JSON keys: ACCOUNTS is the array key in extended
        /// answers, and SAFES and USERS are tried as array keys when parsing list answers.
        /// </summary>
        public const string ACCOUNTS_EXTENDED = "ExtendedAccounts";
        public const string ACCOUNTS = "Accounts";
        /// <summary>
        /// The private Login overload picks one of these logon paths by authentication mode.
        /// AUTH_CYBERARK_LOGON is also the fallback for any mode or API version without a specific
        /// path.
        /// </summary>
        public const string AUTH_CYBERARK_LOGON = "auth/cyberark/logon";
        public const string AUTH_LDAP_LOGON = "auth/ldap/logon";
        public const string AUTH_LOGOFF = "Auth/Logoff";
        public const string AUTH_PKI_LOGON = "auth/pki/logon";
        public const string AUTH_RADIUS_LOGON = "auth/radius/logon";
        public const string AUTH_SAML_LOGON = "auth/saml/logon";
        public const string AUTH_WINDOWS_LOGON = "auth/windows/logon";
        public const string CHECK_IN = "CheckIn";
        public const string CONFIRMERS = "Confirmers";
        /// <summary>
        /// Content type set on every HttpWebRequest in this class. The HttpClient-based calls set
        /// their own content type through StringContent or FormUrlEncodedContent.
        /// </summary>
        public const string CONTENT_TYPE_JSON_UTF8 = "application/json; charset=UTF-8";
        public const string CURRENT_USER = "currentuser";
        public const string FAVORITE_ACCOUNTS = "FavoriteAccounts";
        /// <summary>
        /// Page size for the single-page account and favourite listings. GetAllAccounts uses the
        /// larger limit below.
        /// </summary>
        public const int GET_ACCOUNT_LIST_LIMIT = 50;
        /// <summary>
        /// GetAllAccounts requests pages of this size and also advances its startOffset by this
        /// amount after each page, whatever number of records the page held.
        /// </summary>
        public const int GET_ALL_ACCOUNT_LIST_LIMIT = 1000;
        public const int GET_SAFE_LIST_LIMIT = 50;
        public const string MY_REQUESTS = "MyRequests";
        public const string PLATFORMS = "Platforms";
        public const string PREREQUISITES = "Prerequisites";
        /// <summary>
        /// A path on the tenant's root, not on the API root. TryRefreshPlatformToken appends it to
        /// the context URL after replacing the /privilegecloud segment, instead of passing it
        /// through GenerateApiUrl.
        /// </summary>
        public const string REFRESH_TOKEN = "api/idadmin/oauth2/refreshplatformtoken";
        public const string SAFES = "Safes";
        public const string SAML_LOGON = "logon/saml";
        /// <summary>
        /// Read only by GetOnPremTimeout. Cloud tenants get their session lifetime from the token
        /// refresh instead.
        /// </summary>
        public const string TIMEOUT = "Settings/Timeout";
        public const string USERS = "Users";

        /// <summary>
        /// Names of built-in vault safes. The comment notes the list may grow, so matching against
        /// it cannot be taken as complete.
        /// </summary>
        public static readonly string[] SystemSafes = new string[]
        {
            "System",
            "VaultInternal",
            "Notification Engine",
            "PVWAConfig",
            "PVWAPrivateUserPrefs",
            "PVWAPublicData",
            "PVWAReports",
            "PVWATaskDefinitions",
            "PVWATicketingSystem",
            "PVWAUserPrefs",
            "PasswordManager",
            "PasswordManager_ADInternal",
            "PasswordManager_info",
            "PasswordManager_workspace",
            "PasswordManagerShared",
            "PasswordManager_Pending"
        }; //This list is not exhaustive and could have new safes later

        public static readonly string[] SystemSafesInternal = new string[]
        {
            "RDM_Settings"
        }; //These safes belong to RDM for storing his stuff and should not appear in RDM

        #endregion

        #region Fields
        /// <summary>
        /// A process-wide cache of signed-in contexts shared by every caller. It is not
        /// synchronized.
        /// </summary>
        private static readonly ContextCollection Contexts = new ContextCollection();
        #endregion

        #region Public Methods
        /// <summary>
        /// Only runs for cloud tenants. The first request follows redirects without a cookie
        /// container, to find where the tenant URL lands. The second request replays that final URI
        /// with the context's container, so its cookies are collected for later cloud calls. All
        /// errors are logged and swallowed, so sign-in never fails here.
        /// </summary>
        public static void LoadAllCloudCookies(CyberArkContext context)
        {
            // The cloud test is a case-insensitive substring match on the whole URL, so the text
            // anywhere in the host or path selects the cloud path. On-premises URLs return here
            // before any request is made.
            if (!context.Url.Contains("cyberark.cloud", StringComparison.OrdinalIgnoreCase))
                return;

            try
            {
                var url = context.Url;

                LogManager.LogDebug("CyberArkManager.LoadAllCloudCookies::Begin", DebugLevel.Info);

                // HttpWebRequest follows redirects by default, so response.ResponseUri below is
                // the address of the last hop, for example the page the tenant URL forwards to,
                // rather than the URL that was requested.
                var webRequest = (HttpWebRequest)WebRequest.Create(url);

                webRequest.Method = "GET";
                webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    // GetResponse already throws WebException for 4xx and 5xx answers, and those
                    // are logged by the catch below. This check therefore only stops other non-200
                    // codes from reaching the second request.
                    if (!ValidateStatusCode(response.StatusCode, url))
                        return;

                    LogManager.LogDebug($"CyberArk loading cookies({context.CookieContainer.Count}) from: {response.ResponseUri}");

                    // The second request targets the final URI directly, so it needs no redirect
                    // to reach the host whose cookies are wanted. It is sent with the context's
                    // container, so the cookies that host sets land there.
                    var cookieRequest = (HttpWebRequest)WebRequest.Create(response.ResponseUri);

                    cookieRequest.Method = "GET";
                    cookieRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                    cookieRequest.CookieContainer = context.CookieContainer;
                    // Only the side effect is needed: the response is disposed at once and its
                    // body is never read. The cookie count logged next shows whether the container
                    // gained anything.
                    cookieRequest.GetResponse().Dispose();

                    LogManager.LogDebug($"CyberArk cookie count: {context.CookieContainer.Count}");
                }
            }
            catch (Exception excpt)
            {
                // Login calls this method from its finally block. An exception escaping from here
                // would replace Login's result, so every failure is logged and the method simply
                // returns.
                LogManager.LogDebugErrorWithoutErrorHandling(excpt);
            }
            finally
            {
                LogManager.LogDebug("CyberArkManager.LoadAllCloudCookies::End", DebugLevel.Info);
            }
        }

        /// <summary>
        /// Renews a cloud session through the identity refresh endpoint, authenticated only by the
        /// session cookies. It copies the new id token from the cookie container into context.Token
        /// with a Bearer prefix and reports the token lifetime in minutes through timeout. It
        /// returns true for a 200 answer whose body parses as JSON, even when no id-token cookie is
        /// found, in which case the old token is kept. Only WebException is caught, so other
        /// exceptions reach the caller after the finally logs the timeout.
        /// </summary>
        public static bool TryRefreshPlatformToken(CyberArkContext context, out int timeout)
        {
            // Set before anything else so every exit reports 0 unless a successful answer
            // overwrites it, including the early return for a null context.
            timeout = 0;

            if (context == null)
                return false;

            try
            {
                // For example, a URL ending in host/privilegecloud becomes host/, and the check
                // below then sees the trailing slash and adds no second one. The replacement is
                // case-insensitive.
                var url = context.Url.Replace("/privilegecloud", "/", StringComparison.OrdinalIgnoreCase);
                // Ensures exactly one separator before REFRESH_TOKEN when the URL had no
                // /privilegecloud segment and no trailing slash of its own.
                if (!url.EndsWith('/'))
                    url += "/";
                url += REFRESH_TOKEN;

                LogManager.LogDebug("CyberArkManager.GetTimeoutRefreshPlatformToken::Begin", DebugLevel.Info);

                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "GET";
                webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                // No Authorization header is added here, unlike the API calls that go through
                // SetRequestDefaultHeader. The refresh relies only on the cookies already in the
                // context's container, such as those gathered by LoadAllCloudCookies or the SAML
                // dialog.
                webRequest.CookieContainer = context.CookieContainer;

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (!ValidateStatusCode(response.StatusCode, url))
                        return false;

                    using (var responseReader = new StreamReader(response.GetResponseStream()))
                    {
                        var getCredentialResponseResult = responseReader.ReadToEnd();
                        LogManager.LogDebug("CyberArkManager.RefreshPlatformToken::Response received", DebugLevel.Info);
                        var responseJsonObject = JObject.Parse(getCredentialResponseResult);

                        // The first cookie whose name contains idToken- is taken, searching every
                        // domain in the container, and its value becomes the new bearer token. The
                        // refresh answer itself is only used for expires_in.
                        var cookie = context.CookieContainer.GetAllCookies().FirstOrDefault(x => x.Name.Contains("idToken-"));

                        if (cookie != null)
                            context.Token = "Bearer " + cookie.Value;

                        // expires_in is in seconds and is reported in whole minutes, rounded down.
                        // For example, 1800 gives 30 and 59 gives 0. A missing value gives 0.
                        timeout = responseJsonObject["expires_in"] == null ? 0 : int.Parse(responseJsonObject["expires_in"].ToString()) / 60;

                        return true;
                    }
                }
            }
            catch (WebException excpt)
            {
                // A WebException covers both HTTP error answers and connection failures. Either
                // way the method logs it and falls through to return false after the finally block
                // records the timeout, which is still 0.
                LogManager.LogDebugErrorWithoutErrorHandling(excpt);
            }
            finally
            {
                LogManager.LogDebug($"CyberArkManager.RefreshPlatformToken::End with timeout {timeout}", DebugLevel.Info);
            }
            return false;
        }

        /// <summary>
        /// Asks the user for a token. An empty or dismissed entry counts as no token.
        /// </summary>
        private static bool TryGetToken(out string token)
        {
            // Login uses the returned text as the password of a second sign-in attempt, so
            // whatever the user types is sent exactly as entered, without trimming.
            token = UIManager.ShowTextFieldDialog(UIResources.gbRadiusToken, null,
                UIResources.lblToken, null, false);

            return !string.IsNullOrEmpty(token);
        }

        /// <summary>
        /// Creates the account from its JSON form. It does nothing unless the context uses the Aim
        /// or Privileged API. Failures are logged, not thrown.
        /// </summary>
        public static void AddAccount(CyberArkContext context, CyberArkAccountV10 account)
        {
            // tryLogin allows one re-sign-in per call. The first 401 clears it, and if Login
            // succeeds the loop sends the request again with the refreshed token. A second 401 no
            // longer matches the filter and falls to the general catch.
            var tryLogin = true;
            // The loop exists only to repeat the request after a re-sign-in. Every other path
            // leaves it with break.
            while (true)
            {
                // The stopwatch is created inside the loop, so a request that is sent again after
                // a re-sign-in is timed as a separate measurement.
                using (DebugStopwatchManager.Create("CyberArk - Api - AddAccount"))
                {
                    // A null context fails this pattern test as well, because null?.ApiVersion
                    // matches neither value, so the method quietly does nothing for it.
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            // A new request object is built on each pass because an HttpWebRequest
                            // is sent only once, and the retry must carry the token that Login
                            // just stored.
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(ACCOUNTS));
                            // The token is read from the context at this point, so after a
                            // successful re-sign-in the resent request carries the updated value.
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "POST";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            // ToJson supplies the whole request body. This method adds no fields
                            // of its own and does not check that required ones are set.
                            var postData = account.ToJson();
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                            using (System.IO.Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            // Error statuses throw from GetResponse before this block, so the
                            // check below only ever sees codes under 400. Anything other than 201
                            // Created is written to the debug log and otherwise ignored.
                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                if (response.StatusCode != HttpStatusCode.Created)
                                {
                                    LogManager.LogDebug(string.Format(MsgResources.LogOutFailedX, response.StatusCode));
                                }
                            }

                            break;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            // Login(context) signs in again with the credentials stored on the
                            // context and updates context.Token in place, so continue resends the
                            // request with the new token. A null result means sign-in failed, and
                            // the original 401 is logged.
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                            break;
                        }
                        catch (Exception excpt)
                        {
                            // Every other failure, including a 401 after the retry, a connection
                            // error or a serialization error, is logged and ends the loop. The
                            // caller gets no signal that the account was not created.
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                            break;
                        }
                    }
                    // Reached when the API-version test fails. Without this break, a context of
                    // another API version would loop forever, since nothing inside the loop
                    // changes it.
                    break;
                }
            }
        }

        /// <summary>
        /// Marks the account as a favourite both on the server and locally. The local flag is set
        /// for any completed response, whatever its status.
        /// </summary>
        public static void AddFavoriteAccount(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - AddFavoriteAccount"))
                {
                    // The same API-version gate and single-retry loop as AddAccount, so a null
                    // context or an unsupported version makes the call a no-op.
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(FAVORITE_ACCOUNTS));
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "POST";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            // The body carries only the account ID. For example, ID 12_3 gives
                            // {"accountId":"12_3"}.
                            var postData = "{\"accountId\":\"" + account.ID + "\"}";
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                            using (System.IO.Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // 201 Created is the expected answer. Other codes under 400 are
                                // only written to the log, and the local flag below is still set.
                                if (response.StatusCode != HttpStatusCode.Created)
                                    LogManager.LogDebug($"CyberArk - Status Code: {response.StatusCode}", DebugLevel.Info);

                                // Set inside the using block, so it runs only when GetResponse
                                // returned. An exception skips it and leaves the local flag as it
                                // was.
                                account.IsFavorite = true;
                            }
                            break;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                            break;
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Creates a safe with only a name. The result is only logged, so callers must read the
        /// safe back to confirm it exists.
        /// </summary>
        public static void AddSafe(CyberArkContext context, string name)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - AddSafe"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            var url = context.GenerateApiUrl(SAFES);
                            var webRequest = (HttpWebRequest)WebRequest.Create(url);
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "POST";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            // Built as a JObject so the name is JSON-escaped. For example, a name
                            // containing a quote is sent with that quote escaped.
                            var inputObject = new JObject();
                            inputObject["safeName"] = name;
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(inputObject.ToString());
                            using (System.IO.Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // The returned bool is ignored, so a status other than 200 is only
                                // logged. GetSafe confirms creation by reading the safe back.
                                ValidateStatusCode(response.StatusCode, url);
                            }

                            break;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                            break;
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                            break;
                        }
                    }
                    break;
                }

            }
        }

        /// <summary>
        /// Checks an exclusive account back in. On failure the message is "ErrorCode -
        /// ErrorMessage" from the server body when present, and falls back to the permissions
        /// message.
        /// </summary>
        public static bool CheckInAccount(CyberArkContext context, string id, out string errorMessage)
        {
            // Starts empty so that a successful check-in reports an empty string rather than the
            // default permissions message.
            errorMessage = string.Empty;

            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - CheckInAccount"))
                {
                    try
                    {
                        // There is no API-version gate here, unlike the account methods above, so
                        // the request is sent for any context. The URL is built from the Accounts,
                        // id and CheckIn segments, in that order.
                        var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(ACCOUNTS, id, CHECK_IN));
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "POST";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // Only 200 counts as success. Other codes under 400 still go through
                            // GetErrorMessageFromResponse, which falls back to the permissions
                            // message if the body is empty.
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                errorMessage = GetErrorMessageFromResponse(response);
                                return false;
                            }

                            return true;
                        }

                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        continue;
                    }
                    catch (WebException webException) when (webException.Response is HttpWebResponse response)
                    {
                        // Reached for any WebException that carries an HTTP response and was not
                        // taken by the first filter, such as a 403, a 404 or a second 401. The
                        // server's error body is turned into the message.
                        errorMessage = GetErrorMessageFromResponse(response);
                        return false;
                    }
                    catch (Exception excpt)
                    {
                        // Failures without an HTTP response, such as a connection error, get the
                        // generic permissions message because there is no server text to show.
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        errorMessage = MsgResources.TheCheckInFailedMakeSureYouHaveSufficientPermissions;
                        return  false;
                    }
                }
            }

            // Each server field is used only if present. With only ErrorCode, the result is the
            // code followed by the default message.
            static string GetErrorMessageFromResponse(HttpWebResponse response)
            {
                // The default message is the starting value, so a missing body returns it
                // unchanged and a body without ErrorMessage keeps it as the text after the code.
                var errorMessage = MsgResources.TheCheckInFailedMakeSureYouHaveSufficientPermissions;
                using (var responseReader = new StreamReader(response.GetResponseStream()))
                {
                    var getCredentialResponseResult = responseReader.ReadToEnd();

                    if (!string.IsNullOrEmpty(getCredentialResponseResult))
                    {
                        var jsonObject = JObject.Parse(getCredentialResponseResult);

                        // JObject's indexer is case-sensitive, so only the exact property names
                        // ErrorMessage and ErrorCode are read. Other casings leave the default in
                        // place.
                        var message = jsonObject["ErrorMessage"];

                        if (message is not null)
                            errorMessage = message.Value<string>();

                        var code = jsonObject["ErrorCode"];

                        // For example, ErrorCode X1 with ErrorMessage Denied gives "X1 - Denied".
                        // With only ErrorCode X1, the result is X1 followed by " - " and the
                        // permissions message.
                        if (code is not null)
                            errorMessage = code.Value<string>() + " - " + errorMessage;
                    }

                    return errorMessage;
                }
            }
        }

        /// <summary>
        /// Puts every vault field of the credential back to its default, including the stored
        /// password. A null credential is ignored.
        /// </summary>
        public static void ClearCredentials(CredentialsConnection credentials)
        {
            if (credentials == null)
                return;

            // Enum fields go back to specific values, not necessarily their zero values: the Aim
            // API, the Cyberark authentication mode, Address as the domain field, domain search
            // disabled and the r1 credential source.
            credentials.CyberArkAAMConnectionID = string.Empty;
            credentials.CyberArkAccountID = string.Empty;
            credentials.CyberArkAlwaysPromptWithList = false;
            credentials.CyberArkApiVersion = CyberArkApiVersion.CyberArkAim;
            credentials.CyberArkAppendRSASecurIDCodeToPassword = false;
            credentials.CyberArkAskForReason = false;
            credentials.CyberArkAskForTicket = false;
            credentials.CyberArkAuthenticationMode = CyberArkAuthenticationMode.Cyberark;
            credentials.CyberArkDomainCustomField = string.Empty;
            credentials.CyberArkDomainField = CyberArkDomainField.Address;
            credentials.CyberArkDomainSearchMethod = CyberArkDomainSearchMethod.Disable;
            credentials.CyberArkKeywords = string.Empty;
            // Only the credential object is changed. Any CyberArkContext already cached in
            // Contexts keeps its own password and token, so sessions signed in with these settings
            // stay usable.
            credentials.CyberArkPassword = string.Empty;
            credentials.CyberArkRSASecurIDConnectionID = string.Empty;
            credentials.CyberArkRSASecurIDCredentialSource = CyberArkRSASecurIDCredentialSource.r1;
            credentials.CyberArkRSASecurIDUserVaultSearchString = string.Empty;
            credentials.CyberArkTicketingSystem = string.Empty;
            credentials.CyberArkUrl = string.Empty;
            credentials.CyberArkUseMyAccountSettings = false;
            credentials.CyberArkUsername = string.Empty;
            credentials.CyberArkVirtualDirectoryName = string.Empty;
        }

        /// <summary>
        /// Deletes the account and returns true only for the status checked below. Failures and
        /// other API versions give false.
        /// </summary>
        public static bool DeleteAccount(CyberArkContext context, string id)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - DeleteAccount"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            // The account ID is the last URL segment, so the DELETE targets
                            // Accounts/{id} and no body is sent.
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(ACCOUNTS, id));
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "DELETE";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // Both 204 and 200 count as success here. That is why
                                // ValidateStatusCode, which accepts only 200, is not used for this
                                // check.
                                if (response.StatusCode != HttpStatusCode.NoContent && response.StatusCode != HttpStatusCode.OK)
                                {
                                    LogManager.LogDebug(string.Format(MsgResources.LogOutFailedX, response.StatusCode));
                                    return false;
                                }
                                return true;
                            }

                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if (Login(context) != null)
                                continue;

                            // After a failed re-sign-in the 401 is logged and control leaves the
                            // catch, reaching the return false below rather than looping again.
                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        }
                    }
                    // Reached when the API-version gate fails and after every logged failure, so
                    // false covers both an unsupported context and a failed delete.
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the favourite mark. The account ID goes in a DELETE body, and the local flag is
        /// cleared for any completed response.
        /// </summary>
        public static void DeleteFavoriteAccount(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - DeleteFavoriteAccount"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            // The same FavoriteAccounts URL as AddFavoriteAccount. Only the verb
                            // differs, and the account is named in the request body, not in the
                            // path.
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(FAVORITE_ACCOUNTS));
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "DELETE";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            var postData = "{\"accountId\":\"" + account.ID + "\"}";
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                            using (System.IO.Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // 204 No Content is the expected answer here, unlike the 201 that
                                // the add call expects. Any other code under 400 is only logged.
                                if (response.StatusCode != HttpStatusCode.NoContent)
                                    LogManager.LogDebug($"CyberArk - Status Code: {response.StatusCode}", DebugLevel.Info);

                                // Cleared whenever GetResponse returned, so a 200 or any other
                                // status that does not throw also unmarks the account locally.
                                account.IsFavorite = false;
                            }
                            break;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                            break;
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The request ID sent is the safe name and the request ID joined by '_'. For example, safe
        /// "S1" with request 7 gives "S1_7". Any completed response returns true and only logs a
        /// status other than 204.
        /// </summary>
        public static bool DeleteRequest(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - DeleteRequest"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            // For example, safe S1 with request 7 gives S1_7. An empty safe name
                            // gives _7, and a null RequestID contributes nothing after the
                            // underscore.
                            var id = account.SafeName + "_" + account.RequestID;
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(MY_REQUESTS, id));
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "DELETE";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                if (response.StatusCode != HttpStatusCode.NoContent)
                                    LogManager.LogDebug($"CyberArk - Status Code: {response.StatusCode}", DebugLevel.Info);

                                return true;
                            }
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        }
                    }
                    // False covers an unsupported API version or null context, a failed re-sign-in
                    // after 401, and any other exception, which is logged first.
                    return false;
                }
            }
        }

        /// <summary>
        /// Downloads a platform as raw bytes, or null on failure. It uses HttpClient, which does
        /// not throw WebException, so the 401 re-sign-in branch never runs here, and the session
        /// cookies are not sent.
        /// </summary>
        public static byte[] ExportPlatform(CyberArkContext context, string platformId)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - ExportPlatform"))
                {
                    try
                    {
                        // The POST goes to Platforms/{platformId}/Export with no body, since null
                        // is passed as the content.
                        var url = context.GenerateApiUrl(PLATFORMS, platformId, "Export");
                        LogManager.LogDebug("CyberArkManager.ExportPlatform::Begin", DebugLevel.Info);

                        // The Authorization header is set on the HttpClient itself, since it does
                        // not go through SetRequestDefaultHeader.
                        using var httpClient = new HttpClient() { DefaultRequestHeaders = { { "Authorization", context.Token } } };

                        // .Result blocks the calling thread until the request completes. A
                        // transport failure arrives wrapped in an AggregateException, which the
                        // general catch logs before null is returned.
                        using var response = httpClient.PostAsync(url, null).Result;

                        // HttpClient returns error statuses as ordinary responses, so a 404 or 500
                        // ends here with null and only the status and URL are logged.
                        if (!ValidateStatusCode(response.StatusCode, url))
                            return null;

                        // The whole package is buffered into one array. Callers receive the raw
                        // bytes and must handle null on any failure.
                        return response.Content.ReadAsByteArrayAsync().Result;
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.ExportPlatform::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Looks up the token-code credential in the private vault by name. It returns false when
        /// no ID comes back or the user declines to pick another. When the lookup yields the empty
        /// GUID, the user is offered a list of matching credentials, and whatever the dialog
        /// returns is accepted, possibly null.
        /// </summary>
        public static bool FindUserVaultRSASecurIDConnection(string searchString, ref Connection rsaConnection)
        {
            // The search is limited to credential entries of the CyberArkRSASecurID resolver type,
            // so an entry with the same name but another type is not matched.
            var param = new PrivateVaultSearchParameter();
            param.SearchString = searchString;
            param.ConnectionTypes = new [] { ConnectionType.Credential };
            param.CredentialResolverTypes = new[] { CredentialResolverConnectionType.CyberArkRSASecurID };

            var connection = PrivateConnectionManager.FindConnectionIDByName(param);
            // GetConnectionID gives the ID as a string. A null entry makes connectionId null, and
            // the method returns false without asking the user anything.
            var connectionId = connection?.GetConnectionID();

            if (connectionId == null)
                return false;

            // The empty-GUID string leads to the manual choice below instead of a direct lookup.
            // The user is asked first, and any answer other than Yes ends the method with false.
            if (connectionId == GuidExtensions.EmptyGuidString)
            {
                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToSelectAnotherCredential,
                    searchString)) != DialogResult.Yes)
                    return false;

                // The picker is offered every private-vault credential of the same resolver type,
                // not only those whose names match searchString.
                var filteredConnections = PrivateConnectionManager.Connections.Where(x =>
                        x.ConnectionType == ConnectionType.Credential && x.Credentials.CredentialType == CredentialResolverConnectionType.CyberArkRSASecurID)
                        .ToArray();

                var dialogConnection = Kernel.UIService.SelectCredential(filteredConnections);
                rsaConnection = dialogConnection;
                return true;
            }

            // For a real ID the connection is loaded from the private vault engine. Whatever that
            // lookup returns, even null, is stored in rsaConnection, and the method still returns
            // true.
            rsaConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connectionId);
            return true;
        }
        /// <summary>
        /// Returns the account, or CyberArkAccountV10.Empty on any failure, so callers test for
        /// that value instead of null. When the domain method is OtherField, the chosen field
        /// overrides the domain. A record without an ID is returned as received.
        /// </summary>
        public static CyberArkAccountV10 GetAccount(CyberArkContext context, string accountID, CyberArkDomainSearchMethod domainSearchMethod, CyberArkDomainField domainField, string domainCustomField)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccount"))
                {
                    try
                    {
                        // accountID becomes the last path segment, so the GET reads
                        // Accounts/{accountID}.
                        var url = context.GenerateApiUrl(ACCOUNTS, accountID);
                        LogManager.LogDebug("CyberArkManager.GetAccount::Begin - AccountID: " + accountID, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // Empty is returned rather than null on every failure path, so callers
                            // test for that value instead of checking for null.
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return CyberArkAccountV10.Empty;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // domainCustomField is handed to the parser, and the CustomField
                                // case below reads the resulting account.DomainCustomField.
                                var account = CyberArkAccountV10.FromAccountJson(
                                    JObject.Parse(responseReader.ReadToEnd()),
                                    domainCustomField);
                                // A record without an ID skips the domain resolution below, so its
                                // Domain is whatever the parser set.
                                if (null == account.ID)
                                {
                                    LogManager.LogDebug("CyberArk GetAccount Abnormal condition, received null id", DebugLevel.Info);
                                    return account;
                                }

                                LogManager.LogDebug(
                                    $"CyberArkManager.GetAccount::received ID {account.ID}, Name {account.Name}, Address = {account.Address}, Username = {account.Username}, SafeName = {account.SafeName}", DebugLevel.Info);

                                // For every other search method the parsed Domain is kept
                                // unchanged and none of the switch cases run.
                                if (domainSearchMethod == CyberArkDomainSearchMethod.OtherField)
                                {
                                    // A domainField value outside these cases leaves Domain as
                                    // parsed. Only the log line after the switch runs.
                                    switch (domainField)
                                    {
                                        // Address and RemoteMachine share this branch, so both
                                        // copy the account's address. For example, an address of
                                        // srv01 makes Domain srv01.
                                        case CyberArkDomainField.Address:
                                        case CyberArkDomainField.RemoteMachine:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccount::Using Address field for domain", DebugLevel.Info);
                                                account.Domain = account.Address;
                                            } break;
                                        case CyberArkDomainField.LogonDomain:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccount::Using LogonDomain field for domain", DebugLevel.Info);
                                                account.Domain = account.LogonDomain;
                                            } break;
                                        case CyberArkDomainField.CustomField:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccount::Using custom field " + domainCustomField + " for domain", DebugLevel.Info);
                                                account.Domain = account.DomainCustomField;
                                            } break;
                                    }
                                    LogManager.LogDebug("CyberArkManager.GetAccount::domain resolved to " + account.Domain, DebugLevel.Info);
                                }
                                return account;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccount::End - AccountID: " + accountID, DebugLevel.Info);
                    }
                    // Every caught failure ends at this return, including a 401 whose re-sign-in
                    // failed, so callers always receive Empty rather than an exception.
                    return CyberArkAccountV10.Empty;
                }
            }
        }

        /// <summary>
        /// Lists the users who may approve access to an account. On a failed status it returns
        /// null. On an exception it returns whatever was collected so far, which is normally an
        /// empty list.
        /// </summary>
        public static List<(string ID, string Name)> GetAccountConfirmers(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccountConfirmers"))
                {
                    // result is created before the try so that the final return can hand back
                    // whatever had been added when an exception occurred.
                    var result = new List<(string ID, string Name)>();
                    try
                    {
                        // The confirmers endpoint is nested under the account, as
                        // Accounts/{ID}/Confirmers.
                        var url = context.GenerateApiUrl(ACCOUNTS, account.ID, CONFIRMERS);
                        LogManager.LogDebug("CyberArkManager.GetAccountConfirmers::Begin", DebugLevel.Info);

                        // The ?? only replaces a null URL. An empty URL makes WebRequest.Create
                        // throw UriFormatException, which is logged below, and an empty list is
                        // returned.
                        var webRequest = (HttpWebRequest)WebRequest.Create(url ?? "");
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        // The using declaration keeps the response open until the try block is
                        // left, so the stream readers below can still read from it.
                        using var response = (HttpWebResponse)webRequest.GetResponse();
                        if (!ValidateStatusCode(response.StatusCode, url))
                            return null;

                        using var responseBodyStream = new StreamReader(response.GetResponseStream());
                        using var jsonReader = new JsonTextReader(responseBodyStream);

                        // Deserializing without a target type yields a JToken, and the dynamic
                        // variable lets the foreach below walk it as a sequence of JToken entries.
                        dynamic users = new JsonSerializer().Deserialize(jsonReader);
                            
                        //`users` should be a sequence only in the documented case. However, if in the future another group/user type is added to `confirmers`, this would fail. Adding a `users != null` hedge
                        if (users != null)
                            foreach (JToken user in users)
                            {
                                // A missing ID or Name gives null in that slot of the tuple. The
                                // user is still added rather than skipped.
                                result.Add((user["ID"]?.ToString(), user["Name"]?.ToString()));
                            }
                        return result;
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccountConfirmers::End", DebugLevel.Info);
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Fetches an account's extended details. When fillMissingInformation is set and the user
        /// name comes back empty, the basic account record is fetched and used instead. The
        /// connection components, displayed actions and lock state are copied onto it from the
        /// extended record, because only the extended call returns those. With throwOnError set,
        /// failures rethrow instead of returning CyberArkAccountV10.Empty.
        /// </summary>
        public static CyberArkAccountV10 GetAccountExtended(CyberArkContext context, string accountID, CyberArkDomainSearchMethod domainSearchMethod, CyberArkDomainField domainField, string domainCustomField, bool fillMissingInformation = false, bool throwOnError = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccountExtended"))
                {
                    try
                    {
                        // The first request goes to ExtendedAccounts/{accountID}. The optional
                        // fallback below reads the basic Accounts record.
                        var url = context.GenerateApiUrl(ACCOUNTS_EXTENDED, accountID);
                        LogManager.LogDebug("CyberArkManager.GetAccountExtended::Begin - AccountID: " + accountID, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // A non-200 status returns Empty even when throwOnError is set,
                            // because no exception is raised on this path.
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return CyberArkAccountV10.Empty;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var responseBodyJsonObject = JObject.Parse(responseReader.ReadToEnd());
                                // The extended payload is assumed to lack the account ID, so the
                                // requested ID is added before parsing.
                                responseBodyJsonObject.Add(new JProperty("AccountID", accountID));
                                var account = CyberArkAccountV10.FromExtendedAccountJson(
                                    responseBodyJsonObject,
                                    domainCustomField);
                                
                                if (null == account.ID)
                                {
                                    LogManager.LogDebug("CyberArk GetAccountExtended Abnormal condition, received null id", DebugLevel.Info);
                                    return account;
                                }

                                LogManager.LogDebug(
                                    $"CyberArkManager.GetAccountExtended::received ID {account.ID}, Name {account.Name}, Address = {account.Address}, Username = {account.Username}, SafeName = {account.SafeName}", DebugLevel.Info);

                                // The domain switch runs only when the OtherField method is
                                // chosen. Address and RemoteMachine both take the account's
                                // address.
                                if (domainSearchMethod == CyberArkDomainSearchMethod.OtherField)
                                {
                                    switch (domainField)
                                    {
                                        case CyberArkDomainField.Address:
                                        case CyberArkDomainField.RemoteMachine:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccountExtended::Using Address field for domain", DebugLevel.Info);
                                                account.Domain = account.Address;
                                            } break;
                                        case CyberArkDomainField.LogonDomain:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccountExtended::Using LogonDomain field for domain", DebugLevel.Info);
                                                account.Domain = account.LogonDomain;
                                            } break;
                                        case CyberArkDomainField.CustomField:
                                            {
                                                LogManager.LogDebug("CyberArkManager.GetAccountExtended::Using custom field " + domainCustomField + " for domain", DebugLevel.Info);
                                                account.Domain = account.DomainCustomField;
                                            } break;
                                    }
                                    LogManager.LogDebug("CyberArkManager.GetAccountExtended::domain resolved to " + account.Domain, DebugLevel.Info);
                                }

                                //If username is empty, account probably had "Get Account" permissions but didn't have enough permissions for extended detail. Fill missing information with Get Account information
                                if (fillMissingInformation && string.IsNullOrEmpty(account.Username))
                                {
                                    // The url variable is reused for the basic record, so the
                                    // status log for the fallback names Accounts/{accountID}
                                    // rather than the extended URL.
                                    url = context.GenerateApiUrl(ACCOUNTS, accountID);
                                    var extendedAccountRequest = (HttpWebRequest)WebRequest.Create(url);
                                    SetRequestDefaultHeader(extendedAccountRequest, context.Token);
                                    extendedAccountRequest.Method = "GET";
                                    extendedAccountRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                                    extendedAccountRequest.CookieContainer = context.CookieContainer;

                                    using (var extendedResponse = (HttpWebResponse)extendedAccountRequest.GetResponse())
                                    {
                                        // If the basic record cannot be read with a 200, the
                                        // extended record is returned as it stands, with its empty
                                        // user name.
                                        if (!ValidateStatusCode(extendedResponse.StatusCode, url))
                                            return account;

                                        using (var extendedResponseReader = new StreamReader(extendedResponse.GetResponseStream()))
                                        {
                                            // An empty custom field name is passed, and the
                                            // replacement record does not go through the domain
                                            // switch above. Its Domain is therefore whatever
                                            // FromAccountJson sets, whatever domainSearchMethod
                                            // was requested.
                                            var extendedAccount = CyberArkAccountV10.FromAccountJson(
                                                JObject.Parse(extendedResponseReader.ReadToEnd()),
                                                string.Empty);

                                            // IsNullOrEmpty is used here, so both a null and an
                                            // empty ID keep the extended record instead of
                                            // replacing it.
                                            if (string.IsNullOrEmpty(extendedAccount.ID))
                                            {
                                                LogManager.LogDebug("CyberArk GetFavoritesExtended::Account ID not found", DebugLevel.Info);
                                                return account;
                                            }

                                            //Copy over missing information (previously not set from extended account data)
                                            extendedAccount.ConnectionComponents = account.ConnectionComponents;
                                            extendedAccount.DefaultConnectionComponent = account.DefaultConnectionComponent;
                                            extendedAccount.DisplayedActions = account.DisplayedActions;
                                            extendedAccount.LockedBy = account.LockedBy;

                                            // From here the basic record, carrying the copied
                                            // connection components, displayed actions and lock
                                            // state, is what the caller receives.
                                            account = extendedAccount;
                                        }
                                    }
                                }
                                return account;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        // The bare throw rethrows the original exception with its stack trace. The
                        // finally block still logs the end marker before the exception leaves the
                        // method.
                        if (throwOnError)
                            throw;
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        if (throwOnError)
                            throw;
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccountExtended::End - AccountID: " + accountID, DebugLevel.Info);
                    }
                    return CyberArkAccountV10.Empty;
                }
            }
        }
        /// <summary>
        /// Returns the password text, an empty string when policy forbids retrieval, or null on
        /// failure. These three results must stay distinct for callers. The reason, ticket and
        /// machine values are sent as given, and the body asks to show the password, not to use it.
        /// </summary>
        public static string GetAccountPassword(CyberArkContext context, string accountId, string reason, string ticketingSystemName, string ticketId, string machine = "")
        {
            // The policy check comes before any request, so no network call is made when retrieval
            // is disabled, and the empty string is returned at once.
            if(PolicyManager.Policy.DisableCyberArkPasswordRetrieval)
                return string.Empty;

            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccountPassword"))
                {
                    try
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccountPassword::Begin - Account:" + accountId + " - Machine:" + machine, DebugLevel.Info);

                        // The POST goes to Accounts/{accountId}/Password/Retrieve. The last
                        // segment already contains a slash and is passed as one piece.
                        var url = context.GenerateApiUrl(ACCOUNTS, accountId, "Password/Retrieve");

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "POST";

                        // A null reason, ticketing system or ticket ID becomes a JSON null in the
                        // body. Version is always 0, and Machine is an empty string unless the
                        // caller passes one.
                        var jobj = new JObject()
                        {
                            ["reason"] = reason,
                            ["TicketingSystemName"] = ticketingSystemName,
                            ["TicketId"] = ticketId,
                            ["Version"] = 0,
                            ["ActionType"] = "show",
                            ["isUse"] = false,
                            ["Machine"] = machine
                        };
                        var bytes = System.Text.Encoding.UTF8.GetBytes(jobj.ToString());
                        // ContentLength is the UTF-8 byte count, not the character count, so a
                        // reason with non-ASCII letters is measured correctly.
                        webRequest.ContentLength = bytes.Length;
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;
                        using (var stream = webRequest.GetRequestStream())
                        {
                            stream.Write(bytes, 0, bytes.Length);
                        }

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // The body is the password as a JSON string literal. For example,
                                // the six-character body "a\"b" loses its outer quotes to give
                                // a\"b, and the unescape step below then gives a"b. The outer trim
                                // runs whenever a quote appears anywhere and the body has at least
                                // two characters, so a body of just "" becomes an empty password.
                                var password = responseReader.ReadToEnd();

                                //Revert JsonConvert.SerializeObject behavior added in ".net core v24.3" release
                                if (!string.IsNullOrEmpty(password) && password.Length >= 2 && password.Contains('"')) //Case of empty string
                                    password = password.Substring(1, password.Length - 2);

                                // The quote step runs before the backslash step. Reversing them
                                // would change passwords that contain a backslash next to a quote.
                                if (!string.IsNullOrEmpty(password) && password.Contains("\\\""))
                                {
                                    LogManager.LogDebug("CyberArkManager.GetAccountPassword::unescaping case alpha", DebugLevel.Info);
                                    // For example, after the trim, a\"b becomes a"b. Only this one
                                    // escape sequence is handled here, and other JSON escapes such
                                    // as \n are left as they are.
                                    password = password.Replace("\\\"", "\"");
                                }

                                if (!string.IsNullOrEmpty(password) && password.Contains(@"\\"))
                                {
                                    LogManager.LogDebug("CyberArkManager.GetAccountPassword::unescaping case beta", DebugLevel.Info);
                                    // For example, the body "c:\\x" becomes c:\\x after the trim
                                    // and then c:\x here. Each doubled backslash collapses to a
                                    // single one.
                                    password = password.Replace(@"\\", @"\");
                                }
                                return password;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        // After a failed re-sign-in the 401 is logged and control reaches the
                        // return null below, so the loop ends without another request.
                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        return null;
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccountPassword::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Asks the vault to open a session of the account through the PSM: the answer is the RDP file's content that
        /// connects through the PSM server. Any failure returns null (the vault's error message is logged).
        /// </summary>
        public static string PSMConnect(CyberArkContext context, string accountId, CyberArkPSMConnectParameters parameters)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - PSMConnect"))
                {
                    try
                    {
                        LogManager.LogDebug("CyberArkManager.PSMConnect::Begin - Account:" + accountId, DebugLevel.Info);

                        var url = context.GenerateApiUrl(ACCOUNTS, accountId, "PSMConnect");

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "POST";

                        // The parameters object is serialized with JsonConvert's default settings,
                        // so its property names go out as CyberArkPSMConnectParameters declares
                        // them.
                        var bytes = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
                        webRequest.ContentLength = bytes.Length;
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;
                        using (var stream = webRequest.GetRequestStream())
                        {
                            stream.Write(bytes, 0, bytes.Length);
                        }

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // The body is returned unparsed, with no trimming or unescaping,
                                // unlike GetAccountPassword. The caller receives the text exactly
                                // as the server sent it.
                                return responseReader.ReadToEnd();
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (WebException webException) when (webException.Response != null)
                    {
                        // The body of the failed response is read as the vault's error object, so
                        // its ErrorCode and ErrorMessage appear in the debug log next to the
                        // exception.
                        using (var responseReader = new StreamReader(webException.Response.GetResponseStream()))
                        {
                            // DeserializeObject returns null for an empty body, which is why the
                            // log line reads both fields with null-conditional access.
                            var error = JsonConvert.DeserializeObject<CyberArkPSMConnectResponse>(responseReader.ReadToEnd());
                            LogManager.LogDebug($"CyberArkManager.PSMConnect::{error?.ErrorCode} {error?.ErrorMessage}", DebugLevel.Info);
                        }

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        return null;
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        return null;
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.PSMConnect::End", DebugLevel.Info);
                    }
                    // Reached only after a failed re-sign-in. Every other path returns earlier,
                    // either with the body or with null from a catch.
                    return null;
                }
            }
        }

        /// <summary>
        /// Asks which prerequisites a connection needs, such as a reason or ticket, optionally for
        /// one connection component. Any failure returns null.
        /// </summary>
        public static CyberArkPrerequisites GetAccountPrerequisites(CyberArkContext context, CyberArkAccountV10 account, string connectionComponent = null)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccountPrerequisites"))
                {
                    try
                    {
                        // Built from Accounts/{ID}/Prerequisites. A null account makes the ID read
                        // throw here, and that is logged, giving null.
                        var url = context.GenerateApiUrl(ACCOUNTS, account.ID, PREREQUISITES);

                        // The query starts empty, so the component becomes the first parameter and
                        // gets a '?'.
                        var query = AppendUrlParameter("", () => !string.IsNullOrEmpty(connectionComponent), "connectionComponent", connectionComponent, "=");

                        LogManager.LogDebug("CyberArkManager.GetAccountPrerequisites::Begin", DebugLevel.Info);

                        // For example, component RDP1 gives url + "?connectionComponent=RDP1".
                        // With no component the query is empty and the bare URL is used.
                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // The status log shows the URL without its query string, so two
                            // component variants of the same request log the same URL.
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            using (var jsonReader = new JsonTextReader(responseReader))
                            {
                                var serializer = new JsonSerializer();
                                // Deserialize returns null for an empty body, and that null is
                                // returned to the caller as if the call had failed.
                                CyberArkPrerequisites prerequisites = serializer.Deserialize<CyberArkPrerequisites>(jsonReader);

                                LogManager.LogDebug(() => $"Prerequisites for " + url + ":\r\n" + JsonConvert.SerializeObject(prerequisites, Formatting.Indented), DebugLevel.Info);

                                return prerequisites;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetAccountPrerequisites::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Fetches one page of at most 50 accounts, optionally restricted to a safe or a search
        /// text. Accounts in excluded safes are counted and left out unless force is set. The
        /// second value is how many were excluded. A failed call returns an empty list with 0, not
        /// null.
        /// </summary>
        public static (List<CyberArkAccountV10>, int) GetAccounts(CyberArkContext context, string safeName, int offset, string domainCustomField = "", bool throwOnError = false, bool force = false, string filter = "")
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccounts"))
                {
                    // result is shared with the finally block, which logs how many accounts were
                    // kept, and it is also what the failure return hands back.
                    var result = new List<CyberArkAccountV10>();
                    try
                    {
                        //Application path=PVWAApp/api/Accounts/?sort=UserName&search=test1&offset=0&limit=25
                        var url = context.GenerateApiUrl(ACCOUNTS);
                        // The query starts with ?&, so AppendUrlParameter sees a non-empty string
                        // and joins later parameters with &. For offset 100 it reads
                        // ?&sort=UserName&offset=100&limit=50.
                        var query = $"?&sort=UserName&offset={offset}&limit={GET_ACCOUNT_LIST_LIMIT}";
                        // The filter value is URL-encoded as a whole, so the safe name is matched
                        // exactly. For example, safe "A B" adds "&filter=safename eq A+B".
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(safeName), "filter", safeName, "=safename eq ");
                        // The search text is URL-encoded. For example, filter web 01 adds
                        // &search=web+01.
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(filter), "search", filter);

                        LogManager.LogDebug("CyberArkManager.GetAccounts::Begin - Query: " + query, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // A failed status returns the empty list with 0, so callers see an
                            // empty page rather than null.
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return new ValueTuple<List<CyberArkAccountV10> /*account*/, int /*excludedCount*/>(result, 0);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // value is the array key in this endpoint's answer. Without it
                                // nothing is parsed, and the empty list is returned with 0.
                                if (null == resultObject["value"])
                                {
                                    LogManager.LogDebug("CyberArk GetAccounts Failed: value is null", DebugLevel.Info);
                                    return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                                }

                                var excludedSafeCount = 0;
                                
                                foreach (var child in resultObject["value"])
                                {
                                    // An empty custom field name is passed to the parser for each
                                    // list entry.
                                    var account = CyberArkAccountV10.FromAccountJson((JObject)child, "");
                                    if (null == account.ID)
                                    {
                                        LogManager.LogDebug("CyberArk GetAccounts Abnormal condition, skipping null id", DebugLevel.Info);
                                        continue;
                                    }

                                    // With force set, accounts in excluded safes are neither
                                    // skipped nor counted, so the second value stays 0.
                                    if (!force && OptionManager.Options.IsCyberArkExcludedSafe(account.SafeName))
                                    {
                                        excludedSafeCount++;
                                        continue;
                                    }

                                    result.Add(account);
                                }

                                // For example, a page of 50 with 3 accounts in excluded safes
                                // returns 47 accounts and 3.
                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        // With throwOnError set, a 401 whose re-sign-in failed is rethrown before
                        // it is logged, so the caller's handler sees the original exception.
                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetAccounts::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                        // Reached after a logged failure. Accounts parsed before the error are
                        // returned, but the excluded count is reported as 0.
                        return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                }
            }
        }
        /// <summary>
        /// Extended variant of GetAccounts. It loads the favourite IDs first to flag each account,
        /// and it uses the Safe and SavedFilter parameters instead of a filter expression. Unlike
        /// GetAccounts, failures return a null list.
        /// </summary>
        public static (List<CyberArkAccountV10>, int) GetAccountsExtended(CyberArkContext context, string safeName, int offset, string domainCustomField = "", bool throwOnError = false, bool force = false, string filter = "")
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAccountsExtended"))
                {
                    var result = new List<CyberArkAccountV10>();
                    try
                    {
                        //Fields available for search: name,username,safename,platformid,address
                        //Application path=PasswordVault/API/ExtendedAccounts/?sort=UserName&search=test1&offset=0&limit=25
                        var favoriteAccounts = GetFavoriteAccounts(context);

                        var url = context.GenerateApiUrl(ACCOUNTS_EXTENDED);
                        // SavedFilter=Regular limits the list to ordinary accounts, as opposed to
                        // the Favorites filter used below.
                        var query = $"?sort=UserName&offset={offset}&SavedFilter=Regular&limit={GET_ACCOUNT_LIST_LIMIT}";
                        // The safe name goes into a plain Safe parameter and is encoded. For
                        // example, safe A B adds &Safe=A+B.
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(safeName), "Safe", safeName);
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(filter), "search", filter);

                        LogManager.LogDebug("CyberArkManager.GetAccountsExtended::Begin - Query: " + query, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // The extended answer keeps its records under the Accounts key,
                                // the same text as the ACCOUNTS path constant. A missing key gives
                                // a null list.
                                if (null == resultObject[ACCOUNTS])
                                {
                                    LogManager.LogDebug("CyberArk GetAccountsExtended Failed: Accounts is null", DebugLevel.Info);
                                    return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);
                                }

                                var excludedSafeCount = 0;

                                foreach (var resultJObject in resultObject[ACCOUNTS])
                                {
                                    // domainCustomField is passed to the extended parser for each
                                    // record, unlike GetAccounts, which passes an empty name.
                                    var account = CyberArkAccountV10.FromExtendedAccountJson((JObject)resultJObject, domainCustomField);
                                    if (null == account.ID)
                                    {
                                        LogManager.LogDebug("CyberArk GetAccountsExtended Abnormal condition, skipping null id", DebugLevel.Info);
                                        continue;
                                    }

                                    if (!force && OptionManager.Options.IsCyberArkExcludedSafe(account.SafeName))
                                    {
                                        excludedSafeCount++;
                                        continue;
                                    }

                                    // A HashSet makes each favourite test a constant-time lookup.
                                    account.IsFavorite = favoriteAccounts.Contains(account.ID);
                                    result.Add(account);
                                }
                                
                                // For example, 50 records with 2 in excluded safes and 5
                                // favourites give 48 accounts, up to 5 of them flagged, and 2.
                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetAccountsExtended::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);
                }
            }
        }

        /// <summary>
        /// Pages through every account in steps of 1000 until the number kept plus the number
        /// excluded equals the server's count, or a page comes back empty. Accounts skipped for a
        /// null ID count toward neither, so after any such skip only the empty page ends it.
        /// </summary>
        public static (List<CyberArkAccountV10>, int) GetAllAccounts(CyberArkContext context, string safeName, bool throwOnError = false, bool force = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetAllAccounts"))
                {
                    // result collects accounts across every page. The missing-value return below
                    // hands back what earlier pages gathered.
                    var result = new List<CyberArkAccountV10>();
                    try
                    {
                        var url = context.GenerateApiUrl(ACCOUNTS);
                        var startOffset = 0;
                        // For example, with a server count of 2500 and nothing excluded, pages at
                        // offsets 0, 1000 and 2000 bring 1000, 1000 and 500 records, and the loop
                        // stops once 2500 is reached.
                        var limit = GET_ALL_ACCOUNT_LIST_LIMIT;
                        var excludedSafeCount = 0;
                        var mustFetch = true;

                        while (mustFetch)
                        {
                            // The empty search parameter keeps the query shape the server expects
                            // for listing all accounts.
                            var query = $"?search=&sort=UserName&offset={startOffset}&limit={limit}";
                            // The safe filter is added again on each page, because the query is
                            // rebuilt from scratch with the new offset.
                            query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(safeName), "filter", safeName, "=safename eq ");
                            LogManager.LogDebug("CyberArkManager.GetAllAccounts::Begin - Query: " + query, DebugLevel.Info);

                            var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "GET";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // A failed status on any page discards the pages already gathered
                                // and returns a null list.
                                if (!ValidateStatusCode(response.StatusCode, url))
                                    return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);

                                using (var responseReader = new StreamReader(response.GetResponseStream()))
                                {
                                    var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                    if (null == resultObject["value"])
                                    {
                                        LogManager.LogDebug("CyberArk GetAllAccounts Failed: value is null", DebugLevel.Info);
                                        // A missing value array returns the accounts gathered so
                                        // far on earlier pages, with their excluded count.
                                        return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                                    }
                                    
                                    // A page without a count yields null instead of partial
                                    // results, because the stopping rule depends on that total.
                                    if (null == resultObject["count"])
                                    {
                                        LogManager.LogDebug("CyberArk GetAllAccounts returned no values", DebugLevel.Info);
                                        return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);
                                    }

                                    // count is read again from each page, and the stopping test
                                    // below compares against the latest value.
                                    var totalFetched = resultObject["count"].Value<int>();

                                    foreach (var child in resultObject["value"])
                                    {
                                        var account = CyberArkAccountV10.FromAccountJson((JObject)child, "");
                                        if (null == account.ID)
                                        {
                                            LogManager.LogDebug("CyberArk GetAllAccounts Abnormal condition, skipping null id", DebugLevel.Info);
                                            continue;
                                        }

                                        if (!force && OptionManager.Options.IsCyberArkExcludedSafe(account.SafeName))
                                        {
                                            excludedSafeCount++;
                                            continue;
                                        }

                                        result.Add(account);
                                    }

                                    // The offset advances by the requested limit, not by the
                                    // number of records received, so a short page does not shift
                                    // later pages.
                                    startOffset += limit;

                                    // For example, with count 3 and one record lacking an ID, 2
                                    // are kept, so the totals do not meet. The loop then asks
                                    // again at offset 1000 and stops only on that empty page.
                                    if (result.Count + excludedSafeCount == totalFetched || !resultObject["value"].HasValues)
                                        mustFetch = false;
                                }
                            }
                        }

                        // Reached only when the loop ends through its own test, returning every
                        // kept account and the total excluded across all pages.
                        return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        if (throwOnError)
                            throw;
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetAllAccounts::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    return new ValueTuple<List<CyberArkAccountV10>, int>(null, 0);
                }
            }
        }

        /// <summary>
        /// Any setting other than Privileged, including a null connection, maps to the Aim API.
        /// </summary>
        public static CyberArkApiVersion GetAPIVersion(CredentialsConnection connection)
        {
            return connection?.CyberArkApiVersion == CyberArkApiVersion.CyberArkPrivileged ? CyberArkApiVersion.CyberArkPrivileged : CyberArkApiVersion.CyberArkAim;
        }

        /// <summary>
        /// Reads the current user, then loads the full user record by its ID. If that second call
        /// fails, the partial record from the current-user endpoint is returned instead. In silent
        /// mode a 401 is not retried and no sign-in is attempted, so a keep-alive check never
        /// prompts the user.
        /// </summary>
        public static CyberArkUser GetCurrentUser(CyberArkContext context, bool silentMode = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetCurrentUser"))
                {
                    LogManager.LogDebug("CyberArkManager.GetCurrentUser::Begin", DebugLevel.Info);

                    try
                    {
                        var url = context.GenerateApiUrl(CURRENT_USER);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // UserId is the only field required from this answer. Without it
                                // the method returns null and makes no second call.
                                if (null == resultObject["UserId"])
                                {
                                    LogManager.LogDebug("CyberArk GetCurrentUser Failed: value is null", DebugLevel.Info);
                                    return null;
                                }

                                //This user does not contain all information but is only missing 1 parameter
                                //If this user is an unrestricted vault administrator, GetUser should almost never fail
                                var userId = resultObject["UserId"].Value<string>();
                                // The ?? falls back to the partial record whenever the full lookup
                                // returns null.
                                return InternalGetUser(context, userId, silentMode) ??
                                       CyberArkUser.FromJson(resultObject);
                            }
                        }
                    }
                    catch (WebException webException) when (!silentMode && tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebug(webException, false, true);
                    }
                    catch (Exception excpt)
                    {
                        // In silent mode a 401 lands here. It is logged and answered with null,
                        // which KeepSessionAlive reads as a dead session.
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetCurrentUser::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Pages through the user's favourites. Every account returned is marked as a favourite,
        /// and excluded safes are counted unless force is set.
        /// </summary>
        public static (List<CyberArkAccountV10>, int) GetFavorites(CyberArkContext context, int offset, bool force = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetFavorites"))
                {
                    LogManager.LogDebug("CyberArkManager.GetFavorites::Begin", DebugLevel.Info);
                    var result = new List<CyberArkAccountV10>();

                    try
                    {
                        var url = context.GenerateApiUrl(ACCOUNTS);
                        // The plain Accounts endpoint is asked for the Favorites saved filter. For
                        // example, offset 0 gives
                        // ?search=&sort=UserName&SavedFilter=Favorites&offset=0&limit=50.
                        var query = $"?search=&sort=UserName&SavedFilter=Favorites&offset={offset}&limit={GET_ACCOUNT_LIST_LIMIT}";
                        LogManager.LogDebug("CyberArkManager.GetFavorites::Begin - Query: " + query, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                if (null == resultObject["value"])
                                {
                                    LogManager.LogDebug("CyberArk GetFavorites Failed: value is null", DebugLevel.Info);
                                    return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                                }

                                var excludedSafeCount = 0;
                                foreach (var jToken in resultObject["value"])
                                {
                                    var account = CyberArkAccountV10.FromAccountJson((JObject)jToken, "");
                                    if (null == account.ID)
                                    {
                                        LogManager.LogDebug("CyberArk GetFavorites Abnormal condition, skipping null id", DebugLevel.Info);
                                        continue;
                                    }

                                    if (!force && OptionManager.Options.IsCyberArkExcludedSafe(account.SafeName))
                                    {
                                        excludedSafeCount++;
                                        continue;
                                    }

                                    // The server filter already limits the page to favourites, so
                                    // the flag is set without consulting GetFavoriteAccounts.
                                    account.IsFavorite = true;
                                    result.Add(account);
                                }
                                
                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetFavorites::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                }
            }
        }

        /// <summary>
        /// Extended variant of GetFavorites. It reads the Accounts array instead of value and
        /// ignores any custom domain field.
        /// </summary>
        public static (List<CyberArkAccountV10>, int) GetFavoritesExtended(CyberArkContext context, int offset, bool force = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetFavoritesExtended"))
                {
                    LogManager.LogDebug("CyberArkManager.GetFavoritesExtended::Begin", DebugLevel.Info);
                    var result = new List<CyberArkAccountV10>();

                    try
                    {
                        var url = context.GenerateApiUrl(ACCOUNTS_EXTENDED);
                        // The same paging as GetFavorites, but against ExtendedAccounts, whose
                        // records sit under Accounts rather than value.
                        var query = $"?sort=UserName&SavedFilter=Favorites&offset={offset}&limit={GET_ACCOUNT_LIST_LIMIT}";
                        LogManager.LogDebug("CyberArkManager.GetFavoritesExtended::Begin - Query: " + query, DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                if (null == resultObject[ACCOUNTS])
                                {
                                    LogManager.LogDebug("CyberArk GetFavoritesExtended Failed: Accounts is null", DebugLevel.Info);
                                    return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                                }

                                var excludedSafeCount = 0;
                                foreach (var jToken in resultObject[ACCOUNTS])
                                {
                                    var account = CyberArkAccountV10.FromExtendedAccountJson((JObject)jToken, "");
                                    if (null == account.ID)
                                    {
                                        LogManager.LogDebug("CyberArk GetFavoritesExtended Abnormal condition, skipping null id", DebugLevel.Info);
                                        continue;
                                    }

                                    if (!force && OptionManager.Options.IsCyberArkExcludedSafe(account.SafeName))
                                    {
                                        excludedSafeCount++;
                                        continue;
                                    }

                                    account.IsFavorite = true;
                                    result.Add(account);
                                }

                                return new ValueTuple<List<CyberArkAccountV10>, int>(result, excludedSafeCount);
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetFavoritesExtended::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    return new ValueTuple<List<CyberArkAccountV10>, int>(result, 0);
                }
            }
        }
        /// <summary>
        /// Fills one page of safes while skipping excluded ones. If any were skipped, it fetches
        /// from the next page, asking for as many more as the page fell short. For example, with
        /// limit 50 and 3 excluded, it asks for 47 at offset+50. The call recurses while further
        /// pages keep holding excluded safes. count reports the total from the last page fetched,
        /// or -1 when the server gives none.
        /// </summary>
        public static CyberArkSafe[] GetFirstDisplayedSafes(CyberArkContext context, int limit, int offset, out int count, bool refetchForExcludedSafe = true)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetFirstDisplayedSafes"))
                {
                    // count is reset on each pass of the retry loop, so a retried call does not
                    // report the total from a failed attempt.
                    count = -1;
                    var result = new List<CyberArkSafe>();

                    try
                    {
                        //Application path=PVWAApp/api/Safes/?extendedDetails=false&offset=0&limit=25
                        var url = context.GenerateApiUrl(SAFES);
                        // limit is the number of safes still wanted, so a recursive call asks the
                        // server for fewer records than the first page did.
                        var query = $"?extendedDetails=false&offset={offset}&limit={limit}";
                        LogManager.LogDebug("CyberArkManager.GetFirstDisplayedSafes::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // The safes list and its field names differ in casing and key
                                // across API versions, so each known form is tried in order.
                                var safesToken = resultObject["value"] ?? resultObject["Value"] ?? resultObject[SAFES] ?? resultObject["safes"];

                                if (null == safesToken)
                                {
                                    LogManager.LogDebug("CyberArk GetFirstDisplayedSafes abnormal condition, null safesToken", DebugLevel.Info);
                                    return null;
                                }

                                bool hasExcludedSafe = false;
                                foreach (var safeItem in safesToken)
                                {
                                    // Safe entries carry safeName or SafeName depending on the
                                    // answer's shape. An entry with neither is skipped without
                                    // being treated as excluded.
                                    var safeNameValue = safeItem["safeName"] ?? safeItem["SafeName"];
                                    if (null == safeNameValue)
                                    {
                                        LogManager.LogDebug("CyberArk GetFirstDisplayedSafes Abnormal condition, skipping null safename", DebugLevel.Info);
                                        continue;
                                    }

                                    var safeName = safeNameValue.Value<string>();
                                    // Excluded safes are only flagged, not counted, so the count
                                    // read below still reflects the server's own total.
                                    if (OptionManager.Options.IsCyberArkExcludedSafe(safeName))
                                    {
                                        hasExcludedSafe = true;
                                        continue;
                                    }

                                    var safe = new CyberArkSafe(safeName);
                                    result.Add(safe);
                                    // The description is optional. A safe without one keeps
                                    // whatever default CyberArkSafe gives it.
                                    var tokenValue = safeItem["description"] ?? safeItem["Description"];
                                    if (null != tokenValue)
                                    {
                                        safe.Description = tokenValue.Value<string>();
                                    }
                                }

                                // The server's count covers every safe, excluded ones included,
                                // and stays -1 when the answer has no count key.
                                var countToken = resultObject["count"];
                                if (null != countToken)
                                    count = countToken.Value<int>();

                                // The single '&' evaluates both sides. The result is the same as
                                // '&&' because both are plain booleans.
                                if (hasExcludedSafe & refetchForExcludedSafe)
                                {
                                    // The recursive call always re-fetches for its own excluded
                                    // safes. Its out count replaces the count read above.
                                    CyberArkSafe[] refetchedSafes = GetFirstDisplayedSafes(context, limit - result.Count, offset + limit, out count);
                                    // A null answer from the recursive call, after a failed status
                                    // or a missing list, adds nothing, and the safes from this
                                    // page are still returned.
                                    if (!ArrayUtils.IsNullOrEmpty(refetchedSafes))
                                        result.AddRange(refetchedSafes);
                                }

                                // For example, limit 50 at offset 0 with 3 excluded keeps 47 and
                                // recurses with limit 3 at offset 50. If one of those 3 is
                                // excluded, that call keeps 2 and recurses with limit 1 at offset
                                // 53, giving 50 safes when the last one is kept.
                                return result.ToArray();
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetFirstDisplayedSafes::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    // A failed status or a missing list gives null, while an exception gives an
                    // empty array, so callers see two different failure values.
                    return Array.Empty<CyberArkSafe>();
                }
            }
        }
        /// <summary>
        /// Returns the platform if the vault has it. Otherwise, with createIfNoExists, it imports
        /// the platform package embedded in this assembly and looks the platform up again. A
        /// missing resource gives null.
        /// </summary>
        public static CyberArkPlatform GetPlatform(CyberArkContext context, string platformName, bool createIfNoExists = false)
        {
            using (DebugStopwatchManager.Create("CyberArk - Api - GetPlatform"))
            {
                // InternalGetPlatform returns null for any failure, not only for a missing
                // platform, so a failed lookup also leads to an import when createIfNoExists is
                // set.
                CyberArkPlatform platform = InternalGetPlatform(context, platformName);

                if (platform != null)
                    return platform;

                if (!createIfNoExists)
                    return null;

                // The platform package is read from a resource embedded in this assembly under a
                // fixed name.
                Stream zipStream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("Daldevel.RemoteDesktopManager.Resources.CyberArk.DaldevelRDM.zip");

                if (zipStream == null)
                    return null;

                // The ID returned by the import is not used. The platform is looked up again by
                // name, so a failed import shows up as null.
                ImportPlatform(context, zipStream);

                return InternalGetPlatform(context, platformName);
            }
        }

        /// <summary>
        /// Lists platforms with optional filters. Each filter is added only when set. A bad status
        /// or a parse failure returns a null array.
        /// </summary>
        public static (CyberArkPlatform[]?, int?) GetPlatforms(CyberArkContext context, bool? active = null, int? platformType = null, string filter = "", string systemType = "")
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetPlatforms"))
                {
                    try
                    {
                        var url = context.GenerateApiUrl(PLATFORMS);
                        // Starting from an empty query, the first parameter added gets ? and the
                        // rest get &. For example, active true with filter win gives
                        // ?active=True&search=win.
                        var query = string.Empty;
                        // The nullable active and platformType values are checked against null
                        // before ToString runs in AppendUrlParameter.
                        query = AppendUrlParameter(query, () => active != null, "active", active, "=");
                        query = AppendUrlParameter(query, () => platformType != null, "platformType", platformType, "=");
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(filter), "search", filter, "=");
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(systemType), "systemType", systemType, "=");

                        LogManager.LogDebug("CyberArkManager.GetPlatforms::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return (null, null);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // ParsePlatforms accepts several key casings and returns the
                                // server's total as the second value, or null if the answer has
                                // none.
                                return ParsePlatforms(JObject.Parse(responseReader.ReadToEnd()));
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetPlatforms::End", DebugLevel.Info);
                    }
                    return (null, 0);
                }
            }
        }

        /// <summary>
        /// Returns the safe, or null if it is missing or excluded. With createIfNoExists it adds
        /// the safe and reads it back. An excluded safe also looks missing here, so a create is
        /// attempted for it too unless force is set.
        /// </summary>
        public static CyberArkSafe GetSafe(CyberArkContext context, string safeName, bool createIfNoExists = false, bool force = false)
        {
            using (DebugStopwatchManager.Create("CyberArk - Api - GetSafe"))
            {
                // InternalGetSafe returns null for a missing safe, an excluded one or any request
                // failure, so all three can lead to a create.
                CyberArkSafe safe = InternalGetSafe(context, safeName, force);

                if (safe != null)
                    return safe;

                if (!createIfNoExists)
                    return null;

                // AddSafe reports nothing back, so the second lookup is the only confirmation that
                // the safe now exists.
                AddSafe(context, safeName);

                return InternalGetSafe(context, safeName, force);
            }
        }

        /// <summary>
        /// One page of safes, optionally matching a search text. Excluded safes are removed in
        /// ParseSafes.
        /// </summary>
        public static (CyberArkSafe[]?, int?) GetSafes(CyberArkContext context, int limit, int offset, string filter = "")
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetSafes"))
                {
                    try
                    {
                        //Application path=PVWAApp/api/Safes/?extendedDetails=false&incremental=false&filter=accesslastaccessed eq 0&limit=25
                        var url = context.GenerateApiUrl(SAFES);
                        // Unlike GetFirstDisplayedSafes, safes removed by ParseSafes are not
                        // replaced from later pages, so a page can hold fewer than limit safes.
                        var query = $"?extendedDetails=false&offset={offset}&limit={limit}";
                        // The search text is encoded. For example, fin ops gives &search=fin+ops.
                        query = AppendUrlParameter(query, () => !string.IsNullOrEmpty(filter), "search", filter, "=");

                        LogManager.LogDebug("CyberArkManager.GetSafes::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url + query);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return (null, null);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                return ParseSafes(JObject.Parse(responseReader.ReadToEnd()));
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.GetSafes::End", DebugLevel.Info);
                    }
                    return (null, null);
                }
            }
        }

        /// <summary>
        /// Returns the session timeout in minutes. Cloud tenants get it from a token refresh, which
        /// also renews the token as a side effect. On-premises vaults read the settings endpoint.
        /// Any failure gives 0.
        /// </summary>
        public static int GetTimeout(CyberArkContext context)
        {
            // This check uses CurrentCultureIgnoreCase while LoadAllCloudCookies uses
            // OrdinalIgnoreCase. For this ASCII text both comparisons select the same URLs.
            if (context.Url.Contains("cyberark.cloud", StringComparison.CurrentCultureIgnoreCase))
            {
                // The out value stays 0 when the refresh fails, so a failed refresh reads as no
                // timeout.
                TryRefreshPlatformToken(context, out var timeout);
                return timeout;
            }

            // On-premises values come back from the settings endpoint as the server gives them,
            // with no conversion to minutes.
            return GetOnPremTimeout(context);
        }

        /// <summary>
        /// A public wrapper that times InternalGetUser. It does not pass the silent flag, so a 401
        /// can lead to a re-sign-in.
        /// </summary>
        public static CyberArkUser GetUser(CyberArkContext context, string id)
        {
            using (DebugStopwatchManager.Create("CyberArk - Api - GetUser"))
            {
                return InternalGetUser(context, id);
            }
        }

        /// <summary>
        /// Lists all users in one call, with no paging. The count is the number of users kept after
        /// those without an ID are skipped.
        /// </summary>
        public static (List<CyberArkUser>, int?) GetUsers(CyberArkContext context)
        {
            var tryLogin = true;

            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetUsers"))
                {
                    var result = new List<CyberArkUser>();
                    try
                    {
                        var url = context.GenerateApiUrl(USERS);

                        LogManager.LogDebug("CyberArkManager.GetUsers::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url ?? "");
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return (null, 0);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // The user list sits under the Users key, the same text as the
                                // USERS path constant.
                                if (null == resultObject[USERS])
                                {
                                    LogManager.LogDebug("CyberArk GetUsers Failed: value is null", DebugLevel.Info);
                                    return (null, 0);
                                }

                                foreach (var child in resultObject[USERS])
                                {
                                    var user = CyberArkUser.FromJson((JObject)child);
                                    if (null == user.ID)
                                    {
                                        LogManager.LogDebug("CyberArk GetUsers Abnormal condition, skipping null id", DebugLevel.Info);
                                        continue;
                                    }

                                    result.Add(user);
                                }

                                // The count is taken after skipping. For example, 10 users with
                                // one lacking an ID gives 9 users and 9.
                                return (result, result.Count);
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetUsers::End - Count: {result.Count}", DebugLevel.Info);
                    }

                    // Every exception path ends with (null, 0), so users parsed before the error
                    // are dropped.
                    return (null, 0);
                }
            }
        }

        /// <summary>
        /// Uploads a platform package as base64 inside JSON and returns the new platform ID, or an
        /// empty string when there is no stream or the call fails. The whole stream is read into
        /// memory from its current position. If the server replies with something other than 201,
        /// that is only logged and the body is still parsed.
        /// </summary>
        public static string ImportPlatform(CyberArkContext context, Stream zipStream)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - ImportPlatform"))
                {
                    try
                    {
                        // The null check sits inside the retry loop and try block, so it runs
                        // before any URL is built and no request is made.
                        if (zipStream == null)
                            return string.Empty;

                        var url = context.GenerateApiUrl(PLATFORMS, "Import");
                        LogManager.LogDebug("CyberArkManager.ImportPlatform::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "POST";
                        webRequest.CookieContainer = context.CookieContainer;

                        // The buffer is sized from the stream's Length, so the stream must be
                        // seekable. Reading repeats until the buffer is full or the stream ends.
                        var fileBytes = new byte[zipStream.Length];
                        zipStream.ReadAtLeast(fileBytes, fileBytes.Length, throwOnEndOfStream: false);
                        // For example, the three bytes 1, 2, 3 become the body
                        // {"ImportFile":"AQID"}. Base64 text needs no JSON escaping, so
                        // concatenation is enough here.
                        var byteArray = System.Text.Encoding.UTF8.GetBytes("{\"ImportFile\":\"" + Convert.ToBase64String(fileBytes) + "\"}");
                        webRequest.ContentLength = byteArray.Length;
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;
                        using (var stream = webRequest.GetRequestStream())
                        {
                            stream.Write(byteArray, 0, byteArray.Length);
                        }

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (response.StatusCode != HttpStatusCode.Created)
                                LogManager.LogDebug(string.Format(MsgResources.LogOutFailedX, response.StatusCode), DebugLevel.Info);

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // A body without PlatformID gives null rather than an empty
                                // string, so callers can receive either value on failure.
                                return JObject.Parse(responseReader.ReadToEnd())["PlatformID"]?.ToString();
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if (Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.ImportPlatform::End", DebugLevel.Info);
                    }

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A cloud session is kept alive by refreshing the token. An on-premises session is kept
        /// alive by a silent current-user call, which does not sign in again on 401.
        /// </summary>
        public static bool KeepSessionAlive(CyberArkContext context)
        {
            if (context.Url.Contains("cyberark.cloud", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only the success flag matters here, and the refreshed timeout is discarded.
                return TryRefreshPlatformToken(context, out _);
            }

            // true means the current-user call produced a user, whether it is the full record or
            // the partial one.
            return GetCurrentUser(context, true) != null;
        }
        /// <summary>
        /// Returns a cached context when one exists for this URL, virtual directory, user and mode
        /// and it still holds a token. Otherwise it signs in again, reusing the cached context if
        /// there is one with the same password, so its cookies and identity carry over. A
        /// successful sign-in replaces any cached entry with the same key. On failure it returns
        /// null and the cache is left as it was.
        /// </summary>
        public static CyberArkContext Login(
            string url,
            string virtualAppName,
            CyberArkApiVersion apiVersion,
            CyberArkAuthenticationMode authMode,
            string username,
            string password)
        {
            // TryGetContext trims slashes from url and virtualAppName before the lookup. A missing
            // entry or an empty token falls through to a fresh sign-in.
            if (TryGetContext(url, virtualAppName, username, authMode, out CyberArkContext result) &&
                !string.IsNullOrEmpty(result.Token))
            {
                return result;
            }

            // A context is created when none is cached or the cached one holds another password. A
            // cached one with an empty token and the same password is reused as is.
            if (result != null && result.Password.FromSecureString() != (password ?? string.Empty))
                result = null;

            // A new context takes every value from this call's arguments, including apiVersion,
            // which is not part of the cache key.
            result ??= new CyberArkContext(
                url,
                virtualAppName,
                apiVersion,
                authMode,
                username,
                password);

            // This resolves to the private overload taking the context, because the context is the
            // argument passed.
            var logoncontext = CyberArkManager.Login(result);

            // The private overload returns the same object it was given when sign-in succeeds, so
            // the cached context and the returned one are the same instance.
            if (logoncontext != null)
            {
                // AddContext replaces any entry with the same key, so the latest successful
                // sign-in is the one found next time.
                AddContext(logoncontext);
                return logoncontext;
            }

            return null;
        }
        /// <summary>
        /// Ends the session on the server and clears the context's Token. The context stays cached,
        /// so a later Login with the same key finds the empty token and signs in again, reusing
        /// this same object.
        /// </summary>
        public static void Logoff(CyberArkContext context)
        {
            using (DebugStopwatchManager.Create("CyberArk - Api - Logoff"))
            {
                // Logoff only applies to the Aim and Privileged APIs, and only when there is a
                // token to revoke.
                if (context?.ApiVersion is not (CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged))
                    return;
                if (string.IsNullOrEmpty(context.Token))
                    return;

                try
                {
                    LogManager.LogDebug("CyberArkManager.Logoff::Begin", DebugLevel.Info);
                    var url = context.GenerateApiUrl(AUTH_LOGOFF);
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    SetRequestDefaultHeader(webRequest, context.Token);
                    webRequest.Method = "POST";
                    // Logoff posts an empty JSON object. ContentLength is set explicitly to match
                    // it.
                    var inputData = new JObject();
                    var byteArray = System.Text.Encoding.UTF8.GetBytes(inputData.ToString());
                    webRequest.ContentLength = byteArray.Length;
                    webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                    webRequest.CookieContainer = context.CookieContainer;
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(byteArray, 0, byteArray.Length);
                    }
                    using (var response = (HttpWebResponse)webRequest.GetResponse())
                    {
                        ValidateStatusCode(response.StatusCode, url);
                        // The token is cleared and keep-alive suspended only after the server
                        // answers, whatever the status. On a failure the session stays marked as
                        // active.
                        context.Token = "";
                        context.SuspendKeepAlive();
                    }
                }
                catch (Exception excpt)
                {
                    // Failures are only logged. In that case Token and keep-alive are left as they
                    // were, and nothing is thrown to the caller.
                    LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                }
                finally
                {
                    LogManager.LogDebug("CyberArkManager.Logoff::End", DebugLevel.Info);
                }
            }
        }

        /// <summary>
        /// Posts the serialized access request. Once the post completes, true is returned even if
        /// the status is not 201, and that status is only logged.
        /// </summary>
        public static bool RequestAccess(CyberArkContext context, CyberArkAccessRequest accessRequest)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - RequestAccess"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(MY_REQUESTS));
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "POST";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            // The request object is serialized with a default JsonSerializer, so
                            // the type's own attributes decide the JSON field names.
                            using (StringWriter sw = new StringWriter())
                            {
                                new JsonSerializer().Serialize(sw, accessRequest);
                                var postData = sw.ToString();
                                var byteArray = System.Text.Encoding.UTF8.GetBytes(postData);
                                using (System.IO.Stream stream = webRequest.GetRequestStream())
                                {
                                    stream.Write(byteArray, 0, byteArray.Length);
                                }

                                using (var response = (HttpWebResponse)webRequest.GetResponse())
                                {
                                    if (response.StatusCode != HttpStatusCode.Created)
                                    {
                                        LogManager.LogDebug(string.Format(MsgResources.CreateRequestFailedX, response.StatusCode));
                                    }
                                }
                            }

                            return true;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        }
                    }
                    // False means the post did not complete: an unsupported API version or null
                    // context, a failed re-sign-in, or another exception.
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends only the changed fields, as a JSON patch array. With no changes, no request is
        /// made. The account's baseline is reset only after a 200, so a failed patch keeps the
        /// pending changes.
        /// </summary>
        public static void UpdateAccount(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - UpdateAccount"))
                {
                    if (context?.ApiVersion is CyberArkApiVersion.CyberArkAim or CyberArkApiVersion.CyberArkPrivileged)
                    {
                        try
                        {
                            // An empty result means nothing needs sending, and the break below
                            // ends the method without a request.
                            var mods = account.GetModifications();
                            // break leaves the while loop, not only the try block, so the method
                            // returns at once.
                            if (string.IsNullOrEmpty(mods))
                                break;

                            // The PATCH goes to Accounts/{ID}, with the wrapped operations as its
                            // body.
                            var url = context.GenerateApiUrl(ACCOUNTS, account.ID);
                            var webRequest = (HttpWebRequest)WebRequest.Create(url);
                            SetRequestDefaultHeader(webRequest, context.Token);
                            webRequest.Method = "PATCH";
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            webRequest.CookieContainer = context.CookieContainer;

                            // GetModifications yields the operations without brackets, so they are
                            // wrapped here into one array.
                            mods = "[ " + mods + " ]";
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(mods);
                            using (System.IO.Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // ValidateStatusCode accepts only 200, so ResetOriginal runs only
                                // on that answer.
                                if (ValidateStatusCode(response.StatusCode, url))
                                {
                                    // Resetting makes the current values the new baseline, so a
                                    // second UpdateAccount call with no further edits sends
                                    // nothing.
                                    account.ResetOriginal();
                                }
                            }
                            break;
                        }
                        catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                        {
                            tryLogin = false;
                            if(Login(context) != null)
                                continue;

                            LogManager.LogDebugErrorWithoutErrorHandling(webException);
                            break;
                        }
                        catch (Exception excpt)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                            break;
                        }
                    }
                    break;
                }

            }
        }

        #endregion

        /// <summary>
        /// Fetches the extended record and hands either its Details object or, if there is none,
        /// the whole body to the account. A null account or one with no ID is left untouched. Every
        /// outcome ends with break, except a successful re-sign-in after 401, which retries once.
        /// </summary>
        internal static void InjectExtendedProperties(CyberArkContext context, CyberArkAccountV10 account)
        {
            var tryLogin = true;
            while (true)
            {
                try
                {
                    using (DebugStopwatchManager.Create("CyberArk - Api - InjectExtendedProperties"))
                    {
                    
                        // A break inside the using block still disposes the stopwatch before the
                        // loop ends.
                        if (null == account)
                            break;
                        if (string.IsNullOrEmpty(account.ID))
                            break;

                        // Reads ExtendedAccounts/{ID}, the same endpoint that GetAccountExtended
                        // uses.
                        var url = context.GenerateApiUrl(ACCOUNTS_EXTENDED, account.ID);
                        // The URL is wrapped in a Uri so a malformed URL throws here and is caught
                        // and logged.
                        var webRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            // A non-200 status ends quietly, and the account keeps its existing
                            // properties.
                            if (!ValidateStatusCode(response.StatusCode, url))
                                break;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var resultObject = JObject.Parse(responseReader.ReadToEnd());
                                // Some responses nest the properties under Details and others do
                                // not. Both shapes are accepted.
                                if (resultObject["Details"] != null)
                                    resultObject = resultObject["Details"].Value<JObject>();
                                // The account merges the properties itself. This method only
                                // chooses which object to hand over.
                                account.InjectExtendedProperties(resultObject);
                            }
                        }
                    }
                }
                catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                {
                    tryLogin = false;
                    if (Login(context) != null)
                        continue;

                    LogManager.LogDebugErrorWithoutErrorHandling(webException);
                }
                catch (Exception excpt)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                }
                break;
            }
        }

        #region Private methods
        /// <summary>
        /// Remove then Add is needed because KeyedCollection throws on a duplicate key. The newest
        /// context for a key always wins.
        /// </summary>
        private static void AddContext(CyberArkContext context)
        {
            // A context without a URL is never cached, so TryGetContext cannot find it later.
            if (string.IsNullOrEmpty(context?.Url))
                return;

            // The key is rebuilt here in the same field order that ContextCollection.GetKeyForItem
            // uses.
            if (Contexts.Contains((context.Url, context.VirtualAppName, context.Username, context.AuthMode)))
                Contexts.Remove((context.Url, context.VirtualAppName, context.Username, context.AuthMode));

            Contexts.Add(context);
        }

        /// <summary>
        /// Adds "name" + compare + the encoded value, preceded by '?' for the first parameter and
        /// '&amp;' after that. The value is never null-checked, so callers guard with the
        /// condition. For example, ("", true, "search", "a b") gives "?search=a+b".
        /// </summary>
        private static string AppendUrlParameter(string query, Func<bool> condition, string parameterName, object value, string compare = "=")
        {
            // A null condition means the parameter is always appended.
            if (condition != null && !condition())
                return query;

            // The separator is chosen from the query text alone, so a query that already starts
            // with ? or ?& always takes &.
            var concat = string.IsNullOrEmpty(query) ? "?" : "&";
            // UrlEncode turns spaces into + and reserved characters into %XX. For example, a&b
            // becomes a%26b.
            var urlEncodedParameter = HttpUtility.UrlEncode(value.ToString());
            // compare sits between the name and the value without being encoded. That lets callers
            // pass =safename eq , so only the safe name itself is encoded, for example
            // filter=safename eq A+B.
            return $"{query}{concat}{parameterName}{compare}{urlEncodedParameter}";
        }

        /// <summary>
        /// Returns the IDs of the user's favourite accounts. Each array element is read by its
        /// first property's value, whatever that property's name, so the element layout is what
        /// matters. Failures give an empty set.
        /// </summary>
        private static HashSet<string> GetFavoriteAccounts(CyberArkContext context)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - GetFavoritesAddounts"))
                {
                    LogManager.LogDebug("CyberArkManager.GetFavoriteAccounts::Begin", DebugLevel.Info);
                    // Created before the try, so every failure still returns an empty set to
                    // GetAccountsExtended.
                    var result = new HashSet<string>();
                    try
                    {
                        var url = context.GenerateApiUrl(FAVORITE_ACCOUNTS);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return result;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // The favourites endpoint returns a bare JSON array, not an
                                // object, so JArray is used.
                                var resultObject = JArray.Parse(responseReader.ReadToEnd());
                                foreach (var children in resultObject)
                                {
                                    // First gives an element's first property, and that property's
                                    // First gives its value. For example,
                                    // {"accountID":"12_3","t":1} yields 12_3.
                                    var accountID = children?.First?.First?.Value<string>();
                                    // Elements whose first value is null or empty are skipped, and
                                    // duplicate IDs collapse in the set.
                                    if (!string.IsNullOrEmpty(accountID))
                                    {
                                        result.Add(accountID);
                                    }
                                }
                                return result;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug($"CyberArkManager.GetFavoriteAccounts::End - Count: {result.Count}", DebugLevel.Info);
                        
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the vault's Timeout setting exactly as the server gives it, with no unit
        /// conversion, unlike the cloud path, which divides by 60. Errors and missing values give
        /// 0.
        /// </summary>
        private static int GetOnPremTimeout(CyberArkContext context)
        {
            var result = 0;
            if (context == null)
                return result;

            // The same single-retry loop as the API calls, but written with break, so that result
            // reaches the final return.
            var tryLogin = true;
            while (true)
            {
                try
                {
                    var url = context.GenerateApiUrl(TIMEOUT);

                    LogManager.LogDebug("CyberArkManager.GetTimeout::Begin", DebugLevel.Info);

                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    SetRequestDefaultHeader(webRequest, context.Token);
                    webRequest.Method = "GET";
                    webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                    webRequest.CookieContainer = context.CookieContainer;

                    using (var response = (HttpWebResponse)webRequest.GetResponse())
                    {
                        if (!ValidateStatusCode(response.StatusCode, url))
                            return 0;

                        using (var responseReader = new StreamReader(response.GetResponseStream()))
                        {
                            var getCredentialResponseResult = responseReader.ReadToEnd();
                            LogManager.LogDebug("CyberArkManager.GetTimeout::Response " + getCredentialResponseResult, DebugLevel.Info);
                            var responseJsonObject = JObject.Parse(getCredentialResponseResult);

                            // int.Parse throws on a non-integer Timeout, and the general catch
                            // turns that into 0.
                            result = responseJsonObject["Timeout"] == null ? 0 : int.Parse(responseJsonObject["Timeout"].ToString());
                            return result;
                        }
                    }
                }
                catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                {
                    tryLogin = false;
                    if(Login(context) != null)
                        continue;

                    LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    break;
                }
                catch (Exception excpt)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    break;
                }
                finally
                {
                    // The finally block runs on each pass, so a call retried after a re-sign-in
                    // logs the end marker twice.
                    LogManager.LogDebug($"CyberArkManager.GetTimeout::End with timeout {result}", DebugLevel.Info);
                }
            }
            // Only the break paths reach this return, and result is still 0 there.
            return result;
        }

        /// <summary>
        /// Looks a platform up at Platforms/{platformName} and returns a CyberArkPlatform holding
        /// only its ID. It returns null for a missing ID, a non-200 status or any failure, with the
        /// same single-retry handling of 401 as the public calls.
        /// </summary>
        private static CyberArkPlatform InternalGetPlatform(CyberArkContext context, string platformName)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - InternalGetPlatform"))
                {
                    try
                    {
                        var url = context.GenerateApiUrl(PLATFORMS, platformName);
                        LogManager.LogDebug("CyberArkManager.InternalGetPlatform::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // The lookup accepts both casings of PlatformID.
                                var token = JToken.Parse(responseReader.ReadToEnd());
                                var platformNameValue = token["PlatformID"] ?? token["platformID"];
                                if (null == platformNameValue)
                                {
                                    LogManager.LogDebug("CyberArk Abnormal condition, skipping null PlatformID", DebugLevel.Info);
                                    return null;
                                }

                                // Only the ID is taken from the answer. Name and description stay
                                // unset, unlike the platforms built by ParsePlatforms.
                                return new CyberArkPlatform(platformNameValue.Value<string>());
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.InternalGetPlatform::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads one safe at Safes/{safeName} and returns it with its description. It returns null
        /// when the status is not 200, the body has no safe name, the safe is excluded and force is
        /// not set, or the call fails.
        /// </summary>
        private static CyberArkSafe InternalGetSafe(CyberArkContext context, string safeName, bool force)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - InternalGetSafe"))
                {
                    try
                    {
                        //Url path=PVWAApp/api/Safes/_safename
                        var url = context.GenerateApiUrl(SAFES, safeName);
                        LogManager.LogDebug("CyberArkManager.InternalGetSafe::Begin", DebugLevel.Info);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                var token = JToken.Parse(responseReader.ReadToEnd());
                                var safeNameValue = token["SafeName"] ?? token["safeName"];
                                if (null == safeNameValue)
                                {
                                    LogManager.LogDebug("CyberArk Abnormal condition, skipping null safename", DebugLevel.Info);
                                    return null;
                                }

                                // The exclusion check below uses the name the server returned, not
                                // the safeName that was requested.
                                string parsedSafeName = safeNameValue.Value<string>();

                                // Excluded safes look missing to callers unless force is set.
                                if (!force && OptionManager.Options.IsCyberArkExcludedSafe(parsedSafeName))
                                    return null;

                                var safe = new CyberArkSafe(parsedSafeName);
                                var tokenValue = token["Description"] ?? token["description"];
                                if (null != tokenValue)
                                {
                                    safe.Description = tokenValue.Value<string>();
                                }
                                return safe;
                            }
                        }
                    }
                    catch (WebException webException) when (tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                    }
                    finally
                    {
                        LogManager.LogDebug("CyberArkManager.InternalGetSafe::End", DebugLevel.Info);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// With silentMode, a 401 is not treated as a cue to sign in. It falls to the general
        /// handler and returns null.
        /// </summary>
        private static CyberArkUser InternalGetUser(CyberArkContext context, string id, bool silentMode = false)
        {
            var tryLogin = true;
            while (true)
            {
                using (DebugStopwatchManager.Create("CyberArk - Api - InternalGetUser"))
                {
                    try
                    {
                        // Reads Users/{id}. The id comes from the current-user answer or from
                        // GetUser's caller.
                        var url = context.GenerateApiUrl(USERS, id);

                        var webRequest = (HttpWebRequest)WebRequest.Create(url);
                        SetRequestDefaultHeader(webRequest, context.Token);
                        webRequest.Method = "GET";
                        webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                        webRequest.CookieContainer = context.CookieContainer;

                        using (var response = (HttpWebResponse)webRequest.GetResponse())
                        {
                            if (!ValidateStatusCode(response.StatusCode, url))
                                return null;

                            using (var responseReader = new StreamReader(response.GetResponseStream()))
                            {
                                // If the body is a JSON array, the cast throws
                                // InvalidCastException, which the general catch turns into null.
                                return CyberArkUser.FromJson((JObject)JToken.Parse(responseReader.ReadToEnd()));
                            }
                        }
                    }
                    catch (WebException webException) when (!silentMode && tryLogin && webException.IsHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        tryLogin = false;
                        if(Login(context) != null)
                            continue;

                        LogManager.LogDebugErrorWithoutErrorHandling(webException);
                    }
                    catch (Exception excpt)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                        
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Re-signs in with the settings already stored on the context and reuses the context
        /// itself, so callers keep their reference and see the new Token. Keep-alive is resumed
        /// only when sign-in succeeds.
        /// </summary>
        private static CyberArkContext? Login(CyberArkContext context)
        {
            // The password is read back out of the context's SecureString, so a re-sign-in needs
            // no prompt unless the server asks for a token.
            var catchLoginContext = CyberArkManager.Login(
                context.Url,
                context.VirtualAppName,
                context.ApiVersion,
                context.AuthMode,
                context.Username,
                context.Password.FromSecureString(),
                context);

            // A null result leaves keep-alive as it was. Only a successful sign-in resumes it.
            catchLoginContext?.ResumeKeepAlive();

            return catchLoginContext;
        }

        /// <summary>
        /// Does the actual sign-in and returns the same context object it was given, with Token
        /// set, or null. SAML and PKI go to their own flows. WindowsNT posts with NTLM credentials.
        /// Every other mode posts a JSON username and password body. The finally block always calls
        /// LoadAllCloudCookies, even when sign-in fails, so cloud cookies are gathered on every
        /// attempt.
        /// </summary>
        private static CyberArkContext? Login(
            string url,
            string virtualAppName,
            CyberArkApiVersion apiVersion,
            CyberArkAuthenticationMode authMode,
            string username,
            string password,
            CyberArkContext? context)
        {
            using (DebugStopwatchManager.Create("CyberArk - Api - Login"))
            {
                // The endpoint defaults to the built-in vault logon. Only the Aim and Privileged
                // API versions switch it by mode. SAML and PKI keep the default here because they
                // build their own endpoints.
                var url_tmp = AUTH_CYBERARK_LOGON;
                // For any other API version the endpoint stays on the built-in logon path,
                // whatever the mode.
                if (apiVersion == CyberArkApiVersion.CyberArkAim || 
                    apiVersion == CyberArkApiVersion.CyberArkPrivileged)
                {
                    switch (authMode)
                    {
                        case CyberArkAuthenticationMode.Cyberark:
                            url_tmp = AUTH_CYBERARK_LOGON;
                            break;
                        case CyberArkAuthenticationMode.WindowsNT:
                            url_tmp = AUTH_WINDOWS_LOGON;
                            break;
                        case CyberArkAuthenticationMode.LDAP:
                            url_tmp = AUTH_LDAP_LOGON;
                            break;
                        case CyberArkAuthenticationMode.RADIUS:
                            url_tmp = AUTH_RADIUS_LOGON;
                            break;
                    }
                }

                try
                {
                    LogManager.LogDebug("CyberArkManager.Login::Begin", DebugLevel.Info);

                    // SAML and PKI return through their own helpers, WindowsNT uses HttpClient
                    // with NTLM, and every other mode takes the default JSON post.
                    switch (authMode)
                    {
                        case CyberArkAuthenticationMode.SAML:
                        {
                            // The same context object is returned on success, carrying the Token
                            // that the helper set.
                            return LoginSAML(context) ? context : null;
                        }
                        case CyberArkAuthenticationMode.PKI:
                        {
                            return LoginPKI(context) ? context : null;
                        }
                        case CyberArkAuthenticationMode.WindowsNT:
                        {
                            // NTLM credentials are registered only for this exact URI. The request
                            // relies on the handler's challenge and response, not on a header
                            // built here.
                            var uri = new Uri(context.GenerateApiUrl(url_tmp));

                            // The domain argument of NetworkCredential is empty, so only the user
                            // name and password given here are offered to the NTLM handshake.
                            var cacheCredential = new CredentialCache();
                            cacheCredential.Add(uri, "NTLM", new NetworkCredential(username, password, string.Empty));

                            var handler = new HttpClientHandler();
                            handler.Credentials = cacheCredential;

                            // ConnectionClose false keeps the connection open between the NTLM
                            // challenge and response, which that handshake needs. .Result blocks
                            // until the post returns.
                            var response = new HttpClient(handler)
                            {
                                BaseAddress = uri,
                                DefaultRequestHeaders =
                                    {
                                        ConnectionClose = false
                                    }
                            }.PostAsync(uri, null).Result;

                            // A non-OK status shows an error and the sign-in fails.
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                // A non-OK answer shows the status to the user and ends this
                                // attempt with null, without trying the JSON path.
                                UIManager.ShowErrorMessage(string.Format(MsgResources.LoginFailedX, response.StatusCode));
                                return null;
                            }

                            // The raw body is stored as the token without any unwrapping, unlike
                            // the default path, which checks for a wrapper property.
                            context.Token = response.Content.ReadAsStringAsync().Result;

                            return context;
                        }
                        default:
                        {
                            var webRequest = (HttpWebRequest)WebRequest.Create(context.GenerateApiUrl(url_tmp));
                            webRequest.Method = "POST";
                            var inputData = new JObject()
                            {
                                ["username"] = username,
                                ["password"] = password,
                                ["concurrentSession"] = true
                            };
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(inputData.ToString());
                            // ContentLength is set from the UTF-8 bytes before the request stream
                            // is opened, as HttpWebRequest requires.
                            webRequest.ContentLength = byteArray.Length;
                            webRequest.ContentType = CONTENT_TYPE_JSON_UTF8;
                            // The context's container receives any session cookies the logon
                            // answer sets, so later calls on this context send them.
                            webRequest.CookieContainer = context.CookieContainer;
                            using (Stream stream = webRequest.GetRequestStream())
                            {
                                stream.Write(byteArray, 0, byteArray.Length);
                            }

                            using (var response = (HttpWebResponse)webRequest.GetResponse())
                            {
                                // A non-OK status shows an error to the user but does not stop the
                                // flow, so the response body is still stored as the token.
                                if (response.StatusCode != HttpStatusCode.OK)
                                {
                                    UIManager.ShowErrorMessage(string.Format(MsgResources.LoginFailedX, response.StatusCode));
                                }

                                using (var responseReader = new StreamReader(response.GetResponseStream()))
                                {
                                    // For example, the body {"CyberArkLogonResult":"abc"} stores
                                    // abc, while a body of just abc also stores abc, as it is.
                                    var responseResult = responseReader.ReadToEnd();
                                    // Some servers wrap the token in a CyberArkLogonResult JSON
                                    // property and others return the bare token text. Both are
                                    // stored as the token. If the wrapper text appears but the
                                    // property does not parse out, the code falls through and
                                    // returns null.
                                    if (responseResult.Contains("CyberArkLogonResult"))
                                    {
                                        var responseJsonObject = JObject.Parse(responseResult);
                                        if (null != responseJsonObject["CyberArkLogonResult"])
                                        {
                                            context.Token = responseJsonObject["CyberArkLogonResult"].Value<string>();
                                            return context;
                                        }
                                    }
                                    else
                                    {
                                        // The body is stored exactly as read, so any surrounding
                                        // quotes or whitespace stay part of the token.
                                        context.Token = responseResult;
                                        return context;
                                    }
                                }
                            }
                        }
                            break;
                    }
                }
                catch (UserCancelConnectionException)
                {
                    // A cancel from the SAML or PKI helper, or from a nested retry, is rethrown
                    // unchanged instead of being logged. This lets callers tell a user cancel
                    // apart from a failure.
                    throw;
                }
                catch (WebException webExcept)
                {
                    // A WebException with no response, such as a connection failure, has no body
                    // to inspect and ends sign-in with null.
                    Stream? receiveStream = webExcept.Response?.GetResponseStream();
                    if (receiveStream == null)
                        return null;

                    using (var responseReader = new StreamReader(receiveStream))
                    {
                        var responseResult = responseReader.ReadToEnd();
                        // The error body is parsed only when it contains the text ErrorCode, so a
                        // non-JSON error page never reaches JObject.Parse.
                        if (responseResult.Contains("ErrorCode"))
                        {
                            var responseJsonObject = JObject.Parse(responseResult);
                            // On this one error code the user is asked for a token, and sign-in is
                            // retried with that token in place of the password. The retry is
                            // recursive, so each repeat of the same code asks again until the user
                            // cancels. A cancelled prompt throws UserCancelConnectionException,
                            // which escapes to the caller instead of returning null.
                            if (null != responseJsonObject["ErrorCode"]
                                && string.Equals(responseJsonObject["ErrorCode"].Value<string>(), "ITATS542I"))
                            {
                                string token;
                                if (!TryGetToken(out token))
                                    throw new UserCancelConnectionException();

                                // The retry passes the typed token as the password and the same
                                // context, so a successful retry updates that context's Token.
                                return Login(
                                    url,
                                    virtualAppName,
                                    apiVersion,
                                    authMode,
                                    username,
                                    token,
                                    context);
                            }
                        }
                    }
                }
                catch (Exception excpt)
                {
                    // Any other failure, such as a JSON parse error in the success path, is
                    // logged, and sign-in returns null.
                    LogManager.LogDebugErrorWithoutErrorHandling(excpt);
                }
                finally
                {
                    LogManager.LogDebug("CyberArkManager.Login::End", DebugLevel.Info);
                    // For non-cloud URLs LoadAllCloudCookies returns at its first check, so this
                    // call costs nothing for on-premises vaults.
                    LoadAllCloudCookies(context);
                }
                // Reached after a caught exception, an error body without the retry code, or the
                // default path's break.
                return null;
            }
        }

        /// <summary>
        /// PKI sign-in always uses the first certificate in the current user's personal store, with
        /// no choice offered. If the store is empty, sign-in fails without any request being sent.
        /// </summary>
        private static bool LoginPKI(CyberArkContext context)
        {
            try
            {
                UIManager.HideWaitProgress();

                var store = new X509Store("MY", StoreLocation.CurrentUser);
                // OpenExistingOnly makes a missing store throw, and the general catch turns that
                // into a failed sign-in.
                store.Open(OpenFlags.OpenExistingOnly);
                // The certificates are copied into a new collection before the store is closed, so
                // the chosen certificate stays usable.
                var collection = new X509Certificate2Collection(store.Certificates);
                if (collection.Count == 0)
                {
                    store.Close();
                    return false;
                }

                // No filtering by expiry or key usage is done, and the order is whatever the store
                // gives.
                var cert = collection[0];

                store.Close();

                var handler = new HttpClientHandler();
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;
                // TLS 1.2 is forced for the certificate handshake.
                handler.SslProtocols = SslProtocols.Tls12;
                handler.ClientCertificates.Add(cert);

                // The empty user name and password are part of the PKI logon body. Identity comes
                // from the client certificate alone.
                var postData = new StringContent("{\"username\":\"\",\"password\":\"\",\"type\":\"pki\",\"secureMode\":true}", System.Text.Encoding.UTF8,
                    "application/json");

                using var client = new HttpClient(handler);
                var url = context.GenerateApiUrl(AUTH_PKI_LOGON);

                // .Result blocks until the post completes. Exceptions arrive wrapped in
                // AggregateException and are logged below.
                var response = client.PostAsync(url, postData).Result;

                // Any answer outside 2xx fails quietly here, with no message shown to the user,
                // unlike the password path.
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                // The body is stored unchanged as the token and sent as is by
                // SetRequestDefaultHeader.
                context.Token = response.Content.ReadAsStringAsync().Result;
                return true;
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch (Exception excpt)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(excpt);
            }

            return false;
        }

        /// <summary>
        /// Runs the browser-based SAML flow. For an on-premises vault it first asks the vault for
        /// the identity-provider sign-in URL. For a cloud tenant it opens the tenant URL directly.
        /// The dialog's result decides the outcome: a token ends sign-in at once, an empty SAML
        /// response means the user cancelled, and a null one means failure. Otherwise the SAML
        /// response is posted back to the logon endpoint to get the token.
        /// </summary>
        private static bool LoginSAML(CyberArkContext context)
        {
            try
            {
                // The wait indicator is hidden before the interactive dialog so it does not cover
                // it.
                UIManager.HideWaitProgress();

                // The handler shares the context's cookie container, so cookies from the sign-in
                // URL request and from the final post stay with the session.
                var handler = new HttpClientHandler
                {
                    CookieContainer = context.CookieContainer
                };
                handler.SslProtocols = SslProtocols.Tls12;
                // Certificate checks are delegated to the process-wide ServicePointManager
                // callback so this HttpClient applies the same server-certificate rules as the
                // HttpWebRequest calls. If no such callback is set, the delegate is null and
                // invoking it throws, which the general catch logs as a failed sign-in.
                handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    ServicePointManager.ServerCertificateValidationCallback(sender, cert, chain, sslPolicyErrors);

                var baseUri = new Uri(context.Url);
                var client = new HttpClient(handler)
                {
                    BaseAddress = baseUri
                };
                var url = context.GenerateApiUrl(AUTH_SAML_LOGON);
                Uri uri;
                // Holds the CA88888 value taken from the sign-in answer's headers. It stays empty
                // for cloud tenants and when the headers lack it.
                string ca88888 = string.Empty;
                // The cloud check here is case-sensitive and requires the leading dot, unlike the
                // case-insensitive "cyberark.cloud" checks elsewhere. A URL could therefore be
                // treated as cloud in one place and not in the other.
                if (!context.Url.Contains(".cyberark.cloud"))
                {
                    // The same logon URL is used twice: here with an empty body to get the sign-in
                    // URL, and later with the SAML response to get the token.
                    var samlSigninResposnse = client.PostAsync(url, new StringContent(string.Empty, System.Text.Encoding.UTF8,
                        "application/json")).Result;

                    if (samlSigninResposnse.StatusCode != HttpStatusCode.OK)
                    {
                        LogManager.LogDebug($"CyberArk SAML failed to get the sign in URL with status : {samlSigninResposnse.StatusCode}", DebugLevel.Info);
                        return false;
                    }

                    var samlSigninResponse = samlSigninResposnse.Content.ReadAsStringAsync().Result;
                    if (string.IsNullOrEmpty(samlSigninResponse))
                    {
                        LogManager.LogDebug("CyberArk SAML sign in URL not found", DebugLevel.Info);
                        return false;
                    }

                    // The CA88888 value is taken from the raw header text of the sign-in URL
                    // response. It is the text between "CA88888=" and the next ';'. It is kept so
                    // it can be set again as a cookie before the SAML response is posted back.
                    var headers = samlSigninResposnse.Headers.ToString();

                    if (headers.Contains("CA88888="))
                    {
                        // For example, header text containing CA88888=abc; path=/ gives abc. Only
                        // the first occurrence is read.
                        ca88888 = headers.Split(new[] { "CA88888=", }, StringSplitOptions.None)[1].Split(';')[0];
                    }

                    // The sign-in URL comes back as a JSON string, so surrounding quotes are
                    // trimmed before it is parsed as a URI.
                    uri = new Uri(samlSigninResponse.Trim('"'));
                }
                else
                {
                    // For cloud tenants the dialog opens the context URL itself, and ca88888 stays
                    // empty.
                    uri = new Uri(context.Url);
                }

                string? samlResponse = null;
                string? token = null;
                // The dialog returns three items: a SAML response, a token and the cookies it
                // collected. All three are read before any of them is checked.
                var samlRes = Kernel.UIService.ShowCyberArkSSOLogin(uri.ToString());

                samlResponse = samlRes.Item1;
                token = samlRes.Item2;
                var cookies = samlRes.Item3;

                // Cookies gathered in the browser dialog are added before anything else, so the
                // follow-up post and later API calls send the identity-provider session.
                context.CookieContainer.Add(cookies);

                // A token from the dialog takes precedence over any SAML response, and no
                // follow-up post is made.
                if (token != null)
                {
                    context.Token = token;
                    return true;
                }

                // Empty and null mean different things here. Empty is a user cancel and throws.
                // Null is logged as a failure and returns false.
                if (samlResponse == string.Empty)
                    throw new UserCancelConnectionException();

                if (samlResponse == null)
                {
                    LogManager.LogDebug("CyberArk SAML response not found", DebugLevel.Info);
                    return false;
                }

                LogManager.LogDebug("CyberArk SAML response received");

                // Every double quote is removed from the SAML response because it may arrive
                // JSON-quoted.
                samlResponse = samlResponse.Replace("\"", "");
                // FormUrlEncodedContent encodes the form, so the base64 SAML text arrives intact.
                // For example, + is sent as %2B.
                var data = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "concurrentSession", "true" },
                    { "apiUse", "true" },
                    { "SAMLResponse", samlResponse }
                });

                if (!string.IsNullOrEmpty(ca88888))
                {
                    // Splitting on '/' gives the scheme, an empty piece and then the host, so
                    // index 2 is the host, including a port if the URL has one.
                    var host = context.Url.Split('/')[2];
                    var cookie = new Cookie("CA88888", ca88888, "/", host)
                    {
                        HttpOnly = true,
                        Secure = true
                    };
                    // The cookie is added for the base URI, so the final post to the logon URL on
                    // the same host sends it.
                    context.CookieContainer.Add(baseUri, cookie);
                }

                var response = client.PostAsync(url, data).Result;

                // Only 200 counts as success. Any other status leaves the context without a new
                // token.
                if (!ValidateStatusCode(response.StatusCode, url))
                    return false;

                context.Token = response.Content.ReadAsStringAsync().Result;

                return true;
            }
            catch (UserCancelConnectionException)
            {
                // A cancel from the dialog passes through to Login, which rethrows it again to its
                // caller.
                throw;
            }
            catch (Exception excpt)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(excpt);
            }

            return false;
        }
        /// <summary>
        /// Tolerates the several known response shapes. Key names are tried in both casings, and
        /// entries without a general section or an ID are skipped. The total is null when no count
        /// key is present.
        /// </summary>
        private static (CyberArkPlatform[], int?) ParsePlatforms(JObject getPlatformsResult)
        {
            var platforms = new List<CyberArkPlatform>();
            try
            {
                LogManager.LogDebug("CyberArkManager.ParsePlatforms::Begin", DebugLevel.Info);
                // Keys are tried in a fixed order, Platforms, value, platforms and Value, and the
                // first one present is used.
                var platformsToken = getPlatformsResult[PLATFORMS] ?? getPlatformsResult["value"] ?? getPlatformsResult["platforms"] ?? getPlatformsResult["Value"];

                if (null == platformsToken)
                {
                    LogManager.LogDebug("CyberArk ParsePlatforms abnormal condition, null platformsToken", DebugLevel.Info);
                    return (null, null);
                }

                foreach (var child in platformsToken)
                {
                    // Each platform keeps its identifying fields in a general section. An entry
                    // without one is skipped.
                    var generalToken = child["general"] ?? child["General"];

                    if (null == generalToken)
                    {
                        LogManager.LogDebug("CyberArk Parsegenerals Abnormal condition, skipping null general", DebugLevel.Info);
                        continue;
                    }

                    var idToken = generalToken["id"] ?? generalToken["Id"];

                    if (null == idToken)
                    {
                        LogManager.LogDebug("CyberArk Parsegenerals Abnormal condition, skipping null id", DebugLevel.Info);
                        continue;
                    }

                    // The ID is required and becomes the platform's key. Name and description are
                    // optional.
                    var platform = new CyberArkPlatform(idToken.Value<string>());

                    var nameToken = generalToken["name"] ?? generalToken["Name"];
                    if (null != nameToken)
                    {
                        platform.PlatformName = nameToken.Value<string>();
                    }

                    var descriptionToken = generalToken["Description"] ?? generalToken["description"];
                    if (null != descriptionToken)
                    {
                        platform.Description = descriptionToken.Value<string>();
                    }
                    platforms.Add(platform);
                }

                // For example, a body with Total 12 gives 12 as the second value, even if some
                // entries were skipped above.
                var countPlatforms = getPlatformsResult["Total"] ?? getPlatformsResult["count"] ?? getPlatformsResult["total"] ?? getPlatformsResult["Count"];

                // Value<int> throws if the count is not numeric, and the caller's catch handles
                // that.
                return (platforms.ToArray(), countPlatforms?.Value<int>());
            }
            finally
            {
                LogManager.LogDebug($"CyberArkManager.ParsePlatforms::End - Count: {platforms.Count}", DebugLevel.Info);
                
            }
        }
        
        /// <summary>
        /// Parses safes in any of the known response shapes and drops excluded safes. The total
        /// comes from the server, so it still includes the dropped safes. For example, 10 returned
        /// with 2 excluded yields 8 safes and a count of 10.
        /// </summary>
        private static (CyberArkSafe[], int?) ParseSafes(JObject getSafesResult)
        {
            var safes = new List<CyberArkSafe>();
            try
            {
                LogManager.LogDebug("CyberArkManager.ParseSafes::Begin", DebugLevel.Info);
                // Safes is tried first here, while GetFirstDisplayedSafes tries value first.
                // Either order finds a list that appears under only one key.
                var safesToken = getSafesResult[SAFES] ?? getSafesResult["value"] ?? getSafesResult["safes"] ?? getSafesResult["Value"];
                if (null == safesToken)
                {
                    LogManager.LogDebug("CyberArk ParseSafes abnormal condition, null safesToken", DebugLevel.Info);
                    return (null, null);
                }

                foreach (var child in safesToken)
                {
                    var safeNameValue = child["SafeName"] ?? child["safeName"];
                    if (null == safeNameValue)
                    {
                        LogManager.LogDebug("CyberArk ParseSafes Abnormal condition, skipping null safename", DebugLevel.Info);
                        continue;
                    }

                    var safeName = safeNameValue.Value<string>();
                    // Excluded safes are dropped without being counted, so nothing tells the
                    // caller how many were removed.
                    if (OptionManager.Options.IsCyberArkExcludedSafe(safeName))
                        continue;

                    var safe = new CyberArkSafe(safeName);
                    var descriptionToken = child["Description"] ?? child["description"];
                    if (null != descriptionToken)
                    {
                        safe.Description = descriptionToken.Value<string>();
                    }
                    safes.Add(safe);
                }

                var countSafes = getSafesResult["Total"] ?? getSafesResult["count"] ?? getSafesResult["total"] ?? getSafesResult["Count"];

                // For example, 10 entries with 2 excluded give 8 safes and the server's count of
                // 10.
                return (safes.ToArray(), countSafes?.Value<int>());
            }
            finally
            {
                LogManager.LogDebug($"CyberArkManager.ParseSafes::End - Count: {safes.Count}", DebugLevel.Info);
                
            }
        }

        /// <summary>
        /// The token is sent exactly as stored. Cloud tokens already carry the "Bearer " prefix,
        /// and on-premises tokens are sent bare.
        /// </summary>
        private static void SetRequestDefaultHeader(HttpWebRequest request, string token)
        {
            request.Headers.Add("Authorization", token);
        }

        /// <summary>
        /// Looks a cached context up by its key after normalizing the URL parts. An empty URL never
        /// matches and gives null.
        /// </summary>
        private static bool TryGetContext(string url, string virtualAppName, string username, CyberArkAuthenticationMode authMode, out CyberArkContext context)
        {
            if (string.IsNullOrEmpty(url))
            {
                context = null;
                return false;
            }
                
            // Slashes are trimmed from both ends of url and virtualAppName, for example /vault/
            // becomes vault. The user name and mode must match exactly.
            return Contexts.TryGetValue((url.Trim('/'), virtualAppName.Trim('/'), username, authMode), out context);
        }

        /// <summary>
        /// Only 200 counts as success. 201 and 204 fail this check, so it suits only endpoints that
        /// answer 200.
        /// </summary>
        private static bool ValidateStatusCode(HttpStatusCode statusCode, string url)
        {
            // Every status other than 200 is logged with its URL, which is the only trace a failed
            // call leaves in most callers.
            if (statusCode == HttpStatusCode.OK)
                return true;

            LogManager.LogDebug($"CyberArk - Status Code: {statusCode} - Url: {url}", DebugLevel.Info);
            return false;
        }

        /// <summary>
        /// Contexts are keyed by URL, virtual directory, user name and authentication mode. The
        /// same user signing in to the same vault by a different mode gets a separate context.
        /// </summary>
        private sealed class ContextCollection : KeyedCollection<(string, string, string, CyberArkAuthenticationMode), CyberArkContext>
        {
            /// <summary>
            /// KeyedCollection calls GetKeyForItem when an item is added. A context's key is
            /// therefore fixed by its URL, directory, user and mode at the moment it is cached.
            /// </summary>
            protected override (string, string, string, CyberArkAuthenticationMode) GetKeyForItem(CyberArkContext item)
            {
                return (item.Url, item.VirtualAppName, item.Username, item.AuthMode);
            }
        }

        #endregion
    }
}
