/*
 * Handbook page operations for connections are served by forwarding each request to the client of
 * the parent RDMS connection data source. Each method checks its input first: null pages,
 * histories or connections return early, and string IDs that are not GUIDs become a null result.
 * Only GetHandbookPages checks the viewer's role before calling the client. The class keeps no
 * state of its own; every call reads the client through the parent.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{

    public class RDMSHandbookSubDataSource : HandbookSubDataSource
    {
        public override bool IsSupported => true;

        public override bool IsSupportedDeletedHistory => true;

        /// <summary>
        /// Documentation type support depends on the server version check rather than being fixed
        /// like the other flags.
        /// </summary>
        public override bool IsSupportedDocumentationType => DataSource.IsSupportedSinceVersion("2022.3.0.0", true);

        public override bool SearchSupported => true;

        /// <summary>
        /// This is null when Parent is not an RDMSConnectionDataSource, so every member below needs
        /// Parent to be of that type.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;


        public override void DeleteAllHandbookPageHistories(Guid connectionID, Guid connectionHandbookID)
        {
            DataSource.Client.DeleteConnectionHandbookHistoryForPage(connectionID, connectionHandbookID);
        }

        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook is null)
            {
                return;
            }

            // Guid.Parse throws a FormatException when the page ID is not a GUID, unlike the
            // TryParse checks used for the lookups below.
            DataSource.Client.DeleteConnectionHandbookPage(Guid.Parse(handbook.ID));
        }

        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            if (handbookPageHistory is null)
            {
                return;
            }

            DataSource.Client.DeleteConnectionHandbookHistory(handbookPageHistory.ID);
        }

        public override ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(string repositoryID, int maximumSizeInMB)
        {
            // A repository ID that is not a GUID yields null rather than an empty array.
            if (!Guid.TryParse(repositoryID, out var repoGuid))
            {
                return null;
            }

            return DataSource.Client.GetAllConnectionHandbookBelowMaximumSize(repoGuid, maximumSizeInMB);
        }

        public override ConnectionHandbookPage GetHandbookPageByID(string documentationID, Connection connection)
        {
            if (!Guid.TryParse(documentationID, out var documentationGuid))
            {
                return null;
            }

            // The connection argument is not used, and Guid.Empty is passed as the client's first
            // argument.
            return DataSource.Client.GetConnectionHandbookPage(Guid.Empty, documentationGuid);
        }

        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            // A null connection, or a role that cannot view the handbook, yields an empty array
            // instead of null.
            if (connection is null || !EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewHandbook(connection))
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            return DataSource.Client.GetConnectionHandbookPages(connection.ID);
        }

        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            // A null connection yields null here, not the empty array that GetHandbookPages
            // returns.
            if (connection is null)
            {
                return null;
            }

            return DataSource.Client.GetConnectionHandbookPagesHistory(connection.ID);
        }

        public override ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
        {
            // The filter is passed through unchanged, and the connection is not used.
            return DataSource.Client.GetHandbookPagesWithFilter(filter);
        }

        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook is null)
            {
                return;
            }

            DataSource.Client.CreateConnectionHandbookPage(handbook);
        }

        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null)
        {
            if (handbookPage is null)
            {
                return;
            }

            // The optional connection argument is not passed to the client.
            DataSource.Client.UpdateConnectionHandbookPage(handbookPage);
        }

        public override void UpdateHandbookPageSummaries(ConnectionHandbookPageSummary[] summaries)
        {
            // An empty array skips the client call.
            if (summaries.Length > 0)
            {
                DataSource.Client.UpdateConnectionHandbookPageSummaries(summaries);
            }
        }
    }
}
