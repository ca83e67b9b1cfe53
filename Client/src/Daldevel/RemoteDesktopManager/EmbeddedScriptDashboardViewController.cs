/*
 * Hosts an embedded macOS dashboard that lists runnable script entries from up to three vaults,
 * arranges them in a folder tree, and shows details and run history for the selected one. At
 * wake-up the controller gathers scripts from the shared, user and system engines and builds
 * TreeObject folders keyed by backslash path. It then hands those nodes to the tree controller.
 * Selecting a tree node walks its subtree into SectionModel lists, which a data source turns into
 * alternating title and script sections of a collection view. Selecting a script updates the bound
 * action buttons and rebuilds the Overview and Execution Logs tabs. Favorites are stored as
 * connection ID strings in the option extension, and item views call back into the controller for
 * edit, execute, menu and favorite actions.
 */
namespace Daldevel.RemoteDesktopManager {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using AppKit;
    using Client;
    using Client.Controls;
    using CoreGraphics;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.UIGrid;
    using Daldevel.Utils;
    using Foundation;
    using ObjCRuntime;
    using Image = Daldevel.Drawing.Image;
    using NSImage = AppKit.NSImage;
    using NSImageView = AppKit.NSImageView;
    using NSScreen = AppKit.NSScreen;
    using NSSegmentedControl = AppKit.NSSegmentedControl;
    using NSView = AppKit.NSView;
    using NSViewController = AppKit.NSViewController;
    using Rectangle = System.Drawing.Rectangle;

    /// <summary>
    /// Registered with the native runtime under its own class name and declared as the editor for
    /// the script dashboard type descriptor; it also serves as the split view delegate so it can
    /// relayout when panes are resized.
    /// </summary>
    [Register(nameof(EmbeddedScriptDashboardViewController))]
    [EditorForTypeDescriptor(typeof(ScriptDashboardConnectionTypeDescriptor))]
    public class EmbeddedScriptDashboardViewController : BaseEmbeddedViewController, INSSplitViewDelegate {
        /// <summary>
        /// Top-level All node whose three children are the vault roots in mainNodes; the favorites
        /// walk in RefreshCollection starts from here because the Favorites node has no children of
        /// its own.
        /// </summary>
        private TreeObject allNode;
        private bool canExecute;
        private bool canExecuteCustom;
        /// <summary>
        /// Width constraint of the script preview label; SetOverviewTab creates a new one each time
        /// it runs, and DidResizeSubviews keeps its constant in step with the overview tab width.
        /// </summary>
        private NSLayoutConstraint commandWidthConstraint;
        /// <summary>
        /// Maps each tree node to the scripts placed directly in it, not in its subfolders; Refresh
        /// empties and refills these lists, and RefreshCollection reads them while walking a
        /// subtree.
        /// </summary>
        private Dictionary<TreeObject, List<Connection>> connectionFolders;
        /// <summary>
        /// The same list instance is handed to the collection data source, so RefreshCollection
        /// clears and refills it in place; replacing the reference would leave the data source
        /// reading a stale list.
        /// </summary>
        private List<SectionModel> data;
        private CollectionViewDataSource datasource;
        private NSView detailsView;
        private TreeObject favoritesNode;
        /// <summary>
        /// One path-to-node dictionary per vault index (0 shared, 1 user, 2 system); the
        /// empty-string key maps to that vault's root node, so scripts with no group land in the
        /// root.
        /// </summary>
        private Dictionary<string, TreeObject>[] folders;
        private CollectionViewDelegateFlowLayout layout;
        /// <summary>
        /// Vault root nodes ordered by vault index, the same index used by GetAllScriptConnections,
        /// by folders and by TreeObject.VaultIndex; changing this order would file scripts under
        /// the wrong vault.
        /// </summary>
        private TreeObject[] mainNodes;
        /// <summary>
        /// The item currently drawn with the selected border, remembered so its highlight can be
        /// reset when the selection moves elsewhere or clears.
        /// </summary>
        private CollectionScriptItem previousSelected;
        private ConnectionEngine privateEngine;
        private ConnectionEngine sharedEngine;
        /// <summary>
        /// Settings-menu state; OpenSettingsMenu shows these as check marks and ToggleSetting flips
        /// them.
        /// </summary>
        private bool showDetails;
        private bool showTree;
        private bool supportSharedVault;
        private bool supportSystemVault;
        private bool supportUserVault;
        private ConnectionEngine systemEngine;
        /// <summary>
        /// Chooses between tile and list layout; RefreshCollection copies it into the data source
        /// and flow layout before each reload.
        /// </summary>
        private bool tilesStyle;
        private List<TreeObject> treeObjects;
        /// <summary>
        /// The split view's arranged subviews are captured at wake-up and kept here so
        /// ToggleSetting can remove them and later re-add the same views.
        /// </summary>
        private NSView treeView;
        /// <summary>
        /// Resolved favorite connections; membership drives the star icon and the Favorites filter,
        /// and ToggleFavorite writes the list back to options as ID strings.
        /// </summary>
        private List<Connection> favoriteScripts = new List<Connection>();

        /// <summary>
        /// Starts with the tree, details pane and tile layout all shown, and records an opening
        /// event for the script dashboard feature.
        /// </summary>
        public EmbeddedScriptDashboardViewController(ConnectionEngine engine, EmbeddedConnectionResult connectionResult) : base(engine, connectionResult, nameof(EmbeddedScriptDashboardView)) {
            this.showTree = true;
            this.showDetails = true;
            this.tilesStyle = true;
            AnalyticsManager.AddFeatureEvent(FeatureType.ScriptDashboard, "Opening", "Entry");
        }
        public EmbeddedScriptDashboardViewController(NativeHandle handle) : base(handle) {
        }
        public EmbeddedScriptDashboardViewController(ConnectionEngine engine) : base(engine) {
        }

        /// <summary>
        /// Typed access to the root view loaded from the nib.
        /// </summary>
        public new EmbeddedScriptDashboardView View => (EmbeddedScriptDashboardView)base.View;

        /// <summary>
        /// Wraps the write in key-value change notifications so the Execute button, bound to
        /// self.canExecute in AwakeFromNib, updates its enabled state without any direct call.
        /// </summary>
        [Export("canExecute")]
        bool CanExecute {
            get => this.canExecute;
            set {
                this.WillChangeValue("canExecute");
                this.canExecute = value;
                this.DidChangeValue("canExecute");
            }
        }

        /// <summary>
        /// Same notification pattern as CanExecute, feeding the enabled binding of the custom
        /// execute button.
        /// </summary>
        [Export("canExecuteCustom")]
        bool CanExecuteCustom {
            get => this.canExecuteCustom;
            set {
                this.WillChangeValue("canExecuteCustom");
                this.canExecuteCustom = value;
                this.DidChangeValue("canExecuteCustom");
            }
        }

        /// <summary>
        /// Outlets are connected from the nib before AwakeFromNib runs; ReleaseDesignerOutlets
        /// disposes each one and clears the reference.
        /// </summary>
        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSCollectionView collectionView { get; set; }

        [Outlet]
        private NSTabView detailsTab { get; set; }

        [Outlet]
        private NSMenu newScriptMenu { get; set; }

        [Outlet]
        private NSSearchField searchField { get; set; }

        [Outlet]
        private NSMenu settingsMenu { get; set; }

        [Outlet]
        private NSSplitView splitView { get; set; }

        [Outlet]
        private NSTreeController treeController { get; set; }

        [Outlet]
        private NSOutlineView treeOutlineView { get; set; }

        /// <summary>
        /// Returns the engine's dashboard entries the current role can execute, ordered by the
        /// formatted name of their group. A null engine yields an empty array. Entries without a
        /// group use their own null or empty Group as the sort key, and a group that cannot be
        /// found also gives a null key, so under the default string ordering such entries come
        /// before grouped ones.
        /// </summary>
        public static Connection[] GetScripts(ConnectionEngine engine) {
            return engine?.ScriptDashboardItems
                        .Where(engine.Role.CanExecute)
                        .OrderBy(c => !string.IsNullOrEmpty(c.Group) ? engine.FindConnectionGroup(c.Group, true)?.GetGroupNameFormatted(engine) : c.Group)
                        .ToArray() ?? Array.Empty<Connection>();;
        }

        /// <summary>
        /// Wiring order matters here: engines and vault flags first, then the tree data, then the
        /// collection view plumbing, action buttons and observers, and finally an initial fill of
        /// the grid.
        /// </summary>
        public override void AwakeFromNib() {
            base.AwakeFromNib();
            // The engines must be assigned before LoadData, which returns early and builds nothing
            // when there is no shared engine.
            this.sharedEngine = this.Engine;
            this.privateEngine = this.Engine.UserEngine;
            this.systemEngine = this.Engine.GlobalEngine;
            // A vault contributes scripts only when this dashboard entry allows it; for the user
            // and system vaults the data source must also support that vault.
            this.supportUserVault = ScriptDashboardManager.SupportUserVaultEntries(this.Connection) && this.sharedEngine.Context.IsUserVaultSupported;
            this.supportSystemVault = ScriptDashboardManager.SupportSystemVaultEntries(this.Connection, this.sharedEngine) && this.sharedEngine.DataSource.IsGlobalVaultSupported;
            this.supportSharedVault = ScriptDashboardManager.SupportSharedVaultEntries(this.Connection, this.sharedEngine);

            // Created before the data source below so that the data source captures this exact
            // list instance.
            this.data = new List<SectionModel>();
            this.treeObjects = new List<TreeObject>();
            // Builds the Favorites and All nodes and the vault roots, then runs Refresh to fill
            // folders and set the tree controller's content.
            this.LoadData();

            // These identifiers must match the strings CollectionViewDataSource passes to
            // MakeItem, or items cannot be created.
            this.collectionView.RegisterClassForItem(typeof(CollectionScriptItem), "CollectionScriptItem");
            this.collectionView.RegisterClassForItem(typeof(CollectionTitleItem), "CollectionTitleItem");

            this.datasource = new CollectionViewDataSource(this.data, this);
            this.collectionView.DataSource = this.datasource;

            this.layout = new CollectionViewDelegateFlowLayout();
            this.collectionView.Delegate = this.layout;

            // Enabled state is bound to the KVO properties, so RefreshSelectedScript only has to
            // set CanExecute and CanExecuteCustom to enable or disable these buttons.
            var executeScriptButton = this.actionBar.AddActionButton(this, new Selector("Execute:"), Resources.PlayTemplate, UIResources.lblExecute);
            executeScriptButton.Bind(new NSString("enabled"), this, "self.canExecute", null);

            var executeCustomScriptButton = this.actionBar.AddActionButton(this, new Selector("ExecuteCustom:"), Resources.ConnectTemplate, UIResources.butExecuteCustom);
            executeCustomScriptButton.Bind(new NSString("enabled"), this, "self.canExecuteCustom", null);

            // The new-script button takes a managed handler instead of a selector, because
            // OpenNewScriptMenu must retitle menu items before showing the menu.
            this.actionBar.AddActionButton(OpenNewScriptMenu, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblNewScript);
            this.actionBar.AddActionButton(this, new Selector("OpenSettingsMenu:"), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblExecute);

            // Activating the search field re-runs the filter through Search; the handler pair lets
            // the subscription be added now and removed later.
            EventSubscriptionHandler.RegisterEventHandler(this.Search, activated => this.searchField.Activated += activated, activated => this.searchField.Activated -= activated);

            // Tree selection changes rebuild the grid, and grid selection changes update the
            // buttons and detail tabs; these two observers drive most of the screen.
            ObservingHandler.StartObserving(this.treeController, "selectionIndexPaths", NSKeyValueObservingOptions.New, this.RefreshCollection);
            ObservingHandler.StartObserving(this.collectionView, "selectionIndexPaths", NSKeyValueObservingOptions.New, this.RefreshSelectedScript);

            // Index 0 is the tree pane and index 2 the details pane; both are kept so
            // ToggleSetting can put them back after hiding them.
            this.treeView = this.splitView.ArrangedSubviews[0];
            this.detailsView = this.splitView.ArrangedSubviews[2];
            // Fills the grid for whatever tree row the controller selected after Refresh set its
            // content; with nothing selected it does nothing.
            this.RefreshCollection();
        }

        /// <summary>
        /// In list style the collection is reloaded so its items are laid out again at the new
        /// width; tiles are left as they are. The preview label stays 30 points narrower than the
        /// overview tab view, the same margin SetOverviewTab uses when it creates the constraint.
        /// </summary>
        [Export("splitViewDidResizeSubviews:")]
        public void DidResizeSubviews(NSNotification notification) {
            if (!this.tilesStyle) {
                this.collectionView.ReloadData();
            }
            if (this.commandWidthConstraint != null) {
                this.commandWidthConstraint.Constant = this.detailsTab.Items[0].View.Frame.Width - 30;
            }
        }

        /// <summary>
        /// Opens the entry editor for the item's script through the shared engine.
        /// </summary>
        public void Edit(CollectionScriptItem collectionScriptItem) {
            ActionManager.EditConnection(this.sharedEngine, collectionScriptItem.Connection);
        }

        /// <summary>
        /// Logs an analytics event labelled by the custom flag, then runs the item's script through
        /// ActionManager in Execute mode, passing this dashboard's engine and connection as
        /// context.
        /// </summary>
        public void Execute(CollectionScriptItem collectionScriptItem, bool custom) {
            AnalyticsManager.AddFeatureEvent(FeatureType.ScriptDashboard, "Execute", custom ? "ExecuteCustom" : "Execute");
            ActionManager.ExecuteMacroScriptTool(this.Engine, this.Connection, collectionScriptItem.Connection, ExecuteMacroScriptMode.Execute, false, false);
        }

        /// <summary>
        /// Picks an icon in priority order: a linked custom image at 32 pixels; when the entry has
        /// neither image data nor an image name, a default large image for its type; a named image,
        /// either the colored default or a custom large image; and last the embedded image bytes at
        /// 32 pixels.
        /// </summary>
        public NSImage GetConnectionImage(Connection connection) {
            if (connection.HasLinkedImage) {
                // A linked image ID that matches no known custom image falls through to the checks
                // below.
                var link = CustomImageManager.Images.FirstOrDefault(x => x.ID == connection.CustomImageID.ToGuid());
                if (link != null) {
                    return (NSImage)ImageManager.GetImageFromImageBytes(link.CustomImage.Image, 32);
                }
            }

            // With no stored image at all, the default comes from type-specific subtype fields,
            // since each kind of entry keeps its subtype on a different sub-object.
            if (!connection.HasImage && string.IsNullOrEmpty(connection.ImageName)) {
                Image img;
                switch (connection.ConnectionType) {
                    case ConnectionType.Contact:
                        img = ImageManager.GetDefaultLargeImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
                        break;
                    case ConnectionType.Credential:
                        img = ImageManager.GetDefaultLargeImage(Engine, connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
                        break;
                    case ConnectionType.VPN:
                        img = ImageManager.GetDefaultLargeImage(Engine, connection.VPN.Application, connection.VPN.ApplicationSubType);
                        break;
                    case ConnectionType.Document:
                        img = Kernel.ImageService.GetDefaultLargeImage(connection.Document.DocumentType, connection.Document.ConnectionSubType);
                        break;
                    case ConnectionType.Group:
                        img = ImageManager.GetDefaultLargeImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
                        break;
                    case ConnectionType.SessionTool:
                        img = Kernel.ImageService.GetDefaultLargeImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
                        break;
                    case ConnectionType.DataEntry:
                        img = ImageManager.GetDefaultLargeImage(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
                        break;
                    default:
                        img = ImageManager.GetDefaultLargeImage(connection.ConnectionType, connection.ConnectionSubType);
                        break;
                }
                return (NSImage)img;
            }
            else {
                if (!string.IsNullOrEmpty(connection.ImageName)) {
                    // When the colored default cannot be produced, control falls through to the
                    // embedded bytes after this block.
                    if (ImageManager.IsDefaultColoredImage(connection)) {
                        var coloredImage = ImageManager.GetLargeImage(Engine, connection);
                        if (coloredImage is not null) {
                            return (NSImage)coloredImage;
                        }
                    }
                    else {
                        return (NSImage)CustomImageManager.LoadCustomLargeImage(connection.ImageName);
                    }
                }
                return (NSImage)ImageManager.GetImageFromImageBytes(connection.Image, 32);
            }
        }

        /// <summary>
        /// Checked against the resolved favorites list, which LoadFavorites rebuilds on every
        /// Refresh.
        /// </summary>
        public bool IsFavorite(CollectionScriptItem collectionScriptItem) {
            return this.favoriteScripts.Contains(collectionScriptItem.Connection);
        }

        /// <summary>
        /// Pops up the collection view's context menu just to the right of the item, using the item
        /// frame's location in collection view coordinates.
        /// </summary>
        public void OpenScriptMenu(CollectionScriptItem collectionScriptItem) {
            CGPoint loc = collectionScriptItem.View.Frame.Location;
            loc.X += collectionScriptItem.View.Frame.Size.Width;
            this.collectionView.Menu.PopUpMenu(null, loc, this.collectionView);
        }

        /// <summary>
        /// Flips the script's favorite state, rewrites the stored favorites from favoriteScripts,
        /// refreshes the grid when the Favorites folder is showing, and adds or removes the
        /// Favorites tree node when the list becomes non-empty or empty.
        /// </summary>
        public void ToggleFavorite(CollectionScriptItem collectionScriptItem) {
            if (this.favoriteScripts.Contains(collectionScriptItem.Connection)) {
                this.favoriteScripts.Remove(collectionScriptItem.Connection);
            } else {
                this.favoriteScripts.Add(collectionScriptItem.Connection);
            }

            // The stored list is cleared and rebuilt from favoriteScripts each time, so its order
            // follows favoriteScripts and no stale ID survives a toggle.
            OptionManager.OptionExtension.ScriptDashboardFavorites.Clear();
            foreach (var c in this.favoriteScripts)
            {
                OptionManager.OptionExtension.ScriptDashboardFavorites.Add(c.ID.ToString());
            }

            // Reads the first selected tree object, so a tree selection must exist when a favorite
            // is toggled.
            var selectedFolder = (TreeObject)this.treeController.SelectedObjects[0];
            if (selectedFolder == this.favoritesNode) {
                this.RefreshCollection();
            }

            // RemoveAt(0) relies on the Favorites node always being the first tree object:
            // LoadData adds it before All, and the insert below puts it back at index 0. For
            // example, removing the last favorite from [Favorites, All] leaves [All].
            if (this.treeObjects.Contains(this.favoritesNode) && this.favoriteScripts.Count == 0) {
                this.treeObjects.RemoveAt(0);
                this.treeController.Content = NSArray.FromObjects(this.treeObjects.ToArray());
            } else if (!this.treeObjects.Contains(this.favoritesNode) && this.favoriteScripts.Count > 0) {
                this.treeObjects.Insert(0, this.favoritesNode);
                this.treeController.Content = NSArray.FromObjects(this.treeObjects.ToArray());
            }
        }

        /// <summary>
        /// Switches the repository manager to the vault that matches the engine before asking
        /// ActionManager to add a script there; group is the target folder path, or empty for the
        /// vault root.
        /// </summary>
        void Add(ConnectionEngine engine, string group = "") {
            if (engine.IsPrivate) {
                RepositoryManager.SelectPrivateVault();
            } else if (engine.IsGlobal) {
                RepositoryManager.SelectGlobalVault();
            } else {
                RepositoryManager.SelectSharedVault();
            }
            ActionManager.AddScript(engine, group);
        }

        /// <summary>
        /// Shows the tab whose index equals the segmented control's selected segment: 0 is Overview
        /// and 1 is Execution Logs.
        /// </summary>
        private void ChangeTab(NSSegmentedControl control) {
            var index = control.SelectedSegment;
            if (this.detailsTab.Items.Length >= index) {
                this.detailsTab.Select(this.detailsTab.Items[index]);
            }
        }

        (int vaultIndex, Connection connection)[] GetAllScriptConnections() {
            // Tags each script with its vault index (0 shared, 1 user, 2 system), matching
            // mainNodes and folders; a vault whose support flag is false contributes no scripts.
            var allScripts = new List<(int vaultIndex, Connection connection)>();
            if (this.supportSharedVault) {
                allScripts.AddRange(GetScripts(this.sharedEngine).Select(x => (0, x)));
            }
            if (this.supportUserVault) {
                allScripts.AddRange(GetScripts(this.privateEngine).Select(x => (1, x)));
            }
            if (this.supportSystemVault) {
                allScripts.AddRange(GetScripts(this.systemEngine).Select(x => (2, x)));
            }
            return allScripts.ToArray();
        }

        /// <summary>
        /// Returns the first selected item only when it is a script item; an empty selection or a
        /// selected title item gives null, which every action handler treats as nothing to do.
        /// </summary>
        private CollectionScriptItem GetSelected() {
            if (this.collectionView.SelectionIndexPaths.Count == 0) {
                return null;
            }

            var indexPath = this.collectionView.SelectionIndexPaths.First<NSIndexPath>();
            if (this.collectionView.GetItem(indexPath) is not CollectionScriptItem) {
                return null;
            }

            return (CollectionScriptItem)this.collectionView.GetItem(indexPath);
        }

        /// <summary>
        /// Shared and system entries pass when their mode is AllEntries or their ID string is in
        /// the matching selected list. User vault entries pass or fail together on
        /// IncludeUserVaultEntries. Any index other than 0 or 2 is treated as the user vault.
        /// </summary>
        private bool isIncluded(int engine, Connection connection) {
            if (engine == 0) { // sharedEngine
                var selectedSharedScripts = this.Connection.ScriptDashboard.SharedScriptsIDs;
                return this.Connection.ScriptDashboard.SharedScriptsMode ==
                    ScriptDashboardScriptsMode.AllEntries || selectedSharedScripts.Contains(connection.ID.ToString());
            } else if (engine == 2) { // systemEngine
                var selectedSystemScripts = this.Connection.ScriptDashboard.SystemScriptsIDs;
                return this.Connection.ScriptDashboard.SystemScriptsMode ==
                    ScriptDashboardScriptsMode.AllEntries || selectedSystemScripts.Contains(connection.ID.ToString());
            } else { // privateEngine
                return this.Connection.ScriptDashboard.IncludeUserVaultEntries;
            }
        }

        /// <summary>
        /// Builds the fixed top of the tree: an optional Favorites node, then All with the three
        /// vault roots. It then fills them through Refresh and expands the All row.
        /// </summary>
        private void LoadData() {
            if (this.sharedEngine == null) {
                return;
            }

            this.LoadFavorites(this.sharedEngine);
            // Created even when hidden so ToggleFavorite can insert it later; like All, it shows
            // database names in section titles.
            this.favoritesNode = new TreeObject(UIResources.lblFavorites, string.Empty, 0, true);
            // The node is listed only when some stored favorite resolved to an included script.
            if (this.favoriteScripts.Count > 0 && !OptionManager.OptionExtension.ScriptDashboardFavorites.IsNullOrEmpty()) {
                this.treeObjects.Add(this.favoritesNode);
            }

            this.allNode = new TreeObject(UIResources.lblAll, string.Empty, 0, true);
            this.treeObjects.Add(this.allNode);

            // The shared root is labelled with the data source text plus the repository name in
            // parentheses when there is one; Refresh computes the same text and stores it as the
            // database name of every folder node it creates.
            var vaultName = this.sharedEngine.Repository?.Name != null
                ? $"{this.sharedEngine.DataSource} ({this.sharedEngine.Repository.Name})"
                : this.sharedEngine.DataSource.ToString();

            var sharedParentNode = new TreeObject(vaultName, string.Empty, 0);
            var userParentNode = new TreeObject(UIResources.gbUserVault, string.Empty, 1);
            var systemParentNode = new TreeObject(UIResources.lblSystemVault, string.Empty, 2);
            // Order here defines the vault index meaning used everywhere else: 0 shared, 1 user, 2
            // system.
            this.mainNodes = new[] { sharedParentNode, userParentNode, systemParentNode };
            foreach (var node in this.mainNodes) {
                this.allNode.AddChildren(node);
            }

            this.connectionFolders = new Dictionary<TreeObject, List<Connection>>();
            this.Refresh(null);
            // All is the last tree object, so this expands it to reveal the vault roots: row 1
            // when Favorites is present, row 0 otherwise.
            this.treeOutlineView.ExpandItem(this.treeOutlineView.ItemAtRow(this.treeObjects.Count - 1));
        }

        /// <summary>
        /// Resolves stored favorite IDs through the shared engine and drops IDs that no longer
        /// resolve or that this dashboard does not include; when none remain, favoriteScripts stays
        /// as the empty list left by the initial clear.
        /// </summary>
        private void LoadFavorites(ConnectionEngine sharedEngine) {
            this.favoriteScripts.Clear();
            if (OptionManager.OptionExtension.ScriptDashboardFavorites.IsNullOrEmpty()) {
                return;
            }

            var favorites = OptionManager.OptionExtension.ScriptDashboardFavorites
                .Select(c =>
                {
                    var conn = sharedEngine.FindConnection(c);
                    if (conn == null) {
                        return null;
                    }

                    return ScriptDashboardManager.IsIncluded(this.Connection, conn) ? conn : null;
                })
                .FilterOutNull().ToArray();

            if (favorites.IsNullOrEmpty()) {
                return;
            }

            this.favoriteScripts = favorites.ToList();
        }

        /// <summary>
        /// Retitles and enables the new-script menu and then shows it at the clicked button. Item 0
        /// adds into the selected folder, while items 2 to 4 each target one vault and follow that
        /// vault's support flag.
        /// </summary>
        private void OpenNewScriptMenu(object sender, System.EventArgs e) {
            CGPoint loc = ((NSView)sender).Frame.Location;
            // The button frame is relative to the action bar, so the bar's origin is added to
            // place the menu in the root view's coordinates.
            loc.Y += this.actionBar.Frame.Location.Y;

            // Reads the first selected tree node, so a tree selection must exist when the button
            // is pressed.
            var selectedFolder = (TreeObject)this.treeController.SelectedNodes[0].RepresentedObject;
            // Uses the last path segment of the selected folder; a folder at Scripts\Backup is
            // shown as Backup.
            this.newScriptMenu.Items[0].Title = $"{UIResources.lblAdd} ({selectedFolder.Path.Split(@"\").Last()})";
            this.newScriptMenu.Items[2].Title = $"{UIResources.lblAdd} ({UIResources.lblSharedVault})";
            this.newScriptMenu.Items[3].Title = $"{UIResources.lblAdd} ({UIResources.gbUserVault})";
            this.newScriptMenu.Items[4].Title = $"{UIResources.lblAdd} ({UIResources.lblSystemVault})";

            // Only folder nodes built by Refresh carry a database name, so adding into the current
            // folder is disabled on All, Favorites and the vault roots, and also when no vault is
            // supported.
            this.newScriptMenu.Items[0].Enabled = !string.IsNullOrEmpty(selectedFolder.DatabaseName) && (this.supportSharedVault || this.supportUserVault || this.supportSystemVault);
            this.newScriptMenu.Items[2].Enabled = this.supportSharedVault;
            this.newScriptMenu.Items[3].Enabled = this.supportUserVault;
            this.newScriptMenu.Items[4].Enabled = this.supportSystemVault;
            this.newScriptMenu.PopUpMenu(null, loc, this.View);
        }

        /// <summary>
        /// Collects the scripts of the selected tree node and all of its descendants into
        /// per-folder sections, applies the favorites and search filters, reloads the grid, and
        /// selects the first script.
        /// </summary>
        private void RefreshCollection() {
            if (this.treeController.SelectedObjects.IsEmpty()) {
                return;
            }
            // The query is lowercased once and compared against lowercased names below, making the
            // search case-insensitive.
            var query = (string)this.searchField.StringValue.ToLower();

            var selectedFolder = (TreeObject)this.treeController.SelectedObjects[0];
            var dict = new Dictionary<TreeObject, List<Connection>>();

            var stack = new Stack<TreeObject>();
            // Favorites has no children of its own, so the walk starts from All and filters by
            // membership instead of by subtree.
            if (selectedFolder == this.favoritesNode) {
                stack.Push(this.allNode);
            } else {
                stack.Push(selectedFolder);
            }

            // Iterative depth-first walk: every visited node that owns scripts gets an entry, and
            // nodes without scripts are only passed through to reach their children.
            while (stack.Count > 0) {
                var node = stack.Pop();
                if (this.connectionFolders.TryGetValue(node, out List<Connection> connections)) {
                    if (!dict.ContainsKey(node)) {
                        dict[node] = new List<Connection>();
                    }

                    // Filters a copy so the lists cached in connectionFolders are never altered.
                    var filtered = new List<Connection>(connections);
                    if (selectedFolder == this.favoritesNode) {
                        for (var i = filtered.Count - 1; i >= 0; i--) {
                            if (!this.favoriteScripts.Contains(filtered[i])) {
                                filtered.RemoveAt(i);
                            }
                        }
                    }

                    // Keeps scripts whose name or type name contains the query; for example, the
                    // query ssh keeps a script named Restart SSH.
                    if (!string.IsNullOrEmpty(query)) {
                        for (var i = filtered.Count - 1; i >= 0; i--) {
                            if (!filtered[i].Name.ToLower().Contains(query) && !filtered[i].ConnectionTypeName.ToLower().Contains(query)) {
                                filtered.RemoveAt(i);
                            }
                        }
                    }

                    dict[node].AddRange(filtered);
                }

                foreach (TreeObject child in node.Children) {
                    stack.Push(child);
                }
            }

            // Cleared in place because the data source holds this same list.
            this.data.Clear();
            foreach (var pair in dict) {
                // Sections left empty by filtering are skipped, so no title appears without any
                // scripts under it.
                if (pair.Value.Count > 0) {
                    // The title is the node path relative to the selected folder: with Scripts
                    // selected, Scripts\Backup becomes \Backup, trimmed to Backup. The selected
                    // node itself gives an empty string and falls back to its Name.
                    string name = pair.Key.Path.Replace(selectedFolder.Path, string.Empty);
                    if (string.IsNullOrEmpty(name)) {
                        name = pair.Key.Name;
                    } else if (name.StartsWith(@"\")) {
                        name = name.Substring(1);
                    }
                    // Only All and Favorites set ShowDatabaseName, so under them folder sections
                    // get a database-name prefix; vault roots have an empty database name and keep
                    // their plain title.
                    if (selectedFolder.ShowDatabaseName && !string.IsNullOrEmpty(pair.Key.DatabaseName)) {
                        name = pair.Key.DatabaseName + " - " + name;
                    }

                    this.data.Add(new(name, pair.Value));
                }
            }

            // Both the data source and the flow layout get the current style before the reload so
            // items are built with it.
            this.datasource.TilesStyle = this.tilesStyle;
            this.layout.TilesStyle = this.tilesStyle;
            this.collectionView.ReloadData();
            if (this.data.Count > 0) {
                // Section 1, item 0 is the first script of the first section, because section 0
                // holds that section's title.
                var selection = NSIndexPath.Create(1, 0);
                this.collectionView.SelectionIndexPaths = new NSSet<NSIndexPath>(selection);
                // Called directly after setting the selection so the buttons and detail tabs
                // update at once.
                this.RefreshSelectedScript();
            }
        }

        /// <summary>
        /// Brings the action buttons, the item highlight and the detail tabs into line with the
        /// grid selection.
        /// </summary>
        private void RefreshSelectedScript() {
            // With nothing selected, both buttons are disabled and the old highlight is removed.
            if (this.collectionView.SelectionIndexPaths.Count == 0) {
                this.CanExecute = false;
                this.CanExecuteCustom = false;
                if (this.previousSelected != null) {
                    this.previousSelected.SetSelected(false);
                    this.previousSelected = null;
                }

                return;
            }

            var selected = this.GetSelected();
            // A selected title item leaves the buttons, highlight and tabs unchanged.
            if (selected == null) {
                return;
            }
            
            // PowerShell scripts, session tools and sequences are marked as not runnable here; the
            // custom button stays disabled on this path.
            var notSupported = selected.Connection.ConnectionMasterSubType.Equals("PowerShell") || selected.Connection.ConnectionType == ConnectionType.SessionTool || selected.Connection.ConnectionType == ConnectionType.Sequence;
            this.CanExecute = !notSupported;
            this.CanExecuteCustom = false;
            // Tabs are rebuilt only when a different item is selected. CanExecute is set before
            // SetOverviewTab runs because that method reads the field to decide whether to show
            // the not-supported notice.
            if (selected != this.previousSelected) {
                selected.SetSelected(true);
                if (this.previousSelected != null) {
                    this.previousSelected.SetSelected(false);
                }

                this.previousSelected = selected;
                this.SetOverviewTab(selected.Connection);
                this.SetExecutionLogsTab(selected.Connection);
            }
        }

        /// <summary>
        /// Search field handler; the query is read inside RefreshCollection, so no state is passed
        /// along.
        /// </summary>
        private void Search(object sender, System.EventArgs e) {
            this.RefreshCollection();
        }

        /// <summary>
        /// Rebuilds the second tab with its own tab switcher and a three-column list of start and
        /// end log entries for the script.
        /// </summary>
        private void SetExecutionLogsTab(Connection selectedConnection) {
            var engine = this.Engine.DataSource;
            var log = engine.Log;
            // Only start/end and start messages for this connection are fetched.
            LogFilter filter = new LogFilter() { ConnectionID = selectedConnection.ID, MessageTypes = [ConnectionLogMessage.ConnectionStartEndInfo, ConnectionLogMessage.ConnectionStartInfo] };

            var items = log.GetLog(filter).ToConnectionActivityLogReportItems(this.Engine);
            var detailsView = this.detailsTab.Items[1].View;
            // Removes the previous script's views before adding new ones, so switching scripts
            // never stacks controls.
            detailsView.Subviews = Array.Empty<NSView>();

            var tabSelectionButton = new NSSegmentedControl() { SegmentStyle = NSSegmentStyle.TexturedRounded, SegmentCount = 2, Identifier = "tabSelectionButton", TrackingMode = NSSegmentSwitchTracking.SelectOne, TranslatesAutoresizingMaskIntoConstraints = false };
            tabSelectionButton.SetFrameSize(new(200, 24));
            tabSelectionButton.SetLabel(UIResources.gbOverview, 0);
            tabSelectionButton.SetWidth(90, 0);
            tabSelectionButton.SetLabel(UIResources.gbExecutionLogs, 1);
            tabSelectionButton.SetWidth(110, 1);
            tabSelectionButton.SelectedSegment = 1;
            // Each tab has its own switcher; after switching tabs this one is set back to segment
            // 1 so it still marks its own tab when shown again.
            tabSelectionButton.Activated += (sender, e) =>
            {
                this.ChangeTab(tabSelectionButton);
                tabSelectionButton.SelectedSegment = 1;
            };
            detailsView.AddSubview(tabSelectionButton);

            (string field, string title, float width)[] columnsReport = [
                ("logdate", UIResources.gbLogDate, 100),
                ("enddate", UIResources.gbEndDateOnly, 100),
                ("user", UIResources.lblUser, 80),
            ];

            // Keys must equal the field names in columnsReport so each value lands in its column.
            // Dates use the original culture's date format, and a missing user becomes an empty
            // string.
            var listItems = new List<Dictionary<string, NSObject>>();
            foreach (var item in items) {
                var dic = new Dictionary<string, NSObject>();
                dic.Add(columnsReport[0].field, new NSString(item.FormatStartDateTime(ConnectionLogGridDateKind.LogDate, LocalizationManager.OriginalCultureInfo.DateTimeFormat)));
                dic.Add(columnsReport[1].field, new NSString(item.FormatEndDateTime(ConnectionLogGridDateKind.LogDate, LocalizationManager.OriginalCultureInfo.DateTimeFormat)));
                dic.Add(columnsReport[2].field, new NSString(item.LoggedUserName ?? string.Empty));
                listItems.Add(dic);
            }

            // The list is built from the same column spec used for the keys, and its native view
            // fills the tab below the switcher.
            var list = new UIMultiColumnListCell(600, columnsReport, true);
            list.SetContent([.. listItems]);
            detailsView.AddSubview(list.NativeView);

            // The switcher sits 10 points below the top and is centered; the list fills the
            // remaining space beneath it.
            detailsView.AddConstraints(new[] {
                NSLayoutConstraint.Create(tabSelectionButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(tabSelectionButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.CenterX, 1, 0),

                NSLayoutConstraint.Create(list.NativeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 5),
                NSLayoutConstraint.Create(list.NativeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Right, 1, 5),
                NSLayoutConstraint.Create(list.NativeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tabSelectionButton, NSLayoutAttribute.Bottom, 1, 10),
                NSLayoutConstraint.Create(list.NativeView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Bottom, 1, 5),
            });
        }

        /// <summary>
        /// Rebuilds the first tab as a stack of views, each pinned under the one before it. The
        /// order is the switcher, the icon with name and type, an optional not-supported notice,
        /// optional last-run rows, and the script preview.
        /// </summary>
        private void SetOverviewTab(Connection selectedConnection) {
            var detailsView = this.detailsTab.Items[0].View;
            detailsView.Subviews = Array.Empty<NSView>();

            var tabSelectionButton = new NSSegmentedControl() { SegmentStyle = NSSegmentStyle.TexturedRounded, SegmentCount = 2, Identifier = "tabSelectionButton", TrackingMode = NSSegmentSwitchTracking.SelectOne, TranslatesAutoresizingMaskIntoConstraints = false };
            tabSelectionButton.SetFrameSize(new(200, 24));
            tabSelectionButton.SetLabel(UIResources.gbOverview, 0);
            tabSelectionButton.SetWidth(90, 0);
            tabSelectionButton.SetLabel(UIResources.gbExecutionLogs, 1);
            tabSelectionButton.SetWidth(110, 1);
            tabSelectionButton.SelectedSegment = 0;
            tabSelectionButton.Activated += (sender, e) =>
            {
                this.ChangeTab(tabSelectionButton);
                // Resets to segment 0 after switching so this tab's own switcher keeps marking
                // Overview.
                tabSelectionButton.SelectedSegment = 0;
            };
            detailsView.AddSubview(tabSelectionButton);

            // The icon comes from GetConnectionImage and is shown at 50 by 50 points; the name and
            // type labels sit to its right.
            var imageView = NSImageView.FromImage(this.GetConnectionImage(selectedConnection));
            imageView.TranslatesAutoresizingMaskIntoConstraints = false;
            imageView.AddConstraint(NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 50));
            imageView.AddConstraint(NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 50));
            detailsView.AddSubview(imageView);

            var nameLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = selectedConnection.Name, Font = FontHelper.GetFont("System Regular", 18) };
            nameLabel.AddConstraint(NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
            detailsView.AddSubview(nameLabel);

            var typeLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = selectedConnection.ConnectionTypeName };
            typeLabel.AddConstraint(NSLayoutConstraint.Create(typeLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
            detailsView.AddSubview(typeLabel);

            detailsView.AddConstraints(new[] {
                NSLayoutConstraint.Create(tabSelectionButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(tabSelectionButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Top, 1, 10),

                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tabSelectionButton, NSLayoutAttribute.Bottom, 1, 10),

                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1, 5),
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Right, 1, 1),
                NSLayoutConstraint.Create(nameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tabSelectionButton, NSLayoutAttribute.Bottom, 1, 10),

                NSLayoutConstraint.Create(typeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1, 5),
                NSLayoutConstraint.Create(typeLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Right, 1, 1),
                NSLayoutConstraint.Create(typeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, nameLabel, NSLayoutAttribute.Bottom, 1, 5),
            });

            // last tracks the lowest view placed so far; optional rows anchor to it so the layout
            // closes up when they are left out.
            NSView last = typeLabel;
            // Uses the fields that RefreshSelectedScript set just before this call.
            if (!this.canExecute && !this.canExecuteCustom) {
                var topLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = MsgResources.NotSupportedOnMac, TextColor = NSColor.SystemBlue };
                topLabel.AddConstraint(NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
                detailsView.AddSubview(topLabel);

                detailsView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 20),
                    NSLayoutConstraint.Create(topLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, typeLabel, NSLayoutAttribute.Bottom, 1, 5)});
                last = topLabel;
            }

            var engine = Engine.DataSource;
            var log = engine.Log;
            LogFilter filter = new LogFilter() { ConnectionID = selectedConnection.ID, MessageTypes = [ConnectionLogMessage.ConnectionStartEndInfo, ConnectionLogMessage.ConnectionStartInfo] };

            var items = log.GetLog(filter).ToConnectionActivityLogReportItems(this.Engine);
            // The newest log entry by start time supplies the user name. With no log entries MaxBy
            // gives null, and the rows are skipped just as for an empty user name.
            var lastUserExecution = items.MaxBy(l => l.StartDateTime)?.LoggedUserName ?? string.Empty;
            if (!string.IsNullOrEmpty(lastUserExecution)) {
                var userLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = UIResources.lblLastExecutedBy + ":" };
                userLabel.AddConstraint(NSLayoutConstraint.Create(userLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
                detailsView.AddSubview(userLabel);

                var userValueLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = lastUserExecution };
                userValueLabel.AddConstraint(NSLayoutConstraint.Create(userValueLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
                detailsView.AddSubview(userValueLabel);

                var lastExecutedOn = items.MaxBy(l => l.StartDateTime)?.FormatStartDateTime(ConnectionLogGridDateKind.LogDate, LocalizationManager.OriginalCultureInfo.DateTimeFormat);

                var lastLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = UIResources.lblLastExecutedOn + ":" };
                lastLabel.AddConstraint(NSLayoutConstraint.Create(lastLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
                detailsView.AddSubview(lastLabel);

                var lastValueLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = lastExecutedOn };
                lastValueLabel.AddConstraint(NSLayoutConstraint.Create(lastValueLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
                detailsView.AddSubview(lastValueLabel);

                detailsView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(userLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 20),
                    NSLayoutConstraint.Create(userLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, last, NSLayoutAttribute.Bottom, 1, 5),

                    NSLayoutConstraint.Create(userValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, userLabel, NSLayoutAttribute.Right, 1, 5),
                    NSLayoutConstraint.Create(userValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, last, NSLayoutAttribute.Bottom, 1, 5),

                    NSLayoutConstraint.Create(lastLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 20),
                    NSLayoutConstraint.Create(lastLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, userValueLabel, NSLayoutAttribute.Bottom, 1, 1),

                    NSLayoutConstraint.Create(lastValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, lastLabel, NSLayoutAttribute.Right, 1, 5),
                    NSLayoutConstraint.Create(lastValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, userValueLabel, NSLayoutAttribute.Bottom, 1, 1),
                });
                // Later rows anchor to lastLabel, the lower of the two label rows.
                last = lastLabel;
            }

            var previewLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, StringValue = UIResources.gbScriptPreview, Font = FontHelper.GetFont("System Regular", 18) };
            previewLabel.AddConstraint(NSLayoutConstraint.Create(previewLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20));
            detailsView.AddSubview(previewLabel);

            // The script text wraps by character within a width 30 points less than the tab, and
            // DidResizeSubviews keeps that width in step.
            var commandLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false, UsesSingleLineMode = false, LineBreakMode = NSLineBreakMode.CharWrapping, StringValue = ScriptDashboardManager.GetScriptText(selectedConnection), TextColor = NSColor.DisabledControlText };
            this.commandWidthConstraint = NSLayoutConstraint.Create(commandLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, detailsView.Frame.Width - 30);
            commandLabel.AddConstraint(this.commandWidthConstraint);
            detailsView.AddSubview(commandLabel);

            detailsView.AddConstraints(new[] {
                NSLayoutConstraint.Create(previewLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 20),
                NSLayoutConstraint.Create(previewLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, last, NSLayoutAttribute.Bottom, 1, 10),

                NSLayoutConstraint.Create(commandLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, detailsView, NSLayoutAttribute.Left, 1, 20),
                NSLayoutConstraint.Create(commandLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, previewLabel, NSLayoutAttribute.Bottom, 1, 5),
            });
        }

        /// <summary>
        /// Menu item tags 1 to 3 add to the shared, user or system vault root; any other tag adds
        /// into the selected tree folder's vault. Refresh then rebuilds the tree so the new script
        /// appears.
        /// </summary>
        [Action("AddNewScript:")]
        private void AddNewScript(NSMenuItem sender) {
            var tag = sender.Tag;
            switch (tag) {
                case 1:
                    this.Add(this.sharedEngine);
                    break;
                case 2:
                    this.Add(this.privateEngine);
                    break;
                case 3:
                    this.Add(this.systemEngine);
                    break;
                default:
                    var selectedFolder = (TreeObject)this.treeController.SelectedNodes[0].RepresentedObject;
                    // Vault index 0 maps to the shared engine and 1 to the user engine; every
                    // other index maps to the system engine.
                    ConnectionEngine engine = selectedFolder.VaultIndex switch {
                        0 => this.sharedEngine,
                        1 => this.privateEngine,
                        _ => this.systemEngine,
                    };
                    // Only folders built by Refresh carry a database name, so only they pass their
                    // path as the target group; roots pass an empty group.
                    this.Add(engine, string.IsNullOrEmpty(selectedFolder.DatabaseName) ? string.Empty : selectedFolder.Path);
                    break;
            }
            this.Refresh(null);
        }
        
        /// <summary>
        /// Menu action; ignored when the selection is not a script item.
        /// </summary>
        [Action("Edit:")]
        private void Edit(Foundation.NSObject sender) {
            var selected = this.GetSelected();
            if (selected == null) {
                return;
            }
            this.Edit(selected);
        }
        
        /// <summary>
        /// Toolbar action bound to the Execute button; ignored when the selection is not a script
        /// item.
        /// </summary>
        [Action("Execute:")]
        private void Execute(Foundation.NSObject sender) {
            var selected = this.GetSelected();
            if (selected == null) {
                return;
            }
            
            this.Execute(selected, false);
        }
        
        /// <summary>
        /// Toolbar action for the custom button; it calls the same Execute method with the custom
        /// flag set.
        /// </summary>
        [Action("ExecuteCustom:")]
        private void ExecuteCustom(Foundation.NSObject sender) {
            var selected = this.GetSelected();
            if (selected == null) {
                return;
            }

            this.Execute(selected, true);
        }
        
        /// <summary>
        /// Items 0 and 1 reflect the tree and details panes; items 3 and 4 are the tile and list
        /// choices, with exactly one of them checked.
        /// </summary>
        [Action("OpenSettingsMenu:")]
        private void OpenSettingsMenu(NSButton sender) {
            CGPoint loc = sender.Frame.Location;
            loc.Y += this.actionBar.Frame.Location.Y;

            this.settingsMenu.Items[0].State = this.showTree ? NSCellStateValue.On : NSCellStateValue.Off;
            this.settingsMenu.Items[1].State = this.showDetails ? NSCellStateValue.On : NSCellStateValue.Off;
            this.settingsMenu.Items[3].State = this.tilesStyle ? NSCellStateValue.On : NSCellStateValue.Off;
            this.settingsMenu.Items[4].State = this.tilesStyle ? NSCellStateValue.Off : NSCellStateValue.On;
            this.settingsMenu.PopUpMenu(null, loc, this.View);
        }
        
        /// <summary>
        /// Recomputes the folder tree and per-folder script lists from all supported vaults, then
        /// hands the top-level tree objects to the tree controller.
        /// </summary>
        [Action("Refresh:")]
        private void Refresh(Foundation.NSObject sender) {
            // Runs on first use and after a reset below: one dictionary per vault, seeded with its
            // root under the empty path.
            if (this.folders == null || this.folders.Length == 0) {
                this.folders = new Dictionary<string, TreeObject>[this.mainNodes.Length];
                for (int i = 0; i < this.mainNodes.Length; i++) {
                    this.folders[i] = new Dictionary<string, TreeObject>();
                    this.folders[i].Add(string.Empty, this.mainNodes[i]);
                }
            }

            var vaultName = this.sharedEngine.Repository?.Name != null
                ? $"{this.sharedEngine.DataSource} ({this.sharedEngine.Repository.Name})"
                : this.sharedEngine.DataSource.ToString();
            // Favorites are reloaded on every refresh so added or removed scripts are reflected.
            this.LoadFavorites(this.sharedEngine);

            var allConnectionDictionary = this.GetAllScriptConnections();
            // Lists are emptied but kept, so nodes stay in the tree; the check at the end finds
            // nodes that got no script back.
            foreach (var kv in this.connectionFolders) {
                kv.Value.Clear();
            }

            foreach (var scriptConnectionTuple in allConnectionDictionary) {
                if (!this.isIncluded(scriptConnectionTuple.vaultIndex, scriptConnectionTuple.connection)) {
                    continue;
                }

                // The entry's ToString text is split on backslashes. For A\B\Run the parts are A,
                // B and Run, and the parent is A\B. The loop finds or creates A under the vault
                // root and A\B under A, and the script goes into A\B's list. A bare Run has the
                // empty parent and lands in the vault root.
                var sourcePath = scriptConnectionTuple.connection.ToString();
                var splittedPath = sourcePath.Split(@"\");
                var parent = string.Join('\\', splittedPath.SkipLast(1));
                for (var i = 0; i < splittedPath.Length - 1; i++) {
                    var path = string.Join(@"\", splittedPath.Take(i + 1));

                    // Nodes persist across refreshes through folders, so existing tree objects
                    // keep their identity and only new paths create nodes.
                    if (!this.folders[scriptConnectionTuple.vaultIndex].ContainsKey(path)) {
                        var newNode = new TreeObject(path, vaultName, scriptConnectionTuple.vaultIndex);
                        this.folders[scriptConnectionTuple.vaultIndex].Add(path, newNode);
                        if (i == 0) {
                            this.mainNodes[scriptConnectionTuple.vaultIndex].AddChildren(newNode);
                        } else {
                            // The parent path was found or created on the previous pass of this
                            // loop, so this lookup cannot miss.
                            var previousPath = string.Join(@"\", splittedPath.Take(i));
                            this.folders[scriptConnectionTuple.vaultIndex][previousPath].AddChildren(newNode);
                        }
                    }
                }

                // The parent node exists by now: either it is the vault root under the empty key
                // or the loop above created it.
                if (!this.connectionFolders.ContainsKey(this.folders[scriptConnectionTuple.vaultIndex][parent])) {
                    this.connectionFolders.Add(this.folders[scriptConnectionTuple.vaultIndex][parent], new List<Connection>() { scriptConnectionTuple.connection });
                } else {
                    this.connectionFolders[this.folders[scriptConnectionTuple.vaultIndex][parent]].Add(scriptConnectionTuple.connection);
                }
            }

            // A list left empty means a folder lost all its scripts. The tree under the vault
            // roots is then dropped and rebuilt from scratch. On the rebuild every list is created
            // holding a script, so the recursion stops after one level.
            foreach (var kv in this.connectionFolders) {
                if (kv.Value.Count == 0) {
                    foreach (var folder in this.mainNodes) {
                        folder.ClearChildren();
                    }
                    this.folders = null;
                    this.connectionFolders = new Dictionary<TreeObject, List<Connection>>();
                    this.Refresh(sender);
                    return;
                }
            }
            // Setting Content replaces the tree controller's roots, which raises the selection
            // observer and refreshes the grid.
            this.treeController.Content = NSArray.FromObjects(this.treeObjects.ToArray());
        }
        
        /// <summary>
        /// Tag 0 toggles the tree pane, which is reinserted as the first split item; tag 1 toggles
        /// the details pane, which is appended last; any other tag switches between tiles and list
        /// and redraws the grid.
        /// </summary>
        [Action("ToggleSetting:")]
        private void ToggleSetting(NSMenuItem sender) {
            var tag = sender.Tag;
            switch (tag) {
                case 0:
                    this.showTree = !this.showTree;
                    if (this.showTree) {
                        this.splitView.InsertArrangedSubview(this.treeView, 0);
                    } else {
                        this.splitView.RemoveArrangedSubview(this.treeView);
                    }
                    break;
                case 1:
                    this.showDetails = !this.showDetails;
                    if (this.showDetails) {
                        this.splitView.AddArrangedSubview(this.detailsView);
                    } else {
                        this.splitView.RemoveArrangedSubview(this.detailsView);
                    }
                    break;
                default:
                    this.tilesStyle = !this.tilesStyle;
                    this.RefreshCollection();
                    break;
            }
        }

        /// <summary>
        /// Disposes each outlet and clears its reference, skipping any that are already null.
        /// </summary>
        void ReleaseDesignerOutlets() {
            if (this.actionBar != null) {
                this.actionBar.Dispose();
                this.actionBar = null;
            }
            if (this.collectionView != null) {
                this.collectionView.Dispose();
                this.collectionView = null;
            }
            if (this.detailsTab != null) {
                this.detailsTab.Dispose();
                this.detailsTab = null;
            }
            if (this.newScriptMenu != null) {
                this.newScriptMenu.Dispose();
                this.newScriptMenu = null;
            }
            if (this.searchField != null) {
                this.searchField.Dispose();
                this.searchField = null;
            }
            if (this.settingsMenu != null) {
                this.settingsMenu.Dispose();
                this.settingsMenu = null;
            }
            if (this.splitView != null) {
                this.splitView.Dispose();
                this.splitView = null;
            }
            if (this.treeController != null) {
                this.treeController.Dispose();
                this.treeController = null;
            }
            if (this.treeOutlineView != null) {
                this.treeOutlineView.Dispose();
                this.treeOutlineView = null;
            }
        }

        /// <summary>
        /// One script cell holding an icon, title, type line and small action buttons inside a
        /// bordered container. Controller must be set before SetConnectionInfo, which uses it for
        /// the icon and the favorite state.
        /// </summary>
        public class CollectionScriptItem : NSCollectionViewItem {
            public Connection Connection;
            public EmbeddedScriptDashboardViewController Controller;
            private NSLayoutConstraint[] actionButtonsConstraints;
            private NSView container;
            private NSButton editBtn;
            private NSButton executeBtn;
            private NSButton favoriteBtn;
            private NSImageView imageView;
            private NSLayoutConstraint[] imgSizeConstraints;
            private NSButton menuBtn;
            private NSLayoutConstraint titleCenterYConstraint;
            private NSTextField titleLabel;
            private NSTextField typeLabel;

            public CollectionScriptItem(nint handle) : base(handle) { }

            /// <summary>
            /// The view is built in code, not from a nib; ViewDidLoad then adds its contents.
            /// </summary>
            public override void LoadView() {
                this.View = new NSView();
            }

            /// <summary>
            /// Tile style uses a 40-point icon and raises the title 10 points to make room for the
            /// type line, showing only the menu and favorite buttons. List style uses a 25-point
            /// icon and a centered title with no type text, showing the execute, favorite and edit
            /// buttons.
            /// </summary>
            public void SetConnectionInfo(Connection connection, bool tilesStyle) {
                this.Connection = connection;
                this.titleLabel.StringValue = connection.Name;
                if (tilesStyle) {
                    this.typeLabel.StringValue = connection.ConnectionTypeName;
                    this.imgSizeConstraints[0].Constant = 40;
                    this.imgSizeConstraints[1].Constant = 40;
                    this.titleCenterYConstraint.Constant = -10;
                    this.executeBtn.Hidden = true;
                    this.menuBtn.Hidden = false;
                    this.editBtn.Hidden = true;
                } else {
                    this.typeLabel.StringValue = string.Empty;
                    this.imgSizeConstraints[0].Constant = 25;
                    this.imgSizeConstraints[1].Constant = 25;
                    this.titleCenterYConstraint.Constant = 0;
                    this.executeBtn.Hidden = false;
                    this.menuBtn.Hidden = true;
                    this.editBtn.Hidden = false;
                }

                this.imageView.Image = this.Controller.GetConnectionImage(connection);
                this.favoriteBtn.Image = this.Controller.IsFavorite(this) ? Resources.FavoriteTemplate : Resources.FavoriteOutlineTemplate;
            }

            /// <summary>
            /// Blue border for the selected item and gray otherwise; the container's layer exists
            /// because ViewDidLoad makes it layer-backed.
            /// </summary>
            public void SetSelected(bool selected) {
                this.container.Layer.BorderColor = selected ? NSColor.SystemBlue.CGColor : NSColor.Gray.CGColor;
            }

            /// <summary>
            /// Creates every subview and constraint once; SetConnectionInfo later only changes
            /// text, images, visibility and constraint constants.
            /// </summary>
            public override void ViewDidLoad() {
                base.ViewDidLoad();
                this.titleLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false };
                this.typeLabel = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = false, Bordered = false, TranslatesAutoresizingMaskIntoConstraints = false };

                this.imageView = new NSImageView() { TranslatesAutoresizingMaskIntoConstraints = false };
                // Kept in a field so SetConnectionInfo can switch the icon between 40 and 25
                // points.
                this.imgSizeConstraints = new[] { NSLayoutConstraint.Create(this.imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 40), NSLayoutConstraint.Create(this.imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 40) };
                this.imageView.AddConstraints(this.imgSizeConstraints);

                // The controller toggles the favorite, and the button then redraws its own star
                // from the controller's updated list.
                this.favoriteBtn = NSButton.CreateButton(Resources.FavoriteOutlineTemplate, () => {
                    this.Controller.ToggleFavorite(this);
                    this.favoriteBtn.Image = this.Controller.IsFavorite(this) ? Resources.FavoriteTemplate : Resources.FavoriteOutlineTemplate;
                });
                this.favoriteBtn.TranslatesAutoresizingMaskIntoConstraints = false;
                this.favoriteBtn.AddConstraints(new[] { NSLayoutConstraint.Create(this.favoriteBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20), NSLayoutConstraint.Create(this.favoriteBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20) });

                this.menuBtn = NSButton.CreateButton(NSImage.ImageNamed(NSImageName.ActionTemplate), () => {
                    this.Controller.OpenScriptMenu(this);
                });
                this.menuBtn.TranslatesAutoresizingMaskIntoConstraints = false;
                this.menuBtn.AddConstraints(new[] { NSLayoutConstraint.Create(this.menuBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20), NSLayoutConstraint.Create(this.menuBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20) });

                this.executeBtn = NSButton.CreateButton(Resources.PlayTemplate, () => {
                    this.Controller.Execute(this, false);
                });
                this.executeBtn.TranslatesAutoresizingMaskIntoConstraints = false;
                this.executeBtn.AddConstraints(new[] { NSLayoutConstraint.Create(this.executeBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20), NSLayoutConstraint.Create(this.executeBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20) });

                this.editBtn = NSButton.CreateButton(Resources.EditEntryTemplate, () => {
                    this.Controller.Edit(this);
                });
                this.editBtn.TranslatesAutoresizingMaskIntoConstraints = false;
                this.editBtn.AddConstraints(new[] { NSLayoutConstraint.Create(this.editBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20), NSLayoutConstraint.Create(this.editBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20) });

                // Layer-backed so the border can be drawn and recolored by SetSelected.
                this.container = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false, WantsLayer = true };
                this.container.Layer.BorderColor = NSColor.Gray.CGColor;
                this.container.Layer.BorderWidth = 2;

                this.container.AddSubview(this.titleLabel);
                this.container.AddSubview(this.typeLabel);
                this.container.AddSubview(this.imageView);
                this.container.AddSubview(this.favoriteBtn);
                this.container.AddSubview(this.menuBtn);
                this.container.AddSubview(this.executeBtn);
                this.container.AddSubview(this.editBtn);
                this.View.AddSubview(this.container);

                this.View.AddConstraints(new[] {
                    NSLayoutConstraint.Create(this.container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(this.container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(this.container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(this.container, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0)
                });

                // Kept in a field because SetConnectionInfo moves the title between -10 in tiles
                // and 0 in list style; the type label sits at +10.
                this.titleCenterYConstraint = NSLayoutConstraint.Create(titleLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1, -10);
                this.container.AddConstraints(new[] {
                    NSLayoutConstraint.Create(this.titleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.imageView, NSLayoutAttribute.Right, 1, 5),
                    this.titleCenterYConstraint,

                    NSLayoutConstraint.Create(this.typeLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.imageView, NSLayoutAttribute.Right, 1, 5),
                    NSLayoutConstraint.Create(this.typeLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.CenterY, 1, 10),

                    NSLayoutConstraint.Create(this.imageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.CenterY, 1, 0),
                    NSLayoutConstraint.Create(this.imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Left, 1, 10),
                });

                // Buttons line up from the top-right corner. Edit and menu share the corner, and
                // only one of them is visible in each style. Favorite sits left of menu, and
                // execute sits left of favorite.
                this.actionButtonsConstraints = new[] {
                    NSLayoutConstraint.Create(this.editBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Right, 1, -5),
                    NSLayoutConstraint.Create(this.editBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(this.menuBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Right, 1, -5),
                    NSLayoutConstraint.Create(this.menuBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(this.favoriteBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.menuBtn, NSLayoutAttribute.Left, 1, -1),
                    NSLayoutConstraint.Create(this.favoriteBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(this.executeBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.favoriteBtn, NSLayoutAttribute.Left, 1, -1),
                    NSLayoutConstraint.Create(this.executeBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.container, NSLayoutAttribute.Top, 1, 5),
                };
                this.container.AddConstraints(this.actionButtonsConstraints);
            }
        }

        /// <summary>
        /// Fixed spacing for the grid: 5-point section insets and line spacing, with no gap between
        /// items on a line.
        /// </summary>
        public class CollectionViewDelegateFlowLayout : NSCollectionViewDelegateFlowLayout {
            public bool TilesStyle = true;

            public override NSEdgeInsets InsetForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) {
                return new NSEdgeInsets(5, 5, 5, 5);
            }

            public override nfloat MinimumInteritemSpacingForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) {
                return 0;
            }

            public override nfloat MinimumLineSpacing(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) {
                return 5;
            }
        }

        /// <summary>
        /// Section header item that shows one title line, truncated at the tail.
        /// </summary>
        private class CollectionTitleItem : NSCollectionViewItem {
            private NSTextField textField;
            public CollectionTitleItem(nint handle) : base(handle) { }

            public override void LoadView() {
                this.View = new NSView();
            }

            /// <summary>
            /// Called by the data source right after the item is made, so the text field from
            /// ViewDidLoad already exists.
            /// </summary>
            public void SetTitle(string title) {
                this.textField.StringValue = title;
            }

            public override void ViewDidLoad() {
                base.ViewDidLoad();
                this.textField = new NSTextField() { Editable = false, Selectable = false, DrawsBackground = true, Bordered = false, Bezeled = false, TranslatesAutoresizingMaskIntoConstraints = false, LineBreakMode = NSLineBreakMode.TruncatingTail, Font = FontHelper.GetFont("Heiti SC Light", 18) };
                this.View.AddSubview(this.textField);
            }
        }

        /// <summary>
        /// Maps the shared SectionModel list onto twice as many collection sections.
        /// </summary>
        private class CollectionViewDataSource : NSCollectionViewDataSource
        {
            public bool TilesStyle;
            private readonly EmbeddedScriptDashboardViewController controller;

            private readonly List<SectionModel> data;

            public CollectionViewDataSource(List<SectionModel> data, EmbeddedScriptDashboardViewController embeddedScriptDashboardViewController)
            {
                this.data = data;
                this.controller = embeddedScriptDashboardViewController;
                this.TilesStyle = true;
            }

            /// <summary>
            /// Even sections are titles and odd sections hold scripts, and section s reads data[s /
            /// 2]. With two models, section 2 is the title of data[1] and section 3 holds data[1]'s
            /// scripts.
            /// </summary>
            public override NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath)
            {
                if (indexPath.Section % 2 == 0)
                {
                    var item = collectionView.MakeItem("CollectionTitleItem", indexPath) as CollectionTitleItem;
                    item.SetTitle(this.data[((int)indexPath.Section) / 2].SectionName);
                    return item;
                }
                else
                {
                    var item = collectionView.MakeItem("CollectionScriptItem", indexPath) as CollectionScriptItem;
                    // The controller is assigned before SetConnectionInfo, which calls back into
                    // it for the icon and favorite state.
                    item.Controller = this.controller;
                    item.SetConnectionInfo(this.data[((int)indexPath.Section) / 2].ConnectionList[(int)indexPath.Item], this.TilesStyle);
                    return item;
                }
            }

            /// <summary>
            /// A title section always holds one item; a script section holds its model's script
            /// count.
            /// </summary>
            public override nint GetNumberofItems(NSCollectionView collectionView, nint section)
            {
                if (section % 2 == 0)
                {
                    return 1;
                }

                return this.data[((int)section) / 2].ConnectionList.Count;
            }

            /// <summary>
            /// Two collection sections for each SectionModel: one for the title and one for its
            /// scripts.
            /// </summary>
            public override nint GetNumberOfSections(NSCollectionView collectionView)
            {
                return this.data.Count * 2;
            }
        }

        /// <summary>
        /// One grid section: a title and the scripts shown beneath it.
        /// </summary>
        class SectionModel
        {
            public SectionModel(string name, List<Connection> connectionList)
            {
                this.SectionName = name;
                this.ConnectionList = connectionList;
            }

            public List<Connection> ConnectionList { get; set; }
            public string SectionName { get; set; }
        }

        /// <summary>
        /// Tree node exposed to NSTreeController through key-value coding; children, count, leaf
        /// and name are the exported keys.
        /// </summary>
        class TreeObject : NSObject {
            public readonly string DatabaseName;
            public readonly bool ShowDatabaseName;
            public readonly int VaultIndex;
            private readonly List<TreeObject> children;
            private string path;

            /// <summary>
            /// vaultIndex ties the node to a vault (0 shared, 1 user, 2 system); folder nodes carry
            /// the shared vault label as their database name.
            /// </summary>
            public TreeObject(string path, string databaseName, int vaultIndex, bool showDatabaseName = false) {
                this.path = path;
                this.DatabaseName = databaseName;
                this.VaultIndex = vaultIndex;
                this.ShowDatabaseName = showDatabaseName;
                this.children = new List<TreeObject>();
            }

            [Export("children")]
            public TreeObject[] Children {
                get {
                    // Returns a fresh array each time, so a caller iterating it is not affected by
                    // later AddChildren calls.
                    return this.children.ToArray();
                }
            }

            [Export("count")]
            public int Count {
                get {
                    return this.children.Count;
                }
            }

            [Export("leaf")]
            public bool Leaf {
                get {
                    // A node with no children is reported as a leaf.
                    return this.Count == 0;
                }
            }

            [Export("name")]
            public string Name {
                get {
                    // Shows only the last backslash segment, so A\B displays as B; the setter
                    // replaces the whole path and raises change notifications for name.
                    return this.path.Split(@"\").Last();
                }
                set {
                    this.WillChangeValue("name");
                    this.path = value;
                    this.DidChangeValue("name");
                }
            }

            public string Path => this.path;

            public void AddChildren(TreeObject child) {
                this.children.Add(child);
            }

            public void ClearChildren() {
                this.children.Clear();
            }

            public void RemoveChildren(TreeObject child) {
                this.children.Remove(child);
            }
        }
    }
}
