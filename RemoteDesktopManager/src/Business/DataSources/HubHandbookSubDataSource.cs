/*
 * Serves a data source's connection handbook pages from a hub. Each method takes the parent data
 * source's ID and a vault ID and calls the matching DaldevelHubDataSourceManager operation. Errors
 * are turned into empty arrays, nulls or no-ops. Several reads return early when the parent is
 * offline or not logged in, while create and the two deletes make the call regardless.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubHandbookSubDataSource : HandbookSubDataSource
    {
        #region Data Source

        public override bool IsSupported => true;

        public override bool IsSupportedDocumentationType => true;

        public override bool SearchSupported => false;

        public override bool SupportDeletedHistory => false;

        #endregion

        #region Handbook

        /// <summary>
        /// The vault comes from the parent's RepositoryID here, whereas deletes and updates take it
        /// from the connection. Parse errors in the IDs are thrown before the try and reach the
        /// caller.
        /// </summary>
        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            var dataSourceId = Parent.ID;
            var localConnectionId = Guid.Parse(handbook.ConnectionID);
            var vaultId = Parent.RepositoryID.ToGuid();

            try
            {
                DaldevelHubDataSourceManager.CreateHandbookPage(dataSourceId, vaultId, localConnectionId, handbook);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            var dataSourceId = Parent.ID;
            var localConnectionId = Guid.Parse(handbook.ConnectionID);
            // The connection is looked up in the global engine to find its vault. This lookup and
            // the Guid parsing run before the try, so their failures are not routed to
            // HandleException.
            var vaultId = Guid.Parse(GetConnectionFromID(localConnectionId).RepositoryID);
            var handbookPageId = Guid.Parse(handbook.ID);

            try
            {
                DaldevelHubDataSourceManager.DeleteHandbookPage(dataSourceId, vaultId, localConnectionId, handbookPageId);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            var dataSourceId = Parent.ID;
            var localConnectionId = Guid.Parse(handbookPageHistory.ConnectionID);
            var vaultId = Guid.Parse(GetConnectionFromID(localConnectionId).RepositoryID);
            var handbookPageId = Guid.Parse(handbookPageHistory.ConnectionHandbookPageID);
            var handbookPageRevisionId = handbookPageHistory.Version;

            try
            {
                DaldevelHubDataSourceManager.DeleteHandbookPageHistory(dataSourceId, vaultId, localConnectionId, handbookPageId, handbookPageRevisionId);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Filters the whole vault list in memory: with ids {A} and pages for A and B, only A's
        /// pages are returned. An offline or logged-out parent yields an empty export through the
        /// vault call.
        /// </summary>
        public override ConnectionHandbookPage[] GetAllConnectionHandbookPagesForExport(Guid[] connectionsIds)
        {
            // A null or empty id list returns empty without contacting the hub.
            if ((connectionsIds == null) || (connectionsIds.Length < 1))
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            try
            {
                var allHandbookPages = GetAllConnectionHandbooksFromVault();
                return allHandbookPages.Where(h => connectionsIds.Contains(h.ConnectionID.ToGuid())).ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionHandbookPage>();
            }
        }

        public override ConnectionHandbookPage[] GetAllConnectionHandbooksFromVault()
        {
            // The offline and login checks come first, so no hub call is made for an unavailable
            // source.
            if (this.Parent.IsOffline || !this.Parent.IsLogged)
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            try
            {
                var dataSourceId = this.Parent.ID;
                var repositoryId = this.Parent.RepositoryID.ToGuid();

                return DaldevelHubDataSourceManager.GetAllConnectionsHandbooksFromVault(dataSourceId, repositoryId);
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionHandbookPage>();
            }
        }

        public override ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(string repositoryID, int maximumSizeInMB)
        {
            if (this.Parent.IsOffline || !this.Parent.IsLogged)
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            try
            {
                // The repository is taken from the argument rather than from the parent.
                return DaldevelHubDataSourceManager.GetAllConnectionsHandbooksBelowMaximumSize(Parent.ID, repositoryID.ToGuid(), maximumSizeInMB);
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionHandbookPage>();
            }
        }

        public override ConnectionHandbookPage GetHandbookPageByID(string documentationID, Connection connection)
        {
            // An offline or logged-out parent, and any handled error, gives null rather than an
            // empty page.
            if (this.Parent.IsOffline || !this.Parent.IsLogged)
            {
                return null;
            }

            var dataSourceId = Parent.ID;
            var vaultId = Guid.Parse(connection.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetHandbookPage(dataSourceId, vaultId, connection.ID, documentationID.ToGuid());
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
        }

        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            var dataSourceId = Parent.ID;
            var vaultId = Guid.Parse(connection.RepositoryID);

            // An empty vault GUID returns null without any hub call.
            if (Guid.Empty.Equals(vaultId))
            {
                return null;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetHandbookPages(dataSourceId, vaultId, connection.ID).ToArray();
            }
            catch (Exception e)
            {
                // A not-found response is only logged silently and never reaches the parent's
                // handler; other errors do.
                if (e is ApiException apiException && apiException.IsNotFound())
                {
                    BusinessManager.LogService.LogSilentError(e);
                    return null;
                }
                HandleException(e);
                return null;
            }
        }

        /// <summary>
        /// Pages are fetched first, then histories are fetched with one call per page and
        /// concatenated. A failure on any page drops all collected histories and returns null. The
        /// wait indicator is hidden in finally, including on the early null return.
        /// </summary>
        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            var dataSourceId = Parent.ID;
            var vaultId = Guid.Parse(connection.RepositoryID);

            UIManager.ShowWaitProgress(MsgResources.Loading);
            try
            {
                // GetHandbookPages handles its own errors, so a failure there shows up here only
                // as null.
                var handbookPages = GetHandbookPages(connection);

                if (handbookPages == null)
                {
                    return null;
                }

                var list = new List<ConnectionHandbookPageHistory>();
                foreach (var handbookPage in handbookPages)
                {
                    var chpHistoryForOnePage = DaldevelHubDataSourceManager.GetHandbookPageHistories(dataSourceId, vaultId, connection.ID, Guid.Parse(handbookPage.ID));
                    list.AddRange(chpHistoryForOnePage);
                }

                return list.ToArray();
            }
            catch (Exception e)
            {
                HandleException(e);
                return null;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        public override ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
        {
            // A null connection gives an empty array, unlike GetHandbookPages, which returns null
            // when it has no vault.
            if (connection == null)
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            var dataSourceId = Parent.ID;
            var vaultId = Guid.Parse(connection.RepositoryID);
            var connectionId = connection.ID;
            try
            {
                return DaldevelHubDataSourceManager.GetHandbookPagesWithFilter(dataSourceId, vaultId, connectionId, filter);
            }
            catch (Exception e)
            {
                HandleException(e);
                return Array.Empty<ConnectionHandbookPage>();
            }
        }

        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null)
        {
            if (handbookPage == null || this.Parent.IsOffline || !this.Parent.IsLogged)
            {
                return;
            }

            var dataSourceId = Parent.ID;
            // The connection ID always comes from the page, even when a connection is passed in;
            // the connection only supplies the vault.
            var connectionId = Guid.Parse(handbookPage.ConnectionID);
            connection ??= GetConnectionFromID(connectionId);

            // Nothing is sent when no connection with that ID is found.
            if (connection == null)
            {
                return;
            }

            var vaultId = Guid.Parse(connection.RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.UpdateHandbookPage(dataSourceId, vaultId, connectionId, handbookPage);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Resolves the connection through the global DataSourceEngine rather than through the
        /// parent.
        /// </summary>
        private static Connection GetConnectionFromID(Guid connectionID)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
        }

        /// <summary>
        /// Exceptions are dropped without logging when the parent does not implement
        /// IHubExceptionHandler.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (this.Parent is IHubExceptionHandler exceptionHandler)
            {
                exceptionHandler.HandleException(e);
            }
        }

        #endregion
    }
}
