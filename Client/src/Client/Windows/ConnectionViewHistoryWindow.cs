/*
 * Shows a modal GTK dialog listing version-history records from the engine's data source, either
 * for one connection or, in delete mode, for deleted entries. Each ListStore row holds display
 * strings plus the ConnectionHistoryEntity in its last column. Selection-driven properties read
 * that entity back to fill the detail fields, set button states and feed the actions. Comparing
 * two rows rebuilds both records as connections, serializes them into diff HTML and opens a
 * CompareWindow, which calls back through ICompareHtmlHistory to move both selected rows together.
 * Delete, resurrect and revert call the data source log and reload the list through RefreshData,
 * and resurrect and revert also set NeedRefresh for the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO.Compression;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Gdk;

using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Tools;
using Daldevel.RemoteDesktopManager.Business.Accounting;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using Utils = Daldevel.Utils;

namespace Client.Windows {
    /// <summary>
    /// The two public constructors choose the mode: the engine-only one opens deleted-entry
    /// history, and the connection one opens one connection's history, with revert allowed by
    /// default. Both chain to the private constructor that binds the widgets first.
    /// </summary>
    public class ConnectionViewHistoryWindow : BaseModalDialog, ICompareHtmlHistory {
        /// <summary>
        /// Fields marked Builder.Object are filled by builder.Autoconnect in the private
        /// constructor and stay null before it runs.
        /// </summary>
        [Builder.Object] private Label lblTitle = null;
        [Builder.Object] private Image imgHeader = null;
        [Builder.Object] private Entry txtName = null;
        [Builder.Object] private Entry txtConnectionType = null;
        [Builder.Object] private Entry txtUserName = null;
        [Builder.Object] private Entry txtLoggedOnUserName = null;
        [Builder.Object] private Entry txtAction = null;
        [Builder.Object] private Entry txtGroup = null;
        [Builder.Object] private Entry txtCreatedOn = null;
        [Builder.Object] private Entry txtModifiedOn = null;
        [Builder.Object] private SearchEntry txtSearch = null;
        [Builder.Object] private TreeView tvHistories = null;
        [Builder.Object] private TreeModelSort sortHistories = null;
        [Builder.Object] private ListStore storeHistories = null;
        [Builder.Object] private Menu menuRightClick = null;
        [Builder.Object] private MenuItem mnuCompare = null;
        [Builder.Object] private MenuItem mnuResurrectSession = null;
        [Builder.Object] private MenuItem mnuDelete = null;
        [Builder.Object] private MenuItem mnuDeleteAll = null;
        [Builder.Object] private MenuItem mnuDeleteAllFromAllVaults = null;
        [Builder.Object] private MenuItem mnuRevert = null;
        [Builder.Object] private Button butCompare = null;
        [Builder.Object] private Button butDelete = null;
        [Builder.Object] private Button butResurrectSession = null;
        [Builder.Object] private Button butDeleteAll = null;
        [Builder.Object] private Button butDeleteAllFromAllVaults = null;
        [Builder.Object] private Button butRevert = null;
        [Builder.Object] private Button butRevertCredentials = null;
        [Builder.Object] private Button butViewCredentials = null;

        /// <summary>
        /// These are column indexes of storeHistories, in the same order RefreshData appends
        /// values. Column 9 holds the ConnectionHistoryEntity itself rather than display text. The
        /// created and modified indexes also serve as sort column ids on sortHistories.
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

        /// <summary>
        /// Both public constructors take this from Engine.DataSource. RefreshData and OnRevert
        /// check it for null; the other handlers use it directly.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource = null;
        /// <summary>
        /// Only the engine-only constructor sets this to true. It switches the list to deleted
        /// entries and changes which columns and actions show.
        /// </summary>
        private readonly bool isDeleteMode = false;
        /// <summary>
        /// This stays false in delete mode, so revert is hidden there.
        /// </summary>
        private readonly bool isRevertAllowed = false;

        public ConnectionViewHistoryWindow(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
            // Delete mode has no single connection, so Connection stays null and the rows come
            // from GetHistoryDeleted.
            this.isDeleteMode = true;
            this.dataSource = this.Engine.DataSource;
        }

        public ConnectionViewHistoryWindow(ConnectionEngine engine, Connection connection, bool isRevertAllowed = true)
            : this(engine, BuilderHelper.CreateBuilder())
        {
            // Connection is the live connection whose history is listed. OnRevert and
            // OnRevertCredentials replace it after saving.
            this.Connection = connection;
            this.dataSource = this.Engine.DataSource;
            this.isDeleteMode = false;
            this.isRevertAllowed = isRevertAllowed;
        }

        /// <summary>
        /// The base dialog receives the builder object named "ConnectionViewHistoryWindow", and
        /// Autoconnect then binds the Builder.Object fields and the handlers below.
        /// </summary>
        private ConnectionViewHistoryWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ConnectionViewHistoryWindow")) {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.menuRightClick);

            // The created and modified columns hold formatted text, which would sort as strings.
            // These comparers instead read the entity in column 9 and compare real dates. A
            // missing entity or missing date counts as DateTime.MinValue, so it sorts first in
            // ascending order.
            this.sortHistories.SetSortFunc(HISTORIES_TV_CREATED, (model, iter1, iter2) => {
                var historyEntity1 = model.GetValue(iter1, 9) as ConnectionHistoryEntity;
                var historyEntity2 = model.GetValue(iter2, 9) as ConnectionHistoryEntity;
                return (historyEntity1?.CreationDate ?? DateTime.MinValue).CompareTo(historyEntity2?.CreationDate ?? DateTime.MinValue);
            });
            this.sortHistories.SetSortFunc(HISTORIES_TV_MODIFIED, (model, iter1, iter2) => {
                var historyEntity1 = model.GetValue(iter1, 9) as ConnectionHistoryEntity;
                var historyEntity2 = model.GetValue(iter2, 9) as ConnectionHistoryEntity;
                return (historyEntity1?.ModifiedDate ?? DateTime.MinValue).CompareTo(historyEntity2?.ModifiedDate ?? DateTime.MinValue);
            });
            // By default the oldest modification is at the top, so under this order GetNext moves
            // toward newer versions and GetPrevious toward older ones.
            this.sortHistories.SetSortColumnId(HISTORIES_TV_MODIFIED, SortType.Ascending);
        }

        public Connection Connection { get; private set; }

        /// <summary>
        /// Set after a resurrect or revert so the caller can reload its own view. Nothing here
        /// resets it.
        /// </summary>
        public bool NeedRefresh { get; private set; }

        /// <summary>
        /// Returns the first selected row's entity, or null when nothing is selected. With several
        /// rows selected, only the first drives the detail fields, revert and credential actions.
        /// </summary>
        private ConnectionHistoryEntity CurrentConnectionHistory
        {
            get
            {
                var currentConnectionHistories = this.CurrentConnectionHistories;
                return currentConnectionHistories.Length == 0 ? null : currentConnectionHistories[0];
            }
        }

        /// <summary>
        /// Reads the entity from column HISTORIES_TV_VALUE of each selected row, in selection
        /// order. Rows whose iter cannot be resolved, or whose value is not an entity, are skipped,
        /// so the array can be shorter than the selection count. With no selection it is empty.
        /// </summary>
        private ConnectionHistoryEntity[] CurrentConnectionHistories
        {
            get {
                var currentConnectionHistories = new List<ConnectionHistoryEntity>();
                foreach (var treePath in this.tvHistories.Selection.GetSelectedRows(out var model))
                {
                    if (model.GetIter(out var iter, treePath))
                    {
                        if (model.GetValue(iter, HISTORIES_TV_VALUE) is ConnectionHistoryEntity currentConnectionHistory)
                        {
                            currentConnectionHistories.Add(currentConnectionHistory);
                        }
                    }
                }

                return currentConnectionHistories.ToArray();
            }
        }

        /// <summary>
        /// The caller sets this independently of isDeleteMode. Here it only picks the trash header
        /// image and hides the two credential buttons.
        /// </summary>
        public bool ViewDeletedMode { get; set; }

        /// <summary>
        /// True only when exactly two rows are selected and each has a row after it. IterNext runs
        /// on local iter copies, so the selection does not move. With five rows, selecting rows 3
        /// and 4 gives true because row 5 follows row 4; selecting rows 4 and 5 gives false.
        /// </summary>
        public bool HasNext
        {
            get
            {
                var selectedPaths = this.tvHistories.Selection.GetSelectedRows();
                if (selectedPaths.Length != 2)
                {
                    return false;
                }

                if (!tvHistories.Model.GetIter(out TreeIter selectedIter1, selectedPaths[0]) ||
                    !tvHistories.Model.GetIter(out TreeIter selectedIter2, selectedPaths[1]))
                {
                    return false;
                }

                return tvHistories.Model.IterNext(ref selectedIter1) && tvHistories.Model.IterNext(ref selectedIter2);
            }
        }

        /// <summary>
        /// Mirrors HasNext using IterPrevious, so any selection that includes the top row gives
        /// false.
        /// </summary>
        public bool HasPrevious
        {
            get
            {
                var selectedPaths = this.tvHistories.Selection.GetSelectedRows();
                if (selectedPaths.Length != 2)
                {
                    return false;
                }

                if (!tvHistories.Model.GetIter(out TreeIter selectedIter1, selectedPaths[0]) ||
                    !tvHistories.Model.GetIter(out TreeIter selectedIter2, selectedPaths[1]))
                {
                    return false;
                }

                return tvHistories.Model.IterPrevious(ref selectedIter1) && tvHistories.Model.IterPrevious(ref selectedIter2);
            }
        }

        /// <summary>
        /// Expects the state HasNext checks: two selected paths, each with a row after it. Both
        /// paths move down one row and are reselected after UnselectAll, so no old row stays
        /// selected. For example, rows 2 and 3 become rows 3 and 4, and row 3 stays selected only
        /// because it is selected again.
        /// </summary>
        public string GetNext() {
            var selectedPaths = this.tvHistories.Selection.GetSelectedRows();
            selectedPaths[1].Next();
            selectedPaths[0].Next();

            this.tvHistories.Selection.UnselectAll();
            this.tvHistories.Selection.SelectPath(selectedPaths[0]);
            this.tvHistories.Selection.SelectPath(selectedPaths[1]);
            return this.GenerateCompareHtml();
        }

        /// <summary>
        /// Same as GetNext but moves both paths up one row, under the precondition HasPrevious
        /// checks.
        /// </summary>
        public string GetPrevious() {
            var selectedPaths = this.tvHistories.Selection.GetSelectedRows();
            selectedPaths[0].Prev();
            selectedPaths[1].Prev();

            this.tvHistories.Selection.UnselectAll();
            this.tvHistories.Selection.SelectPath(selectedPaths[0]);
            this.tvHistories.Selection.SelectPath(selectedPaths[1]);
            return this.GenerateCompareHtml();
        }

        /// <summary>
        /// Copies the first selected record into the read-only detail entries, and clears every
        /// entry when nothing is selected.
        /// </summary>
        private void LoadDataInControls()
        {
            var currentConnectionHistory = this.CurrentConnectionHistory;
            if (currentConnectionHistory == null)
            {
                this.txtAction.Text = string.Empty;
                this.txtConnectionType.Text = string.Empty;
                this.txtCreatedOn.Text = string.Empty;
                this.txtGroup.Text = string.Empty;
                this.txtLoggedOnUserName.Text = string.Empty;
                this.txtModifiedOn.Text = string.Empty;
                this.txtName.Text = string.Empty;
                this.txtUserName.Text = string.Empty;
                return;
            }

            this.txtAction.Text = currentConnectionHistory.HistoryTypeDescription;
            this.txtConnectionType.Text = currentConnectionHistory.GetConnectionTypeDescription();
            // CreationDateLocal is nullable and shows as empty text when missing.
            // ModifiedDateLocal is formatted directly.
            this.txtCreatedOn.Text = currentConnectionHistory.CreationDateLocal?.ToString(FormatManager.GetDateTimeFormat(false, false)) ?? string.Empty;
            this.txtGroup.Text = currentConnectionHistory.GroupName;
            this.txtLoggedOnUserName.Text = currentConnectionHistory.ModifiedLoggedUserName;
            this.txtModifiedOn.Text = currentConnectionHistory.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false));
            this.txtName.Text = currentConnectionHistory.NameFull;
            this.txtUserName.Text = currentConnectionHistory.ModifiedUsername;
        }

        /// <summary>
        /// Rebuilds the store from the log: deleted entries in delete mode, otherwise this
        /// connection's history. It returns before clearing when there is no data source or version
        /// history is unsupported. Exceptions are only logged at debug level. The finally calls
        /// SetControlStates on every path, including the early returns.
        /// </summary>
        private void RefreshData()
        {
            try
            {
                if (this.dataSource == null || !this.dataSource.Log.IsVersionHistorySupported)
                {
                    return;
                }

                // The store is cleared before fetching, so a null result leaves an empty list
                // instead of stale rows.
                this.storeHistories.Clear();
                var histories = this.isDeleteMode ? this.dataSource.Log.GetHistoryDeleted(this.Engine) : this.dataSource.Log.GetHistory(this.Connection.ID);
                if (histories == null)
                {
                    return;
                }

                // Matching is case-insensitive on name or group, and empty search text keeps every
                // entry because Contains("") is true. For example, "web" keeps an entry named
                // "WebServer" and one whose group is "Web Farm".
                var filter = this.txtSearch.Text.ToLowerInvariant();
                foreach (ConnectionHistoryEntity h in histories.Where(e => (e.Name.ToLowerInvariant().Contains(filter) || e.GroupName.ToLowerInvariant().Contains(filter))))
                {
                    // The values must follow the HISTORIES_TV_ column order. The last value is the
                    // entity that CurrentConnectionHistories and the sort comparers read back.
                    this.storeHistories.AppendValues
                        (
                                GetImage(h),
                                h.HistoryTypeDescription,
                                h.GetConnectionTypeDescription(),
                                h.NameFull,
                                h.GroupName,
                                h.CreationDateLocal?.ToString(FormatManager.GetDateTimeFormat(false, false)) ?? string.Empty,
                                h.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false)),
                                h.ModifiedUsername,
                                h.ModifiedLoggedUserName,
                                h
                        );
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
            finally
            {
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Recomputes column visibility and the visibility and sensitivity of every action from the
        /// mode, the selection, subscription state and permissions. Each menu item and its button
        /// are set in one chained assignment, so they always agree.
        /// </summary>
        private void SetControlStates()
        {
            // The action-type column is shown only for one connection's history, and the
            // creation-date column only in delete mode.
            this.tvHistories.Columns[HISTORIES_TV_HISTORY_TYPE].Visible = !this.isDeleteMode;
            this.tvHistories.Columns[HISTORIES_TV_CREATED].Visible = this.isDeleteMode;
            
            this.mnuCompare.Visible = this.butCompare.Visible = this.isDeleteMode == false;
            // Compare is enabled for one or two selected rows. With one row, OnCompare adds the
            // following row itself.
            this.mnuCompare.Sensitive = this.butCompare.Sensitive = this.tvHistories.Selection.CountSelectedRows() >= 1  && this.tvHistories.Selection.CountSelectedRows() <= 2;
            this.mnuResurrectSession.Visible = this.butResurrectSession.Visible = this.isDeleteMode;
            // canResurrect (the log supports deleting history and the subscription is active)
            // gates the visibility of the delete actions below.
            bool canResurrect = this.dataSource.Log.IsVersionHistoryDeleteSupported && !RegistrationManager.SubscriptionExpired;
            // Resurrect needs at least one selected entry that is not a DataNode, because
            // OnResurrect skips DataNode entries. An empty selection gives false.
            bool canResurrectAll = this.CurrentConnectionHistories.Any(c => c.ConnectionType.GetValueOrDefault() != (int)ConnectionType.DataNode) && !RegistrationManager.SubscriptionExpired;
            this.mnuResurrectSession.Sensitive = this.butResurrectSession.Sensitive = canResurrectAll;
            this.mnuDelete.Sensitive = this.butDelete.Sensitive = this.tvHistories.Selection.CountSelectedRows() > 0 && !RegistrationManager.SubscriptionExpired;
            // GetIterFirst is true only when the store has a row, so Delete All is disabled on an
            // empty list.
            this.mnuDeleteAll.Sensitive = this.butDeleteAll.Sensitive = this.storeHistories.GetIterFirst(out _) && !RegistrationManager.SubscriptionExpired;
            this.mnuDeleteAllFromAllVaults.Sensitive = this.butDeleteAllFromAllVaults.Sensitive = !RegistrationManager.SubscriptionExpired;

            var hasRevertSelectedValue = this.tvHistories.Selection.CountSelectedRows() == 1 && !RegistrationManager.SubscriptionExpired;
            // The permission check is waited on synchronously through Result while the dialog
            // updates.
            var userCanEditConnection = this.Engine.Security.CanEdit(this.Connection).Result;
            // Revert is visible only in single-connection mode and enabled only with exactly one
            // selected row.
            this.mnuRevert.Visible = this.butRevert.Visible = this.isRevertAllowed && userCanEditConnection && !this.isDeleteMode;
            this.mnuRevert.Sensitive = this.butRevert.Sensitive = this.isRevertAllowed && userCanEditConnection && hasRevertSelectedValue;
            this.mnuDelete.Visible = this.butDelete.Visible = this.Engine.IsAdminOrVaultOwner && canResurrect;
            this.mnuDeleteAll.Visible = this.butDeleteAll.Visible = this.Engine.IsAdminOrVaultOwner && canResurrect;
            // Deleting from all vaults appears only for administrators, only in delete mode,
            // outside user vault mode, and only where the repository manager supports this engine.
            this.mnuDeleteAllFromAllVaults.Visible = this.butDeleteAllFromAllVaults.Visible = this.Engine.Context.IsAdministrator && canResurrect && RepositoryManager.IsSupported(this.Engine) && !this.dataSource.UserVaultMode && this.isDeleteMode;

            if (this.isDeleteMode)
            {
                this.lblTitle.Text = UIResources.mnuViewDeleted;
            }
            else
            {
                this.lblTitle.Text = UIResources.mnuViewConnectionHistory;
            }

            // These depend on ViewDeletedMode, not isDeleteMode, and on
            // SystemService.IsDevelopmentComputer.
            this.butRevertCredentials.Visible = !this.ViewDeletedMode && SystemService.IsDevelopmentComputer;
            this.butViewCredentials.Visible = !this.ViewDeletedMode && SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// In single-connection mode every row uses the live connection's icon: its SVG when it has
        /// an SVG name, otherwise its custom image. In delete mode, or when neither applies, the
        /// row uses the history entity's own SVG.
        /// </summary>
        private Pixbuf GetImage(ConnectionHistoryEntity entity) {
            if (this.isDeleteMode == false && this.Connection != null) {
                if (!this.Connection.GetSvgName(this.Engine).IsNullOrEmpty()) {
                    return ImageResources.GetSvgSmallImage(this.Connection.GetSvgName(this.Engine), this.Connection.GetImagePaletteType(), ImageEffect.None);
                }
                
                if (this.Connection.HasImage)
                {
                    return ImageManager.GetSmallImage(this.Engine, this.Connection);
                }
            }
            return ImageResources.GetSvgSmallImage(entity.GetSvgName(Engine), entity.GetImagePaletteType(), ImageEffect.None).ToPixbuf();
        }

        /// <summary>
        /// Rebuilds the connection as stored in the selected record and appends its modification
        /// time to the name, so "Server1" becomes "Server1 - " followed by the formatted date.
        /// Returns null when nothing is selected or the log cannot rebuild the record.
        /// OnRevertCredentials copies only credential fields from it, so the changed name is never
        /// saved.
        /// </summary>
        private Connection GetConnectionFromCurrentHistory()
        {
            var history = this.CurrentConnectionHistory;
            if (history == null)
            {
                return null;
            }

            Connection connection = this.dataSource.Log.GetConnectionFromHistory(this.Engine, history.ConnectionID, history.ID, history.Uuid);
            if (connection == null)
            {
                return null;
            }

            connection.Name = $"{connection.Name} - {history.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";
            return connection;
        }
        
        /// <summary>
        /// A non-empty group is returned unchanged. An empty group means the root, shown as the
        /// bracketed root label. It is prefixed with the root connection's name when that name
        /// exists and is not already the bracketed label, so a root named "Office" gives "Office ["
        /// plus the label plus "]".
        /// </summary>
        private string GetGroupName(string group)
        {
            if (!string.IsNullOrEmpty(group))
            {
                return group;
            }

            return (!this.Engine.HasRootConnection || string.IsNullOrEmpty(this.Engine.RootConnection.Name) || this.Engine.RootConnection.Name == "[" + UIResources.lblRoot + "]")
                ? "[" + UIResources.lblRoot + "]"
                : this.Engine.RootConnection.Name + " [" + UIResources.lblRoot + "]";
        }

        /// <summary>
        /// Sorts the selected records by modification date, so the older one becomes text A and the
        /// newer one text B. With more than two selected, only the two oldest are compared. Each
        /// record is rebuilt, serialized, labelled with its name and local modification time, and
        /// merged into the embedded HTML template by the diff helper. At least two selected entries
        /// are required.
        /// </summary>
        private string GenerateCompareHtml()
        {
            var histories = this.CurrentConnectionHistories.OrderBy(h => h.ModifiedDate).ToList();
            var history1 = histories[0];
            if (history1 == null)
            {
                return null;
            }
            var history2 = histories[1];
            if (history2 == null)
            {
                return null;
            }

            var history1Json = SerializationManager.SaveObjectToString(this.dataSource.Log.GetConnectionFromHistory(this.Engine, history1.ConnectionID, history1.ID, history1.Uuid));
            var history2Json = SerializationManager.SaveObjectToString(this.dataSource.Log.GetConnectionFromHistory(this.Engine, history2.ConnectionID, history2.ID, history2.Uuid));
            // A DataNode record with an empty name is the root node, so it gets the bracketed root
            // label instead of a blank name.
            var history1Name = string.IsNullOrEmpty(history1.Name) && history1.ConnectionType.HasValue && history1.ConnectionType.Value == (int)ConnectionType.DataNode ? "[" + UIResources.lblRoot + "]" : history1.Name;
            var history2Name = string.IsNullOrEmpty(history2.Name) && history2.ConnectionType.HasValue && history2.ConnectionType.Value == (int)ConnectionType.DataNode ? "[" + UIResources.lblRoot + "]" : history2.Name;
            var textA = $"{history1Name} - {history1.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";
            var textB = $"{history2Name} - {history2.ModifiedDateLocal.ToString(FormatManager.GetDateTimeFormat(false, false))}";
            return DiffPlexHelper.GenerateDiffHtml(textA, history1Json, textB, history2Json, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm"));
        }

        /// <summary>
        /// Data loads when the dialog is shown rather than in the constructor, so properties set
        /// after construction, such as ViewDeletedMode, are already in place.
        /// </summary>
        private void OnShown(object sender, EventArgs args) {
            this.RefreshData();

            if (this.ViewDeletedMode) {
                this.imgHeader.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Trash, ImagePaletteType.RdmDark);
            }
        }

        /// <summary>
        /// Activating a row, for example by double-clicking, runs the same comparison as the
        /// Compare action.
        /// </summary>
        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            this.OnCompare(sender, args);
        }

        /// <summary>
        /// On a selection change, the detail fields and the action states both follow the new
        /// selection.
        /// </summary>
        private void OnRowChanged(object sender, EventArgs args)
        {
            this.LoadDataInControls();
            this.SetControlStates();
        }

        /// <summary>
        /// Each search change fetches the history from the data source again before filtering.
        /// </summary>
        private void OnSearch(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        /// <summary>
        /// With exactly one row selected, the row after it is added so there is a pair to compare.
        /// On the last row nothing is added, and the count check below returns.
        /// </summary>
        private void OnCompare(object sender, EventArgs args)
        {
            if (this.tvHistories.Selection.CountSelectedRows() == 1 && tvHistories.Model.GetIter(out var iter, tvHistories.Selection.GetSelectedRows()[0]))
            {
                if (tvHistories.Model.IterNext(ref iter))
                {
                    tvHistories.Selection.SelectIter(iter);
                }
            }

            // Deleted entries are never compared, and only an exact pair of selected rows
            // continues.
            if (this.isDeleteMode || this.tvHistories.Selection.CountSelectedRows() != 2)
            {
                return;
            }

            string html = this.GenerateCompareHtml();
            if (string.IsNullOrEmpty(html))
            {
                return;
            }

            // The window receives this dialog as History, so its next and previous navigation
            // moves this tree's selection and pulls freshly generated HTML.
            using (var window = new CompareWindow(html, null) { History = this })
            {
                window.Run();
            }
        }

        /// <summary>
        /// After a confirmation, each selected record is deleted. Legacy log methods are used when
        /// the log requires them. Otherwise DeleteHistory runs with a filter: in delete mode it
        /// covers that connection's whole deleted history across vaults (user vaults in user vault
        /// mode), and otherwise only that one record of this connection. Exceptions are not caught
        /// here, but the finally still hides the wait dialog.
        /// </summary>
        private void OnDelete(object sender, EventArgs args) {
            var currentConnectionHistories = this.CurrentConnectionHistories;
            if (currentConnectionHistories.Length == 0)
            {
                return;
            }

            // The message receives the number of selected records and the lowercased dialog title.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, currentConnectionHistories.Length, this.lblTitle.Text.ToLower()), icon: System.Windows.Forms.MessageBoxIcon.Warning))
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Deleting, null);
            try
            {
                // The return inside the lambda ends only the current record, so the legacy branch
                // never also reaches DeleteHistory.
                currentConnectionHistories.ForEach(h => {
                    if (this.dataSource.Log.UseLegacyDeleteHistoryMethods)
                    {
                        if (this.isDeleteMode)
                        {
                            this.dataSource.Log.EntriesDeleteHistoryLegacy(h.ConnectionID);
                        }
                        else
                        {
                            this.dataSource.Log.DeleteHistoryLegacy(h.ConnectionID, h.ID, h.Uuid);
                        }
                        return;
                    }

                    if (this.isDeleteMode)
                    {
                        this.dataSource.Log.DeleteHistory(this.Engine, new DeleteHistoryFilter()
                        {
                            Scope = this.dataSource.UserVaultMode ? DeleteHistoryScope.SearchUserVaults : DeleteHistoryScope.SearchVaults,
                            ConnectionID = h.ConnectionID
                        });
                    }
                    else
                    {
                        this.dataSource.Log.DeleteHistory(this.Engine, new DeleteHistoryFilter()
                        {
                            Scope = DeleteHistoryScope.SpecificEntry,
                            ConnectionID = this.Connection.ID,
                            HistoryID = h.ID,
                            HistoryUuid = h.Uuid,
                        });
                    }
                });

                this.RefreshData();
                // After the reload, the first row is selected again whenever any remain.
                if (this.tvHistories.Model.GetIterFirst(out var iter))
                {
                    this.tvHistories.Selection.SelectIter(iter);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Shows the wait dialog before checking the selection, and the outer finally hides it on
        /// every return. A log with custom resurrect support handles everything and reports its
        /// count. Otherwise the records are rebuilt and imported as connections. Failures are
        /// counted as selected minus succeeded, so skipped DataNode entries and records that cannot
        /// be rebuilt count as failed: with 5 selected and 3 added, the message reports 3 and 2.
        /// </summary>
        private void OnResurrect(object sender, EventArgs args) {
            UIManager.ShowWaitProgress(MsgResources.Processing, null);
            try
            {
                var currentConnectionHistories = this.CurrentConnectionHistories;
                if (currentConnectionHistories.Length == 0)
                {
                    return;
                }
                
                Connection[] resurrectedConnections;
                    
                if (this.dataSource.Log.IsCustomResurrectSupported)
                {
                    var resurrectedEntries = this.dataSource.Log.ResurrectEntries(currentConnectionHistories);
                    UIManager.ShowMessage(string.Format(MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, resurrectedEntries, currentConnectionHistories.Length - resurrectedEntries));
                    this.RefreshData();
                    this.NeedRefresh = true;
                    return;
                }
                else
                {
                    // DataNode entries are skipped, matching the resurrect sensitivity rule in
                    // SetControlStates, and records the log cannot rebuild are dropped as nulls.
                    resurrectedConnections = currentConnectionHistories
                        .Where(c => c.ConnectionType.GetValueOrDefault() != (int)ConnectionType.DataNode)
                        .Select(c => this.dataSource.Log.GetConnectionFromHistory(this.Engine, c.ConnectionID, c.ID, c.Uuid))
                        .FilterOutNull()
                        .ToArray();

                    try
                    {
                        RDMExport container = RDMExport.GetResurrectionParameters(resurrectedConnections);
                        var result = ImportExportManager.ImportFromRDMFile(this.Engine, null, container, false, ImportParameter.GetResurrectionParameters());

                        // A null or empty import result returns with no message, no reload and
                        // NeedRefresh unchanged.
                        if(result == null)
                        {
                            return;
                        }

                        if(result.Added.IsNullOrEmpty())
                        {
                            return;
                        }

                        // The attachment step receives the IDs of every rebuilt connection, not
                        // only those the import reports as added.
                        if (this.dataSource.Attachment.IsSupported) {
                            this.dataSource.Attachment.DoAfterSessionResurrected(resurrectedConnections.Select(c => c.ID).ToArray());
                        }

                        UIManager.ShowMessage(string.Format(MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, result.Added.Length, currentConnectionHistories.Length - result.Added.Length));
                        this.RefreshData();
                        this.NeedRefresh = true;
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Import errors are logged and reported. The wait dialog is hidden by the
                        // outer finally.
                        LogManager.LogError(ex);
                        // After an import error, NeedRefresh is still set and the list is
                        // reloaded.
                        this.NeedRefresh = true;
                        UIManager.ShowErrorMessage(MsgResources.UnableToResurrectTheSession);
                        this.RefreshData();
                    }
                }

                
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

        }

        /// <summary>
        /// SelectAll covers only the rows that pass the current search filter. Deletion then goes
        /// through OnDelete with its usual confirmation.
        /// </summary>
        private void OnDeleteAll(object sender, EventArgs args)
        {
            this.tvHistories.Selection.SelectAll();
            this.OnDelete(sender, args);
        }

        /// <summary>
        /// Unlike OnDelete, this ignores the selection. With legacy methods it clears all
        /// deleted-entry history in delete mode, or this connection's whole history otherwise.
        /// Without legacy methods, only delete mode issues a DeleteHistory call, scoped to all
        /// vaults, and the list is reloaded either way.
        /// </summary>
        private void OnDeleteAllFromAllVaults(object sender, EventArgs args)
        {
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteAllX, this.lblTitle.Text.ToLower()), icon: System.Windows.Forms.MessageBoxIcon.Warning))
            {
                return;
            }
            UIManager.ShowWaitProgress(MsgResources.Deleting, null);
            try
            {
                if (this.dataSource.Log.UseLegacyDeleteHistoryMethods)
                {
                    if (this.isDeleteMode)
                    {
                        this.dataSource.Log.EntriesDeleteHistoryLegacy();
                    }
                    else
                    {
                        this.dataSource.Log.DeleteHistoryLegacy(this.Connection.ID);
                    }
                }
                else if (this.isDeleteMode)
                {
                    this.dataSource.Log.DeleteHistory(this.Engine, new DeleteHistoryFilter(DeleteHistoryScope.SearchAllVaults));
                }

                this.RefreshData();
                if (this.tvHistories.Model.GetIterFirst(out var iter))
                {
                    this.tvHistories.Selection.SelectIter(iter);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Replaces the live connection with the selected record's version. When the log supports
        /// custom revert, it does the work. Otherwise the record is rebuilt, its embedded document
        /// is restored, the group is confirmed, the password history is carried over, and the
        /// result is saved. The error message at the end appears only after the inner catch has
        /// logged an exception. The null data source check and Cancel return without any message.
        /// </summary>
        private void OnRevert(object sender, EventArgs args)
        {
            ConnectionHistoryEntity history = this.CurrentConnectionHistory;
            if (history == null)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Processing, null);
            try
            {
                // The current UI engine's data source is used only when dataSource is null, and
                // then only the custom revert path can get further.
                LogSubDataSource log = (this.dataSource ?? EngineCurrencyManager.CurrentUIEngine.DataSource).Log;
                if (log.IsCustomRevertSupported)
                {
                    log.RevertEntry(history);
                    this.RefreshData();
                    this.NeedRefresh = true;
                    return;
                }

                if (this.dataSource == null)
                {
                    return;
                }

                Connection connection = this.dataSource.Log.GetConnectionFromHistory(this.Engine, history.ConnectionID, history.ID, history.Uuid);
                try
                {
                    // Embedded document content is kept in attachment history, so it is fetched by
                    // the record's AttachmentHistoryID and attached to the rebuilt connection.
                    if (this.dataSource.AttachmentHistorySupported && ConnectionDefinitionManager.IsDocumentType(connection) && connection.Document.DocumentDataMode == DocumentDataMode.Embedded)
                    {
                        var document = this.dataSource.Attachment.GetDocument(history.AttachmentHistoryID);
                        connection.EmbeddedDataInfo = new EmbeddedDataInfo(document, string.Empty);
                    }

                    // When the old version lived in another group, the user chooses: Yes keeps the
                    // historical group, No keeps the current group, and Cancel aborts without
                    // saving. Any other result continues with the historical group.
                    if (connection.Group != this.Connection.Group)
                    {
                        MessageDialogReturnKeys msgDialogResult = UIManager.ShowGenericCommandLinkPrompt(ImageResources.GetSvgLargeImage(SvgNames.Revert, ImagePaletteType.RdmDark), MsgResources.PleaseAdviseAdminIfNotValid, new string[] {this.GetGroupName(this.Connection.Group), this.GetGroupName(connection.Group)}).result;
                        switch (msgDialogResult)
                        {
                            case MessageDialogReturnKeys.RedYesButton:
                                break;
                            case MessageDialogReturnKeys.GreenNoButton:
                                connection.Group = this.Connection.Group;
                                break;
                            case MessageDialogReturnKeys.RedCancelButton:
                                return;
                        }
                    }

                    // The live connection's password history is copied onto the reverted one, and
                    // then its host password is recorded with the current Windows and logged-on
                    // user names, so earlier entries are kept.
                    connection.MetaInformation.PasswordHistory = this.Connection.MetaInformation.PasswordHistory;
                    connection.MetaInformation.SavePasswordHistory(connection.HostPassword, true, SecurityManager.CurrentWindowsUserName, this.Engine.Context.User.CurrentLoggedUserName);

                    ConnectionManager.SaveConnection(this.dataSource, connection, null, true, true);
                    // The saved connection becomes Connection, so later reverts compare groups
                    // against it.
                    this.Connection = connection;
                    UIManager.ShowMessage(MsgResources.TheSessionHasBeenReverted);
                    this.RefreshData();
                    this.NeedRefresh = true;
                    return;
                }
                catch (Exception e)
                {
                    LogManager.LogError(e);
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToResurrectTheSession);
        }

        /// <summary>
        /// Only user name, domain and password are copied from the selected record. They go onto a
        /// refreshed copy of the live connection, so its other fields keep their latest values.
        /// After saving, Connection is looked up again by ID so it reflects the stored state.
        /// </summary>
        private void OnRevertCredentials(object sender, EventArgs args)
        {
            Connection connectionFromHistory = this.GetConnectionFromCurrentHistory();
            if (connectionFromHistory == null)
            {
                return;
            }

            Connection connection = ActionManager.DoRefreshBeforeEditEntry(this.Engine, null, this.Connection, true);
            if (connection == null)
            {
                return;
            }

            connection.HostUserName = connectionFromHistory.HostUserName;
            connection.HostDomain = connectionFromHistory.HostDomain;
            connection.HostPassword = connectionFromHistory.HostPassword;

            ConnectionManager.SaveConnection(this.dataSource, connection, null, true, true);
            UIManager.ShowMessage(MsgResources.TheCredentialsBeenReverted);
            this.RefreshData();
            this.Connection = this.Engine.FindConnection(this.Connection.ID);
        }

        /// <summary>
        /// Opens the password viewer for the historical version of the connection, whose name
        /// carries the modification time.
        /// </summary>
        private void OnViewCredentials(object sender, EventArgs args)
        {
            Connection connection = this.GetConnectionFromCurrentHistory();
            if (connection == null)
            {
                return;
            }

            ActionManager.ViewPassword(this.Engine, connection, false);
        }

        /// <summary>
        /// Button 3 is the secondary (right) mouse button in GDK. The menu opens only when at least
        /// one history row is selected.
        /// </summary>
        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 3)
            {
                return;
            }

            if (this.CurrentConnectionHistories.IsEmpty())
            {
                return;
            }

            this.menuRightClick.Popup();
        }
    }
}
