/*
 * Default handbook data source in which every member does nothing. Capability flags report false,
 * except SupportDeletedHistory, which reports true. Queries return null and mutating methods have
 * no effect. Every member is virtual, so a derived source can override just the parts it supports.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{    
    public class HandbookSubDataSource : SubDataSource
    {
        /// <summary>
        /// This follows IsSupported unless it is overridden itself, so overriding only IsSupported
        /// changes both flags.
        /// </summary>
        public virtual bool IsExternalSupported => this.IsSupported;

        public virtual bool IsSupported => false;

        public virtual bool IsSupportedDeletedHistory => false;

        public virtual bool IsSupportedDocumentationType => false;

        public virtual bool SearchSupported => false;

        /// <summary>
        /// This is a separate flag from IsSupportedDeletedHistory, and the two defaults disagree
        /// (true here, false there).
        /// </summary>
        public virtual bool SupportDeletedHistory => true;

        public virtual void CreateHandbookPage(ConnectionHandbookPage handbook) { }

        public virtual void DeleteAllHandbookPageHistories(Guid connectionID, Guid connectionHandbookID) { }

        public virtual void DeleteHandbookPage(ConnectionHandbookPage handbook) { }

        public virtual void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory) { }

        /// <summary>
        /// The query methods return null rather than empty arrays, so callers must check for null
        /// before iterating.
        /// </summary>
        public virtual ConnectionHandbookPage[] GetAllConnectionHandbookPagesForExport(Guid[] connectionsIds)
        {
            return null;

        }

        public virtual ConnectionHandbookPage[] GetAllConnectionHandbooksFromVault()
        {
            return null;
        }

        public virtual ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(string repositoryID, int maximumSizeInMB)
        {
            return null;
        }

        public virtual ConnectionHandbookPage GetHandbookPageByID(string documentationID, Connection connection) => null;

        public virtual ConnectionHandbookPage[] GetHandbookPages(Connection connection) => null;

        public virtual ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection) => null;

        public virtual ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
        {
            return null;
        }

        /// <summary>
        /// The optional connection is ignored by this default.
        /// </summary>
        public virtual void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null) { }

        public virtual void UpdateHandbookPageSummaries(ConnectionHandbookPageSummary[] summaries) { }
    }
}
