/*
 * Modal dialog that lists the deleted documentation pages of one connection from the handbook data
 * source's history. The user can restore those pages or purge their history records. RefreshData
 * reloads the list store from the data source and keeps only history type "D". A filter model over
 * the store hides rows that don't match the search text. SetControlStates recomputes the detail
 * fields and which buttons and menu items are enabled from the current tree selection. Restored
 * pages gather in the public ResurrectedPages list, which the caller can read after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class DeletedHandbookHistoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 0 of storeHistory holds the ConnectionHandbookPageHistory object itself; the
        /// other columns hold display strings.
        /// </summary>
        private const int HANDBOOK_HISTORY_ENTITY = 0;

        public DeletedHandbookHistoryWindow(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private DeletedHandbookHistoryWindow(Connection connection, Builder builder)
            : base(EngineCurrencyManager.EngineOrDefault(connection), builder.GetRawOwnedObject(nameof(DeletedHandbookHistoryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuRightClick);
            this.imgTitle.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Documentation, ImagePaletteType.Blue, ImageEffect.None);

            //initialize fields
            this.connection = connection;
            this.currentHandbookSubDataSource = ConnectionManager.DataSource.Handbook;
            this.handbookPageHistoriesCache = new List<ConnectionHandbookPageHistory>();

            // With no connection, an error is shown and the dialog responds Accept and hides
            // before the filter is set or any data is loaded.
            if (this.connection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.NoValidConnectionFound);
                this.Respond(ResponseType.Accept);
                this.Hide();
                return;
            }

            // A row stays visible when its name, display name, either modified user name or
            // history description contains the search text, all compared in lowercase. For
            // example, searching "Ad" matches a ModifiedUsername of "admin". An empty search
            // matches every row, and rows whose column 0 isn't a history entity are hidden.
            this.storeFilter.VisibleFunc = new TreeModelFilterVisibleFunc((model, iter) =>
            {
                string searchText = this.txtSearch.Text.ToLowerInvariant();
                if (!(model.GetValue(iter, HANDBOOK_HISTORY_ENTITY) is ConnectionHandbookPageHistory entity))
                {
                    return false;
                }
                return
                    entity.Name.ToLowerInvariant().Contains(searchText) ||
                    entity.DisplayName.ToLowerInvariant().Contains(searchText) ||
                    entity.ModifiedUsername.ToLowerInvariant().Contains(searchText) ||
                    entity.ModifiedLoggedUsername.ToLowerInvariant().Contains(searchText) ||
                    entity.HistoryTypeDescription.ToLowerInvariant().Contains(searchText);
            }
            );

            // RefreshData selects the first row before SetControlStates reads the selection to
            // fill the details.
            this.RefreshData();
            this.SetControlStates();
        }

        private Guid CurrentConnectionID => this.connection.ID;
        /// <summary>
        /// Collects column 0 of each selected row from the model the selection reports; the list is
        /// rebuilt on every read and is never null, though it can be empty.
        /// </summary>
        private IEnumerable<ConnectionHandbookPageHistory> CurrentHandbookPageHistories
        {
            get
            {
                List<ConnectionHandbookPageHistory> histories = new List<ConnectionHandbookPageHistory>();
                foreach (TreePath path in this.tvHistory.Selection.GetSelectedRows(out var model))
                {
                    if (model.GetIter(out var treeIter, path))
                    {
                        histories.Add(model.GetValue(treeIter, HANDBOOK_HISTORY_ENTITY) as ConnectionHandbookPageHistory);
                    }
                }
                return histories;
            }
        }

        private void OnButCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            this.DeleteHandbookHistory(false);
        }

        private void OnDeleteAll(object sender, EventArgs args)
        {
            this.DeleteHandbookHistory(true);
        }

        /// <summary>
        /// Each selected history becomes a new ConnectionHandbookPage that keeps the original page
        /// ID, creation info, name and data. The page is marked changed and non-default, stamped
        /// with the current UTC time and user names, and then created through the handbook data
        /// source.
        /// </summary>
        private void OnResurrect(object sender, EventArgs args)
        {
            UIManager.ShowWaitProgress(MsgResources.ResurrectingDocumentationPages);
            bool response = false;
            try
            {
                foreach (var history in this.CurrentHandbookPageHistories)
                {
                    var page = new ConnectionHandbookPage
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
                    };

                    this.currentHandbookSubDataSource.CreateHandbookPage(page);

                    // A page is added here only after its create call returns, so a failure midway
                    // keeps the pages already created in the list; the loop does not roll them
                    // back.
                    this.ResurrectedPages.Add(page);
                }
                // The flag becomes true only when every selected page was created; the finally
                // block then reports success and always reloads the list.
                response = true;
            }
            catch (Exception exception)
            {
                response = false;
                LogManager.LogDebug(exception.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorResurrectingTheDocumentationPages);
            }
            finally
            {
                UIManager.HideWaitProgress();               
                if (response)
                {
                    UIManager.ShowMessage(MsgResources.DocumentationPagesSuccessfullyResurrected);
                }

                this.RefreshData();
            }
        }

        private bool DeleteAllHandbookHistories()
        {
            // The count in the prompt is the number of rows in the unfiltered store, so with 5
            // deleted pages and a search narrowing the view to 2, it still says 5.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, this.storeHistory.IterNChildren(), this.lblTitle.Text.ToLower()), false))
            {
                return false;
            }

            var allHistories = new List<ConnectionHandbookPageHistory>();

            // Returning false from the Foreach callback continues the walk, so every row is
            // collected, including rows the search hides.
            this.storeHistory.Foreach((model, path, iter) =>
            {
                allHistories.Add(model.GetValue(iter, HANDBOOK_HISTORY_ENTITY) as ConnectionHandbookPageHistory);
                return false;
            });

            if (allHistories.Count == 0)
            {
                return false;
            }

            UIManager.ShowWaitProgress(MsgResources.Deleting);


            try
            {
                allHistories.ForEach(h =>
                {
                    // Entries without a page ID are skipped. A page ID that isn't a valid Guid
                    // string makes new Guid throw, and DeleteHandbookHistory catches and reports
                    // that.
                    if (h != null && !string.IsNullOrEmpty(h.ConnectionHandbookPageID))
                    {
                        this.currentHandbookSubDataSource.DeleteAllHandbookPageHistories(this.CurrentConnectionID, new Guid(h.ConnectionHandbookPageID));
                    }
                });

                this.RefreshData();
                return true;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Both delete paths run inside one try block, so a data source exception is logged at
        /// debug level and reported as an error message, and the flag stays false. A declined
        /// confirmation or an empty selection returns false as well and shows neither message. The
        /// list is reloaded in every case.
        /// </summary>
        private void DeleteHandbookHistory(bool deleteAll = false)
        {
            UIManager.ShowWaitProgress(MsgResources.DeletingDocumentationPageHistory);
            bool response = false;
            try
            {
                if (deleteAll)
                {
                    response = this.DeleteAllHandbookHistories();
                }
                else
                {
                    response = this.DeleteSelectedHandbookPage();
                }
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorDeletingTheDocumentationPageHistory);
            }
            finally
            {
                UIManager.HideWaitProgress();
                if (response)
                {
                    UIManager.ShowMessage(MsgResources.DocumentationPageHistorySuccessfullyDeleted);
                }

                this.RefreshData();
            }
        }

        private bool DeleteSelectedHandbookPage()
        {
            // With nothing selected this returns false, so no success message appears.
            if ((this.CurrentHandbookPageHistories == null) || this.CurrentHandbookPageHistories.Count() < 1)
            {
                return false;
            }

            // For each selected entry, every history record of that page for this connection is
            // deleted, not only the selected record.
            foreach (var h in this.CurrentHandbookPageHistories)
            {
                if (h != null && !string.IsNullOrEmpty(h.ConnectionHandbookPageID))
                {
                    this.currentHandbookSubDataSource.DeleteAllHandbookPageHistories(this.CurrentConnectionID, new Guid(h.ConnectionHandbookPageID));
                }
            }
            return true;
        }

        #region event handling    

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Only mouse button 3, the secondary button, opens the context menu.
            if (args.Event.Button != 3) return;
            this.mnuRightClick.Popup();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion

        #region methods

        /// <summary>
        /// Public list filled by OnResurrect; entries build up across repeated resurrect actions
        /// while the dialog is open.
        /// </summary>
        public List<ConnectionHandbookPage> ResurrectedPages = new List<ConnectionHandbookPage>();

        private void RefreshData()
        {
            this.storeHistory.Clear();

            // The null-conditional leaves the cache null when the data source returns null. The
            // store has already been cleared, so the list then shows empty and the controls are
            // updated before returning.
            this.handbookPageHistoriesCache = this.currentHandbookSubDataSource.GetHandbookPagesHistory(this.connection)?.Where(d => d.HistoryType == "D").ToList();

            if (this.handbookPageHistoriesCache == null)
            {
                this.SetControlStates();
                return;
            }

            foreach (var history in this.handbookPageHistoriesCache)
            {
                // Values are appended in the store's column order: the entity, then its display
                // name, type label, modified user name and logged user name.
                this.storeHistory.AppendValues(
                    history,
                    history.DisplayName,
                    this.HistoryTypeValueToLabel(history.HistoryType),
                    history.ModifiedUsername,
                    history.ModifiedLoggedUsername
                    );
            }

            // Refilter applies the current search text to the new rows, and then the first row of
            // the view's model, if any, is selected.
            this.storeFilter.Refilter();
            if (this.tvHistory.Model.GetIterFirst(out var iter))
            {
                this.tvHistory.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Maps single-letter history codes to labels regardless of case, so "D" gives lblDelete;
        /// any other code gives an empty label.
        /// </summary>
        private string HistoryTypeValueToLabel(string entityHistoryType)
        {
            switch (entityHistoryType.ToLower())
            {
                case "u":
                    return UIResources.lblUpdate;
                case "i":
                    return UIResources.lblInsert;
                case "d":
                    return UIResources.lblDelete;
                case "r":
                    return UIResources.lblResurrect;
                default:
                    return string.Empty;
            }
        }

        private void SetControlStates()
        {
            ConnectionHandbookPageHistory[] pageHistories = this.CurrentHandbookPageHistories?.ToArray();
            // Resurrect is enabled by role alone, even with nothing selected.
            this.butResurrect.Sensitive = this.mnuResurrect.Sensitive = Engine.IsAdminOrVaultOwner;
            // Delete needs at least one selected row and DeleteAll at least one row in the store,
            // and both also need admin or vault owner rights.
            this.butDelete.Sensitive = this.mnuDelete.Sensitive = pageHistories != null && pageHistories.Length > 0 && Engine.IsAdminOrVaultOwner;
            this.butDeleteAll.Sensitive = this.mnuDeleteAll.Sensitive = this.storeHistory.IterNChildren() > 0 && Engine.IsAdminOrVaultOwner;

            if ((pageHistories == null) || pageHistories.IsEmpty())
            {
                this.txtFileName.Text = string.Empty;
                this.txtUserName.Text = string.Empty;
                this.txtLoggedOnUserName.Text = string.Empty;
                this.txtAction.Text = string.Empty;
                this.txtCreatedOn.Text = string.Empty;
                this.txtModifiedOn.Text = string.Empty;
                return;
            }

            // With several rows selected, the details show the first one in the selection order.
            this.txtFileName.Text = pageHistories[0].Name;
            this.txtUserName.Text = pageHistories[0].ModifiedUsername;
            this.txtLoggedOnUserName.Text = pageHistories[0].ModifiedLoggedUsername;
            this.txtAction.Text = pageHistories[0].HistoryTypeDescription;
            // Both dates are converted to local time and formatted with the application's
            // date-time format.
            this.txtModifiedOn.Text = pageHistories[0].ModifiedDate.ToLocalTime().ToString(FormatManager.GetDateTimeFormat(false, false));
            this.txtCreatedOn.Text = pageHistories[0].CreationDate.ToLocalTime().ToString(FormatManager.GetDateTimeFormat(false, false));
        }

        #endregion

        #region control ownerships

        [Builder.Object] private readonly Button butResurrect = default;
        [Builder.Object] private readonly Button butDelete = default;
        [Builder.Object] private readonly Button butDeleteAll = default;
        [Builder.Object] private readonly Entry txtFileName = default;
        [Builder.Object] private readonly Entry txtUserName = default;
        [Builder.Object] private readonly Entry txtLoggedOnUserName = default;
        [Builder.Object] private readonly Entry txtAction = default;
        [Builder.Object] private readonly Entry txtCreatedOn = default;
        [Builder.Object] private readonly Entry txtModifiedOn = default;
        [Builder.Object] private readonly Image imgTitle = default;
        [Builder.Object] private readonly Label lblTitle = default;
        [Builder.Object] private readonly ListStore storeHistory = default;
        [Builder.Object] private readonly Menu mnuRightClick = default;
        [Builder.Object] private readonly MenuItem mnuCompare = default;
        [Builder.Object] private readonly MenuItem mnuResurrect = default;
        [Builder.Object] private readonly MenuItem mnuRevert = default;
        [Builder.Object] private readonly MenuItem mnuDelete = default;
        [Builder.Object] private readonly MenuItem mnuDeleteAll = default;
        [Builder.Object] private readonly SearchEntry txtSearch = default;
        [Builder.Object] private readonly TreeModelFilter storeFilter = default;
        [Builder.Object] private readonly TreeView tvHistory = default;

        #endregion       

        #region fields

        private readonly Connection connection;
        private readonly HandbookSubDataSource currentHandbookSubDataSource;
        /// <summary>
        /// Holds the list last loaded by RefreshData, already restricted to deleted entries; it is
        /// null when the data source returned null.
        /// </summary>
        private List<ConnectionHandbookPageHistory> handbookPageHistoriesCache;

        #endregion

        /// <summary>
        /// Every change to the search text re-runs the visible function on every row.
        /// </summary>
        private void OnTxtSearchChanged(object sender, EventArgs args)
        {
            this.storeFilter.Refilter();
        }
    }
}
