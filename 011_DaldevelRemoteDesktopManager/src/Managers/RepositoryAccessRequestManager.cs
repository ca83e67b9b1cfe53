using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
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
    }
}
