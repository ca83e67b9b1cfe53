/*
 * Shows the privileged accounts of the current PAM vault team folder as a tree in a macOS outline
 * view, which reads its rows through an NSTreeController from a PAMConnectionTreeViewModel.
 * LoadConnections gets the accounts from the data source, either as ready-made connections or by
 * turning account view models into connections plus folder entries. It sorts them by group, stores
 * them in PamVaultManager.Connections and passes them to LoadConnectionList, which rebuilds the
 * model while keeping the scroll position and the saved expansion state. The nested delegate
 * builds each row with its checkout and out-of-sync badges and copies expand and collapse events
 * into the model nodes' IsExpanded flags. The Current* properties all work out their connections
 * and groups from SelectedNodes. AwakeFromNib must run before the rest, because it installs the
 * delegate and creates the tree state helper; InitializeTree, run when the view appears, sets the
 * flag that turns on state saving and scroll preservation.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Macro;
using Daldevel.RemoteDesktopManager.Managers.UndoRedo;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Daldevel.Utils;
using Foundation;
using System;
using System.Linq;
using System.Collections.Generic;
using Client;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name so the nib can create it.
    /// </summary>
    [Register ("PAMConnectionTreeViewController")]
    public class PAMConnectionTreeViewController : BaseConnectionListViewController, ITreeConnectionSourceMac {
        /// <summary>
        /// Outline view delegate that builds each row's cell, shows or hides the status badges and
        /// keeps the model nodes' IsExpanded flags in step with the outline view.
        /// </summary>
        private class OutlineViewDelegate : NSOutlineViewDelegate {
            private readonly PAMConnectionTreeViewController controller;
            
            /// <summary>
            /// Turns the displayedImageIndex bound to each non-top-level row into an image taken
            /// from the small image list passed in.
            /// </summary>
            private readonly ImageListIndexToImageTransformer imageTransformer;

            public OutlineViewDelegate(PAMConnectionTreeViewController controller, ImageList images) {
                this.controller = controller;
                imageTransformer = new ImageListIndexToImageTransformer(images);
            }

            /// <summary>
            /// AppKit reuses cell views from MakeView, so both badges are reset to hidden and zero
            /// width on every call and then shown again only when the connection needs them. Items
            /// that are not NSTreeNode get no view.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) {

                if (item is not NSTreeNode node) {
                    return null;
                }

                // An index path of length 1 marks a top-level node; it gets the repository image
                // instead of a bound connection image.
                bool isRoot = node.IndexPath.Length == 1;
                

                // The identifier must match a cell in the nib, and the cast needs that cell to be
                // an NSTableCellView.
                NSTableCellView cellView = (NSTableCellView)outlineView.MakeView("DataCell", this);

                // For some reason the binding needs to be redone here or the displayed data will be incorrect when expanding nodes.
                cellView.TextField.Bind ("value", item, "representedObject.name", null);
                
                // First throws if the nib cell lacks a view or constraint with these identifiers,
                // so they must stay in step with the nib.
                NSImageView checkoutImage = (NSImageView)cellView.Subviews.First(view => view.Identifier == "CheckoutImage");
                NSLayoutConstraint checkoutLeadingConstraint = cellView.Constraints.First(constraint => constraint.Identifier == "CheckoutImageLeftConstraint");
                NSLayoutConstraint checkoutWidthConstraint = checkoutImage.Constraints.First(constraint => constraint.Identifier == "CheckoutImageWidthConstraint");
                checkoutImage.Image = ImageResources.GetSvgSmallImage("CheckOut", ImagePaletteType.Modern, ImageEffect.None);
                checkoutImage.Hidden = true;
                // A zero leading gap and zero width take a hidden badge out of the layout, so the
                // name text moves up to the icon.
                checkoutLeadingConstraint.Constant = 0;
                checkoutWidthConstraint.Constant = 0;
                
                NSImageView outOfSyncImage = (NSImageView)cellView.Subviews.First(view => view.Identifier == "OutOfSyncImage");
                NSLayoutConstraint outOfSyncLeadingConstraint = cellView.Constraints.First(constraint => constraint.Identifier == "OutOfSyncImageLeftConstraint");
                NSLayoutConstraint outOfSyncWidthConstraint = outOfSyncImage.Constraints.First(constraint => constraint.Identifier == "OutOfSyncImageWidthConstraint");
                outOfSyncImage.Image = ImageResources.GetSvgSmallImage("Warning", ImagePaletteType.Semantic, ImageEffect.None);
                outOfSyncImage.ToolTip = UIResources.lblOutOfSync;
                outOfSyncImage.Hidden = true;
                outOfSyncLeadingConstraint.Constant = 0;
                outOfSyncWidthConstraint.Constant = 0;

                // Display the right status image for checked-out accounts and out-of-sync accounts.
                if (!isRoot) {
                    cellView.ImageView.Bind("value", item, "representedObject.displayedImageIndex", new BindingOptions { ValueTransformer = imageTransformer});
                    // Only nodes whose Tag is a Connection can show badges; group nodes, whose
                    // tags are strings, keep both badges hidden.
                    if (node.RepresentedObject is TreeListNode { Tag: Connection connection }) {
                        const float IMAGE_WIDTH = 15.0f;
                        const float IMAGE_PADDING = 3.0f;
                        
                        if (!ArrayUtils.IsNullOrEmpty(connection.PAM.Checkouts))
                        {
                            // Takes the first checkout in array order whose status is CheckedOut;
                            // the tooltip names that checkout's user.
                            var lastCheckout = connection.PAM.Checkouts.FirstOrDefault(x => x.Status == PamCheckoutStatus.CheckedOut);

                            if (lastCheckout is not null)
                            {
                                checkoutImage.Hidden = false;
                                checkoutImage.ToolTip = String.Format(UIResources.lblCheckedOutByX, lastCheckout.UserName);
                                checkoutLeadingConstraint.Constant = IMAGE_PADDING;
                                // A shown badge gets a 3-point gap and a width of 15 + 5 = 20
                                // points.
                                checkoutWidthConstraint.Constant = IMAGE_WIDTH + 5;
                            }
                        }

                        // The sync status is worked out by PamVaultManager from the controller's
                        // engine and this connection.
                        if (PamVaultManager.GetSyncStatus(controller.Engine, connection) == PamSyncStatus.OutOfSync)
                        {
                            outOfSyncImage.Hidden = false;
                            outOfSyncLeadingConstraint.Constant = IMAGE_PADDING;
                            outOfSyncWidthConstraint.Constant = IMAGE_WIDTH + 5;
                        }
                    }
                    
                } else {
                    // rootName is the text last passed to LoadConnectionList, normally the current
                    // team folder's name; the image is set directly at size 16, not bound.
                    cellView.ImageView.Image = BusinessManager.ImageService.GetRepositoryImage (controller.rootName, 16);
                }

                return cellView;
            }

            /// <summary>
            /// Takes the expanded item as the first value in the notification's UserInfo and marks
            /// its model node expanded, so saved tree state can record it.
            /// </summary>
            public override void ItemDidExpand(NSNotification notification) {
                
                var node = notification.UserInfo.Values[0] as NSTreeNode;

                if (node == null) {
                    return;
                }

                if (node.RepresentedObject is not TreeListNode treeViewNode) {
                    return;
                }

                treeViewNode.IsExpanded = true;
            }

            /// <summary>
            /// Clears the node's IsExpanded flag only when every model ancestor is still marked
            /// expanded, so a node under an already collapsed ancestor keeps its remembered
            /// expansion.
            /// </summary>
            public override void ItemWillCollapse(NSNotification notification) {
                
                var node = notification.UserInfo.Values[0] as NSTreeNode;

                if (node == null) {
                    return;
                }

                if (node.RepresentedObject is not TreeListNode treeViewNode) {
                    return;
                }

                bool parentsAreExpanded = true;
                
                // Walks up through ParentNode and stops at the first parent that is not a
                // TreeListNode, which ends the walk at the top of the tree.
                for (TreeListNode parentNode = treeViewNode.ParentNode as TreeListNode; parentNode is not null; parentNode = parentNode.ParentNode as TreeListNode) {
                    if (!parentNode.IsExpanded) {
                        parentsAreExpanded = false;
                        break;
                    }
                }

                if (parentsAreExpanded) {
                    treeViewNode.IsExpanded = false;
                }
                
            }

            /// <summary>
            /// The model node supplies its own row view; items without a TreeListNode get a plain
            /// NSTableRowView.
            /// </summary>
            public override NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item) {
                if (item is NSTreeNode nsTreeNode) {
                    if (nsTreeNode.RepresentedObject is TreeListNode treeNode) {
                        return treeNode.GetTableRowView();
                    }
                }

                return new NSTableRowView();
            }
        }

        /// <summary>
        /// Backing field for ConnectionModel, created on first use.
        /// </summary>
        private PAMConnectionTreeViewModel connectionModel;
        /// <summary>
        /// Backing store for the KVO-observable SelectionIndexPaths property.
        /// </summary>
        private NSArray selectionIndexPaths;
        private string rootName;
        /// <summary>
        /// Set by InitializeTree; until then LoadConnections does not save tree state and
        /// LoadConnectionList does not keep the scroll position.
        /// </summary>
        private bool firstLoadDone;

        /// <summary>
        /// Pasteboard type that AwakeFromNib registers as the outline view's accepted drag type.
        /// </summary>
        private const string RemoteDesktopManagerDragUTI = "com.daldevel.remotedesktopmanager.pamEntryDrag";
        public static string DragUTI => RemoteDesktopManagerDragUTI;
        
        private const string SelectedNodeKeyName = "selectedNode";

        /// <summary>
        /// Created on first access with the controller's Engine, so Engine must be set before any
        /// member that touches the model runs.
        /// </summary>
        private PAMConnectionTreeViewModel ConnectionModel => connectionModel ??= new PAMConnectionTreeViewModel(Engine);
        private ConnectionTreeStateHelper ConnectionTreeStateHelper { get; set; }

        public event EventHandler OnAfterLoadConnections;
        
        public PAMConnectionTreeViewController(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")] // this method needs to be exported to bypass what Xamarin think is a bug
        public PAMConnectionTreeViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Passes the nib name "PAMConnectionTreeView" to the base controller.
        /// </summary>
        public PAMConnectionTreeViewController(ConnectionEngine engine) : base(engine, "PAMConnectionTreeView") {
        }

        /// <summary>
        /// Exposed to Objective-C key-value coding under this key, so bindings can read the model's
        /// tree as a TreeList.
        /// </summary>
        [Export("arrangedObjects")]
        public TreeList ArrangedObjects => (TreeList)ConnectionModel.TreeView;
        [Export("selectedNode")]
        public TreeListNode SelectedNode => HasSelection ? SelectedNodes[0] : null;
        [Export("selectedNodes")]
        public TreeListNode[] SelectedNodes {
            // A clicked row, such as the target of a context-menu click, takes priority over the
            // controller's selection as long as fewer than two objects are selected; with a
            // multiple selection the controller's selected objects are returned. Returns an empty
            // array when there is no selection or the outlets are not connected.
            get {
                if (HasSelection && ovConnections is not null && tcConnections is not null) {
                    if (ovConnections.ClickedRow > -1 && tcConnections.SelectedObjects.Length < 2) {
                        NSTreeNode selectedNode = (NSTreeNode)ovConnections.ItemAtRow (ovConnections.ClickedRow);

                        if (selectedNode is not null) {
                            return new TreeListNode[] { (TreeListNode)selectedNode.RepresentedObject };
                        }
                    }
                    return tcConnections.SelectedObjects.Cast<TreeListNode>().ToArray();
                }

                return new TreeListNode[0];
            }
        }
        
        /// <summary>
        /// Wraps the assignment in WillChangeValue and DidChangeValue so observers of this key, and
        /// of the keys that depend on it, are notified.
        /// </summary>
        [Export("selectionIndexPaths")]
        public NSArray SelectionIndexPaths {
            get => selectionIndexPaths;
            set {
                WillChangeValue ("selectionIndexPaths");
                selectionIndexPaths = value;
                DidChangeValue ("selectionIndexPaths");
            }
        }

        /// <summary>
        /// True when the clicked row index lies inside the row range, or when the tree controller
        /// has at least one selected object.
        /// </summary>
        private bool HasSelection => (ovConnections.ClickedRow > -1 && ovConnections.ClickedRow < ovConnections.RowCount) || tcConnections.SelectedObjects.Any();

        /// <summary>
        /// Adds selectionIndexPaths to the key paths that affect selectedNode and selectedNodes, so
        /// KVO reports those two keys as changed whenever the selection index paths change; any
        /// other key keeps only the base key paths.
        /// </summary>
        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key) {
            NSMutableSet keyPaths = new(NSObject.GetKeyPathsForValuesAffecting(key));

            if (key == SelectedNodeKeyName || key == "selectedNodes") {
                var newKeys = new NSObject[] { new NSString("selectionIndexPaths") };
                keyPaths.AddObjects(newKeys);
            }

            return keyPaths;
        }

        /// <summary>
        /// Connected from the nib; disposed and cleared in ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        private NSOutlineView ovConnections { get;  set; }

        [Outlet]
        private NSScrollView ovConnectionsScrollView { get;  set; }

        [Outlet]
        private NSTreeController tcConnections { get;  set; }
        /// <summary>
        /// AwakeFromNib subscribes to DidAppear on this cast view, so the nib's root view must be a
        /// PAMConnectionTreeView.
        /// </summary>
        public PAMConnectionTreeView View => (PAMConnectionTreeView)base.View;

        /// <summary>
        /// Installs the delegate, the double-click handler and the drag type on the outline view
        /// and creates the state helper; InitializeTree runs each time the view's DidAppear fires.
        /// </summary>
        public override void AwakeFromNib() {
            base.AwakeFromNib();

            ovConnections.Delegate = new OutlineViewDelegate(this, Kernel.ImageService.SmallImageList);
            ovConnections.DoubleClick += ovConnections_DoubleClick;
            ovConnections.RegisterForDraggedTypes(new [] { DragUTI });
            
            ConnectionTreeStateHelper = new ConnectionTreeStateHelper(ovConnections);

            View.DidAppear += () => InitializeTree();
        }

        /// <summary>
        /// Toggles expansion of the double-clicked row when it is expandable; does nothing when
        /// there is no selected node or no clicked row.
        /// </summary>
        private void ovConnections_DoubleClick(object sender, EventArgs e) {
            if (SelectedNode is null) {
                return;
            }

            if (ovConnections.ClickedRow < 0)
            {
                return;
            }

            // Group nodes, whose Tag is a string, and connections of PAM type Account count as
            // expandable; every other row does not.
            bool IsExpandable(NSTreeNode node)
            {

                if (node?.RepresentedObject is TreeListNode treeListNode)
                {
                    
                    if (treeListNode.Tag is string)
                    {
                        return true;
                    }
                    
                    if (treeListNode.Tag is Connection connection)
                    {
                        return connection.PAM.PamType == PamConnectionType.Account;
                    }
                }

                return false;
            }

            if (ovConnections.ItemAtRow(ovConnections.ClickedRow) is NSTreeNode node && IsExpandable(node))
            {
                if (ovConnections.IsItemExpanded(node))
                {
                    ovConnections.CollapseItem(node);
                }
                else
                {
                    ovConnections.ExpandItem(node);
                }
            }
        }

        /// <summary>
        /// Group nodes are resolved through GroupConnections by their string key, giving null when
        /// the key is not there; any other node returns its Tag as a Connection, or null for a null
        /// node or a non-connection tag.
        /// </summary>
        private Connection ToConnection(TreeListNode node) {
            if (node is not { Tag: string key }) {
                return node is null ? null : node.Tag as Connection;
            }

            return !ConnectionModel.GroupConnections.TryGetValue(key, out var value) ? null : value;
        }

        public void BeginRefreshView(bool checkOnline) {
        }

        public void BeginRename() {
        }

        /// <summary>
        /// After CollapseAll only top-level rows are left, and each of them is expanded again, so
        /// the tree ends up open one level deep. The loop runs from the last row upward because
        /// expanding a row inserts its children below it, which leaves the indices of rows not yet
        /// visited unchanged.
        /// </summary>
        public void CollapseAll() {
            var outlineView = ovConnections;

            if (outlineView == null) {
                return;
            }
            
            outlineView.CollapseAll();

            for (nint i = outlineView.RowCount - 1; i >= 0; i--) {
                
                NSObject node = outlineView.ItemAtRow(i);
                outlineView.ExpandItem(node);
            }
        }

        public void EndRefreshView(bool checkOnline) {
        }

        public void ExpandAll() {
            ovConnections.ExpandAll();
        }
        
        /// <summary>
        /// Expands whichever row SelectGroup left selected.
        /// </summary>
        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType) {
            SelectGroup(groupName, connectionRootType);
            ovConnections.ExpandItem(ovConnections.ItemAtRow(ovConnections.SelectedRow));
        }

        public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup) {
            return Array.Empty<Connection>();
        }

        /// <summary>
        /// Uses the main form's connection context menu for the outline view; a null form leaves
        /// the menu unchanged.
        /// </summary>
        public override void Initialize(IMainFormMac frmMain) {
            if (frmMain != null) {
                SetContextMenuStrip(frmMain.ConnectionContextMenu);
            }
        }

        /// <summary>
        /// Marks the first load as done and raises OnAfterLoadConnections for listeners.
        /// </summary>
        [Export("initializeTree")]
        public void InitializeTree() {
            firstLoadDone = true;
            OnAfterLoadConnections?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing unless PamVaultManager is current. After log-off, with no team folder or
        /// with no accounts, it clears PamVaultManager.Connections and loads an empty tree with
        /// empty root text.
        /// </summary>
        public void LoadConnections(bool isFullLoad = true, bool saveState = true) {
            if (!PamVaultManager.IsCurrent)
            {
                return;
            }

            if (Engine.Context.IsInLogOffState) {
                PamVaultManager.Connections = Array.Empty<Connection>();
                LoadConnectionList(Array.Empty<Connection>(), String.Empty);
                return;
            }

            // With no current team folder, asks the team folder list to refresh and checks again
            // before giving up.
            if (PamVaultManager.CurrentTeamFolder is null)
            {
                DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPAMConnectionTreeViewController.PamVaultTeamListViewController.RefreshTeamFolders(false);

                if (PamVaultManager.CurrentTeamFolder is null)
                {
                    PamVaultManager.Connections = Array.Empty<Connection>();
                    LoadConnectionList(Array.Empty<Connection>(), String.Empty);
                    return;
                }
            }

            // Requests page 1 of the current vault's accounts; the query is used only when the
            // data source cannot return PAM connections directly.
            PamAccountQueryParameters pamAccountQueryParameters = new ()
            {
                VaultId = PamVaultManager.CurrentTeamFolder.Id,
                PageNumber = 1
            };

            PamSubDataSource pam = EngineCurrencyManager.DataSourceEngine.DataSource.Pam;

            List<Connection> pamConnections;
            
            if (pam.CanGetPamConnections) {
                pamConnections = pam.GetPamConnections(PamVaultManager.CurrentTeamFolder.Id).ToList();
            } else {
                var pamAccounts = pam?.GetAllPrivilegedAccounts(pamAccountQueryParameters);

                if (ArrayUtils.IsNullOrEmpty(pamAccounts))
                {
                    PamVaultManager.Connections = Array.Empty<Connection>();
                    LoadConnectionList(Array.Empty<Connection>(), String.Empty);
                    return;
                }

                pamConnections = new List<Connection>();

                if (pamAccounts is not null)
                {
                    foreach (PamAccountViewModel pamAccount in pamAccounts)
                    {
                        // Drops the first backslash-separated segment of the account's folder
                        // name. For example, "Vault\Servers\Linux" becomes "Servers\Linux", and
                        // "Vault" becomes an empty string, meaning no folder.
                        var accountFolder = String.Join("\\", pamAccount.FolderName.Split('\\', StringSplitOptions.None).Skip(1));

                        // Adds one folder entry for each distinct folder path, compared by Name,
                        // ahead of the first account that uses it. Only the full path gets an
                        // entry, so "Servers\Linux" does not create a separate "Servers" entry.
                        if (!string.IsNullOrEmpty(accountFolder) && pamConnections.All(c => c.Name != accountFolder))
                        {
                            var connectionFolder = new Connection
                            {
                                ConnectionType = ConnectionType.Pam,
                                Name = accountFolder,
                                Group = accountFolder,
                                PAM = { PamType = PamConnectionType.Folder }
                            };
                            pamConnections.Add(connectionFolder);
                        }

                        // Folder-type items only add the folder entry above; no account connection
                        // is made for them.
                        if (pamAccount.CredentialType is PamConnectionType.Folder)
                        {
                            continue;
                        }

                        var connection = new Connection
                        {
                            ConnectionType = ConnectionType.Pam,
                            Name = pamAccount.Label,
                            Group = accountFolder,
                            ImageName = pamAccount.ImageName ?? String.Empty,
                            Image = pamAccount.ImageBytes
                        };

                        PAMManager.AssignConnection(connection, pamAccount);
                        pamConnections.Add(connection);
                    }
                }
            }

            // Saves expansion state from before the reload, noting whether a filter is active, so
            // the LoadState call at the end can restore it; skipped before the first appearance or
            // when the caller passes saveState false.
            if (firstLoadDone && saveState) {
                ConnectionTreeStateHelper.SaveState(ConnectionTreeMode.PAM, !String.IsNullOrEmpty(ConnectionModel.Filter));
            }

            // OrderBy is a stable sort, so connections with the same GroupMain keep their
            // insertion order, with each folder entry still ahead of its accounts.
            pamConnections = pamConnections.OrderBy(c => c.GroupMain).ToList(); 

            // The sorted connections are published to PamVaultManager before the connection images
            // are loaded and the tree is rebuilt.
            PamVaultManager.Connections = pamConnections.ToArray();
            ImageManager.LoadConnectionImages(Engine);

            // The team folder name becomes the root text, which GetView later uses for the
            // top-level image.
            LoadConnectionList(pamConnections.ToArray(), PamVaultManager.CurrentTeamFolder.Name);

            ConnectionTreeStateHelper.LoadState(ConnectionTreeMode.PAM, !String.IsNullOrEmpty(ConnectionModel.Filter));
        }

        public void NotifyCurrentConnectionListChanged() {
        }

        /// <summary>
        /// Needs an account with a non-null Id. Fetches the latest copy by Id and FolderId, returns
        /// quietly if none comes back, then updates the model and refreshes the main form's control
        /// states.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel account)
        {
            if (account is not {Id: not null})
            {
                return;
            }
            
            PamSubDataSource pam = EngineCurrencyManager.DataSourceEngine.DataSource.Pam;
            var updatedAccount = pam?.GetPamAccount((Guid) account.Id, account.FolderId);

            if (updatedAccount is null)
            {
                return;
            }

            ConnectionModel.RefreshAccount(updatedAccount);

            UIManager.FrmMain.SetControlStates();
        }

        public void RefreshView(bool checkOnline) {
            LoadConnections();
        }

        public void RefreshViewChangeRepository(bool checkOnline) {
        }

        public void SaveTreeState()
        {
            ConnectionTreeStateHelper.SaveState(ConnectionTreeMode.PAM, !String.IsNullOrEmpty(ConnectionModel.Filter));
        }

        /// <summary>
        /// Turns a clicked row, such as a right-clicked one, into the real selection and replaces
        /// any existing selection; does nothing when no row was clicked.
        /// </summary>
        public void SelectClickedRow()
        {
            nint index = ovConnections.ClickedRow;

            if (index == -1)
            {
                return;
            }
            
            ovConnections.SelectRow(index, false);
        }

        public void SelectConnection(Connection connection, bool expand) {
        }

        public void SelectConnection(Connection connection) {
            SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections, bool includeGroups = false) {
        }

        /// <summary>
        /// Scans the visible rows from the top and passes the first node whose Tag is a Connection
        /// to SelectConnection; group rows are skipped, and null is returned when no row holds a
        /// connection.
        /// </summary>
        public Connection SelectFirstConnection() {
            // abort if there is no connections
            if (ovConnections.RowCount < 1) {
                return null;
            }

            for (int i = 0; i < ovConnections.RowCount; i++) {
                
                var node = ovConnections.ItemAtRow(i) as NSTreeNode;
                var treeNode = node?.RepresentedObject as TreeListNode;

                if (treeNode is not null && (treeNode.Tag as Connection) is { } connection) {
                    SelectConnection(connection);
                    return connection;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Walks the rows in order. It first finds the first connection of type Account and expands
        /// it; with no group name it selects and scrolls to that row. Otherwise the following group
        /// rows are matched against the name's backslash-separated segments in turn, and each match
        /// is expanded. For "Servers\Linux", a row tagged "Servers" matches segment 0, then a row
        /// tagged "Servers\Linux" matches "Linux", and that row is selected. RowCount is read again
        /// on each pass, so rows added by an expansion are visited too.
        /// </summary>
        public void SelectGroup(string groupName, ConnectionRootType connectionRootType) {
            
            string[] groupNames = groupName.Split('\\');
            bool isNoGroup = string.IsNullOrWhiteSpace(groupName) || groupNames.Length == 0;
            bool isValueTypeFound = false;
            int groupIndex = 0;

            for (int i = 0; i < ovConnections.RowCount; i++)
            {
                var node = ovConnections.ItemAtRow(i) as NSTreeNode;

                if (node == null)
                {
                    continue;
                }

                if (node.RepresentedObject is not ITreeListNode {Tag: var currentNodeTag})
                {
                    continue;
                }

                if (!isValueTypeFound)
                {
                    if (currentNodeTag is Connection { PAM.PamType: PamConnectionType.Account })
                    {
                        ovConnections.ExpandItem(node);
                        isValueTypeFound = true;

                        // No group name specified
                        if (isNoGroup)
                        {
                            ovConnections.SelectRow(i, false);
                            ovConnections.ScrollRowToVisible(i);
                            return;
                        }
                    }
                }
                else
                {
                    if (isNoGroup)
                    {
                        continue;
                    }

                    // EndsWith compares only the end of the tag, so a tag such as "Prod\Linux"
                    // also matches the segment "Linux".
                    if (currentNodeTag is string name && name.EndsWith(groupNames[groupIndex]))
                    {
                        ovConnections.ExpandItem(node);

                        // We have found every specified group
                        isNoGroup = ++groupIndex >= groupNames.Length;
                        if (isNoGroup)
                        {
                            ovConnections.SelectRow(i, false);
                            ovConnections.ScrollRowToVisible(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no selection the first row is selected; otherwise the next row, staying put on the
        /// last row.
        /// </summary>
        public void SelectNext(bool makeFirstResponder = false, NSWindow window = null) {
            if (makeFirstResponder && window is not null) {
                window.MakeFirstResponder(ovConnections);
            }

            if (ovConnections.RowCount > 0) {
                if (ovConnections.SelectedRowCount == 0) {
                    ovConnections.SelectRow(0, false);
                }
                else {
                    ovConnections.SelectRow(ovConnections.SelectedRow != ovConnections.RowCount - 1 ? ovConnections.SelectedRow + 1 : ovConnections.SelectedRow, false);
                }
            }
        }

        /// <summary>
        /// With no selection the last row is selected; otherwise the previous row, staying put on
        /// row 0.
        /// </summary>
        public void SelectPrevious(bool makeFirstResponder = false, NSWindow window = null) {
            if (makeFirstResponder && window is not null) {
                window.MakeFirstResponder(ovConnections);
            }

            if (ovConnections.RowCount > 0) {
                if (ovConnections.SelectedRowCount == 0) {
                    ovConnections.SelectRow(ovConnections.RowCount - 1, false);
                }
                else {
                    ovConnections.SelectRow(ovConnections.SelectedRow != 0 ? ovConnections.SelectedRow - 1 : 0, false);
                }
            }
        }

        public void SetContextMenuStrip(NSMenu contextMenuStrip) {
            ovConnections.Menu = contextMenuStrip;
        }

        public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName) {
        }

        public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName) {
        }

        /// <summary>
        /// With no node given, uses the first selected node. Returns the node's own Engine, or the
        /// controller's Engine when that is null, together with the node's Tag as a Connection,
        /// which is null for group nodes.
        /// </summary>
        private (ConnectionEngine Engine, Connection CurrentConnection) GetSeletedConnection(TreeListNode nodeParam = null)
        {
            if (nodeParam is null) nodeParam = this.SelectedNodes[0];

            switch (nodeParam)
            {
                case ITreeListNode currentNode:
                    return (currentNode.Engine ?? this.Engine, currentNode.Tag as Connection);
                
                default:
                    return (this.Engine, nodeParam?.Tag as Connection);
            }
        }

        /// <summary>
        /// Keeps the root text for GetView and, after the first load, the visible rectangle, so the
        /// scroll position survives the model rebuild. When the tree was empty before this load, or
        /// the model is filtered, every node is expanded and the first connection is picked.
        /// </summary>
        private void LoadConnectionList(Connection[] connections, string rootText) {
            rootName = rootText;
            // Get the current scroll position
            CGRect? currentVisibleRect = null;
            if (firstLoadDone)
            {
                currentVisibleRect = ovConnectionsScrollView.DocumentVisibleRect;
            }
            
            var initialLoading = ConnectionModel.TreeView.Nodes.Length == 0;
            ConnectionModel.LoadConnectionList(Kernel.UIService.FrmMain, connections, rootText);
            
            
            // Restore the scroll position
            if (currentVisibleRect is not null)
            {
                ovConnections.ScrollRectToVisible((CGRect)currentVisibleRect);
            }

            if (initialLoading || ConnectionModel.IsFiltered) {
                ovConnections.ExpandAll();
                var _ = SelectFirstConnection();
            }
        }

        public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.ConnectionRoot;
        public ITreeList TreeView => ConnectionModel.TreeView;

        public ConnectionRootType RootType => ConnectionRootType.Pam;
        
        /// <summary>
        /// True only when the tree has nodes, the outline view is visible, and the first selected
        /// node is the model's Root object itself.
        /// </summary>
        public bool IsConnectionRootSelected => ConnectionModel.TreeView.Nodes.Count() > 0 && !ovConnections.Hidden && HasSelection &&  SelectedNodes[0] == ConnectionModel.Root;
        public Connection CurrentConnection => this.CurrentConnectionEx.CurrentConnection;
        public ConnectionModel CurrentConnectionModel => SelectedNode is not null && ToConnection(SelectedNode) is {} connection ? new ConnectionModel(Engine, connection) : null;

        /// <summary>
        /// Returns the first selected engine and connection pair, using the controller's Engine
        /// when the pair has none; with nothing selected the result is the controller's Engine and
        /// a null connection.
        /// </summary>
        public (ConnectionEngine Engine, Connection CurrentConnection) CurrentConnectionEx => CurrentConnectionsEx.FirstOrDefault() is var (currentEngine, currentConnection) ? (currentEngine ?? Engine, currentConnection) : (Engine, default(Connection));

        /// <summary>
        /// Collects an engine and connection pair for every selected node whose Tag is a
        /// Connection; group nodes are left out, unlike in CurrentConnectionsWithGroups.
        /// </summary>
        public ConnectionCollection CurrentConnectionsEx
        {
            get
            {
                if (SelectedNodes.Length == 0) return new();
                var result = new ConnectionCollection();
                foreach (var selectedNode in SelectedNodes)
                {
                    var (engine, connection) = GetSeletedConnection(selectedNode);
                    if (connection is null) 
                        continue;
                    
                    result.Add(engine, connection);
                }
                return result;
            }
        }

        public Connection[] CurrentConnections => CurrentConnectionsEx.Select(t => t.CurrentConnection).ToArray();

        /// <summary>
        /// Like CurrentConnections, but group nodes are resolved to their group connection through
        /// ToConnection; groups with no entry in GroupConnections are skipped.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups {
            get {
                if (!HasSelection) {
                    return Array.Empty<Connection>();
                }

                var connections = new List<Connection>();

                foreach (TreeListNode node in SelectedNodes) {
                    var connection = ToConnection(node);

                    if (connection is null) {
                        continue;
                    }
                    
                    connections.Add(connection);
                }

                return connections.ToArray();
            }
        }

        public Connection CurrentConnectionWithGroup {
            get {
                if (!HasSelection) {
                    return null;
                }

                return ToConnection(SelectedNodes[0]);
            }
        }

        /// <summary>
        /// When this tree is the main form's tree source and group details are shown, returns the
        /// first selected item including groups; otherwise the plain current connection, which is
        /// null for a group row.
        /// </summary>
        public Connection CurrentFocusedConnection {
            get {
                if (ArrayUtils.IsNullOrEmpty(CurrentConnectionsWithGroups)) {
                    return null;
                }

                if (Kernel.UIService.FrmMain.TreeSource == this && Kernel.UIService.IsShowGroupDetails) {
                    return CurrentConnectionsWithGroups[0];
                }

                return CurrentConnection;
            }
        }

        /// <summary>
        /// Empty string for the root, the group node's path tag for a group, the connection's
        /// GroupMain for a connection, and null when none of these applies.
        /// </summary>
        public string CurrentGroup {
            get {
                if (IsConnectionRootSelected) {
                    return String.Empty;
                }

                if (IsGroupSelected) {
                    return SelectedNodes[0].Tag.ToString();
                }

                if (CurrentConnection is not null) {
                    return CurrentConnection.GroupMain;
                }

                return null;
            }
        }

        /// <summary>
        /// Looks up the selected group's connection by its path key; null when no group is selected
        /// or the key has no entry.
        /// </summary>
        public Connection CurrentGroupConnection {
            get {
                if (!IsGroupSelected) {
                    return null;
                }

                String group = CurrentGroup;
                ConnectionModel.GroupConnections.TryGetValue(group, out var conn);

                return conn;
            }
        }
        
        public string CurrentSelectedCustomFolder => String.Empty;
        public ITreeListNode[] CurrentSelectedNodes => SelectedNodes;
        
        public bool IsCustomFolderSelected => false;

        /// <summary>
        /// False when the outline view is hidden or nothing is selected; otherwise true when the
        /// first selected node's Tag is a string, which marks a group node.
        /// </summary>
        public bool IsGroupSelected {
            get {
                if (ovConnections.Hidden || !HasSelection)
                {
                    return false;
                }

                return SelectedNodes[0].Tag is String;
            }
        }

        public bool Loading { get; private set; }

        public string SelectedNodeKey => SelectedNodeKeyName;

        /// <summary>
        /// Disposes each connected outlet and sets it to null; after this, any member that reads
        /// the outline view, the scroll view or the tree controller can no longer be used.
        /// </summary>
        private void ReleaseDesignerOutlets() {
            if (tcConnections != null) {
                tcConnections.Dispose();
                tcConnections = null;
            }

            if (ovConnections != null) {
                ovConnections.Dispose();
                ovConnections = null;
            }

            if (ovConnectionsScrollView != null) {
                ovConnectionsScrollView.Dispose();
                ovConnectionsScrollView = null;
            }
        }
        
    }
}
