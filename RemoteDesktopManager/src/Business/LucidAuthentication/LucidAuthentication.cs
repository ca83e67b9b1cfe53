/*
 * Signs users in to the account service through the OAuth device authorization flow and keeps the
 * resulting sessions in a process-wide dictionary keyed by user id. Authenticate first looks for a
 * matching existing session. If none is found, it gets the discovery endpoints, which GetEndpoints
 * caches per environment, posts a device authorization request and opens the verification page. A
 * background task then polls the token endpoint while a modal wait dialog blocks the caller, with
 * the static flags and TempUserStore carrying state between the two. Password tokens, user info
 * and the device-key upload reuse the same endpoint lookup and client builder. InitializeUsers
 * restores sessions from saved refresh tokens, and RemoveUser and LogOff drop them.
 */
using IdentityModel;
using IdentityModel.Client;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    /// <summary>
    /// Process-wide sign-in state; the static flags are shared between the UI thread and the
    /// background polling task.
    /// </summary>
    public static class LucidAuthentication
    {
        /// <summary>
        /// Set to true only inside Authenticate, when the wait dialog is not confirmed, and reset
        /// to false before each new poll. The polling loop reads it at the top of every pass.
        /// </summary>
        public static bool AuthenticationCancelled { get; private set; }

        /// <summary>
        /// The polling task sets this to true once tokens are received and the user object is
        /// built. Authenticate resets it to false before polling starts.
        /// </summary>
        public static bool AuthenticationComplete { get; set; }

        /// <summary>
        /// The polling task sets this whenever its loop ends without cancellation, including after
        /// a successful sign-in or an exception.
        /// </summary>
        public static bool DeviceTimeoutHit { get; set; }

        public static bool IsClosing { get; set; }

        public static bool IsRefreshing { get; private set; }

        private const bool ENABLE_LOG_PROMPT = true;

        /// <summary>
        /// Discovery results for each environment. GetEndpoints fills them on its first successful
        /// call, and nothing in this class clears them, so they last for the process.
        /// </summary>
        private static Endpoints cachedEndpointsProduction { get; set; }

        private static Endpoints cachedEndpointsStaging { get; set; }

        /// <summary>
        /// Hands the signed-in user from the polling task back to Authenticate. Null means polling
        /// has not succeeded yet, or it failed.
        /// </summary>
        private static LucidAuthenticatedUser TempUserStore { get; set; }

        /// <summary>
        /// Returns an empty string on any error response or exception, never null from the caught
        /// paths.
        /// </summary>
        public static string ApplicationPasswordToken(string username, string password, bool useStaging)
        {
            // The whole request runs inside a DnsCacheDisabler scope, which is disposed on every
            // exit, including both returns and the catch.
            using (new DnsCacheDisabler())
            {
                try
                {
                    var proxy = ProxyManager.GetWebProxy();

                    var endpoints = GetEndpoints(useStaging, proxy);

                    using var client = GetClient(proxy);

                    // .Result blocks the caller until the resource-owner password request
                    // finishes. Failures thrown from it, or from GetEndpoints, land in the catch
                    // below.
                    var tokenResponse = client.RequestPasswordTokenAsync(new PasswordTokenRequest
                    {
                        Address = endpoints.TokenEndpoint,
                        ClientId = LucidAuthenticationConstants.GetClientId(useStaging),
                        ClientCredentialStyle = ClientCredentialStyle.PostBody,
                        UserName = username,
                        Password = password,
                        Parameters = new Parameters(new Dictionary<string, string>
                        {
                        }),
                    }).Result;

                    if (tokenResponse.IsError)
                    {
                        return string.Empty;
                    }

                    return tokenResponse.AccessToken;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the signed-in user, or null when the wait dialog is not confirmed, when any step
        /// throws, or when the dialog closes with OK before polling has stored a user.
        /// </summary>
        public static LucidAuthenticatedUser Authenticate(LucidAuthenticationParams lucidParams)
        {
            // Staging is only honoured on development computers; elsewhere the caller's params
            // object is changed to production.
            if (lucidParams.UseStaging && !SystemManager.IsDevelopmentComputer)
            {
                lucidParams.UseStaging = false;
            }

            if (!lucidParams.PromptLogin && !lucidParams.RequireKey)
            {
                // DefaultUser is trimmed and dereferenced here, so it must not be null when
                // neither PromptLogin nor RequireKey is set.
                var lucidAuthenticatedUser = connectedUsers.Values.FirstOrDefault(x => x.Email.Equals(lucidParams.DefaultUser.Trim(), StringComparison.OrdinalIgnoreCase) && x.IsStaging == lucidParams.UseStaging);
                // A stored session is reused only when both the email and the environment match.
                // Otherwise the full device sign-in below runs, even when a default user is given.
                if (lucidAuthenticatedUser != null)
                {
                    return lucidAuthenticatedUser;
                }
            }

            using (new DnsCacheDisabler())
            {
                try
                {
                    var proxy = ProxyManager.GetWebProxy();

                    // If discovery fails, GetEndpoints throws EndpointsException. The catch at the
                    // end logs it and the method returns null.
                    var endpoints = GetEndpoints(lucidParams.UseStaging, proxy);

                    var clientId = LucidAuthenticationConstants.GetClientId(lucidParams.UseStaging);
                    var authority = LucidAuthenticationConstants.GetAuthority(lucidParams.UseStaging);

                    // This client is shared with the background polling task, which keeps sending
                    // on it after this method returns. For that reason it is not put in a using
                    // block as the other methods do.
                    var client = GetClient(proxy);

                    // DefaultUser becomes login_hint and PromptLogin adds prompt=login. OrgId,
                    // PublicKey and the extra parameters are added only when present; see
                    // GetRequestMessage.
                    var request = GetRequestMessage(endpoints, clientId, lucidParams.DefaultUser, lucidParams.PromptLogin, authority, lucidParams.OrgId, lucidParams.PublicKey, lucidParams.ExtraAuthenticationParameters);

                    // Blocks until the device authorization response arrives. The body is then
                    // read as a string, again blocking.
                    var res = client.SendAsync(request).Result;

                    var content = res.Content.ReadAsStringAsync().Result;

                    // Only DeviceCode, Interval and VerificationURI are used below. The ExpiresIn
                    // value set by the converter is not read in this method.
                    var deviceAuthenticationResult = JsonConvert.DeserializeObject<DeviceAuthenticationResult>(content);

                    // The flags are reset before polling starts so a previous run's result cannot
                    // be read as this one's.
                    AuthenticationComplete = false;
                    AuthenticationCancelled = false;
                    DeviceTimeoutHit = false;
                    TempUserStore = null;

                    // xdg-open hands the verification URI to the desktop's default handler,
                    // normally a browser, where the user enters the user code.
                    System.Diagnostics.Process.Start("xdg-open", deviceAuthenticationResult.VerificationURI);
                    var processesList = System.Diagnostics.Process.GetProcessesByName("RemoteDesktopManager");

                    // Polls in the background while the modal wait dialog blocks this thread;
                    // TempUserStore carries the result back.
                    Task.Run(async () =>
                    {
                        try
                        {

                            // The interval comes from the device response; a zero value makes the
                            // loop poll without pausing.
                            var PollingInterval = TimeSpan.FromSeconds(deviceAuthenticationResult.Interval);

                            // Local ten-minute limit, independent of the device code's own expiry.
                            var StopPollingDateTime = DateTime.Now.AddMinutes(10);

                            LogManager.LogDebug("Daldevel Account Login: Polling starting");

                            // The condition is checked only before each request. A cancel or the
                            // ten-minute limit therefore takes effect at the next pass, not during
                            // a request or a delay that is already running.
                            while (DateTime.Now < StopPollingDateTime && !AuthenticationCancelled)
                            {
                                // A new message is built on every pass, because HttpClient refuses
                                // to send the same HttpRequestMessage instance twice.
                                HttpRequestMessage tokenRequestMessage = new HttpRequestMessage(HttpMethod.Post, endpoints.TokenEndpoint)
                                {
                                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                                    {
                                        { "grant_type", "urn:ietf:params:oauth:grant-type:device_code" },
                                        { "client_id", clientId },
                                        { "device_code", deviceAuthenticationResult.DeviceCode },
                                        { "rdm_version", ApplicationManager.Version }
                                    })
                                };

                                LogManager.LogDebug("Daldevel Account Login: Trying to get tokens");

                                // A network exception here leaves the loop and goes to the catch
                                // below. That ends polling for this sign-in without any retry.
                                var tokenRes = await client.SendAsync(tokenRequestMessage);

                                LogManager.LogDebug("Daldevel Account Login: Reading tokens");

                                var tokenBody = await tokenRes.Content.ReadAsStringAsync();


                                // Any non-OK status, pending or otherwise, just waits and retries
                                // until the limit or cancellation.
                                if (tokenRes.StatusCode == HttpStatusCode.OK)
                                {
                                    LogManager.LogDebug("Daldevel Account Login: Decoding tokens");

                                    // On an OK status the body is expected to hold the access,
                                    // refresh and identity tokens plus expires_in in seconds.
                                    var tokenResult = JsonConvert.DeserializeObject<DeviceTokenAuthenticationResult>(tokenBody);

                                    LogManager.LogDebug("Daldevel Account Login: Tokens obtained successfully");

                                    // userClaims is null when validation fails;
                                    // RefreshUserFromClaims still receives it.
                                    var userClaims = UserClaims.FromIdentityToken(tokenResult.IDToken, clientId, endpoints);

                                    if (lucidParams.PersistToken)
                                    {
                                        // The refresh token is saved before the user object is
                                        // built, so it persists even if later steps throw.
                                        OptionManager.OptionSensitive.AddLucidRefreshToken(tokenResult.RefreshToken);
                                        OptionManager.SaveOptionsSensitive();
                                    }

                                    // HalfLife is set 30 seconds before the access token expires.
                                    // For example, ExpiresIn 3600 gives now plus 3570 seconds.
                                    TempUserStore = new LucidAuthenticatedUser()
                                    {
                                        BearerToken = tokenResult.AccessToken,
                                        RefreshToken = tokenResult.RefreshToken,
                                        HalfLife = DateTime.Now.AddSeconds(tokenResult.ExpiresIn - 30),
                                        PersistTokens = lucidParams.PersistToken,
                                        IsStaging = lucidParams.UseStaging
                                    };

                                    TempUserStore.RefreshUserFromClaims(userClaims);
                                    // This is set only after TempUserStore has been fully built
                                    // and filled from the claims. The break then skips the delay.
                                    AuthenticationComplete = true;
                                    break;
                                }

                                // For Interval 5 the loop sends at most about 120 requests in the
                                // ten minutes (600 / 5), and fewer once request time is counted.
                                await Task.Delay(PollingInterval);
                            }

                            // Reached after success too, so DeviceTimeoutHit is also set when
                            // sign-in completed.
                            if (!AuthenticationCancelled)
                            {
                                DeviceTimeoutHit = true;
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception during polling is reported the same way as a timeout,
                            // unless the user had already cancelled.
                            if (!AuthenticationCancelled)
                            {
                                DeviceTimeoutHit = true;
                            }

                            ThreadManager.Invoke(() =>
                            {
                                LogManager.LogSilentError(e.Message);
                            });
                                
                        }
                    });

                    // Any dialog result other than OK cancels, which also stops the polling loop
                    // on its next check.
                    if (Kernel.UIService.ShowWaitingForLucid() != System.Windows.Forms.DialogResult.OK)
                    {
                        // This returns without waiting for the polling task. A request or delay
                        // already in progress finishes before the loop sees the flag and stops.
                        AuthenticationCancelled = true;
                        return null;
                    }

                    // When the dialog returns OK, the user is stored only if polling produced one.
                    // Otherwise null is returned and no session is added.
                    if (TempUserStore != null)
                    {
                        // Keyed by user id, so signing in again as the same user replaces the
                        // earlier session.
                        connectedUsers[TempUserStore.UserId] = TempUserStore;
                    }

                    return TempUserStore;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Drops the in-memory session and the stored refresh token for that user id.
        /// </summary>
        public static void RemoveUser(LucidAuthenticatedUser user)
        {
            // A user with no id is ignored, so nothing is removed from memory or from storage.
            if (user == null || string.IsNullOrEmpty(user.UserId))
            {
                return;
            }

            // The in-memory session is dropped before the stored token is touched, so it is gone
            // even if saving the options throws.
            LogOff(user);

            OptionManager.OptionSensitive.RemoveLucidRefreshToken(user.UserId);
            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// A fresh client is built per call; the user agent is replaced with the product name and
        /// version.
        /// </summary>
        public static HttpClient GetClient(IWebProxy webProxy)
        {
            var useProxy = false;
            var httpClientHandler = new HttpClientHandler();

            if (webProxy != null)
            {
                useProxy = true;
                httpClientHandler.Proxy = webProxy;
                httpClientHandler.UseProxy = true;
            }

            // With a proxy, every request goes through the handler that uses it. Without one, the
            // default HttpClient settings apply.
            var client = useProxy ? new HttpClient(httpClientHandler) : new HttpClient();

            // Clearing first leaves a single product token built from the product name and
            // version, rather than adding to whatever was there.
            client.DefaultRequestHeaders.UserAgent.Clear();
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(Properties.StaticResources.RDM, ApplicationManager.Version));

            return client;
        }

        public static LucidAuthenticatedUser GetConnectedUserById(string id)
        {
            // GetValueOrDefault returns null for an id that has no session.
            return connectedUsers.GetValueOrDefault(id);
        }

        public static LucidAuthenticatedUser GetConnectedUserByUsername(string username, bool isStaging)
        {
            // The email match ignores case and the environment must match exactly. If several
            // sessions share an email, the first one found is returned.
            return connectedUsers.Values.FirstOrDefault(x => x.Email.Equals(username, StringComparison.OrdinalIgnoreCase) && x.IsStaging == isStaging); ;
        }

        /// <summary>
        /// Discovery is fetched once per environment and cached for the process; errors are not
        /// cached.
        /// </summary>
        public static Endpoints GetEndpoints(bool useStaging, IWebProxy webProxy, int attempt = 0)
        {
            // Because the cache is read first, only the first successful call for each environment
            // goes to the network.
            var endpoints = useStaging ? cachedEndpointsStaging : cachedEndpointsProduction;

            if (endpoints != null)
            {
                return endpoints;
            }
            
            using var client = GetClient(webProxy);

            // Closing the connection keeps the discovery call off a reused socket.
            client.DefaultRequestHeaders.ConnectionClose = true;

            // Configured timeouts below 5 seconds are ignored and 5 is used instead.
            var accountTimeout = 5;
            if (OptionManager.Options.DaldevelAccountConnectionTimeout >= 5)
            {
                accountTimeout = OptionManager.Options.DaldevelAccountConnectionTimeout;
            }

            // For example, a configured timeout of 3 gives a 5-second limit, while 20 is used as
            // it is.
            client.Timeout = TimeSpan.FromSeconds(accountTimeout);

            DiscoveryDocumentResponse discovery;
            
            try
            {
                var task = client.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest()
                {
                    Address = LucidAuthenticationConstants.GetAuthority(useStaging),
                    Policy = new DiscoveryPolicy(),
                });

                // Blocks until the discovery request finishes or the client timeout cancels it.
                discovery = task.Result;

                if (task.Exception != null)
                {
                    throw task.Exception.InnerException ?? task.Exception;
                }
            }
            catch (TaskCanceledException e)
            {
                LogManager.LogSilentError(e);

                // Up to MAX_ENDPOINTS_ATTEMPTS retries after the first try, so at most four
                // requests on timeouts.
                if (attempt < MAX_ENDPOINTS_ATTEMPTS)
                {
                    LogManager.LogDebug("Get endpoints attempt timed out, retrying");

                    return GetEndpoints(useStaging, webProxy, attempt + 1);
                }
                
                throw new EndpointsException("Unable to connect to Daldevel account. (Timeout)");
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);

                // Non-timeout failures are not retried and surface as EndpointsException.
                throw new EndpointsException("Unable to connect to Daldevel account. (" + e.Message + ")");
            }

            if (discovery.IsError)
            {
                // Timeouts reported inside the response, rather than thrown, use the same attempt
                // counter and limit as thrown ones.
                if (discovery.Exception is TaskCanceledException && attempt < MAX_ENDPOINTS_ATTEMPTS)
                {
                    LogManager.LogDebug("Get endpoints attempt timed out, retrying");

                    return GetEndpoints(useStaging, webProxy, attempt + 1);
                }

                LogManager.LogSilentError(discovery.Error);
                throw new EndpointsException("Unable to connect to Daldevel account. (" + discovery.Error + ")");
            }

            // Only a successful discovery gets here. Every error path above either retries or
            // throws first, so errors are never cached.
            if (useStaging)
            {
                cachedEndpointsStaging = new Endpoints(discovery);
                return cachedEndpointsStaging;
            }
            else
            {
                cachedEndpointsProduction = new Endpoints(discovery);
                return cachedEndpointsProduction;
            }
        }

        /// <summary>
        /// Exceptions trigger up to two retries, three calls in all, then null.
        /// </summary>
        public static UserInfoResponse GetUserInfo(string token, bool useStaging, int retryCount = 0)
        {
            using (new DnsCacheDisabler())
            {
                try
                {
                    var proxy = ProxyManager.GetWebProxy();

                    var endpoints = GetEndpoints(useStaging, proxy);

                    using (var client = GetClient(proxy))
                    {
                        var resp = client.GetUserInfoAsync(new UserInfoRequest()
                        {
                            Address = endpoints.UserInfoEndpoint,
                            Token = token,
                        });

                        // .Result blocks. An error response is returned as it is, and only thrown
                        // exceptions lead to a retry.
                        return resp.Result;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    // Each retry starts again with a new proxy lookup, endpoint lookup and client.
                    // An EndpointsException from GetEndpoints is retried in the same way.
                    return retryCount == 2 ? null : GetUserInfo(token, useStaging, retryCount + 1);
                }
            }
        }

        /// <summary>
        /// Runs only when no sessions exist, restoring one per stored refresh token.
        /// </summary>
        public static void InitializeUsers()
        {
            // Guarded by the session count, so a call made after any session exists does nothing,
            // even if tokens were saved since.
            if (connectedUsers.Count == 0)
            {
                using (new DnsCacheDisabler())
                {
                    foreach (var refreshToken in OptionManager.OptionSensitive.LucidRefreshTokenArray)
                    {
                        try {

                            var handler = new JwtSecurityTokenHandler();
                            // ReadJwtToken only parses the token and does not check its signature.
                            // A token that cannot be parsed throws into the catch.
                            var token = handler.ReadJwtToken(refreshToken);
                            // The environment is told apart by the token issuer, compared with the
                            // staging authority after removing a trailing slash.
                            var isStaging = token.Issuer.TrimEnd('/') == LucidAuthenticationConstants.GetAuthority(true);
                            // Any issuer other than the staging authority is treated as
                            // production.
                            var user = new LucidAuthenticatedUser(refreshToken, isStaging);
                            // If two stored tokens give the same user id, the later one replaces
                            // the earlier session.
                            connectedUsers[user.UserId] = user;
                        }
                        catch (Exception e)
                        {
                            LogManager.LogDebug(e);
                            // Tokens that cannot be parsed are removed from storage so they are
                            // not retried on the next start.
                            OptionManager.OptionSensitive.RemoveLucidRefreshToken(refreshToken);
                        }
                    }

                    // Saved once after the loop, which also covers any tokens removed in the
                    // catch. This runs even when no tokens are stored.
                    OptionManager.SaveOptionsSensitive();
                }
            }
        }

        public static void LogOff(LucidAuthenticatedUser user)
        {
            // Removing an id that has no session does nothing. A null user, or a user with a null
            // id, throws.
            connectedUsers.TryRemove(user.UserId, out var _);
        }

        /// <summary>
        /// Failures, including a non-success response, are only logged; the caller is not told.
        /// </summary>
        public static void ReEncryptWithDeviceKey(byte[] privateKey, LucidAuthenticatedUser user)
        {
            try
            {
                var proxy = ProxyManager.GetWebProxy();

                var endpoints = GetEndpoints(user.IsStaging, proxy);

                using var client = GetClient(proxy);

                // The device key is created and saved on first use, before the private key is
                // encrypted with it.
                var deviceKey = GetOrSetDeviceKey();

                // The stored key is base64url text. Its decoded bytes are passed to
                // Managed.Encrypt as the key.
                byte[] deviceKeyBytes = Cryptography.Utils.DecodeFromBase64Url(deviceKey.Key);

                byte[] encryptedKey = Managed.Encrypt(privateKey, deviceKeyBytes);


                // The body is JSON text sent through StringContent with its default content type.
                // It carries the device key id and the re-encrypted private key in base64url form.
                var request = new HttpRequestMessage(HttpMethod.Post, $"{endpoints.Issuer}/api/v1/account/device-keys")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "deviceKeyId", deviceKey.Id},
                        { "reEncryptedPrivateKey", Cryptography.Utils.EncodeToBase64UrlString(encryptedKey) }
                    }))
                };

                // SetBearerToken adds the user's current access token as a Bearer Authorization
                // header.
                request.SetBearerToken(user.BearerToken);

                var res = client.SendAsync(request).Result;

                if (!res.IsSuccessStatusCode)
                {
                    // Thrown only to reach the catch below, which logs the response body along
                    // with the message.
                    throw new Exception($"Failed to add key to user: {res.Content.ReadAsStringAsync().Result}");
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Creates and saves a device key on first use so later calls reuse the same one.
        /// </summary>
        private static LucidDeviceKey GetOrSetDeviceKey()
        {
            // A new key is made only when none is stored, so an existing key is never replaced.
            if (OptionManager.OptionSensitive.DeviceKey == null)
            {
                OptionManager.OptionSensitive.DeviceKey = new LucidDeviceKey();
                OptionManager.SaveOptionsSensitive();
            }

            return OptionManager.OptionSensitive.DeviceKey;
        }

        private static HttpRequestMessage GetRequestMessage(Endpoints endpoints, string clientId, string defaultUser, bool forcePrompt, string authority, string orgId, string publicKey, Dictionary<string, string> extraParameters)
        {
            // These four parameters are always sent. The scopes are joined with spaces into a
            // single value.
            var parameters = new Dictionary<string, string>
            {
                { OidcConstants.AuthorizeRequest.ClientId, clientId },
                { OidcConstants.AuthorizeRequest.Scope, string.Join(" ", LucidAuthenticationConstants.Scopes) },
                { "redirect_uri", authority + "/op/success" },
                { "auth_type", "none" }
            };

            // login_hint is added only for a non-empty user, so a null or empty DefaultUser sends
            // no hint.
            if (!string.IsNullOrEmpty(defaultUser))
            {
                parameters.Add("login_hint", defaultUser);
            }

            if (forcePrompt)
            {
                parameters.Add("prompt", "login");
            }

            if (!string.IsNullOrEmpty(orgId))
            {
                parameters.Add("org_id", orgId);
            }

            // open_rdm is requested only when multiple instances are not allowed, the running
            // product is Remote Desktop Manager, and auto-focus after login is not disabled.
            if (!OptionManager.Options.AllowMultiInstance && ApplicationManager.IsRemoteDesktopManager && !OptionManager.Options.DisableAutoFocusRDMAfterLogin)
            {
                parameters.Add("open_rdm", "true");
            }

            if (!string.IsNullOrEmpty(publicKey))
            {
                parameters.Add("public_key", publicKey);
            }

            try
            {
                // Reading Environment.MachineName can throw. In that case the error is logged and
                // the hostname is left out, and the request still goes ahead.
                var hostname = Environment.MachineName;
                
                if (!string.IsNullOrEmpty(hostname))
                {
                    parameters.Add("hostname", hostname);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }


            if (extraParameters != null)
            {
                // Extra parameters never override the built-in ones; duplicate keys are skipped.
                foreach (var keyValue in extraParameters.Where(keyValue => !parameters.ContainsKey(keyValue.Key)))
                {
                    parameters.Add(keyValue.Key, keyValue.Value);
                }
            }

            var data = new FormUrlEncodedContent(parameters);
            // Sets the form content type explicitly on the body, replacing whatever header was
            // there.
            data.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            // The form is posted to the device authorization endpoint taken from discovery.
            return new HttpRequestMessage(HttpMethod.Post, endpoints.DeviceAuthorizationEndpoint) { Content = data };
        }

        /// <summary>
        /// Signed-in sessions keyed by user id, shared across threads.
        /// </summary>
        private static readonly ConcurrentDictionary<string, LucidAuthenticatedUser> connectedUsers = new ConcurrentDictionary<string, LucidAuthenticatedUser>();

        private const int MAX_ENDPOINTS_ATTEMPTS = 3;
    }
}
