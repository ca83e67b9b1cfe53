using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Requests for access to a vault.
    /// </summary>
    public static class RepositoryAccessRequestManager
    {
        public static bool IsRequestedByCurrentUser(RepositoryAccessRequestEntity request, ConnectionEngine engine)
        {
            return request.RequestedUserID.ToGuid() == engine.DataSource.Context.User.UserID;
        }

        /// <summary>The current user's vault access requests still pending on the data source.</summary>
        public static RepositoryAccessRequestEntity[] GetUsersPendingAccessRequests(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            return dataSource.GetUsersPendingVaultAccessRequests(dataSource.Context.User.UserID ?? Guid.Empty);
        }

        /// <summary>
        /// Asks the user for the request's details, then sends it to the engine's data source;
        /// false when the prompt is cancelled.
        /// </summary>
        public static bool CreateRequest(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType, ConnectionEngine engine)
        {
            var request = Kernel.UIService.ShowRepositoryAccessRequest(vault, accessRequestType);
            if (request == null)
            {
                return false;
            }

            engine.DataSource.CreateVaultAccessRequest(request);
            return true;
        }

        /// <summary>The request with that id, as the engine's data source holds it now (null if gone).</summary>
        public static RepositoryAccessRequestEntity GetAccessRequest(ConnectionEngine engine, Guid id)
        {
            return engine.DataSource.GetVaultAccessRequest(id);
        }

        /// <summary>Every vault access request the engine's data source shows the current user.</summary>
        public static RepositoryAccessRequestEntity[] GetAccessRequests(ConnectionEngine engine)
        {
            return engine.DataSource.GetVaultAccessRequests() ?? [];
        }

        /// <summary>
        /// Administrators answer vault access requests, never their own.
        /// </summary>
        public static bool CanApproveRequest(ConnectionEngine engine, RepositoryAccessRequestEntity request)
        {
            return !IsRequestedByCurrentUser(request, engine) && engine.Context.IsAdministrator;
        }

        /// <summary>
        /// Locks the pending request, asks the approver for the answer (message, window, role) and
        /// approves it; false when it isn't pending, is locked by someone else, or the answer is
        /// cancelled. The lock is released in every case.
        /// </summary>
        public static bool ApproveRequest(ConnectionEngine engine, RepositoryAccessRequestEntity request)
        {
            var dataSource = engine.DataSource;
            if (!IsRequestReadyForUpdate(request, dataSource))
            {
                return false;
            }

            var requestID = request.ID.ToGuid();
            dataSource.LockVaultAccessRequest(requestID);
            try
            {
                var result = Kernel.UIService.ShowRepositoryAccessResponse(request, AccessRequestStatus.Approved);
                if (result?.Request == null)
                {
                    return false;
                }

                dataSource.ApproveVaultAccessRequest(requestID, SecurityManager.CurrentWindowsUserName, result.Request, result.PamRoleToGrant);
                request = result.Request;
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileApprovingTheRequest);
                LogManager.LogSilentError(ex);
                return false;
            }
            finally
            {
                dataSource.UnlockVaultAccessRequest(requestID);
            }

            Kernel.UIService.ShowMessage(MsgResources.TheRequestHasBeenApproved);
            LogManager.LogVaultAccessRequestApproved(request);
            return true;
        }

        /// <summary>
        /// As ApproveRequest, with the denial's answer.
        /// </summary>
        public static bool DenyRequest(ConnectionEngine engine, RepositoryAccessRequestEntity request)
        {
            var dataSource = engine.DataSource;
            if (!IsRequestReadyForUpdate(request, dataSource))
            {
                return false;
            }

            var requestID = request.ID.ToGuid();
            dataSource.LockVaultAccessRequest(requestID);
            try
            {
                var result = Kernel.UIService.ShowRepositoryAccessResponse(request, AccessRequestStatus.Denied);
                if (result?.Request == null)
                {
                    return false;
                }

                dataSource.DenyVaultAccessRequest(requestID, SecurityManager.CurrentWindowsUserName, result.Request);
                request = result.Request;
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileDenyingTheRequest);
                LogManager.LogSilentError(ex);
                return false;
            }
            finally
            {
                dataSource.UnlockVaultAccessRequest(requestID);
            }

            Kernel.UIService.ShowMessage(MsgResources.TheRequestHasBeenDenied);
            LogManager.LogVaultAccessRequestDenied(request);
            return true;
        }

        /// <summary>
        /// The requester withdraws a pending request, once confirmed.
        /// </summary>
        public static void CancelRequest(ConnectionEngine engine, RepositoryAccessRequestEntity request)
        {
            var dataSource = engine.DataSource;
            if (!IsRequestReadyForUpdate(request, dataSource))
            {
                return;
            }

            var requestID = request.ID.ToGuid();
            dataSource.LockVaultAccessRequest(requestID);
            try
            {
                if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToCancelThisAccessRequest))
                {
                    return;
                }

                request.Status = AccessRequestStatus.Cancelled;
                dataSource.UpdateVaultAccessRequestStatus(requestID, request);
            }
            catch (Exception ex)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileCancellingTheRequest);
                LogManager.LogSilentError(ex);
                return;
            }
            finally
            {
                dataSource.UnlockVaultAccessRequest(requestID);
            }

            Kernel.UIService.ShowMessage(MsgResources.TheRequestHasBeenCancelled);
            LogManager.LogVaultAccessRequestCancelled(request);
        }

        /// <summary>
        /// A request can be answered only while pending and not locked by another user (each case
        /// is told to the user).
        /// </summary>
        private static bool IsRequestReadyForUpdate(RepositoryAccessRequestEntity request, Business.DataSources.BaseConnectionDataSource dataSource)
        {
            if (request is null)
            {
                return false;
            }

            if (request.Locked && !string.Equals(request.LockedByID, dataSource.Context.UserInfoID))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThisRequestIsCurrentlyBeingProcessedByAnotherUser);
                return false;
            }

            if (request.Status != AccessRequestStatus.Pending)
            {
                Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.ThisRequestIsAlreadyX, LocalizationManager.GetEnumText(request.Status)));
                return false;
            }

            return true;
        }
    }
}
