/*
 * Shows the PAM accounts of the current team folder in a tree, with a favorite-repository menu
 * above it for choosing the team folder. LoadTeamFolders fetches and registers team folders
 * through PamVaultManager and RepositoryManager and fills the menu. RefreshConnections builds the
 * tree's connection list, either from the data source directly or by turning privileged accounts
 * into connections. PamVaultManager.Connections holds the last built list, so a partial reload can
 * redraw the tree without querying again. Selection and right-click events from the tree are
 * routed to the embedded-view and session-menu managers. A data source change reloads the team
 * folders.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.Navigation
{
    public class NavigationPamConnectionTreeView : BaseView
    {
        #region Constants

        private const int TEAM_FOLDER_COLUMN_OBJECT = 2;
        
        #endregion

        #region Variables

        // controls

        [Builder.Object] private readonly Box boxPamTeamFolderSelection;

        /// <summary>
        /// Team-folder picker; its CurrentRepository supplies TeamFolder.
        /// </summary>
        private readonly FavoriteRepositoryMenu favoriteRepositoryMenu;

        // other

        private bool isLoading;

        #endregion

        public NavigationPamConnectionTreeView() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private NavigationPamConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject(
            nameof(NavigationPamConnectionTreeView)))
        {
            // autoconnect controls with variables
            builder.Autoconnect(this);

            // translate controls
            Helpers.BuilderHelper.Translate(this);
            
            // instantiate UI controls
            PamConnectionTree = new PamConnectionTreeView(builder.GetRawOwnedObject("connectionTree"));
            // The tree raises these events; the handlers below pass them on to the session menu
            // and embedded view managers.
            PamConnectionTree.OnRightClick += OnRightClick;
            PamConnectionTree.OnSelectionChange += OnSelectionChange;
                
            favoriteRepositoryMenu = new FavoriteRepositoryMenu(true);
            
            this.boxPamTeamFolderSelection.PackStart(favoriteRepositoryMenu, false, true, 0);

            // Moves the menu to index 0 so that it sits before the other children of the box.
            this.boxPamTeamFolderSelection.ReorderChild(favoriteRepositoryMenu, 0);

            // load
            LoadTeamFolders(false);
            
            // add handlers
            DataSourceManager.DataSourceChanged += OnDataSourceChanged;
        }

        #region Properties

        /// <summary>
        /// Read from EngineCurrencyManager on every access, so it always reflects the current data
        /// source engine.
        /// </summary>
        public override ConnectionEngine Engine => EngineCurrencyManager.DataSourceEngine;

        /// <summary>
        /// One-shot flag: when set, the next selection that would focus the dashboard skips it, and
        /// the flag is then reset.
        /// </summary>
        public bool CancelFocusDashboard { get; set; }

        public PamConnectionTreeView PamConnectionTree { get; }

        public PamTeamFolderViewModel TeamFolder => this.favoriteRepositoryMenu.CurrentRepository.PamVault;

        #endregion

        #region API

        public void LoadPamConnections(bool isFullLoad = true, bool saveStates = true)
        {
            this.RefreshConnections(isFullLoad, saveStates);
        }

        public void LoadStates(bool firstLoad = false)
        {
            PamConnectionTree.LoadStates();
        }

        /// <summary>
        /// isLoading is true only while this method runs.
        /// </summary>
        public void LoadTeamFolders(bool reload = false)
        {
            this.isLoading = true;

            try
            {
                // The non-short-circuit | evaluates both operands. The server is queried when no
                // team folders are cached or when a reload is requested.
                if (PamVaultManager.TeamFolders(this.Engine) == null | reload)
                {
                    PamVaultManager.GetPamVaultsFromServer(this.Engine);
                }

                RepositoryManager.LoadPamVaults(ConnectionManager.DataSource, PamVaultManager.TeamFolders(this.Engine), reload, null, false);

                this.favoriteRepositoryMenu.LoadEngine(Engine);
                this.favoriteRepositoryMenu.RefreshRepositories(PamVaultManager.TeamFolders(this.Engine)
                    .Select(model => new FavoriteVaultEntity(model)), false);
            }
            finally
            {
                this.isLoading = false;
                // This runs in finally, so the menu selection is reset to
                // PamVaultManager.CurrentTeamFolder even if loading threw.
                this.favoriteRepositoryMenu.CurrentRepository = new FavoriteVaultEntity(PamVaultManager.CurrentTeamFolder);
            }
        }

        /// <summary>
        /// An account without an Id is ignored. The account is fetched again by Id, and the method
        /// returns quietly if the data source is not an RDMSConnectionDataSource, has no client, or
        /// finds no account.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel account)
        {
            if (account?.Id == null)
            {
                return;
            }
            
            var freshAccount = (EngineCurrencyManager.DataSourceEngine.DataSource as RDMSConnectionDataSource)?.Client?.GetPamAccount((Guid)account.Id);
            if (freshAccount == null)
            {
                return;
            }
                
            PamConnectionTree.RefreshAccount(freshAccount);
            
            // Main form control states are refreshed after the tree entry is replaced.
            UIManager.FrmMain.SetControlStates();
        }

        /// <summary>
        /// isFullLoad false redraws from the cached PamVaultManager.Connections. True rebuilds the
        /// list from the data source. saveStates captures the tree's state before it is replaced.
        /// </summary>
        public void RefreshConnections(bool isFullLoad, bool saveStates = true)
        {
            LoadEngine(Engine);

            if (!PamVaultManager.IsCurrent)
            {
                return;
            }

            // While logged off, the cache and the tree are both emptied, and the title is set to
            // an empty string.
            if (Engine.DataSource.Context.IsInLogOffState)
            {
                PamVaultManager.Connections = [];
                PamConnectionTree.LoadConnectionList([], "");
                return;
            }

            // One attempt is made to load team folders; if there is still no current folder, the
            // view is cleared as in the logged-off case.
            if (PamVaultManager.CurrentTeamFolder == null)
            {
                this.LoadTeamFolders();

                if (PamVaultManager.CurrentTeamFolder == null)
                {
                    PamVaultManager.Connections = [];
                    PamConnectionTree.LoadConnectionList([], "");
                    return;
                }
            }

            // Partial load: no data source call is made; the cached list is reloaded under the
            // current folder name and the saved states are restored.
            if (!isFullLoad)
            {
                if (saveStates)
                {
                    PamConnectionTree.SaveTreeState();
                }

                PamConnectionTree.LoadConnectionList(PamVaultManager.Connections, PamVaultManager.CurrentTeamFolder.Name);
                LoadStates();

                return;
            }

            var query = new PamAccountQueryParameters
            {
                VaultId = PamVaultManager.CurrentTeamFolder.Id,
                PageNumber = 1
            };

            var dataSource = EngineCurrencyManager.DataSourceEngine.DataSource.Pam;

            List<Connection> connections;

            // Data sources that can return connections directly skip the account-to-connection
            // conversion below.
            if (dataSource.CanGetPamConnections)
            {
                connections = dataSource.GetPamConnections(PamVaultManager.CurrentTeamFolder.Id).ToList();
            }
            else
            {
                // An empty or null account result clears both the cache and the tree.
                var accounts = dataSource.GetAllPrivilegedAccounts(query);
                if (ArrayUtils.IsNullOrEmpty(accounts))
                {
                    PamVaultManager.Connections = [];
                    PamConnectionTree.LoadConnectionList([], "");
                    return;
                }

                connections = new List<Connection>();

                foreach (PamAccountViewModel account in accounts)
                {
                    // The first path segment is dropped and the rest are rejoined with
                    // backslashes. For example, FolderName "Root/Servers/Web" splits into Root,
                    // Servers and Web, keeps Servers and Web, and gives the group "Servers\Web".
                    var folders = string.IsNullOrEmpty(account.FolderName)
                        ? Array.Empty<string>()
                        : account.FolderName.Split('/', '\\').Skip(1).ToArray();
                    var folderName = string.Join("\\", folders);
                    
                    // A group entry is added only when no entry yet has that name, so each folder
                    // path yields at most one group. Only the full path becomes a group entry, not
                    // intermediate levels such as "Servers".
                    if (!string.IsNullOrEmpty(folderName) && connections.All(c => c.Name != folderName))
                    {
                        connections.Add(new()
                        {
                            ConnectionType = ConnectionType.PAMEntry,
                            Name = folderName,
                            Group = folderName,
                            PAM =
                            {
                                PamType = PamConnectionType.PamPasswordVaultGroup
                            }
                        });
                    }
                
                    var connection = new Connection
                    {
                        ConnectionType = ConnectionType.PAMEntry,
                        Name = account.Label,
                        Group = folderName,
                        ImageName = account.ImageName ?? "",
                        Image = account.ImageBytes
                    };
                
                    // PAMManager.AssignConnection is applied to the connection before it is added
                    // to the list.
                    PAMManager.AssignConnection(connection, account);
                
                    connections.Add(connection);
                }
            }

            // Tree state is saved before the list is replaced so that LoadStates can restore it
            // afterwards.
            if (saveStates)
            {
                PamConnectionTree.SaveTreeState();
            }

            // The cache is updated so that later partial loads redraw this same list.
            PamVaultManager.Connections = connections.ToArray();
            PamConnectionTree.LoadConnectionList(connections.ToArray(), PamVaultManager.CurrentTeamFolder.Name);

            LoadStates(true);
        }

        public void SaveStates()
        {
            PamConnectionTree.SaveTreeState();
        }

        #endregion

        #region Event handlers

        private void OnRightClick(IConnectionSource source)
        {
            UIManager.SessionMenuManager
                .GetSessionMenu(this.Engine, source)
                .Popup();
        }

        /// <summary>
        /// Unlike the personal tree, this uses CurrentConnectionWithGroup and honours
        /// CancelFocusDashboard.
        /// </summary>
        private void OnSelectionChange(IConnectionSource source)
        {
            EmbeddedViewManager.ConnectionDidChange(this.Engine, source);

            Connection connection = source.CurrentConnectionWithGroup;

            if (EmbeddedViewManager.IsConnectionFocused(connection))
            {
                return;
            }

            if (!ConnectionManager.CanFocusConnection(this.Engine, connection))
            {
                // The dashboard is focused only for a non-null connection that cannot be focused,
                // and only when AutoFocusDashboard is on. CancelFocusDashboard is cleared in
                // either case, so it suppresses at most one focus.
                if (connection != null && OptionManager.Options.AutoFocusDashboard)
                {
                    if (!CancelFocusDashboard)
                    {
                        EmbeddedViewManager.FocusDashboard();
                    }

                    CancelFocusDashboard = false;
                }

                return;
            }

            if (OptionManager.Options.AutoFocusTabOnItemSelect)
            {
                // Focusing is queued through ThreadManager.Push instead of running inline in the
                // selection handler.
                ThreadManager.Push(() =>
                {
                    ConnectionManager.FocusConnection(connection);
                }, 100);
            }
        }

        /// <summary>
        /// Ignored when the engine does not support PAM; otherwise team folders are fetched from
        /// the server again.
        /// </summary>
        private void OnDataSourceChanged(object sender, DataSourceChangedEventArgs args)
        {
            if (!PamVaultManager.IsSupported(this.Engine))
            {
                return;
            }
            
            LoadTeamFolders(true);
        }

        private void OnSelectTeamFolder(object sender, EventArgs args)
        {
            var pamTeamFolder = UIManager.SelectPamTeamFolder(this.TeamFolder, PamVaultManager.TeamFolders(this.Engine), true);

            if (pamTeamFolder == null)
            {
                return;
            }
            
            this.favoriteRepositoryMenu.SetRepositoryById(sender, pamTeamFolder.Id);
        }

        #endregion
    }
}
