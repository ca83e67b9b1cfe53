using System;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ConnectionViewDeletedHandbookHistoryViewController
    {
        /// <summary>
        /// Reloads the entry's deleted documentation pages (the history rows of type "D", as the Linux dialog
        /// lists them), keeps those whose name holds the search text, and shows them. With keepSelection the
        /// pages selected before stay selected when they are still listed.
        /// </summary>
        void RefreshData(bool keepSelection)
        {
            var selectedIDs = keepSelection && CurrentHandbookPageHistories != null
                ? CurrentHandbookPageHistories.Select(h => h.ID).ToArray()
                : Array.Empty<string>();

            handbookPageHistoriesCache = new SortableBindingList<ConnectionHandbookPageHistory>();
            var histories = handbookSubDataSource?.GetHandbookPagesHistory(currentConnection)?.Where(h => h.HistoryType == "D");
            if (histories != null)
            {
                foreach (var history in histories)
                {
                    if (string.IsNullOrEmpty(searchValue) || (history.DisplayName ?? string.Empty).IndexOf(searchValue, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        handbookPageHistoriesCache.Add(history);
                    }
                }
            }

            var models = handbookPageHistoriesCache.Select(h => new ConnectionHandbookPageHistoryModel(Engine, h)).ToArray();
            acDocumentation.Content = NSArray.FromNSObjects(models).MutableCopy();

            var indexes = new NSMutableIndexSet();
            for (var i = 0; i < models.Length; i++)
            {
                if (selectedIDs.Contains(models[i].ID))
                {
                    indexes.Add((nuint)i);
                }
            }
            acDocumentation.SelectionIndexes = indexes;

            SetControlStates();
        }

        /// <summary>
        /// Each selected deleted page becomes a page again, with its ID, name, data and creation details, changed
        /// now by the current users (as the Linux dialog restores them); the list is reloaded in every case.
        /// </summary>
        void ResurrectHandbookPage()
        {
            var selected = CurrentHandbookPageHistories;
            if (selected == null)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.ResurrectingDocumentationPages);
            var resurrected = false;
            try
            {
                foreach (var model in selected)
                {
                    var history = handbookPageHistoriesCache.FirstOrDefault(h => h.ID == model?.ID);
                    if (history == null)
                    {
                        continue;
                    }

                    handbookSubDataSource.CreateHandbookPage(new ConnectionHandbookPage
                    {
                        Changed = true,
                        ConnectionID = history.ConnectionID,
                        CreationDate = history.CreationDate,
                        CreationLoggedUsername = history.CreationLoggedUserName,
                        CreationUsername = history.CreationUsername,
                        Data = history.Data,
                        Default = false,
                        ID = history.ConnectionHandbookPageID,
                        ModifiedDate = DateTime.UtcNow,
                        ModifiedLoggedUsername = Engine.Context.User.CurrentLoggedUserName,
                        ModifiedUsername = SecurityManager.CurrentWindowsUserName,
                        Name = history.Name,
                        SortPriority = 0
                    });
                }

                resurrected = true;
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorResurrectingTheDocumentationPages);
            }
            finally
            {
                UIManager.HideWaitProgress();
                if (resurrected)
                {
                    UIManager.ShowMessage(MsgResources.DocumentationPagesSuccessfullyResurrected);
                }

                RefreshData(false);
            }
        }
    }
}
