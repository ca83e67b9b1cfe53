/*
 * Routes state operations on connections (check-in and check-out, edit locks, closed marks, state
 * listing and deletion) to DaldevelHubDataSourceManager, keyed by the parent data source's ID and
 * a repository ID. Each public operation follows the same path. It first returns a neutral value
 * (false, null or an empty array) when the parent is a personal hub or is offline. Otherwise it
 * reads the IDs and calls the manager inside a try block. Exceptions from that block are passed to
 * the parent's handler where one exists, and the neutral value is returned instead.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubStateSubDataSource : StateSubDataSource
    {
        /// <summary>
        /// When Parent is null, ParentIsHubPersonal reads false, so this flag and the two below
        /// read true.
        /// </summary>
        public override bool IsSupported => !ParentIsHubPersonal;

        public override bool IsSupportedCheckInOverride => !ParentIsHubPersonal;

        public override bool IsSupportedMarkAsClosedRunnings => !ParentIsHubPersonal;

        /// <summary>
        /// A non-null Parent must be a HubConnectionDataSource, because the direct cast throws
        /// InvalidCastException for any other type.
        /// </summary>
        private bool ParentIsHubPersonal => Parent != null && ((HubConnectionDataSource)Parent).IsHubPersonal;


        public override bool CheckIn(Guid connectionID)
        {
            // Offline parents are rejected before any hub call, so the manager is only reached for
            // a supported, online parent.
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            // The repository comes from the parent here. LockEdit instead takes it from the
            // connection itself.
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                // Success is reported as true only when the manager call returns without throwing.
                // No result value is inspected.
                DaldevelHubDataSourceManager.CheckIn(parentID, repoID, connectionID);

                return true;
            }
            catch (Exception e)
            {
                HandleException(e);

                return false;
            }
        }

        public override bool CheckOut(Connection connection, string comment, DateTime? expirationDate)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                // The comment and an optional expiration date are forwarded unchanged, so a null
                // expirationDate reaches the manager as null.
                DaldevelHubDataSourceManager.CheckOut(parentID, repoID, connection.ID, comment, expirationDate);

                return true;
            }
            catch (Exception e)
            {
                HandleException(e);

                return false;
            }
        }

        public override bool DeleteAllStatesFromConnection(Guid connectionID)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid repoID = Parent.RepositoryID.ToGuid();
            Guid parentID = Parent.ID;

            try
            {
                DaldevelHubDataSourceManager.DeleteEntryStates(parentID, repoID, connectionID);
                return true;
            }
            catch (Exception e)
            {
                HandleException(e);
                return false;
            }
        }

        public override ConnectionStateInformation[] GetAllConnectionStates()
        {
            if (!IsSupported || Parent.IsOffline)
            {
                // An empty array rather than null lets callers enumerate the result without a null
                // check.
                return Array.Empty<ConnectionStateInformation>();
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            // Only this method checks for the none-repository ID. In that case it returns an empty
            // list without contacting the hub.
            if (repoID.IsNoneRepositoryID())
            {
                return Array.Empty<ConnectionStateInformation>();
            }

            try
            {
                return DaldevelHubDataSourceManager.GetAllConnectionStates(parentID, repoID);
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionStateInformation>();
            }
        }

        public override ConnectionStateInformationDetail GetCheckOut(string connectionID, bool canRetry = true)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return null;
            }

            Guid repoID = Parent.RepositoryID.ToGuid();
            Guid parentID = Parent.ID;

            try
            {
                // The string ID is converted to a Guid inside the try block, right before the
                // manager call.
                return DaldevelHubDataSourceManager.GetCheckOut(parentID, repoID, connectionID.ToGuid());
            }
            catch (Exception e)
            {
                HandleException(e);
            }

            // Null is returned alike for an unsupported parent, an offline parent and a failed
            // call.
            return null;
        }

        public override ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return null;
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                return DaldevelHubDataSourceManager.GetLockEdit(parentID, repoID, connectionID.ToGuid());
            }
            catch (Exception e)
            {
                HandleException(e);
            }

            return null;
        }

        public override bool LockEdit(Connection connection)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            // The repository ID is read from the connection being locked rather than from the
            // parent.
            Guid repoID = connection.RepositoryID.ToGuid();

            try
            {
                // The local machine name is sent with the lock request alongside the connection
                // ID.
                DaldevelHubDataSourceManager.LockEdit(parentID, repoID, connection.ID, Environment.MachineName);

                return true;
            }
            catch (Exception e)
            {
                HandleException(e);
                return false;
            }
        }

        public override bool MarkAsClosed(Guid connectionID)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                DaldevelHubDataSourceManager.MarkAsClosed(parentID, repoID, connectionID);
                return true;
            }
            catch (Exception e)
            {
                // A locked-state ApiException is only logged and does not reach the parent's
                // handler. All other exceptions go to the parent through HandleException.
                if (e is ApiException apiException && apiException.IsLocked())
                {
                    LogManager.LogError(e);
                }
                else
                {
                    HandleException(e);
                }
                return false;
            }
        }

        public override bool MarkAsClosedRunnings(Guid connectionID)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                // This calls the same manager method as MarkAsClosed and handles errors the same
                // way, so the two overrides behave identically here.
                DaldevelHubDataSourceManager.MarkAsClosed(parentID, repoID, connectionID);
                return true;
            }
            catch (Exception e)
            {
                if (e is ApiException apiException && apiException.IsLocked())
                {
                    LogManager.LogError(e);
                }
                else
                {
                    HandleException(e);
                }
                return false;
            }
        }

        public override bool ReleaseLockEdit(Guid connectionID)
        {
            if (!IsSupported || Parent.IsOffline)
            {
                return false;
            }

            Guid parentID = Parent.ID;
            Guid repoID = Parent.RepositoryID.ToGuid();

            try
            {
                DaldevelHubDataSourceManager.ReleaseLockEdit(parentID, repoID, connectionID);

                return true;
            }
            catch (Exception e)
            {
                HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Exceptions are forwarded only when the parent implements IHubExceptionHandler. Otherwise
        /// they are dropped and the caller sees just the neutral return value.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler exceptionHandler)
            {
                exceptionHandler.HandleException(e);
            }
        }
    }
}
