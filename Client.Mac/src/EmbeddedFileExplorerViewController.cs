/*
 * Runs an embedded two-pane file browser for a connection: a folder outline rooted at "/" and a
 * grid listing the current folder's contents, kept in step through Cocoa bindings and key-value
 * change notifications. Most navigation goes through NavigateTo, which records treePath, can walk
 * the outline to select and expand the matching row, and sets currentNode from the tree
 * controller's selection. The grid's array controller is bound to currentNode.children, so
 * assigning currentNode is what refills the grid. Menu actions in both panes copy paths to a
 * private pasteboard type, paste or move them into a folder, create, rename, trash or reveal
 * items, and refresh nodes. The menu delegates set the exported flags just before each menu opens,
 * and Back and Forward share a single stack of paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using CoreFoundation;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Foundation;
using ObjCRuntime;
using Daldevel.NativeHelper;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmbeddedFileExplorerViewController")]
    public partial class EmbeddedFileExplorerViewController : BaseEmbeddedViewController
    {
        #region Private Properties

        /// <summary>
        /// Array controller whose content is bound to currentNode.children in AwakeFromNib; its
        /// SelectedObjects is the grid selection read by the grid's menu actions.
        /// </summary>
        [Outlet]
        NSArrayController acFiles { get; set; }

        [Outlet]
        EmbeddedFileExplorerCollectionView cvFiles { get; set; }

        [Outlet]
        NSMenu cvFilesMenu { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        [Outlet]
        RDMOutlineView ovFolders { get; set; }

        [Outlet]
        NSMenu ovFoldersMenu { get; set; }

        /// <summary>
        /// Tree controller over the single root PathNode; its selection index paths are bound to
        /// selectedFolders, and its SelectedNodes[0] is where NavigateTo reads the new current
        /// node.
        /// </summary>
        [Outlet]
        NSTreeController tcFolders { get; set; }

        /// <summary>
        /// Disposes each designer outlet that is still set and nulls it, so a second call finds
        /// nothing left to dispose.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (acFiles != null)
            {
                acFiles.Dispose ();
                acFiles = null;
            }

            if (cvFiles != null)
            {
                cvFiles.Dispose ();
                cvFiles = null;
            }

            if (cvFilesMenu != null)
            {
                cvFilesMenu.Dispose ();
                cvFilesMenu = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose ();
                hvHeaderView = null;
            }

            if (ovFolders != null)
            {
                ovFolders.Dispose ();
                ovFolders = null;
            }

            if (ovFoldersMenu != null)
            {
                ovFoldersMenu.Dispose ();
                ovFoldersMenu = null;
            }

            if (tcFolders != null)
            {
                tcFolders.Dispose ();
                tcFolders = null;
            }
        }

        #endregion

        #region Constructors

        public EmbeddedFileExplorerViewController (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Copies the window, container, result and connection out of the embedded result. The
        /// null-conditional reads leave those members null when no result is given, instead of
        /// throwing.
        /// </summary>
        public EmbeddedFileExplorerViewController (EmbeddedConnectionResult embeddedConnectionResult) : base ("EmbeddedFileExplorerView")
        {
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem) embeddedConnectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as Managers.IFormConnectionContainer;
            ConnectionResult = embeddedConnectionResult;
            Connection = embeddedConnectionResult?.Connection;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Goes up to the parent of the current folder. Before that it pushes the path being left
        /// onto previousHistory, so Forward can return to it. At the root, or with no current node,
        /// nothing happens.
        /// </summary>
        [Action ("butBackClick:")]
        void ButBackClick (NSObject sender)
        {
            if (currentNode == null || currentNode.Parent == null)
                return;

            // Must run before NavigateTo, because NavigateTo replaces treePath with the parent's
            // path.
            previousHistory.Push (treePath);

            CanGoForward = true;
            NavigateTo (currentNode.Parent.Path, true);
        }

        /// <summary>
        /// Pops the most recent path that Back left and goes there if it still exists on disk. A
        /// path that has vanished is still consumed, so the next press moves one step further back
        /// in the stack.
        /// </summary>
        [Action ("butForwardClick:")]
        void ButForwardClick (NSObject sender)
        {
            if (previousHistory.Count <= 0)
                return;

            var forward = previousHistory.Pop ();

            if (Directory.Exists (forward))
                NavigateTo (forward, true);

            // Recomputed after the pop, so the flag turns false once the stack is empty.
            CanGoForward = previousHistory.Count > 0;
        }

        /// <summary>
        /// Opens the info panel for the current folder, but only while that folder still exists on
        /// disk.
        /// </summary>
        [Action ("butInfoClick:")]
        private void ButInfoClick (NSObject sender)
        {
            if (currentNode != null)
            {
                if (Directory.Exists (currentNode.Path))
                {
                    FileHelper.GetInfo (treePath);
                }
            }
        }

        /// <summary>
        /// Collects every grid selection that is a PathNode and writes their paths to the
        /// pasteboard under PathsPasteboardType. Paste and Move read the paths back from that same
        /// type, so they only see paths copied from this view.
        /// </summary>
        [Action ("mnuCollectionViewCopyClick:")]
        void CopyClick (NSObject sender)
        {
            var selectedNodes = new List<PathNode> ();
            var selectedItems = acFiles.SelectedObjects;

            if (selectedItems != null && selectedItems.Length > 0)
            {
                foreach (var node in selectedItems)
                {
                    var pathNode = node as PathNode;
                    if (pathNode != null)
                        selectedNodes.Add (pathNode);
                }
            }

            if (selectedNodes.Count <= 0)
                return;

            FileHelper.CopyPaths (selectedNodes.Select (node => node.Path).ToArray (), PathsPasteboardType);
        }

        /// <summary>
        /// Shows info for each selected grid item. With no grid selection it falls back to the
        /// current folder. Items whose path no longer exists as a file or folder are skipped one by
        /// one rather than stopping the loop.
        /// </summary>
        [Action ("mnuCollectionViewGetInfoClick:")]
        void GetInfoClick (NSObject sender)
        {
            var nodes = new List<PathNode> ();
            var selectedItems = acFiles.SelectedObjects;

            if (selectedItems != null && selectedItems.Length > 0)
            {
                foreach (var item in selectedItems)
                {
                    var pathNode = item as PathNode;
                    if (pathNode != null)
                        nodes.Add (pathNode);
                }
            }
            else if (currentNode != null)
            {
                nodes.Add (currentNode);
            }

            if (nodes.Count <= 0)
                return;

            foreach (var node in nodes)
            {
                if (!Directory.Exists (node.Path) && !System.IO.File.Exists (node.Path))
                    continue;

                FileHelper.GetInfo (node.Path);
            }
        }

        /// <summary>
        /// Moves the copied paths into a target folder. The target is the first selected grid item
        /// when it is a folder; otherwise it is the current folder. For example, if the file
        /// "notes.txt" is selected, that node is a Leaf, so the move goes into the folder being
        /// shown.
        /// </summary>
        [Action ("mnuCollectionViewMoveClick:")]
        void MoveClick (NSObject sender)
        {
            PathNode node = null;
            if (acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0)
                node = acFiles.SelectedObjects[0] as PathNode;

            if (node == null || node.Leaf)
                node = currentNode;

            if (node == null || !Directory.Exists (node.Path))
                return;

            if (!CanPasteFile ())
                return;

            // true makes MoveOrPasteFiles move the items rather than copy them, and then clear the
            // pasteboard.
            MoveOrPasteFiles (node, true);
        }

        /// <summary>
        /// Creates a folder inside the current folder, then finds the new child by the path
        /// CreateNewFolder returns. It sets CanRenameInCollectionView on that child so the grid
        /// offers it for editing.
        /// </summary>
        [Action ("mnuCollectionViewNewFolderClick:")]
        void NewFolder (NSObject sender)
        {
            var parentNode = currentNode;
            if (parentNode == null) return;

            var pathNode = CreateNewFolder (parentNode);
            if (string.IsNullOrEmpty (pathNode)) return;

            // Only works because CreateNewFolder has already refreshed the parent's children;
            // before that refresh the new folder is not in AllChildren.
            var node = parentNode.AllChildren.ToManagedArray<PathNode> ().FirstOrDefault (c => c.Path == pathNode);
            if (node == null) return;
            if (!Directory.Exists (node.Path) && !File.Exists (node.Path))
                return;

            node.CanRenameInCollectionView = true;
        }

        /// <summary>
        /// Reveals the first selected grid item, or the current folder when nothing is selected. A
        /// selected object that is not a PathNode gives null, and the action then stops.
        /// </summary>
        [Action ("mnuCollectionViewOpenInFinderClick:")]
        void OpenInFinderClick (NSObject sender)
        {
            var node = currentNode;

            var selectedItems = acFiles.SelectedObjects;
            if (selectedItems != null && selectedItems.Length > 0)
            {
                node = selectedItems[0] as PathNode;
            }

            if (node == null)
                return;

            if (!Directory.Exists (node.Path) && !File.Exists (node.Path))
                return;

            FileHelper.RevealInFinder (node.Path);
        }

        /// <summary>
        /// Same target choice as MoveClick: the first selected grid folder, or else the current
        /// folder. The difference is that the items are copied and the pasteboard is kept for
        /// further pastes.
        /// </summary>
        [Action ("mnuCollectionViewPasteClick:")]
        void PasteClick (NSObject sender)
        {
            PathNode selectedNode = null;
            if (acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0)
                selectedNode = acFiles.SelectedObjects[0] as PathNode;

            if (selectedNode == null || selectedNode.Leaf)
                selectedNode = currentNode;

            if (selectedNode == null || !Directory.Exists (selectedNode.Path))
                return;

            if (!CanPasteFile ())
                return;

            MoveOrPasteFiles (selectedNode, false);
        }

        /// <summary>
        /// Reloads the current folder's children from disk; the grid follows through its binding to
        /// currentNode.children.
        /// </summary>
        [Action ("mnuCollectionViewRefreshClick:")]
        void RefreshCoolectionViewClick (NSObject sender)
        {
            var pathNode = currentNode;
            if (pathNode == null)
                return;

            pathNode.RefreshChildren ();
        }

        /// <summary>
        /// Turns on inline renaming for the first selected grid item if its path still exists.
        /// </summary>
        [Action ("mnuCollectionViewRenameClick:")]
        void RenameClick (NSObject sender)
        {
            if (acFiles.SelectedObjects == null || acFiles.SelectedObjects.Length == 0)
                return;

            var node = acFiles.SelectedObjects[0] as PathNode;

            if (!Directory.Exists (node.Path) && !File.Exists (node.Path))
                return;

            node.CanRenameInCollectionView = true;
        }

        /// <summary>
        /// Copies the path of the first targeted tree node (see SelectedTreePathNode). The root and
        /// paths that are no longer folders are refused.
        /// </summary>
        [Action ("mnuTreeViewCopyClick:")]
        void TreeViewCopyClick (NSObject sender)
        {
            var nodes = SelectedTreePathNode;
            var node = nodes == null || nodes.Length < 1 ? null : nodes[0];

            if (node == null || node.IsRoot)
                return;

            if (!Directory.Exists (node.Path))
                return;

            FileHelper.CopyPaths (new[] { node.Path }, PathsPasteboardType);
        }

        /// <summary>
        /// Uses only the right-clicked row, not the selection. Its Parent null check excludes the
        /// root row.
        /// </summary>
        [Action ("mnuTreeViewGetInfoClick:")]
        void TreeViewGetInfoClick (NSObject sender)
        {
            var node = PathNodeClicked;
            if (node == null || node.Parent == null)
                return;

            if (!Directory.Exists (node.Path))
                return;

            FileHelper.GetInfo (node.Path);
        }

        /// <summary>
        /// Moves the copied paths into the targeted tree folder. Unlike the copy action, the root
        /// is accepted as a destination.
        /// </summary>
        [Action ("mnuTreeViewMoveClick:")]
        void TreeViewMoveClick (NSObject sender)
        {
            var nodes = SelectedTreePathNode;
            var node = nodes == null || nodes.Length < 1 ? null : nodes[0];

            if (node == null || !Directory.Exists (node.Path))
                return;

            if (!CanPasteFile ())
                return;

            MoveOrPasteFiles (node, true);
        }

        /// <summary>
        /// Moves the targeted folder to the Trash through NSFileManager. The root is refused. Any
        /// error is reported with its localized reason and description. The parent is then
        /// refreshed in either case, so the tree stays in step with what is on disk.
        /// </summary>
        [Action ("mnuTreeViewMoveToTrashClick:")]
        void TreeMoveToTrashClick (NSObject sender)
        {
            var nodes = SelectedTreePathNode;
            var node = nodes == null || nodes.Length < 1 ? null : nodes[0];

            if (node == null || node.IsRoot)
                return;

            if (!Directory.Exists (node.Path))
                return;

            // The second argument marks the URL as a directory when the node is not a Leaf.
            var nsUrl = new NSUrl (node.Path, !node.Leaf);
            if (nsUrl == null)
                return;

            NSError error;
            NSUrl resultingItemURL;

            var success = NSFileManager.DefaultManager.TrashItem (nsUrl, out resultingItemURL, out error);
            if (error != null)
            {
                var retryOrCancel =
                    Kernel.UIService.ShowErrorMessage (error.LocalizedFailureReason, error.LocalizedDescription, View.Window.ToIWindow (), false);
            }

            node.Parent.RefreshChildren ();
        }

        /// <summary>
        /// Creates a folder under the right-clicked row and starts editing its name in place. The
        /// parent row is expanded first, so the new child has a row that IndexOfRow can find.
        /// CanRename has to be set before EditColumn, because the cell's Editable binding follows
        /// CanRename.
        /// </summary>
        [Action ("mnuTreeViewNewFolderClick:")]
        void TreeViewNewFolderClick (NSObject sender)
        {
            var parentNode = PathNodeClicked;
            if (parentNode == null)
                return;

            var pathNode = CreateNewFolder (parentNode);
            if (string.IsNullOrEmpty (pathNode))
                return;

            // Looked up again by path because expanding and refreshing can shift row numbers.
            var row = IndexOfRow (parentNode.Path);
            var item = ovFolders.ItemAtRow (row);

            if (!ovFolders.IsItemExpanded (item))
                ovFolders.ExpandItem (item);

            var newRow = IndexOfRow (pathNode);

            if (newRow != -1)
            {
                var nsTreeNode = ovFolders.ItemAtRow (newRow) as NSTreeNode;
                var node = nsTreeNode?.RepresentedObject as PathNode;

                if (node != null)
                {
                    node.CanRename = true;
                    ovFolders.EditColumn (0, newRow, new NSEvent (), true);
                }
            }
        }

        /// <summary>
        /// Reveals the right-clicked folder; the root row, whose Parent is null, is excluded.
        /// </summary>
        [Action ("mnuTreeViewOpenInFinderClick:")]
        void TreeViewOpenInFinderClick (NSObject sender)
        {
            var node = PathNodeClicked;
            if (node == null || node.Parent == null)
                return;

            if (!Directory.Exists (node.Path))
                return;

            FileHelper.RevealInFinder (node.Path);
        }

        /// <summary>
        /// Copies the pasteboard paths into the targeted tree folder and keeps them on the
        /// pasteboard.
        /// </summary>
        [Action ("mnuTreeViewPasteClick:")]
        void TreeViewPasteClick (NSObject sender)
        {
            var nodes = SelectedTreePathNode;
            var node = nodes == null || nodes.Length < 1 ? null : nodes[0];

            if (node == null || !Directory.Exists (node.Path))
                return;

            if (!CanPasteFile ())
                return;

            MoveOrPasteFiles (node, false);
        }

        /// <summary>
        /// Reloads the children of the right-clicked row. Unlike most tree actions, this one
        /// accepts the root.
        /// </summary>
        [Action ("mnuTreeViewRefreshClick:")]
        void TreeViewRefreshClick (NSObject sender)
        {
            var node = PathNodeClicked;
            if (node == null)
                return;

            node.RefreshChildren ();
        }

        /// <summary>
        /// Starts an in-place rename of the right-clicked folder; the root is excluded. The flag is
        /// reset by FolderNameDelegate when editing ends, and the Editable binding then locks the
        /// field again.
        /// </summary>
        [Action ("mnuTreeViewRenameClick:")]
        void TreeViewRenameClick (NSObject sender)
        {
            var node = PathNodeClicked;
            if (node == null || node.Parent == null)
                return;

            if (!Directory.Exists (node.Path))
                return;

            var row = IndexOfRow (node.Path);
            if (row != -1)
            {
                if (ovFolders.ItemAtRow (row) is NSTreeNode currentNode && currentNode.RepresentedObject is PathNode folderNode)
                {
                    folderNode.CanRename = true;
                    ovFolders.EditColumn (0, row, new NSEvent (), true);
                }
            }
        }

        #endregion

        #region Overriden Methods / Properties

        /// <summary>
        /// The nib's bindings: the folder tree starts at the root "/" (row 0) with each node's folders as
        /// children, its selection is selectedFolders, and the grid lists the current folder's children.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            // The root's children are loaded before the tree controller receives it, so the first
            // outline rows exist as soon as the content binding is set.
            rootPathNode = new PathNode ("/", "/", NSWorkspace.SharedWorkspace.IconForFile ("/"));
            rootPathNode.RefreshChildren ();
            // Children come from "folders", so the outline holds only directories, while the grid,
            // bound to "children", also lists files.
            tcFolders.ChildrenKeyPath = "folders";
            tcFolders.Content = NSArray.FromNSObjects (rootPathNode);
            tcFolders.Bind ("selectionIndexPaths", this, "selectedFolders", ObjectHelper.NSDictionaryEmpty);
            ovFolders.Bind ("content", tcFolders, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            acFiles.Bind ("contentArray", this, "currentNode.children", ObjectHelper.NSDictionaryEmpty);
            // The outline delegate builds cells and refreshes each folder on expansion. The two
            // menu delegates set the exported flags before their menus open.
            ovFolders.Delegate = new NSOutlineViewDelegateImpl ();
            ovFoldersMenu.Delegate = new TreeViewMenuDelegate (this);
            cvFilesMenu.Delegate = new NSMenuDelegateImpl (this);
        }

        /// <summary>
        /// Shows the entry's folder.
        /// </summary>
        public override bool Connect ()
        {
            // Returns true whatever happens: NavigateTo quietly ignores a folder that does not
            // exist.
            NavigateTo (Connection.FileExplorer.Folder);

            return true;
        }

        /// <summary>
        /// The terminated flag makes the observer removal run once, and only while a volume mount
        /// is still awaited. base.Terminate runs on every call.
        /// </summary>
        public override void Terminate ()
        {
            if (!terminated)
            {
                if (!string.IsNullOrEmpty (mountedVolumeServerHost))
                    NSWorkspace.SharedWorkspace.NotificationCenter.RemoveObserver (this);

                terminated = true;
            }

            base.Terminate ();
        }

        /// <summary>
        /// If the base class refuses to release, the method returns false and Terminate is not
        /// called.
        /// </summary>
        public override bool Release ()
        {
            if (!base.Release ())
                return false;

            Terminate ();

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Built on first read and cached in urls. It holds the user-domain Desktop, Downloads,
        /// Music, Pictures, Movies and Documents directories in that order, with a tilde expanded
        /// to the home path.
        /// </summary>
        [Export("availableTreePaths")]
        private string[] AvailableTreePaths
        {
            get
            {
                if (urls == null)
                {
                    var availableUrls = new List<string>();

                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DesktopDirectory, NSSearchPathDomain.User, true));
                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DownloadsDirectory, NSSearchPathDomain.User, true));
                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.MusicDirectory, NSSearchPathDomain.User, true));
                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.PicturesDirectory, NSSearchPathDomain.User, true));
                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.MoviesDirectory, NSSearchPathDomain.User, true));
                    availableUrls.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, true));

                    urls = availableUrls.ToArray();
                }

                return urls;
            }
        }

        /// <summary>
        /// Each setter below wraps the assignment in will/did change notifications, so observers of
        /// the exported key are told about the new value.
        /// </summary>
        [Export("canGoBack")]
        private bool CanGoBack
        {
            get => _canGoBack;
            set
            {
                WillChangeValue(nameof(CanGoBack));
                _canGoBack = value;
                DidChangeValue(nameof(CanGoBack));
            }
        }

        [Export("canGoForward")]
        private bool CanGoForward
        {
            get => _canGoForward;
            set
            {
                WillChangeValue(nameof(CanGoForward));
                _canGoForward = value;
                DidChangeValue(nameof(CanGoForward));
            }
        }

        [Export("canPaste")]
        private bool CanPaste
        {
            get => _canPaste;
            set
            {
                WillChangeValue(nameof(CanPaste));
                _canPaste = value;
                DidChangeValue(nameof(CanPaste));
            }
        }

        /// <summary>
        /// ClickedRow is -1 when no row was clicked. The bounds check returns null in that case,
        /// and also for a stale row number past the end.
        /// </summary>
        private PathNode PathNodeClicked
        {
            get
            {
                var row = ovFolders.ClickedRow;
                if (row > -1 && row < ovFolders.RowCount)
                {
                    var treeNode = ovFolders.ItemAtRow(row) as NSTreeNode;

                    return treeNode == null ? null : treeNode.RepresentedObject as PathNode;
                }

                return null;
            }
        }

        [Export("clickedRowIsRoot")]
        private bool ClickedRowIsRoot
        {
            get => _clickedRowIsRoot;
            set
            {
                WillChangeValue(nameof(ClickedRowIsRoot));
                _clickedRowIsRoot = value;
                DidChangeValue(nameof(ClickedRowIsRoot));
            }
        }

        /// <summary>
        /// Exported under the same key the grid binding uses ("currentNode.children"), so each
        /// assignment refills the grid.
        /// </summary>
        [Export("currentNode")]
        private PathNode currentNode
        {
            get => _currentNode;
            set
            {
                WillChangeValue(nameof(currentNode));
                _currentNode = value;
                DidChangeValue(nameof(currentNode));
            }
        }

        [Export("hasClickedRow")]
        private bool HasClickedRow
        {
            get => _hasClickedRow;
            set
            {
                WillChangeValue(nameof(HasClickedRow));
                _hasClickedRow = value;
                DidChangeValue(nameof(HasClickedRow));
            }
        }

        [Export("hasSelection")]
        private bool HasSelection
        {
            get => _hasSelection;
            set
            {
                WillChangeValue(nameof(HasSelection));
                _hasSelection = value;
                DidChangeValue(nameof(HasSelection));
            }
        }


        /// <summary>
        /// True while the row last clicked (for example right-clicked for a context menu) is still
        /// a valid row index.
        /// </summary>
        private bool IsTreeNodeClickedValid
        {
            get
            {
                if (ovFolders.ClickedRow > -1 && ovFolders.ClickedRow < ovFolders.RowCount)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Written by the tree controller's selectionIndexPaths binding when the user selects a
        /// folder. It navigates with synchronizeFolderView false, because the outline already shows
        /// that selection.
        /// </summary>
        [Export("selectedFolders")]
        private NSIndexPath[] selectedFolders
        {
            get => _selectedFolders;
            set
            {
                WillChangeValue(nameof(selectedFolders));
                _selectedFolders = value;
                DidChangeValue(nameof(selectedFolders));

                if (tcFolders.SelectedNodes != null && tcFolders.SelectedNodes.Length > 0)
                {
                    // Only the first selected node is used when several are selected.
                    var node = (PathNode) tcFolders.SelectedNodes[0].RepresentedObject;

                    NavigateTo(node.Path, false);
                }
            }
        }

        /// <summary>
        /// Picks which tree nodes an action applies to. The whole selection is used when several
        /// rows are selected or no valid row was clicked; otherwise only the clicked row is used.
        /// The result is empty rather than null when neither gives a node, though entries can be
        /// null when a represented object is not a PathNode.
        /// </summary>
        PathNode[] SelectedTreePathNode
        {
            get
            {
                var nodes = new PathNode[]
                {
                };

                if (tcFolders.SelectedNodes != null && ((tcFolders.SelectedNodes.Length > 1) || !IsTreeNodeClickedValid))
                    nodes = tcFolders.SelectedNodes.Select(n => n.RepresentedObject as PathNode).ToArray();
                else if (IsTreeNodeClickedValid)
                {
                    var node = PathNodeClicked;
                    if (node != null)
                        nodes = new[] { node };
                }

                return nodes;
            }
        }

        /// <summary>
        /// Setting treePath does not store the value directly: it goes through NavigateTo, which
        /// ignores an unchanged path or one that is not an existing directory.
        /// </summary>
        [Export("treePath")]
        private string treePath
        {
            get => _treePath;
            set => NavigateTo(value);
        }

        /// <summary>
        /// Paste and Move are allowed only when the general pasteboard holds data under the private
        /// paths type.
        /// </summary>
        private bool CanPasteFile()
        {
            return NSPasteboard.GeneralPasteboard.GetDataForType(PathsPasteboardType) != null;
        }

        /// <summary>
        /// Returns whatever FileHelper.CreateNewFolder returns, and null when it returns null. On
        /// success the parent is refreshed so the new folder appears among its children.
        /// </summary>
        private string CreateNewFolder(PathNode parentNode)
        {
            var newFolderName = FileHelper.CreateNewFolder (parentNode.Path, View.Window.ToIWindow ());
            if (newFolderName == null)
                return null;

            parentNode.RefreshChildren ();

            return newFolderName;
        }

        /// <summary>
        /// A double-clicked folder becomes the current folder. A double-clicked file is opened by
        /// the workspace with its default application. A path that exists as neither is ignored.
        /// </summary>
        void FileItemDoubleClick (object sender, EventArgs e)
        {
            if (acFiles.SelectedObjects == null || acFiles.SelectedObjects.Length == 0)
                return;

            var node = acFiles.SelectedObjects[0] as PathNode;

            if (Directory.Exists (node.Path))
                NavigateTo (node.Path);
            else if (System.IO.File.Exists (node.Path))
                NSWorkspace.SharedWorkspace.OpenFile (node.Path);
        }

        /// <summary>
        /// Finds a path's node without changing the UI. It pushes the path and each ancestor up to
        /// "/" onto a stack, then pops them from the root downward, matching each one in the
        /// previous node's AllChildren. For "/a/b" the stack pops "/", then "/a", then "/a/b". It
        /// returns null if any level has no matching child, because children are not reloaded here.
        /// </summary>
        PathNode FindPathNode (string pathUrl)
        {
            var stack = new Stack<string> ();

            do
            {
                stack.Push (pathUrl);

                if (pathUrl == "/")
                {
                    pathUrl = null;
                    break;
                }

                // GetParent returns null only above a root; "/" was handled just above, so that
                // case ends the search with null.
                var parentDirectory = Directory.GetParent (pathUrl);
                if (parentDirectory == null)
                    return null;

                pathUrl = parentDirectory.FullName;
            } while (!string.IsNullOrEmpty (pathUrl));

            PathNode pathNode = null;

            while (stack.Count > 0)
            {
                var folder = stack.Pop ();

                if (folder == "/")
                {
                    pathNode = rootPathNode;
                }
                else
                {
                    if (pathNode.AllChildren.ToManagedArray<PathNode> () == null)
                        return null;

                    pathNode =
                        pathNode.AllChildren.ToManagedArray<PathNode> ()
                            .FirstOrDefault (c => c.Path == folder);
                }

                if (pathNode == null)
                    break;
            }

            return pathNode;
        }

        /// <summary>
        /// A linear scan over the visible rows only. A folder under a collapsed ancestor has no
        /// row, so it gives -1.
        /// </summary>
        int IndexOfRow (string pathUrl)
        {
            for (var i = 0; i < ovFolders.RowCount; i++)
            {
                var node = ovFolders.ItemAtRow (i) as NSTreeNode;
                var pNode = node?.RepresentedObject as PathNode;
                if (pNode != null)
                {
                    if (string.Equals (pNode.Path, pathUrl))
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// On entry, row is the row of node. If that row is expanded, row is advanced past each
        /// visible descendant, recursing into expanded children, so it ends on the node's last
        /// visible descendant row. A collapsed node leaves row unchanged.
        /// </summary>
        private void ItemRecursiveExpansion (PathNode node, ref int row)
        {
            if (!ovFolders.IsItemExpanded (ovFolders.ItemAtRow (row)))
                return;

            foreach (var folder in node.Folders.ToManagedArray<PathNode> ())
            {
                row++;
                ItemRecursiveExpansion (folder, ref row);
            }
        }

        /// <summary>
        /// Selects and reveals pathUrl in the outline by walking down from the root one path
        /// component at a time. rowCount is kept equal to the outline row of the child being
        /// examined, which only holds if the order of each node's Folders matches the order of the
        /// outline's rows.
        /// </summary>
        void SynchronizeFolderView(string pathUrl)
        {
            if (string.IsNullOrEmpty (pathUrl)) return;

            // The root is always row 0. It is selected here, and Back is disabled because "/" has
            // no parent.
            if (pathUrl == "/")
            {
                ovFolders.SelectRow (0, false);
                ovFolders.ScrollRowToVisible (0);
                CanGoBack = false;
            }

            if (!Directory.Exists (pathUrl)) return;

            // synchronize the outlineview with the path
            var pathComponents = pathUrl.Split (new [] {'/'}, StringSplitOptions.RemoveEmptyEntries);

            var rootNode = ovFolders.ItemAtRow (0) as NSTreeNode;
            if (!ovFolders.IsItemExpanded (rootNode))
                ovFolders.ExpandItem (rootNode);

            var currentPath = string.Empty;
            var i = 0;
            var rowCount = 0;
            var node = rootPathNode;

            // Example for "/Users/me", with the root's folders "/Applications" and "/Users":
            // "/Applications" is row 1, so rowCount skips its visible subtree if it is expanded.
            // "/Users" then matches on the next row and is expanded, and "/Users/me" is selected
            // on the first row after that where it matches.
            while (i < pathComponents.Length)
            {
                currentPath = currentPath + "/" + pathComponents[i];
                var found = false;

                for (nuint j = 0; j < node.Folders.Count; j++)
                {
                    rowCount++;
                    var child = node.Folders.GetItem<PathNode> (j);

                    if (string.Equals (child.Path, currentPath))
                    {
                        node = child;

                        if (i == pathComponents.Length - 1)
                        {
                            ovFolders.SelectRow (rowCount, false);
                            ovFolders.ScrollRowToVisible (rowCount);
                            CanGoBack = true;
                        }
                        else
                        {
                            // Expanding the row makes its children visible as rows, so the next
                            // component can be counted. An already expanded row is refreshed
                            // instead, so newly created folders are included.
                            var next = ovFolders.ItemAtRow (rowCount) as NSTreeNode;
                            if (!ovFolders.IsItemExpanded (next))
                                ovFolders.ExpandItem (next);
                            else
                                node.RefreshChildren ();
                        }

                        i++;
                        found = true;
                        break;
                    }
                    else
                    {
                        // A non-matching sibling that is expanded takes up extra rows.
                        // ItemRecursiveExpansion moves rowCount past them so the count stays
                        // aligned.
                        if (ovFolders.IsItemExpanded (ovFolders.ItemAtRow (rowCount)))
                            ItemRecursiveExpansion (child, ref rowCount);
                    }
                }

                // folder not found
                if (!found)
                    break;
            }
        }

        /// <summary>
        /// Does nothing for the current path or for a path that is not an existing directory. The
        /// will/did notifications for treePath surround the whole update, so observers see the new
        /// path only after currentNode has been set.
        /// </summary>
        void NavigateTo(string pathUrl, bool synchronizeFolderView = true)
        {
            if (pathUrl == treePath) return;

            if (!Directory.Exists (pathUrl)) return;

            WillChangeValue (nameof (treePath));
            // Stored before the outline is synchronized. If selecting a row there comes back
            // through selectedFolders, the nested NavigateTo finds the same path and returns at
            // once.
            _treePath = pathUrl;

            if (synchronizeFolderView)
                SynchronizeFolderView (_treePath);
            else
                CanGoBack = _treePath != "/";

            // The new current node is taken from the tree controller's selection rather than
            // looked up by path. That selection must already belong to pathUrl, either set just
            // above by SynchronizeFolderView or by the user through selectedFolders.
            var node = (PathNode) tcFolders.SelectedNodes[0].RepresentedObject;
            node.RefreshChildren ();
            currentNode = node;

            DidChangeValue (nameof (treePath));
        }

        /// <summary>
        /// Handles a workspace mount notification. It reads the mounted path from the
        /// "NSDevicePath" user-info key and compares the volume's server host with the one being
        /// waited for. On a match it shows and expands that path, then stops observing and clears
        /// the host, so Terminate does not remove the observer again.
        /// </summary>
        [Export ("volumeDidMountNotification:")]
        private void VolumeMounted (NSNotification notification)
        {
            var result = notification.UserInfo.ValueForKey (new NSString ("NSDevicePath")) as NSString;
            var path = result?.ToString ();
            if (path == null)
                return;

            var serverHost = Daldevel.NativeHelper.NativeHelper.GetServerHostFromMountedVolume (path);
            if (string.Equals (serverHost, mountedVolumeServerHost))
            {
                NavigateTo (path, true);

                if (ovFolders.SelectedRows != null && ovFolders.SelectedRows.Count > 0)
                    ovFolders.ExpandItem (ovFolders.ItemAtRow (ovFolders.SelectedRow));

                NSWorkspace.SharedWorkspace.NotificationCenter.RemoveObserver (this);
                mountedVolumeServerHost = null;
            }
        }

        /// <summary>
        /// Copies (or moves) the paths copied from this panel into the target folder. A move empties
        /// the pasteboard, since the copied paths are gone.
        /// </summary>
        private void MoveOrPasteFiles (PathNode target, bool move)
        {
            // Each source is placed in the target under its own file name; for example "/a/x.txt"
            // pasted into "/b" goes to "/b/x.txt". A source already at that destination is
            // skipped, and so is any name that already exists there, so nothing is overwritten. An
            // error is shown for its own item and the loop carries on with the rest.
            foreach (var path in FileHelper.GetPathsFromPasteboard (PathsPasteboardType))
            {
                var destination = Path.Combine (target.Path, Path.GetFileName (path));
                if (destination == path || File.Exists (destination) || Directory.Exists (destination))
                    continue;

                NSError error;
                if (move)
                    NSFileManager.DefaultManager.Move (path, destination, out error);
                else
                    NSFileManager.DefaultManager.Copy (path, destination, out error);

                if (error != null)
                    Kernel.UIService.ShowErrorMessage (error.LocalizedFailureReason, error.LocalizedDescription, View.Window.ToIWindow (), false);
            }

            if (move)
                FileHelper.ClearPathsFromPasteboard (PathsPasteboardType);

            target.RefreshChildren ();
        }

        /// <summary>
        /// The folder-level checks look only at whether the tree has any selection index paths; the
        /// paste and move checks depend only on the pasteboard.
        /// </summary>
        private bool CanCopyFolder ()
        {
            return selectedFolders != null && selectedFolders.Length > 0;
        }

        private bool CanMoveFolderToTrash ()
        {
            return selectedFolders != null && selectedFolders.Length > 0;
        }

        private bool CanPasteInFolder ()
        {
            return CanPasteFile ();
        }

        private bool CanMoveInFolder ()
        {
            return CanPasteFile ();
        }

        private bool CanCopyFiles ()
        {
            return acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0;
        }

        private bool CanRenameFile ()
        {
            return acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0;
        }

        private bool CanPasteFiles ()
        {
            return CanPasteFile ();
        }

        private bool CanMoveFiles ()
        {
            return CanPasteFile ();
        }

        /// <summary>
        /// Lazily filled cache behind AvailableTreePaths.
        /// </summary>
        string [] urls;
        private bool _canGoBack;
        private bool _canGoForward;
        private bool _canPaste;
        private bool _clickedRowIsRoot;
        private PathNode _currentNode;
        private bool _hasClickedRow;
        private bool _hasSelection;
        /// <summary>
        /// The single root node given to the tree controller; FindPathNode and
        /// SynchronizeFolderView start their walks here.
        /// </summary>
        private PathNode rootPathNode;
        private NSIndexPath[] _selectedFolders;
        private bool terminated;
        private string _treePath;
        /// <summary>
        /// Server host of a volume whose mount is awaited. While it is set, Terminate removes this
        /// controller from the workspace notification center.
        /// </summary>
        private string mountedVolumeServerHost;
        /// <summary>
        /// Paths that Back left, most recent on top; Forward pops them.
        /// </summary>
        private readonly Stack<string> previousHistory = new Stack<string> ();

        #endregion

        public EmbeddedFileExplorerView View => (EmbeddedFileExplorerView) base.View;

        /// <summary>
        /// The private pasteboard type that the copy actions write and that CanPasteFile and
        /// MoveOrPasteFiles read.
        /// </summary>
        static readonly string PathsPasteboardType = "com.daldevel.remotedesktopmanager.paths";

        private enum DeleteErrorAction
        {
            Skip,
            SkipAll,
            Cancel
        }

        #region NSMenuDelegate

        /// <summary>
        /// Context-menu delegate for the grid. Before the menu opens it sets HasSelection and
        /// CanPaste. Both are false when no folder is shown, whatever the selection or pasteboard
        /// holds.
        /// </summary>
        class NSMenuDelegateImpl : NSMenuDelegate
        {
            readonly EmbeddedFileExplorerViewController owner;

            public NSMenuDelegateImpl(EmbeddedFileExplorerViewController owner)
            {
                this.owner = owner;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen (NSMenu menu)
            {
				var selectedItems = owner.acFiles.SelectedObjects;

                if (owner.currentNode != null)
                {
                    owner.HasSelection = selectedItems != null && selectedItems.Length > 0;
                    owner.CanPaste = owner.CanPasteFile ();
                }
                else
                {
                    owner.HasSelection = false;
                    owner.CanPaste = false;
                }
            }
        }

        #endregion

        #region NSOutlineViewDelegate

        class NSOutlineViewDelegateImpl : NSOutlineViewDelegate
        {
            public NSOutlineViewDelegateImpl()
            {
            }

            /// <summary>
            /// Builds an outline cell for a tree node and binds it to that PathNode: the text to
            /// FolderName, editability and selectability to CanRename, and the image to
            /// FolderImage. Each cell gets its own FolderNameDelegate, which ends rename mode for
            /// that node.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var pathNode = (PathNode) ((NSTreeNode) item).RepresentedObject;
                var view = (NSTableCellView) outlineView.MakeView ("FolderFilesView", this);

                view.TextField.Delegate = new FolderNameDelegate (pathNode);
                view.TextField.Bind ("Value".ToNSString (), pathNode, "FolderName", ObjectHelper.NSDictionaryEmpty);
                view.TextField.Bind ("Editable".ToNSString (), pathNode, "CanRename", ObjectHelper.NSDictionaryEmpty);
                view.TextField.Bind ("Selectable".ToNSString (), pathNode, "CanRename", ObjectHelper.NSDictionaryEmpty);
                view.ImageView.Bind ("Value".ToNSString (), pathNode, "FolderImage", ObjectHelper.NSDictionaryEmpty);

                return view;
            }

            /// <summary>
            /// Reloads the folder's children just before it expands, so the rows shown match the
            /// disk. Expansion is always allowed.
            /// </summary>
            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                ((PathNode) ((NSTreeNode) item).RepresentedObject).RefreshChildren ();

                return true;
            }
        }

        #endregion

        #region NSMenuDelegate

        /// <summary>
        /// Context-menu delegate for the outline, based on the right-clicked row. With no clicked
        /// row, the flags are set as if the root were clicked and nothing could be pasted.
        /// </summary>
        class TreeViewMenuDelegate : NSMenuDelegate
        {
            readonly EmbeddedFileExplorerViewController owner;

            public TreeViewMenuDelegate(EmbeddedFileExplorerViewController owner)
            {
                this.owner = owner;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen (NSMenu menu)
            {
				var item = owner.PathNodeClicked;

                if (item != null)
                {
                    owner.ClickedRowIsRoot = item.IsRoot;
                    owner.CanPaste = owner.CanPasteFile ();
                    owner.HasClickedRow = true;
                }
                else
                {
                    owner.ClickedRowIsRoot = true;
                    owner.CanPaste = false;
                    owner.HasClickedRow = false;
                }
            }
        }

        /// <summary>
        /// Clears CanRename when text editing ends, so the bound text field becomes read-only again
        /// after an in-place rename.
        /// </summary>
        class FolderNameDelegate : NSTextFieldDelegate
        {
            readonly PathNode pathNode;
            public FolderNameDelegate(PathNode pathNode)
            {
                this.pathNode = pathNode;
            }

            public override void EditingEnded (NSNotification notification)
            {
                pathNode.CanRename = false;
            }
        }
        #endregion
    }
}
