/*
 * Shows one Azure blob storage account as a tree that loads on demand (account root, containers,
 * virtual folders, blobs), next to a local file explorer, a transfer list and a log pane. Tree
 * nodes are AzureNode objects. Their refresh callbacks call AzureStorageManager to list containers
 * or blobs, and in-place name edits reach storage through RenameNode. Copy, paste, move, delete,
 * upload and download run as background Tasks registered in taskCollection. Those tasks write
 * failures to the log pane through LogAsync and refresh the affected nodes on the UI thread
 * through ThreadManager.Invoke. Remote items travel between views as archived arrays of
 * PasteboardAzureNode dictionaries, under pasteboard types unique to each controller instance.
 */
using AppKit;
using Client;
using Client.Controls;
using Core.Common;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using Microsoft.Azure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the managed class with the Objective-C runtime under this name, so the nib and the
    /// handle constructor can create it.
    /// </summary>
    [Register("EmbeddedAzureBlobStorageViewController")]
    public class EmbeddedAzureBlobStorageViewController : BaseEmbeddedViewController
    {
        #region Properties

        /// <summary>
        /// Prefixes for the two private pasteboard types, each suffixed with Identifier. The first
        /// labels the type that carries remote node dictionaries while rows are dragged out of the
        /// outline view. The second labels the type used for copy and paste through the general
        /// pasteboard.
        /// </summary>
        private static readonly string PasteBoardTypeLocalFile = "azurestoragelocalfile";
        private static readonly string PasteBoardTypeAzureNode = "azurestorageazurenode";
        /// <summary>
        /// Random suffix for each instance. Two open storage views never accept each other's drags
        /// or pastes, because their type strings differ.
        /// </summary>
        private readonly string Identifier = Guid.NewGuid().ToString();
        /// <summary>
        /// Shared icon for every virtual-folder node built in AzureNode_RefreshChildrenHandle.
        /// </summary>
        private readonly NSImage _folderIcon = NSImage.ImageNamed(NSImageName.Folder);
        /// <summary>
        /// Background tasks keyed by a fresh Guid. Each task is added under a lock before Start and
        /// removes itself in its own finally block, so an entry exists only while its task is
        /// pending or running. Every access locks the dictionary, because removals happen on worker
        /// threads.
        /// </summary>
        private readonly Dictionary<Guid, Task> taskCollection = new Dictionary<Guid, Task>();
        /// <summary>
        /// Backing fields for the exported flags below. mnuRemoteDelagate.MenuWillOpen recomputes
        /// them each time the context menu opens.
        /// </summary>
        private bool _canMoveRemote;
        private bool _canPasteRemote;
        private bool _hasRemoteSelection;
        private bool _remoteClickedRowIsDirectory;
        private bool _selectionContainsBlob;
        private bool _selectionContainsRoot;
        /// <summary>
        /// Root of the remote tree, holding the connection name and an empty path.
        /// RemoteFindFolderNode starts its walk here.
        /// </summary>
        private AzureNode _azureNodeRoot;
        /// <summary>
        /// Credentials built once in AwakeFromNib and passed to every AzureStorageManager call.
        /// </summary>
        private Managers.AzureStorageManager.AccountInfo _accountInfo;

        public Managers.AzureStorageManager.AccountInfo AccountInfo
        {
            get { return _accountInfo; }
            set { _accountInfo = value; }
        }

        /// <summary>
        /// Each exported flag wraps its assignment in WillChangeValue and DidChangeValue, so Cocoa
        /// bindings on the key see the change. The key strings must match the Export names exactly.
        /// </summary>
        [Export("canMoveRemote")]
        public bool CanMoveRemote
        {
            get
            {
                return _canMoveRemote;
            }
            set
            {
                WillChangeValue("canMoveRemote");
                _canMoveRemote = value;
                DidChangeValue("canMoveRemote");
            }
        }

        [Export("canPasteRemote")]
        public bool CanPasteRemote
        {
            get
            {
                return _canPasteRemote;
            }
            set
            {
                WillChangeValue("canPasteRemote");
                _canPasteRemote = value;
                DidChangeValue("canPasteRemote");
            }
        }

        [Export("hasRemoteSelection")]
        public bool HasRemoteSelection
        {
            get
            {
                return _hasRemoteSelection;
            }
            set
            {
                WillChangeValue("hasRemoteSelection");
                _hasRemoteSelection = value;
                DidChangeValue("hasRemoteSelection");
            }
        }

        [Export("remoteClickedRowIsDirectory")]
        public bool RemoteClickedRowIsDirectory
        {
            get
            {
                return _remoteClickedRowIsDirectory;
            }
            set
            {
                WillChangeValue("remoteClickedRowIsDirectory");
                _remoteClickedRowIsDirectory = value;
                DidChangeValue("remoteClickedRowIsDirectory");
            }
        }

        [Export("selectionContainsBlob")]
        public bool SelectionContainsBlob
        {
            get
            {
                return _selectionContainsBlob;
            }
            set
            {
                WillChangeValue("selectionContainsBlob");
                _selectionContainsBlob = value;
                DidChangeValue("selectionContainsBlob");
            }
        }

        [Export("selectionContainsRoot")]
        public bool SelectionContainsRoot
        {
            get
            {
                return _selectionContainsRoot;
            }
            set
            {
                WillChangeValue("selectionContainsRoot");
                _selectionContainsRoot = value;
                DidChangeValue("selectionContainsRoot");
            }
        }

        /// <summary>
        /// Narrows the base view to the nib's concrete view type. The cast throws if the loaded
        /// view has another type.
        /// </summary>
        public new EmbeddedAzureBlobStorageView View
        {
            get { return (EmbeddedAzureBlobStorageView)base.View; }
        }

        /// <summary>
        /// Drag type for remote rows, written by OutlineViewwriteItemstoPasteboard. The outline
        /// view accepts it as a move, and the local explorer accepts it as a download.
        /// </summary>
        private string FileMovingPasteType { get { return string.Format("{0}-{1}", PasteBoardTypeLocalFile, Identifier); } }

        /// <summary>
        /// ClickedRow is -1 when the click did not land on a row, so this is true only for a click
        /// on an existing row.
        /// </summary>
        private bool IsRemoteClickedRowValid
        {
            get
            {
                if (ovRemoteFiles.ClickedRow > -1 && ovRemoteFiles.ClickedRow < ovRemoteFiles.RowCount)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Type for copying and pasting remote nodes through the general pasteboard. CopyNodes
        /// writes it and PasteNodes reads it.
        /// </summary>
        private string NodeMovingPasteType { get { return string.Format("{0}-{1}", PasteBoardTypeAzureNode, Identifier); } }

        /// <summary>
        /// Resolves the clicked row to its AzureNode through the tree controller's NSTreeNode
        /// wrapper. Returns null when no row was clicked or the row holds another object.
        /// </summary>
        private AzureNode ovRemoteFilesClickedNode
        {
            get
            {
                nint row = ovRemoteFiles.ClickedRow;

                if (row >= 0 && row < ovRemoteFiles.RowCount)
                {
                    NSTreeNode treeNode = ovRemoteFiles.ItemAtRow((nint)row) as NSTreeNode;
                    if (treeNode != null)
                    {
                        return treeNode.RepresentedObject as AzureNode;
                    }
                    else return null;
                }
                else return null;
            }
        }

        /// <summary>
        /// Chooses the nodes a menu or keyboard action works on. A multi-row selection wins, as
        /// does any selection when no row was clicked; otherwise only the clicked row is used.
        /// Example: with two rows selected, a right-click on a third gives the two selected nodes.
        /// With one row selected, a right-click on another row gives only the clicked node. When
        /// neither case applies, the result is an empty array, not null.
        /// </summary>
        private AzureNode[] ovRemoteFilesSelectedNodes
        {
            get
            {
                AzureNode[] selectedNodes = new AzureNode[] { };

                if (tcRemoteFiles.SelectedNodes != null && (tcRemoteFiles.SelectedNodes.Length > 1 || !IsRemoteClickedRowValid))
                {
                    // Entries whose represented object is not an AzureNode become null in this
                    // array.
                    selectedNodes = tcRemoteFiles.SelectedNodes.Select((item) => item.RepresentedObject as AzureNode).ToArray();
                }
                else if (IsRemoteClickedRowValid)
                {
                    AzureNode node = ovRemoteFilesClickedNode;
                    if (node != null)
                    {
                        selectedNodes = new[]{node};
                    }
                }

                return selectedNodes;
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        private FileExplorerView feLocalFileExplorer { get; set; }

        [Outlet]
        private RDMOutlineView ovRemoteFiles { get; set; }

        [Outlet]
        private NSMenu ovRemoteMenu { get; set; }

        [Outlet]
        private NSSplitView svBottom { get; set; }

        [Outlet]
        private NSSplitView svMain { get; set; }

        [Outlet]
        private NSTreeController tcRemoteFiles { get; set; }

        [Outlet]
        private TransferView trTransfers { get; set; }

        [Outlet]
        private NSTextView txtLogs { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used by the runtime when the native object already exists, for example when the
        /// controller is created from a nib.
        /// </summary>
        public EmbeddedAzureBlobStorageViewController (nint handle) : base (handle)
        {
        }

        /// <summary>
        /// Loads the "EmbeddedAzureBlobStorageView" nib for the given embedded connection.
        /// AwakeFromNib wires the outlets once loading finishes.
        /// </summary>
        public EmbeddedAzureBlobStorageViewController (EmbeddedConnectionResult embeddedConnectionResult) : base (embeddedConnectionResult, "EmbeddedAzureBlobStorageView")
        {
        }

        #endregion

        #region BaseViewController

        #region Event

        /// <summary>
        /// Wires the outlets once the nib is loaded. Outlets are null before this point, so none of
        /// the handlers set up here may run earlier.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Delegate and data source of the remote files outline view
            ovRemoteFiles.Delegate = new ovRemoteFilesDelagate();
            // The data source keeps a reference to this controller so it can reach
            // FileMovingPasteType, the local explorer, MoveNodes and RemoteUploadNodes.
            ovRemoteFiles.DataSource = new ovRemoteFilesDataSource(this);
            // Accepts two kinds of drag: local files from the explorer (its DragUTI) and remote
            // rows dragged within the tree (FileMovingPasteType). ValidateDrop and AcceptDrop
            // decide what each drop does.
            ovRemoteFiles.RegisterForDraggedTypes(new[] { feLocalFileExplorer.DragUTI, FileMovingPasteType });

            // Delegate of the remote files menu
            ovRemoteMenu.Delegate = new mnuRemoteDelagate(this);

            // Each Set*Action call pairs a handler with an enabling predicate that the outline
            // view evaluates. Delete and copy need a non-empty selection without the root. Paste
            // needs either pasteboard type plus a selection. Move needs remote node data from
            // CopyNodes plus a selection.
            ovRemoteFiles.SetDeleteAction(mnuDeleteClick, () => { return ovRemoteFilesSelectedNodes.Length > 0 && !ovRemoteFilesSelectedNodes.Any((item) => item.IsRoot); });
            ovRemoteFiles.SetCopyAction(mnuCopyClick, () => { return ovRemoteFilesSelectedNodes.Length > 0 && !ovRemoteFilesSelectedNodes.Any((item) => item.IsRoot); });
            ovRemoteFiles.SetPasteAction(mnuPasteClick, () => { return (ValidateNodeMovingPasteboard() || ValidateFileMovingPasteboard()) && ovRemoteFilesSelectedNodes.Length > 0; });
            ovRemoteFiles.SetMoveAction(mnuMoveClick, () => { return ValidateNodeMovingPasteboard() && ovRemoteFilesSelectedNodes.Length > 0; });

            // Lets remote rows dragged from the tree land on the local explorer, where
            // fvLocalFiles_OnDragDrop downloads them. The paste handlers cover the general
            // pasteboard instead.
            feLocalFileExplorer.RegisterForMoreDragTypes(new[] { FileMovingPasteType });
            feLocalFileExplorer.CanPasteFromOutside += fvLocalFiles_CanPasteFromOutside;
            feLocalFileExplorer.PasteFromOutside += fvLocalFiles_PasteFromOutside;
            feLocalFileExplorer.OnDragDrop += fvLocalFiles_OnDragDrop;
            feLocalFileExplorer.OnValidateDrop += fvLocalFiles_OnValidateDrop;

            svMain.Delegate = new svMainDelegate(this);

            // Built before the root node exists, because the root's refresh handler lists
            // containers with these credentials.
            AccountInfo = new Managers.AzureStorageManager.AccountInfo(Connection.AzureStorage.AccountName, Connection.AzureStorage.AccountSharedKey, Connection.AzureStorage.UseSSL, Connection.AzureStorage.UseDevelopmentStorage);

            // The root has no container and uses AzureNodeRoot_RefreshChildrenHandle, which lists
            // containers. Every deeper node uses AzureNode_RefreshChildrenHandle.
            _azureNodeRoot = new AzureNode(Connection.Name, string.Empty, ImageResources.SessionAzureStorageSmall, AzureNodeRoot_RefreshChildrenHandle);
            tcRemoteFiles.AddObject(_azureNodeRoot);
            // Expanding row 0 passes through ovRemoteFilesDelagate.ShouldExpandItem, which loads
            // the root's children when its RefreshOnExpand flag is set.
            ovRemoteFiles.ExpandItem(ovRemoteFiles.ItemAtRow(0));
        }

        #endregion

        /// <summary>
        /// Retrieves exception error message.
        /// </summary>
        /// <param name="exception">Exception</param>
        /// <returns>Formatted exception message.</returns>
        private static string GetExceptionErrorMessage(Exception exception)
        {
            // Joins the messages of an exception and its inner exceptions with ", ". Example:
            // "Upload failed" wrapping "Timeout" gives "Upload failed, Timeout". A null input
            // returns null.
            if (exception == null) { return null; }
            string message = exception.Message;
            if (exception.InnerException != null) { message += ", " + GetExceptionErrorMessage(exception.InnerException); }
            return message;
        }

        /// <summary>
        /// Validates that the file explorer pasteboard exists.
        /// </summary>
        private bool ValidateFileMovingPasteboard()
        {
            // True when the local explorer has put files on the general pasteboard under its own
            // PasteboardType, which means a paste into the tree would upload them.
            return NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null;
        }

        /// <summary>
        /// Validates that the azure node pasteboard exists.
        /// </summary>
        private bool ValidateNodeMovingPasteboard()
        {
            // True when CopyNodes of this controller instance has placed remote node data on the
            // general pasteboard.
            return NSPasteboard.GeneralPasteboard.GetDataForType(NodeMovingPasteType) != null;
        }

        #region Methods

        #region Copy, Paste and Move

        private void CopyNodes(PasteboardAzureNode[] nodes)
        {
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            NSMutableArray items = new NSMutableArray();
            string file = string.Empty;
            foreach (PasteboardAzureNode node in nodes)
            {
                items.Add(node.ToNSDictionary());
                file += string.Format("file://{0}/", FileUtils.Combine(node.Container, node.Path));
            }

            NSData fileData = NSData.FromString(file);
            NSData nodeDatas = NSKeyedArchiver.ArchivedDataWithRootObject(items);

            // Clearing first drops any earlier content, such as local files copied in the
            // explorer. After this, paste actions see only these nodes and this string.
            nint returnValue = NSPasteboard.GeneralPasteboard.ClearContents();
            NSPasteboard.GeneralPasteboard.DeclareTypes(new string[] { FileHelper.StringPasteboardType, NodeMovingPasteType }, null);

            var stringDataSet = NSPasteboard.GeneralPasteboard.SetDataForType(fileData, FileHelper.StringPasteboardType);
            var nodeDataSet = NSPasteboard.GeneralPasteboard.SetDataForType(nodeDatas, NodeMovingPasteType);
        }

        /// <summary>
        /// Copies (move false) or moves (move true) remote nodes into targetNode on a background
        /// task. The nodes come from the argument or, when it is null, from PasteNodes. Each item
        /// goes through AzureStorageManager.Copy or CopyDirectory. On a move, the source is deleted
        /// only after its copy succeeds, and its parent is refreshed if that parent is loaded in
        /// the tree. The target must not be the root, which has no container.
        /// </summary>
        private void MoveNodes(AzureNode targetNode, bool move, PasteboardAzureNode[] nodes = null)
        {
            PasteboardAzureNode[] cnodes = nodes;

            if (targetNode == null || targetNode.IsRoot)
            {
                return;
            }

            if (cnodes == null)
            {
                cnodes = PasteNodes();
            }

            if (cnodes == null || cnodes.Length < 1)
            {
                return;
            }

            // Created before the task so the closure can remove its own taskCollection entry.
            Guid currentGuid = Guid.NewGuid();

            var task = new Task(() =>
            {
                try
                {
                    List<AzureNode> nodesToRefresh = new List<AzureNode>();

                    foreach (var node in cnodes)
                    {
                        // An item moved into the folder or container that already holds it would
                        // be copied onto itself and then deleted, so it is left where it is.
                        if (move && !string.IsNullOrEmpty(node.Path) && string.Equals(node.Container, targetNode.Container) && string.Equals(StringUtils.NullToEmpty(Path.GetDirectoryName(node.Path.TrimEnd('/'))), StringUtils.NullToEmpty(targetNode.Path).TrimEnd('/')))
                        {
                            // Example: moving "reports/q1.txt" of container docs into docs'
                            // "reports/" folder compares GetDirectoryName "reports" with the
                            // trimmed "reports", so the item is skipped. Moving it into the
                            // container itself compares "reports" with "" and goes ahead.
                            continue;
                        }

                        bool success = false;
                        if (node.Directory)
                        {
                            // The folder's last segment becomes the destination name.
                            // "reports/2020/" copied into the target path "archive" becomes
                            // "archive/2020".
                            string dirname = new DirectoryInfo(node.Path).Name;
                            try
                            {
                                success = AzureStorageManager.CopyDirectory(AccountInfo, node.Container, node.Path, targetNode.Container, Path.Combine(targetNode.Path, dirname));
                            }
                            catch (Exception e)
                            {
                                // An exception is logged with the folder name, and the loop goes
                                // on with the next node.
                                this.LogAsync(MsgResources.FailedToCopyDirectoryXWithErrorX, dirname, GetExceptionErrorMessage(e));
                                continue;
                            }
                        }
                        else
                        {
                            string filename = Path.GetFileName(node.Path);
                            try
                            {
                                // When Copy returns false without throwing, success stays false.
                                // The delete step below is then skipped, and nothing is logged.
                                success = AzureStorageManager.Copy(AccountInfo, node.Container, node.Path, targetNode.Container, Path.Combine(targetNode.Path, filename));
                            }
                            catch (Exception e)
                            {
                                this.LogAsync(MsgResources.FailedToCopyFileXWithErrorX, filename, GetExceptionErrorMessage(e));
                                continue;
                            }
                        }

                        // Deletes only after a successful copy, so a failed copy never removes the
                        // source.
                        if (success && move)
                        {
                            bool remoteSuccess = false;
                            if (node.Directory)
                            {
                                remoteSuccess = RemoteDeleteDirectory(node.Container, node.Path);
                            }
                            else
                            {
                                remoteSuccess = RemoteDeleteFile(node.Container, node.Path);
                            }

                            if (remoteSuccess)
                            {
                                // Finds the source's parent in the loaded tree by container and
                                // parent path. For "reports/q1.txt" that is the container node,
                                // then its "reports" child. The result is null when that branch
                                // was never expanded, and then only the target is refreshed.
                                AzureNode parent = RemoteFindFolderNode(node.Container, Path.GetDirectoryName(node.Path.TrimEnd('/')));
                                if (parent != null && !nodesToRefresh.Contains(parent))
                                {
                                    nodesToRefresh.Add(parent);
                                }
                            }
                        }
                    }

                    // Tree updates must happen on the UI thread, so the refreshes are posted
                    // through ThreadManager.Invoke once every item is processed. The target is
                    // refreshed even when each item failed or was skipped.
                    ThreadManager.Invoke(() =>
                    {
                        foreach (AzureNode node in nodesToRefresh)
                        {
                            node.RefreshChildren();
                        }

                        targetNode.RefreshChildren();
                    });
                }
                catch (Exception ex)
                {
                    // Only exceptions outside the per-item handlers reach this point. They go to
                    // the application log, not to the log pane.
                    Managers.LogManager.LogError(ex);
                }
                finally
                {
                    // Removing the entry in finally keeps taskCollection accurate whether the task
                    // completes or throws.
                    lock (taskCollection) { taskCollection.Remove(currentGuid); }
                }
            });

            // The task is registered before Start, so the Remove in its finally block always finds
            // the entry, even if the task ends at once.
            lock (taskCollection) { taskCollection.Add(currentGuid, task); }
            task.Start();
        }

        /// <summary>
        /// Deletes remote items on a background task after a confirmation dialog. Blobs are deleted
        /// as files, container nodes through DeleteContainer, and other folders through
        /// DeleteDirectory. The root and null entries are skipped. Each successfully deleted item's
        /// parent is refreshed once, on the UI thread, at the end.
        /// </summary>
        private void RemoteDeleteNodes(AzureNode[] nodes)
        {
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            var nodesResult = nodes;
            // Runs on the calling thread before any task exists, so answering No leaves nothing
            // queued.
            if (MessageBoxHelper.ShowQuestion(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems, false) == DialogResult.No)
            {
                return;
            }

            List<AzureNode> nodesToRefresh = new List<AzureNode>();

            Guid currentGuid = Guid.NewGuid();

            var task = new Task(() =>
            {
                try
                {
                    foreach (AzureNode node in nodesResult)
                    {
                        if (node == null || node.IsRoot)
                        {
                            continue;
                        }

                        // Leaf separates files from everything else. Among non-leaves, the
                        // container type separates whole containers from virtual folders.
                        if (node.Leaf)
                        {
                            if (!RemoteDeleteFile(node.Container, node.Path))
                            {
                                // The helper has already logged the failure. Continuing here keeps
                                // this item's parent off the refresh list, unless another deleted
                                // item shares it.
                                continue;
                            }
                        }
                        else
                        {
                            if (node.ContainerType == AzureNode.AzureContainerType.Blob)
                            {
                                if (!RemoteDeleteContainer(node.Container))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!RemoteDeleteDirectory(node.Container, node.Path))
                                {
                                    continue;
                                }
                            }
                        }

                        // Parents are collected without duplicates, so deleting several siblings
                        // refreshes their folder once.
                        AzureNode parent = node.Parent as AzureNode;
                        if (parent != null && !nodesToRefresh.Contains(parent))
                        {
                            nodesToRefresh.Add(parent);
                        }
                    }

                    ThreadManager.Invoke(() =>
                    {
                        foreach (AzureNode node in nodesToRefresh)
                        {
                            node.RefreshChildren();
                        }
                    });
                }
                catch (Exception ex)
                {
                    Managers.LogManager.LogError(ex);
                }
                finally
                {
                    lock (taskCollection) { taskCollection.Remove(currentGuid); }
                }
            });

            lock (taskCollection) { taskCollection.Add(currentGuid, task); }
            task.Start();
        }

        /// <summary>
        /// Returns false when DeleteContainer reports failure or throws, after writing a line to
        /// the log pane; otherwise returns true. RemoteDeleteDirectory and RemoteDeleteFile follow
        /// the same contract. Callers use the result to decide whether to go on with the current
        /// item.
        /// </summary>
        private bool RemoteDeleteContainer(string container)
        {
            try
            {
                if (!AzureStorageManager.DeleteContainer(AccountInfo, container))
                {
                    this.LogAsync(MsgResources.FailedToDeleteContainerX, container);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToDeleteContainerXWithErrorX, container, GetExceptionErrorMessage(ex));
                return false;
            }

            return true;
        }

        private bool RemoteDeleteDirectory(string container, string path)
        {
            // The folder name is used only in the log messages.
            string folderName = new DirectoryInfo(path).Name;

            try
            {
                if (!AzureStorageManager.DeleteDirectory(AccountInfo, container, path))
                {
                    this.LogAsync(MsgResources.FailedToDeleteDirectoryX, folderName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToDeleteDirectoryXWithErrorX, folderName, GetExceptionErrorMessage(ex));
                return false;
            }

            return true;
        }

        private bool RemoteDeleteFile(string container, string path)
        {
            // The file name is used only in the log messages. The full path is what gets deleted.
            string fileName = Path.GetFileName(path);

            try
            {
                if (!AzureStorageManager.DeleteFile(AccountInfo, container, path))
                {
                    this.LogAsync(MsgResources.FailedToDeleteFileX, fileName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToDeleteFileXWithErrorX, fileName, GetExceptionErrorMessage(ex));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads remote items into the local folder targetNode on a background task, shown as
        /// one row in the transfer view. The nodes come from the argument (a drag) or from
        /// PasteNodes (a paste). Each item is saved in targetNode.Path under the last segment of
        /// its remote path. A failing item is logged and marks the whole transfer as failed, but
        /// the remaining items still download.
        /// </summary>
        private void RemoteDownloadNodes(PathNode targetNode, PasteboardAzureNode[] nodes = null)
        {
            var cnodes = nodes;

            if (targetNode == null)
            {
                return;
            }

            if (cnodes == null)
            {
                cnodes = PasteNodes();
            }

            if (cnodes == null || cnodes.Length < 1)
            {
                return;
            }

            Guid currentGuid = Guid.NewGuid();

            var task = new Task(() =>
            {
                // Starts as Success and can only change to Failure, so one failed item marks the
                // whole batch.
                Client.TransferView.Transfer.CompletionStatus status = Client.TransferView.Transfer.CompletionStatus.Success;

                try
                {
                    foreach (PasteboardAzureNode node in cnodes)
                    {
                        try
                        {
                            AzureStorageManager.Download(AccountInfo, node.Container, node.Path, FileUtils.Combine(targetNode.Path, Path.GetFileName(node.Path)));
                        }
                        catch (Exception ex)
                        {
                            status = Client.TransferView.Transfer.CompletionStatus.Failure;
                            this.LogAsync(MsgResources.FailedToDownloadWithErrorX, GetExceptionErrorMessage(ex));
                        }
                    }

                    // Refreshes the local folder so the explorer lists the new files.
                    ThreadManager.Invoke(() =>
                    {
                        targetNode.RefreshChildren();
                    });
                }
                finally
                {
                    lock (taskCollection) { taskCollection.Remove(currentGuid); }
                    // The transfer row is completed in finally, so it leaves the running state
                    // even if something outside the per-item try throws. Completion is posted to
                    // the UI thread.
                    var transfer = trTransfers.GetTransfer(currentGuid);
                    if (transfer != null)
                    {
                        ThreadManager.Invoke(() =>
                        {
                            transfer.Complete(status);
                        });
                    }
                }
            });

            lock (taskCollection) { taskCollection.Add(currentGuid, task); }
            // The row is added before Start, so the finally block can look it up by the same Guid.
            // Its text pairs the destination folder with the source paths, one per line.
            trTransfers.AddTransfer(currentGuid, targetNode.Path, string.Join(Environment.NewLine, cnodes.Select((item) => item.Path)), true, UIResources.lblDownloading);
            task.Start();
        }

        /// <summary>
        /// Uploads local files and folders into a remote folder or container on a background task,
        /// shown as one transfer row. The paths come from the argument (a drag) or from the local
        /// explorer's pasteboard data. A name that already exists among the target's children
        /// triggers a skip, stop or replace prompt; replacing deletes the remote item before
        /// uploading. Leaf targets and the root are rejected, because an upload needs a container.
        /// </summary>
        private void RemoteUploadNodes(AzureNode targetNode, string[] paths = null)
        {
            string[] cpaths = paths;

            if (targetNode == null)
            {
                return;
            }

            if (targetNode.Leaf || targetNode.IsRoot)
            {
                return;
            }

            if (cpaths == null)
            {
                cpaths = FileHelper.GetPathsFromPasteboard(feLocalFileExplorer.PasteboardType);
            }

            if (cpaths == null || cpaths.Length < 1)
            {
                return;
            }

            Guid currentGuid = Guid.NewGuid();

            var task = new Task(() =>
            {
                Client.TransferView.Transfer.CompletionStatus status = Client.TransferView.Transfer.CompletionStatus.Success;

                try
                {
                    // A snapshot of the target's loaded children, taken once. Items uploaded in
                    // this batch are not added to it, so conflicts are checked only against what
                    // was listed before the upload began.
                    AzureNode[] currentNodes = targetNode.Children.ToManagedArray<AzureNode>();
                    // Holds the last answer from the prompt. When applyToAll is set, that answer
                    // is reused for every later conflict without asking again.
                    FileMovingAction currentAction = FileMovingAction.Skip;
                    bool applyToAll = false;

                    foreach (string path in cpaths)
                    {
                        bool isDirectory = false;
                        string name = string.Empty;
                        if (Directory.Exists(path))
                        {
                            isDirectory = true;
                            name = new DirectoryInfo(path).Name;
                        }
                        else if (File.Exists(path))
                        {
                            isDirectory = false;
                            name = Path.GetFileName(path);
                        }
                        else
                        {
                            // Paths that are neither an existing folder nor an existing file are
                            // skipped silently.
                            continue;
                        }

                        // Conflicts are matched by exact, case-sensitive name.
                        AzureNode Matching = currentNodes.FirstOrDefault((item) => string.Equals(item.Name, name));

                        if (Matching != null)
                        {
                            // A matching root or container node is never replaced. The local item
                            // is skipped instead.
                            if (Matching.IsRoot)
                            {
                                continue;
                            }

                            if (Matching.ContainerType == AzureNode.AzureContainerType.Blob)
                            {
                                continue;
                            }

                            if (!applyToAll)
                            {
                                string itemPath = Matching.Path;
                                Daldevel.RemoteDesktopManager.Services.ISkipStopReplaceResult result = null;
                                // The prompt must run on the UI thread, and its result is read
                                // right after Invoke returns. A null result counts as Cancel.
                                ThreadManager.Invoke(() =>
                                {
                                    result = Kernel.UIService.ShowSkipStopReplace(itemPath, true);
                                });
                                // Example: the user answers the first conflict with Replace and
                                // ticks apply-to-all, so later conflicts are replaced without a
                                // prompt. Choosing Skip without apply-to-all prompts again at the
                                // next conflict.
                                applyToAll = result != null && result.ApplyToAll;
                                currentAction = result != null ? result.Action : FileMovingAction.Cancel;
                            }

                            // Cancel stops the whole batch. Items already uploaded stay in place,
                            // and the target is still refreshed below.
                            if (currentAction == FileMovingAction.Cancel)
                            {
                                break;
                            }
                            else if (currentAction == FileMovingAction.Skip)
                            {
                                continue;
                            }
                            else
                            {
                                // If deleting the existing item fails, this path is not uploaded,
                                // and the old item stays.
                                if (Matching.Leaf)
                                {
                                    if (!RemoteDeleteFile(Matching.Container, Matching.Path))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (!RemoteDeleteDirectory(Matching.Container, Matching.Path))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // A failed top-level upload marks the transfer as failed, but the loop
                        // goes on with the remaining paths.
                        if (isDirectory)
                        {
                            if (!RemoteUploadDirectory(path, targetNode.Container, targetNode.Path))
                            {
                                status = Client.TransferView.Transfer.CompletionStatus.Failure;
                            }
                        }
                        else
                        {
                            if (!RemoteUploadFile(path, targetNode.Container, targetNode.Path))
                            {
                                status = Client.TransferView.Transfer.CompletionStatus.Failure;
                            }
                        }
                    }

                    ThreadManager.Invoke(() =>
                    {
                        targetNode.RefreshChildren();
                    });
                }
                finally
                {
                    lock (taskCollection) { taskCollection.Remove(currentGuid); }
                    var transfer = trTransfers.GetTransfer(currentGuid);
                    if (transfer != null)
                    {
                        ThreadManager.Invoke(() =>
                        {
                            transfer.Complete(status);
                        });
                    }
                }
            });

            lock (taskCollection) { taskCollection.Add(currentGuid, task); }
            // The transfer row lists the source paths and the remote destination made from the
            // container and the folder path.
            trTransfers.AddTransfer(currentGuid, string.Join(Environment.NewLine, cpaths), Path.Combine(targetNode.Container, targetNode.Path), false, UIResources.lblUploading);
            task.Start();
        }

        /// <summary>
        /// Recreates a local folder tree in storage. It creates remotedir/folderName, uploads the
        /// folder's files there, then recurses into each subfolder with that new remote path.
        /// Example: local "/tmp/site", holding "index.html" and "css/main.css", with remotedir
        /// "web" creates "web/site" and uploads "web/site/index.html". It then creates
        /// "web/site/css" and uploads "web/site/css/main.css". Returns false only when the local
        /// folder is missing or creating the remote folder throws.
        /// </summary>
        private bool RemoteUploadDirectory(string path, string container, string remotedir)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }

            string folderName = new DirectoryInfo(path).Name;

            try
            {
                AzureStorageManager.CreateDirectory(AccountInfo, container, Path.Combine(remotedir, folderName));
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToUploadDirectoryXWithErrorX, path, GetExceptionErrorMessage(ex));
                return false;
            }

            string[] files = Directory.GetFiles(path);
            if (files != null)
            {
                foreach (var file in files)
                {
                    // RemoteUploadFile logs failures of single files itself. They do not change
                    // this method's result.
                    var success = RemoteUploadFile(file, container, Path.Combine(remotedir, folderName));
                }
            }

            string[] directories = Directory.GetDirectories(path);
            if (directories != null)
            {
                foreach (string dir in directories)
                {
                    RemoteUploadDirectory(dir, container, Path.Combine(remotedir, folderName));
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when the local file is missing, the upload throws or Upload itself
        /// returns false.
        /// </summary>
        private bool RemoteUploadFile(string path, string container, string remotedir)
        {
            // A false result from Upload is returned without a log entry. Only exceptions are
            // written to the log pane.
            if (!File.Exists(path))
            {
                return false;
            }

            string fileName = Path.GetFileName(path);

            try
            {
                // The blob name is remotedir joined with the local file name, so the file lands
                // directly in remotedir.
                bool uploaded = AzureStorageManager.Upload(AccountInfo, container, path, Path.Combine(remotedir, fileName));
                if (!uploaded)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToUploadFileXWithErrorX, path, GetExceptionErrorMessage(ex));
                return false;
            }

            return true;
        }

        #endregion

        #region RDMOutlineView interaction

        /// <summary>
        /// The local explorer calls this before offering paste. It is true only when remote nodes
        /// copied by CopyNodes are on the general pasteboard.
        /// </summary>
        private bool fvLocalFiles_CanPasteFromOutside()
        {
            return ValidateNodeMovingPasteboard();
        }

        /// <summary>
        /// Handles remote rows dragged from the outline view onto the local explorer. The drag data
        /// is the archived array of node dictionaries written by OutlineViewwriteItemstoPasteboard.
        /// It is turned back into PasteboardAzureNode objects, which are downloaded into
        /// targetNode. Returns false when the drag lacks that data or it cannot be unarchived.
        /// </summary>
        private bool fvLocalFiles_OnDragDrop(NSDraggingInfo info, PathNode targetNode)
        {
            if (info == null || info.DraggingPasteboard == null)
            {
                return false;
            }

            var data = info.DraggingPasteboard.GetDataForType(FileMovingPasteType);
            if (data == null)
            {
                return false;
            }

            var paths = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
            if (paths == null)
            {
                return false;
            }

            NSDictionary[] dictionaries = paths.ToManagedArray<NSDictionary>();
            if (dictionaries == null || dictionaries.Length < 1)
            {
                return false;
            }

            PasteboardAzureNode[] nodes = dictionaries.Select((item) => new PasteboardAzureNode(item)).ToArray();
            RemoteDownloadNodes(targetNode, nodes);
            return true;
        }

        /// <summary>
        /// Pasting in the local explorer downloads the remote nodes placed there by CopyNodes. No
        /// node array is passed, so RemoteDownloadNodes reads them through PasteNodes.
        /// </summary>
        private void fvLocalFiles_PasteFromOutside(PathNode targetNode)
        {
            if (NSPasteboard.GeneralPasteboard.GetDataForType(NodeMovingPasteType) != null)
            {
                RemoteDownloadNodes(targetNode);
            }
        }

        /// <summary>
        /// The local explorer accepts only remote-row drags, and always as a copy, so the source
        /// stays in storage.
        /// </summary>
        private NSDragOperation fvLocalFiles_OnValidateDrop(NSDraggingInfo info)
        {
            if (info.DraggingPasteboard.GetDataForType(FileMovingPasteType) != null)
            {
                return NSDragOperation.Copy;
            }

            return NSDragOperation.None;
        }

        #endregion

        #region Paste

        /// <summary>
        /// Reads back what CopyNodes archived under NodeMovingPasteType. Returns null, not an empty
        /// array, when the type is absent or the array is empty; callers treat that as nothing to
        /// do.
        /// </summary>
        private PasteboardAzureNode[] PasteNodes()
        {
            NSData data = NSPasteboard.GeneralPasteboard.GetDataForType(NodeMovingPasteType);
            if (data == null)
            {
                return null;
            }

            NSArray paths = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
            if (paths == null || paths.Count < 1)
            {
                return null;
            }

            List<PasteboardAzureNode> nodes = new List<PasteboardAzureNode>();
            foreach (NSDictionary item in paths.ToManagedArray<NSDictionary>())
            {
                nodes.Add(new PasteboardAzureNode(item));
            }
            return nodes.ToArray();
        }

        /// <summary>
        /// Finds a folder node that is already loaded by walking the tree. It starts at the root
        /// child whose name equals the container, then follows one child per '/'-separated segment
        /// of path. Example: container "docs" and path "reports/2020" visit docs, then reports,
        /// then 2020. An empty path returns the container node. A segment missing from the loaded
        /// children gives null, since nothing is fetched from storage here.
        /// </summary>
        private AzureNode RemoteFindFolderNode(string container, string path)
        {
            if (_azureNodeRoot == null)
            {
                return null;
            }

            AzureNode current = null;
            foreach (AzureNode n in _azureNodeRoot.Children.ToManagedArray<AzureNode>())
            {
                if (string.Equals(n.Name, StringUtils.NullToEmpty(container)))
                {
                    current = n;
                    break;
                }
            }

            if (current == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(path))
            {
                string[] folders = path.Split('/');
                foreach (string folder in folders)
                {
                    AzureNode child = null;
                    foreach (AzureNode n in current.Children.ToManagedArray<AzureNode>())
                    {
                        if (string.Equals(n.Name, folder))
                        {
                            child = n;
                            break;
                        }
                    }

                    current = child;
                    if (current == null)
                    {
                        break;
                    }
                }
            }

            return current;
        }

        /// <summary>
        /// Scans the outline view's visible rows, one by one, for the node whose combined container
        /// and path equal path. Returns -1 when no row matches, which includes nodes inside
        /// collapsed folders.
        /// </summary>
        private int ListViewFindRow2(string path)
        {
            int row = 0;
            while (row < ovRemoteFiles.RowCount)
            {
                NSTreeNode treeNode = ovRemoteFiles.ItemAtRow(row) as NSTreeNode;
                AzureNode node = treeNode == null ? null : treeNode.RepresentedObject as AzureNode;
                if (node != null)
                {
                    if (string.Equals(FileUtils.Combine(node.Container, node.Path), path))
                    {
                        return row;
                    }
                }
                row++;
            }
            return -1;
        }

        #endregion

        #endregion

        #endregion

        #region UTILITY

        /// <summary>
        /// Writes the specified message, formatted per the specified arguments,
        /// to the UI log area.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="arg">An object array that contains zero or more objects to format.</param>
        private void LogAsync(string format, params object[] arg)
        {
            // Formats on the calling thread. Only the append is posted to the UI thread.
            LogAsync(string.Format(format, arg));
        }

        /// <summary>
        /// Writes the specified message to the UI log area.
        /// </summary>
        /// <param name="message">The message to display.</param>
        private void LogAsync(string message)
        {
            // Appends the line in the control text colour on the UI thread, then scrolls so the
            // newest line is visible. Editable is switched on only for the append and off again,
            // so the log stays read-only to the user.
            ThreadManager.Invoke(() =>
            {
                txtLogs.Editable = true;
                ((NSMutableAttributedString)txtLogs.TextStorage).Append(
                    new NSAttributedString(message + Environment.NewLine,
                        NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
                txtLogs.Editable = false;
                txtLogs.ScrollRangeToVisible(new NSRange(txtLogs.String.Length, 0));
            });
        }

        /// <summary>
        /// Event that handle when a user toggles a collapsed node.
        /// </summary>
        /// <param name="sender">AzureNode which was toggled.</param>
        /// <param name="e">Event Argument.</param>
        private void AzureNode_RefreshChildrenHandle(object sender, EventArgs e)
        {
            // Refresh callback for containers and folders. It lists the blobs under node.Path in
            // node.Container and replaces the node's children with the result. A listing failure
            // is logged and leaves the current children untouched. Items whose local path ends
            // with Settings.FileExtension are hidden. Folders become folder nodes, and blobs
            // become file nodes with their size and last-modified time.
            var node = sender as AzureNode;
            if (node == null || node.IsRoot || node.Leaf)
            {
                return;
            }

            List<IListBlobItem> items;
            try
            {
                items = AzureStorageManager.ListAll(AccountInfo, node.Container, node.Path).Cast<IListBlobItem>().ToList();
            }
            catch (Exception ex)
            {
                this.LogAsync(GetExceptionErrorMessage(ex));
                return;
            }

            List<AzureNode> nodes = new List<AzureNode>();
            foreach (IListBlobItem item in items)
            {
                if (item.Uri.LocalPath.EndsWith(Properties.Settings.FileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                BlobItemInfo info = new BlobItemInfo(item);
                AzureNode p;
                if (info.IsDirectory)
                {
                    // A folder's path is its URI local path without the leading "/container/".
                    // Example: container "docs" (length 4) and local path "/docs/reports/" (length
                    // 14) give Substring(6, 8), which is "reports/" with its trailing slash kept.
                    p = new AzureNode(info.Name, item.Uri.LocalPath.Substring(node.Container.Length + 2, item.Uri.LocalPath.Length - node.Container.Length - 2), node.Container, item.Container, _folderIcon, node, AzureNode_RefreshChildrenHandle, RenameNode);
                }
                else
                {
                    string extension = Path.GetExtension(info.Name);
                    // Files use the blob's own name as their path. List items that are neither
                    // folders nor CloudBlob objects are dropped.
                    CloudBlob blob = item as CloudBlob;
                    if (blob == null)
                    {
                        continue;
                    }

                    DateTime dateTime;
                    // When the LastModified text cannot be parsed, TryParse leaves dateTime at
                    // DateTime.MinValue, and the node is still added.
                    bool success = DateTime.TryParse(info.LastModified, out dateTime);
                    p = new AzureNode(info.Name, blob.Name, node.Container, item.Container, NSWorkspace.SharedWorkspace.IconForFileType(extension), node, info.Size, dateTime, AzureNode_RefreshChildrenHandle, RenameNode);
                }
                nodes.Add(p);
            }

            // The freshly listed nodes replace the children as a whole.
            node.RefreshChildren(nodes.ToArray());
        }

        /// <summary>
        /// Event that handles the refresh of the root node, listing the containers.
        /// </summary>
        /// <param name="sender">Root AzureNode.</param>
        /// <param name="e">Event Argument.</param>
        private void AzureNodeRoot_RefreshChildrenHandle(object sender, EventArgs e)
        {
            // Refresh callback for the root only. It lists every container in the account and
            // makes each one a child node with ContainerType Blob, its name as Container and an
            // empty path. A listing failure is logged, and the existing children stay.
            AzureNode node = sender as AzureNode;
            if (node == null || !node.IsRoot)
            {
                return;
            }

            List<CloudBlobContainer> containers = new List<CloudBlobContainer>();
            try
            {
                containers = AzureStorageManager.ListContainer(AccountInfo);
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToListContainersWithErrorX, GetExceptionErrorMessage(ex));
                return;
            }

            List<AzureNode> nodes = new List<AzureNode>();
            foreach (CloudBlobContainer container in containers)
            {
                nodes.Add(new AzureNode(container.Name, container, ImageResources.S3BucketSmall, node, AzureNode_RefreshChildrenHandle));
            }

            node.RefreshChildren(nodes.ToArray());
        }

        /// <summary>
        /// Event occured when a new name is provided for an azure node. Trigger the rename asynchronously.
        /// </summary>
        /// <param name="sender">AzureNode to be renamed.</param>
        /// <param name="e">Event argument.</param>
        private void RenameNode(object sender, AzureNode.RenameEventArgs e)
        {
            // Called when a node's name is edited in place. The duplicate check runs at once,
            // against the siblings already loaded. The rename itself runs on a background task and
            // joins FileUtils.GetDirectoryName of the path, with trailing '/' removed, to the new
            // name. The parent is refreshed afterwards in every outcome: renamed, refused or
            // failed. Example: a taken name shows a message, storage stays unchanged, and the
            // refresh reloads the old label.
            var node = sender as AzureNode;
            if (node == null || node.Parent == null)
            {
                return;
            }

            // Exact, case-sensitive comparison. The node itself is one of the siblings, so
            // renaming to the current name counts as taken.
            bool taken = node.Parent.Children.ToManagedArray<AzureNode>().Any((item) => string.Equals(item.Name, e.NewName));

            Guid currentGuid = Guid.NewGuid();

            var task = new Task(() =>
            {
                try
                {
                    if (taken)
                    {
                        ThreadManager.Invoke(() =>
                        {
                            MessageBoxHelper.Show(MsgResources.ThisNameAlreadyExists);
                        });
                    }
                    else
                    {
                        AzureStorageManager.Rename(AccountInfo, node.Container, node.Path, Path.Combine(FileUtils.GetDirectoryName(node.Path.TrimEnd('/')), e.NewName));
                    }

                    ThreadManager.Invoke(() =>
                    {
                        node.Parent.RefreshChildren();
                    });
                }
                catch (Exception ex)
                {
                    // Errors go both to the application log and to the log pane.
                    Managers.LogManager.LogError(ex);
                    this.LogAsync(GetExceptionErrorMessage(ex));
                    ThreadManager.Invoke(() =>
                    {
                        node.Parent.RefreshChildren();
                    });
                }
                finally
                {
                    lock (taskCollection) { taskCollection.Remove(currentGuid); }
                }
            });

            lock (taskCollection) { taskCollection.Add(currentGuid, task); }
            task.Start();
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Copy refuses when the selection contains the root or a container; only blobs and folders
        /// are copied. They go to the general pasteboard through CopyNodes, with folders flagged by
        /// !Leaf.
        /// </summary>
        [Action("mnuCopyClick:")]
        private void mnuCopyClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            if (nodes.Any((item) => item.IsRoot || item.ContainerType == AzureNode.AzureContainerType.Blob))
            {
                return;
            }

            List<PasteboardAzureNode> pasteboardNodes = new List<PasteboardAzureNode>();
            foreach (AzureNode node in nodes)
            {
                pasteboardNodes.Add(new PasteboardAzureNode(node.Container, node.Path, !node.Leaf));
            }

            if (pasteboardNodes.Count < 1)
            {
                return;
            }

            CopyNodes(pasteboardNodes.ToArray());
        }

        /// <summary>
        /// Delete refuses the whole action when the root is in the selection. Otherwise
        /// RemoteDeleteNodes asks for confirmation and deletes in the background.
        /// </summary>
        [Action("mnuDeleteClick:")]
        private void mnuDeleteClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            if (nodes.Any((item) => item.IsRoot))
            {
                return;
            }

            RemoteDeleteNodes(nodes);
        }

        /// <summary>
        /// Get Info uses the BlobContainer of the first target node. For folders and blobs that is
        /// the container they live in, so the dialog edits that container's public access. The root
        /// has no BlobContainer and is ignored. After the sheet returns OK, the permissions are set
        /// on the calling thread, and failures are logged.
        /// </summary>
        [Action("mnuGetInfoClick:")]
        private void mnuGetInfoClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            AzureNode node = nodes[0];
            if (node == null)
            {
                return;
            }

            CloudBlobContainer container = node.BlobContainer;
            if (container == null)
            {
                return;
            }

            BlobContainerPropertiesViewController vc = new BlobContainerPropertiesViewController(container);
            if (DialogHelper.RunSheetForController(vc) == DialogResult.OK)
            {
                try
                {
                    container.SetPermissions(new BlobContainerPermissions { PublicAccess = vc.BlobContainerPublicAccessTypePermissions });
                }
                catch (Exception ex)
                {
                    this.LogAsync(MsgResources.FailedToSetPermissionsWithErrorX, GetExceptionErrorMessage(ex));
                }
            }
        }

        /// <summary>
        /// Move prefers the clicked node and falls back to the first target node; only folders and
        /// containers are accepted. The nodes to move come from the pasteboard inside MoveNodes,
        /// which copies each one and deletes the source on success.
        /// </summary>
        [Action("mnuMoveClick:")]
        private void mnuMoveClick(NSObject sender)
        {
            AzureNode node = ovRemoteFilesClickedNode;

            if (node == null && ovRemoteFilesSelectedNodes.Length > 0)
            {
                node = ovRemoteFilesSelectedNodes[0];
            }

            if (node == null || node.Leaf || node.IsRoot)
            {
                return;
            }

            if (NSPasteboard.GeneralPasteboard.GetDataForType(NodeMovingPasteType) != null)
            {
                MoveNodes(node, true);
            }
        }

        /// <summary>
        /// New container works only when the root is among the target nodes. The container named in
        /// the dialog is created on the calling thread and the root is refreshed. A failure is
        /// logged, and nothing is refreshed.
        /// </summary>
        [Action("mnuNewContainerClick:")]
        private void mnuNewContainerClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            AzureNode node = nodes.FirstOrDefault((item) => item.IsRoot);
            if (node == null)
            {
                return;
            }

            string containerName = Kernel.UIService.ShowTextFieldDialog(UIResources.lblContainer);
            try
            {
                AzureStorageManager.CreateContainer(AccountInfo, containerName);
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToCreateContainerXWithErrorX, containerName, GetExceptionErrorMessage(ex));
                return;
            }

            node.RefreshChildren();
        }

        /// <summary>
        /// New folder creates the folder beneath the first target node's path in its container, on
        /// the calling thread, then refreshes that node.
        /// </summary>
        [Action("mnuNewFolderClick:")]
        private void mnuNewFolderClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            AzureNode node = nodes[0];
            if (node == null)
            {
                return;
            }

            string folderName = Kernel.UIService.ShowTextFieldDialog(UIResources.mnuNewFolder);
            try
            {
                AzureStorageManager.CreateDirectory(AccountInfo, node.Container, FileUtils.Combine(node.Path, folderName));
            }
            catch (Exception ex)
            {
                this.LogAsync(MsgResources.FailedToCreateFolderXWithErrorX, folderName, GetExceptionErrorMessage(ex));
                return;
            }

            node.RefreshChildren();
        }

        /// <summary>
        /// Pastes into the first target node, which must be a folder or container. Both branches
        /// can run: local files on the pasteboard are uploaded, and remote nodes from CopyNodes are
        /// copied (move false). Each runs as its own background task.
        /// </summary>
        [Action("mnuPasteClick:")]
        private void mnuPasteClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            AzureNode node = nodes[0];
            if (node == null || node.Leaf || node.IsRoot)
            {
                return;
            }

            if (NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null)
            {
                RemoteUploadNodes(node); //Paste
            }

            if (NSPasteboard.GeneralPasteboard.GetDataForType(NodeMovingPasteType) != null)
            {
                MoveNodes(node, false);
            }
        }

        /// <summary>
        /// Reloads the children of every target node from storage.
        /// </summary>
        [Action("mnuRefreshClick:")]
        private void mnuRefreshClick(NSObject sender)
        {
            AzureNode[] nodes = ovRemoteFilesSelectedNodes;
            if (nodes == null || nodes.Length < 1)
            {
                return;
            }

            nodes.ForEach((item) => item.RefreshChildren());
        }

        [Action("mnuRenameClick:")]
        private void mnuRenameClick(NSObject sender)
        {
            // Without a clicked row, the first selected node is used instead.
            AzureNode clickedNode = ovRemoteFilesClickedNode ?? ovRemoteFilesSelectedNodes.FirstOrDefault();
            if (clickedNode == null)
            {
                return;
            }
            // The row is looked up again by container and path, so the node must be visible in the
            // outline. A result of -1 leaves the action without effect.
            int selectedRow = ListViewFindRow2(FileUtils.Combine(clickedNode.Container, clickedNode.Path));
            if (selectedRow > -1)
            {
                //Get the AzureNode representing this row
                NSTreeNode treeNode = ovRemoteFiles.ItemAtRow(selectedRow) as NSTreeNode;
                AzureNode explorerItem = treeNode == null ? null : treeNode.RepresentedObject as AzureNode;

                if (explorerItem != null)
                {
                    explorerItem.CanRename = true; //When Canrename is turned on, a textfield will appear, placing it in edit mode when shown

                    //Edit necessary column on this row
                    ovRemoteFiles.EditColumn(0, selectedRow, new NSEvent(), true);
                }
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes each outlet and clears its reference. No outlet can be used after this runs.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (feLocalFileExplorer != null)
            {
                feLocalFileExplorer.Dispose();
                feLocalFileExplorer = null;
            }

            if (ovRemoteFiles != null)
            {
                ovRemoteFiles.Dispose();
                ovRemoteFiles = null;
            }

            if (ovRemoteMenu != null)
            {
                ovRemoteMenu.Dispose();
                ovRemoteMenu = null;
            }

            if (svBottom != null)
            {
                svBottom.Dispose();
                svBottom = null;
            }

            if (svMain != null)
            {
                svMain.Dispose();
                svMain = null;
            }

            if (tcRemoteFiles != null)
            {
                tcRemoteFiles.Dispose();
                tcRemoteFiles = null;
            }

            if (trTransfers != null)
            {
                trTransfers.Dispose();
                trTransfers = null;
            }

            if (txtLogs != null)
            {
                txtLogs.Dispose();
                txtLogs = null;
            }
        }

        #endregion

        #region TreeView

        /// <summary>
        /// Remote tree node that extends FtpNode with the container name, its CloudBlobContainer
        /// and a kind. Each of the four constructors sets the kind. The root and folders get
        /// Folder. Containers get Blob, with an empty path and Container equal to their name. Blobs
        /// get None, with a size and last-modified time. Only the folder and blob constructors take
        /// a rename handler.
        /// </summary>
        public class AzureNode : FtpNode
        {
            private CloudBlobContainer _blobContainer;
            private string _container;
            private AzureContainerType _containerType;

            public CloudBlobContainer BlobContainer
            {
                get { return _blobContainer; }
                private set { _blobContainer = value; }
            }

            public string Container
            {
                get { return _container; }
                private set { _container = value; }
            }

            public AzureContainerType ContainerType
            {
                get { return _containerType; }
                private set { _containerType = value; }
            }

            /// <summary>
            /// Root constructor. It takes no parent, container or rename handler, so Container and
            /// BlobContainer stay null.
            /// </summary>
            public AzureNode(string name, string path, NSImage icon, EventHandler onRefreshChildrenHandle) : base(name, path, icon, onRefreshChildrenHandle)
            {
                ContainerType = AzureContainerType.Folder;
            }

            public AzureNode(string name, CloudBlobContainer blobContainer, NSImage icon, AzureNode parent, EventHandler onRefreshChildrenHandle) : base(name, string.Empty, icon, parent, onRefreshChildrenHandle, null)
            {
                Container = name;
                BlobContainer = blobContainer;
                ContainerType = AzureContainerType.Blob;
            }

            public AzureNode(string name, string path, string container, CloudBlobContainer blobContainer, NSImage icon, AzureNode parent, EventHandler onRefreshChildrenHandle, EventHandler<FtpNode.RenameEventArgs> onRenameHandle) : base(name, path, icon, parent, onRefreshChildrenHandle, onRenameHandle)
            {
                Container = container;
                BlobContainer = blobContainer;
                ContainerType = AzureContainerType.Folder;
            }

            public AzureNode(string name, string path, string container, CloudBlobContainer blobContainer, NSImage icon, AzureNode parent, long size, DateTime lastModified, EventHandler onRefreshChildrenHandle, EventHandler<FtpNode.RenameEventArgs> onRenameHandle) : base(name, path, icon, parent, size, lastModified, onRefreshChildrenHandle, onRenameHandle)
            {
                Container = container;
                BlobContainer = blobContainer;
                ContainerType = AzureContainerType.None;
            }

            /// <summary>
            /// Two nodes are equal when both their container and path match. Names and icons are
            /// ignored.
            /// </summary>
            protected override bool Equals(FtpNode node)
            {
                AzureNode n = node as AzureNode;

                if (n == null)
                {
                    return false;
                }

                if (string.Equals(Container, n.Container))
                {
                    return string.Equals(Path, n.Path);
                }

                return false;
            }

            /// <summary>
            /// None marks a blob, Blob marks a container, and Folder marks the root and virtual
            /// folders.
            /// </summary>
            public enum AzureContainerType
            {
                None,
                Blob,
                Folder
            }
        }

        /// <summary>
        /// When the main split view resizes, the pane holding svBottom keeps its size and the other
        /// panes absorb the change.
        /// </summary>
        private class svMainDelegate : NSSplitViewDelegate
        {
            private readonly EmbeddedAzureBlobStorageViewController _parent;

            public svMainDelegate(EmbeddedAzureBlobStorageViewController parent)
            {
                _parent = parent;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return !view.Subviews.Contains(_parent.svBottom);
            }
        }

        private class ovRemoteFilesDataSource : NSOutlineViewDataSource
        {
            private readonly EmbeddedAzureBlobStorageViewController _parent;

            public ovRemoteFilesDataSource(EmbeddedAzureBlobStorageViewController parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Handles drops onto a folder or container in the tree. Remote rows dragged within the
            /// tree are checked first and moved with MoveNodes. Local paths dragged from the
            /// explorer are uploaded with RemoteUploadNodes. Drops onto leaves or non-node items,
            /// and drops with neither data type, are refused.
            /// </summary>
            public override bool AcceptDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
            {
                if (info == null)
                {
                    return false;
                }

                NSTreeNode treeNode = item as NSTreeNode;
                if (treeNode == null)
                {
                    return false;
                }

                AzureNode targetNode = treeNode.RepresentedObject as AzureNode;
                if (targetNode == null || targetNode.Leaf)
                {
                    return false;
                }

                var data = info.DraggingPasteboard.GetDataForType(_parent.FileMovingPasteType);
                if (data != null)
                {
                    var paths = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
                    if (paths == null)
                    {
                        return false;
                    }
                    PasteboardAzureNode[] nodes = paths.ToManagedArray<NSDictionary>().Select((item2) => new PasteboardAzureNode(item2)).ToArray();
                    _parent.MoveNodes(targetNode, true, nodes);
                    return true;
                }

                data = info.DraggingPasteboard.GetDataForType(_parent.feLocalFileExplorer.DragUTI);
                if (data != null)
                {
                    var paths = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
                    if (paths == null)
                    {
                        return false;
                    }
                    string[] path = paths.ToManagedArray<NSString>().Select((item2) => item2.ToString()).ToArray();
                    _parent.RemoteUploadNodes(targetNode, path);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Starts a drag of remote rows. The whole drag is refused if any row is the root, has
            /// no parent or is a container. Otherwise an archived array of node dictionaries is
            /// written under FileMovingPasteType.
            /// </summary>
            public override bool OutlineViewwriteItemstoPasteboard(NSOutlineView outlineView, NSArray items, NSPasteboard pboard)
            {
                if (items == null)
                {
                    return false;
                }

                NSTreeNode[] treeNodes = items.ToManagedArray<NSTreeNode>();
                if (treeNodes == null)
                {
                    return false;
                }

                // Rows whose represented object is not an AzureNode are left out of the drag.
                AzureNode[] nodes = treeNodes.Select((item) => item.RepresentedObject as AzureNode).Where((item) => (item != null)).ToArray();

                if (nodes.Any((item) => item.IsRoot || item.Parent == null || item.ContainerType == AzureNode.AzureContainerType.Blob))
                {
                    return false;
                }

                NSData data = NSKeyedArchiver.ArchivedDataWithRootObject(NSArray.FromNSObjects((from item in nodes select (new PasteboardAzureNode(item.Container, item.Path, !item.Leaf)).ToNSDictionary()).ToArray()));
                var ret = pboard.SetDataForType(data, _parent.FileMovingPasteType);
                return true;
            }

            /// <summary>
            /// Checks in the same order as AcceptDrop: remote rows are offered as a move and local
            /// files as a copy. Leaf targets and any other data are refused.
            /// </summary>
            public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
            {
                NSTreeNode treeNode = item as NSTreeNode;
                if (treeNode == null)
                {
                    return NSDragOperation.None;
                }

                AzureNode targetNode = treeNode.RepresentedObject as AzureNode;
                if (targetNode == null || targetNode.Leaf)
                {
                    return NSDragOperation.None;
                }

                if (info.DraggingPasteboard.GetDataForType(_parent.FileMovingPasteType) != null)
                {
                    return NSDragOperation.Move;
                }

                if (info.DraggingPasteboard.GetDataForType(_parent.feLocalFileExplorer.DragUTI) != null)
                {
                    return NSDragOperation.Copy;
                }

                return NSDragOperation.None;
            }
        }

        /// <summary>
        /// Builds each cell from its column identifier, and loads a node's children the first time
        /// it is expanded.
        /// </summary>
        private class ovRemoteFilesDelagate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                NSTreeNode treeNode = item as NSTreeNode;
                if (treeNode == null)
                {
                    return new NSView();
                }
                AzureNode node = treeNode.RepresentedObject as AzureNode;
                if (node == null)
                {
                    return new NSView();
                }

                // The name cell binds its editable state to canRename. mnuRenameClick opens the
                // field by setting CanRename, and TextFieldDelegate turns it off when editing
                // ends. The name also feeds the tool tip.
                if (tableColumn.Identifier == "fileIcon")
                {
                    NSTableCellView view = outlineView.MakeView("imageCell", this) as NSTableCellView;
                    view.TextField.Delegate = new TextFieldDelegate(node);
                    view.TextField.Bind(new NSString("editable"), node, "canRename", ObjectHelper.NSDictionaryEmpty);
                    view.TextField.Bind(new NSString("value"), node, "name", ObjectHelper.NSDictionaryEmpty);
                    view.TextField.Bind(new NSString("toolTip"), node, "name", ObjectHelper.NSDictionaryEmpty);
                    view.ImageView.Bind(new NSString("image"), node, "icon", ObjectHelper.NSDictionaryEmpty);
                    return view;
                }

                if (tableColumn.Identifier == "fileSize")
                {
                    NSTableCellView view = outlineView.MakeView("fileSizeCell", this) as NSTableCellView;
                    view.TextField.Bind(new NSString("value"), node, "detailedSize", ObjectHelper.NSDictionaryEmpty);
                    return view;
                }

                else
                {
                    // Every column other than fileIcon and fileSize shows the last-modified text.
                    NSTableCellView view = outlineView.MakeView("textCell", this) as NSTableCellView;
                    view.TextField.Bind(new NSString("value"), node, "detailedLastModified", ObjectHelper.NSDictionaryEmpty);
                    return view;
                }
            }

            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                NSTreeNode treeNode = item as NSTreeNode;
                if (treeNode == null)
                {
                    return false;
                }

                AzureNode node = treeNode.RepresentedObject as AzureNode;
                if (node == null)
                {
                    return false;
                }

                // RefreshOnExpand is cleared after the first load. Later expansions show the
                // loaded children until an explicit refresh.
                if (node.RefreshOnExpand)
                {
                    node.RefreshChildren();
                    node.RefreshOnExpand = false;
                }
                return true;
            }
        }

        private class mnuRemoteDelagate : NSMenuDelegate
        {
            private readonly EmbeddedAzureBlobStorageViewController _parent;

            public mnuRemoteDelagate(EmbeddedAzureBlobStorageViewController parent)
            {
                _parent = parent;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Recomputes the exported flags just before the context menu shows. Their KVO
            /// notifications update anything bound to those keys. CanPasteRemote is true when
            /// either remote nodes or local files are on the general pasteboard.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                _parent.SelectionContainsRoot = _parent.ovRemoteFilesSelectedNodes.Any((item) => item.IsRoot);
                _parent.SelectionContainsBlob = _parent.ovRemoteFilesSelectedNodes.Any((item) => item.ContainerType == AzureNode.AzureContainerType.Blob);
                _parent.HasRemoteSelection = _parent.ovRemoteFilesSelectedNodes.Length > 0;
                _parent.RemoteClickedRowIsDirectory = _parent.ovRemoteFilesClickedNode != null && !_parent.ovRemoteFilesClickedNode.Leaf;
                _parent.CanMoveRemote = _parent.ValidateNodeMovingPasteboard();

                _parent.CanPasteRemote = _parent.CanMoveRemote || _parent.ValidateFileMovingPasteboard();
            }
        }

        #endregion

        #region Pasteboard and blob items

        /// <summary>
        /// Describes one remote item (container, path, folder flag) for pasteboard and drag data.
        /// ToNSDictionary and the dictionary constructor are inverses built on the three keys
        /// below.
        /// </summary>
        private class PasteboardAzureNode
        {
            /// <summary>
            /// Writers and readers share these keys, so changing one stops dictionaries already on
            /// the pasteboard from being read.
            /// </summary>
            private static readonly NSString keyContainer = new NSString("TreeViewAzureContainerKey");
            private static readonly NSString keyDirectory = new NSString("TreeViewAzureDirectoryKey");
            private static readonly NSString keyPath = new NSString("TreeViewAzurePathKey");
            private string _container;
            private bool _directory;
            private string _path;

            public PasteboardAzureNode(string container, string path, bool isDirectory)
            {
                Container = container;
                Path = path;
                Directory = isDirectory;
            }

            /// <summary>
            /// Missing keys and values of the wrong type are ignored, leaving Container and Path
            /// null and Directory false. A null dictionary gives the same empty node.
            /// </summary>
            public PasteboardAzureNode(NSDictionary dict)
            {
                if (dict == null)
                {
                    return;
                }

                if (dict.ContainsKey(keyContainer))
                {
                    NSString c = dict[keyContainer] as NSString;
                    if (c != null)
                    {
                        Container = c.ToString();
                    }
                }

                if (dict.ContainsKey(keyDirectory))
                {
                    NSNumber d = dict[keyDirectory] as NSNumber;
                    if (d != null)
                    {
                        Directory = d.BoolValue;
                    }
                }

                if (dict.ContainsKey(keyPath))
                {
                    NSString p = dict[keyPath] as NSString;
                    if (p != null)
                    {
                        Path = p.ToString();
                    }
                }
            }

            public string Container
            {
                get { return _container; }
                private set { _container = value; }
            }

            public bool Directory
            {
                get { return _directory; }
                private set { _directory = value; }
            }

            public string Path
            {
                get { return _path; }
                private set { _path = value; }
            }

            public NSDictionary ToNSDictionary()
            {
                // The objects are listed in the same order as their keys in the next line.
                var objs = new NSObject[] { new NSString(Container), new NSNumber(Directory), new NSString(Path) };
                var keys = new NSString[] { keyContainer, keyDirectory, keyPath };
                return NSDictionary.FromObjectsAndKeys(objs, keys);
            }
        }

        /// <summary>
        /// Read-only wrapper around one list item. It supplies the folder/blob distinction, display
        /// name, size and last-modified text used to build AzureNode children.
        /// </summary>
        private class BlobItemInfo
        {
            private IListBlobItem _item;

            public BlobItemInfo(IListBlobItem item)
            {
                Item = item;
            }

            public bool IsDirectory
            {
                get { return Item is CloudBlobDirectory; }
            }

            public IListBlobItem Item
            {
                get { return _item; }
                private set { _item = value; }
            }

            /// <summary>
            /// Returns DateTime.MinValue as text for non-blobs, and an empty string when a blob has
            /// no timestamp; otherwise returns the local time as text.
            /// AzureNode_RefreshChildrenHandle parses it back with DateTime.TryParse.
            /// </summary>
            public string LastModified
            {
                get
                {
                    CloudBlob blob = GetBlob();
                    if (blob == null || blob.Properties == null)
                    {
                        return DateTime.MinValue.ToString();
                    }

                    DateTimeOffset? lastModified = blob.Properties.LastModified;
                    string value = lastModified.HasValue ? lastModified.Value.LocalDateTime.ToString() : null;
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    return value;
                }
            }

            /// <summary>
            /// Folders take the last directory name of the URI path, which handles a trailing
            /// slash. Blobs take the file name.
            /// </summary>
            public string Name
            {
                get
                {
                    if (IsDirectory)
                    {
                        return new DirectoryInfo(Item.Uri.LocalPath).Name;
                    }
                    return System.IO.Path.GetFileName(Item.Uri.LocalPath);
                }
            }

            /// <summary>
            /// Zero for folders and for blobs without properties.
            /// </summary>
            public long Size
            {
                get
                {
                    CloudBlob blob = GetBlob();
                    if (blob == null || blob.Properties == null)
                    {
                        return 0L;
                    }
                    return blob.Properties.Length;
                }
            }

            private CloudBlob GetBlob()
            {
                return Item as CloudBlob;
            }
        }

        /// <summary>
        /// Ends in-place editing: clearing CanRename makes the bound name field non-editable again
        /// once the edit ends.
        /// </summary>
        private class TextFieldDelegate : NSTextFieldDelegate
        {
            private readonly AzureNode _node;

            public TextFieldDelegate(AzureNode node)
            {
                _node = node;
            }

            public override void EditingEnded(NSNotification notification)
            {
                _node.CanRename = false;
            }
        }

        #endregion
    }
}
