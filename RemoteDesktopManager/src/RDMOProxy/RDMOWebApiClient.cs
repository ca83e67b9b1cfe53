/*
 * Wraps a cloud web API client so that backup, online drive and account calls share one login and
 * retry path. A lazily created HTTP client is the shared state: PrepareLogin builds it against the
 * cloud's server or the configured URL, Login gives it a bearer token from an application password
 * or interactive authentication, and the WebClient property logs in through the cloud data source
 * when the token is blank. Each data call passes a delegate to ExecuteAction, which checks the
 * result or web error and may log off and run the call again through RetryAction. Support and
 * error messages read the client field directly, skipping the token check.
 */
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Daldevel.Utils;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;
using SaveInfoEntity = Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity;

namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    public sealed class RDMOWebApiClient : IRDMOClient
    {
        private const string ApiRoute = "/api/";
        /// <summary>
        /// Encrypt combines these four values into one key, with KeyC and KeyD reversed and the
        /// order C, B, D, A.
        /// </summary>
        private const string KeyA = "KEY_A_PLACEHOLDER";
        private const string KeyB = "KEY_B_PLACEHOLDER";
        private const string KeyC = "KEY_C_PLACEHOLDER";
        private const string KeyD = "KEY_D_PLACEHOLDER";

        /// <summary>
        /// A parameterless call that returns a result entity; ExecuteAction may call it a second
        /// time through RetryAction.
        /// </summary>
        private delegate T ExecuteActionDelegate<out T>() where T : BaseResultEntity;

        public RDMOWebApiClient(ICloudDataSource cloud)
        {
            Cloud = cloud;
        }

        /// <summary>
        /// Null until PrepareLogin creates it; ResetWebClient sets it back to null.
        /// </summary>
        private CloudWebClient webClient { get; set; }

        public ICloudDataSource Cloud { get; private set; }

        public string Email { get; private set; }

        public string InitialUserName { get; set; }

        public bool IsLogged { get; set; }

        public CloudWebClient WebClient
        {
            // A client is returned at once only when it has a non-blank bearer token. Otherwise
            // the cloud data source logs in, and the field is returned if it is not null, even if
            // it still has no token. Login errors are logged and rethrown, and a null client ends
            // in UserCancelConnectionException.
            get
            {
                if (webClient != null && !string.IsNullOrWhiteSpace(webClient.BearerToken))
                {
                    return webClient;
                }

                try
                {
                    Login();

                    if (webClient != null)
                    {
                        return webClient;
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);

                    throw;
                }

                LogManager.LogDebug("Unable to login on the cloud");
                throw new UserCancelConnectionException();
            }

            set
            {
                webClient = value;
            }
        }

        /// <summary>
        /// Skips the token check and the login, so it is null when PrepareLogin has not created a
        /// client.
        /// </summary>
        private CloudWebClient AnonymousWebClient => webClient;

        public BaseResultEntity DeleteBackup(string dataSourceName)
        {
            // Passing false for isDataSourceRelated sends every web error, including 503, to a
            // retry instead of TryGoOfflineException.
            return ExecuteAction<SaveInfoEntity>(delegate ()
            {
                return WebClient.DeleteBackup(dataSourceName);
            }, false, ExecuteActionLogMode.Log);
        }

        public BaseResultEntity DeleteBackupHistory(string dataSourceName, int historyId)
        {
            return ExecuteAction<SaveInfoEntity>(delegate ()
            {
                return WebClient.DeleteBackupHistory(dataSourceName, historyId);
            }, false, ExecuteActionLogMode.Log);
        }

        public AccountInfoEntity GetAccountInfo()
        {
            // With a method group, the WebClient property is read once, before ExecuteAction runs,
            // so a retry uses that same client instance.
            return ExecuteAction(WebClient.GetAccountInfo, false, ExecuteActionLogMode.Log).Data;
        }

        public string[] GetBackupDataSources()
        {
            return ExecuteAction(WebClient.GetBackupDataSources, false, ExecuteActionLogMode.Log).Data;
        }

        public RDMOBackupHistory[] GetBackupHistory(string dataSourceName)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.GetBackupHistory(dataSourceName);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public string GetDriveConnectionsFileUrl(string fileName)
        {
            // Passing true means that, once logged, a 503 response becomes TryGoOfflineException
            // instead of a retry.
            return ExecuteAction(delegate ()
            {
                return WebClient.GetDriveConnectionsFileUrl(fileName);
            }, true, ExecuteActionLogMode.Log).Data;
        }

        public RDMODriveDataSourceInfo[] GetDriveDataSources()
        {
            return ExecuteAction(WebClient.GetDriveDataSources, false, ExecuteActionLogMode.Log).Data;
        }

        public OnlineDriveEntity GetOnlineDrive(string fileName)
        {
            return ExecuteAction(delegate ()
            {
                // The null-conditional below returns null when the call gave no result.
                return WebClient.GetOnlineDrive(fileName);
            }, true, ExecuteActionLogMode.Log)?.Data;
        }

        public DateTime GetOnlineDriveModifiedDate(string fileName)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.GetOnlineDriveModifiedDate(fileName);
            }, true, ExecuteActionLogMode.Log).Data;
        }

        public RDMOLoginEntity Login(string username, bool forcePromptLucid, string source, string applicationPassword = "")
        {
            // Makes sure webClient exists, because both login paths below set its token directly.
            PrepareLogin();

            bool usingApplicationPassword = false;

            RDMOLoginParameters parameters = new RDMOLoginParameters();

            var lucidParams = new LucidAuthenticationParams();
            lucidParams.PromptLogin = forcePromptLucid;
            lucidParams.DefaultUser = username;

            // Staging is used when the chosen URL, the cloud's server or else the configured one,
            // does not contain the production cloud host.
            lucidParams.UseStaging = !string.IsNullOrEmpty(Cloud?.Server) ? !Cloud.Server.Contains("cloud.daldevel.net") : !OptionManager.Options.RDMOUrl.Contains("cloud.daldevel.net");

            // Set by the application-password path or the server login below, then read by the
            // final checks.
            RDMOLoginEntity loginInfo = null;

            // Sets the flag first, so the exception handler renews the token with the application
            // password. IsLogged becomes true only for a Logged result. Any other result returns
            // the Failed entity from fallback.
            RDMOLoginEntity usingAppPasswordHandler(string user, string password)
            {
                usingApplicationPassword = true;
                var tokenResponse = LucidAuthentication.ApplicationPasswordToken(user, password, lucidParams.UseStaging);
                webClient.BearerToken = tokenResponse;

                loginInfo = webClient.Login(parameters)?.Data;
                IsLogged = loginInfo != null && loginInfo.Result == RDMOLoginResult.Logged;

                // On a web error, a new token is requested. The handler uses the captured username
                // and applicationPassword, which match the arguments in both calling branches. An
                // application-password token replaces the old one only when it is not blank, but
                // interactive authentication can set the token to null.
                webClient.OnWebException += ex =>
                {
                    if (webClient == null)
                        return;

                    if (usingApplicationPassword)
                    {
                        var tokenResponseInException = LucidAuthentication.ApplicationPasswordToken(username, applicationPassword, lucidParams.UseStaging);
                        if (!string.IsNullOrWhiteSpace(tokenResponseInException))
                        {
                            webClient.BearerToken = tokenResponseInException;
                        }
                    }
                    else
                    {
                        var authenticatedUser = LucidAuthentication.Authenticate(lucidParams);
                        webClient.BearerToken = authenticatedUser?.BearerToken;
                    }
                };

                if (!IsLogged)
                    return fallback();
                return loginInfo;
            }

            // Clears IsLogged and returns a new Failed entity, so callers of this path get a
            // non-null result.
            RDMOLoginEntity fallback()
            {
                IsLogged = false;
                return new RDMOLoginEntity() { Result = RDMOLoginResult.Failed };
            }

            try
            {
                // The application-password path is used only when the source is the application
                // label and the username matches the configured account username, which must not
                // be blank.
                if (source == UIResources.lblApplication && !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) && username == OptionManager.Options.DaldevelAccountUsername)
                {
                    if(source == UIResources.lblApplication)
                    {
                        // The stored account name and its application password replace the
                        // arguments.
                        username = OptionManager.Options.DaldevelAccountUsername;
                        applicationPassword = OptionManager.OptionSensitive.DaldevelAccountApplicationPassword;
                    }
                    
                    // If no application password is stored, control falls through to interactive
                    // authentication below.
                    if (!string.IsNullOrWhiteSpace(applicationPassword))
                    {
                        return usingAppPasswordHandler(username, applicationPassword);
                    }
                }
                else if (source != null && source.StartsWith(BusinessResources.DataSourceType_DOD, StringComparison.Ordinal)
                                        && !string.IsNullOrWhiteSpace(applicationPassword))
                {
                    // Sources that begin with the DOD type prefix use the caller's application
                    // password when one is given.
                    return usingAppPasswordHandler(username, applicationPassword);
                }
                
            }
            catch (Exception ex)
            {
                // Failures in the application-password path are only logged, and interactive
                // authentication is tried next.
                LogManager.LogDebug(ex);
            }

            try
            {
                // The user is prompted when forcePromptLucid is set; DefaultUser fills in the
                // username.
                var loginResult = LucidAuthentication.Authenticate(lucidParams);

                if (loginResult != null)
                {
                    webClient.BearerToken = loginResult.BearerToken;
                    Email = loginResult.Email;
                    // Same token renewal as the application-password handler;
                    // usingApplicationPassword is true here only if that path ran and then failed.
                    webClient.OnWebException += ex =>
                    {
                        if (webClient == null)
                            return;

                        if (usingApplicationPassword)
                        {
                            var tokenResponse = LucidAuthentication.ApplicationPasswordToken(username, applicationPassword, lucidParams.UseStaging);
                            if (!string.IsNullOrWhiteSpace(tokenResponse))
                            {
                                webClient.BearerToken = tokenResponse;
                            }
                        }
                        else
                        {
                            var user = LucidAuthentication.Authenticate(lucidParams);
                            webClient.BearerToken = user?.BearerToken;
                        }
                    };

                    // For clouds that need no server login, the token is enough: IsLogged is set
                    // and null is returned instead of a login entity.
                    if (Cloud != null && !Cloud.RequiresCloudAuthentication)
                    {
                        IsLogged = true;
                        return null;
                    }

                    var loginData = webClient.Login(parameters);
                    if (loginData?.Data != null)
                    {
                        loginInfo = loginData.Data;
                        // Makes sure a user entity exists so the email from authentication can be
                        // stored on it.
                        loginInfo.UserEntity ??= new UserEntity();
                        loginInfo.UserEntity.UserAccount.Email = loginResult.Email;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged. It returns a Failed entity when going offline is
                // disabled, and otherwise raises TryGoOfflineException with the original message.
                LogManager.LogSilentError(ex, true);

                if (CloudManager.DisableGoOfflineFromLucidLogin)
                    return fallback();

                throw new TryGoOfflineException(ex.Message);
            }

            // Null when authentication returned nothing or the server login returned no data.
            if (loginInfo == null)
                return fallback();
            
            IsLogged = loginInfo.Result == RDMOLoginResult.Logged;
            return loginInfo;
        }

        public void Logout()
        {
            // A null client is only logged, and the cloud log-off runs anyway.
            if (webClient == null)
            {
               LogManager.LogDebug("RDMOWebApiClient.Logout client is null");
            }

            DoLogout();
        }

        public void PrepareLogin()
        {
            // Builds the client through ThreadManager only when none exists, so repeated calls
            // keep the current client, its token and its handlers. The base address is the server
            // followed by "/api/".
            ThreadManager.Invoke(delegate ()
            {
                if (webClient == null)
                {
                    if (Cloud != null)
                    {
                        webClient = new CustomCloudWebClient(Cloud.Server + ApiRoute);
                    }
                    else
                    {
                        webClient = new CustomCloudWebClient($"{OptionManager.Options.RDMOUrl}{ApiRoute}");
                    }
                }
            }, false, false);
        }

        public void ResetWebClient()
        {
            // The next PrepareLogin builds a new client with no token or exception handlers.
            webClient = null;
        }

        public byte[] RestoreBackupHistory(string dataSourceName, int id)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.RestoreBackupHistory(dataSourceName, id);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public RDMOSaveBackupResult SaveBackupHistory(RDMOSaveBackupInfo parameter, byte[] data)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.SaveBackupHistory(parameter, data);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int historyId, string note)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.SaveBackupHistoryNote(dataSourceName, historyId, note);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public void SendErrorMessage(string companyName, string email, string message, string errorMessage, string productInfo, RDMOEmailAttachment[] attachments = null)
        {
            // Makes sure the client exists, because AnonymousWebClient does not create one.
            PrepareLogin();

            AnonymousWebClient.SendErrorMessage(companyName, email, message, errorMessage, productInfo, null);
        }

        public void SendSupportMessage(string companyName, string email, string subject, string message, string messageDetail, string productInfo, List<RDMOEmailAttachment> attachments = null)
        {
            PrepareLogin();

            // Truncates to the server limits: a 300-character subject keeps its first 255
            // characters, a 200-character one is kept whole, and null stays null.
            companyName = companyName?.Length > 160 ? companyName[..160] : companyName;
            subject = subject?.Length > 255 ? subject[..255] : subject;

            if (AnonymousWebClient == null)
            {
                PrepareLogin();
            }

            // A new key is generated for every message, and the attachment list is copied to an
            // array or passed as null.
            AnonymousWebClient?.SendSupportMessageWithAttachement(GetKey(), companyName, email, subject, message, messageDetail, productInfo, attachments == null ? null : attachments.ToArray());
        }

        public RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int historyId, bool star)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.StarBackupHistory(dataSourceName, historyId, star);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public RDMOSaveBackupResult UpdateBackupHistory(RDMOUpdateBackupInfo parameter, byte[] data)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.UpdateBackupHistory(parameter, data);
            }, false, ExecuteActionLogMode.Log).Data;
        }

        public RDMOSaveResult UploadToOnlineDrive(string fileName, byte[] data)
        {
            return ExecuteAction(delegate ()
            {
                return WebClient.UploadToOnlineDrive(fileName, data);
            }, true, ExecuteActionLogMode.Log).Data;
        }

        private static string Encrypt(string text)
        {
            // Uses the key built from the four constants as described at their declaration.
            return Managers.EncryptionManager.EncryptBasic(text, StringUtils.Reverse(KeyC) + KeyB + StringUtils.Reverse(KeyD) + KeyA);
        }

        private static string GetKey()
        {
            // Builds 16 characters from index 1 of one GUID string, the literal "OK", then 9
            // characters from index 13 of a second GUID, 27 characters in all before encryption.
            return Encrypt($"{Guid.NewGuid().ToString().Substring(1, 16)}OK{Guid.NewGuid().ToString().Substring(13, 9)}");
        }

        private void DoLogout()
        {
            // Logs off through the cloud data source and does nothing without one; RetryAction
            // calls this before running a call again.
            Cloud?.Logoff(false, false);
        }

        private T ExecuteAction<T>(ExecuteActionDelegate<T> action, bool isDataSourceRelated = true, ExecuteActionLogMode logMode = ExecuteActionLogMode.Log) where T : BaseResultEntity
        {
            var label = "WebAPI";
            // The delegate's method name is added to the label only while profiling, so reflection
            // is skipped otherwise.
            if (DebugStopwatchManager.IsProfilingEnabled)
            {
                label = $"{label}.{ReflectionUtils.ExtractDelegateMethodName(action)}";
            }

            using (DebugStopwatchManager.Create(label, true, ProfilerLevel.Advanced))
            {
                try
                {
                    var result = action();
                    // A null result is returned as null with no retry.
                    if (result == null)
                    {
                        return default(T);
                    }

                    // FileChanged is retried once only while logged, and RetryAction throws if the
                    // change is still reported. When not logged, the result is returned unchanged.
                    if (IsLogged && result.Result == SaveResult.FileChanged)
                    {
                        return RetryAction(action, label);
                    }

                    // A "Not Found" message cancels the connection when not logged and is retried
                    // when logged. A web error raised by either retry above also reaches the
                    // handler below, which can start another retry.
                    if (result.ErrorMessage == "Not Found")
                    {
                        if (!IsLogged)
                        {
                            throw new UserCancelConnectionException();
                        }

                        return RetryAction(action, label);
                    }

                    return result;
                }
                catch (WebException webException)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    // A 401 is always retried after log-off, whatever the other arguments are.
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return RetryAction(action, label);
                    }

                    // For calls not tied to a data source, any other web error is retried without
                    // being logged.
                    if (!isDataSourceRelated)
                    {
                        return RetryAction(action, label);
                    }

                    switch (logMode)
                    {
                        case ExecuteActionLogMode.Log:
                            // When the silent logger returns true, the connection is cancelled
                            // with the web error's message. Debug mode only writes a debug entry,
                            // and other modes log nothing.
                            if (LogManager.LogSilentError(webException, true))
                            {
                                throw new UserCancelConnectionException(webException.Message);
                            }
                            break;
                        case ExecuteActionLogMode.Debug:
                            LogManager.LogDebug(webException);
                            break;
                    }
                    
                    // After logging, a 503 for a data-source call triggers the offline path, and
                    // any other status is retried.
                    if (response != null && response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new TryGoOfflineException(webException.Message);
                    }

                    return RetryAction(action, label);
                }
                catch (Exception ex)
                {
                    // A cancellation, including the ones raised above, propagates. Any other error
                    // waits 300 ms and then falls through to the retry below, so the second
                    // attempt starts about 600 ms after the failure.
                    if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    {
                        throw;
                    }

                    Thread.Sleep(300);
                }

                try
                {
                    return RetryAction(action, label);
                }
                catch (WebException retryWebException)
                {
                    // A 503 during this retry triggers the offline path only for data-source
                    // calls; every other web error is rethrown.
                    HttpWebResponse retryResponse = retryWebException.Response as HttpWebResponse;
                    if (retryResponse != null && (isDataSourceRelated && retryResponse.StatusCode == HttpStatusCode.ServiceUnavailable))
                    {
                        throw new TryGoOfflineException(retryWebException.Message);
                    }
                    throw;
                }
                catch (Exception retryException)
                {
                    ErrorManager.IsException<UserCancelConnectionException>(retryException);
                    throw;
                }
            }
        }

        private void Login()
        {
            // Used by the WebClient property when no token is present; without a cloud data source
            // it does nothing.
            Cloud?.Login();
        }

        private T RetryAction<T>(ExecuteActionDelegate<T> action, string label) where T : BaseResultEntity
        {
            // Waits 300 ms and logs off before the second attempt, so delegates that read the
            // WebClient property check its token again.
            Thread.Sleep(300);
            DoLogout();

            using (DebugStopwatchManager.Create($"{label} (Retry)", true, ProfilerLevel.Advanced))
            {
                var result = action();
                if (result == null)
                {
                    return default;
                }

                // A second FileChanged always cancels, whether or not IsLogged is set.
                if (result.Result == SaveResult.FileChanged)
                {
                    throw new UserCancelConnectionException();
                }

                return result;
            }
        }

        #region CustomCloudWebClient

        /// <summary>
        /// A cloud web client that adds the application's proxy settings to each request it
        /// prepares.
        /// </summary>
        private sealed class CustomCloudWebClient : CloudWebClient
        {
            public CustomCloudWebClient(string baseAddress) : base(baseAddress)
            {
            }

            protected override void SetRequestHeaders(HttpWebRequest webRequest)
            {
                base.SetRequestHeaders(webRequest);

                // Runs after the base headers are set, so the proxy is applied to a fully prepared
                // request.
                ProxyManager.ApplyProxy(webRequest);
            }
        }

        #endregion
    }
}
