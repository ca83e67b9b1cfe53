/*
 * Shows a Google Drive tree in an outline view beside a local file explorer, a transfer list and a
 * log panel, and moves files between them. Every listing, upload, download, copy, move and rename
 * goes through _CloudClient; listings become GoogleDriveNode trees that are loaded into tcRemote.
 * Each upload or download returns an action ID, which is parsed as a GUID and registered with
 * trTransfers; the action handlers then update progress and completion on the UI thread. Copy and
 * paste use the general pasteboard under ActionDragType, holding archived DraggedNode dictionaries
 * that GetFileObjectsFromIDs turns back into Drive File objects by listing their parents again.
 * Lines placed in _LogQueue are drained by a timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Google.Apis.Drive.v3.Data;
using RemoteDesktopManager;
using RemoteDesktopManager.GoogleDrive;
using ObjectHelper = Daldevel.RemoteDesktopManager.ObjectHelper;
using File = Google.Apis.Drive.v3.Data.File;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedGoogleDriveViewController")]
	public partial class EmbeddedGoogleDriveViewController : BaseEmbeddedViewController
	{
		#region Fields
		/// <summary>
		/// Client used for every Drive call in this class. Disconnecting disposes it and sets it to
		/// null, so nothing may call into it after a disconnect.
		/// </summary>
		private GoogleDriveClient _CloudClient;

		/// <summary>
		/// Random per-instance value that is mixed into both drag type strings, so pasteboard data
		/// written by one controller instance does not match the types of another.
		/// </summary>
		private readonly string _TransferActionUTI = Guid.NewGuid().ToString();
		/// <summary>
		/// Maps a download's action ID to the local PathNode it writes into. On completion
		/// GoogleDriveClient_OnAction refreshes that node and removes the entry; an abort removes
		/// it without a refresh.
		/// </summary>
		private readonly Dictionary<string, Client.PathNode> _TransferActionIDNode = new Dictionary<string, PathNode>();

		/// <summary>
		/// Pending log text, drained and appended to txtLogs by LogDisplayHandler.
		/// </summary>
		private readonly Queue<string> _LogQueue = new Queue<string>();
		/// <summary>
		/// Ticks every 100 ms; LogDisplayHandler stops it while draining and starts it again
		/// afterwards.
		/// </summary>
		private readonly System.Timers.Timer _LogDisplayTimer = new System.Timers.Timer(100);
		#endregion

		#region Constructors
		public EmbeddedGoogleDriveViewController(IntPtr handle) : base(handle)
		{

		}

		public EmbeddedGoogleDriveViewController() : base("EmbeddedGoogleDriveView")
		{

		}

		public EmbeddedGoogleDriveViewController(EmbeddedConnectionResult embeddedConnectionResult)
			: base(embeddedConnectionResult, "EmbeddedGoogleDriveView")
		{
		}
		#endregion

		#region Properties

		#region Clipboards
		/// <summary>
		/// Evaluates to "EmbeddedGoogleDriveViewController-_PasteboardType" and is the prefix of
		/// TransferActionDragType.
		/// </summary>
		private static readonly string _PasteboardType = $"{nameof(EmbeddedGoogleDriveViewController)}-{nameof(_PasteboardType)}";

		private static readonly string _ControllerUTI = $"{nameof(EmbeddedGoogleDriveViewController)}";
		#endregion

		#region Binding

		/// <summary>
		/// The bound flags below raise change notifications in their setters so that menu bindings
		/// pick up new values; RemoteMenuDelegate.MenuWillOpen sets all of them just before the
		/// context menu appears.
		/// </summary>
		[Export("canMoveRemote")]
		public bool CanMoveRemote
		{
			get => _CanMoveRemote;
			set
			{
				WillChangeValue(nameof(CanMoveRemote));
				_CanMoveRemote = value;
				DidChangeValue(nameof(CanMoveRemote));
			}
		}
		private bool _CanMoveRemote;

		[Export("canPasteRemote")]
		public bool CanPasteRemote
		{
			get => _CanPasteRemote;
			set
			{
				WillChangeValue(nameof(CanPasteRemote));
				_CanPasteRemote = value;
				DidChangeValue(nameof(CanPasteRemote));
			}
		}
		private bool _CanPasteRemote;

		[Export("hasRemoteSelection")]
		public bool HasRemoteSelection
		{
			get => _HasSelection;
			set
			{
				WillChangeValue(nameof(HasRemoteSelection));
				_HasSelection = value;
				DidChangeValue(nameof(HasRemoteSelection));
			}
		}
		private bool _HasSelection;

		[Export("remoteClickedRowIsDirectory")]
		public bool RemoteClickedRowIsDirectory
		{
			get => _ClickedRowIsDirectory;
			set
			{
				WillChangeValue(nameof(RemoteClickedRowIsDirectory));
				_ClickedRowIsDirectory = value;
				DidChangeValue(nameof(RemoteClickedRowIsDirectory));
			}
		}
		private bool _ClickedRowIsDirectory;

		[Export("selectionContainsRoot")]
		public bool SelectionContainsRoot
		{
			get => _SelectionContainsRoot;
			set
			{
				WillChangeValue(nameof(SelectionContainsRoot));
				_SelectionContainsRoot = value;
				DidChangeValue(nameof(SelectionContainsRoot));
			}
		}
		private bool _SelectionContainsRoot;
		#endregion

		public new EmbeddedGoogleDriveView View => (EmbeddedGoogleDriveView)base.View;

		/// <summary>
		/// ClickedRow is -1 when no row was clicked; each row item is an NSTreeNode whose
		/// represented object is the Drive node.
		/// </summary>
		GoogleDriveNode ClickedRemoteNode
		{
			get
			{
				if (ovRemote.ClickedRow < 0)
				{
					return null;
				}

				var node = (NSTreeNode)ovRemote.ItemAtRow(ovRemote.ClickedRow);
				if (node == null)
				{
					return null;
				}

				return node.RepresentedObject as GoogleDriveNode;
			}
		}

		private string TransferActionDragType
		{
			get
			{
				// With instance GUID g this gives
				// "EmbeddedGoogleDriveViewController-_PasteboardType-g-DragType"; both ovRemote
				// and the local explorer register for it as a drop type.
				return string.Format("{0}-{1}-DragType", _PasteboardType, _TransferActionUTI);
			}
		}

		private bool IsRemoteSelectionValid
		{
			get
			{
				// A clicked row counts only inside [0, RowCount); for example, -1 after a click on
				// empty space fails.
				if (ovRemote.ClickedRow > -1 && ovRemote.ClickedRow < ovRemote.RowCount)
				{
					return true;
				}

				return false;
			}
		}

		private string ActionDragType
		{
			get
			{
				// With instance GUID g this gives "EmbeddedGoogleDriveViewController-g-DragType",
				// the type under which copied remote items sit on the general pasteboard.
				return string.Format("{0}-{1}-DragType", _ControllerUTI, _TransferActionUTI);
			}
		}

		private GoogleDriveNode ClickedNode
		{
			get
			{
				// Same bounds test as IsRemoteSelectionValid, plus a type check on the row item.
				if (ovRemote.ClickedRow <= -1 || ovRemote.ClickedRow >= ovRemote.RowCount)
				{
					return null;
				}

				if (!(ovRemote.ItemAtRow(ovRemote.ClickedRow) is NSTreeNode node))
				{
					return null;
				}

				return node.RepresentedObject as GoogleDriveNode;
			}
		}

		/// <summary>
		/// Returns the tree controller selection when more than one row is selected or no valid row
		/// was clicked; otherwise it returns only the clicked row. A right-click on one row
		/// therefore targets that row even if another row is selected. The result is never null and
		/// may be empty.
		/// </summary>
		private GoogleDriveNode[] SelectedNodes
		{
			get
			{
				GoogleDriveNode[] nodes = new GoogleDriveNode[0];

				if (tcRemote.SelectedNodes != null && (tcRemote.SelectedNodes.Length > 1 || !IsRemoteSelectionValid))
				{
					nodes = tcRemote.SelectedNodes.Select(current => current.RepresentedObject as GoogleDriveNode).ToArray();
				}
				else if (IsRemoteSelectionValid)
				{
					GoogleDriveNode remoteNode = ClickedNode;
					if (remoteNode != null)
					{
						nodes = new[] { remoteNode };
					}
				}

				return nodes;
			}
		}
		#endregion

		#region Override
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			ovRemote.Delegate = new GoogleDriveOutlineViewDelegate();
			ovRemote.DataSource = new GoogleDriveOutlineViewDataSource(this);

			// The remote tree accepts file drags from the local explorer and this instance's own
			// transfer drags.
			ovRemote.RegisterForDraggedTypes(new[] { feLocalFileExplorer.DragUTI, TransferActionDragType });

			ovRemoteMenu.Delegate = new RemoteMenuDelegate(this);

			// Each action is paired with a predicate that decides whether it is enabled.
			ovRemote.SetDeleteAction(mnuDeleteClick, () => CanDeleteRemote());
			ovRemote.SetCopyAction(mnuCopyClick, () => CanCopyRemote());
			ovRemote.SetPasteAction(mnuPasteClick, () => CanPasteToRemote());
			ovRemote.SetMoveAction(mnuMoveClick, () => CanMoveToRemote());

			// Lets the local explorer accept remote items and routes its paste and drop events
			// back here, where they become downloads.
			feLocalFileExplorer.RegisterForMoreDragTypes(new[] { TransferActionDragType });
			feLocalFileExplorer.CanPasteFromOutside += FeLocalFileExplorer_CanPasteFromOutside;
			feLocalFileExplorer.PasteFromOutside += FeLocalFileExplorer_PasteFromOutside;
			feLocalFileExplorer.OnDragDrop += FeLocalFileExplorer_OnDragDrop;
			feLocalFileExplorer.OnValidateDrop += FeLocalFileExplorer_OnValidateDrop;

			trTransfers.OnAbort += TRTransfers_OnAbort;

			svMain.Delegate = new MainSplitViewDelegate(this);

			// We don't have logs to view with older version of google drive bridge
			if (Connection != null && !Connection.GoogleDrive.CommandReplyLogEnabled)
			{
				pnlLogs.RemoveFromSuperview();
			}
		}
		/// <summary>
		/// Aborts running transfers before disposing the client, then clears the field before the
		/// base teardown runs.
		/// </summary>
		public override void Disconnecting()
		{
			_CloudClient.AbortAll();
			_CloudClient.Dispose();
			_CloudClient = null;

			base.Disconnecting();
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Starts the periodic drain of _LogQueue into the log view.
			_LogDisplayTimer.Elapsed += LogDisplayHandler;
			_LogDisplayTimer.Start();
		}
		#endregion

		private void GoogleDriveClient_OnAction(GoogleDriveAction result)
		{
			// If the ID does not parse, guid stays Guid.Empty and only a transfer with that GUID
			// would match.
			Guid.TryParse(result.ActionID, out Guid guid);
			var transfer = trTransfers.Transfers.FirstOrDefault(c => c.GUID == guid);
			if (transfer != null)
			{
				// Any result other than Success, whatever its kind, marks the transfer as failed.
				var status = TransferView.Transfer.CompletionStatus.Success;
				if (result.Result.Result != GoogleDriveResultType.Success)
				{
					status = TransferView.Transfer.CompletionStatus.Failure;
				}

				// Runs on the UI thread: completes the row, refreshes the local folder of a
				// finished download and drops its mapping, then rebuilds the remote tree.
				Kernel.UIService.Invoke(() =>
				{
					transfer.Complete(status);

				    if (_TransferActionIDNode.TryGetValue(result.ActionID, out PathNode node) && node != null)
				    {
				        node.RefreshChildren();
				        _TransferActionIDNode.Remove(result.ActionID);
				    }

				    RefreshGoogleDriveData();
				});
			}
		}

		private void GoogleDriveClient_OnTransferAction(GoogleDriveTransferAction result)
		{
			// Progress and size are copied onto the matching transfer row on the UI thread;
			// unknown IDs are ignored.
			Guid.TryParse(result.ActionID, out Guid guid);
			var transfer = trTransfers.Transfers.FirstOrDefault(c => c.GUID == guid);
			if (transfer != null)
			{
				Kernel.UIService.Invoke(() =>
				{
					transfer.Progress = result.Progress;
					transfer.Size = result.Size;
				});
			}
		}

		private void NewTransfer(GoogleDriveTransferAction transferCommand, string local, string remote)
		{
			Guid.TryParse(transferCommand.ActionID, out Guid guid);
			// The transfer row's GUID is the client's action ID, which is how later action
			// callbacks and aborts find it again; the direction flag is set for uploads.
			trTransfers.AddTransfer(guid, local, remote, transferCommand.GoogleDriveTransferType == GoogleDriveTransferType.Upload);
		}

		private void TRTransfers_OnAbort(TransferView.Transfer transfer)
		{
			if (transfer == null)
			{
				return;
			}

			// The GUID string is the same key the client and _TransferActionIDNode use.
			var id = transfer.GUID.ToString();

			_CloudClient.Abort(id);
			// Removing the mapping first means a late completion callback will not refresh the
			// folder.
			_TransferActionIDNode.Remove(id);

			transfer.Complete(TransferView.Transfer.CompletionStatus.Aborted);
		}

		private bool FileCanBePasted()
		{
			return NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null;
		}

		private bool RemoteFilesCanBePasted()
		{
			return NSPasteboard.GeneralPasteboard.GetDataForType(ActionDragType) != null;
		}

		/// <summary>
		/// Replaces the whole tree with a single root. The root is inserted on the UI thread before
		/// its children are refreshed, and row 0 is expanded afterwards, so the expanded row is
		/// that root.
		/// </summary>
		private void ProcessRemoteDirectoryListing(GoogleDriveNode directory)
		{
			Kernel.UIService.Invoke(() =>
			{
				tcRemote.Content = new NSMutableArray();
				tcRemote.InsertObject(directory, NSIndexPath.FromIndex(0));
			});

			directory.RefreshChildren();

			Kernel.UIService.Invoke(() =>
			{
				ovRemote.ExpandItem(ovRemote.ItemAtRow(0));
			});
		}

		/// <summary>
		/// Writes the given nodes to the general pasteboard in two forms: their paths joined by
		/// newlines as plain text (paths "/a" and "/b" give "/a\n/b\n"), and an archived array of
		/// their dictionaries under ActionDragType. Clearing first removes any stale local file
		/// data.
		/// </summary>
		private void MoveLocalFilesTo(EmbeddedGoogleDriveViewController.DraggedNode[] files)
		{
			if (files == null || files.Length < 1)
			{
				return;
			}

			var nodeDictionaries = new NSMutableArray();
			var paths = string.Empty;
			foreach (EmbeddedGoogleDriveViewController.DraggedNode file in files)
			{
				nodeDictionaries.Add(file.ToDictionary());
				paths += string.Format("{0}\n", file.Path);
			}

			var pathsData = NSData.FromString(paths);
			var data = NSKeyedArchiver.ArchivedDataWithRootObject(nodeDictionaries);

			NSPasteboard.GeneralPasteboard.ClearContents();
			var count = NSPasteboard.GeneralPasteboard.DeclareTypes(new[] { FileHelper.StringPasteboardType, ActionDragType }, null);
			NSPasteboard.GeneralPasteboard.SetDataForType(pathsData, FileHelper.StringPasteboardType);
			var setTransferActionData = NSPasteboard.GeneralPasteboard.SetDataForType(data, ActionDragType);
		}

		/// <summary>
		/// Uses the pasteboard items when none are passed, resolves them to Drive files, then moves
		/// each into node.ID on a background task. The whole tree is rebuilt on the main thread
		/// afterwards.
		/// </summary>
		private void MoveRemoteFilesTo(GoogleDriveNode node, EmbeddedGoogleDriveViewController.DraggedNode[] movedObjects = null)
		{
			if (node == null)
			{
				return;
			}

			if (movedObjects == null)
			{
				movedObjects = GetMovedObjectsInPasteboard();
			}

			if (movedObjects == null || movedObjects.Length < 1)
			{
				return;
			}

			File[] files = GetFileObjectsFromIDs(movedObjects);

			if (files == null || files.Length == 0)
			{
				return;
			}

			Task.Run(() =>
			{
				foreach (File current in files)
				{
					_CloudClient.Move(current, node.ID);
				}

			    Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(
			        () =>
			        {
			            RefreshGoogleDriveData();
			        });
			});
		}

		private void EmbeddedGoogleDriveViewController_OnRename(object sender, FtpNode.RenameEventArgs e)
		{
			var remoteNode = sender as GoogleDriveNode;

			// A root node has no parent to list, so it cannot be renamed here.
			if (remoteNode == null || remoteNode.Parent == null)
			{
				return;
			}

			// The File object is found again by listing the parent and matching the ID; if it has
			// disappeared, nothing is renamed.
			var remoteFile = _CloudClient.List(remoteNode.Parent.ID).ToArray().FirstOrDefault(c => c.Id == remoteNode.ID);

			if (remoteFile == null)
			{
				return;
			}

			_CloudClient.Rename(remoteFile, e.NewName);
			RefreshGoogleDriveData();
		}

		private void FeLocalFileExplorer_PasteFromOutside(PathNode node)
		{
			// Pasting into the local explorer means a download of the remote items on the
			// pasteboard.
			if (NSPasteboard.GeneralPasteboard.GetDataForType(ActionDragType) != null)
			{
				DownloadFilesTo(node);
			}
		}

		private bool FeLocalFileExplorer_CanPasteFromOutside()
		{
			return RemoteFilesCanBePasted();
		}

		private NSDragOperation FeLocalFileExplorer_OnValidateDrop(NSDraggingInfo info)
		{
			// The local explorer accepts only this instance's remote drags, and only as a copy.
			if (info.DraggingPasteboard.GetDataForType(TransferActionDragType) != null)
			{
				return NSDragOperation.Copy;
			}

			return NSDragOperation.None;
		}

		/// <summary>
		/// Keeps the most recent parent listing and lists again only when ParentID changes. Three
		/// nodes with parents P, P, Q cost two List calls, so grouping by parent saves calls. Items
		/// whose ID no longer appears in their parent's listing are dropped silently.
		/// </summary>
		private File[] GetFileObjectsFromIDs(EmbeddedGoogleDriveViewController.DraggedNode[] copiedObjects)
		{
			string id = string.Empty;
			File[] googleDriveFiles = new File[0];
			List<File> confirmedGoogleDriveObjects = new List<File>();
			foreach (EmbeddedGoogleDriveViewController.DraggedNode current2 in copiedObjects)
			{
				if (current2.ParentID != id)
				{
					googleDriveFiles = _CloudClient.List(current2.ParentID).ToArray();
					id = current2.ParentID;
				}
				File file = googleDriveFiles.FirstOrDefault(c => c.Id == current2.ID);
				if (file != null)
				{
					confirmedGoogleDriveObjects.Add(file);
				}
			}
			return confirmedGoogleDriveObjects.ToArray();
		}
		private void RefreshGoogleDriveData()
		{
			// Lists the home directory and takes the first item's first parent as the Drive root
			// ID. The tree is rebuilt only when more than one item comes back; with zero or one
			// item the current tree stays as it is.
			File[] items = _CloudClient.List(Connection.GoogleDrive.HomeDirectory).ToArray();

			if (items == null) return;
			if(items.Length > 1)
			{
				string myDriveRootId = items[0].Parents[0];
				// The root has an empty path, so child paths from Path.Combine start at the item
				// name.
				GoogleDriveNode rootNode = new GoogleDriveNode(UIResources.lblMyDrive, string.Empty, myDriveRootId, NSImage.ImageNamed(NSImageName.Folder));
				ProcessRemoteDirectoryListing(rootNode);
				GetFirstDriveChildListing(rootNode);
			}
		}
		/// <summary>
		/// Linear scan of the visible rows; returns -1 when the node is not visible, for example
		/// under a collapsed parent.
		/// </summary>
		private int FindRowPositionForID(string id)
		{
			for (nint i = 0; i < ovRemote.RowCount; i++)
			{
				NSTreeNode node = ovRemote.ItemAtRow(i) as NSTreeNode;
				GoogleDriveNode remoteNode = node?.RepresentedObject as GoogleDriveNode;
				if (remoteNode != null && string.Equals(remoteNode.ID, id))
				{
					return (int)i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Lists one folder and recurses into every subfolder, so it loads the whole subtree with
		/// one List call per folder. When a folder returns no items, the method returns before
		/// RefreshChildren and the node keeps its earlier children.
		/// </summary>
		private void GetFirstDriveChildListing(GoogleDriveNode parentNode)
		{
			List<GoogleDriveNode> children = new List<GoogleDriveNode>();
			File[] items = _CloudClient.List(parentNode.ID).ToArray();
			if (items == null || items.Length < 1)
			{
				return;
			}

			foreach (File googleDriveObject in items)
			{
			    var icon = GoogleDriveFileHelper.IsFolder(googleDriveObject) ? NSImage.ImageNamed(NSImageName.Folder) : NSWorkspace.SharedWorkspace.IconForFileType(Path.GetExtension(googleDriveObject.Name));

				GoogleDriveNode node;
				if (GoogleDriveFileHelper.IsFolder(googleDriveObject))
				{
					node = new GoogleDriveNode(googleDriveObject.Name, Path.Combine(parentNode.Path, googleDriveObject.Name), googleDriveObject.Id, icon, parentNode, null, EmbeddedGoogleDriveViewController_OnRename);
					GetFirstDriveChildListing(node);
				}
				else
				{
					// Files with no reported size get 0.
					var size = googleDriveObject.Size ?? 0;
					var dateModified = googleDriveObject.ModifiedTime.Value;
					node = new GoogleDriveNode(googleDriveObject.Name, Path.Combine(parentNode.Path, googleDriveObject.Name), googleDriveObject.Id, icon, parentNode, size, dateModified, null, EmbeddedGoogleDriveViewController_OnRename);
				}
				children.Add(node);
			}

			parentNode.RefreshChildren(children.ToArray());
		}

		/// <summary>
		/// Uploads local paths into the node's Drive folder, taking them from the local explorer's
		/// pasteboard type when none are passed. The root is passed as a new empty File; other
		/// targets are found by listing their parent. Each upload becomes a transfer row labelled
		/// with the folder name.
		/// </summary>
		private void UploadFilesTo(GoogleDriveNode node, string[] existingLocalFileObjects = null)
		{
			if (node == null)
				return;
			if (existingLocalFileObjects == null)
				existingLocalFileObjects = FileHelper.GetPathsFromPasteboard(feLocalFileExplorer.PasteboardType);
			if (existingLocalFileObjects == null || existingLocalFileObjects.Length < 1)
				return;

			File file;
			if (node.IsRoot)
			{
				file = new File();
			}
			else
			{
				File[] items = _CloudClient.List(node.Parent.ID).ToArray();
				file = items.FirstOrDefault(c => c.Id == node.ID);
			}

			foreach (var path in existingLocalFileObjects)
			{
				var item =_CloudClient.Upload(path, file);
				NewTransfer(item, path, file.Name);
			}

			RefreshGoogleDriveData();
		}

		/// <summary>
		/// Like MoveRemoteFilesTo, but copies each file into node.ID and then re-lists only the
		/// target node instead of the whole tree.
		/// </summary>
		private void DuplicateRemoteFilesTo(GoogleDriveNode node, EmbeddedGoogleDriveViewController.DraggedNode[] movedObjects = null)
		{
			if (node == null)
			{
				return;
			}

			if (movedObjects == null)
			{
				movedObjects = GetMovedObjectsInPasteboard();
			}

			if (movedObjects == null || movedObjects.Length < 1)
			{
				return;
			}

			File[] files = GetFileObjectsFromIDs(movedObjects);

			Task.Run(() =>
			{
				foreach (File current in files)
				{
					_CloudClient.Copy(current, node.ID);
				}

			    Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(
			        () =>
			        {
			            GetFirstDriveChildListing(node);
			        });
			});
		}

		/// <summary>
		/// Downloads each resolved file into the directory part of the node's FormattedFolderPath.
		/// The second argument is true when the file has export links. Each action ID is stored so
		/// the folder refreshes on completion; Dictionary.Add throws if an ID is already present.
		/// </summary>
		private void DownloadFilesTo(PathNode node, EmbeddedGoogleDriveViewController.DraggedNode[] draggedNodes = null)
		{
			if (node == null)
			{
				return;
			}

			if (draggedNodes == null)
			{
				draggedNodes = GetMovedObjectsInPasteboard();
			}

			if (draggedNodes == null || draggedNodes.Length < 1)
			{
				return;
			}

			foreach (File current in GetFileObjectsFromIDs(draggedNodes))
			{
				var transfer = _CloudClient.Download(current, current.ExportLinks != null, Path.GetDirectoryName(node.FormattedFolderPath), "");
				_TransferActionIDNode.Add(transfer.ActionID, node);
				NewTransfer(transfer, Path.GetDirectoryName(node.FormattedFolderPath), current.Name);
			}

			RefreshGoogleDriveData();
		}

		private void LogDisplayHandler(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopping the timer keeps ticks from overlapping while the queue drains; the finally
			// block restarts it even if an append throws.
			_LogDisplayTimer.Stop();

			try
			{
				while (_LogQueue.Count > 0)
				{
					var log = _LogQueue.Dequeue();

					Kernel.UIService.Invoke(() =>
					{
						// The text view is made editable only for the append and then locked
						// again, and each append scrolls to the end.
						txtLogs.Editable = true;
						txtLogs.TextStorage.Append(new NSAttributedString(log, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
						txtLogs.Editable = false;
						txtLogs.ScrollRangeToVisible(new NSRange(txtLogs.String.Length, 0));
					});
				}
			}
			finally
			{
				_LogDisplayTimer.Start();
			}
		}

		/// <summary>
		/// Delete and copy both need a non-empty selection that does not include the root.
		/// </summary>
		private bool CanDeleteRemote()
		{
			return SelectedNodes.Length != 0 && !SelectedNodes.Any(c => c.IsRoot);
		}

		private bool CanCopyRemote()
		{
			return SelectedNodes.Length != 0 && !SelectedNodes.Any(c => c.IsRoot);
		}

		private bool CanPasteToRemote()
		{
			// Paste is enabled for either remote items or local files on the pasteboard.
			return (RemoteFilesCanBePasted() || FileCanBePasted()) && SelectedNodes.Length != 0;
		}

		private bool CanMoveToRemote()
		{
			// Move needs remote items on the pasteboard, because only Drive items can be moved
			// within Drive.
			return RemoteFilesCanBePasted() && SelectedNodes.Length != 0;
		}

		#region Dispose
		/// <summary>
		/// Disposes each outlet that is still set and clears it, so a second call does nothing.
		/// </summary>
		private void DisposeOutlets()
		{
			//Clean local
			if (feLocalFileExplorer != null)
			{
				feLocalFileExplorer.Dispose();
				feLocalFileExplorer = null;
			}

			//Clean Remote
			if (ovRemote != null)
			{
				ovRemote.Dispose();
				ovRemote = null;
			}

			if (ovRemoteMenu != null)
			{
				ovRemoteMenu.Dispose();
				ovRemoteMenu = null;
			}

			if (pnlLogs != null)
			{
				pnlLogs.Dispose();
				pnlLogs = null;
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

			if (tcRemote != null)
			{
				tcRemote.Dispose();
				tcRemote = null;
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

		#region Delegate
		/// <summary>
		/// Drive item identity carried through the pasteboard. ParentID is kept so the item can be
		/// found again by listing its parent.
		/// </summary>
		private class DraggedNode
		{
			private static readonly NSString _IDKey = new NSString(nameof(ID));
			private static readonly NSString _NameKey = new NSString(nameof(Name));
			private static readonly NSString _ParentIDKey = new NSString(nameof(ParentID));
			private static readonly NSString _PathKey = new NSString(nameof(Path));

			public DraggedNode(string id, string parentID, string name, string path)
			{
				ID = id;
				ParentID = parentID;
				Name = name;
				Path = path;
			}

			/// <summary>
			/// A missing key or a non-string value leaves that property null; a null dictionary
			/// leaves all four null.
			/// </summary>
			public DraggedNode(NSDictionary dictionary)
			{
				if (dictionary == null)
				{
					return;
				}

				if (dictionary.ContainsKey(_IDKey) && dictionary[_IDKey] is NSString id)
				{
					ID = id.ToString();
				}

				if (dictionary.ContainsKey(_ParentIDKey) && dictionary[_ParentIDKey] is NSString parentID)
				{
					ParentID = parentID.ToString();
				}

				if (dictionary.ContainsKey(_NameKey) && dictionary[_NameKey] is NSString name)
				{
					Name = name.ToString();
				}

				if (dictionary.ContainsKey(_PathKey) && dictionary[_PathKey] is NSString path)
				{
					Path = path.ToString();
				}
			}

			public string ID { get; private set; }

			public string Name { get; private set; }

			public string ParentID { get; private set; }

			public string Path { get; private set; }

			public NSDictionary ToDictionary()
			{
				NSObject[] objects = { new NSString(ID), new NSString(ParentID), new NSString(Name), new NSString(Path) };
				NSObject[] keys = { _IDKey, _ParentIDKey, _NameKey, _PathKey };
				return NSDictionary.FromObjectsAndKeys(objects, keys);
			}
		}

		private class MainSplitViewDelegate : NSSplitViewDelegate
		{
			private readonly EmbeddedGoogleDriveViewController _View;
			public MainSplitViewDelegate(EmbeddedGoogleDriveViewController view)
			{
				_View = view;
			}

			/// <summary>
			/// The pane that contains svBottom keeps its size when the split view resizes, so the
			/// other pane takes up the change. Only direct subviews are checked.
			/// </summary>
			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				return !view.Subviews.Contains(_View.svBottom);
			}
		}

		private class GoogleDriveOutlineViewDataSource : NSOutlineViewDataSource
		{
			private readonly EmbeddedGoogleDriveViewController _View;

			public GoogleDriveOutlineViewDataSource(EmbeddedGoogleDriveViewController view)
			{
				_View = view;
			}

			/// <summary>
			/// Drops are allowed only onto non-leaf nodes. Remote items dropped here move and local
			/// files copy; the remote check comes first.
			/// </summary>
			public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
			{
				if (!(item is NSTreeNode node))
				{
					return NSDragOperation.None;
				}

				if (!(node.RepresentedObject is FtpNode remoteNode) || remoteNode.Leaf)
				{
					return NSDragOperation.None;
				}

				if (info.DraggingPasteboard.GetDataForType(_View.TransferActionDragType) != null)
				{
					return NSDragOperation.Move;
				}

				if (info.DraggingPasteboard.GetDataForType(_View.feLocalFileExplorer.DragUTI) != null)
				{
					return NSDragOperation.Copy;
				}

				return NSDragOperation.None;
			}
		}

		private class GoogleDriveOutlineViewDelegate : NSOutlineViewDelegate
		{
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var node = item as NSTreeNode;
				if (node == null)
				{
					return new NSView();
				}

				var remoteNode = node.RepresentedObject as GoogleDriveNode;
				if (remoteNode == null)
				{
					return new NSView();
				}

				// The Name column gets an editable cell whose editable state follows CanRename;
				// every other column gets a read-only name cell.
				if (tableColumn.Identifier == "Name")
				{
					NSTableCellView editCell = (NSTableCellView)outlineView.MakeView("EditNameCell", this);
					editCell.TextField.Delegate = new GoogleDriveTextFieldDelegate(remoteNode);
					editCell.TextField.Bind(new NSString("value"), remoteNode, nameof(GoogleDriveNode.Name), ObjectHelper.NSDictionaryEmpty);
					editCell.TextField.Bind(new NSString("editable"), remoteNode, nameof(GoogleDriveNode.CanRename), ObjectHelper.NSDictionaryEmpty);
					editCell.TextField.Bind(new NSString(nameof(GoogleDriveNode.CanRename)), remoteNode, nameof(GoogleDriveNode.CanRename), ObjectHelper.NSDictionaryEmpty);
					editCell.ImageView.Bind(new NSString("value"), remoteNode, nameof(GoogleDriveNode.Image), ObjectHelper.NSDictionaryEmpty);
					return editCell;
				}

				NSTableCellView noEditCell = (NSTableCellView)outlineView.MakeView("NoEditCell", this);
				noEditCell.TextField.Bind(new NSString("value"), remoteNode, nameof(GoogleDriveNode.Name), ObjectHelper.NSDictionaryEmpty);

				return noEditCell;
			}

			public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
			{
				if (!(item is NSTreeNode node))
				{
					return false;
				}

				if (!(node.RepresentedObject is GoogleDriveNode remoteNode))
				{
					return false;
				}

				// Children are loaded on first expansion only, then the flag is cleared.
				if (remoteNode.RefreshOnExpand)
				{
					remoteNode.RefreshChildren();
					remoteNode.RefreshOnExpand = false;
				}

				return true;
			}
		}

		class GoogleDriveTextFieldDelegate : NSTextFieldDelegate
		{
			private readonly GoogleDriveNode _Node;
			public GoogleDriveTextFieldDelegate(GoogleDriveNode node)
			{
				_Node = node;
			}

			public override void EditingEnded(NSNotification notification)
			{
				// Makes the cell read-only again after mnuRenameClick opened it for editing.
				_Node.CanRename = false;
			}
		}

		private class RemoteMenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedGoogleDriveViewController _ViewController;

			public RemoteMenuDelegate(EmbeddedGoogleDriveViewController controller)
			{
				_ViewController = controller;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				_ViewController.SelectionContainsRoot = _ViewController.SelectedNodes.Any(c => c.IsRoot);
				_ViewController.HasRemoteSelection = _ViewController.SelectedNodes.Length != 0;
				_ViewController.RemoteClickedRowIsDirectory = _ViewController.ClickedNode != null && !_ViewController.ClickedNode.Leaf;
				_ViewController.CanMoveRemote = _ViewController.RemoteFilesCanBePasted();
				// Depends on CanMoveRemote being set on the line before it, so these two lines
				// must stay in this order.
				_ViewController.CanPasteRemote = _ViewController.CanMoveRemote || _ViewController.FileCanBePasted();
			}
		}
		#endregion
        #endregion
    }
}
