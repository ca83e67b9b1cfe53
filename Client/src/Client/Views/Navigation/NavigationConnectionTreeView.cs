/*
 * Hosts the main connection tree together with a data source combo box and a repository switcher.
 * The constructor builds the widgets from a GTK Builder, wires the tree's events, fills the combo
 * and the repository menu, and only then subscribes to the combo's Changed signal. Picking a data
 * source clears the loaded data, sets ConnectionManager.DataSource and raises DataSourceChanged.
 * Tree selection and focus events go through HandleFocus, which either focuses the dashboard or
 * focuses the selected connection after a delay, reading and clearing CancelFocusDashboard.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RdpEmbed;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GLib;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Views.Navigation
{
    public class NavigationConnectionTreeView : BaseView //Gtk.Box
    {
        #region Constants
        /// <summary>
        /// Column indexes into the combo's ListStore, which RefreshDataSources fills as (icon,
        /// name, data source), so the name sits at 1 and the data source object at 2.
        /// </summary>
        private const int DATASOURCE_COLUMN_NAME = 1;
        private const int DATASOURCE_LIST_COLUMN_DATASOURCE = 2;
        private const int REPO_LIST_MODEL_NAME = 1;
        private const int REPO_LIST_MODEL_OBJECT = 2;
        private const int REPO_LIST_MODEL_CAN_FAVORITE = 3;
        private const int REPO_LIST_MODEL_FAVORITE_ICON = 4;
        #endregion
        
        #region Widgets
                
        [Builder.Object] private readonly Box boxDataSourceSelector;
        [Builder.Object] private readonly Box repositoryContainer;
        [Builder.Object] private readonly ComboBox dataSourceList;
        [Builder.Object] private readonly Button butDataSource;
        
        #endregion

        #region Fields
        private readonly FavoriteRepositoryMenu favoriteRepositoryMenu;
        #endregion
        
        #region Properties

        /// <summary>
        /// Comes from the favorite repository menu and can be null, so callers read it with the
        /// null-conditional operator.
        /// </summary>
        private FavoriteVaultEntity CurrentRepository => this.favoriteRepositoryMenu.CurrentRepository;

        #endregion
        
        #region Events
        
        /// <summary>
        /// Raised by OnDataSourceChanged only after ConnectionManager.DataSource already holds the
        /// new source.
        /// </summary>
        public EventHandler DataSourceChanged;
        
        #endregion
        
        #region Constructors
        
        public NavigationConnectionTreeView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first, because it fills the Builder.Object fields that every later
        /// statement uses.
        /// </summary>
        private NavigationConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationConnectionTreeView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            //remove the pink style class
            this.butDataSource.StyleContext.RemoveClass("pinkBackground");
            
            this.ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.MainConnection, OptionManager.OptionExtension.ConnectionTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"), true, false) { FixedHeightMode = true};
            this.ConnectionTree.OnDoubleClick += this.OnDoubleClick;
            this.ConnectionTree.OnTreeRightClick += this.OnTreeRightClick;
            this.ConnectionTree.OnHeaderRightClick += this.OnHeaderRightClick;
            this.ConnectionTree.OnSelectionChange += this.OnSelectionChange;
            this.ConnectionTree.OnFocusIn += this.OnFocusIn;
            this.favoriteRepositoryMenu = new FavoriteRepositoryMenu(false);
            
            // ReorderChild to index 0 puts the menu first in repositoryContainer, ahead of any
            // children the builder defined there.
            this.repositoryContainer.PackStart(this.favoriteRepositoryMenu, false, true, 0);
            this.repositoryContainer.ReorderChild(this.favoriteRepositoryMenu, 0);
            
            this.ConnectionTree.EnableDragDrop();

            //init
            this.RefreshDataSources();
            this.RefreshRepositories(false);

            // Subscribed after RefreshDataSources, so the SetActiveIter calls made while filling
            // the combo do not run OnDataSourceChanged and reset the connection manager.
            this.dataSourceList.Changed += this.OnDataSourceChanged;
          
            this.RefreshUI();
        }

        #endregion
        
        #region Accessors

        /// <summary>
        /// One-shot flag. When HandleFocus would focus the dashboard and this is true, it skips
        /// that once and then clears the flag.
        /// </summary>
        public bool CancelFocusDashboard { get; set; }
        public ConnectionTreeView ConnectionTree { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the combo rows until one holds the data source whose ID matches
        /// ConnectionManager.DataSource; Foreach stops when the callback returns true. With no
        /// match, selectedEntry stays TreeIter.Zero. If the active row changes, the Changed signal
        /// runs OnDataSourceChanged.
        /// </summary>
        public void ChangeDatasource()
        {
            TreeIter selectedEntry = TreeIter.Zero;

            var connId = ConnectionManager.DataSource.ID;

            this.dataSourceList.Model.Foreach((model, treePath, iter) =>
            {
                var ds = (BaseConnectionDataSource)this.dataSourceList.Model.GetValue(iter, DATASOURCE_LIST_COLUMN_DATASOURCE);
                
                if (connId != ds.ID)
                    return false;

                selectedEntry = iter;
                return true;
            });

            this.dataSourceList.SetActiveIter(selectedEntry);
        }

        public void RefreshDataSources()
        {
            var model = this.dataSourceList.Model as ListStore;
            model?.Clear();

            foreach (var dataSource in DataSourceManager.DataSources)
            {
                // When the model is not a ListStore, nothing is appended and the iter falls back
                // to TreeIter.Zero.
                TreeIter iter = model?.AppendValues(dataSource.ImageSmall.ToPixbuf(), dataSource.Name, dataSource) ?? TreeIter.Zero;
                if (dataSource.ID == ConnectionManager.DataSource.ID)
                    this.dataSourceList.SetActiveIter(iter);
            }
        }

        /// <summary>
        /// The switcher is shown only when all four checks pass. For example, a data source with
        /// exactly one repository fails the Length &gt; 1 test and hides it. Passing reload
        /// refreshes RepositoryManager first, so the count reflects newly added repositories.
        /// </summary>
        public void RefreshRepositories(bool reload = false)
        {
            if (reload)
                RepositoryManager.Refresh(true);

            var visible = RepositoryManager.IsSupported(EngineCurrencyManager.CurrentUIEngine)
                          && EngineCurrencyManager.CurrentUIEngine.DataSource.Security.IsRepositorySwitchSupported
                          && RepositoryManager.Repositories.Length > 1
                          && OptionManager.Options.RepositoryLocation != RepositoryLocation.Hidden;

            this.repositoryContainer.Visible = visible;

            if (!visible)
                return;

           // Vaults are loaded only when the switcher is visible; a hidden switcher returns before
           // any vault work.
           RepositoryManager.LoadVaults(DataSourceManager.CurrentUIDataSource, RepositoryManager.Repositories, reload);

            this.favoriteRepositoryMenu.LoadEngine(EngineCurrencyManager.CurrentUIEngine);
            this.favoriteRepositoryMenu.RefreshRepositories(RepositoryManager.UIEntities, reload);
        }

        /// <summary>
        /// Hidden hides the selector. Top and TopAlternate move it to child index 0. Any other
        /// location moves it to the last index, Children.Length - 1.
        /// </summary>
        public void RefreshUI()
        {
            switch (OptionManager.Options.DataSourceLocation)
            {
                case DataSourceLocation.Hidden:
                    this.boxDataSourceSelector.Visible = false;
                    break;
                case DataSourceLocation.Top:
                case DataSourceLocation.TopAlternate:
                    if (this is Gtk.Box)
                    {
                        this.boxDataSourceSelector.Visible = true;
                        ((object)this as Gtk.Box)?.ReorderChild(this.boxDataSourceSelector,0);
                    }
                    break;
                default:
                    this.boxDataSourceSelector.Visible = true;
                    ((object)this as Gtk.Box)?.ReorderChild(this.boxDataSourceSelector, this.Children.Length - 1);
                    break;
            }
        }
        #endregion

        #region Events

        private void OnDataSources(object sender, EventArgs args)
        {
            ActionManager.EditDataSource();
        }

        /// <summary>
        /// Returns early when no row is active or when DataSourceManager.DisableDataSourceChanged
        /// is set, which lets code that changes the list suppress a switch.
        /// </summary>
        private void OnDataSourceChanged(object sender, EventArgs args)
        {
            TreeIter selectedIter;
            if (!this.dataSourceList.GetActiveIter(out selectedIter) || DataSourceManager.DisableDataSourceChanged)
                return;

            using (new SetControlStatesDisabler(true))
            {
                var lsDatasource = (ListStore)this.dataSourceList.Model;
                var ds = (BaseConnectionDataSource)lsDatasource.GetValue(selectedIter, DATASOURCE_LIST_COLUMN_DATASOURCE);

                // The previous source's loaded data is cleared before the new source is assigned.
                ConnectionManager.ClearLoadedDataSource();
                ConnectionManager.DataSource = ds;

                // Appends the offline label to the row's name, so a source named Main shows as
                // Main followed by that label in parentheses. This happens only once the manager
                // reports ready.
                if (ConnectionManager.IsReady && ds.IsOffline)
                    lsDatasource.SetValue(selectedIter, DATASOURCE_COLUMN_NAME, $"{ds.Name} ({UIResources.lblOffline})");

                this.DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Folder rows and empty space have no CurrentConnection, so a double-click on them opens
        /// nothing.
        /// </summary>
        private void OnDoubleClick(IConnectionSource source)
        {
            if(source.CurrentConnection != null)
                ActionStateManager.OpenSessionState.ExecuteCommand(EngineCurrencyManager.E17132, source);
        }

        private void OnRepositoryRefresh(object sender, EventArgs args)
        {
            this.RefreshRepositories(true);
        }

        /// <summary>
        /// Opens the repository picker. A cancelled dialog (null) or the repository that is already
        /// current leaves the menu unchanged.
        /// </summary>
        private void OnRepositorySearch(object sender, EventArgs args)
        {
            var entity = ActionManager.SelectRepository(this.CurrentRepository?.Repository, RepositoryManager.Repositories,
                RegistrationManager.IsReady(EngineCurrencyManager.CurrentUIEngine), engine: this.Engine);
            
            if (entity == null || entity.ID == this.CurrentRepository?.ID)
                return;

            this.favoriteRepositoryMenu.SetRepositoryById(sender, entity.ID);
        }

        /// <summary>
        /// The using declaration disposes the menu when the handler returns.
        /// </summary>
        private void OnHeaderRightClick(Gtk.TreeViewColumn column)
        {
            using TreeViewColumnMenu menu = new TreeViewColumnMenu(column, this.ConnectionTree);
            menu.Popup();
        }
        
        private void OnTreeRightClick(IConnectionSource source)
        {
            UIManager.SessionMenuManager.GetSessionMenu(EngineCurrencyManager.E17132, source).Popup();
        }

        private void OnSelectionChange(IConnectionSource source)
        {
            EmbeddedViewManager.ConnectionDidChange(this.Engine, source);
            this.HandleFocus(source.CurrentConnection);
        }

        private void OnFocusIn(IConnectionSource source)
        {
            this.HandleFocus(source.CurrentConnection);
        }

        /// <summary>
        /// Returns at once if the connection already has focus. A connection that cannot be focused
        /// hands focus to the dashboard, but only when one is selected and AutoFocusDashboard is
        /// on; CancelFocusDashboard is cleared in that branch whether or not it skipped.
        /// </summary>
        private void HandleFocus(Connection connection)
        {
            if(EmbeddedViewManager.IsConnectionFocused(connection))
                return;

            if (!ConnectionManager.CanFocusConnection(EngineCurrencyManager.CurrentUIEngine, connection))
            {
                // a non-focusable connection was selected, the dashboard will grab the focus
                if (connection != null && OptionManager.Options.AutoFocusDashboard)
                {
                    if(!this.CancelFocusDashboard)
                        EmbeddedViewManager.FocusDashboard();

                    this.CancelFocusDashboard = false;
                }

                return;
            }

            if (OptionManager.Options.AutoFocusTabOnItemSelect)
            {
                // Runs after a 100 ms delay. The comparison uses the embedded view's connection at
                // run time, so an already open tab gets FocusContent instead of a new
                // FocusConnection.
                ThreadManager.Push((() =>
                {
                    if(EmbeddedViewManager.CurrentConnection != null && connection != null && EmbeddedViewManager.CurrentConnection.ID == connection.ID)
                        EmbeddedViewManager.CurrentEmbeddedView.FocusContent();
                    else
                        ConnectionManager.FocusConnection(connection);
                }), 100);
            }
        }

        #endregion
    }
}
