/*
 * Shows a modal dialog that lists stored snapshots of a connection, or the deleted entries of a
 * whole engine, and lets the user compare, delete, revert or resurrect them. The constructor
 * chosen sets the mode: the Connection overload lists that connection's history, and the engine
 * overload sets isDeleteMode and lists deleted entries. RefreshData reloads storeHistories from
 * dataSource.Log and keeps each ConnectionHistoryEntity in column 9. Most actions read their
 * targets back from the tree selection through CurrentConnectionHistories. SetControlStates runs
 * after each reload and each selection change, and it sets each button and its matching menu item
 * together. Actions that change stored connections set NeedRefresh so the caller can reload its
 * own view.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    /// <summary>
    /// Also implements ICompareHtmlHistory, so a CompareWindow given this dialog as History can
    /// step the two compared rows up or down through HasNext, GetNext, HasPrevious and GetPrevious.
    /// </summary>
    public class ConnectionViewHistoryWindow : BaseModalDialog, ICompareHtmlHistory
    {
        /// <summary>
        /// Column indexes of storeHistories, in the same order as the values appended in
        /// RefreshData; index 9 holds the entity object itself rather than display text.
        /// </summary>
        private const int HISTORIES_TV_IMAGE = 0;
        private const int HISTORIES_TV_HISTORY_TYPE = 1;
        private const int HISTORIES_TV_CONNECTION_TYPE = 2;
        private const int HISTORIES_TV_CONNECTION = 3;
        private const int HISTORIES_TV_FOLDER = 4;
        private const int HISTORIES_TV_CREATED = 5;
        private const int HISTORIES_TV_MODIFIED = 6;
        private const int HISTORIES_TV_USERNAME = 7;
        private const int HISTORIES_TV_LOGGED_USER = 8;
        private const int HISTORIES_TV_VALUE = 9;
        #pragma warning disable 0169
        #pragma warning disable 0649

        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Image imgHeader;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtConnectionType;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtLoggedOnUserName;
        [Builder.Object] private readonly Entry txtAction;
        [Builder.Object] private readonly Entry txtGroup;
        [Builder.Object] private readonly Entry txtCreatedOn;
        [Builder.Object] private readonly Entry txtModifiedOn;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView tvHistories;
        [Builder.Object] private readonly TreeModelSort sortHistories;
        [Builder.Object] private readonly ListStore storeHistories;
        [Builder.Object] private readonly Menu menuRightClick;
        [Builder.Object] private readonly MenuItem mnuCompare;
        [Builder.Object] private readonly MenuItem mnuResurrectSession;
        [Builder.Object] private readonly MenuItem mnuDelete;
        [Builder.Object] private readonly MenuItem mnuDeleteAll;
        [Builder.Object] private readonly MenuItem mnuDeleteAllFromAllVaults;
        [Builder.Object] private readonly MenuItem mnuRevert;
        [Builder.Object] private readonly Button butCompare;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butResurrectSession;
        [Builder.Object] private readonly Button butDeleteAll;
        [Builder.Object] private readonly Button butDeleteAllFromAllVaults;
        [Builder.Object] private readonly Button butRevert;
        [Builder.Object] private readonly Button butRevertCredentials;
        [Builder.Object] private readonly Button butViewCredentials;

        #pragma warning restore 0169
        #pragma warning restore 0649

        /// <summary>
        /// Set once by either public constructor and shared by every load, delete, revert and
        /// resurrect call.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;
        private readonly bool isDeleteMode;
        private readonly bool isRevertAllowed;

        /// <summary>
        /// Deleted-entries mode: Connection stays null, and RefreshData asks the log for deleted
        /// history across the given engine.
        /// </summary>
        public ConnectionViewHistoryWindow(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder())
        {
            isDeleteMode = true;
            Engine = engine;
            dataSource = Engine.DataSource;
        }

        /// <summary>
        /// History mode for one connection; the engine is resolved from the connection, and
        /// isRevertAllowed later gates the Revert button and menu item.
        /// </summary>
        public ConnectionViewHistoryWindow(Connection connection, bool isRevertAllowed = true) : this(BuilderHelper.CreateBuilder())
        {
            Connection = connection;
            Engine = EngineCurrencyManager.EngineOrDefault(connection);
            dataSource = Engine.DataSource;
            isDeleteMode = false;
            this.isRevertAllowed = isRevertAllowed;
        }

        /// <summary>
        /// Shared setup: loads the dialog from the builder, binds fields and signal handlers, and
        /// translates both the window and the context menu, which is a separate widget tree.
        /// </summary>
        private ConnectionViewHistoryWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(ConnectionViewHistoryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(menuRightClick);

            // Sort ids 5 and 6 would otherwise compare the formatted date strings; these functions
            // compare the real dates from the entity in column 9 so the order is chronological,
            // and a row without an entity counts as DateTime.MinValue, so it sorts first in
            // ascending order.
            sortHistories.SetSortFunc(5, (model, iter1, iter2) =>
            {
                var itemA = model.GetValue(iter1, 9) as ConnectionHistoryEntity;
                var itemB = model.GetValue(iter2, 9) as ConnectionHistoryEntity;

                return (itemA?.CreationDate ?? DateTime.MinValue).CompareTo(itemB?.CreationDate ?? DateTime.MinValue);
            });

            sortHistories.SetSortFunc(6, (model, iter1, iter2) =>
            {
                var itemA = model.GetValue(iter1, 9) as ConnectionHistoryEntity;
                var itemB = model.GetValue(iter2, 9) as ConnectionHistoryEntity;

                return (itemA?.ModifiedDate ?? DateTime.MinValue).CompareTo(itemB?.ModifiedDate ?? DateTime.MinValue);
            });

            // Initial order is by modification date, oldest first, which OnCompare relies on when
            // it pairs a single selected row with the row after it.
            sortHistories.SetSortColumnId(6, SortType.Ascending);
        }

        public Connection Connection { get; private set; }

        /// <summary>
        /// Set by delete, resurrect and revert paths that change stored connections; the dialog
        /// only raises the flag and never clears it.
        /// </summary>
        public bool NeedRefresh { get; private set; }

        /// <summary>
        /// First selected entity, or null when nothing is selected; single-row actions such as
        /// revert and the detail panel use this.
        /// </summary>
        private ConnectionHistoryEntity CurrentConnectionHistory
        {
            get
            {
                var entities = CurrentConnectionHistories;
                return entities.Length > 0 ? entities[0] : null;
            }
        }

        /// <summary>
        /// Builds the selected entities in the order GetSelectedRows returns them, skipping any
        /// path that no longer resolves to a row and any row without an entity in column 9; the
        /// result is empty, never null, when nothing is selected.
        /// </summary>
        private ConnectionHistoryEntity[] CurrentConnectionHistories
        {
            get
            {
                var list = new List<ConnectionHistoryEntity>();
                
                foreach (var path in tvHistories.Selection.GetSelectedRows(out var model))
                {
                    if (!model.GetIter(out var iter, path))
                    {
                        continue;
                    }

                    var entity = model.GetValue(iter, 9) as ConnectionHistoryEntity;
                    if (entity != null)
                    {
                        list.Add(entity);
                    }
                }

                return list.ToArray();
            }
        }
        
        public bool ViewDeletedMode { get; set; } = false;

        /// <summary>
        /// True only when exactly two rows are selected and both have a following row; for example,
        /// with rows 3 and 5 selected it checks that rows 4 and 6 exist. The iters are local
        /// copies, so the selection itself is not moved.
        /// </summary>
        public bool HasNext
        {
            get
            {
                var selectedPath = tvHistories.Selection.GetSelectedRows();
                if (selectedPath.Length != 2)
                {
                    return false;
                }

                if(!tvHistories.Model.GetIter(out var iter1, selectedPath[0]) || 
                      !tvHistories.Model.GetIter(out var iter2, selectedPath[1]))
                {
                    return false;
                }

                return tvHistories.Model.IterNext(ref iter1) && tvHistories.Model.IterNext(ref iter2);
            }
        }
        
        /// <summary>
        /// Mirror of HasNext: both selected rows must have a row before them, so a selection that
        /// includes row 0 returns false.
        /// </summary>
        public bool HasPrevious
        {
            get
            {
                var selectedPath = tvHistories.Selection.GetSelectedRows();
                if (selectedPath.Length != 2)
                {
                    return false;
                }

                if(!tvHistories.Model.GetIter(out var iter1, selectedPath[0]) || 
                   !tvHistories.Model.GetIter(out var iter2, selectedPath[1]))
                {
                    return false;
                }

                return tvHistories.Model.IterPrevious(ref iter1) && tvHistories.Model.IterPrevious(ref iter2);
            }
        }
        
        /// <summary>
        /// Expects exactly two selected rows, as HasNext checks. Both paths are advanced in place,
        /// so rows 3 and 5 become 4 and 6. The selection is then cleared and rebuilt, because a
        /// plain add would keep the old rows selected, and the diff is rebuilt from the new pair.
        /// </summary>
        public string GetNext()
        {
            var selectedPath = tvHistories.Selection.GetSelectedRows();
            selectedPath[1].Next();
            selectedPath[0].Next();

            tvHistories.Selection.UnselectAll();
            tvHistories.Selection.SelectPath(selectedPath[0]);
            tvHistories.Selection.SelectPath(selectedPath[1]);

            return GenerateCompareHtml();
        }
        
        /// <summary>
        /// Same as GetNext but moves both paths back one row, for example 3 and 5 become 2 and 4.
        /// </summary>
        public string GetPrevious()
        {
            var selectedPath = tvHistories.Selection.GetSelectedRows();
            selectedPath[0].Prev();
            selectedPath[1].Prev();

            tvHistories.Selection.UnselectAll();
            tvHistories.Selection.SelectPath(selectedPath[0]);
            tvHistories.Selection.SelectPath(selectedPath[1]);

            return GenerateCompareHtml();
        }

        /// <summary>
        /// Fills the detail entries from the first selected row, or blanks them all when nothing is
        /// selected. The creation date can be missing and then shows as empty text, while the
        /// modified date always has a value.
        /// </summary>
        private void LoadDataInControls()
        {
            var selected = CurrentConnectionHistory;
            if (selected == null)
            {
                txtAction.Text = string.Empty;
                txtConnectionType.Text = string.Empty;
                txtCreatedOn.Text = string.Empty;
                txtGroup.Text = string.Empty;
                txtLoggedOnUserName.Text = string.Empty;
                txtModifiedOn.Text = string.Empty;
                txtName.Text = string.Empty;
                txtUserName.Text = string.Empty;

                return;
            }

            txtAction.Text = selected.HistoryTypeDescription;
            txtConnectionType.Text = selected.GetConnectionTypeDescription();
            txtCreatedOn.Text = !selected.CreationDateLocal.HasValue ? string.Empty : selected.CreationDateLocal.Value.ToString(FormatManager.GetDateTimeFormat(false, false));
            txtGroup.Text = selected.GroupName;
            txtLoggedOnUserName.Text = selected.ModifiedLoggedUserName;
            txtModifiedOn.Text = selected.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false));
            txtName.Text = selected.NameFull;
            txtUserName.Text = selected.ModifiedUsername;
        }

        /// <summary>
        /// Reloads the whole list from the data source. When there is no data source or the log
        /// does not support version history, it returns before clearing, so the old rows stay in
        /// place.
        /// </summary>
        private void RefreshData()
        {
            try
            {
                if (dataSource == null || !dataSource.Log.IsVersionHistorySupported)
                {
                    return;
                }

                // Clearing drops the current selection, so callers that want a selected row must
                // select one again after the reload.
                storeHistories.Clear();

                // Deleted mode lists the deleted entries of the whole engine; otherwise only the
                // history of the connection passed to the constructor is listed.
                var entities = isDeleteMode ? dataSource.Log.GetHistoryDeleted(Engine) : dataSource.Log.GetHistory(Connection.ID);

                if (entities == null)
                {
                    return;
                }

                // Filtering is a case-insensitive substring match on either Name or GroupName. An
                // empty search box keeps every entry, because every string contains the empty
                // string. For example, "Web" keeps an entry named "WebServer" and one in the group
                // "Prod/Web".
                var filter = txtSearch.Text.ToLowerInvariant();

                foreach (var model in entities.Where(e => e.Name.ToLowerInvariant().Contains(filter) || e.GroupName.ToLowerInvariant().Contains(filter)))
                {
                    // Values are appended in column-index order; the dates are stored as formatted
                    // text for display, and the entity goes last so the sort functions and the
                    // selection can use it.
                    storeHistories.AppendValues(
                        GetImage(model),
                        model.HistoryTypeDescription,
                        model.GetConnectionTypeDescription(),
                        model.NameFull,
                        model.GroupName,
                        model.CreationDateLocal?.ToString(FormatManager.GetDateTimeFormat(false, false)) ?? string.Empty,
                        model.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false)),
                        model.ModifiedUsername,
                        model.ModifiedLoggedUserName,
                        model
                    );
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
            finally
            {
                SetControlStates();
            }
        }

        /// <summary>
        /// Each button and its context-menu item are set in one chained assignment, so the two
        /// always share the same visibility and sensitivity.
        /// </summary>
        private void SetControlStates()
        {
            // Column 1 (history type) is shown only in history mode, and column 5 (creation date)
            // only in deleted mode.
            tvHistories.Columns[1].Visible = !isDeleteMode;
            tvHistories.Columns[5].Visible = isDeleteMode;
            butCompare.Visible = mnuCompare.Visible = !isDeleteMode;
            // Compare is enabled with one or two selected rows; with one row, OnCompare adds the
            // following row itself.
            butCompare.Sensitive = (mnuCompare.Sensitive = tvHistories.Selection.CountSelectedRows() >= 1 && tvHistories.Selection.CountSelectedRows() <= 2);

            butResurrectSession.Visible = mnuResurrectSession.Visible = isDeleteMode;

            // This flag also requires an active subscription, so an expired subscription hides the
            // Delete and Delete All controls below, and does not merely disable them.
            var isHistoryEntriesResurrectionSupported = dataSource.Log.IsVersionHistoryDeleteSupported && !RegistrationManager.SubscriptionExpired;
            // Resurrect is enabled when at least one selected entry has a connection type other
            // than 92; OnResurrect also skips type 92 entries on its standard path.
            bool notSshConnected = CurrentConnectionHistories.Any(c => c.ConnectionType != 92) && !RegistrationManager.SubscriptionExpired;
            butResurrectSession.Sensitive = mnuResurrectSession.Sensitive = notSshConnected;

            butDelete.Sensitive = (mnuDelete.Sensitive = tvHistories.Selection.CountSelectedRows() > 0 && !RegistrationManager.SubscriptionExpired);
            // Delete All needs at least one row in the store, which is the filtered list currently
            // shown.
            butDeleteAll.Sensitive = (mnuDeleteAll.Sensitive = storeHistories.GetIterFirst(out _) &&  !RegistrationManager.SubscriptionExpired);
            butDeleteAllFromAllVaults.Sensitive = (mnuDeleteAllFromAllVaults.Sensitive =  !RegistrationManager.SubscriptionExpired);

            // Revert acts on a single snapshot, so its controls are enabled only when exactly one
            // row is selected.
            var selected = tvHistories.Selection.CountSelectedRows() == 1 && !RegistrationManager.SubscriptionExpired;
            // The CanEdit task is awaited synchronously with Result, so this blocks the UI thread
            // until the security check completes.
            var isReadOnly = Engine.Security.CanEdit(Connection).Result;

            butRevert.Visible = mnuRevert.Visible = (isRevertAllowed && isReadOnly && !isDeleteMode);
            butRevert.Sensitive = (mnuRevert.Sensitive = isRevertAllowed && isReadOnly && selected);

            butDelete.Visible = (mnuDelete.Visible = dataSource.Engine.IsAdminOrVaultOwner && isHistoryEntriesResurrectionSupported);
            butDeleteAll.Visible = (mnuDeleteAll.Visible = dataSource.Engine.IsAdminOrVaultOwner && isHistoryEntriesResurrectionSupported);
            // Deleting from all vaults is shown only to administrators in deleted mode, when the
            // log supports deletion, the repository is supported and the data source is not in
            // user vault mode.
            butDeleteAllFromAllVaults.Visible = (mnuDeleteAllFromAllVaults.Visible = (dataSource.Engine.Context.IsAdministrator && isHistoryEntriesResurrectionSupported) && RepositoryManager.IsSupported(null) && !dataSource.UserVaultMode && isDeleteMode);

            if (isDeleteMode)
            {
                lblTitle.Text = UIResources.mnuViewDeleted;
            }
            else
            {
                lblTitle.Text = UIResources.mnuViewConnectionHistory;
            }

            // The credential buttons depend on ViewDeletedMode, not isDeleteMode, and are shown
            // only on a development computer.
            butRevertCredentials.Visible = !ViewDeletedMode && SystemService.IsDevelopmentComputer;
            butViewCredentials.Visible = !ViewDeletedMode && SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// In history mode every row uses the icon of the current connection, trying its SVG name
        /// first and then its custom image. In deleted mode, or when neither is set, each row uses
        /// the SVG of its own entity.
        /// </summary>
        private Pixbuf GetImage(ConnectionHistoryEntity entity)
        {
            if (!isDeleteMode && Connection != null)
            {
                if (!string.IsNullOrEmpty(Connection.GetSvgName()))
                {
                    return (Pixbuf)ImageResources.GetSvgSmallImage(Connection.GetSvgName(),Connection.GetImagePaletteType());
                }
                
                if (Connection.HasImage)
                {
                    return (Pixbuf)ImageManager.GetSmallImage(Connection);
                }
            }
            
            return ImageResources.GetSvgSmallImage(entity.GetSvgName(),entity.GetImagePaletteType()).ToPixbuf();
        }

        /// <summary>
        /// Loads the full connection snapshot behind the first selected row, and returns null when
        /// no row is selected or the log returns no snapshot. The modified date is added to the
        /// name of the loaded copy, so "Server1" becomes "Server1 - " followed by the formatted
        /// date, which keeps it apart from the live entry.
        /// </summary>
        private Connection GetConnectionFromCurrentHistory()
        {
            var node = CurrentConnectionHistory;

            if (node == null)
            {
                return null;
            }

            var entity = dataSource.Log.GetConnectionFromHistory(node.ConnectionID, node.ID, node.Uuid);

            if (entity == null)
            {
                return null;
            }

            entity.Name = $"{entity.Name} - {node.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";

            return entity;
        }

        /// <summary>
        /// Gives a display name for a group, used in the revert prompt. A non-empty group is
        /// returned unchanged. An empty group stands for the root: it becomes the bracketed root
        /// label, or the root connection's name followed by that label when the root has its own
        /// name that differs from the bare label.
        /// </summary>
        private string GetGroupName(string group)
        {
            if (!string.IsNullOrEmpty(group))
            {
                return group;
            }

            return RootConnectionManager.HasRootConnection && !string.IsNullOrEmpty(RootConnectionManager.RootConnection.Name) && RootConnectionManager.RootConnection.Name != $"[{UIResources.lblRoot}]" ? $"{RootConnectionManager.RootConnection.Name} [{UIResources.lblRoot}]" : $"[{UIResources.lblRoot}]";
        }

        /// <summary>
        /// Expects two selected rows. They are ordered by ModifiedDate, so the older snapshot is
        /// always the left side of the diff whatever the selection order. Each snapshot is
        /// serialized to text, and the two texts are diffed into HTML using the embedded template.
        /// </summary>
        private string GenerateCompareHtml()
        {
            var historySelected = CurrentConnectionHistories.OrderBy(h => h.ModifiedDate).ToList();
            var history1 = historySelected[0];

            if (history1 == null)
            {
                return null;
            }

            var history2 = historySelected[1];

            if (history2 == null)
            {
                return null;
            }

            var connection1Xml = SerializationManager.SaveObjectToString(dataSource.Log.GetConnectionFromHistory(history1.ConnectionID, history1.ID, history1.Uuid)); 

            var connection2Xml = SerializationManager.SaveObjectToString(dataSource.Log.GetConnectionFromHistory(history2.ConnectionID, history2.ID, history2.Uuid));

            // A type 92 entry with no name is captioned with the bracketed root label so its diff
            // side is not blank.
            var name1 = string.IsNullOrEmpty(history1.Name) && history1.ConnectionType == 92 ? $"[{UIResources.lblRoot}]" : history1.Name;

            var name2 = string.IsNullOrEmpty(history2.Name) && history2.ConnectionType == 92 ? $"[{UIResources.lblRoot}]" : history2.Name;

            var diffCaption1 = $"{name1} - {history1.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";
            var diffCaption2 =  $"{name2} - {history2.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";

            return DiffPlexHelper.GenerateDiffHtml(diffCaption1, connection1Xml, diffCaption2, connection2Xml, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm"));
        }

        #region UIEvents

        /// <summary>
        /// Data is loaded only when the dialog is shown, so ViewDeletedMode set after construction
        /// still affects the header icon and the credential buttons.
        /// </summary>
        private void OnShown(object sender, EventArgs args)
        {
            RefreshData();

            if (ViewDeletedMode)
            {
                imgHeader.Pixbuf = (Pixbuf) ImageResources.RibbonTrashLarge;
            }
        }

        /// <summary>
        /// Activating a row, for example by double-click or Enter, runs the same compare as the
        /// Compare button.
        /// </summary>
        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            OnCompare(sender, args);
        }

        /// <summary>
        /// Any selection change refreshes both the detail entries and the enabled state of the
        /// actions.
        /// </summary>
        private void OnRowChanged(object sender, EventArgs args)
        {
            LoadDataInControls();
            SetControlStates();
        }

        /// <summary>
        /// Each search change reloads from the data source rather than filtering the rows already
        /// loaded.
        /// </summary>
        private void OnSearch(object sender, EventArgs args)
        {
            RefreshData();
        }

        /// <summary>
        /// With one row selected, the next row in the current sort order is added, so the default
        /// ascending order compares a snapshot with the one saved after it. If the selected row is
        /// the last one, nothing is added and the method returns because fewer than two rows are
        /// selected.
        /// </summary>
        private void OnCompare(object sender, EventArgs args)
        {
            if (tvHistories.Selection.CountSelectedRows() == 1)
            {
                if (tvHistories.Model.GetIter(out var iter, tvHistories.Selection.GetSelectedRows()[0]))
                {
                    if (tvHistories.Model.IterNext(ref iter))
                    {
                        tvHistories.Selection.SelectIter(iter);
                    }
                }
            }

            // Deleted mode never compares, which also covers row activation, since the Compare
            // controls are hidden there but rows can still be activated.
            if (isDeleteMode || tvHistories.Selection.CountSelectedRows() != 2)
            {
                return;
            }

            var htmlData = GenerateCompareHtml();
            if (string.IsNullOrEmpty(htmlData))
            {
                return;
            }

            // The compare window runs modally with this dialog as its History, so its next and
            // previous stepping moves the selection here; it is disposed once Run returns.
            CompareWindow form = new CompareWindow(htmlData) { History = this};
            form.Run();
            form.Dispose();
        }

        /// <summary>
        /// Deletes the selected entries after a confirmation that shows their count and the
        /// lower-cased dialog title.
        /// </summary>
        private void OnDelete(object sender, EventArgs args)
        {
            var entities = CurrentConnectionHistories;

            if (entities.Length == 0)
            {
                return;
            }

            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, entities.Length, lblTitle.Text.ToLower()), false))
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Deleting);

            try
            {
                // Each entry is deleted with its own call. The legacy methods take only IDs. In
                // deleted mode the newer method removes the entry's history by connection ID,
                // limited to the current data source in user vault mode and across all sources
                // otherwise. In history mode it removes one snapshot of Connection identified by
                // its ID and Uuid.
                entities.ForEach(h =>
                {
                    if (dataSource.Log.UseLegacyDeleteHistoryMethods)
                    {
                        if (isDeleteMode)
                        {
                            dataSource.Log.EntriesDeleteHistoryLegacy(h.ConnectionID);
                        }
                        else
                        {
                            dataSource.Log.DeleteHistoryLegacy(h.ConnectionID, h.ID, h.Uuid);
                        }
                    }
                    else
                    {
                        if (isDeleteMode)
                        {
                            dataSource.Log.DeleteHistory(dataSource.Engine, new DeleteHistoryFilter()
                            {
                                Scope = dataSource.UserVaultMode ? DeleteHistoryScope.CurrentDataSource : DeleteHistoryScope.All,
                                ConnectionID = h.ConnectionID
                            });
                        }
                        else
                        {
                            dataSource.Log.DeleteHistory(dataSource.Engine, new DeleteHistoryFilter()
                            {
                                Scope = DeleteHistoryScope.ConnectionHistory,
                                ConnectionID = Connection.ID,
                                HistoryID = h.ID,
                                HistoryUuid = h.Uuid
                            });
                        }
                    }
                });

                // After the reload the first row is selected, so the detail panel and control
                // states have a row to show; an empty list leaves nothing selected.
                RefreshData();

                if (tvHistories.Model.GetIterFirst(out var first))
                {
                    tvHistories.Selection.SelectIter(first);
                }
            }
            finally
            {
                // The wait indicator is hidden even when a delete call throws; the exception
                // itself is not caught here.
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// The wait indicator is shown before the try block, so the early return on an empty
        /// selection still hides it in the finally block.
        /// </summary>
        private void OnResurrect(object sender, EventArgs args)
        {
            UIManager.ShowWaitProgress(MsgResources.Processing);

            try
            {
                var entities = CurrentConnectionHistories;

                if (entities.Length == 0)
                {
                    return;
                }

                // A log with its own resurrect method returns the number of entries it restored,
                // and the rest are reported as failed: for example, 5 selected with 3 restored
                // reports 3 restored and 2 failed.
                if (dataSource.Log.IsCustomResurrectSupported)
                {
                    var success = dataSource.Log.ResurrectEntries(entities);
                    UIManager.ShowMessage(string.Format(MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, success, entities.Length - success));
                    RefreshData();
                    NeedRefresh = true;
                    return;
                }

                // The standard path skips type 92 entries and drops snapshots the log cannot
                // return, then exports the rest with resurrection parameters and imports them back
                // as new entries.
                var currentConnections = entities.Where(c => c.ConnectionType != 92).Select(c => dataSource.Log.GetConnectionFromHistory(c.ConnectionID, c.ID, c.Uuid)).FilterOutNull().ToArray();

                try
                {
                    var connectionExportParameters = RDMExport.GetResurrectionParameters(currentConnections);

                    var result = Kernel.ImportExportService.ImportFromRDMFile(null, connectionExportParameters, false, ImportParameter.GetResurrectionParameters());

                    // When the import returns nothing or adds nothing, the method returns
                    // silently, with no message, no reload and no NeedRefresh.
                    if (result == null)
                    {
                        return;
                    }

                    if (result.Added.IsNullOrEmpty())
                    {
                        return;
                    }

                    if (dataSource.Attachment.IsSupported)
                    {
                        // Attachments are told the IDs of all snapshots that were sent to the
                        // import, not only of those that were added.
                        dataSource.Attachment.DoAfterSessionResurrected(currentConnections.Select(c => c.ID).ToArray());
                    }

                    // Failures are counted against every selected entry, so skipped type 92
                    // entries are also reported as failed: 4 selected, 1 of type 92 and 3 added
                    // reports 3 and 1.
                    UIManager.ShowMessage(string.Format(MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, result.Added.Length, entities.Length - result.Added.Length));
                    RefreshData();
                    NeedRefresh = true;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                    UIManager.ShowErrorMessage(MsgResources.UnableToResurrectTheSession, null);
                    RefreshData();
                    NeedRefresh = true;
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Selects every row currently shown, which is only the search-filtered set, and then goes
        /// through OnDelete with its usual confirmation.
        /// </summary>
        private void OnDeleteAll(object sender, EventArgs args)
        {
            tvHistories.Selection.SelectAll();
            OnDelete(sender, args);
        }

        /// <summary>
        /// Unlike OnDelete, this ignores the selection and deletes by scope after a confirmation.
        /// </summary>
        private void OnDeleteAllFromAllVaults(object sender, EventArgs args)
        {
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteAllX, lblTitle.Text.ToLower()), false))
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Deleting);

            try
            {
                // The legacy methods are called without an entry ID: all deleted entries in
                // deleted mode, or all history of Connection in history mode. The newer method
                // runs only in deleted mode, with the AllVaults scope; in history mode it deletes
                // nothing and the list is simply reloaded.
                if (dataSource.Log.UseLegacyDeleteHistoryMethods)
                {
                    if (isDeleteMode)
                    {
                        dataSource.Log.EntriesDeleteHistoryLegacy();
                    }
                    else
                    {
                        dataSource.Log.DeleteHistoryLegacy(Connection.ID);
                    }
                }
                else if (isDeleteMode)
                {
                    dataSource.Log.DeleteHistory(dataSource.Engine, new DeleteHistoryFilter(DeleteHistoryScope.AllVaults));
                }

                RefreshData();

                if (tvHistories.Model.GetIterFirst(out var first))
                {
                    tvHistories.Selection.SelectIter(first);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Replaces the live connection with the first selected snapshot. The wait indicator is
        /// hidden in the finally block on every path, and the error message after it is reached
        /// only when the standard revert throws.
        /// </summary>
        private void OnRevert(object sender, EventArgs args)
        {
            var node = CurrentConnectionHistory;
            if (node == null)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Processing);

            try
            {
                // When there is no data source, the current UI engine's log is used, but only for
                // the custom revert path; the standard path below needs dataSource and returns
                // without it.
                var bdsl = (dataSource ?? EngineCurrencyManager.CurrentUIEngine.DataSource).Log;

                if (bdsl.IsCustomRevertSupported)
                {
                    bdsl.RevertEntry(node);
                    RefreshData();
                    NeedRefresh = true;
                    return;
                }

                if (dataSource == null)
                {
                    return;
                }

                var connection = dataSource.Log.GetConnectionFromHistory(node.ConnectionID, node.ID, node.Uuid);

                try
                {
                    // An embedded document snapshot needs its stored attachment content, loaded by
                    // the entry's AttachmentHistoryID, so the reverted document is saved with its
                    // data.
                    if (dataSource.AttachmentHistorySupported && ConnectionDefinitionManager.IsDocumentType(connection) && (connection.Document.DocumentDataMode == DocumentDataMode.Embedded))
                    {
                        var doc = dataSource.Attachment.GetDocument(node.AttachmentHistoryID);

                        connection.EmbeddedDataInfo = new global::RemoteDesktopManager.AddOn.EmbeddedDataInfo(doc, string.Empty);
                    }

                    // When the snapshot lives in another group than the live connection, the user
                    // chooses between the two group names: button 0 keeps the current group, -1
                    // cancels the revert, and any other button keeps the snapshot's group.
                    if (connection.Group != Connection.Group)
                    {
                        var (checkboxEnabled, buttonID) = UIManager.ShowGenericCommandLinkPrompt(ImageResources.RibbonRevertLarge, MsgResources.PleaseAdviseAdminIfNotValid, GetGroupName(Connection.Group), GetGroupName(connection.Group));

                        switch (buttonID)
                        {
                            case 0:
                                connection.Group = Connection.Group;
                                break;
                            case -1:
                                return;
                        }
                    }
                    
                    // The snapshot takes the live connection's password history, and then its own
                    // password is added to it, so reverting does not lose newer history entries.
                    connection.MetaInformation.PasswordHistory = Connection.MetaInformation.PasswordHistory;
                    connection.MetaInformation.SavePasswordHistory(connection.HostPassword, true, SecurityManager.CurrentWindowsUserName, Engine.Context.User.CurrentLoggedUserName);

                    ConnectionManager.SaveConnection(dataSource, connection, null);

                    // Connection now refers to the reverted object, so later reverts compare
                    // groups against it.
                    Connection = connection;

                    UIManager.ShowMessage(MsgResources.TheSessionHasBeenReverted);

                    RefreshData();
                    NeedRefresh = true;
                    return;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            // Reached only after an exception in the standard revert path, because every
            // successful or cancelled path returns earlier.
            UIManager.ShowErrorMessage(MsgResources.UnableToResurrectTheSession, null);
        }

        /// <summary>
        /// Copies only the user name, domain and password from the selected snapshot into the live
        /// connection, leaving every other setting as it is. The live connection is refreshed first
        /// so unrelated changes saved elsewhere are not overwritten, and after saving Connection is
        /// looked up again from the engine by its ID.
        /// </summary>
        private void OnRevertCredentials(object sender, EventArgs args)
        {
            var selected = GetConnectionFromCurrentHistory();

            if (selected == null)
            {
                return;
            }

            var currentConnection = ActionManager.DoRefreshBeforeEditEntry(null, Connection, true);

            if (currentConnection == null)
            {
                return;
            }

            currentConnection.HostUserName = selected.HostUserName;
            currentConnection.HostDomain = selected.HostDomain;
            currentConnection.HostPassword = selected.HostPassword;

            ConnectionManager.SaveConnection(dataSource, currentConnection, null);

            UIManager.ShowMessage(MsgResources.TheCredentialsBeenReverted);
            RefreshData();
            Connection = dataSource.Engine.FindConnection(Connection.ID);
        }

        /// <summary>
        /// Shows the password stored in the selected snapshot, which may differ from the live
        /// connection's password.
        /// </summary>
        private void OnViewCredentials(object sender, EventArgs args)
        {
            var selected = GetConnectionFromCurrentHistory();

            if (selected == null)
            {
                return;
            }

            ActionManager.ViewPassword(selected, dataSource.Engine);
        }

        /// <summary>
        /// Only the right mouse button, button 3, opens the context menu, and only when at least
        /// one row is selected, so the menu's actions always have a target.
        /// </summary>
        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 3)
            {
                return;
            }

            if (CurrentConnectionHistories.IsEmpty())
            {
                return;
            }

            menuRightClick.Popup();
        }

        #endregion UIEvents
    }
}
