/*
 * Keeps the current user's recently used connections in the Hub, with add, clear and fetch
 * operations keyed by the parent data source ID and the user entity ID. Each one returns early, or
 * gives an empty list, when the user context is missing or the parent is offline. Each one passes
 * remote errors to the parent's IHubExceptionHandler.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubSELROVIASubDataSource : SELROVIASubDataSource
    {
        public override void AddSELROVIA(Connection connection)
        {
            // The vault ID is taken from the connection, so a connection without a RepositoryID is
            // not recorded.
            if (Parent?.Context?.User == null || connection?.RepositoryID == null || this.Context.User.UserEntity == null)
            {
                return;
            }

            if (this.Parent.IsOffline)
            {
                return;
            }

            Guid dataSourceId = this.Parent.ID;
            Guid userId = this.Context.User.UserEntity.ID;
            Guid vaultId = Guid.Parse(connection.RepositoryID);
            try
            {
                // A clone of the connection is sent, and the vault is parsed inside the try, so a
                // malformed RepositoryID is handled by HandleException.
                DaldevelHubDataSourceManager.AddRecentlyUsed(dataSourceId, vaultId, userId, connection.Clone(true, true));
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
        }

        public override void ClearMRUs()
        {
            if (Parent?.Context?.User == null || this.Context.User.UserEntity == null)
            {
                return;
            }

            if (this.Parent.IsOffline)
            {
                return;
            }

            Guid dataSourceId = this.Parent.ID;
            // The user and UserEntity are checked above, as in AddSELROVIA.
            Guid userId = this.Context.User.UserEntity.ID;

            try
            {
                DaldevelHubDataSourceManager.ClearRecentlyUsed(dataSourceId, userId);
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
        }

        public override List<SELROVIAConnection> GetMRUs()
        {
            if (Parent?.Context?.User == null || this.Context.User.UserEntity == null)
            {
                return new List<SELROVIAConnection>();
            }

            if (this.Parent.IsOffline)
            {
                return new List<SELROVIAConnection>();
            }

            Guid sourceId = this.Parent.ID;
            Guid userId = this.Context.User.UserEntity.ID;
            try
            {
                // On failure or missing context, callers get a new empty list, never null.
                return DaldevelHubDataSourceManager.GetRecentlyUsed(sourceId, userId);
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return new List<SELROVIAConnection>();
            }
        }

        public override bool IsRemote => true;

        /// <summary>
        /// Does nothing when the parent does not implement IHubExceptionHandler.
        /// </summary>
        private void HandleException(Exception e)
        {
            (this.Parent as IHubExceptionHandler)?.HandleException(e);
        }
    }
}
