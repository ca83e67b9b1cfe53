/*
 * Part of a partial web API client that sends account, access-request, attachment, recording,
 * token, PAM and connection queries to WebClient and returns the results to callers. Each method
 * opens a DebugStopwatchManager scope named after itself, then runs its WebClient call inside a
 * lambda passed to ExecuteAction, ExecuteActionData or ExecuteActionMultipleData. ExecuteAction
 * gives back a wrapper that exposes Result and Data, ExecuteActionData gives back the payload
 * alone, and ExecuteActionMultipleData gives back an array. A few methods do more work inside the
 * stopwatch scope: they check for SaveResult.SUCCESS, convert PAM objects through RDMSPamHelper,
 * log cache values, or rebuild a Connection from serialized history.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Pam.Dto;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.Server.ApiWrapper.Models.Gateway;
using System.Threading;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Gateway = Daldevel.Server.ApiWrapper.Models.Gateway.Gateway;

    public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
    {
        /// <summary>
        /// Deny an access request (or explicitly a vault access request).
        /// </summary>
        /// <param name="id">The request ID to deny.</param>
        /// <param name="accessRequest">The complete access request object.</param>
        public void DenyAccessRequest(System.Guid id, Business.Entities.AccessRequestEntity accessRequest)
        {
            // The stopwatch scope is disposed when the using block ends, so the timing covers the
            // whole call. Every method below uses this same pattern with its own name.
            using (DebugStopwatchManager.Create(nameof(DenyAccessRequest), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // The value returned by ExecuteAction is thrown away, so a caller of this void
                // method cannot tell whether the deny succeeded.
                ExecuteAction(() =>
                {
                    // Both the id and the full request object are passed on unchanged.
                    return WebClient.DenyAccessRequest(id, accessRequest);
                });
            }
        }

        /// <summary>
        /// Deny a vault access request.
        /// </summary>
        /// <param name="id">The vault ID to deny access to.</param>
        /// <param name="authorizedUserName">The users email or company UID.</param>
        public void DenyVaultAccessRequest(System.Guid id, string authorizedUserName)
        {
            using (DebugStopwatchManager.Create(nameof(DenyVaultAccessRequest), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // The repository-level deny call is used here, not the generic access-request
                // deny, and its result is also discarded.
                ExecuteAction(() =>
                {
                    return WebClient.DenyRepositoryAccessRequest(id, authorizedUserName);
                });
            }
        }

        /// <summary>
        /// Returns the ExecuteAction wrapper as it is, so the caller must check its status and read
        /// the created link from its data.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<string> DaldevelSendCreateLink(DaldevelSendMessage message)
        {
            using (DebugStopwatchManager.Create(nameof(DaldevelSendCreateLink), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteAction(() =>
                {
                    return WebClient.DaldevelSendCreateLink(message);
                });
            }
        }

        public void DaldevelSendSendMessage(DaldevelSendMessage message)
        {
            using (DebugStopwatchManager.Create(nameof(DaldevelSendSendMessage), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // Like the deny methods, this drops the result, so send failures never reach the
                // caller through a return value.
                ExecuteAction(() =>
                {
                    return WebClient.DaldevelSendSendMessage(message);
                });
            }
        }

        /// <summary>
        /// ExecuteActionData unwraps the payload, so the caller receives the document bytes
        /// directly. The optional cancellation token is passed through even when it is null.
        /// </summary>
        public byte[] DownloadAttachmentDocument(System.Guid attachmentID, bool offlineCacheSync = false, System.Threading.CancellationToken? cancellationToken = null)
        {
            using (DebugStopwatchManager.Create(nameof(DownloadAttachmentDocument), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteActionData(() =>
                {
                    return WebClient.DownloadAttachmentDocument(attachmentID, offlineCacheSync, cancellationToken);
                });
            }
        }

        /// <summary>
        /// Returns the recording bytes and their extension as a tuple rather than the server
        /// wrapper.
        /// </summary>
        public (byte[] recordingFile, string extension) DownloadRecording(Guid recordingId)
        {
            using (DebugStopwatchManager.Create(nameof(DownloadRecording), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var result = ExecuteAction(() => WebClient.DownloadRecording(recordingId));

                // The property pattern rejects three cases at once: a null result, a Result other
                // than SUCCESS, or a null Data. For example, SUCCESS with Data null still returns
                // (null, "").
                if (result is not { Result: SaveResult.SUCCESS, Data: not null })
                    return (null, string.Empty);

                return (result.Data.FileBytes, result.Data.Extension);
            }
        }

        /// <summary>
        /// Any of the three filters may be null. They are forwarded as they are, and the code here
        /// does not check them.
        /// </summary>
        public bool EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
        {
            using (DebugStopwatchManager.Create(nameof(EntriesDeleteHistory), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var result = this.ExecuteAction(() =>
                {
                    return WebClient.EntriesDeleteHistory(connectionID, historyID, date);
                });

                // Because of the null-conditional access, a null wrapper compares as false. Only
                // an explicit SUCCESS returns true.
                return result?.Result == SaveResult.SUCCESS;
            }
        }

        public string[] GenerateAlternateBackupCodes()
        {
            using (DebugStopwatchManager.Create(nameof(GenerateAlternateBackupCodes), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var data = ExecuteAction(() =>
                {
                    return WebClient.GenerateAlternateBackupCodes();
                });

                // A null wrapper or a non-success status returns null. On success, Data is
                // returned as it is and may still be null.
                if (data is not { Result: SaveResult.SUCCESS }) return null;

                return data.Data;
            }
        }

        /// <summary>
        /// This overload sends only the connection and the alternate host. The one below also names
        /// the gateway and the application protocol.
        /// </summary>
        public Entities.InfoDataEntity<TokenContainer> GenerateGatewayToken(Guid connectionId, string alternateHost)
        {
            using (DebugStopwatchManager.Create(nameof(GenerateGatewayToken), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteAction(() =>
                {
                    return WebClient.GenerateGatewayToken(connectionId, alternateHost);
                });
            }
        }

        /// <summary>
        /// It shares the stopwatch name with the overload above, so the timings of both overloads
        /// are reported under one label.
        /// </summary>
        public Entities.InfoDataEntity<TokenContainer> GenerateGatewayToken(Guid connectionId, Guid gatewayId, string alternateHost, ApplicationProtocols applicationProtocol)
        {
            using (DebugStopwatchManager.Create(nameof(GenerateGatewayToken), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteAction(() =>
                {
                    return WebClient.GenerateGatewayToken(connectionId, gatewayId, alternateHost, applicationProtocol);
                });
            }
        }

        /// <summary>
        /// Returns the full wrapper, so callers read the token from Data after checking the status.
        /// </summary>
        public Entities.InfoDataEntity<TokenContainer> GenerateNetScanToken(Guid gatewayId)
        {
            using (DebugStopwatchManager.Create(nameof(GenerateNetScanToken), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteAction(() =>
                {
                    return WebClient.GenerateNetScanToken(gatewayId);
                });
            }
        }

        /// <summary>
        /// Needs both the connection and the session id, and returns a recording-specific token
        /// container in the wrapper.
        /// </summary>
        public Entities.InfoDataEntity<RecordingTokenContainer> GenerateRecordingToken(Guid connectionId, Guid sessionId)
        {
            using (DebugStopwatchManager.Create(nameof(GenerateRecordingToken), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteAction(() =>
                {
                    return WebClient.GenerateRecordingToken(connectionId, sessionId);
                });
            }
        }

        public AccessRequestEntity GetAccessRequest(Guid id)
        {
            using (DebugStopwatchManager.Create(nameof(GetAccessRequest), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // The Guid is turned into its string form because the WebClient call takes the id
                // as a string.
                return ExecuteActionData(() => WebClient.GetAccessRequest(id.ToString()));
            }
        }

        public AccessRequestEntity[] GetAccessRequests()
        {
            using (DebugStopwatchManager.Create(nameof(GetAccessRequests), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // Returns the array from ExecuteActionMultipleData with no null replacement, so
                // callers may need to handle a null array.
                return ExecuteActionMultipleData(() => WebClient.GetAllAccessRequests());
            }
        }

        public AccountInfoEntity GetAccountInfo()
        {
            using (DebugStopwatchManager.Create(nameof(GetAccountInfo), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteActionData(() => WebClient.GetAccountInfo());
            }
        }

        /// <summary>
        /// Server checkout records are converted one by one into the PamCheckout type used by
        /// callers.
        /// </summary>
        public PamCheckout[] GetActivePendingPamCheckouts()
        {
            using (DebugStopwatchManager.Create(nameof(GetActivePendingPamCheckouts), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var checkoutsData = this.ExecuteAction(() =>
                {
                    return WebClient.GetActivePendingPamCheckouts();
                });

                // A null wrapper makes the whole expression null. A null Data becomes an empty
                // array through OrEmpty. Callers can therefore get either null or an empty array.
                return checkoutsData?.Data.OrEmpty().Select(RDMSPamHelper.ConvertToPamCheckout).ToArray();
            }
        }

        /// <summary>
        /// Same conversion as the method above, but limited to one folder by its id.
        /// </summary>
        public PamCheckout[] GetActivePendingPamCheckoutsByFolderId(Guid folderId)
        {
            using (DebugStopwatchManager.Create(nameof(GetActivePendingPamCheckoutsByFolderId), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var checkoutsData = this.ExecuteAction(() =>
                {
                    return WebClient.GetActivePendingPamCheckoutsByFolderId(folderId);
                });

                return checkoutsData?.Data.OrEmpty().Select(RDMSPamHelper.ConvertToPamCheckout).ToArray();
            }
        }

        public Entities.ConnectionLogEntity[] GetAdministrationLogs(LogAdministrationFilter logFilter)
        {
            using (DebugStopwatchManager.Create(nameof(GetAdministrationLogs), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionMultipleData(() =>
                {
                    // The ?? turns a null array into an empty one, so unlike most list methods
                    // here this one never returns null.
                    return WebClient.GetAdministrationLogs(logFilter);
                }) ?? Array.Empty<Entities.ConnectionLogEntity>();
            }
        }

        /// <summary>
        /// The size limit is passed in megabytes and is applied by the server call, not filtered
        /// here.
        /// </summary>
        public ConnectionHandbookPage[] GetAllConnectionHandbookBelowMaximumSize(Guid repositoryId, int maximumSizeInMb)
        {
            using (DebugStopwatchManager.Create(nameof(GetAllConnectionHandbookBelowMaximumSize), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionMultipleData(() =>
                {
                    return WebClient.GetAllConnectionHandbookBelowMaximumSize(repositoryId, maximumSizeInMb);
                });
            }
        }

        /// <summary>
        /// Returns one state entry for each connection the server reports for the given repository.
        /// </summary>
        public ConnectionStateInformation[] GetAllConnectionStates(Guid repositoryId)
        {
            using (DebugStopwatchManager.Create(nameof(GetAllConnectionStates), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionMultipleData(() =>
                {
                    return WebClient.GetAllConnectionStates(repositoryId);
                });
            }
        }

        public List<IPamAccountViewModel> GetAllPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            using (DebugStopwatchManager.Create(nameof(GetAllPrivilegedAccounts), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // The query parameters are converted before the lambda runs, so the conversion
                // happens only once, outside the wrapped call.
                var brarovanParameters = RDMSPamHelper.ConvertToBrarovanPamAccountQueryParameters(parameters);
                
                var accounts = ExecuteActionData(() => 
                {
                    return WebClient.GetAllPrivilegedAccounts(brarovanParameters);
                });
                
                // OrEmpty turns null data into an empty list. OfType then drops any converted item
                // that is null or does not implement IPamAccountViewModel.
                return accounts.OrEmpty().Select(RDMSPamHelper.ConvertToPamAccountViewModel).OfType<IPamAccountViewModel>().ToList();
            }
        }

        /// <summary>
        /// Applications are returned as UserListItem models from the application-list call.
        /// </summary>
        public Models.UserListItem[] GetApplications()
        {
            using (DebugStopwatchManager.Create(nameof(GetApplications), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return ExecuteActionMultipleData(() =>
                {
                    return WebClient.GetApplicationsList();
                });
            }
        }

        /// <summary>
        /// Returns the unwrapped attachment metadata, not its content. DownloadAttachmentDocument
        /// fetches the bytes.
        /// </summary>
        public AttachmentItem GetAttachmentById(Guid attachementId)
        {
            using (DebugStopwatchManager.Create(nameof(GetAttachmentById), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionData(() =>
                {
                    return WebClient.GetAttachmentById(attachementId);
                });
            }
        }

        /// <summary>
        /// The connection id is taken as a string here, while the other attachment methods use
        /// Guid.
        /// </summary>
        public AttachmentItem[] GetAttachments(string connectionID)
        {
            using (DebugStopwatchManager.Create(nameof(GetAttachments), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionMultipleData(() =>
                {
                    return WebClient.GetAttachments(connectionID);
                });
            }
        }

        /// <summary>
        /// The size is in megabytes and is passed to the server call unchanged.
        /// </summary>
        public AttachmentItem[] GetAttachmentsInVaultRespectingSizeConstraint(Guid repositoryId, int sizeInMB)
        {
            using (DebugStopwatchManager.Create(nameof(GetAttachmentsInVaultRespectingSizeConstraint), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionMultipleData(() =>
                {
                    return WebClient.GetAttachmentsInVaultRespectingSizeConstraint(repositoryId, sizeInMB);
                });
            }
        }

        public CacheValues GetCacheValues(string repositoryID)
        {
            using (DebugStopwatchManager.Create(nameof(GetCacheValues), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                var cacheData = this.ExecuteActionData(() =>
                {
                    // The null-conditional means a missing WebClient makes the lambda return null
                    // instead of throwing inside it.
                    return WebClient?.GetCacheValues(repositoryID);
                });

                // Logging happens before the return even when cacheData is null, in which case
                // both values passed to the log are null.
                ProfileManager.LogDebug("Version: 0x" + (cacheData?.Version).ByteArrayToHexString());
                ProfileManager.LogDebug("CacheID: " + cacheData?.ConnectionCacheID);

                return cacheData;
            }
        }

        /// <summary>
        /// Returns the check-out detail for a single connection, unwrapped from the server
        /// response.
        /// </summary>
        public ConnectionStateInformationDetail GetCheckOut(Guid connectionID)
        {
            using (DebugStopwatchManager.Create(nameof(GetCheckOut), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionData(() =>
                {
                    return WebClient.GetCheckOut(connectionID);
                });
            }
        }

        public Connection GetConnectionFromHistory(Guid connectionID, int historyID)
        {
            using (DebugStopwatchManager.Create(nameof(GetConnectionFromHistory), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                // The explicit type argument fixes the payload type as ConnectionInfoEntity. Its
                // Data holds the serialized connection and its other fields hold the location
                // metadata.
                var connectionData = this.ExecuteActionData<ConnectionInfoEntity>(() =>
                {
                    return WebClient.GetConnectionFromHistory(connectionID, historyID);
                });

                // If no history payload comes back, the method stops here and does not try to
                // deserialize.
                if (connectionData == null)
                    return null;

                // The serialized text is turned back into a Connection object.
                var connection = (Connection)SerializationManager.LoadObjectFromString(
                    connectionData.Data, 
                    typeof(Connection), 
                    false);

                // Deserialization can yield null. In that case the metadata copy is skipped and
                // null is returned.
                if (connection != null)
                {
                    // Connection stores the repository id as a string, so the Guid from the
                    // payload is converted here.
                    connection.RepositoryID = connectionData.RepositoryID.ToString();
                    // Parent and privacy are copied from the payload and replace any values that
                    // came from the deserialized text.
                    connection.ParentID = connectionData.ParentID;
                    connection.IsPrivate = connectionData.IsPrivate;
                }

                return connection;
            }
        }

        /// <summary>
        /// Returns the unwrapped Gateway model; the alias at the top of the namespace selects the
        /// ApiWrapper gateway type.
        /// </summary>
        public Gateway GetConnectionGateway(Guid connectionId)
        {
            using (DebugStopwatchManager.Create(nameof(GetConnectionGateway), true, ProfilerLevel.WARNING, false, false, DEBUG_PREFIX))
            {
                return this.ExecuteActionData(() =>
                {
                    return WebClient.GetConnectionGateway(connectionId);
                });
            }
        }
    }
}
