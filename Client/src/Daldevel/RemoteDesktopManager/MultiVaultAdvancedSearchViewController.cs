/*
 * Drives a macOS panel that searches connections across several vaults at once and lists the
 * matches in a table. AwakeFromNib creates four search-field controllers and pins their views into
 * placeholder outlets. Search reads their criteria through GetParameters, runs
 * MultiVaultAdvancedSearchManager.Search, keeps the results in multiVaultConnectionList and
 * rebuilds the KVO-exported ConnectionListModel through LoadConnectionList. The clicked or
 * selected rows, read by GetClickedOrSelectedConnections, feed the Current* properties, the
 * navigation button and the context menu. Each time the menu opens, its delegate calls
 * RepositoryChanged, which switches the application's view mode and active repository to match the
 * selection and refreshes those entries. The tree and group members of the connection-source
 * interfaces are empty or return constants here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiVaultAdvancedSearchViewController")]
    public class MultiVaultAdvancedSearchViewController : BaseViewController, IConnectionSourceMac, IConnectionSource, IAdvancedSearch
    {
        /// <summary>
        /// Number of search-field controllers created; AwakeFromNib embeds indexes 0 to 3 into the
        /// four placeholder outlets by hand, so this value and those outlets must stay in step.
        /// </summary>
        private const int SearchFieldCount = 4;
        private readonly IMultiVaultAdvancedSearchForm parentForm;
        /// <summary>
        /// Copied into every parameter set built by GetParameters.
        /// </summary>
        private readonly SearchItemSubConnectionMode subConnectionMode;
        /// <summary>
        /// Replaced as a whole by LoadConnectionList; read through the exported property so bound
        /// controls are notified.
        /// </summary>
        private ConnectionModel[] connectionListModel;

        private bool isSearchExecuted;

        /// <summary>
        /// Display text such as the count followed by an item label, written only by
        /// SetSearchCount.
        /// </summary>
        private string searchCount;

        private MultiVaultsearchFieldViewController[] searchFieldView;
        private SessionMenuManager sessionMenuManager;

        private string currentSearchItemParametersName = string.Empty;
        /// <summary>
        /// Raw search results and the only source LoadConnectionList builds models from;
        /// RepositoryChanged replaces entries in it at their existing index.
        /// </summary>
        private List<Connection> multiVaultConnectionList = new List<Connection>();

        public MultiVaultAdvancedSearchViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MultiVaultAdvancedSearchViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle; parentForm is used only to
        /// close the form on double-click.
        /// </summary>
        public MultiVaultAdvancedSearchViewController(IMultiVaultAdvancedSearchForm parentForm) : base("MultiVaultAdvancedSearchViewController", NSBundle.MainBundle)
        {
            this.parentForm = parentForm;
        }

        public event EventHandler OnAfterLoadConnections;

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue and DidChangeValue so key-value
        /// observers of the exported key are notified.
        /// </summary>
        [Export("connectionListModel")]
        public ConnectionModel[] ConnectionListModel
        {
            get {
                return connectionListModel;
            }
            set {
                WillChangeValue("connectionListModel");
                connectionListModel = value;
                DidChangeValue("connectionListModel");
            }
        }

        public Connection CurrentConnection
        {
            get {
                var connections = CurrentConnections;

                // With nothing clicked or selected, CurrentConnections is an empty array, so this
                // returns null.
                return ArrayUtils.IsNullOrEmpty(connections) ? null : connections[0];
            }
        }

        public ConnectionModel CurrentConnectionModel
        {
            get {
                var connection = CurrentConnection;

                return connection == null ? null : new ConnectionModel(connection);
            }
        }

        public Connection[] CurrentConnections
        {
            get {
                // The clicked or selected connections are passed through
                // ConnectionManager.RefreshConnections before use; a null or empty result becomes
                // an empty array, so callers never receive null.
                var connections = ConnectionManager.RefreshConnections(GetClickedOrSelectedConnections()).Connections;

                return ArrayUtils.IsNullOrEmpty(connections) ? new Connection[0] : connections;
            }
        }

        /// <summary>
        /// No group handling exists in this view, so this is the same array as CurrentConnections.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups
        {
            get { return CurrentConnections; }
        }

        public Connection CurrentConnectionWithGroup
        {
            get { return CurrentConnectionsWithGroups.Length > 0 ? CurrentConnectionsWithGroups[0] : null; }
        }

        public Connection CurrentFocusedConnection
        {
            get {
                if (ArrayUtils.IsNullOrEmpty(CurrentConnectionsWithGroups))
                    return null;

                // Both branches read the same CurrentConnections data, which is fetched again on
                // every property access.
                if (UIManager.IsShowGroupDetails)
                    return CurrentConnectionsWithGroups[0];

                return CurrentConnection;
            }
        }

        public string CurrentGroup
        {
            get
            {
                // IsGroupSelected always returns false, so this and CurrentGroupConnection always
                // return null.
                return IsGroupSelected ? GetClickedOrSelectedConnections()[0].Group : null;
            }
        }

        public Connection CurrentGroupConnection
        {
            get {
                return IsGroupSelected ? GetClickedOrSelectedConnections()[0] : null;
            }
        }

        [Export("currentSearchItemParametersName")]
        public string CurrentSearchItemParametersName
        {
            get {
                return currentSearchItemParametersName;
            }
            set {
                WillChangeValue("currentSearchItemParametersName");
                currentSearchItemParametersName = value;
                DidChangeValue("currentSearchItemParametersName");
            }
        }

        /// <summary>
        /// The results are a flat table, so the tree members of the interface return null or fixed
        /// values.
        /// </summary>
        public ITreeListNode[] CurrentSelectedNodes
        {
            get { return null; }
        }

        public bool IsConnectionRootSelected
        {
            get {
                return false;
            }
        }

        public bool IsGroupSelected
        {
            get {
                return false;
            }
        }

        [Export("isSearchExecuted")]
        public bool IsSearchExecuted
        {
            get {
                return isSearchExecuted;
            }
            set {
                WillChangeValue("isSearchExecuted");
                isSearchExecuted = value;
                DidChangeValue("isSearchExecuted");
            }
        }

        public bool Loading { get; private set; }

        public ConnectionRootType RootType
        {
            get {
                return ConnectionRootType.Regular;
            }
        }

        [Export("searchCount")]
        public string SearchCount
        {
            get {
                return searchCount;
            }
            set {
                WillChangeValue("searchCount");
                searchCount = value;
                DidChangeValue("searchCount");
            }
        }

        public TreeListNode SelectedNode
        {
            get { return null; }
        }

        public string SelectedNodeKey
        {
            get { return "connections"; }
        }

        public new MultiVaultAdvancedSearchView View
        {
            get {
                return (MultiVaultAdvancedSearchView)base.View;
            }
        }

        private bool IsClickedRow
        {
            get {
                // ClickedRow is -1 when no row was clicked, for example when the menu was not
                // opened from a row.
                return tvConnections.ClickedRow > -1 || acConnections.SelectedObjects.Any();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            IsSearchExecuted = false;
            // The session menu asks this controller for the current connections through Source, so
            // Source must be set before the menu delegate is attached below.
            sessionMenuManager = new SessionMenuManager(SessionMenuMode.TwoPanel);
            sessionMenuManager.Source = this;

            hvHeaderView.Image = ImageResources.RibbonMultiVaultAdvancedSearchLarge;
            hvHeaderView.Title = UIResources.gbMultiVaultAdvancedSearch;

            searchFieldView = new MultiVaultsearchFieldViewController[SearchFieldCount];

            // Each field starts in Partial mode, the same mode ResetButton restores.
            for (var i = 0; i < SearchFieldCount; i++)
            {
                searchFieldView[i] = new MultiVaultsearchFieldViewController(this, SearchItemType.Partial);
            }

            AddFieldToView(searchFieldView0, searchFieldView[0].View);
            AddFieldToView(searchFieldView1, searchFieldView[1].View);
            AddFieldToView(searchFieldView2, searchFieldView[2].View);
            AddFieldToView(searchFieldView3, searchFieldView[3].View);

            // The first column shows an icon by converting each model's Image index into an image
            // from the small image list.
            var imageTransformer = new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);

            tvConnections.TableColumns()[0].Bind("image", acConnections, "arrangedObjects.Image", new NSObjectExtensions.BindingOptions
            {
                ValueTransformer = imageTransformer,
            });

            tvConnections.DoubleClick += TvConnections_DoubleClick;

            // The delegate rebuilds the menu each time it opens, so items always reflect the
            // current selection.
            mSessionMenu.Delegate = new DeleExtendedMenuDelegate(sessionMenuManager, this);
        }

        /// <summary>
        /// The refresh, rename and expand hooks do nothing here; refreshing goes through
        /// RefreshView, which runs the search again.
        /// </summary>
        public void BeginRefreshView(bool checkOnline)
        {
        }

        public void BeginRename()
        {
        }

        public void EndRefreshView(bool checkOnline)
        {
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        public void LoadConnectionList()
        {
            // An empty result list yields an empty array, which clears the table.
            var connListModel = new List<ConnectionModel>();

            foreach (var connection in multiVaultConnectionList)
            {
                connListModel.Add(new ConnectionModel(connection));
            }

            ConnectionListModel = connListModel.ToArray();
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        public void RefreshSearchFields()
        {
            // The null-conditional call allows this to run before AwakeFromNib has created the
            // field controllers.
            searchFieldView?.ForEach(c => c.RefreshSearchField());
        }

        public void RefreshView(bool checkOnline)
        {
            // Both refresh entry points run the search again with the current field values instead
            // of reusing cached results.
            Search();
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            Search();
        }

        public void SaveSearchItemParametersModified()
        {
        }

        public void Search()
        {
            // When the data source lacks multi-vault search, the previous results, count and
            // IsSearchExecuted are left unchanged.
            if (!DataSourceManager.DataSource.SupportMultiVaultSearch)
                return;

            var parameters = GetParameters();

            // The search runs synchronously between showing and hiding the progress indicator.
            UIManager.ShowWaitProgress(MsgResources.Searching);

            var connections = MultiVaultAdvancedSearchManager.Search(parameters);

            UIManager.HideWaitProgress();

            // ToList gives this controller its own list, which RepositoryChanged later modifies in
            // place.
            multiVaultConnectionList = connections.ToList();

            LoadConnectionList();

            IsSearchExecuted = true;
            // SetSearchCount reads multiVaultConnectionList, so it must follow the assignment
            // above.
            SetSearchCount();
        }

        /// <summary>
        /// A right-click sets ClickedRow without selecting; this turns that row into the real
        /// selection and drops any earlier selection.
        /// </summary>
        public void SelectClickedRow()
        {
            var clickedRow = tvConnections.ClickedRow;

            if (clickedRow != -1)
            {
                tvConnections.SelectRow(clickedRow, false);
            }
        }

        public void SelectConnection(Connection connection, bool extendSelection)
        {
            LogManager.LogSilentError("Multivault search need to be reworked", true);
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

        /// <summary>
        /// Selection is not applied to this table but forwarded to the main form's connection
        /// source, so the main window navigates to the connections; includeGroups is not used and
        /// false is always passed on.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            if (connections == null || connections.Any() == false)
                return;

            if (Kernel.UIService.FrmMain != null)
            {
                ((IConnectionSource)Kernel.UIService.FrmMain).SelectConnections(connections, false);
            }
        }

        /// <summary>
        /// Walks the arranged (sorted and filtered) objects, so the index matches the table row,
        /// and selects the first group connection whose Group equals groupName; nothing happens
        /// before any model has been loaded.
        /// </summary>
        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            if (connectionListModel == null)
                return;

            var arrangedModels = acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray();
            var totalRow = arrangedModels.Length;

            for (var row = 0; row < totalRow; row++)
            {
                var connection = arrangedModels[row].Connection;

                if (connection.ConnectionType == ConnectionType.Group)
                {
                    if (connection.Group == groupName)
                    {
                        tvConnections.SelectRow(row, false);
                        break;
                    }
                }
            }
        }

        public void SetSearchCount()
        {
            var searchCountInt = multiVaultConnectionList.Count();
            // Example: 3 results give "3" plus ConnectionsCountSpace plus lblItems; 0 or 1 result
            // uses lblItem, since only counts above 1 take the plural label.
            var count = searchCountInt.ToString(CultureInfo.InvariantCulture) + UIResources.ConnectionsCountSpace + (searchCountInt > 1 ? UIResources.lblItems : UIResources.lblItem);

            SearchCount = count;
        }

        /// <summary>
        /// Makes the application's active vault match the current selection, then refreshes the
        /// selected entries from it.
        /// </summary>
        public void RepositoryChanged()
        {
            var connections = GetClickedOrSelectedConnections();
            var selectedRows = tvConnections.SelectedRows;

            if (!connections.Any())
                return;

            // Private connections all map to the key "private", so private entries from any
            // repository count as one vault; for example two private entries plus one from
            // repository A give two keys, so the selection is not treated as one repository.
            var isSameRepository = connections.Select(c => c.IsPrivate ? "private" : c.RepositoryID).Distinct().Count() == 1;
            var isMatchingViewMode = UIManager.ViewMode == ViewMode.PrivateVault && connections[0].IsPrivate
                || UIManager.ViewMode == ViewMode.Default && !connections[0].IsPrivate;

            // Already in the selection's repository with the matching view mode, so there is
            // nothing to switch.
            if (isSameRepository && connections[0] != null && connections[0].RepositoryID == RepositoryManager.RepositoryID && isMatchingViewMode)
                return;

            // A selection spread over several vaults causes no switch.
            if (!isSameRepository)
                return;

            if (connections[0].IsPrivate)
            {
                UIManager.ViewMode = ViewMode.PrivateVault;
            }
            else
            {
                UIManager.ViewMode = ViewMode.Default;
                // The Guid constructor throws FormatException when RepositoryID is not valid GUID
                // text.
                RepositoryManager.ChangeRepository(new Guid(connections[0].RepositoryID));
            }

            // Once the repository is active, each selected entry is fetched again by ID from the
            // data source engine; when the lookup returns null, the old object is kept.
            var connectionIds = connections.Select(c => c.ID).ToArray();
            var repositoryId = connections[0].RepositoryID;

            for (var i = 0; i < multiVaultConnectionList.Count; i++)
            {
                var connection = multiVaultConnectionList[i];

                if (connection.RepositoryID == repositoryId && connectionIds.Contains(connection.ID))
                {
                    multiVaultConnectionList[i] = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID, null) ?? connection;
                }
            }

            LoadConnectionList();
            // Entries were replaced at their own index, so the selection captured before the
            // reload can be reapplied to the same rows.
            tvConnections.SelectRows(selectedRows, true);
            Kernel.UIService.FrmMain.RefreshRepositories();
        }

        #region Private Methods

        /// <summary>
        /// Pins subView to all four edges of its placeholder; autoresizing-mask translation is
        /// turned off so it does not add constraints that conflict with these.
        /// </summary>
        private void AddFieldToView(NSView parentView, NSView subView)
        {
            subView.TranslatesAutoresizingMaskIntoConstraints = false;
            parentView.AddSubview(subView);

            parentView.AddConstraints(new[] {
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        /// <summary>
        /// A clicked row takes precedence only when fewer than two objects are selected. Example:
        /// right-clicking row 5 while three rows are selected returns those three, but with one or
        /// none selected it returns row 5 alone. With nothing clicked or selected, it returns an
        /// empty array.
        /// </summary>
        private Connection[] GetClickedOrSelectedConnections()
        {
            if (this.IsClickedRow && tvConnections != null && acConnections != null)
            {
                if (tvConnections.ClickedRow > -1 && acConnections.SelectedObjects.Length < 2)
                {
                    // ClickedRow indexes the arranged objects because the table shows them in that
                    // sorted and filtered order.
                    return new[] { acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray()[(long)tvConnections.ClickedRow].Connection };
                }

                return acConnections.SelectedObjects.Cast<ConnectionModel>().ToArray().Select(x => x.Connection).ToArray();
            }

            return new Connection[0];
        }

        private void ResetButton()
        {
            // The fields are reset first, so the criteria are cleared even when the result list is
            // null.
            searchFieldView.ForEach(c => c.SelectSearchItem(SearchItemType.Partial));

            if (multiVaultConnectionList == null) return;
            multiVaultConnectionList.Clear();
            LoadConnectionList();
            IsSearchExecuted = false;
        }

        /// <summary>
        /// Fields that return null data are skipped, so Data can be an empty array when no
        /// criterion is filled in.
        /// </summary>
        private MultiVaultSearchItemParameters GetParameters()
        {
            var parameters = new MultiVaultSearchItemParameters();

            var datas = new List<MultiVaultSearchItemData>();
            for (var i = 0; i < SearchFieldCount; i++)
            {
                if (searchFieldView[i] != null)
                {
                    var data = searchFieldView[i].GetFieldData();
                    if (data != null)
                    {
                        datas.Add(data);
                    }
                }
            }

            parameters.Data = datas.ToArray();
            parameters.SubConnectionMode = subConnectionMode;

            return parameters;
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Disposes each outlet that is still set and clears the reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acConnections != null)
            {
                acConnections.Dispose();
                acConnections = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (mSessionMenu != null)
            {
                mSessionMenu.Dispose();
                mSessionMenu = null;
            }

            if (searchFieldView0 != null)
            {
                searchFieldView0.Dispose();
                searchFieldView0 = null;
            }

            if (searchFieldView1 != null)
            {
                searchFieldView1.Dispose();
                searchFieldView1 = null;
            }

            if (searchFieldView2 != null)
            {
                searchFieldView2.Dispose();
                searchFieldView2 = null;
            }

            if (searchFieldView3 != null)
            {
                searchFieldView3.Dispose();
                searchFieldView3 = null;
            }

            if (tvConnections != null)
            {
                tvConnections.Dispose();
                tvConnections = null;
            }
        }

        #endregion

        #region Actions

        [Outlet]
        private AppKit.NSArrayController acConnections { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private AppKit.NSMenu mSessionMenu { get; set; }

        [Outlet]
        private SearchFieldView searchFieldView0 { get; set; }

        [Outlet]
        private SearchFieldView searchFieldView1 { get; set; }

        [Outlet]
        private SearchFieldView searchFieldView2 { get; set; }

        [Outlet]
        private SearchFieldView searchFieldView3 { get; set; }

        [Outlet]
        private AppKit.NSTableView tvConnections { get; set; }

        [Action("butNavigationPane_Click:")]
        private void butNavigationPane_Click(NSObject sender)
        {
            // CurrentConnections never returns null, so only the empty check can end the method
            // here.
            var connections = this.CurrentConnections?.ToArray();

            if (connections == null || !connections.Any())
                return;

            // Keeps only connections from the first one's vault: private entries together, and
            // otherwise the same RepositoryID. Example: [A1, B1, A2] becomes [A1, A2].
            connections = connections.Where(c => c.IsPrivate == connections[0].IsPrivate && (c.IsPrivate || c.RepositoryID == connections[0].RepositoryID)).ToArray();

            if (connections[0].IsPrivate)
            {
                UIManager.ViewMode = ViewMode.PrivateVault;
            }
            else
            {
                UIManager.ViewMode = ViewMode.Default;
                var selectRep = RepositoryManager.ChangeRepository(new Guid(connections[0].RepositoryID));
            }

            // The view mode and repository are switched before selecting, so the main form looks
            // for the connections in the matching vault.
            SelectConnections(connections);
        }

        [Action("butReset_Click:")]
        private void butReset_Click(NSObject sender)
        {
            ResetButton();
        }

        [Action("butSearch_Click:")]
        private void butSearch_Click(NSObject sender)
        {
            Search();
        }

        #endregion

        #region Events

        /// <summary>
        /// A double-click closes the parent form.
        /// </summary>
        private void TvConnections_DoubleClick(object sender, EventArgs eventArgs)
        {
            // Closes the parent form on any double-click on the table, whether or not a row is
            // under the pointer.
            parentForm.Close();
        }

        /// <summary>
        /// Rebuilds the session context menu from the current selection each time the menu needs
        /// updating.
        /// </summary>
        private class DeleExtendedMenuDelegate : NSMenuDelegate
        {
            private readonly MultiVaultAdvancedSearchViewController currentVc;
            private readonly SessionMenuManager sessionMenu;

            public DeleExtendedMenuDelegate(SessionMenuManager sessionMenuManager, MultiVaultAdvancedSearchViewController vc)
            {
                sessionMenu = sessionMenuManager;
                currentVc = vc;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            public override void NeedsUpdate(NSMenu menu)
            {
                // Items are removed first, so entries from the previous opening never remain.
                menu.RemoveAllItems();

                var connections = currentVc.GetClickedOrSelectedConnections();
                // True only when every selected connection has the same RepositoryID; an empty
                // selection gives a count of 0, so the menu stays empty.
                var hasWriteRights = connections.Select(connection => connection.RepositoryID).Distinct().Count() == 1;

                // This runs before the check, so the application may switch repository even when
                // the menu ends up empty; the session menu then works against the repository that
                // is now active.
                currentVc.RepositoryChanged();

                if (!hasWriteRights) return;
                sessionMenu.SetControlStates();
                // Each session menu entry is cast to ToolStripMenuItem before it is added to the
                // native menu.
                sessionMenu.Menus.ForEach(menuItem => menu.AddItem((ToolStripMenuItem)menuItem));
            }
        }

        #endregion
    }
}
