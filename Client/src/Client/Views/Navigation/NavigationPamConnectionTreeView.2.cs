/*
 * Shows the privileged-account tree for the currently selected team folder, with a favorites menu
 * for choosing the folder. LoadTeamFolders fetches folders into PamVaultManager and fills the
 * menu. RefreshConnections reads PamVaultManager.CurrentTeamFolder and either redisplays the
 * cached PamVaultManager.Connections or rebuilds them from the data source, then hands them to
 * PamConnectionTree. Tree events go to the embedded view, focus and session menu managers, and a
 * data source change reloads the folders.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Linq;
using UI = Gtk.Builder.ObjectAttribute;
using Utils = Client.Utils.Utils;

namespace Client.Views.Navigation
{
    public class NavigationPamConnectionTreeView : Gtk.Box
    {
        [UI] private readonly Gtk.Box? boxPamTeamFolderSelection = null;
        private const int TEAM_FOLDER_COLUMN_OBJECT = 2;
        private readonly FavoriteRepositoryMenu favoriteRepositoryMenu;
        /// <summary>
        /// Set to true for the duration of LoadTeamFolders and reset in its finally block.
        /// </summary>
        private bool isLoading;

        public NavigationPamConnectionTreeView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationPamConnectionTreeView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("NavigationPamConnectionTreeView"))
        {
            builder.Autoconnect(this);

            this.Translate();

            PamConnectionTree = new PamConnectionTreeView(builder.GetRawOwnedObject("connectionTree"));
            PamConnectionTree.OnRightClick += OnRightClick;
            PamConnectionTree.OnSelectionChange += OnSelectionChange;

            favoriteRepositoryMenu = new FavoriteRepositoryMenu(true);
            // The menu is packed and then moved to position 0 so it sits first in the box, ahead
            // of the children defined in the layout.
            boxPamTeamFolderSelection?.PackStart(favoriteRepositoryMenu, false, true, 0);
            boxPamTeamFolderSelection?.ReorderChild(favoriteRepositoryMenu, 0);

            LoadTeamFolders();
            DataSourceManager.DataSourceChanged += OnDataSourceChanged;
        }

        /// <summary>
        /// When true, the next selection change that would focus the dashboard skips it once.
        /// OnSelectionChange then resets the flag to false.
        /// </summary>
        public bool CancelFocusDashboard { get; set; }

        public PamConnectionTreeView PamConnectionTree { get; }

        /// <summary>
        /// Reads through the menu's current repository, so it follows whatever LoadTeamFolders or
        /// OnSelectTeamFolder last selected in the menu.
        /// </summary>
        public PamTeamFolderViewModel TeamFolder => favoriteRepositoryMenu.CurrentRepository.PamVault;

        public void LoadPamConnections(bool isFullLoad = true, bool saveStates = true)
        {
            RefreshConnections(isFullLoad, saveStates);
        }

        public void LoadStates(bool firstLoad = false)
        {
            this.PamConnectionTree.LoadStates();
        }

        /// <summary>
        /// With reload false and folders already cached, no server call is made. The finally block
        /// always resets isLoading and resyncs the menu's current repository to
        /// PamVaultManager.CurrentTeamFolder, even if fetching or loading throws.
        /// </summary>
        public void LoadTeamFolders(bool reload = false)
        {
            isLoading = true;

            try
            {
                if (PamVaultManager.TeamFolders == null | reload)
                {
                    PamVaultManager.GetPamVaultsFromServer();
                }

                RepositoryManager.LoadPamVaults(ConnectionManager.DataSource, PamVaultManager.TeamFolders, reload);
                favoriteRepositoryMenu.RefreshRepositories(PamVaultManager.TeamFolders.Select((model => new FavoriteVaultEntity(model)))!, false);
            }
            finally
            {
                isLoading = false;
                favoriteRepositoryMenu.CurrentRepository = new FavoriteVaultEntity(PamVaultManager.CurrentTeamFolder);
            }
        }

        /// <summary>
        /// Accounts without an Id are ignored. A fresh copy is fetched by Id only when the current
        /// data source is an RDMSConnectionDataSource with a client, and nothing happens if that
        /// lookup returns null. After the tree row is updated, the main form's control states are
        /// recomputed.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel? account)
        {
            if (account == null || !account.Id.HasValue)
            {
                return;
            }

            IPamAccountViewModel? accountReload = (EngineCurrencyManager.DataSourceEngine.DataSource as RDMSConnectionDataSource)?.Client?.GetPamAccount(account.Id.Value);

            if (accountReload == null)
            {
                return;
            }

            PamConnectionTree.RefreshAccount(accountReload);
            UIManager.FrmMain!.SetControlStates();
        }

        /// <summary>
        /// Returns early when the PAM vault is not current. In log-off state, or when no team
        /// folder exists even after loading folders, both the cached connections and the tree are
        /// set to empty.
        /// </summary>
        public void RefreshConnections(bool isFullLoad, bool saveStates = true)
        {
            if (!PamVaultManager.IsCurrent)
            {
                return;
            }

            if (ConnectionManager.IsInLogOffState)
            {
                PamVaultManager.Connections = Array.Empty<Connection>();
                this.PamConnectionTree.LoadConnectionList(Array.Empty<Connection>(), string.Empty);
                return;
            }

            if (PamVaultManager.CurrentTeamFolder == null)
            {
                LoadTeamFolders();

                if (PamVaultManager.CurrentTeamFolder == null)
                {
                    PamVaultManager.Connections = Array.Empty<Connection>();
                    this.PamConnectionTree.LoadConnectionList(Array.Empty<Connection>(), string.Empty);
                    return;
                }
            }

            // A partial load skips the data source and redisplays the cached
            // PamVaultManager.Connections under the current folder's name. It can optionally save
            // the tree state first so LoadStates can restore it.
            if (!isFullLoad)
            {
                if (saveStates)
                {
                    this.PamConnectionTree.SaveTreeState();
                }

                this.PamConnectionTree.LoadConnectionList(PamVaultManager.Connections, PamVaultManager.CurrentTeamFolder.Name);
                LoadStates();
                return;
            }

            PamAccountQueryParameters queryParameters = new PamAccountQueryParameters { VaultId = PamVaultManager.CurrentTeamFolder.Id, PageNumber = 1 };

            PamSubDataSource pamDataSource = EngineCurrencyManager.DataSourceEngine.DataSource.Pam;

            List<Connection>? connections;
            // If the data source can return connections directly, they are used as is. Otherwise
            // privileged accounts are converted into connections below, and an empty or null
            // account list clears the tree.
            if (pamDataSource.CanGetPamConnections)
            {
                connections = pamDataSource.GetPamConnections(PamVaultManager.CurrentTeamFolder.Id).ToList();
            }
            else
            {
                List<IPamAccountViewModel>? accounts = pamDataSource.GetAllPrivilegedAccounts(queryParameters);

                if (accounts.IsNullOrEmpty())
                {
                    PamVaultManager.Connections = Array.Empty<Connection>();
                    this.PamConnectionTree.LoadConnectionList(Array.Empty<Connection>(), string.Empty);
                    return;
                }

                connections = new List<Connection>();

                foreach (PamAccountViewModel account in accounts)
                {
                    // FolderName is split on either slash, its first segment is dropped, and the
                    // rest is rejoined with backslashes. For example, "Vault/Servers/Linux"
                    // becomes "Servers\Linux". A single segment such as "Vault" yields an empty
                    // folder, so the account gets an empty Group.
                    string[] paths = string.IsNullOrEmpty(account.FolderName) ? Array.Empty<string>() : account.FolderName.Split('/', '\\').Skip(1).ToArray();
                    string folder = string.Join("\\", paths);

                    // A folder entry is added once per distinct folder path, checked by name
                    // against every connection added so far. It is added just before the first
                    // account in that folder.
                    if (!string.IsNullOrEmpty(folder) && connections.All(c => c.Name != folder))
                    {
                        Connection folderConnection = new Connection { ConnectionType = ConnectionType.PrivilegedAccount, Name = folder, Group = folder, PAM = { PamType = PamConnectionType.Folder } };
                        connections.Add(folderConnection);
                    }

                    Connection connection = new Connection { ConnectionType = ConnectionType.PrivilegedAccount, Name = account.Label, Group = folder, ImageName = account.ImageName ?? string.Empty, Image = account.ImageBytes };

                    // PAMManager attaches the account's details to the new connection before it is
                    // added to the list.
                    PAMManager.AssignConnection(connection, account);

                    connections.Add(connection);
                }
            }

            // The tree state is saved before the list is replaced, so LoadStates can restore it
            // after the new connections are loaded.
            if (saveStates)
            {
                this.PamConnectionTree.SaveTreeState();
            }

            PamVaultManager.Connections = connections.ToArray();
            this.PamConnectionTree.LoadConnectionList(connections.ToArray(), PamVaultManager.CurrentTeamFolder.Name);
            LoadStates(true);
        }

        public void SaveStates()
        {
            this.PamConnectionTree.SaveTreeState();
        }

        private void OnRightClick(IConnectionSource? source)
        {
            SessionMenuManager.GetSessionMenu(source)!.Popup();
        }

        /// <summary>
        /// The embedded view is notified of every selection first, and nothing more happens if the
        /// selected item is already focused. If it cannot be focused, the dashboard is focused when
        /// the option is on, unless CancelFocusDashboard suppresses it once. Otherwise, focusing
        /// the connection is queued on ThreadManager rather than run inline.
        /// </summary>
        private void OnSelectionChange(IConnectionSource? source)
        {
            EmbeddedViewManager.ConnectionDidChange(source);

            Connection? connection = source!.CurrentConnectionWithGroup;

            if (EmbeddedViewManager.IsConnectionFocused(connection))
            {
                return;
            }

            if (!ConnectionManager.CanFocusConnection(connection))
            {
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
                ThreadManager.Push(() => ConnectionManager.FocusConnection(connection!), 100);
            }
        }

        /// <summary>
        /// Folders are reloaded from the server only when PamVaultManager reports PAM vaults as
        /// supported.
        /// </summary>
        private void OnDataSourceChanged(object sender, DataSourceChangedEventArgs args)
        {
            if (!PamVaultManager.IsSupported)
            {
                return;
            }

            LoadTeamFolders(true);
        }

        /// <summary>
        /// Cancelling the picker leaves the current folder unchanged. Otherwise the menu switches
        /// to the chosen folder by its Id.
        /// </summary>
        private void OnSelectTeamFolder(object sender, EventArgs args)
        {
            PamTeamFolderViewModel? teamFolder = UIManager.SelectPamTeamFolder(TeamFolder, PamVaultManager.TeamFolders!, true);

            if (teamFolder == null)
            {
                return;
            }

            favoriteRepositoryMenu.SetRepositoryById(sender, teamFolder.Id);
        }
    }
}
