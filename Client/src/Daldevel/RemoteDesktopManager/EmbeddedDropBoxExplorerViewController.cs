/*
 * Runs a two-pane file explorer inside a connection tab. The left outline browses the local file
 * system from a configured folder, the right one browses the Dropbox account of the connection's
 * user token, and each operation appends its progress or exception text to txtLogs. AwakeFromNib
 * seeds the local tree, attaches menu delegates, outline delegates and data sources, then signs in
 * through GetUser and fills the remote tree through RefreshRemote. Copy and paste go through the
 * general pasteboard under copyType for local paths and copyMonoType for Dropbox paths; each paste
 * handler picks the transfer direction from which type is present. Dropbox calls block on their
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Dropbox.Api;
using Dropbox.Api.Files;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils.Mac;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedDropBoxExplorerViewController")]
    public partial class EmbeddedDropBoxExplorerViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Pasteboard type registered for drags on both outlines; the local data source answers
        /// Move when a drag carries it.
        /// </summary>
        private static readonly string dragType = "com.daldevel.remotedesktopmanager.path";
        /// <summary>
        /// CopyLocalItem writes local paths under this type. PasteLocalItem reads them for a local
        /// copy, PasteItem reads them for an upload, and their presence adds Paste to both context
        /// menus.
        /// </summary>
        private static readonly string copyType = "com.daldevel.remotedesktopmanager.copy";
        /// <summary>
        /// Registered together with dragType; the local data source answers Copy when a drag
        /// carries this type but not dragType.
        /// </summary>
        private static readonly string monoType = "public.file-url";
        /// <summary>
        /// CopyItem writes Dropbox paths under this type, PasteItem reads them back for a
        /// server-side copy through CopyRemote, and Pasteboard_HasCopiedLocalFiles tests for it.
        /// </summary>
        private static readonly string copyMonoType = "org.nspasteboard.TransientType";

        #region Fields

        /// <summary>
        /// Set by GetUser each time it succeeds; every Dropbox call in this class goes through it,
        /// so remote actions need a prior successful GetUser.
        /// </summary>
        private DropboxClient client;

        [Outlet]
        private NSTextField lblUserCreds { get; set; }
        [Outlet]
        private NSMenu menuLocal { get; set; }
        [Outlet]
        private NSMenu menuRemote { get; set; }
        [Outlet]
        private NSOutlineView ovLocalFiles { get; set; }
        [Outlet]
        private NSOutlineView ovRemoteFiles { get; set; }
        [Outlet]
        private NSTreeController tcLocalFiles { get; set; }
        [Outlet]
        private NSTreeController tcRemoteFiles { get; set; }
        [Outlet]
        private NSTextView txtLogs { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used when the controller is created from the nib by its native handle; no connection
        /// data is assigned here.
        /// </summary>
        public EmbeddedDropBoxExplorerViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// EmbeddedContainingWindow is assigned with an explicit cast, so a window of another type
        /// throws InvalidCastException, while the container uses as and becomes null on a type
        /// mismatch. With a null result every property is set to null.
        /// </summary>
        public EmbeddedDropBoxExplorerViewController(EmbeddedConnectionResult embeddedConnectionResult) : base("EmbeddedDropBoxExplorerViewController")
        {
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
            ConnectionResult = embeddedConnectionResult;
            Connection = embeddedConnectionResult?.Connection;
        }
        #endregion

        public DropboxClient Client
        {
            get { return client; }
            set { client = value; }
        }

        /// <summary>
        /// Falls back to "/" when the configured folder does not exist. Example: an existing
        /// "/tmp/work" is returned as is; a missing folder or an empty value gives "/", since
        /// Directory.Exists returns false for an empty string.
        /// </summary>
        public string LocalPath
        {
            get
            {
                return Directory.Exists(Connection.DropBox.LocalPath) ?  Connection.DropBox.LocalPath == string.Empty ? "/" : Connection.DropBox.LocalPath : "/";
            }
        }

        /// <summary>
        /// Builds a new PathNode on each read, using the same path as both name and path;
        /// AwakeFromNib inserts it as the local tree's top item.
        /// </summary>
        public PathNode LocalRootNode
        {
            get { return new PathNode(LocalPath, LocalPath, NSImage.ImageNamed(NSImageName.Path)); }
        }

        public new EmbeddedDropBoxExplorerView View
        {
            get { return (EmbeddedDropBoxExplorerView)base.View; }
        }

        #region NSTreeContoller Helpers

        /// <summary>
        /// ClickedRow is -1 when the menu was not opened over a row, so only rows 0 to RowCount - 1
        /// count as a click.
        /// </summary>
        bool ValidLocalClickRow
        {
            get
            {
                nint clickedRow = ovLocalFiles.ClickedRow;

                return ((clickedRow > -1) && (clickedRow < ovLocalFiles.RowCount));
            }
        }

        bool ValidRemoteClickRow
        {
            get
            {
                nint clickedRow = ovRemoteFiles.ClickedRow;

                return ((clickedRow > -1) && (clickedRow < ovRemoteFiles.RowCount));
            }
        }

        /// <summary>
        /// Maps the right-clicked row through its NSTreeNode wrapper to the PathNode it represents.
        /// It returns null when the click is off the rows or the row holds another object type.
        /// </summary>
        PathNode LocalClickedNode
        {
            get
            {
                nint clickedRow = ovLocalFiles.ClickedRow;

                if ((clickedRow > -1) && (clickedRow < ovLocalFiles.RowCount))
                {
                    NSTreeNode clickedNode = ovLocalFiles.ItemAtRow((int)clickedRow) as NSTreeNode;
                    return clickedNode?.RepresentedObject as PathNode;
                }
                return null;
            }
        }

        FtpNode RemoteClickedFtpNode
        {
            get
            {
                nint clickedRow = ovRemoteFiles.ClickedRow;

                if ((clickedRow > -1) && (clickedRow < ovRemoteFiles.RowCount))
                {
                    NSTreeNode clickedNode = ovRemoteFiles.ItemAtRow((int)clickedRow) as NSTreeNode;
                    return clickedNode?.RepresentedObject as FtpNode;
                }
                return null;
            }
        }

        /// <summary>
        /// A multi-selection wins over the clicked row, and a single selection is used only when no
        /// valid row was clicked. Example: with A and B selected and a right-click on C the result
        /// is [A, B]; with A alone selected and a right-click on C it is [C]. The result is an
        /// empty array, not null, when neither source applies.
        /// </summary>
        PathNode[] LocalSelectedNodes
        {
            get
            {
                PathNode[] nodes = new PathNode[0];

                // SelectedNodes holds NSTreeNode wrappers, so each is unwrapped to its PathNode.
                if ((tcLocalFiles.SelectedNodes != null) && ((tcLocalFiles.SelectedNodes.Length > 1) || (!ValidLocalClickRow)))
                {
                    nodes = tcLocalFiles.SelectedNodes.Select(node => node.RepresentedObject as PathNode).ToArray();
                }
                else if (ValidLocalClickRow)
                {
                    PathNode clickedNode = LocalClickedNode;
                    if (clickedNode != null)
                    {
                        nodes = new PathNode[] { clickedNode };
                    }
                }

                return nodes;
            }
        }

        /// <summary>
        /// Applies the same precedence as LocalSelectedNodes to the Dropbox tree: more than one
        /// selected node, or the selection when no row was clicked, or else the single clicked
        /// node.
        /// </summary>
        FtpNode[] RemoteSelectedFtpNodes
        {
            get
            {
                FtpNode[] nodes = new FtpNode[0];

                if ((tcRemoteFiles.SelectedNodes != null) && ((tcRemoteFiles.SelectedNodes.Length > 1) || (!ValidRemoteClickRow)))
                {
                    nodes = tcRemoteFiles.SelectedNodes.Select(node => node.RepresentedObject as FtpNode).ToArray();
                }
                else if (ValidRemoteClickRow)
                {
                    FtpNode clickedNode = RemoteClickedFtpNode;
                    if (clickedNode != null)
                    {
                        nodes = new FtpNode[] { clickedNode };
                    }
                }

                return nodes;
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. The menus and outline wiring must exist before the user can
        /// interact, and GetUser must set Client before RefreshRemote lists anything. A failure
        /// while inserting the local root is logged rather than thrown, so the remaining wiring
        /// still runs.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                // Index path 0 places the root as the first and only top-level item of the local
                // tree.
                tcLocalFiles.InsertObject(LocalRootNode, NSIndexPath.FromIndex(0));
            }
            catch (Exception e)
            {
                txtLogs.Value = txtLogs.Value + e + "\n";
            }

            // The delegates rebuild each menu every time it opens, based on the clicked and
            // selected nodes at that moment.
            menuLocal.Delegate = new MenuTableDelegate(this);
            menuRemote.Delegate = new MenuDropBoxTableDelegate(this);

            // Both outlines accept the same two drag types; each data source's ValidateDrop
            // decides the operation.
            ovLocalFiles.RegisterForDraggedTypes(new string[] { dragType, monoType });
            ovRemoteFiles.RegisterForDraggedTypes(new string[] { dragType, monoType });

            // The local delegate keeps no reference to this controller, while the data source does
            // so it can reach its helpers.
            ovLocalFiles.Delegate = new DropBoxPathNodeOutlineViewDelegate();
            ovLocalFiles.DataSource = new PathNodeOutlineViewDataSource(this);

            // The remote delegate needs the controller to lazily list folders on expansion and to
            // hand renames to NSTextFieldDelegate.
            ovRemoteFiles.Delegate = new DropBoxFtpNodeOutlineViewDelegate(this);
            ovRemoteFiles.DataSource = new DropBoxFileNodeOutlineViewDataSource(this);

            ovLocalFiles.Menu = menuLocal;
            ovRemoteFiles.Menu = menuRemote;

            // When sign-in fails the label shows the not-connected text and the remote tree stays
            // empty until a later refresh.
            if (GetUser())
            {
                RefreshRemote();
            }
        }

        /// <summary>
        /// Depth-first walk over parentNode's loaded children. Only nodes without loaded children
        /// are added, so a folder whose children are loaded is descended into but not itself added,
        /// while an empty or unexpanded folder is added.
        /// </summary>
        private void GetAllNodes(List<FtpNode> nodes, FtpNode parentNode)
        {
            NSArray children = parentNode.Children;

            for (nuint i = 0; i < children.Count; i++)
            {
                FtpNode child = children.GetItem<FtpNode>(i);

                if (child.ChildrenCount > 0)
                {
                    GetAllNodes(nodes, child);
                }
                else
                {
                    nodes.Add(child);
                }
            }
        }

        /// <summary>
        /// True when the general pasteboard holds any data under copyType, meaning local paths from
        /// CopyLocalItem.
        /// </summary>
        private bool Pasteboard_HasCopiedFiles()
        {
            return NSPasteboard.GeneralPasteboard.GetDataForType(copyType) != null;
        }

        /// <summary>
        /// True when the general pasteboard holds data under copyMonoType, the type CopyItem writes
        /// Dropbox paths under.
        /// </summary>
        private bool Pasteboard_HasCopiedLocalFiles()
        {
            return NSPasteboard.GeneralPasteboard.GetDataForType(copyMonoType) != null;
        }

        /// <summary>
        /// Creates a new DropboxClient from the connection's token and reads the current account to
        /// prove the token works. Reading Result blocks, and a failed request surfaces as an
        /// exception that is logged, with the label switched to the not-connected text. The method
        /// returns true only when the display name was read.
        /// </summary>
        private bool GetUser()
        {
            try
            {
                Client = DropBoxManager.GetDropBoxClient(Connection.DropBox.UserToken);
                // The account call's only role is validation plus the display name; its Result is
                // read on the next line.
                var test = Client.Users.GetCurrentAccountAsync();
                lblUserCreds.StringValue = test.Result.Name.DisplayName;
                return true;
            }
            catch (Exception e)
            {
                lblUserCreds.StringValue = UIResources.lblNotConnected;
                txtLogs.Value = txtLogs.Value + e + "\n";
                return false;
            }
        }

        /// <summary>
        /// Server-side copy of each Dropbox path into the destination folder, keeping its file
        /// name. Each path has its own try, so one failure is logged and the rest still run.
        /// Example: pasting "/a/r.txt" on the folder "/b" copies it to the combination of "/b" and
        /// "r.txt", then re-lists "/b".
        /// </summary>
        private void CopyRemote(string[] paths, FtpNode destinationPathNode)
        {
            if (destinationPathNode == null)
            {
                return;
            }

            foreach (string path in paths)
            {
                try
                {
                    // GetFileName takes the text after the last slash; a path ending in "/" would
                    // give an empty name.
                    string pathDestination = FileUtils.Combine(destinationPathNode.Path, System.IO.Path.GetFileName(path));

                    txtLogs.Value = txtLogs.Value + "Copying: " + path + " to " + pathDestination + "\n";

                    // Blocks until the copy finishes; a non-null Metadata is treated as success.
                    RelocationResult result = Client.Files.CopyV2Async(path, pathDestination).Result;
                    if (result?.Metadata != null)
                    {
                        RefreshRemote(destinationPathNode);

                        txtLogs.Value = txtLogs.Value + "Successfully moved\n";
                    }
                    else
                    {
                        txtLogs.Value = txtLogs.Value + "Error\n";
                    }
                }
                catch (Exception e)
                {
                    txtLogs.Value = txtLogs.Value + e + "\n";
                }
            }
        }

        /// <summary>
        /// Downloads Dropbox files into a local folder node. Each path is looked up in the loaded
        /// remote tree to get its name and Dropbox path. An existing file of that name prompts a
        /// yes/no override question, and each file is read fully into memory before it is written.
        /// Only the download, write and refresh are inside the try; the lookup and the prompt are
        /// not.
        /// </summary>
        private void DropCopiedLocalFile(PathNode currentPathNode = null, string[] paths = null)
        {
            if (paths == null)
            {
                return;
            }

            foreach (string path in paths)
            {
                // A path not found in the loaded tree yields an empty FtpNode, so both its Name
                // and Path are empty strings.
                FtpNode remoteNode = GetRemoteFtpNodeAtPath(path);
                string pathDestination = FileUtils.Combine(currentPathNode.Path, remoteNode.Name);

                txtLogs.Value = txtLogs.Value + "Copying " + path + " to " + pathDestination + "\n";

                bool doCopy = true;
                if (File.Exists(pathDestination))
                {
                    //Exist ask confirmation
                    doCopy = Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.TheNameXAlreadyExistsDoYouWantToOverrideIt, remoteNode.Name)) == System.Windows.Forms.DialogResult.Yes;
                }

                if (doCopy)
                {
                    try
                    {
                        // File.WriteAllBytes replaces an existing file, so the prompt above is the
                        // only guard against overwriting.
                        byte[] content = Client.Files.DownloadAsync(remoteNode.Path).Result.GetContentAsByteArrayAsync().Result;
                        File.WriteAllBytes(pathDestination, content);

                        currentPathNode.RefreshChildren();

                        txtLogs.Value = txtLogs.Value + "Successfully Copied\n";
                    }
                    catch (Exception e)
                    {
                        txtLogs.Value = txtLogs.Value + e + "\n";
                    }
                }
            }
        }

        /// <summary>
        /// Folders get a trailing slash and leaves keep their path. Example: the folder "/tmp/docs"
        /// gives "/tmp/docs/" and the file "/tmp/a.txt" stays as is. CopyLocalItem uses this, and
        /// DropLocalFile strips that slash again before taking the file name.
        /// </summary>
        private string GetRemoteOutlineViewIndex(PathNode node)
        {
            if ((node == null) || (node.Path == null))
            {
                return null;
            }

            return node.Leaf || node.Path.EndsWith("/", StringComparison.InvariantCulture) ? node.Path : node.Path + "/";
        }

        /// <summary>
        /// Same rule for Dropbox nodes, plus the empty root path. Example: a folder node with path
        /// "" gives "/", "/Photos" gives "/Photos/", and a file "/Photos/a.jpg" stays unchanged.
        /// Null is returned for a null node or path.
        /// </summary>
        private string GetRemoteOutlineViewIndex(FtpNode node)
        {
            if ((node == null) || (node.Path == null))
            {
                return null;
            }

            if (node.Leaf || node.Path.EndsWith("/", StringComparison.InvariantCulture))
            {
                return node.Path;
            }

            // Reached only for a non-leaf node with an empty path, so the result is "/".
            if (node.Path == string.Empty)
            {
                return "/" + node.Path;
            }

            return node.Path + "/";
        }

        /// <summary>
        /// Linear scan over the rows currently shown; children of collapsed folders have no row. It
        /// uses exact, case-sensitive string equality and returns -1 when no visible row matches.
        /// </summary>
        private int GetLocalNodeRow(string path)
        {
            for (int i = 0; i < ovLocalFiles.RowCount; i++)
            {
                NSTreeNode item = ovLocalFiles.ItemAtRow(i) as NSTreeNode;
                PathNode node = item == null ? null : item.RepresentedObject as PathNode;

                if (node != null)
                {
                    if (string.Equals(node.Path, path))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Flattens the remote tree into a list of the top-level nodes plus what GetAllNodes adds,
        /// then returns the first node whose Path equals path exactly. Because GetAllNodes keeps
        /// only nodes without loaded children, deeper folders that have loaded children are not in
        /// the list.
        /// </summary>
        private FtpNode GetRemoteFtpNodeAtPath(string path)
        {
            var itemps = (NSArray)tcRemoteFiles.Content;

            var nodes = new List<FtpNode>();
            // The Content of the tree controller holds the top-level FtpNode objects themselves,
            // not NSTreeNode wrappers.
            for (nuint i = 0; i < itemps.Count; i++)
            {
                var node = itemps.GetItem<FtpNode>(i);
                nodes.Add(node);

                if (node.ChildrenCount > 0)
                {
                    GetAllNodes(nodes, node);
                }
            }

            foreach (var node in nodes)
            {
                if (node.Path == path)
                {
                    return node;
                }
            }

            // A new empty FtpNode, not null, is returned when nothing matches, so callers can read
            // Name, Path and Parent without a null check.
            return new FtpNode();
        }

        /// <summary>
        /// Searches the local tree loaded so far; null when no node has the path.
        /// </summary>
        private PathNode GetLocalPathNodeAtPath(string path)
        {
            // Breadth-first search in which the list grows while it is walked. The comparison
            // drops trailing slashes on both sides, so "/tmp/docs/" matches a node whose path is
            // "/tmp/docs".
            var items = (NSArray)tcLocalFiles.Content;
            var nodes = new List<PathNode>();
            for (nuint i = 0; i < items.Count; i++)
            {
                nodes.Add(items.GetItem<PathNode>(i));
            }

            // nodes.Count is read again on every pass, so children appended below are visited in
            // later passes.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Path?.TrimEnd('/') == path?.TrimEnd('/'))
                {
                    return nodes[i];
                }

                NSArray children = nodes[i].AllChildren;
                for (nuint j = 0; j < children.Count; j++)
                {
                    nodes.Add(children.GetItem<PathNode>(j));
                }
            }

            return null;
        }

        /// <summary>
        /// Same visible-row scan as GetLocalNodeRow for Dropbox nodes. CreateFolder passes the path
        /// it asked Dropbox to create, which must equal the new node's PathDisplay exactly for a
        /// row to be found.
        /// </summary>
        private int GetRemoteNodeRow(string path)
        {
            for (int i = 0; i < ovRemoteFiles.RowCount; i++)
            {
                NSTreeNode item = ovRemoteFiles.ItemAtRow(i) as NSTreeNode;
                FtpNode node = item == null ? null : item.RepresentedObject as FtpNode;

                if (node != null)
                {
                    if (string.Equals(node.Path, path))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        #region Local menu actions

        /// <summary>
        /// Puts the selected local paths on the pasteboard under copyType. The whole action is
        /// refused if the root is part of the selection. Nodes without a parent, or whose file or
        /// folder no longer exists on disk, are dropped, and folders get a trailing slash. When no
        /// path remains nothing is written, so earlier pasteboard contents stay.
        /// </summary>
        private void CopyLocalItem(object sender, EventArgs e)
        {
            PathNode[] nodes = LocalSelectedNodes;

            if ((nodes == null) || (nodes.Length == 0))
            {
                return;
            }

            // The root is the configured base folder; copying it is refused rather than filtered
            // out.
            if (nodes.Any(n => n.IsRoot))
            {
                return;
            }

            var paths = new List<string>();
            foreach (PathNode node in nodes)
            {
                if (node.Parent != null)
                {
                    if (!Directory.Exists(node.Path) && !File.Exists(node.Path))
                    {
                        continue;
                    }

                    paths.Add(GetRemoteOutlineViewIndex(node));
                }
            }

            if (paths.Count <= 0)
            {
                return;
            }

            // The type chosen here decides how a later paste behaves: a local copy in
            // PasteLocalItem or an upload in PasteItem.
            FileHelper.CopyPaths(paths.ToArray(), copyType);
        }

        /// <summary>
        /// Uses the first selected node, so at least one node must be selected or clicked.
        /// </summary>
        private void GetLocalInfo(object sender, EventArgs e)
        {
            FileHelper.GetInfo(LocalSelectedNodes[0].Path);
        }

        /// <summary>
        /// Asks once for the whole selection and then moves each item to the Trash through
        /// NSFileManager, for folders and files alike. Errors from TrashItem are discarded.
        /// </summary>
        private void DeleteLocalItem(object sender, EventArgs e)
        {
            PathNode[] nodes = LocalSelectedNodes;
            PathNode parentNode = null;

            if (Kernel.UIService.ShowYesNoCancelWarningMessage(string.Format(MsgResources.AreYouSureYouWantToDelete, nodes.Length.ToString() + " item(s)")) == System.Windows.Forms.DialogResult.Yes)
            {
                foreach (PathNode node in nodes)
                {
                    parentNode = (PathNode)node.Parent;

                    if (!node.Leaf)
                    {
                        NSFileManager.DefaultManager.TrashItem(NSUrl.FromFilename(node.Path), out NSUrl trashedUrl, out NSError trashError);
                    }
                    else
                    {
                        NSFileManager.DefaultManager.TrashItem(NSUrl.FromFilename(node.Path), out NSUrl trashedUrl, out NSError trashError);
                    }
                }

                // Only the parent of the last node processed is refreshed after the loop.
                parentNode.RefreshChildren();
            }
        }

        /// <summary>
        /// Creates "New Folder" next to the selected node, or inside it when it is the root, and
        /// then starts inline editing of that folder's name. The first selected node is required.
        /// </summary>
        private void CreateLocalItem(object sender, EventArgs e)
        {
            PathNode node = LocalSelectedNodes[0];
            PathNode parentNode = null;

            if (node.Parent != null)
            {
                parentNode = (PathNode)node.Parent;
            }
            else
            {
                parentNode = node;
            }

            // Directory.CreateDirectory succeeds when the folder already exists, so a second call
            // reuses the same "New Folder".
            Directory.CreateDirectory(FileUtils.Combine(parentNode.Path, "New Folder"));
            parentNode.RefreshChildren();

            // The row is found after RefreshChildren so the new folder is visible; GetLocalNodeRow
            // returns -1 when it is not.
            ovLocalFiles.EditColumn(0, GetLocalNodeRow(FileUtils.Combine(parentNode.Path, "New Folder")), new NSEvent(), true);
        }

        /// <summary>
        /// The target is the clicked node, or else the first selected one. It must be an existing
        /// directory, so pasting onto a file does nothing.
        /// </summary>
        private void PasteLocalItem(object sender, EventArgs e)
        {
            PathNode node = LocalClickedNode;
            PathNode[] nodes = LocalSelectedNodes;

            if ((node == null) && (nodes.Length >= 1))
            {
                node = nodes[0];
            }

            if (node == null || !Directory.Exists(node.Path))
            {
                return;
            }

            // Only local paths under copyType are handled here, and they are always copied (move
            // is false), never moved.
            if (Pasteboard_HasCopiedFiles())
            {
                DropLocalFile(node, false);
                return;
            }
        }

        /// <summary>
        /// Re-reads the children of the first selected or clicked node from disk; nothing happens
        /// when there is none.
        /// </summary>
        private void RefreshLocalItem(object sender, EventArgs e)
        {
            PathNode[] nodes = LocalSelectedNodes;
            if (nodes.Length == 0)
            {
                return;
            }

            nodes[0].RefreshChildren();
        }

        /// <summary>
        /// Starts inline editing of the clicked row. The local cells carry a plain
        /// NSTextFieldDelegate, so this class attaches no rename handler to the local tree.
        /// </summary>
        private void RenameLocalItem(object sender, EventArgs e)
        {
            ovLocalFiles.EditColumn(0, GetLocalNodeRow(LocalClickedNode.Path), new NSEvent(), true);
        }

        /// <summary>
        /// Skips reveal when the first node's path no longer exists on disk as a file or folder.
        /// </summary>
        private void RevealLocalInFinder(object sender, EventArgs e)
        {
            if (!Directory.Exists(LocalSelectedNodes[0].Path) && !File.Exists(LocalSelectedNodes[0].Path))
            {
                return;
            }

            FileHelper.RevealInFinder(LocalSelectedNodes[0].Path);
        }

        #endregion

        #region Remote menu actions

        /// <summary>
        /// Writes the Dropbox paths of the selected or clicked remote nodes under copyMonoType, for
        /// PasteItem to copy on the server side.
        /// </summary>
        private void CopyItem(object sender, EventArgs e)
        {
            FtpNode[] nodes = RemoteSelectedFtpNodes;

            var paths = new List<string>();
            foreach (FtpNode node in nodes)
            {
                paths.Add(node.Path);
            }

            FileHelper.CopyPaths(paths.ToArray(), copyMonoType);
        }

        /// <summary>
        /// Asks once, then deletes each node in its own request. An exception is logged and then
        /// also leads to "Failed", since result stays null. After a success the parent folder is
        /// re-listed, and a top-level node triggers a full root reload instead.
        /// </summary>
        private void DeleteItem(object sender, EventArgs e)
        {
            FtpNode[] nodes = RemoteSelectedFtpNodes;

            if (Kernel.UIService.ShowYesNoCancelWarningMessage(string.Format(MsgResources.AreYouSureYouWantToDelete, nodes.Length.ToString() + " item(s)")) == System.Windows.Forms.DialogResult.Yes)
            {
                foreach (FtpNode node in nodes)
                {
                    txtLogs.Value = txtLogs.Value + "Deleting: " + node.Path + "\n";

                    DeleteResult result = null;
                    try
                    {
                        result = Client.Files.DeleteV2Async(node.Path).Result;
                    }
                    catch (Exception ex)
                    {
                        txtLogs.Value = txtLogs.Value + ex + "\n";
                    }
                    if (result?.Metadata != null)
                    {
                        txtLogs.Value = txtLogs.Value + "Successfully deleted\n";

                        if (node.Parent != null)
                        {
                            RefreshRemote((FtpNode)node.Parent);
                        }
                        else
                        {
                            RefreshRemote(null, true);
                        }
                    }
                    else
                    {
                        txtLogs.Value = txtLogs.Value + "Failed\n";
                    }
                }
            }
        }

        /// <summary>
        /// Works out where to create "New Folder". For a selected file it uses the file's folder:
        /// "/Docs/a.txt" splits into "", "Docs" and "a.txt", and all but the last segment are
        /// combined before "New Folder" is added. For a selected folder it uses that folder. With
        /// no selection it uses "/New Folder".
        /// </summary>
        private void CreateFolder(object sender, EventArgs e)
        {
            string folderPath = string.Empty;

            if (RemoteSelectedFtpNodes.Length > 0)
            {
                if (RemoteSelectedFtpNodes[0].Leaf)
                {
                    // The first segment is empty because Dropbox paths start with "/".
                    var paths = RemoteSelectedFtpNodes[0].Path.Split('/');
                    for (int i = 0; i < paths.Length - 1; i++)
                    {
                        folderPath = FileUtils.Combine(folderPath, paths[i]);
                    }

                    folderPath = FileUtils.Combine(folderPath, "New Folder");
                }
                else
                {
                    folderPath = FileUtils.Combine(RemoteSelectedFtpNodes[0].Path, "New Folder");
                }
            }

            // This fallback covers the no-selection case, and also any case where the combination
            // above is empty.
            if (folderPath == string.Empty)
            {
                folderPath = "/New Folder";
            }

            txtLogs.Value = txtLogs.Value + "Creating folder\n";

            CreateFolderResult created = null;
            try
            {
                created = Client.Files.CreateFolderV2Async(folderPath).Result;
            }
            catch (Exception ex)
            {
                txtLogs.Value = txtLogs.Value + ex + "\n";
            }

            // After a successful create, it re-lists the selected node's parent, or the selected
            // node itself at top level, or reloads the whole root when nothing was selected, so
            // the new row exists before editing starts.
            if (created?.Metadata != null)
            {
                if (RemoteSelectedFtpNodes.Length > 0)
                {
                    if (RemoteSelectedFtpNodes[0].Parent != null)
                    {
                        RefreshRemote((FtpNode)RemoteSelectedFtpNodes[0].Parent);
                    }
                    else
                    {
                        RefreshRemote(RemoteSelectedFtpNodes[0]);
                    }
                }
                else
                {
                    ReloadRemoteRoot();
                }

                txtLogs.Value = txtLogs.Value + "Successfully created\n";

                // GetRemoteNodeRow gives -1 when the new folder is not shown as a visible row or
                // its PathDisplay differs from folderPath.
                ovRemoteFiles.EditColumn(0, GetRemoteNodeRow(folderPath), new NSEvent(), true);
                return;
            }

            txtLogs.Value = txtLogs.Value + "Failed\n";
        }

        /// <summary>
        /// The target is the clicked node, or else the first selected one, and it must be a folder.
        /// Both pasteboard types are checked independently, so a pasteboard holding both leads to
        /// an upload and then a server-side copy in the same call.
        /// </summary>
        private void PasteItem(object sender, EventArgs e)
        {
            FtpNode node = RemoteClickedFtpNode;

            if ((node == null) && (RemoteSelectedFtpNodes.Length >= 1))
            {
                node = RemoteSelectedFtpNodes[0];
            }

            if (node == null || node.Leaf)
            {
                return;
            }

            // Local paths from CopyLocalItem are uploaded into the folder.
            if (Pasteboard_HasCopiedFiles())
            {
                string[] paths = FileHelper.GetPathsFromPasteboard(copyType);
                DropCopiedFtpNode(node, paths);
            }

            // Dropbox paths from CopyItem are copied inside Dropbox into the folder.
            if (Pasteboard_HasCopiedLocalFiles())
            {
                string[] paths = FileHelper.GetPathsFromPasteboard(copyMonoType);
                CopyRemote(paths, node);
            }
        }

        /// <summary>
        /// Re-lists the clicked node's parent so its siblings update too. A top-level node re-lists
        /// itself, and with no clicked row the whole remote tree is reloaded.
        /// </summary>
        private void RefreshItem(object sender, EventArgs e)
        {
            FtpNode node = RemoteClickedFtpNode;

            if (node == null)
            {
                ReloadRemoteRoot();
                return;
            }

            if (node.Parent != null)
            {
                RefreshRemote((FtpNode)node.Parent);
                return;
            }

            RefreshRemote(node);
        }

        /// <summary>
        /// Starts inline editing; the actual rename happens in NSTextFieldDelegate.EditingEnded
        /// once editing ends. A clicked row is required.
        /// </summary>
        private void RenameItem(object sender, EventArgs e)
        {
            ovRemoteFiles.EditColumn(0, GetRemoteNodeRow(RemoteClickedFtpNode.Path), new NSEvent(), true);
        }

        private void OpenFile(object sender, EventArgs e)
        {
            OpenRemoteFile();
        }

        #endregion

        /// <summary>
        /// Server-side move of each Dropbox path into destinationPath, keeping its file name. The
        /// source's parent is looked up in the loaded tree before the move so that folder can be
        /// re-listed afterwards, and then the destination is re-listed. Each path has its own try.
        /// </summary>
        private void Move(string[] paths, string destinationPath)
        {
            foreach (string path in paths)
            {
                try
                {
                    string pathDestination = FileUtils.Combine(destinationPath, System.IO.Path.GetFileName(path));
                    // If the path is not in the loaded tree, this is the Parent of an empty
                    // FtpNode.
                    FtpNode parentNode = (FtpNode)GetRemoteFtpNodeAtPath(path).Parent;

                    txtLogs.Value = txtLogs.Value + "Moving: " + path + " to " + pathDestination + "\n";

                    RelocationResult result = Client.Files.MoveV2Async(path, pathDestination).Result;
                    if (result?.Metadata != null)
                    {
                        txtLogs.Value = txtLogs.Value + "Successfully moved\n";

                        //Refresh parent
                        RefreshRemote(parentNode);

                        // Looked up in the loaded tree; an unknown destination yields an empty
                        // FtpNode.
                        FtpNode destinationParentNode = GetRemoteFtpNodeAtPath(destinationPath);
                        RefreshRemote(destinationParentNode);
                    }
                    else
                    {
                        txtLogs.Value = txtLogs.Value + "Error\n";
                    }
                }
                catch (Exception e)
                {
                    txtLogs.Value = txtLogs.Value + e + "\n";
                }
            }
        }

        /// <summary>
        /// Copies or moves local files and folders into a local folder node and resolves name
        /// conflicts with the Skip/Stop/Replace sheet. Paths default to those on the pasteboard
        /// under copyType. Missing sources are skipped silently. Stop ends the whole loop, Skip
        /// moves on to the next path, and Replace deletes the existing item first.
        /// </summary>
        private void DropLocalFile(PathNode destinationPathNode, bool move = false, string[] paths = null)
        {
            if (destinationPathNode == null)
            {
                return;
            }

            // Paths come from the pasteboard only when the caller passed none.
            if (paths == null)
            {
                paths = FileHelper.GetPathsFromPasteboard(copyType);
            }

            if ((paths == null) || (paths.Length == 0))
            {
                return;
            }

            //Count number of possible conflicts
            int numberOfConflicts = FileHelper.GetNumberOfConflicts(destinationPathNode.Path, paths);

            //Result is one result for all files.
            FileMovingAction result = FileMovingAction.Skip;
            // Once the user picks "apply to all", the stored result is reused for later conflicts
            // without showing the sheet again.
            bool applyForAll = false;

            foreach (string path in paths)
            {
                if (File.Exists(path) || Directory.Exists(path))
                {
                    // Strips one trailing slash, the one GetRemoteOutlineViewIndex adds to
                    // folders, so GetFileName returns the folder name: "/tmp/docs/" becomes
                    // "/tmp/docs", which gives "docs".
                    string sanitizedPath = path.EndsWith("/", StringComparison.InvariantCulture) ? path.Substring(0, path.Length - 1) : path;
                    string fileName = Path.GetFileName(sanitizedPath);
                    string destinationPath = Path.Combine(destinationPathNode.Path, fileName);
                    PathNode sourceParent = null;
                    NSError error;

                    if (File.Exists(destinationPath) || Directory.Exists(destinationPath))
                    {
                        if (!applyForAll)
                        {
                            // The second argument offers "apply to all" only while more than one
                            // conflict remains.
                            var controller = new SkipStopReplaceViewController(fileName, numberOfConflicts > 1);

                            DialogHelper.RunSheetForController(controller);

                            applyForAll = controller.ApplyToAll;
                            result = controller.Action;
                        }

                        // Stop is checked before the counter drops, so it ends the loop without
                        // touching the current path.
                        if (result == FileMovingAction.Stop)
                        {
                            break;
                        }

                        // Example with three conflicts: the sheet is built with 3 > 1, then 2 > 1,
                        // then 1 > 1, so the last sheet gets false.
                        numberOfConflicts--;

                        if (result == FileMovingAction.Skip)
                        {
                            continue;
                        }

                        // Replace deletes the existing destination before the copy or move. If
                        // that deletion fails, its error is shown and this path is skipped.
                        NSFileManager.DefaultManager.Remove(destinationPath, out NSError removeError);
                        if (removeError != null)
                        {
                            bool show = Kernel.UIService.ShowErrorMessage(removeError.LocalizedFailureReason, removeError.LocalizedDescription, View.Window.ToIWindow(), false);
                            continue;
                        }
                    }

                    // For a move, the source's parent node is found in the loaded local tree
                    // beforehand so its listing can be refreshed afterwards. A copy leaves
                    // sourceParent null.
                    if (move)
                    {
                        DirectoryInfo parent = Directory.GetParent(sanitizedPath);
                        sourceParent = GetLocalPathNodeAtPath(parent.FullName);

                        bool success = NSFileManager.DefaultManager.Move(sanitizedPath, destinationPath, out error);
                    }
                    else
                    {
                        NSFileManager.DefaultManager.Copy(sanitizedPath, destinationPath, out error);
                    }

                    // sourceParent is set only for moves, so the pasteboard is cleared only after
                    // a successful move whose source folder was found. A copy keeps the paths
                    // available for another paste.
                    if (error != null)
                    {
                        bool show = Kernel.UIService.ShowErrorMessage(error.LocalizedFailureReason, error.LocalizedDescription, View.Window.ToIWindow(), false);
                    }
                    else if (sourceParent != null)
                    {
                        //refresh copied from parent
                        sourceParent.RefreshChildren();

                        FileHelper.ClearPathsFromPasteboard(copyType);
                    }
                }
            }

            //Refresh destination parent
            if (destinationPathNode.Parent == null)
            {
                // At the root the destination itself is refreshed; otherwise its parent is.
                destinationPathNode.RefreshChildren();
            }
            else
            {
                ((PathNode)destinationPathNode.Parent).RefreshChildren();
            }
        }

        /// <summary>
        /// Lists one Dropbox folder and shows the result. With a node, the listing replaces that
        /// node's children. Without one, it lists the default directory, "/" plus DefaultDirectory
        /// or "" for the account root, and inserts each entry as a top-level item. A node path of
        /// "/" or selectRoot hands over to ReloadRemoteRoot instead. Any failure is logged.
        /// </summary>
        void RefreshRemote(FtpNode node = null, bool selectRoot = false)
        {
            var parent = string.Empty;

            if (Connection.DropBox.DefaultDirectory != string.Empty)
            {
                parent = @"/" + Connection.DropBox.DefaultDirectory;
            }

            string nodePath = string.Empty;
            if (node != null)
            {
                nodePath = node.Path;
            }
            else
            {
                nodePath = parent;
            }

            try
            {
                // ReloadRemoteRoot calls back into RefreshRemote with no node, which takes the
                // default-directory branch.
                if (nodePath == @"/" || selectRoot)
                {
                    ReloadRemoteRoot();
                    return;
                }

                // Every page of the listing is read by following the continuation cursor.
                ListFolderResult list = Client.Files.ListFolderAsync(nodePath).Result;
                // The first page is copied into a new list because list is replaced on every
                // continuation.
                var entries = new List<Dropbox.Api.Files.Metadata>(list.Entries);
                while (list.HasMore)
                {
                    list = Client.Files.ListFolderContinueAsync(list.Cursor).Result;
                    entries.AddRange(list.Entries);
                }

                // Each entry becomes an FtpNode with its PathDisplay as path. Size and modified
                // date are filled only for files, so folders carry empty strings that the size
                // column reads as 0.
                var nodes = new List<FtpNode>();
                foreach (var item in entries)
                {
                    var currentNode = new FtpNode(item.Name, item.PathDisplay, null, null);
                    currentNode.Leaf = !item.IsFolder;

                    currentNode.Size = item.IsFile ? item.AsFile.Size.ToString() : string.Empty;
                    currentNode.DateModified = item.IsFile ? item.AsFile.ClientModified.ToString() : string.Empty;

                    if (!currentNode.Leaf)
                    {
                        currentNode.Icon = (NSImage)ImageResources.GroupFolderSmall;
                    }
                    else
                    {
                        string extension = System.IO.Path.GetExtension(item.Name);
                        currentNode.Icon = NSWorkspace.SharedWorkspace.IconForFileType(extension);
                    }

                    // Child nodes are collected and assigned in one step below; top-level entries
                    // go straight into the tree controller.
                    if (node != null)
                    {
                        currentNode.Parent = node;
                        nodes.Add(currentNode);
                    }
                    else
                    {
                        // Each insert goes to index 0, so top-level items end up in the reverse of
                        // listing order: entries A, B and C show as C, B, A. The insert runs on
                        // the main thread, as AppKit controls require.
                        InvokeOnMainThread(delegate
                        {
                            tcRemoteFiles.InsertObject(currentNode, NSIndexPath.FromIndex(0));
                        });
                    }
                }

                if (node != null)
                {
                    node.RefreshChildren(nodes.ToArray());
                }
            }
            catch (Exception e)
            {

                txtLogs.Value = txtLogs.Value + e + "\n";
            }
        }

        /// <summary>
        /// Assigning a new empty array drops every remote node. The client is then rebuilt and the
        /// account checked again through GetUser, and the default directory is listed; if sign-in
        /// fails, the tree stays empty.
        /// </summary>
        private void ReloadRemoteRoot()
        {
            //Hack to reload the whole NSTreeController
            tcRemoteFiles.Content = new NSMutableArray();
            if (GetUser())
            {
                RefreshRemote();
            }
        }

        /// <summary>
        /// Uploads local files into a Dropbox folder node. For each path it first checks whether
        /// the destination exists by starting a download of it: a returned, non-empty name triggers
        /// the yes/no override question, and any exception is taken to mean the file does not
        /// exist. Each upload has its own try, so failures are logged and the loop continues.
        /// </summary>
        private void DropCopiedFtpNode(FtpNode currentPathNode, string[] paths)
        {
            foreach (string path in paths)
            {
                // A copied folder path ends with "/", so GetFileName yields "" here, and opening
                // that path as a FileStream below throws; the exception is logged and the next
                // path runs.
                string pathDestination = FileUtils.Combine(currentPathNode.Path, System.IO.Path.GetFileName(path));

                bool doCopy = true;

                // Only the response metadata of the download is read here; the file content is not
                // fetched into memory.
                try
                {
                    FileMetadata fileMetadata = Client.Files.DownloadAsync(pathDestination).Result.Response;
                    if (fileMetadata.Name != string.Empty)
                    {
                        //Exist ask confirmation
                        doCopy = Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.TheNameXAlreadyExistsDoYouWantToOverrideIt, Path.GetFileName(path))) == System.Windows.Forms.DialogResult.Yes;
                    }
                }
                catch (Exception)
                {
                    //File does not exist
                    doCopy = true;
                }

                if (doCopy)
                {
                    try
                    {
                        txtLogs.Value = txtLogs.Value + "Copying " + path + " to " + pathDestination + "\n";

                        // Uploads in overwrite mode. The FileStream opened here is disposed once
                        // the upload ends.
                        using (var stream = new FileStream(path, FileMode.Open))
                        {
                            // Arguments: overwrite mode, no autorename, the current local time as
                            // the client-modified time, no mute, no property groups, and no strict
                            // conflict, followed by the file stream as the body.
                            Client.Files.UploadAsync(pathDestination, WriteMode.Overwrite.Instance, false, DateTime.Now, false, null, false, stream).Wait();
                        }

                        // A top-level folder re-lists itself; a nested one re-lists its parent so
                        // the folder's own row updates too.
                        if (currentPathNode.Parent != null)
                        {
                            RefreshRemote((FtpNode)currentPathNode.Parent);
                        }
                        else
                        {
                            RefreshRemote(currentPathNode);
                        }

                        txtLogs.Value = txtLogs.Value + "Successfully Copied\n";
                    }
                    catch (Exception e)
                    {
                        txtLogs.Value = txtLogs.Value + e + "\n";
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the clicked Dropbox file into the app's temp directory under its own name and
        /// opens it there. A file of the same name already in that directory is overwritten. Any
        /// failure, including no clicked row, is logged.
        /// </summary>
        private void OpenRemoteFile()
        {
            FtpNode node = RemoteClickedFtpNode;

            try
            {
                // Files with the same name from different Dropbox folders share one temp path.
                string tmpFilePath = FileUtils.Combine(FileManager.TempDirectory, node.Name);

                byte[] content = Client.Files.DownloadAsync(node.Path).Result.GetContentAsByteArrayAsync().Result;
                File.WriteAllBytes(tmpFilePath, content);

                NSWorkspace.SharedWorkspace.OpenFile(tmpFilePath, Properties.Constants.RemoteDesktopManagerApplicationIdentifierV8);
            }
            catch (Exception e)
            {
                txtLogs.Value = txtLogs.Value + e + "\n";
            }
        }

        #region IBAction

        /// <summary>
        /// The container's processing flag is set and cleared within this synchronous call. Both
        /// outlines redraw, and then the remote tree is rebuilt from a fresh sign-in; the local
        /// tree is only redrawn, not re-read from disk.
        /// </summary>
        [Action("butRefresh_Click:")]
        void Toolbar_Refresh(NSObject sender)
        {
            EmbeddedContainer.IsProcessing = true;

            txtLogs.Value = txtLogs.Value + "Reloading .. ";

            ovLocalFiles.ReloadData();
            ovRemoteFiles.ReloadData();

            ReloadRemoteRoot();

            txtLogs.Value = txtLogs.Value + "\n";

            EmbeddedContainer.IsProcessing = false;
        }

        #endregion

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make a second call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (lblUserCreds != null)
            {
                lblUserCreds.Dispose();
                lblUserCreds = null;
            }

            if (menuLocal != null)
            {
                menuLocal.Dispose();
                menuLocal = null;
            }

            if (menuRemote != null)
            {
                menuRemote.Dispose();
                menuRemote = null;
            }

            if (ovLocalFiles != null)
            {
                ovLocalFiles.Dispose();
                ovLocalFiles = null;
            }

            if (ovRemoteFiles != null)
            {
                ovRemoteFiles.Dispose();
                ovRemoteFiles = null;
            }

            if (tcLocalFiles != null)
            {
                tcLocalFiles.Dispose();
                tcLocalFiles = null;
            }

            if (tcRemoteFiles != null)
            {
                tcRemoteFiles.Dispose();
                tcRemoteFiles = null;
            }

            if (txtLogs != null)
            {
                txtLogs.Dispose();
                txtLogs = null;
            }
        }

        #region NSMenuDelegate

        /// <summary>
        /// Context menu for the local pane. The items are built once in the constructor and reused,
        /// and the menu is emptied and rebuilt on each open.
        /// </summary>
        class MenuTableDelegate : NSMenuDelegate
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;
            NSMenuItem miCopy;
            NSMenuItem miGetInfo;
            NSMenuItem miMoveToTrash;
            NSMenuItem miNewFolder;
            NSMenuItem miPaste;
            NSMenuItem miReveal;
            NSMenuItem miRename;
            NSMenuItem miRefresh;

            /// <summary>
            /// Each item is wired straight to a controller action. Copy, paste and move-to-trash
            /// carry Command key equivalents, and several items start disabled.
            /// </summary>
            public MenuTableDelegate(EmbeddedDropBoxExplorerViewController parent)
            {
                this.parent = parent;

                miRefresh = new NSMenuItem(UIResources.mnuRefresh, parent.RefreshLocalItem);
                miGetInfo = new NSMenuItem(UIResources.mnuGetInfo, parent.GetLocalInfo);
                miGetInfo.Enabled = false;

                miCopy = new NSMenuItem(UIResources.mnuCopy, "c", parent.CopyLocalItem);
                miCopy.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miReveal = new NSMenuItem(UIResources.mnuRevealInFinder, parent.RevealLocalInFinder);
                miReveal.Enabled = false;

                miPaste = new NSMenuItem(UIResources.mnuPaste, "v", parent.PasteLocalItem);
                miPaste.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
                miPaste.Enabled = false;

                miRename = new NSMenuItem(UIResources.lblRename, parent.RenameLocalItem);
                miRename.Enabled = false;

                miMoveToTrash = new NSMenuItem(UIResources.mnuMoveToTrash, ((char)8).ToString(), parent.DeleteLocalItem);
                miMoveToTrash.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
                miMoveToTrash.Enabled = false;

                miNewFolder = new NSMenuItem(UIResources.mnuNewFolder, parent.CreateLocalItem);
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// New Folder and Refresh are added every time, and Paste whenever copyType data is on
            /// the pasteboard. The file items appear only when a row was clicked, so right-clicking
            /// empty space leaves New Folder, Paste and Refresh.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                menu.RemoveAllItems();

                PathNode node = parent.LocalClickedNode;
                PathNode[] nodes = parent.LocalSelectedNodes;

                menu.AddItem(miNewFolder);
                menu.AddItem(NSMenuItem.SeparatorItem);

                // Example: a right-click on one file with nothing else selected resolves to one
                // node and shows the full single-item set; a right-click with three rows selected
                // shows only Move to Trash and Copy.
                if ((node != null) && (nodes.Length == 1))
                {
                    //Single selected file
                    menu.AddItem(miReveal);
                    menu.AddItem(NSMenuItem.SeparatorItem);

                    menu.AddItem(miMoveToTrash);
                    menu.AddItem(NSMenuItem.SeparatorItem);

                    menu.AddItem(miGetInfo);
                    menu.AddItem(miRename);
                    menu.AddItem(NSMenuItem.SeparatorItem);
                    menu.AddItem(miCopy);
                }
                else if ((node != null) && (nodes.Length > 1))
                {
                    //Multiple selected file
                    menu.AddItem(NSMenuItem.SeparatorItem);
                    menu.AddItem(miMoveToTrash);
                    menu.AddItem(NSMenuItem.SeparatorItem);
                    menu.AddItem(miCopy);
                }

                // Only copyType data counts here; Dropbox paths under copyMonoType do not enable
                // Paste in the local pane.
                if (parent.Pasteboard_HasCopiedFiles())
                {
                    menu.AddItem(miPaste);
                }

                menu.AddItem(NSMenuItem.SeparatorItem);
                menu.AddItem(miRefresh);
            }
        }

        /// <summary>
        /// Context menu for the Dropbox pane. Items are built once with Command key equivalents and
        /// the menu is rebuilt on each open.
        /// </summary>
        class MenuDropBoxTableDelegate : NSMenuDelegate
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;
            NSMenuItem miCopy;
            NSMenuItem miDelete;
            NSMenuItem miNewFolder;
            NSMenuItem miPaste;
            NSMenuItem miRename;
            NSMenuItem miOpenFile;
            NSMenuItem miRefresh;

            public MenuDropBoxTableDelegate(EmbeddedDropBoxExplorerViewController parent)
            {
                this.parent = parent;

                miRefresh = new NSMenuItem(UIResources.mnuRefresh, parent.RefreshItem);
                miOpenFile = new NSMenuItem(UIResources.mnuView, "o", parent.OpenFile);
                miOpenFile.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miCopy = new NSMenuItem(UIResources.mnuCopy, "c", parent.CopyItem);
                miCopy.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miPaste = new NSMenuItem(UIResources.mnuPaste, "v", parent.PasteItem);
                miPaste.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miRename = new NSMenuItem(UIResources.lblRename, "r", parent.RenameItem);
                miRename.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miDelete = new NSMenuItem(UIResources.lblDelete, ((char)8).ToString(), parent.DeleteItem);
                miDelete.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;

                miNewFolder = new NSMenuItem(UIResources.mnuNewFolder, "n", parent.CreateFolder);
                miNewFolder.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Refresh is added first and New Folder last on every open. The other items need a
            /// clicked row.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                menu.RemoveAllItems();

                FtpNode remoteClickedNode = parent.RemoteClickedFtpNode;
                FtpNode[] remoteSelectedNodes = parent.RemoteSelectedFtpNodes;

                menu.AddItem(miRefresh);

                // Open appears only for a single clicked file, never for a folder or a
                // multi-selection.
                if ((remoteClickedNode != null) && remoteSelectedNodes.Length < 2 && remoteClickedNode.Leaf)
                {
                    menu.AddItem(miOpenFile);
                }

                if (remoteClickedNode != null)
                {
                    menu.AddItem(NSMenuItem.SeparatorItem);

                    menu.AddItem(miCopy);

                    // Either pasteboard type enables Paste here, because PasteItem handles both
                    // local uploads and Dropbox copies.
                    if (parent.Pasteboard_HasCopiedLocalFiles() || parent.Pasteboard_HasCopiedFiles())
                    {
                        menu.AddItem(miPaste);
                    }

                    menu.AddItem(NSMenuItem.SeparatorItem);

                    if (remoteSelectedNodes.Length < 2)
                    {
                        menu.AddItem(miRename);
                    }

                    menu.AddItem(miDelete);
                    menu.AddItem(NSMenuItem.SeparatorItem);
                }

                menu.AddItem(miNewFolder);
            }
        }

        #endregion

        #region NSTextFieldDelegate

        /// <summary>
        /// Finishes an inline rename in the Dropbox pane. The cell's name is bound to the node's
        /// Name, so when editing ends Name already holds the new text while Path still holds the
        /// old one. A difference between the two triggers a copy to the new name followed by a
        /// delete of the old path.
        /// </summary>
        class NSTextFieldDelegate : AppKit.NSTextFieldDelegate
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;
            private readonly FtpNode pathNode;

            public NSTextFieldDelegate(FtpNode pathNode, EmbeddedDropBoxExplorerViewController parent)
            {
                this.pathNode = pathNode;
                this.parent = parent;
            }

            /// <summary>
            /// It acts on the first remote selected or clicked node.
            /// </summary>
            public override void EditingEnded(Foundation.NSNotification notification)
            {
                var currentPathNode = parent.RemoteSelectedFtpNodes[0];

                var name = string.Empty;
                // Rebuilds the folder part of the old path. Example: "/Docs/old.txt" renamed to
                // "new.txt" splits into "", "Docs" and "old.txt"; the first two are combined, then
                // "new.txt" is appended, and "/" is put in front for the copy target.
                var paths = currentPathNode.Path.Split('/');
                for (int i = 0; i < paths.Length - 1; i++)
                {
                    name = FileUtils.Combine(name, paths[i]);
                }

                string pathDestination = FileUtils.Combine(name, currentPathNode.Name);

                // No request is made when the name did not change.
                if (System.IO.Path.GetFileName(currentPathNode.Path) != currentPathNode.Name)
                {
                    parent.txtLogs.Value = parent.txtLogs.Value + "Moving: " + currentPathNode.Path + " to " + pathDestination + "\n";

                    try
                    {
                        // The old item is deleted only after the copy returned metadata.
                        if ((parent.Client.Files.CopyV2Async(currentPathNode.Path, @"/" + pathDestination).Result)?.Metadata != null)
                        {
                            parent.Client.Files.DeleteV2Async(currentPathNode.Path).Wait();

                            if (currentPathNode.Parent != null)
                            {
                                parent.RefreshRemote((FtpNode)currentPathNode.Parent);
                            }
                            else
                            {
                                parent.RefreshRemote(currentPathNode);
                            }

                            parent.txtLogs.Value = parent.txtLogs.Value + "Successfully Moved\n";
                        }
                        else
                        {
                            parent.txtLogs.Value = parent.txtLogs.Value + "Error\n";
                        }
                    }
                    catch (Exception e)
                    {
                        parent.txtLogs.Value = parent.txtLogs.Value + e + "\n";
                    }
                }
            }
        }

        #endregion

        #region Models

        /// <summary>
        /// Dropbox entry model adding modified date and size as display strings. Both are empty for
        /// folders, and the size column treats an empty size as 0.
        /// </summary>
        class FtpNode : Client.FtpNode
        {
            private string dateModified;
            private string size;

            public FtpNode(string name, string path, NSImage icon, EventHandler eventHandler) : base(name, path, icon, eventHandler)
            {
            }

            /// <summary>
            /// The empty node that GetRemoteFtpNodeAtPath returns when a path is not in the loaded
            /// tree.
            /// </summary>
            public FtpNode() : base(string.Empty, string.Empty, null, null)
            {
            }

            public string DateModified
            {
                get
                {
                    return dateModified;
                }

                set
                {
                    dateModified = value;
                }
            }

            public string Size
            {
                get
                {
                    return size;
                }

                set
                {
                    size = value;
                }
            }
        }

        #endregion

        #region NSOutlineViewDataSource

        /// <summary>
        /// Drop validation for the local pane: only folder nodes accept drops.
        /// </summary>
        class PathNodeOutlineViewDataSource : NSOutlineViewDataSource
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;

            public PathNodeOutlineViewDataSource(EmbeddedDropBoxExplorerViewController parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// item is the NSTreeNode wrapper, or null for a drop between top-level rows, which is
            /// refused.
            /// </summary>
            public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
            {
                var node = item as NSTreeNode;
                if (node == null)
                {
                    return NSDragOperation.None;
                }

                var currentPathNode = node.RepresentedObject as PathNode;
                if (currentPathNode == null || currentPathNode.Leaf)
                {
                    return NSDragOperation.None;
                }

                // dragType is checked first, so a drag carrying both types is treated as a move.
                if (info.DraggingPasteboard.GetDataForType(dragType) != null)
                {
                    return NSDragOperation.Move;
                }

                if (info.DraggingPasteboard.GetDataForType(monoType) != null)
                {
                    return NSDragOperation.Copy;
                }

                return NSDragOperation.None;
            }

            private string GetNodeIndex(PathNode node)
            {
                return parent.GetRemoteOutlineViewIndex(node);
            }
        }

        #endregion

        #region NSOutlineViewDelegate

        /// <summary>
        /// Cell and expansion handling for the local pane: each cell binds its text to the node's
        /// Name and its image to Icon.
        /// </summary>
        class DropBoxPathNodeOutlineViewDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var node = (PathNode)((NSTreeNode)item).RepresentedObject;

                var view = (NSTableCellView)outlineView.MakeView("FileNameTableCellIdentifier", this);
                view.TextField.Delegate = new AppKit.NSTextFieldDelegate();
                view.TextField.Bind("value", node, "Name", ObjectHelper.NSDictionaryEmpty);
                view.ImageView.Bind("image", node, "Icon", ObjectHelper.NSDictionaryEmpty);

                return view;
            }

            /// <summary>
            /// The folder's children are re-read from disk just before each expansion, so listings
            /// are loaded lazily and refreshed on every expand.
            /// </summary>
            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                ((PathNode)((NSTreeNode)item).RepresentedObject).RefreshChildren();
                return true;
            }
        }

        #endregion

        #region NSOutlineViewDataSource

        /// <summary>
        /// Outline data source for the Dropbox pane.
        /// </summary>
        class DropBoxFileNodeOutlineViewDataSource : NSOutlineViewDataSource
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;

            public DropBoxFileNodeOutlineViewDataSource(EmbeddedDropBoxExplorerViewController parent)
            {
                this.parent = parent;
            }

            public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
            {
                return ((FtpNode)item).Leaf;
            }

            /// <summary>
            /// Accepts every drop as a copy, whatever the target and whatever the pasteboard holds.
            /// </summary>
            public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
            {
                return NSDragOperation.Copy;
            }

            private string GetNodeIndex(FtpNode node)
            {
                return parent.GetRemoteOutlineViewIndex(node);
            }
        }

        /// <summary>
        /// Builds the three Dropbox columns and lists a folder when it is expanded.
        /// </summary>
        class DropBoxFtpNodeOutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly EmbeddedDropBoxExplorerViewController parent;

            public DropBoxFtpNodeOutlineViewDelegate(EmbeddedDropBoxExplorerViewController parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Items that are not NSTreeNode wrappers around an FtpNode get an empty view.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var treeNode = item as NSTreeNode;

                if (treeNode == null)
                {
                    return new NSView();
                }

                var node = treeNode.RepresentedObject as FtpNode;

                if (node == null)
                {
                    return new NSView();
                }

                // Only the name column gets a rename delegate, created for each cell with the node
                // it shows.
                if (tableColumn.Identifier == "FileNameTableCellIdentifier")
                {
                    var view = (NSTableCellView)outlineView.MakeView("FileNameTableCellIdentifier", this);
                    view.TextField.Delegate = new NSTextFieldDelegate(node, parent);
                    view.TextField.Bind("value", node, "Name", ObjectHelper.NSDictionaryEmpty);
                    view.ImageView.Bind("image", node, "Icon", ObjectHelper.NSDictionaryEmpty);

                    return view;
                }
                else if (tableColumn.Identifier == "DateModifiedTableCellIdentifier")
                {
                    var view = (NSTableCellView)outlineView.MakeView("DateModifiedTableCellIdentifier", this);
                    view.TextField.StringValue = node.DateModified;
                    return view;
                }
                else
                {
                    var view = (NSTableCellView)outlineView.MakeView("SizeTableCellIdentifier", this);
                    // Size is integer kilobytes, rounded down. For example, "2500" bytes shows as
                    // 2 followed by the KB label.
                    view.TextField.StringValue = (long.Parse(node.Size == string.Empty ? "0" : node.Size) / 1024).ToString() + "," + UIResources.lblKB;
                    return view;
                }
            }

            /// <summary>
            /// Lists the folder from Dropbox on every expansion, blocking until the call returns,
            /// and replaces its children before the row opens.
            /// </summary>
            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                FtpNode node = (FtpNode)((NSTreeNode)item).RepresentedObject;

                parent.RefreshRemote(node);

                return true;
            }
        }

        #endregion
    }
}
