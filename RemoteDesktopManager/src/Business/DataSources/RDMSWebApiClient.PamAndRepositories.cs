/*
 * Implements the PAM, recording, repository, role, secure-message and server-information read
 * calls of the web API client. Every method opens a debug stopwatch scope named after itself and
 * runs one WebClient call in a lambda through ExecuteAction, ExecuteActionData or
 * ExecuteActionMultipleData. The result is then returned as is, or passed to RDMSPamHelper to be
 * converted into client-side PAM models. The only state these methods share is the client reached
 * through WebClient or GetWebClient(). Calls are independent, so no order between them is needed.
 */
using System;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.EntryNextAction;
using Daldevel.Server.Models.Shared.Models;
using Daldevel.Server.Models.Shared.Models.SecureMessage.Attachment;
using Daldevel.Server.Pam.Dto.Log;
using Daldevel.Utils;
using Daldevel.Server.Models.Shared.Pam;
using SecureMessage = Daldevel.Server.Models.Shared.Models.SecureMessage.SecureMessage;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
    {
        /// <summary>
        /// Returns the opened-connection log entries for one connection. The lambda uses
        /// WebClient?. so a missing client gives the lambda a null result instead of throwing.
        /// Unlike GetOpenedConnections, there is no empty-array fallback here.
        /// </summary>
        public ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            // The using scope ends only after the return expression has run, so the measured time
            // covers the whole server call.
            using (DebugStopwatchManager.Create(nameof(GetOpenedConnectionInfo), true, prefix: DEBUG_PREFIX))
            {
                return ExecuteActionMultipleData(() => WebClient?.GetOpenedConnectionInfo(connectionID));
            }
        }

        /// <summary>
        /// Lists opened connections, optionally limited to one repository when repositoriId has a
        /// value.
        /// </summary>
        public ConnectionLogEntity[] GetOpenedConnections(Guid? repositoriId)
        {
            using (DebugStopwatchManager.Create(nameof(GetOpenedConnections), true, prefix: DEBUG_PREFIX))
            {
                // The ?? guarantees callers never get null from this method: a null from
                // ExecuteActionMultipleData becomes an empty array. WebClient is dereferenced
                // without ?. here.
                return ExecuteActionMultipleData(() => WebClient.GetOpenedConnections(repositoriId)) ??
                       Array.Empty<ConnectionLogEntity>();
            }
        }

        public OtpResult GetOTPInfo(Guid credentialId)
        {
            using (DebugStopwatchManager.Create(nameof(GetOTPInfo), true, prefix: DEBUG_PREFIX))
            {
                // The ?. on the wrapper means a null wrapper yields a null OtpResult rather than
                // an exception.
                return ExecuteAction(() => WebClient.GetOTPInfo(credentialId))?.Data;
            }
        }

        public IPamAccountViewModel GetPamAccount(Guid id)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamAccount), true, prefix: DEBUG_PREFIX))
            {
                // The helper receives null whenever ExecuteAction returns null, so it decides what
                // a missing account becomes.
                return RDMSPamHelper.ConvertToPamAccountViewModel(ExecuteAction(() => WebClient.GetPamAccount(id))?.Data);
            }
        }

        public BrokeringTreeItem GetPamBrokeringTree()
        {
            using (DebugStopwatchManager.Create(nameof(GetPamBrokeringTree), true, prefix: DEBUG_PREFIX))
            {
                // Takes no argument and fetches the whole brokering tree in one call, then
                // converts the root node.
                return RDMSPamHelper.ConvertToBrokeringTreeItem(ExecuteAction(() => WebClient.GetPamBrokeringTree())?.Data);
            }
        }

        public PamCertificateInfo GetPamCertificate(Guid id)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCertificate), true, prefix: DEBUG_PREFIX))
            {
                // Same shape as GetPamAccount: read Data, then convert with RDMSPamHelper.
                return RDMSPamHelper.ConvertToPamCertificateInfo(ExecuteAction(() => WebClient.GetPamCertificate(id))?.Data);
            }
        }

        public PamCheckout GetPamCheckoutById(Guid id)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCheckoutById), true, prefix: DEBUG_PREFIX))
            {
                return RDMSPamHelper.ConvertToPamCheckout(ExecuteAction(() => WebClient.GetPamCheckoutById(id))?.Data);
            }
        }

        /// <summary>
        /// Lists the checkouts for a PAM account. Each returned item is converted separately.
        /// </summary>
        public PamCheckout[] GetPamCheckoutForCredential(Guid pamAccountId)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCheckoutForCredential), true, prefix: DEBUG_PREFIX))
            {
                // OrEmpty is applied before Select, so the conversion runs once per returned item.
                // The array has as many entries as the server returned.
                return ExecuteActionData(() => WebClient.GetPamCheckoutForCredential(pamAccountId))
                    .OrEmpty().Select(RDMSPamHelper.ConvertToPamCheckout).ToArray();
            }
        }

        public PamUserSummary[] GetPamCheckoutReviewers(Guid credentialId)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCheckoutReviewers), true, prefix: DEBUG_PREFIX))
            {
                // Same per-item pattern as the checkout lists, but each item is converted into a
                // PamUserSummary.
                return ExecuteActionData(() => WebClient.GetPamCheckoutReviewers(credentialId)).OrEmpty().Select(RDMSPamHelper.ConvertToPamUserSummary).ToArray();
            }
        }

        /// <summary>
        /// A null pamVaultId is passed through unchanged to the server call.
        /// </summary>
        public PamCheckout[] GetPamCheckoutSummary(Guid? pamVaultId)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCheckoutSummary), true, prefix: DEBUG_PREFIX))
            {
                return ExecuteActionData(() => WebClient.GetPamCheckoutSummary(pamVaultId))
                    .OrEmpty().Select(RDMSPamHelper.ConvertToPamCheckout).ToArray();
            }
        }

        /// <summary>
        /// isForGrantCheckout is forwarded to the server as given; with the default false this is
        /// the same request GetPamNextActionWithoutConnection sends.
        /// </summary>
        public PamEntryNextAction GetPamCredentialNextAction(Guid pamCredentialId, bool isForGrantCheckout = false)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCredentialNextAction), true, prefix: DEBUG_PREFIX))
            {
                return RDMSPamHelper.ConvertToPamEntryNextAction(ExecuteAction(() => WebClient.GetPamCredentialNextAction(pamCredentialId, isForGrantCheckout))?.Data);
            }
        }

        /// <summary>
        /// Takes the credential id as a string and converts it with ToGuid inside the lambda. The
        /// conversion therefore runs only when ExecuteAction invokes the lambda.
        /// </summary>
        public PamCredentialForBrokering GetPamCredentialsForBrokeringById(string credentialPAMID)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamCredentialsForBrokeringById), true, prefix: DEBUG_PREFIX))
            {
                return RDMSPamHelper.ConvertToPamCredentialForBrokering(
                    ExecuteAction(() => WebClient.GetPamCredentialsForBrokeringById(credentialPAMID.ToGuid()))?.Data);
            }
        }

        public LogsWithCount GetPamLogs(LogQueryParams parameters, bool includeConnectionLogs = true)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamLogs), true, prefix: DEBUG_PREFIX))
            {
                // Both conversions happen in this one expression. The query parameters, together
                // with includeConnectionLogs, are converted inside the lambda before the call. The
                // returned data is then converted into LogsWithCount.
                return RDMSPamHelper.ConvertToLogsWithCount(ExecuteActionData(() =>
                    WebClient.GetPamLogs(RDMSPamHelper.ConvertToBrarovanLogQueryParams(parameters, includeConnectionLogs))));
            }
        }

        /// <summary>
        /// Next action keyed by a connection id, as opposed to the credential-id variants above.
        /// </summary>
        public PamEntryNextAction GetPamNextAction(Guid connectionID)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamNextAction), true, prefix: DEBUG_PREFIX))
            {
                return RDMSPamHelper.ConvertToPamEntryNextAction(ExecuteAction(() => WebClient.GetPamNextAction(connectionID))?.Data);
            }
        }

        public PamEntryNextAction GetPamNextActionWithoutConnection(Guid privilegedAccountID)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamNextActionWithoutConnection), true, prefix: DEBUG_PREFIX))
            {
                // Reuses the credential next-action endpoint with isForGrantCheckout fixed to
                // false. For the same id, the result matches GetPamCredentialNextAction(id).
                return RDMSPamHelper.ConvertToPamEntryNextAction(ExecuteAction(
                    () => WebClient.GetPamCredentialNextAction(privilegedAccountID, false))?.Data);
            }
        }

        public SecureString GetPamPassword(string credentialPAMID)
        {
            using (DebugStopwatchManager.Create(nameof(GetPamPassword), true, prefix: DEBUG_PREFIX))
            {
                // The string id goes through ToGuid inside the lambda. The SecureString is read
                // straight from Data with no helper conversion, and is null when the wrapper is
                // null.
                return ExecuteAction(() => WebClient.GetPamPassword(credentialPAMID.ToGuid()))?.Data;
            }
        }

        public AttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateAttachmentType)
        {
            using (DebugStopwatchManager.Create(nameof(GetPrivateAttachments), true, prefix: DEBUG_PREFIX))
            {
                // The attachment type enum is turned into its string form by AttachmentManager
                // before it is sent. The generic argument is given explicitly here.
                return ExecuteActionMultipleData<AttachmentItem>(() =>
                    WebClient.GetPrivateAttachments(connectionID, AttachmentManager.ToPrivateAttachmentTypeString(privateAttachmentType)));
            }
        }

        public PrivateWebInstanceInfo GetPrivateWebInstanceInformation()
        {
            using (DebugStopwatchManager.Create(nameof(GetPrivateWebInstanceInformation), true, prefix: DEBUG_PREFIX))
            {
                // Unlike most calls in this file, this one goes through GetWebClient() instead of
                // the WebClient property.
                return ExecuteActionData(() => GetWebClient().GetPrivateWebInstanceInformation());
            }
        }

        /// <summary>
        /// What the server tells before sign-in; like GetPrivateWebInstanceInformation it goes through GetWebClient().
        /// </summary>
        public PublicWebInstanceInfo GetPublicWebInstanceInformation()
        {
            using (DebugStopwatchManager.Create(nameof(GetPublicWebInstanceInformation), true, prefix: DEBUG_PREFIX))
            {
                return ExecuteActionData(() => GetWebClient().GetPublicWebInstanceInformation());
            }
        }

        public PamPagedResult<IPamAccountViewModel> GetPrivilegedAccounts(PamAccountQueryParameters parameters)
        {
            using (DebugStopwatchManager.Create(nameof(GetPrivilegedAccounts), true, prefix: DEBUG_PREFIX))
            {
                // The query parameters are converted into the server form inside the lambda. The
                // page of data is then turned into a PamPagedResult of account view models.
                return RDMSPamHelper.ConvertToPageResult<IPamAccountViewModel>(ExecuteActionData(() =>
                    WebClient.GetPrivilegedAccounts(RDMSPamHelper.ConvertToBrarovanPamAccountQueryParameters(parameters))));
            }
        }

        public SessionRecordingEpisodeEntity[] GetRecordingEpisodes(SessionRecordingFilter filter)
        {
            using (DebugStopwatchManager.Create(nameof(GetRecordingEpisodes), true, prefix: DEBUG_PREFIX))
            {
                // The filter object is passed to the server unchanged; no helper conversion is
                // applied.
                return ExecuteActionMultipleData<SessionRecordingEpisodeEntity>(() => WebClient.GetRecordingEpisodes(filter));
            }
        }

        /// <summary>
        /// Returns a URL and session type for one recording. Any failed or empty response gives
        /// (string.Empty, default) instead of null, so callers can test the URL for emptiness.
        /// </summary>
        public (string URL, RecordingSessionType SessionType) GetRecordingUrl(Guid recordingId)
        {
            using (DebugStopwatchManager.Create(nameof(GetRecordingUrl), true, prefix: DEBUG_PREFIX))
            {
                // ExecuteAction is used here rather than ExecuteActionData because the Result
                // field is checked as well as Data.
                var recordings = ExecuteAction(() => WebClient.GetRecordings(recordingId));

                // The pattern fails for a null wrapper, a Result other than SaveResult.Success, or
                // a null Data. For example, a success response with no Data still returns an empty
                // URL and the default session type.
                if (recordings is not { Result: SaveResult.Success, Data: not null })
                    return (string.Empty, default(RecordingSessionType));

                return (recordings.Data.Url, recordings.Data.Type);
            }
        }

        public RepositoryEntity[] GetRepositories()
        {
            using (DebugStopwatchManager.Create(nameof(GetRepositories), true, prefix: DEBUG_PREFIX))
            {
                // The three boolean arguments are fixed. As with GetOpenedConnectionInfo,
                // WebClient?. lets a missing client produce a null lambda result.
                return ExecuteActionMultipleData(() => WebClient?.GetRepositories(true, false, false));
            }
        }

        public RepositoryEntity GetRepository(Guid repositoryID)
        {
            using (DebugStopwatchManager.Create(nameof(GetRepository), true, prefix: DEBUG_PREFIX))
            {
                // Returns the single repository entity as given by ExecuteActionData, with no
                // conversion.
                return ExecuteActionData(() => WebClient.GetRepository(repositoryID));
            }
        }

        public RepositoryAssignmentEntity[] GetRepositoryRoles(Guid repositoryId)
        {
            using (DebugStopwatchManager.Create(nameof(GetRepositoryRoles), true, prefix: DEBUG_PREFIX))
            {
                // Roles assigned to the repository, in the same entity type as GetRepositoryUsers
                // returns for users.
                return ExecuteActionMultipleData(() => WebClient.GetRepositoryRoles(repositoryId));
            }
        }

        public RepositoryAssignmentEntity[] GetRepositoryUsers(Guid repositoryId)
        {
            using (DebugStopwatchManager.Create(nameof(GetRepositoryUsers), true, prefix: DEBUG_PREFIX))
            {
                return ExecuteActionMultipleData(() => WebClient.GetRepositoryUsers(repositoryId));
            }
        }

        public RoleAssignment[] GetRoleAssignments(Guid roleId)
        {
            using (DebugStopwatchManager.Create(nameof(GetRoleAssignments), true, prefix: DEBUG_PREFIX))
            {
                // Lists the assignments of one role, returned without conversion.
                return ExecuteActionMultipleData(() => WebClient.GetRoleAssignments(roleId));
            }
        }


        public RoleEntity[] GetRoles()
        {
            using (DebugStopwatchManager.Create(nameof(GetRoles), true, prefix: DEBUG_PREFIX))
            {
                // Full role entities; GetRoleSummaries below returns the lighter reference form.
                return ExecuteActionMultipleData(() => WebClient.GetRoles());
            }
        }

        public RoleBaseReference[] GetRoleSummaries()
        {
            using (DebugStopwatchManager.Create(nameof(GetRoleSummaries), true, prefix: DEBUG_PREFIX))
            {
                // The method name differs from the endpoint: summaries come from GetRolesBasic.
                return ExecuteActionMultipleData(() => WebClient.GetRolesBasic());
            }
        }

        public BaseSecureMessageAttachment GetSecureAttachment(string messageId, string attachmentId)
        {
            using (DebugStopwatchManager.Create(nameof(GetSecureAttachment), true, prefix: DEBUG_PREFIX))
            {
                // Both ids are passed as strings unchanged to fetch one attachment of one message.
                return ExecuteActionData(() => WebClient.GetSecureAttachment(messageId, attachmentId));
            }
        }

        public SecureMessage[] GetSecureMessages()
        {
            using (DebugStopwatchManager.Create(nameof(GetSecureMessages), true, prefix: DEBUG_PREFIX))
            {
                // SecureMessage here is the alias set in the using directives, not another type of
                // that name.
                return ExecuteActionMultipleData(() => WebClient.GetSecureMessages());
            }
        }

        public ServerDiagnostic GetServerDiagnostic()
        {
            using (DebugStopwatchManager.Create(nameof(GetServerDiagnostic), true, prefix: DEBUG_PREFIX))
            {
                // Diagnostic data is returned as is, without helper conversion, like the web
                // instance information calls.
                return ExecuteActionData(() => WebClient.GetServerDiagnostic());
            }
        }
    }
}
