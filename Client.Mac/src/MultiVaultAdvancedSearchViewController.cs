/*
 * Searches connections across several vaults in a macOS view. Four search-field controllers supply
 * the criteria, and Search combines them into one parameter object, runs the multi-vault search
 * and stores the results in a list. That list is projected into ConnectionModel objects for the
 * array controller behind the table. Table selection is read back through GetSelectedConnections,
 * which feeds the CurrentConnection family of properties used by the session menu manager and
 * other callers. Before a row is opened or its context menu is built, RepositoryChanged aligns the
 * application's view mode and active repository with the selected rows. AwakeFromNib must run
 * first, since it creates the field controllers that searching reads.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiVaultAdvancedSearchViewController")]
    public class MultiVaultAdvancedSearchViewController : BaseViewController, IConnectionSourceMac, IConnectionSource, IAdvancedSearch
    {
        public event EventHandler OnAfterLoadConnections;
        /// <summary>
        /// AwakeFromNib creates one field controller per search row. Its four AttachViewToSuperView
        /// calls index controllers 0 to 3 directly, so this value and the four searchFieldView
        /// outlets must change together.
        /// </summary>
        private const int SearchFieldCount = 4;
        private readonly IMultiVaultAdvancedSearchForm _parentForm;
        /// <summary>
        /// Copied into every parameter object built by GetCurrentsearchItemParameters.
        /// </summary>
        private readonly SearchItemSubConnectionMode _subConnectionMode;
        private NSArrayController _acConnections;
        /// <summary>
        /// Read through the exported connectionListModel key. LoadConnectionList replaces the whole
        /// array rather than editing it in place.
        /// </summary>
        private ConnectionModel[] _connectionListModel;
        private string _currentSearchItemParametersName = string.Empty;
        private HeaderView _hvHeaderView;
        private NSMenu _mSessionMenu;
        /// <summary>
        /// Holds the results of the last search and is the source for LoadConnectionList and
        /// SetSearchCount. RepositoryChanged swaps entries in place, and ResetFields clears it.
        /// </summary>
        private List<Connection> _searchedConnections = new List<Connection>();
        /// <summary>
        /// Stays null until AwakeFromNib fills it; RefreshSearchFields guards against that state.
        /// </summary>
        private MultiVaultsearchFieldViewController[] _searchFieldController;
        private SearchFieldView _searchFieldView0;
        private SearchFieldView _searchFieldView1;
        private SearchFieldView _searchFieldView2;
        private SearchFieldView _searchFieldView3;
        private bool _searchIsExecuted;
        /// <summary>
        /// Holds text such as "3 " followed by the plural item label; SetSearchCount builds it.
        /// </summary>
        private string _searchCount;
        private SessionMenuManager _sessionMenuManager;
        private bool _Loading;
        private NSTableView _tvConnections;
        public MultiVaultAdvancedSearchViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MultiVaultAdvancedSearchViewController(NSCoder coder) : base(coder)
        {
        }


        public MultiVaultAdvancedSearchViewController(IMultiVaultAdvancedSearchForm parentForm) : base((string)"MultiVaultAdvancedSearchView", NSBundle.MainBundle)
        {
            this._parentForm = parentForm;
        }
        [Outlet]
        private NSArrayController acConnections
        {
            get { return this._acConnections; }
            set { this._acConnections = value; }
        }
        [Outlet]
        private HeaderView hvHeaderView
        {
            get { return this._hvHeaderView; }
            set { this._hvHeaderView = value; }
        }
        [Outlet]
        private NSMenu mSessionMenu
        {
            get { return this._mSessionMenu; }
            set { this._mSessionMenu = value; }
        }
        [Outlet]
        private SearchFieldView searchFieldView0
        {
            get { return this._searchFieldView0; }
            set { this._searchFieldView0 = value; }
        }
        [Outlet]
        private SearchFieldView searchFieldView1
        {
            get { return this._searchFieldView1; }
            set { this._searchFieldView1 = value; }
        }
        [Outlet]
        private SearchFieldView searchFieldView2
        {
            get { return this._searchFieldView2; }
            set { this._searchFieldView2 = value; }
        }
        [Outlet]
        private SearchFieldView searchFieldView3
        {
            get { return this._searchFieldView3; }
            set { this._searchFieldView3 = value; }
        }
        [Outlet]
        private NSTableView tvConnections
        {
            get { return this._tvConnections; }
            set { this._tvConnections = value; }
        }
        /// <summary>
        /// The setter wraps the assignment in WillChangeValue and DidChangeValue, so observers of
        /// the connectionListModel key see each new array.
        /// </summary>
        [Export("connectionListModel")]
        public ConnectionModel[] ConnectionListModel
        {
            get { return this._connectionListModel; }
            set { this.WillChangeValue("connectionListModel"); this._connectionListModel = value; this.DidChangeValue("connectionListModel"); }
        }

        /// <summary>
        /// Returns the first refreshed selected connection, or null when nothing is selected.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                var cons = this.CurrentConnections;
                return cons.IsNullOrEmpty() ? null : cons[0];
            }
        }

        public ConnectionModel CurrentConnectionModel
        {
            get
            {
                Connection connection = this.CurrentConnection;
                if (connection == null)
                {
                    return null;
                }
                return new ConnectionModel(connection);
            }
        }

        /// <summary>
        /// Each read takes the current table selection from GetSelectedConnections and refreshes it
        /// through ConnectionManager.RefreshConnections. A null or empty result becomes an empty
        /// array, so callers can index after a length check without a null test. The properties
        /// below read it again on every access.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                var currentConnection = ConnectionManager.RefreshConnections(this.GetSelectedConnections()).Connections;
                return currentConnection.IsNullOrEmpty() ? new Connection[] { } : currentConnection; 
            }
        }

        /// <summary>
        /// This table has no separate group rows, so the "with groups" view is the same list.
        /// CurrentConnectionWithGroup reads it twice, which runs the refresh twice.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups
        { 
            get
            {
                return this.CurrentConnections;
            }
        }

        public Connection CurrentConnectionWithGroup
        {
            get
            {
                if (this.CurrentConnectionsWithGroups.Length == 0)
                {
                    return null;
                }
                return this.CurrentConnectionsWithGroups[0];
            }
        }

        /// <summary>
        /// CurrentConnectionsWithGroups returns CurrentConnections, and CurrentConnection is
        /// element 0 of that list. Either branch therefore yields the first selected connection;
        /// the Kernel flag only decides which property is read.
        /// </summary>
        public Connection CurrentFocusedConnection
        {
            get
            {
                if (this.CurrentConnectionsWithGroups.IsNullOrEmpty())
                {
                    return null;
                }

                if (Kernel.FocusOnFirstConnectionWithGroup)
                {
                    return this.CurrentConnectionsWithGroups[0];
                }

                return this.CurrentConnection;
            }
        }

        /// <summary>
        /// IsGroupSelected returns a constant false, so this property and CurrentGroupConnection
        /// return null.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                if (this.IsGroupSelected)
                {
                    return this.GetSelectedConnections()[0].Group;
                }
                return null;
            }
        }

        public Connection CurrentGroupConnection
        {
            get
            {
                if (this.IsGroupSelected)
                {
                    return this.GetSelectedConnections()[0];
                }
                return null;
            }
        }

        [Export("currentSearchItemParametersName")]
        public string CurrentSearchItemParametersName
        {
            get { return this._currentSearchItemParametersName; }
            set { this.WillChangeValue("currentSearchItemParametersName"); this._currentSearchItemParametersName = value; this.DidChangeValue("currentSearchItemParametersName"); }
        }

        public ITreeListNode[] CurrentSelectedNodes
        {
            get
            {
                return null;
            }
        }

        public bool IsConnectionRootSelected
        {
            get
            {
                return false;
            }
        }

        public bool IsGroupSelected
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Raises key-value notifications for isSearchExecuted. Search sets it to true and
        /// ResetFields sets it back to false.
        /// </summary>
        [Export("isSearchExecuted")]
        public bool IsSearchExecuted
        {
            get { return this._searchIsExecuted; }
            set { this.WillChangeValue("isSearchExecuted"); this._searchIsExecuted = value; this.DidChangeValue("isSearchExecuted"); }
        }

        /// <summary>
        /// The setter is private, so only this class can change the flag.
        /// </summary>
        public bool Loading
        {
            get
            {
                return this._Loading;
            }
            private set
            {
                this._Loading = value;
            }
        }

        public ConnectionRootType RootType
        {
            get
            {
                return ConnectionRootType.ConnectionTree;
            }
        }

        [Export("searchCount")]
        public string SearchCount
        {
            get { return this._searchCount; }
            set { this.WillChangeValue("searchCount"); this._searchCount = value; this.DidChangeValue("searchCount"); }
        }

        public TreeListNode SelectedNode
        {
            get
            {
                return null;
            }
        }

        public string SelectedNodeKey
        {
            get
            {
                return "-";
            }
        }

        /// <summary>
        /// Hides the base View with a cast. It throws InvalidCastException if the nib's root view
        /// is of another type.
        /// </summary>
        public new MultiVaultAdvancedSearchView View
        {
            get
            {
                return (MultiVaultAdvancedSearchView)base.View;
            }
        }

        /// <summary>
        /// The table's ClickedRow is -1 when no row was clicked. The property is therefore true
        /// after a row click, such as a right-click or double-click, or when the array controller
        /// holds any selection.
        /// </summary>
        private bool HasClickedRow
        {
            get { return (this.tvConnections.ClickedRow > -1) || this.acConnections.SelectedObjects.Any(); }
        }

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.IsSearchExecuted = false;
            // The session menu manager takes this controller as its Source, so the menu's commands
            // act on this table's selection.
            this._sessionMenuManager = new SessionMenuManager(SessionMenuMode.Default);
            this._sessionMenuManager.Source = this;
            this.hvHeaderView.Image = ImageResources.RibbonMultiVaultAdvancedSearchLarge;
            this.hvHeaderView.Title = UIResources.gbMultiVaultAdvancedSearch;
            this._searchFieldController = new MultiVaultsearchFieldViewController[SearchFieldCount];

            // Attach the view of the controller to the parent view

            for (int i = 0; i < SearchFieldCount; i++)
            {
                // Every row starts on the connection-name criterion; ResetFields returns each row
                // to the same choice.
                this._searchFieldController[i] = new MultiVaultsearchFieldViewController(this, SearchItemType.ConnectionName);                
            }

            // Each controller's view is pinned inside its placeholder outlet so it resizes with
            // it.
            this.AttachViewToSuperView(this.searchFieldView0, this._searchFieldController[0].View);
            this.AttachViewToSuperView(this.searchFieldView1, this._searchFieldController[1].View);
            this.AttachViewToSuperView(this.searchFieldView2, this._searchFieldController[2].View);
            this.AttachViewToSuperView(this.searchFieldView3, this._searchFieldController[3].View);

            // Binding

            var imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);

            // Binds the first column to each arranged model's Image value, which the transformer
            // converts from an index in the small image list into a picture.
            this.tvConnections.TableColumns()[0].Bind("value", this.acConnections, "arrangedObjects.Image", new NSObjectExtensions.BindingOptions() { ValueTransformer = imageListIndexToImageTransformer });

            this.tvConnections.DoubleClick += TvConnections_DoubleClick;
            // The delegate rebuilds the context menu each time it opens; see NeedsUpdate.
            this.mSessionMenu.Delegate = new MultiVaultAdvancedSearchViewMenuDelegate(this._sessionMenuManager, this);
        }

        #endregion

        #region Actions

        [Action("butNavigationPane_Click:")]
        private void butNavigationPane_Click(NSObject sender)
        {
            // CurrentConnections never returns null, so the empty check below is what protects the
            // access to connections[0].
            var connections = this.CurrentConnections.ToArray();

            if (connections == null || !connections.Any())
            {
                return;
            }
            // Keeps only connections in the same scope as the first one: same IsPrivate value and,
            // for non-private ones, the same RepositoryID. For example, if the selection is [A in
            // repo R1, B in repo R2, C private], only A remains. B is dropped for its repository
            // and C for being private.
            connections = connections.Where(connection => connection.IsPrivate == connections[0].IsPrivate && (connection.IsPrivate || connection.RepositoryID == connections[0].RepositoryID)).ToArray();
            if (connections[0].IsPrivate)
            {
                Kernel.ConnectionViewMode = ViewMode.PrivateRepository;
            }
            else
            {
                Kernel.ConnectionViewMode = ViewMode.Multiple;
                // RepositoryID is parsed with the Guid constructor, which throws FormatException
                // for text that is not a GUID.
                bool successfullyLoaded = RepositoryManager.ChangeRepository(new Guid(connections[0].RepositoryID));
            }

            // Forwards the filtered connections to the main window's tree through
            // SelectConnections.
            this.SelectConnections(connections);
        }

        [Action("butReset_Click:")]
        private void butReset_Click(NSObject sender)
        {
            this.ResetFields();
        }

        [Action("butSearch_Click:")]
        private void butSearch_Click(NSObject sender)
        {
            this.Search();
        }

        #endregion

        #region IConnectionSourceMac Members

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

        /// <summary>
        /// Rebuilds the model array from scratch on every call. An empty result list gives an empty
        /// array, not null, and assigning the property raises the change notification.
        /// </summary>
        public void LoadConnectionList()
        {
            List<ConnectionModel> connectionModels = new List<ConnectionModel>();
            foreach (Connection connection in this._searchedConnections)
            {
                connectionModels.Add(new ConnectionModel(connection));
            }
            this.ConnectionListModel = connectionModels.ToArray();
        }

        public void NotifyCurrentConnectionListChanged()
        {
            
        }

        /// <summary>
        /// The guard keeps this a no-op when it is called before AwakeFromNib has created the
        /// controllers.
        /// </summary>
        public void RefreshSearchFields()
        {
            if (this._searchFieldController != null && this._searchFieldController.Length > 0)
            {
                this._searchFieldController.ForEach(x => x.RefreshSearchField());
            }
        }

        /// <summary>
        /// Refreshing re-runs the search with the current field values rather than reloading the
        /// old result list. RefreshViewChangeRepository does the same.
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            this.Search();
        }

        /// <summary>
        ///     Refresh the view to take into the account a potential repository change
        /// </summary>
        /// <param name="checkOnline"></param>
        public void RefreshViewChangeRepository(bool checkOnline)
        {
            this.Search();
        }

        public void SaveSearchItemParametersModified()
        {
            
        }

        /// <summary>
        /// Returns quietly when the current data source cannot search across vaults. In that case
        /// the previous results and count stay on screen.
        /// </summary>
        public void Search()
        {
            if (!DataSourceManager.DataSource.SupportMultiVaultSearch)
            {
                return;
            }

            MultiVaultSearchItemParameters searchItemParameters = this.GetCurrentsearchItemParameters();

            // The status text is set before the search call and cleared after it returns.
            Kernel.UIService.SetText(MsgResources.Searching);
            
            Connection[] results = MultiVaultAdvancedSearchManager.Search(searchItemParameters);
            Kernel.UIService.SetText(string.Empty);
            // The new results replace the old list. The model array, the executed flag and the
            // count are then updated from it in that order.
            this._searchedConnections = results.ToList();

            this.LoadConnectionList();
            this.IsSearchExecuted = true;
            this.SetSearchCount();
        }

        /// <summary>
        /// Selects the clicked row without extending the selection. It does nothing when ClickedRow
        /// is -1.
        /// </summary>
        public void SelectClickedRow()
        {
            nint rowIndex = this.tvConnections.ClickedRow;

            if (rowIndex != -1)
            {
                this.tvConnections.SelectRow(rowIndex, false);
            }
        }

        public void SelectConnection(Connection connection, bool extendSelection)
        {
            LogManager.LogSilentError("Not implemented", true);
        }

        public void SelectConnection(Connection connection)
        {
            this.SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections)
        {
            this.SelectConnections(connections, false);
        }

        /// <summary>
        /// Selection is delegated to the main window's connection tree and does not change this
        /// table. Nothing happens when there is no main form or the array is null or empty.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            if (connections == null || !connections.Any())
            {
                return;
            }

            if (Kernel.UIService.FrmMain != null)
            {
                Kernel.UIService.FrmMain.SelectConnections(connections, false);
            }
        }

        /// <summary>
        /// Walks the arranged (displayed) objects so that index i matches table row i. It selects
        /// the first group-type connection whose Group equals groupName and then stops.
        /// </summary>
        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            if (this.ConnectionListModel == null)
            {
                return;
            }

            var arrangedModels = this.acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray();

            for (int i = 0; i < arrangedModels.Length; i++)
            {
                Connection connection = arrangedModels[i].Connection;

                if (connection.ConnectionType == ConnectionType.Group)
                {
                    if (connection.Group == groupName)
                    {
                        this.tvConnections.SelectRow(i, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For example, 0 gives "0 " plus lblItem, 1 gives lblItem, and 5 gives "5 " plus lblItems.
        /// Invariant culture keeps the digits free of locale formatting.
        /// </summary>
        public void SetSearchCount()
        {
            var count = this._searchedConnections.Count();
            var text = count.ToString(CultureInfo.InvariantCulture) + " " + (count > 1 ? UIResources.lblItems : UIResources.lblItem);
            this.SearchCount = text;
        }

        /// <summary>
        ///     Repository has changed..
        /// </summary>
        public void RepositoryChanged()
        {
            // The selected row indexes are captured before LoadConnectionList replaces the table
            // content, so the same rows can be reselected at the end.
            Connection[] connections = this.GetSelectedConnections();
            NSIndexSet rows = this.tvConnections.SelectedRows;

            if (!connections.Any())
            {
                return;
            }

            // Private connections map to an empty key, so any number of private ones count as one
            // scope. For example, [private, private] gives one key and true, while [R1, private]
            // gives two keys and false.
            bool oneRepo = connections.Select(x => x.IsPrivate ? string.Empty : x.RepositoryID).Distinct().Count() == 1;
            // True when the current view mode already matches the kind of the first connection:
            // private mode for a private connection, multiple mode for a shared one.
            bool samePrivateRepo = (Kernel.ConnectionViewMode == ViewMode.PrivateRepository && connections[0].IsPrivate) || (Kernel.ConnectionViewMode == ViewMode.Multiple && !connections[0].IsPrivate);

            // Returns early when the selection is in one scope, the first connection's repository
            // is already active and the view mode matches, so nothing needs switching.
            if (oneRepo && connections[0] != null && connections[0].RepositoryID == RepositoryManager.RepositoryID && samePrivateRepo)
            {
                return;
            }

            // A selection spanning several repositories, or mixing private and shared connections,
            // leaves the mode and repository unchanged.
            if (!oneRepo)
            {
                return;
            }

            if (connections[0].IsPrivate)
            {
                Kernel.ConnectionViewMode = ViewMode.PrivateRepository;
            }
            else
            {
                Kernel.ConnectionViewMode = ViewMode.Multiple;
                bool successfullyLoaded = RepositoryManager.ChangeRepository(new Guid(connections[0].RepositoryID));
            }

            // The IDs and repository of the selection drive the in-place replacement below.
            Guid[] connectionIDs = connections.Select(x => x.ID).ToArray();
            string repositoryId = connections[0].RepositoryID;


            // Replace connection with new reference
            for (var i = 0; i < this._searchedConnections.Count(); i++) 
            {
                // Each result from that repository whose ID was selected is replaced with the
                // instance the data source engine returns. The old object is kept when
                // FindConnection yields null. Replacement is in place, so the list keeps its
                // length and order.
                Connection connection = this._searchedConnections[i];
                if (connection.RepositoryID == repositoryId) // Only for the current repo, since we don't refresh the DS with the memory one for other repo
                {
                    if (connectionIDs.Contains(connection.ID)) 
                    {
                        this._searchedConnections[i] = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID, null) ?? connection;
                    }
                }
            }


            this.LoadConnectionList();

            // Restores the selection saved at the start by row index, extending it.
            this.tvConnections.SelectRows(rows, true);
            // Asks the main form to refresh its repository display after the switch.
            Kernel.UIService.FrmMain.RefreshRepositories();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes each designer outlet that is set and nulls its backing field, so a second call
        /// finds nothing left to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acConnections != null)
            {
                this.acConnections.Dispose();
                this.acConnections = null;
            }

            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }

            if (this.mSessionMenu != null)
            {
                this.mSessionMenu.Dispose();
                this.mSessionMenu = null;
            }

            if (this.searchFieldView0 != null)
            {
                this.searchFieldView0.Dispose();
                this.searchFieldView0 = null;
            }

            if (this.searchFieldView1 != null)
            {
                this.searchFieldView1.Dispose();
                this.searchFieldView1 = null;
            }

            if (this.searchFieldView2 != null)
            {
                this.searchFieldView2.Dispose();
                this.searchFieldView2 = null;
            }

            if (this.searchFieldView3 != null)
            {
                this.searchFieldView3.Dispose();
                this.searchFieldView3 = null;
            }

            if (this.tvConnections != null)
            {
                this.tvConnections.Dispose();
                this.tvConnections = null;
            }
        }

        private void AttachViewToSuperView(NSView superView, NSView viewToAttach)
        {
            // Autoresizing-mask translation is switched off so the mask does not add constraints
            // that conflict with the four edge constraints below.
            viewToAttach.TranslatesAutoresizingMaskIntoConstraints = false;
            superView.AddSubview(viewToAttach);


            // Pins left, top, right and bottom edges with multiplier 1 and constant 0, so the
            // child fills its placeholder exactly.
            superView.AddConstraints(new[] {  NSLayoutConstraint.Create(viewToAttach, NSLayoutAttribute.Left, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Left, 1, 0),
                                              NSLayoutConstraint.Create(viewToAttach, NSLayoutAttribute.Top, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Top, 1, 0),
                                              NSLayoutConstraint.Create(viewToAttach, NSLayoutAttribute.Right, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Right, 1, 0),
                                              NSLayoutConstraint.Create(viewToAttach, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Bottom, 1, 0)});            
        }

        /// <summary>
        /// A clicked row takes priority over the selection only when fewer than two objects are
        /// selected. With rows 2 and 5 selected, a right-click on row 7 returns rows 2 and 5. With
        /// only row 2 selected, it returns row 7. With no click and no selection, it returns an
        /// empty array.
        /// </summary>
        private Connection[] GetSelectedConnections()
        {
            if (this.HasClickedRow)
            {
                if (this.tvConnections != null)
                {
                    if (this.acConnections != null)
                    {
                        if (this.tvConnections.ClickedRow > -1)
                        {
                            if (this.acConnections.SelectedObjects.Length < 2)
                            {
                                // ClickedRow indexes the arranged objects, so the lookup goes
                                // through them rather than the raw content.
                                return new Connection[]{ this.acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray()[(long) this.tvConnections.ClickedRow].Connection};
                            }
                        }

                        // Without a usable clicked row, returns the array controller's selected
                        // models mapped to their connections.
                        return this.acConnections.SelectedObjects.Cast<ConnectionModel>().ToArray().Select(connectionModel => connectionModel.Connection).ToArray();
                    }
                }
            }
            return new Connection[0];
        }

        /// <summary>
        /// Every field returns to the connection-name criterion before the results are cleared. The
        /// table then empties through LoadConnectionList, and the executed flag is lowered.
        /// </summary>
        private void ResetFields()
        {
            foreach (MultiVaultsearchFieldViewController fieldViewController in this._searchFieldController)
            {
                fieldViewController.SelectSearchItem(SearchItemType.ConnectionName);
            }

            if (this._searchedConnections == null)
            {
                return;
            }

            this._searchedConnections.Clear();
            this.LoadConnectionList();
            this.IsSearchExecuted = false;
        }

        /// <summary>
        /// Skips null controllers and fields that return null data, keeping the rest in field
        /// order. For example, if fields 1 and 3 return null, Data holds two entries, from fields 0
        /// and 2.
        /// </summary>
        private MultiVaultSearchItemParameters GetCurrentsearchItemParameters()
        {
            MultiVaultSearchItemParameters searchItemParameters = new MultiVaultSearchItemParameters();
            List<MultiVaultSearchItemData> data = new List<MultiVaultSearchItemData>();

            for (int i = 0; i < SearchFieldCount; i++)
            {
                if (this._searchFieldController[i] != null)
                {
                    MultiVaultSearchItemData d = this._searchFieldController[i].GetFieldData();
                    if (d != null)
                    {
                        data.Add(d);
                    }
                }
            }
            searchItemParameters.Data = data.ToArray();

            searchItemParameters.SubConnectionMode = this._subConnectionMode;

            return searchItemParameters;
        }

        /// <summary>
        /// ClickedRow is -1 when the double-click lands outside any row, such as on empty space.
        /// </summary>
        private void TvConnections_DoubleClick(object sender, EventArgs e)
        {
            nint rowIndex = this.tvConnections.ClickedRow;

            if (rowIndex == -1)
            {
                return;
            }

            if (this.acConnections.Content != null)
            {
                // RepositoryChanged runs first so the active repository and view mode match the
                // clicked connection before it is opened. The connection opens in the default mode
                // from the options.
                this.RepositoryChanged();
                // ClickedRow indexes the arranged (sorted/filtered) objects, so the lookup goes
                // through them to get the row the user clicked.
                ConnectionModel connection = this.acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray()[(long)rowIndex];
                if (connection != null)
                {
                    var connectionResult = ActionManager.OpenConnection(connection.Connection, OptionManager.Options.NavBarDefaultOpenConnectionMode);
                }
            }
        }

        #endregion

        /// <summary>
        /// Context-menu delegate that rebuilds the session menu from the controller's current
        /// selection each time the menu opens.
        /// </summary>
        private class MultiVaultAdvancedSearchViewMenuDelegate : NSMenuDelegate
        {
            private readonly MultiVaultAdvancedSearchViewController _controller;
            private readonly SessionMenuManager _sessionMenuManager;

            public MultiVaultAdvancedSearchViewMenuDelegate(SessionMenuManager sessionMenuManager, MultiVaultAdvancedSearchViewController controller)
            {
                this._sessionMenuManager = sessionMenuManager;
                this._controller = controller;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Items are removed on every update, so the menu only ever shows the current state.
            /// Unlike RepositoryChanged, oneRepo here uses the raw RepositoryID. An empty selection
            /// gives a count of zero, and a multi-repository selection gives more than one; either
            /// way the menu stays empty.
            /// </summary>
            public override void NeedsUpdate(NSMenu menu)
            {
                menu.RemoveAllItems();

                bool oneRepo = this._controller.GetSelectedConnections().Select(x => x.RepositoryID).Distinct().Count() == 1;
                this._controller.RepositoryChanged();

                if (oneRepo)
                {
                    // Control states are updated against the current selection before the items
                    // are added. Each item is cast to ToolStripMenuItem before it is added.
                    this._sessionMenuManager.SetControlStates();

                    this._sessionMenuManager.Menus.ForEach(menuItem =>
                    {
                        menu.AddItem((ToolStripMenuItem)menuItem);
                    });


                }
            }
        }
    }
}
