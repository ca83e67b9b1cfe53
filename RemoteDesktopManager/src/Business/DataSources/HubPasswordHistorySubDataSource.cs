/*
 * Reads and clears connection password history stored on the hub through
 * DaldevelHubDataSourceManager. Each call is keyed by the parent's ID, the connection's
 * RepositoryID parsed as a Guid, and the connection ID. The overridden flags mark the history as
 * remote, clearable and linked to entry history. Get merges local history with remote history and
 * falls back to the base class on failure, while password-list lookups return an empty array on
 * failure. Exceptions are passed to the parent when it implements IHubExceptionHandler.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        public override bool AllowClearHistory => true;

        public override bool ArePasswordAndEntryHistoriesLinked => true;

        public override bool IsRemote => true;

        public override void ClearPasswordHistory(Connection connection)
        {
            var hubInstanceId = Parent.ID;
            // Guid.Parse sits outside the try, so a null or malformed RepositoryID throws to the
            // caller instead of reaching HandleException.
            var dataSourceId = Guid.Parse(connection.RepositoryID);
            try
            {
                DaldevelHubDataSourceManager.ClearConnectionHistory(hubInstanceId, dataSourceId, connection.ID);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public override PasswordHistory[] Get(Connection connection)
        {
            var hubInstanceId = Parent.ID;
            var dataSourceId = Guid.Parse(connection.RepositoryID);
            try
            {
                var remoteHistory = DaldevelHubDataSourceManager.GetConnectionPasswordHistory(hubInstanceId, dataSourceId, connection.ID);
                // Local history comes first, then remote entries, with no de-duplication; for
                // example, 2 local and 3 remote entries give 5 items in that order.
                var allHistory = connection.MetaInformation.PasswordHistory.Concat(remoteHistory).ToArray();
                return allHistory;
            }
            catch (Exception e)
            {
                HandleException(e);
                // The base result is used only when the remote call fails.
                return base.Get(connection);
            }
        }

        public override PasswordHistory[] GetForPasswordList(Connection connection, string passwordListItemId)
        {
            var hubInstanceId = Parent.ID;
            var dataSourceId = Guid.Parse(connection.RepositoryID);
            try
            {
                // The remote result is returned as is, with no local history merged in, unlike
                // Get.
                return DaldevelHubDataSourceManager.GetPasswordListPasswordHistory(hubInstanceId, dataSourceId, connection.ID, passwordListItemId);
            }
            catch (Exception e)
            {
                HandleException(e);
                // On failure no history is returned for the password list item.
                return Array.Empty<PasswordHistory>();
            }
        }

        private void HandleException(Exception e)
        {
            if (Parent is IHubExceptionHandler hubExceptionHandler)
            {
                hubExceptionHandler.HandleException(e);
            }
        }
    }
}
