/*
 * Runs an embedded macOS file browser with a folder outline (tree controller tcFolders, view
 * ovFolders) and a collection view (array controller acFiles) that lists the current folder. Every
 * navigation goes through NavigateToPath. It sets treePath inside KVO change notifications, can
 * sync the outline selection through NavigateByBreadCrumb, then refreshes the selected tree node
 * and publishes it as currentNode. Back moves to the parent folder and pushes the folder it left
 * onto nodesHistory, which forward pops. Before a context menu opens, its delegate sets exported
 * flags such as hasSelection and canPaste. Copy writes paths to the general pasteboard under a
 * custom type, and paste and move run only while that type has data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Controls;
using System.IO;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedFileExplorerViewController")]
    public partial class EmbeddedFileExplorerViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Custom pasteboard type used by both copy handlers; PasteboardIsMovable checks for data
        /// under this type, so paste and move are gated on it being present on the general
        /// pasteboard.
        /// </summary>
        private static readonly string fileExplorerPasteboardType = "pasteboard.rdmfileexplorer";

        #region Constructors

        // Called when created from unmanaged code
        public EmbeddedFileExplorerViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedFileExplorerViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "EmbeddedFileExplorerViewController")
        {
        }

        #endregion

        /// <summary>
        /// Selection source for every collection view menu action; selected objects that are not
        /// PathNode are ignored by the multi-item handlers.
        /// </summary>
        [Outlet]
        private NSArrayController acFiles { get; set; }

        [Outlet]
        private EmbeddedFileExplorerCollectionView cvFiles { get; set; }

        [Outlet]
        private NSMenu cvFilesMenu { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMOutlineView ovFolders { get; set; }

        [Outlet]
        private NSMenu ovFoldersMenu { get; set; }

        /// <summary>
        /// Tree controller behind ovFolders; NavigateToPath reads its first selected node to decide
        /// which PathNode becomes currentNode.
        /// </summary>
        [Outlet]
        private NSTreeController tcFolders { get; set; }

        /// <summary>
        /// Goes up to the parent of currentNode rather than to an earlier visited folder. Example:
        /// at /Users/a/Docs, the current treePath "/Users/a/Docs" is pushed and the view moves to
        /// /Users/a, so forward can return.
        /// </summary>
        [Action("butBackClick:")]
        private void btnBackClick(NSObject sender)
        {
            // At the root or before any navigation there is no parent, so history is left
            // untouched.
            if (currentNode == null || currentNode.Parent == null)
            {
                return;
            }

            nodesHistory.Push(treePath);
            canGoForward = true;

            NavigateToPath(currentNode.Parent.Path, true);
        }

        /// <summary>
        /// Pops the most recently left folder. If that folder has since disappeared, the entry is
        /// dropped without navigating, and canGoForward is recomputed from what is left on the
        /// stack.
        /// </summary>
        [Action("butForwardClick:")]
        private void btnForwardClick(NSObject sender)
        {
            if (nodesHistory.Count <= 0)
            {
                return;
            }

            string path = nodesHistory.Pop();
            if (Directory.Exists(path))
            {
                NavigateToPath(path, true);
            }

            canGoForward = nodesHistory.Count > 0;
        }

        /// <summary>
        /// Opens the info window for treePath, but only once the current node's folder still exists
        /// on disk.
        /// </summary>
        [Action("butInfoClick:")]
        private void btnInfoClick(NSObject sender)
        {
            if (currentNode != null && Directory.Exists(currentNode.Path))
            {
                FileHelper.GetInfo(treePath);
            }
        }

        /// <summary>
        /// Collects every PathNode in the collection view selection and writes their paths to the
        /// pasteboard under the custom type. An empty selection writes nothing, so earlier
        /// pasteboard content stays.
        /// </summary>
        [Action("mnuCollectionViewCopyClick:")]
        private void mnuCollectionViewCopyClick(NSObject sender)
        {
            List<PathNode> nodes = new List<PathNode>();

            NSObject[] selection = acFiles.SelectedObjects;
            if (selection != null && selection.Length > 0)
            {
                foreach (NSObject obj in selection)
                {
                    if (obj is PathNode node)
                    {
                        nodes.Add(node);
                    }
                }
            }

            if (nodes.Count > 0)
            {
                FileHelper.CopyPaths(nodes.Select(n => n.Path).ToArray(), fileExplorerPasteboardType);
            }
        }

        /// <summary>
        /// Falls back to the current folder when nothing is selected, then opens one info window
        /// per item that still exists as a file or folder.
        /// </summary>
        [Action("mnuCollectionViewGetInfoClick:")]
        private void mnuCollectionViewGetInfoClick(NSObject sender)
        {
            List<PathNode> nodes = new List<PathNode>();

            NSObject[] selection = acFiles.SelectedObjects;
            if (selection != null && selection.Length > 0)
            {
                foreach (NSObject obj in selection)
                {
                    if (obj is PathNode node)
                    {
                        nodes.Add(node);
                    }
                }
            }
            else if (currentNode != null)
            {
                nodes.Add(currentNode);
            }

            if (nodes.Count <= 0)
            {
                return;
            }

            foreach (PathNode node in nodes)
            {
                if (!Directory.Exists(node.Path) && !File.Exists(node.Path))
                {
                    // A missing path is skipped; items after it still get their info window.
                    continue;
                }

                FileHelper.GetInfo(node.Path);
            }            
        }

        /// <summary>
        /// The target folder is the first selected item if it is a folder, otherwise the current
        /// folder. MovePaths gets true here, while the paste handlers pass false for the same
        /// target.
        /// </summary>
        [Action("mnuCollectionViewMoveClick:")]
        private void mnuCollectionViewMoveClick(NSObject sender)
        {
            PathNode node = null;
            if (acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0)
            {
                node = acFiles.SelectedObjects[0] as PathNode;
            }
            // A selected file (Leaf) cannot receive items, so the current folder becomes the
            // target instead.
            if (node == null || node.Leaf)
            {
                node = currentNode;
            }
            if (node == null || !Directory.Exists(node.Path))
            {
                return;
            }

            if (!PasteboardIsMovable())
            {
                return;
            }

            MovePaths(node, true);
        }

        /// <summary>
        /// Sends each selected item to the Trash with NSFileManager. On a failure the user picks
        /// Skip, Skip All or Cancel: Skip goes on to the next item, Skip All stops further prompts,
        /// and Cancel abandons the remaining items.
        /// </summary>
        [Action("mnuCollectionViewMoveToTrashClick:")]
        private void mnuCollectionViewMoveToTrashClick(NSObject sender)
        {
            List<PathNode> nodes = new List<PathNode>();

            NSObject[] selection = acFiles.SelectedObjects;
            if (selection != null && selection.Length > 0)
            {
                foreach (NSObject obj in selection)
                {
                    if (obj is PathNode node)
                    {
                        nodes.Add(node);
                    }
                }
            }

            if (nodes.Count <= 0)
            {
                return;
            }

            // Holds the error policy across iterations; only a Skip All answer changes it, after
            // which failures pass silently.
            DeleteErrorAction action = DeleteErrorAction.Skip;

            foreach (PathNode node in nodes)
            {
                // The second argument marks the URL as a directory for folders, so folders and
                // files get the matching file URL form.
                NSUrl url = new NSUrl(node.Path, !node.Leaf);
                if (url == null)
                {
                    return;
                }

                NSFileManager.DefaultManager.TrashItem(url, out NSUrl resulting, out NSError error);

                if (error != null && action != DeleteErrorAction.SkipAll)
                {
                    // Yes maps to Skip, No to Skip All and Cancel to Cancel, following the order
                    // of the three button labels passed here.
                    DialogResult result = Kernel.UIService.ShowYesNoCancelMessage(NSImage.ImageNamed("ic/fa/laptop/32.png"), error.LocalizedFailureReason, Daldevel.RemoteDesktopManager.Properties.UIResources.butSkip, Daldevel.RemoteDesktopManager.Properties.UIResources.butSkipAll, Daldevel.RemoteDesktopManager.Properties.UIResources.butCancel, error.LocalizedDescription, View.Window.ToIWindow());

                    if (result == DialogResult.No)
                    {
                        action = DeleteErrorAction.SkipAll;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        break;
                    }
                }
            }

            // Refreshes the listing even after Cancel, so items already trashed disappear from the
            // view.
            currentNode?.RefreshChildren();
        }

        /// <summary>
        /// Reveals the first selected item, or the current folder when nothing is selected.
        /// </summary>
        [Action("mnuCollectionViewOpenInFinderClick:")]
        private void mnuCollectionViewOpenInFinderClick(NSObject sender)
        {
            PathNode node = currentNode;

            NSObject[] selection = acFiles.SelectedObjects;

            if (selection != null && selection.Length > 0)
            {
                node = selection[0] as PathNode;
            }

            if (node == null)
            {
                return;
            }

            if (!Directory.Exists(node.Path) && !File.Exists(node.Path))
            {
                return;
            }

            FileHelper.RevealInFinder(node.Path);
        }

        /// <summary>
        /// Uses the same target rule as move (selected folder, else current folder) but calls
        /// MovePaths with false.
        /// </summary>
        [Action("mnuCollectionViewPasteClick:")]
        private void mnuCollectionViewPasteClick(NSObject sender)
        {
            PathNode node = null;
            if (acFiles.SelectedObjects != null && acFiles.SelectedObjects.Length > 0)
            {
                node = acFiles.SelectedObjects[0] as PathNode;
            }
            if (node == null || node.Leaf)
            {
                node = currentNode;
            }
            if (node == null || !Directory.Exists(node.Path))
            {
                return;
            }

            if (!PasteboardIsMovable())
            {
                return;
            }

            MovePaths(node, false);
        }

        [Action("mnuCollectionViewRefreshClick:")]
        private void mnuCollectionViewRefreshClick(NSObject sender)
        {
            // Refreshes the open folder, which reloads what the collection view shows; no node
            // means nothing is open yet.
            PathNode node = currentNode;
            if (node == null)
            {
                return;
            }

            node.RefreshChildren();
        }

        /// <summary>
        /// Renaming here only sets the node's CanRenameInCollectionView flag; this method itself
        /// changes nothing on disk.
        /// </summary>
        [Action("mnuCollectionViewRenameClick:")]
        private void mnuCollectionViewRenameClick(NSObject sender)
        {
            if (acFiles.SelectedObjects == null || acFiles.SelectedObjects.Length == 0) { return; }
            PathNode node = acFiles.SelectedObjects[0] as PathNode;
            if (!Directory.Exists(node.Path) && !File.Exists(node.Path))
            {
                return;
            }

            node.CanRenameInCollectionView = true;
        }

        [Action("mnuTreeViewCopyClick:")]
        private void mnuTreeViewCopyClick(NSObject sender)
        {
            // clickedNodes prefers the tree selection when several rows are selected or no row was
            // right-clicked; only the first node is copied.
            PathNode node = clickedNodes == null || clickedNodes.Length < 1 ? null : clickedNodes[0];
            // The root folder is never copied.
            if (node == null || node.IsRoot)
            {
                return;
            }

            if (!Directory.Exists(node.Path))
            {
                return;
            }

            FileHelper.CopyPaths(new string[] { node.Path }, fileExplorerPasteboardType);
        }

        [Action("mnuTreeViewGetInfoClick:")]
        private void mnuTreeViewGetInfoClick(NSObject sender)
        {
            // The row under the context-menu click; a null Parent excludes the root.
            PathNode node = clickedNode;
            if (node == null || node.Parent == null)
            {
                return;
            }

            if (!Directory.Exists(node.Path))
            {
                return;
            }

            FileHelper.GetInfo(node.Path);
        }

        [Action("mnuTreeViewMoveClick:")]
        private void mnuTreeViewMoveClick(NSObject sender)
        {
            // Unlike copy and trash, the root is accepted as a destination here as long as it
            // exists.
            PathNode node = clickedNodes == null || clickedNodes.Length < 1 ? null : clickedNodes[0];
            if (node == null || !Directory.Exists(node.Path))
            {
                return;
            }

            if (!PasteboardIsMovable())
            {
                return;
            }

            MovePaths(node, true);
        }

        /// <summary>
        /// Trashes one folder from the outline. An error is reported in a dialog, and the parent is
        /// refreshed in either case so the outline matches the disk.
        /// </summary>
        [Action("mnuTreeViewMoveToTrashClick:")]
        private void mnuTreeViewMoveToTrashClick(NSObject sender)
        {
            PathNode node = clickedNodes == null || clickedNodes.Length < 1 ? null : clickedNodes[0];
            if (node == null || node.IsRoot)
            {
                return;
            }

            if (!Directory.Exists(node.Path))
            {
                return;
            }

            NSUrl url = new NSUrl(node.Path, !node.Leaf);
            if (url == null)
            {
                return;
            }

            NSFileManager.DefaultManager.TrashItem(url, out NSUrl resulting, out NSError error);

            if (error != null)
            {
                Kernel.UIService.ShowErrorMessage(error.LocalizedFailureReason, error.LocalizedDescription, View.Window.ToIWindow(), false);
            }

            node.Parent.RefreshChildren();
        }

        /// <summary>
        /// Creates a folder under the clicked node, makes sure the clicked row is expanded so the
        /// new child gets its own row, finds that row by path and starts inline editing so the user
        /// can rename it at once.
        /// </summary>
        [Action("mnuTreeViewNewFolderClick:")]
        private void mnuTreeViewNewFolderClick(NSObject sender)
        {
            PathNode node = clickedNode;
            if (node == null)
            {
                return;
            }

            string path = CreateFolderInPath(node);
            if (String.IsNullOrEmpty(path))
            {
                return;
            }

            int row = GetOutlineNodeRow(node.Path);
            NSObject nsItem = ovFolders.ItemAtRow(row);
            // Expanding runs ShouldExpandItem, which refreshes the children so the new folder is
            // listed.
            if (!ovFolders.IsItemExpanded(nsItem))
            {
                ovFolders.ExpandItem(nsItem);
            }

            // The lookup compares exact path strings, so the path returned by CreateNewFolder must
            // match the PathNode's Path exactly or no edit starts.
            int newRow = GetOutlineNodeRow(path);
            if (newRow != -1)
            {
                PathNode p = (ovFolders.ItemAtRow(newRow) as NSTreeNode)?.RepresentedObject as PathNode;
                if (p != null)
                {
                    // CanRename is bound to the cell's editable and selectable bindings in
                    // OutlineViewDelegate; NSTextFieldDelegateTern clears it again when editing
                    // ends.
                    p.CanRename = true;
                    ovFolders.EditColumn(0, newRow, new NSEvent(), true);
                }
            }
        }

        [Action("mnuTreeViewOpenInFinderClick:")]
        private void mnuTreeViewOpenInFinderClick(NSObject sender)
        {
            PathNode node = clickedNode;
            if (node == null || node.Parent == null)
            {
                return;
            }

            if (!Directory.Exists(node.Path))
            {
                return;
            }

            FileHelper.RevealInFinder(node.Path);
        }

        [Action("mnuTreeViewPasteClick:")]
        private void mnuTreeViewPasteClick(NSObject sender)
        {
            PathNode node = clickedNodes == null || clickedNodes.Length < 1 ? null : clickedNodes[0];
            if (node == null || !Directory.Exists(node.Path))
            {
                return;
            }

            if (!PasteboardIsMovable())
            {
                return;
            }

            MovePaths(node, false);
        }

        [Action("mnuTreeViewRefreshClick:")]
        private void mnuTreeViewRefreshClick(NSObject sender)
        {
            PathNode node = clickedNode;
            if (node == null)
            {
                return;
            }

            node.RefreshChildren();
        }

        /// <summary>
        /// Starts inline renaming of the clicked folder; the root is excluded. The row is looked up
        /// again by path before editing.
        /// </summary>
        [Action("mnuTreeViewRenameClick:")]
        private void mnuTreeViewRenameClick(NSObject sender)
        {
            PathNode node = clickedNode;
            if (node == null || node.Parent == null)
            {
                return;
            }

            if (!Directory.Exists(node.Path))
            {
                return;
            }

            int rowIndex = GetOutlineNodeRow(node.Path);
            if (rowIndex != -1)
            {
                PathNode p = (ovFolders.ItemAtRow(rowIndex) as NSTreeNode)?.RepresentedObject as PathNode;
                if (p != null)
                {
                    p.CanRename = true;
                    ovFolders.EditColumn(0, rowIndex, new NSEvent(), true);
                }
            }
        }

        #region BaseEmbeddedViewController

        /// <summary>
        /// Disposes each outlet that is still set and clears the reference, so any later access
        /// sees null instead of a disposed native object.
        /// </summary>
        private void DisposeBindings()
        {
            if (acFiles != null)
            {
                acFiles.Dispose();
                acFiles = null;
            }
            if (cvFiles != null)
            {
                cvFiles.Dispose();
                cvFiles = null;
            }
            if (cvFilesMenu != null)
            {
                cvFilesMenu.Dispose();
                cvFilesMenu = null;
            }
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
            if (ovFolders != null)
            {
                ovFolders.Dispose();
                ovFolders = null;
            }
            if (ovFoldersMenu != null)
            {
                ovFoldersMenu.Dispose();
                ovFoldersMenu = null;
            }
            if (tcFolders != null)
            {
                tcFolders.Dispose();
                tcFolders = null;
            }
        }
        #endregion

        /// <summary>
        /// Hides the base View with a typed one; the cast throws if the loaded view is of another
        /// type.
        /// </summary>
        public new EmbeddedFileExplorerView View => (EmbeddedFileExplorerView)base.View;

        /// <summary>
        /// Built on first access and cached in availablePath: the user-domain Desktop, Downloads,
        /// Music, Pictures, Movies and Documents folders, with the tilde expanded (the true
        /// argument).
        /// </summary>
        [Export("availableTreePaths")]
        string[] AvailableTreePaths
        {
            get
            {
                if (availablePath == null)
                {
                    List<string> result = new List<string>();

                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DesktopDirectory, NSSearchPathDomain.User, true));
                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DownloadsDirectory, NSSearchPathDomain.User, true));
                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.MusicDirectory, NSSearchPathDomain.User, true));
                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.PicturesDirectory, NSSearchPathDomain.User, true));
                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.MoviesDirectory, NSSearchPathDomain.User, true));
                    result.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, true));

                    availablePath = result.ToArray();
                }
                return availablePath;
            }
        }

        /// <summary>
        /// This and the other exported flags wrap their setters in WillChangeValue/DidChangeValue
        /// so nib bindings update. Assign through the property, not the backing field, or bound
        /// controls will not update.
        /// </summary>
        [Export("canGoBack")]
        bool canGoBack
        {
            get { return _canGoBack; }
            set
            {
                WillChangeValue("canGoBack");
                _canGoBack = value;
                DidChangeValue("canGoBack");
            }
        }

        [Export("canGoForward")]
        bool canGoForward
        {
            get { return _canGoForward; }
            set
            {
                WillChangeValue("canGoForward");
                _canGoForward = value;
                DidChangeValue("canGoForward");
            }
        }

        [Export("canPaste")]
        bool canPaste
        {
            get { return _canPaste; }
            set
            {
                WillChangeValue("canPaste");
                _canPaste = value;
                DidChangeValue("canPaste");
            }
        }

        /// <summary>
        /// ClickedRow is the row under the last mouse click that opened a menu and is -1 when there
        /// is none. Out-of-range rows and items that are not tree nodes yield null.
        /// </summary>
        PathNode clickedNode
        {
            get
            {
                nint row = ovFolders.ClickedRow;
                if (row > -1 && row < ovFolders.RowCount)
                {
                    NSTreeNode node = ovFolders.ItemAtRow(row) as NSTreeNode;
                    if (node != null)
                    {
                        return node.RepresentedObject as PathNode;
                    }
                    return null;
                }

                return null;
            }
        }

        [Export("clickedRowIsRoot")]
        bool clickedRowIsRoot
        {
            get { return _clickedRowIsRoot; }
            set
            {
                WillChangeValue("clickedRowIsRoot");
                _clickedRowIsRoot = value;
                DidChangeValue("clickedRowIsRoot");
            }
        }

        [Export("currentNode")]
        PathNode currentNode
        {
            get { return _currentNode; }
            set
            {
                WillChangeValue("currentNode");
                _currentNode = value;
                DidChangeValue("currentNode");
            }
        }

        [Export("hasClickedRow")]
        bool hasClickedRow
        {
            get { return _hasClickedRow; }
            set
            {
                WillChangeValue("hasClickedRow");
                _hasClickedRow = value;
                DidChangeValue("hasClickedRow");
            }
        }

        [Export("hasSelection")]
        bool hasSelection
        {
            get { return _hasSelection; }
            set
            {
                WillChangeValue("hasSelection");
                _hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        /// <summary>
        /// Same range test as clickedNode, without resolving the item.
        /// </summary>
        bool hasValidClickedRow => ovFolders.ClickedRow > -1 && ovFolders.ClickedRow < ovFolders.RowCount;

        /// <summary>
        /// Bound to the tree controller's selection index paths. Setting it also navigates to the
        /// first selected node with the breadcrumb step turned off, because the outline already
        /// shows that selection.
        /// </summary>
        [Export("selectedFolders")]
        NSIndexPath[] selectedFolders
        {
            get { return _selectedFolders; }
            set
            {
                WillChangeValue("selectedFolders");
                _selectedFolders = value;
                DidChangeValue("selectedFolders");

                if (tcFolders.SelectedNodes != null && tcFolders.SelectedNodes.Length > 0)
                {
                    PathNode node = (PathNode)tcFolders.SelectedNodes[0].RepresentedObject;
                    NavigateToPath(node.Path, false);
                }
            }
        }

        /// <summary>
        /// If several folders are selected, or no row was right-clicked, returns all selected tree
        /// nodes; otherwise returns just the clicked node. Example: one selected row plus a
        /// right-click on another row gives only the right-clicked row. With neither, the array is
        /// empty.
        /// </summary>
        PathNode[] clickedNodes
        {
            get
            {
                PathNode[] result = new PathNode[0];
                if (tcFolders.SelectedNodes != null && (tcFolders.SelectedNodes.Length > 1 || !hasValidClickedRow))
                {
                    result = tcFolders.SelectedNodes.Select(n => n.RepresentedObject as PathNode).ToArray();
                }
                else if (hasValidClickedRow)
                {
                    PathNode node = clickedNode;
                    if (node != null)
                    {
                        result = new PathNode[] { node };
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Setting treePath from a binding goes through NavigateToPath, which is the only code that
        /// writes _treePath and sends its KVO notifications.
        /// </summary>
        [Export("treePath")]
        string treePath
        {
            get { return _treePath; }
            set { NavigateToPath(value, true); }
        }

        /// <summary>
        /// isTerminated makes the observer removal happen once, while base.Terminate is still
        /// called on every call.
        /// </summary>
        public override void Terminate()
        {
            if (isTerminated == false)
            {
                if (!string.IsNullOrEmpty(mountedVolumePath))
                {
                    // remove observer or else if a user close the tab and then
                    // head back to this server, the app will navigate to the 
                    // server in the previous mount volume
                    NSWorkspace.SharedWorkspace.NotificationCenter.RemoveObserver(this);
                }
                isTerminated = true;
            }

            base.Terminate();
        }

        /// <summary>
        /// Terminate runs only when the base release succeeds; otherwise false is returned and
        /// nothing is torn down.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release()) return false;

            Terminate();

            return true;
        }

        #region private

        #region Pasteboard

        /// <summary>
        /// Checks only that data exists under the custom type; the stored paths are not inspected.
        /// </summary>
        private bool PasteboardIsMovable()
        {
            return NSPasteboard.GeneralPasteboard.GetDataForType(fileExplorerPasteboardType) != null;
        }

        #endregion Pasteboard

        /// <summary>
        /// Returns null when no folder was created. On success the node is refreshed so the new
        /// folder is among its children before the caller looks for its row.
        /// </summary>
        private string CreateFolderInPath(PathNode node)
        {
            string path = FileHelper.CreateNewFolder(node.Path, View.Window.ToIWindow());
            if (path == null)
            { return null; }

            node.RefreshChildren();

            return path;
        }

        /// <summary>
        /// A double-clicked folder becomes the current folder, and a double-clicked file is opened
        /// with the system open command.
        /// </summary>
        private void DoubleClick(object sender, EventArgs e)
        {
            if (acFiles.SelectedObjects == null || acFiles.SelectedObjects.Length == 0) { return; }
            PathNode node = acFiles.SelectedObjects[0] as PathNode;

            if (Directory.Exists(node.Path))
            {
                NavigateToPath(node.Path, true);
                return;
            }
            if (File.Exists(node.Path))
            {
                // Backslashes are escaped before quotes so the backslashes added for quotes are
                // not doubled. Example: a"b becomes "a\"b" and stays a single argument.
                string escapedPath = node.Path.Replace("\\", "\\\\").Replace("\"", "\\\"");
                System.Diagnostics.Process.Start("open", $"\"{escapedPath}\"");
                return;
            }
        }

        /// <summary>
        /// Linear scan over the rows currently shown, so a folder inside a collapsed parent is not
        /// found and -1 is returned.
        /// </summary>
        private int GetOutlineNodeRow(string path)
        {
            for (int i = 0; i < ovFolders.RowCount; i++)
            {
                NSTreeNode node = ovFolders.ItemAtRow(i) as NSTreeNode;
                PathNode pathNode = node?.RepresentedObject as PathNode;
                if (pathNode != null && string.Equals(pathNode.Path, path))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks the path one component at a time from the root, expanding each ancestor in the
        /// outline and counting rows to find the absolute row of the target, which is then
        /// selected. Stops quietly at the first component with no matching child folder.
        /// </summary>
        private void NavigateByBreadCrumb(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // For "/" the root row is selected. The split below then yields no components, so the
            // loop does nothing after expanding the root.
            if (path == "/")
            {
                ovFolders.SelectRow(0, false);
                ovFolders.ScrollRowToVisible(0);
                canGoBack = false;
            }
            if (!Directory.Exists(path))
            {
                return;
            }

            // RemoveEmptyEntries drops the empty piece before the leading slash and any doubled
            // slashes. Example: "/Users/a" gives ["Users","a"].
            string[] pathsRelative = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Root
            NSTreeNode node = ovFolders.ItemAtRow(0) as NSTreeNode;
            if (!ovFolders.IsItemExpanded(node))
            {
                ovFolders.ExpandItem(node);
            }

            string relativeDir = string.Empty;
            int absoluteIndex = 0;
            // This local hides the currentNode property; it walks the data-source tree starting
            // from dataSourceNodes and never changes the published node.
            PathNode currentNode = dataSourceNodes;
            for (int i = 0; i < pathsRelative.Length; i++)
            {
                // Rebuilds the absolute prefix to compare with child paths: "/Users", then
                // "/Users/a".
                relativeDir += "/" + pathsRelative[i];
                bool foundNextPathNode = false;
                for (nuint j = 0; j < currentNode.Folders.Count; j++)
                {
                    // Row 0 is the root, so the first child sits at row 1. The counter moves one
                    // row for each sibling examined.
                    absoluteIndex++;

                    PathNode node2 = currentNode.Folders.GetItem<PathNode>(j);
                    if (string.Equals(node2.Path, relativeDir))
                    {
                        currentNode = node2;
                        if (i == pathsRelative.Length - 1)
                        {
                            ovFolders.SelectRow(absoluteIndex, false);
                            ovFolders.ScrollRowToVisible(absoluteIndex);
                            canGoBack = true;
                        }
                        else
                        {
                            NSTreeNode outlineNode = ovFolders.ItemAtRow(absoluteIndex) as NSTreeNode;
                            if (!ovFolders.IsItemExpanded(outlineNode))
                            {
                                ovFolders.ExpandItem(outlineNode);
                            }
                            // refresh node content if already expanded
                            else
                            {
                                // An already expanded folder does not go through ShouldExpandItem
                                // again, so its children are refreshed here.
                                currentNode.RefreshChildren();
                            }
                        }

                        foundNextPathNode = true;
                        break;
                    }
                    // An expanded sibling that is not on the path has its visible descendants
                    // shown before the next sibling. RecursivelyFindIndex moves absoluteIndex past
                    // them.
                    if (ovFolders.IsItemExpanded(ovFolders.ItemAtRow(absoluteIndex)))
                    {
                        RecursivelyFindIndex(node2, ref absoluteIndex);
                    }
                }
                // found next node to visit, continue
                if (foundNextPathNode)
                {
                    continue;
                }
                // stop
                break;
            }
        }

        /// <summary>
        /// Does nothing when the path is unchanged or is not an existing directory. It reads
        /// tcFolders.SelectedNodes[0], so a folder must be selected by then, either by
        /// NavigateByBreadCrumb or, when that step is skipped, by the caller's existing outline
        /// selection.
        /// </summary>
        private void NavigateToPath(string path, bool navigateByBreadCrumb = true)
        {
            if (path != treePath)
            {
                if (Directory.Exists(path))
                {
                    // The KVO bracket spans the whole update, so observers of treePath see
                    // currentNode already set to the refreshed node.
                    this.WillChangeValue("treePath");
                    _treePath = path;
                    if (navigateByBreadCrumb)
                    {
                        NavigateByBreadCrumb(_treePath);
                    }
                    else
                    {
                        // Without the breadcrumb step, back is enabled everywhere except the
                        // filesystem root.
                        canGoBack = _treePath != "/";
                    }
                    
                    PathNode node = (PathNode)tcFolders.SelectedNodes[0].RepresentedObject;
                    node.RefreshChildren();
                    currentNode = node;
                    this.DidChangeValue("treePath");
                }
            }
        }

        /// <summary>
        /// Reads the device path of a newly mounted volume and compares its server host with
        /// mountedVolumePath. On a match it navigates there, expands the selected row, stops
        /// observing and clears mountedVolumePath, so later mounts are ignored and Terminate skips
        /// the removal.
        /// </summary>
        [Export("volumeDidMountNotification:")]
        void VolumeMounted(NSNotification notification)
        {
            NSString path = notification?.UserInfo?.ValueForKey(new NSString("NSDevicePath")) as NSString;
            string serverVolumePath = path?.ToString();
            if (serverVolumePath != null)
            {
                if (string.Equals(NativeHelper.NativeHelper.GetServerHostFromMountedVolume(serverVolumePath), mountedVolumePath))
                {
                    NavigateToPath(serverVolumePath);
                    if (ovFolders.SelectedRows != null && ovFolders.SelectedRows.Count > 0)
                    {
                        ovFolders.ExpandItem(ovFolders.ItemAtRow(ovFolders.SelectedRow));
                    }

                    NSWorkspace.SharedWorkspace.NotificationCenter.RemoveObserver(this);
                    mountedVolumePath = null;
                }
            }
        }

        /// <summary>
        /// True when the tree has at least one selected folder.
        /// </summary>
        private bool PathNodeIsMovable()
        {
            return selectedFolders != null && selectedFolders.Length > 0;
        }

        private bool PathNodeIsCopiable()
        {
            if (selectedFolders != null)
            {
                return selectedFolders.Length > 0;
            }
            return false;
        }

        /// <summary>
        /// This and the following pasteboard helpers all return PasteboardIsMovable.
        /// </summary>
        private bool PasteboardHasContent()
        {
            return PasteboardIsMovable();
        }

        private bool PasteboardIsPastable()
        {
            return PasteboardIsMovable();
        }

        /// <summary>
        /// True when the collection view has at least one selected object.
        /// </summary>
        private bool PathNodesCountGreaterThanZero()
        {
            if (acFiles.SelectedObjects != null)
            {
                return acFiles.SelectedObjects.Length > 0;
            }
            return false;
        }

        private bool SelectionIsLeaf()
        {
            if (acFiles.SelectedObjects != null)
            {
                return acFiles.SelectedObjects.Length > 0;
            }
            return false;
        }

        private bool ClickedNodePasteboardHasContent()
        {
            return PasteboardIsMovable();
        }

        private bool ClickedNodePathIsMovable()
        {
            return PasteboardIsMovable();
        }

        /// <summary>
        /// Creates outline cells from the "OutlineViewCell" template and binds them to their
        /// PathNode: value to Path, editable and selectable to CanRename, and the image to Icon.
        /// Each cell gets its own text field delegate for its node.
        /// </summary>
        internal class OutlineViewDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                PathNode node = (PathNode)(item as NSTreeNode).RepresentedObject;
                NSTableCellView result = (NSTableCellView)outlineView.MakeView("OutlineViewCell", this);
                result.TextField.Delegate = new NSTextFieldDelegateTern(node);

                result.TextField.Bind(("value").ToNSString(), node, "Path", new NSDictionary());
                result.TextField.Bind(("editable").ToNSString(), node, "CanRename", new NSDictionary());
                result.TextField.Bind(("selectable").ToNSString(), node, "CanRename", new NSDictionary());
                result.ImageView.Bind(("image").ToNSString(), node, "Icon", new NSDictionary());

                return result;
            }

            /// <summary>
            /// Refreshes a folder's children just before it expands so the listing is current;
            /// expansion is never refused.
            /// </summary>
            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                NSTreeNode node = item as NSTreeNode;
                ((PathNode)node.RepresentedObject).RefreshChildren();

                return true;
            }
        }

        /// <summary>
        /// Before the collection view menu opens, sets hasSelection and canPaste for the exported
        /// bindings. With no current folder both are false.
        /// </summary>
        internal class MenuDelegateCollectionView : NSMenuDelegate
        {
            private readonly EmbeddedFileExplorerViewController controller;

            public MenuDelegateCollectionView(EmbeddedFileExplorerViewController controller)
            {
                this.controller = controller;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                NSObject[] selection = controller.acFiles.SelectedObjects;
                if (controller.currentNode != null)
                {
                    controller.hasSelection = (selection != null && selection.Length > 0);
                    controller.canPaste = controller.PasteboardIsMovable();
                }
                else
                {
                    controller.hasSelection = false;
                    controller.canPaste = false;
                }
            }
        }

        /// <summary>
        /// Before the outline menu opens, sets the clicked-row flags. When no row was clicked, it
        /// reports the root with nothing clicked and no paste.
        /// </summary>
        internal class MenuDelegateOutlineView : NSMenuDelegate
        {
            private readonly EmbeddedFileExplorerViewController controller;

            public MenuDelegateOutlineView(EmbeddedFileExplorerViewController controller)
            {
                this.controller = controller;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                PathNode node = controller.clickedNode;
                if (node != null)
                {
                    controller.clickedRowIsRoot = node.IsRoot;
                    controller.canPaste = controller.PasteboardIsMovable();
                    controller.hasClickedRow = true;
                }
                else
                {
                    controller.clickedRowIsRoot = true;
                    controller.canPaste = false;
                    controller.hasClickedRow = false;
                }
            }
        }

        /// <summary>
        /// Ends inline renaming by clearing CanRename when editing stops, which makes the bound
        /// text field read-only again.
        /// </summary>
        internal class NSTextFieldDelegateTern : NSTextFieldDelegate
        {
            private readonly PathNode node;

            public NSTextFieldDelegateTern(PathNode node)
            {
                this.node = node;
            }

            public override void EditingEnded(NSNotification notification)
            {
                node.CanRename = false;
            }
        }
        #endregion
        /// <summary>
        /// Cache behind AvailableTreePaths; filled once and never cleared.
        /// </summary>
        private string[] availablePath;
        private bool _canGoBack;
        private bool _canGoForward;
        private bool _canPaste;
        private bool _clickedRowIsRoot;
        private PathNode _currentNode;
        private bool _hasClickedRow;
        private bool _hasSelection;
        /// <summary>
        /// Root of the folder data tree; NavigateByBreadCrumb starts its walk here.
        /// </summary>
        private PathNode dataSourceNodes;
        private NSIndexPath[] _selectedFolders;
        private bool isTerminated;
        private string _treePath;
        /// <summary>
        /// Terminate removes the mount observer only while this is non-empty; VolumeMounted clears
        /// it after a match.
        /// </summary>
        private string mountedVolumePath;
        /// <summary>
        /// Error policy for the collection view trash loop.
        /// </summary>
        enum DeleteErrorAction
        {
            Skip = 0,
            SkipAll = 1,
            Cancel = 2
        }

        /// <summary>
        /// Forward history: back pushes the folder it leaves and forward pops from here.
        /// </summary>
        private readonly Stack<string> nodesHistory = new Stack<string>();
    }
}
