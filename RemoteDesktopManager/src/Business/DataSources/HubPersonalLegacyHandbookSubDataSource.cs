/*
 * Implements handbook pages for a Hub Personal legacy data source by turning each create, read,
 * update and delete call into a call on DaldevelHubPersonalLegacyDataSourceManager. Each call is
 * keyed by the parent data source ID and the entry's GUID. Every method returns early on a null
 * argument. Any HubPersonalApiException is passed to the parent through HandleApiException instead
 * of reaching the caller. GetHandbookPagesHistory builds on GetHandbookPages, asking for the
 * history of each page in turn.
 */
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalLegacyHandbookSubDataSource : HandbookSubDataSource
    {
        public override bool IsSupported => true;
        public override bool IsSupportedDocumentationType => true;
        public override bool SearchSupported => false;
        public override bool SupportDeletedHistory => false;
        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            var hubDataSourceId = Parent.ID;
            // ConnectionID is a string here; Guid.Parse throws FormatException on a value that is
            // not a GUID, and that exception is not among those caught below.
            var entryId = Guid.Parse(handbook.ConnectionID);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.CreateHandbookPage(hubDataSourceId, entryId, handbook);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }
        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            var hubDataSourceId = Parent.ID;
            var entryId = Guid.Parse(handbook.ConnectionID);
            // Deleting needs both the owning entry's GUID and the page's own GUID.
            var handbookId = Guid.Parse(handbook.ID);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.DeleteHandbookPage(hubDataSourceId, entryId, handbookId);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }
        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            if (handbookPageHistory == null)
            {
                return;
            }

            var hubDataSourceId = Parent.ID;
            var entryId = Guid.Parse(handbookPageHistory.ConnectionID);
            // The history record is named by its entry, its page and its own ID, which is passed
            // through without parsing.
            var handbookId = Guid.Parse(handbookPageHistory.ConnectionHandbookPageID);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.DeleteHandbookPageHistory(hubDataSourceId, entryId, handbookId, handbookPageHistory.ID);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }
        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            if (connection == null)
            {
                // This returns null, not an empty array; GetHandbookPagesHistory treats null as
                // nothing to load.
                return null;
            }

            var hubDataSourceId = Parent.ID;

            try
            {
                return DaldevelHubPersonalLegacyDataSourceManager.GetHandbookPages(hubDataSourceId, connection.ID).ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                // After the parent has handled the failure, callers see null, just as for a null
                // connection.
                return null;
            }
        }
        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var hubDataSourceId = Parent.ID;

            // The wait indicator is shown before the try so that the finally block hides it on
            // every path, including early returns and API failures.
            UIManager.ShowWaitProgress(MsgResources.Loading);

            try
            {
                // GetHandbookPages catches its own API errors and returns null, which ends this
                // method with null too.
                var handbooks = GetHandbookPages(connection);
                if (handbooks == null)
                {
                    return null;
                }

                var historyList = new List<ConnectionHandbookPageHistory>();
                foreach (var handbook in handbooks)
                {
                    // This makes one server request per page; an exception on any page drops the
                    // histories gathered so far and goes to the catch below.
                    var histories = DaldevelHubPersonalLegacyDataSourceManager.GetHandbookPageHistories(hubDataSourceId, connection.ID, Guid.Parse(handbook.ID));
                    historyList.AddRange(histories);
                }

                return historyList.ToArray();
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return null;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }
        public override ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
        {
            if (connection == null || string.IsNullOrEmpty(filter))
            {
                // Unlike GetHandbookPages, this returns an empty array rather than null, and it
                // also does so when the filter is null or empty.
                return Array.Empty<ConnectionHandbookPage>();
            }

            var hubDataSourceId = Parent.ID;
            var entryId = connection.ID;

            try
            {
                return DaldevelHubPersonalLegacyDataSourceManager.GetHandbookPagesWithFilter(hubDataSourceId, entryId, filter);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
                return Array.Empty<ConnectionHandbookPage>();
            }
        }
        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null)
        {
            if (handbookPage == null)
            {
                return;
            }

            var hubDataSourceId = Parent.ID;
            var entryId = Guid.Parse(handbookPage.ConnectionID);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.UpdateHandbookPage(hubDataSourceId, entryId, handbookPage);
            }
            catch (HubPersonalApiException e)
            {
                HandleApiException(e);
            }
        }

        /// <summary>
        /// Errors reach the parent only when it implements IHubPersonalLegacyApiExceptionHandler;
        /// otherwise they are dropped and the caller sees only the fallback value.
        /// </summary>
        private void HandleApiException(HubPersonalApiException e)
        {
            if (Parent is IHubPersonalLegacyApiExceptionHandler apiExceptionHandler)
            {
                apiExceptionHandler.HandleApiException(e);
            }
        }
    }
}
