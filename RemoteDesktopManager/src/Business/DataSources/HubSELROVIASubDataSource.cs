/*
 * Keeps each user's recently used connections on the hub through DaldevelHubDataSourceManager,
 * keyed by the parent data source ID and the user entity ID. Add, clear and get return early when
 * the parent is offline or the user context is missing. Exceptions from the hub calls are passed
 * to HandleException instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Recently used entries are kept per user on the hosted service. Nothing is read or written
    /// while offline.
    /// </summary>
    public class HubSELROVIASubDataSource : SELROVIASubDataSource
    {
        public override bool IsRemote { get { return true; } }

        /// <summary>
        /// Returns without recording anything when the user context is missing or the parent is
        /// offline.
        /// </summary>
        public override void AddSELROVIA(Connection connection)
        {
            // Entries without a RepositoryID are not recorded.
            if (Parent?.Context?.User == null || connection?.RepositoryID == null || Context?.User?.UserEntity == null)
                return;

            if (Parent.IsOffline)
                return;

            var parentID = Parent.ID;
            var userID = Context.User.UserEntity.ID;
            // Guid.Parse runs before the try block, so a RepositoryID that is not a valid GUID
            // throws to the caller instead of going to HandleException.
            var repositoryID = Guid.Parse(connection.RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.AddRecentlyUsed(parentID, repositoryID, userID, connection.Clone(true, true));
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void ClearMRUs()
        {
            // Both User and UserEntity are checked here before reading UserEntity.ID.
            if (Parent?.Context?.User == null || Context?.User?.UserEntity == null)
                return;

            if (Parent.IsOffline)
                return;

            var parentID = Parent.ID;
            var userID = Context.User.UserEntity.ID;
            try
            {
                // Clears the list only for this user under this parent data source.
                DaldevelHubDataSourceManager.ClearRecentlyUsed(parentID, userID);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override List<SELROVIAConnection> GetMRUs()
        {
            // Callers always get a list, never null, including offline and on failure.
            if (Parent?.Context?.User?.UserEntity == null)
                return  new List<SELROVIAConnection>();

            if (Parent.IsOffline)
                return  new List<SELROVIAConnection>();

            var parentID = Parent.ID;
            var userID = Context.User.UserEntity.ID;

            try
            {
                // Whatever the hub returns is passed back to the caller unchanged.
                return DaldevelHubDataSourceManager.GetRecentlyUsed(parentID, userID);
            }
            catch (Exception e)
            {
                HandleException(e);

                return  new List<SELROVIAConnection>();
            }
        }

        /// <summary>
        /// An exception is forwarded only when Parent implements IHubExceptionHandler; otherwise it
        /// is dropped.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler exceptionHandler)
                exceptionHandler.HandleException(e);
        }
    }
}
