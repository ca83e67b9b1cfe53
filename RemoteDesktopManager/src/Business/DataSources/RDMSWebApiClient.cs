/*
 * Wraps an RDMSWebClient so the rest of the program can call the server API through one object.
 * Most public operations open a profiler scope with the shared debug prefix. They then hand
 * ExecuteAction, ExecuteActionResult or ExecuteActionData a delegate that reads the WebClient
 * property and calls the matching web client method, and finally turn the returned entity into a
 * bool, a converted object or a fallback. The WebClient property logs in through DataSource on
 * every read. It turns login failures into the UserCanceled flag and ConnectionManager.IsReady,
 * and always finishes by calling ConfigureWebClient. DataSource must be assigned before any
 * operation runs, because WebClient and PamDataSource dereference it.
 */
using System.Net;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models.Gateway;
using Daldevel.Server.V2.Infractructure.Models;
using Daldevel.Server.Pam.Dto;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.IO;
using Newtonsoft.Json;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
    {
        private const string ApiRoute = "/api/";

        /// <summary>
        /// Passed as the last argument to every DebugStopwatchManager.Create call in this file.
        /// </summary>
        private const string DEBUG_PREFIX = "BRAROVAN - Api - ";

        /// <summary>
        /// Set once by the constructor and never reassigned, because it is readonly.
        /// </summary>
        private readonly IOAuthTokenStore tokenStore;

        /// <summary>
        /// Backing field for ClientCertificateAuthentication; setting it through the property
        /// re-runs InitialiseClientAuthentication.
        /// </summary>
        private ClientCertificateAuthentication clientCertificateAuthentication;

        /// <summary>
        /// Holds the cancel flag only while webClient is null. Once webClient exists, UserCanceled
        /// reads and writes the web client's own flag, so a value stored here earlier is no longer
        /// consulted.
        /// </summary>
        private bool userCanceled;

        private RDMSWebClient webClient;

        /// <summary>
        /// Reads WebClient directly, with no Execute helper and no profiler scope. Any exception
        /// rethrown by the WebClient getter therefore reaches the caller unchanged.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Entities.ConnectionLastUsageEntity[] GetConnectionLastUsageLog()
        {
            return WebClient.GetConnectionLastUsageLog().Data;
        }

        private bool canGetWebClient = true;

        public int Timeout { get; set; } = 5;

        /// <summary>
        /// Stores only the token store. DataSource and the certificate settings are assigned
        /// afterwards through their properties.
        /// </summary>
        public RDMSWebApiClient(IOAuthTokenStore tokenStore)
        {
            this.tokenStore = tokenStore;
        }

        public ClientCertificateAuthentication ClientCertificateAuthentication
        {
            get => clientCertificateAuthentication;
            // Setting this property re-runs InitialiseClientAuthentication with the current
            // ClientCertificateThumbprint. Setting the thumbprint alone triggers nothing, so
            // assign the thumbprint before this property for the new thumbprint to be used.
            set
            {
                clientCertificateAuthentication = value;
                InitialiseClientAuthentication(webClient, clientCertificateAuthentication, ClientCertificateThumbprint);
            }
        }

        public string ClientCertificateThumbprint { get; set; }

        public RDMSConnectionDataSource DataSource { get; set; }

        /// <summary>
        /// Dereferences DataSource, so reading it before DataSource is assigned throws
        /// NullReferenceException.
        /// </summary>
        public PamSubDataSource PamDataSource => DataSource.Pam;

        /// <summary>
        /// Forwards to webClient whenever that field is non-null, so the flag follows whichever
        /// object currently exists.
        /// </summary>
        public bool UserCanceled
        {
            get
            {
                if (webClient is not null)
                    return webClient.UserCanceled;

                return userCanceled;
            }
            set
            {
                if (webClient is not null)
                    webClient.UserCanceled = value;
                else
                    userCanceled = value;
            }
        }

        /// <summary>
        /// Every read performs DataSource.Login before returning the cached webClient field, so
        /// each API call in this class starts with a login attempt. Failures are turned into cancel
        /// state: a first ordinary failure sets UserCanceled and rethrows. A later ordinary failure
        /// while UserCanceled is still true returns null instead of throwing.
        /// </summary>
        private RDMSWebClient WebClient
        {
            get
            {
                try
                {
                    // In test login mode, no cancel check is made and exceptions are not
                    // translated. They propagate as is, though the finally block still runs.
                    if (DataSource.TestLoginMode)
                    {
                        DataSource.Login();
                        return webClient;
                    }

                    try
                    {
                        DataSource.Login();

                        // A cancellation raised during login surfaces here as an exception. The
                        // catch below then handles it through its UserCancelConnectionException
                        // branch.
                        if (UserCanceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        return webClient;
                    }
                    catch (Exception e)
                    {
                        // Going offline is not treated as a cancellation. The flag is cleared and
                        // the connection is marked ready, except for dynamic instances, before the
                        // exception is rethrown.
                        if (ErrorManager.IsException<TryGoOfflineException>(e))
                        {
                            UserCanceled = false;
                            if (!DataSource.IsDynamicInstance)
                                ConnectionManager.IsReady = true;
                            throw;
                        }
                        else if (ErrorManager.IsException<UserCancelConnectionException>(e))
                        {
                            // The cancel flag and the not-ready state are recorded only when the
                            // current thread is allowed to prompt. On other threads the exception
                            // is rethrown with the state left as it was.
                            if (ThreadManager.CanPromptFromCurrentThread)
                            {
                                UserCanceled = true;
                                if (!DataSource.IsDynamicInstance)
                                    ConnectionManager.IsReady = false;
                            }
                            throw;
                        }

                        // Any other failure marks the connection as not ready, unless the data
                        // source is a dynamic instance.
                        if (!DataSource.IsDynamicInstance)
                            ConnectionManager.IsReady = false;

                        // Example: the first failing login finds UserCanceled false, sets it to
                        // true and rethrows. The next failing login finds it true and returns
                        // null, so delegates calling methods on WebClient then get a null
                        // reference.
                        if (UserCanceled)
                        {
                            return null;
                        }

                        UserCanceled = true;
                        throw;

                    }
                }
                finally
                {
                    // Runs after every read, including when an exception is rethrown or null is
                    // returned.
                    ConfigureWebClient();
                }
            }
        }

        /// <summary>
        /// Returns null for a null source. Otherwise it copies the login fields across, with the
        /// source's Message becoming ErrorMessage.
        /// </summary>
        public static RDMSLoginInfo ToRDMSLogin(LoginEntity source)
        {
            if (source is null)
                return null;

            return new RDMSLoginInfo(source.SessionKey, source.UserEntity, source.ServerInfo, source.DatabaseVersion)
            {
                DebugInfo = source.DebugInfo,
                Result = source.Result,
                ProfilerLogs = source.ProfilerLogs,
                NeedToChangePasswordID = source.NeedToChangePasswordID,
                TwoFactorEntity = source.TwoFactorEntity,
                ErrorMessage = source.Message,
                Access = source.Access,
            };
        }

        public Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<CustomImage> AddCustomImage(CustomImage customImage)
        {
            // The using declaration disposes the profiler at the end of the method, so the
            // measured time covers the login inside WebClient as well as the request.
            using var profiler = DebugStopwatchManager.Create("AddCustomImage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteAction(delegate
            {
                return WebClient.AddCustomImage(customImage);
            });
        }

        public BaseResultEntity AddEntryTemplate(ConnectionInfoEntity connection)
        {
            using var profiler = DebugStopwatchManager.Create("AddEntryTemplate", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.AddEntryTemplate(connection);
            });
        }

        public BaseResultEntity AddGlobalEntry(ConnectionInfoEntity connection)
        {
            using var profiler = DebugStopwatchManager.Create("AddGlobalEntry", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.AddGlobalEntry(connection);
            });
        }

        public BaseResultEntity AddLogEntry(ConnectionLogEntity logEntry, Guid? recordingGatewayID, Guid? recordingGatewaySessionID)
        {
            using var profiler = DebugStopwatchManager.Create("AddLogEntry", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.AddLogEntry(logEntry, recordingGatewayID, recordingGatewaySessionID);
            });
        }

        public void ApproveAccessRequest(Guid id, AccessRequestEntity accessRequest)
        {
            using var profiler = DebugStopwatchManager.Create("ApproveAccessRequest", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // The result of ExecuteAction is discarded, so this method reports nothing back to the
            // caller.
            ExecuteAction(delegate
            {
                return WebClient.ApproveAccessRequest(id, accessRequest);
            });
        }

        public void ApproveVaultAccessRequest(Guid id, string authorizedUserName)
        {
            using var profiler = DebugStopwatchManager.Create("ApproveVaultAccessRequest", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            ExecuteAction(delegate
            {
                return WebClient.ApproveRepositoryAccessRequest(id, authorizedUserName);
            });
        }

        public PamCheckout CancelCheckoutRequest(Guid checkoutId)
        {
            using var profiler = DebugStopwatchManager.Create("CancelCheckoutRequest", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // The null-conditional passes a null Data to the converter when ExecuteAction returns
            // null.
            var result = ExecuteAction<Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<BrarovanPamCheckout>>(delegate
            {
                return WebClient.CancelCheckoutRequest(checkoutId);
            });

            return RDMSPamHelper.ConvertToPamCheckout(result?.Data);
        }

        public bool CanSealConnection(string connectionId)
        {
            using var profiler = DebugStopwatchManager.Create("CanSealConnection", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                return WebClient.CanSealConnection(connectionId);
            });

            // Returns true only when a result came back, it reports Saved, and its Data is true. A
            // missing result, any other save result, or false data all give false.
            return result is not null && result.Result == SaveResult.Saved && result.Data;
        }

        public GatewayHealth CheckGatewayHealth(Guid gatewayId)
        {
            using var profiler = DebugStopwatchManager.Create("CheckGatewayHealth", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var gatewayHealth = ExecuteActionData(delegate
            {
                return WebClient.CheckGatewayHealth(gatewayId);
            });

            // When no health data comes back, a placeholder carrying the requested gateway id and
            // a generic server-error message is returned instead of null.
            if (gatewayHealth is null)
            {
                gatewayHealth = new GatewayHealth();
                gatewayHealth.GatewayId = gatewayId;
                gatewayHealth.Message = MsgResources.AnErrorOccurredOnTheServerPleaseReferToYourServerLogsForMoreDetails;
            }

            return gatewayHealth;
        }

        public BaseResultEntity CheckIn(Guid connectionID)
        {
            using var profiler = DebugStopwatchManager.Create("CheckIn", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.CheckIn(connectionID);
            });
        }

        public bool CheckInPamCredential(Guid pamCredentialID)
        {
            using var profiler = DebugStopwatchManager.Create("CheckInPamCredential", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // Without a user id on the current context, this returns false without contacting the
            // server.
            if (!DataSource.Context.User.UserID.HasValue)
                return false;

            // Calls WebClient directly rather than through an Execute helper, so exceptions from
            // login or from the check-in reach the caller.
            var result = WebClient.PamCheckin(DataSource.Context.User.UserID.Value, pamCredentialID);
            return result == SaveResult.Saved;
        }

        public BaseResultEntity CheckOut(Guid connectionID, string comment, DateTime? expirationDate)
        {
            using var profiler = DebugStopwatchManager.Create("CheckOut", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.CheckOut(connectionID, comment, expirationDate);
            });
        }

        public PamCheckout CheckoutPamCredential(PamCheckout checkout)
        {
            using var profiler = DebugStopwatchManager.Create("CheckoutPamCredential", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                return WebClient.CheckoutPamCredential(RDMSPamHelper.ConvertToBrarovanPamCheckout(checkout));
            });

            // Any result other than Saved is reported as an exception rather than as a return
            // value.
            if (result.Result != SaveResult.Saved)
                throw new DVLSPAMCheckoutUpdateFailedException();

            return RDMSPamHelper.ConvertToPamCheckout(result.Data);
        }

        public PamHeartbeatResult CheckPamCredentialSynchronizationStatus(Guid id)
        {
            using var profiler = DebugStopwatchManager.Create("CheckPamCredentialSynchronizationStatus", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionData(delegate
            {
                return WebClient.CheckPamCredentialSynchronizationStatus(id);
            });
        }

        public ConnectionHandbookPage CreateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage)
        {
            using var profiler = DebugStopwatchManager.Create("CreateConnectionHandbookPage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionData(delegate
            {
                return WebClient.CreateConnectionHandbookPage(connectionHandbookPage);
            });
        }

        public string CreatePasswordTemplate(PasswordConfiguration passwordConfiguration)
        {
            using var profiler = DebugStopwatchManager.Create("CreatePasswordTemplate", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var password = ExecuteAction(delegate
            {
                return WebClient.CreatePasswordConfiguration(passwordConfiguration);
            });

            // The generated password is returned only when the server reports Saved; any other
            // result gives null.
            return password.Result == SaveResult.Saved ? password.Data : null;
        }

        public void CreateVaultAccessRequest(RepositoryAccessRequestEntity request)
        {
            using var profiler = DebugStopwatchManager.Create("CreateVaultAccessRequest", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            ExecuteAction(delegate
            {
                return WebClient.SaveRepositoryAccessRequest(request);
            });
        }

        public BaseResultEntity DeleteAttachment(AttachmentItem attachment)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteAttachment", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.DeleteAttachment(attachment);
            });
        }

        public bool DeleteConnection(Connection connection)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteConnection", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                // The connection is identified to the server by its IDString.
                return WebClient.DeleteConnection(connection.IDString);

            });

            // Returns true only for a non-null result whose Result is Saved.
            return result is not null && result.Result == SaveResult.Saved;
        }

        public bool DeleteConnectionHandbookHistory(string historyID)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteConnectionHandbookHistory", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                return WebClient.DeleteConnectionHandbookHistory(historyID);

            });

            return result is not null && result.Result == SaveResult.Saved;
        }

        public bool DeleteConnectionHandbookHistoryForPage(Guid connectionID, Guid pageID)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteConnectionHandbookHistoryForPage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                // Both Guids are sent in their default string form.
                return WebClient.DeleteConnectionHandbookHistoryForPage(connectionID.ToString(), pageID.ToString());

            });

            return result is not null && result.Result == SaveResult.Saved;
        }

        public bool DeleteConnectionHandbookPage(Guid pageID)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteConnectionHandbookPage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            var result = ExecuteAction(delegate
            {
                return WebClient.DeleteConnectionHandbookPage(pageID);

            });

            return result is not null && result.Result == SaveResult.Saved;
        }

        public BaseResultEntity DeleteCustomImage(Guid customImageId)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteCustomImage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // Uses ExecuteAction rather than ExecuteActionResult, and returns its result as the
            // BaseResultEntity.
            return ExecuteAction(delegate
            {
                return WebClient.DeleteCustomImage(customImageId);
            });
        }

        public void DeleteEntryTemplate(ConnectionInfoEntity connection)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteEntryTemplate", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // The result entity is discarded, so callers of this void method cannot see whether
            // the delete was saved.
            ExecuteActionResult(delegate
            {
                return WebClient.DeleteEntryTemplate(connection);
            });
        }

        public void DeleteGlobalEntry(ConnectionInfoEntity connection)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteGlobalEntry", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            ExecuteActionResult(delegate
            {
                return WebClient.DeleteGlobalEntry(connection);
            });
        }

        public void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteHistory", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // The three optional filters are passed through unchanged; null values go to the web
            // client as null.
            ExecuteAction(delegate
            {
                return WebClient.DeleteHistory(connectionID, historyID, date);
            });
        }

        public BaseResultEntity DeletePasswordConfiguration(PasswordConfiguration configuration)
        {
            using var profiler = DebugStopwatchManager.Create("DeletePasswordConfiguration", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.DeletePasswordConfiguration(configuration);
            });
        }

        public BaseResultEntity DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteRepository", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.DeleteRepository(repositoryId, newRepositoryID);
            });
        }

        public BaseResultEntity DeleteRoleInfo(Guid id)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteRoleInfo", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            return ExecuteActionResult(delegate
            {
                return WebClient.DeleteRoleInfo(id);
            });
        }

        public void DeleteSecureMessage(string id)
        {
            using var profiler = DebugStopwatchManager.Create("DeleteSecureMessage", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            ExecuteAction(delegate
            {
                return WebClient.DeleteSecureMessage(id);
            });
        }

        public void DeleteSecureMessages()
        {
            using var profiler = DebugStopwatchManager.Create("DeleteSecureMessages", true, ProfilerLevel.LowLevel, false, false, DEBUG_PREFIX);

            // Takes no arguments and targets secure messages as a whole rather than a single id,
            // unlike DeleteSecureMessage above.
            ExecuteAction(delegate
            {
                return WebClient.DeleteSecureMessages();
            });
        }
    }
}
