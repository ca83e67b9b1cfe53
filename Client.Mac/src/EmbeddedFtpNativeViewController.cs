/*
 * Drives a two-pane file transfer view on macOS: a local file explorer beside a remote outline
 * tree fed by an asynchronous protocol client. User actions such as double-click, drag and drop,
 * the context menu and copy/paste shortcuts become client commands that return a command id. Each
 * id is stored with a ProtocolsCommandDetails record naming the node it concerns and what to do
 * next. When the client raises Completed, ComCompleted looks up each finished id and updates the
 * tree or the transfer list, or starts a follow-up command. Client log lines pass through a
 * concurrent queue that a 100 ms timer drains into the logs view on the UI thread.
 */
namespace Daldevel.RemoteDesktopManager
{
	using Daldevel.Protocols;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Timers;
	using System.Windows.Forms;
	using Foundation;
	using System.Threading;
	using System.IO;
	using AppKit;
	using CoreGraphics;
	using Core;
	using System.Security.Cryptography.X509Certificates;
	using CoreAnimation;
	using Utils;
	using Client;
	
	/// <summary>
	/// Registered under its own name so the nib can instantiate it. The remote tree is filled only
	/// after the client's Connected event sets RemoteCurrentPath.
	/// </summary>
	[Register(nameof(EmbeddedFtpNativeViewController))]
	public class EmbeddedFtpNativeViewController : BaseEmbeddedViewController
	{
		#region Constant

		/// <summary>
		/// Unique per controller instance and appended to both pasteboard types below. Drags and
		/// clipboard entries written by one controller therefore match only that same controller's
		/// types, and a second open session does not read them.
		/// </summary>
		private readonly string remoteDraggedItemName = Guid.NewGuid().ToString();
		/// <summary>
		/// Prefix for the pasteboard type used when dragging rows out of the remote tree (see
		/// RemoteDragUTI).
		/// </summary>
		private static readonly string remoteInternalDragUTI = "com.daldevel.rdm.remote_drag.filelist";
		/// <summary>
		/// Prefix for the pasteboard type used by Copy_Click and read back by Paste, Move and the
		/// local explorer's paste (see DirectoryDragUTI).
		/// </summary>
		private static readonly string remoteFtpInternalDragUTI = "com.daldevel.rdm.remote_ftp_drag.filelist";

		#endregion

		#region Private Fields

		/// <summary>
		/// Filled from client callbacks on any thread by OnLog, ComCompleted and
		/// DisconnectFtpHelper. It is drained only by LogDisplay, which appends to txtLogs on the
		/// UI thread.
		/// </summary>
		private System.Collections.Concurrent.ConcurrentQueue<string> logsQueue = new System.Collections.Concurrent.ConcurrentQueue<string>();
		/// <summary>
		/// Polls logsQueue every 100 ms. Initialize subscribes and starts it, and Disconnecting
		/// stops and unsubscribes it.
		/// </summary>
		private System.Timers.Timer tmrLogs = new System.Timers.Timer(100);

		private readonly NSImage imgFolder = NSImage.ImageNamed(NSImageName.Folder);

		/// <summary>
		/// Root folder of the session, always starting with "/": the WebDAV home directory or "/"
		/// otherwise. Set once by ConnectHelper and used as the upper bound for the parent button,
		/// the path popup and IsRemoteRoot.
		/// </summary>
		private string connectionString;

		/// <summary>
		/// The protocol client every remote command goes through. Its events are subscribed in
		/// AwakeFromNib.
		/// </summary>
		private readonly IDaldevelProtocolsClient ftp;

		private readonly string localPath;

		private readonly string logPath;

		private readonly bool isLogEnabled;

		private readonly bool showLogsArea;

		private bool _clickedRowIsDirectory;

		private bool _isRemoteRoot;

		/// <summary>
		/// Backing list for the path popup. It holds the ancestors of the current remote folder,
		/// nearest first, ending at the connection root.
		/// </summary>
		private string[] _availableRemotePaths = new string[0];

		/// <summary>
		/// Top node of the remote tree. ComCompleted replaces it each time an init listing
		/// finishes.
		/// </summary>
		private FtpNode _rootNode;

		/// <summary>
		/// Always holds a leading "/" once set, because the RemoteCurrentPath setter adds one.
		/// </summary>
		private string _remoteCurrentPath;

		/// <summary>
		/// Links each pending command id to what to do when it finishes. Entries are added when a
		/// command is issued and removed in ComCompleted. A duplicate id is never overwritten, so
		/// the first registration wins.
		/// </summary>
		private Dictionary<IntPtr, ProtocolsCommandDetails> dicProtocolsCommandDetailsByCmdId = new Dictionary<IntPtr, ProtocolsCommandDetails>();

		/// <summary>
		/// Set by Disconnecting before the client disconnects, so DisconnectFtpHelper can tell a
		/// user-initiated close from a dropped connection and show no error for the former.
		/// </summary>
		private bool isFtpDisconnected = false;

		/// <summary>
		/// Guards ConnectHelper so the start folder is computed and listed only on the first
		/// Connected event.
		/// </summary>
		private bool isFtpTabChanged = false;

		private string DirectoryFtp = null;
		#endregion

		#region IBOutlet

		[Outlet]
		private FileExplorerView feLocalFileExplorer { get; set; }

		[Outlet]
		private Client.Controls.RDMOutlineView ovRemote { get; set; }

		[Outlet]
		private AppKit.NSMenu ovRemoteMenu { get; set; }

		[Outlet]
		private AppKit.NSView pnlLogs { get; set; }

		[Outlet]
		private AppKit.NSSplitView svBottom { get; set; }

		[Outlet]
		private AppKit.NSSplitView svMain { get; set; }

		[Outlet]
		private AppKit.NSTreeController tcRemote { get; set; }

		[Outlet]
		private Client.TransferView trTransfers { get; set; }

		[Outlet]
		private AppKit.NSTextView txtLogs { get; set; }
		#endregion

		#region Export

		/// <summary>
		/// Key-value observed so the nib's path popup updates. Each assignment is wrapped in
		/// Will/DidChangeValue with the exported key.
		/// </summary>
		[Export("availableRemotePaths")]
		private string[] AvailableRemotePaths
		{
			get => _availableRemotePaths;
			set
			{
				WillChangeValue("availableRemotePaths");
				_availableRemotePaths = value;
				DidChangeValue("availableRemotePaths");
			}
		}

		/// <summary>
		/// Tree node under the last clicked row. It is null when no row was clicked or the row
		/// holds no FtpNode. OvRemote_DoubleClick uses it.
		/// </summary>
		private FtpNode clickedNode
		{
			get
			{
				if (ovRemote.ClickedRow < 0) return null;
				AppKit.NSTreeNode node = ovRemote.ItemAtRow(ovRemote.ClickedRow) as AppKit.NSTreeNode;
				if (node == null) return null;
				return node.RepresentedObject as FtpNode;
			}
		}

		/// <summary>
		/// Key-value observed flag for bindings in the nib. It is not assigned anywhere in this
		/// controller.
		/// </summary>
		[Export("clickedRowIsDirectory")]
		private bool ClickedRowIsDirectory
		{
			get => _clickedRowIsDirectory;
			set
			{
				WillChangeValue("clickedRowIsDirectory");
				_clickedRowIsDirectory = value;
				DidChangeValue("clickedRowIsDirectory");
			}
		}

		/// <summary>
		/// Pasteboard type for rows dragged out of the remote tree. Both drop targets check it: the
		/// remote tree moves the items, and the local explorer downloads them.
		/// </summary>
		private string RemoteDragUTI
		{
			get => $"{remoteInternalDragUTI}.{remoteDraggedItemName}"; 
		}

		/// <summary>
		/// Pasteboard type for remote paths put on the general pasteboard by Copy_Click. Paste,
		/// Move and the local explorer's paste read it.
		/// </summary>
		private string DirectoryDragUTI
		{
			get => $"{remoteFtpInternalDragUTI}.{remoteDraggedItemName}"; 
		}

		/// <summary>
		/// Bound to the remote "go to parent" button. It moves up one folder but never above
		/// connectionString.
		/// </summary>
		[Action("butGoToRemoteParentClick:")]
		private void OnGotoLocalParentClick(NSObject sender)
		{
			// Both paths get a trailing "/" so the equality and Contains checks compare like with
			// like. Example: root "/" and current "/a/b" become "/" and "/a/b/".
			string currentPath = connectionString.EndsWith("/") ? connectionString : connectionString + "/";
			string stringRemote = Daldevel.Utils.StringUtils.NullToEmpty(RemoteCurrentPath).EndsWith("/") ? RemoteCurrentPath : Daldevel.Utils.StringUtils.NullToEmpty(RemoteCurrentPath) + "/";

			// At the root, or outside it, there is nowhere to go.
			if (stringRemote == currentPath || !stringRemote.Contains(currentPath))
			{
				return;
			}

			// With a trailing slash, GetParent only strips the slash: "/a/b/" gives "/a/b", and
			// its Parent "/a" is one level up. Setting the path then lists that folder.
			var parentPath = Directory.GetParent(stringRemote).Parent.FullName;
			RemoteCurrentPath = parentPath;
		}

		#endregion

		#region Binding

		/// <summary>
		/// Items a menu or shortcut acts on. With several rows selected, or no valid clicked row,
		/// it returns the tree controller's selection. Otherwise it returns only the clicked row,
		/// so a right-click targets that row even when a different single row is selected. It is
		/// empty, never null, when nothing applies.
		/// </summary>
		FtpNode[] SelectedRemoteNodes
		{
			get
			{
				FtpNode[] nodes = new FtpNode[0];
				if (tcRemote.SelectedNodes != null)
				{
					// Without a selection from the tree controller and without a valid clicked
					// row, this falls through to the empty array.
					if (tcRemote.SelectedNodes.Length > 1 || !ClickedRowIsValid)
					{
						return tcRemote.SelectedNodes.Select(m => m.RepresentedObject as FtpNode).ToArray();
					}
				}
				
				if (ClickedRowIsValid) 
				{
					var node = ClickedRemoteNode;
					if (node != null)
					{
						nodes = new FtpNode[] { node };
					}
				}
				
				return nodes;
			}
		}

		/// <summary>
		/// True only when ClickedRow lies in 0..RowCount-1. ClickedRow is -1 when no row was
		/// clicked.
		/// </summary>
		bool ClickedRowIsValid
		{
			get
			{
				if (ovRemote.ClickedRow <= -1)
				{
					return false;
				}
				return ovRemote.ClickedRow < ovRemote.RowCount;
			}
		}

		/// <summary>
		/// Key-value observed flag for the nib's bindings. The RemoteCurrentPath setter recomputes
		/// it on every path change.
		/// </summary>
		[Export("isRemoteRoot")]
		private bool IsRemoteRoot
		{
			get => _isRemoteRoot;
			set
			{
				WillChangeValue("isRemoteRoot");
				_isRemoteRoot = value;
				DidChangeValue("isRemoteRoot");
			}
		}

		/// <summary>
		/// Same lookup as clickedNode, but it also checks the row against RowCount.
		/// </summary>
		FtpNode ClickedRemoteNode
		{
			get
			{
				var row = ovRemote.ClickedRow;
				if (row > -1 && row < ovRemote.RowCount)
				{
					if (ovRemote.ItemAtRow(row) is AppKit.NSTreeNode item)
					{
						return item.RepresentedObject as FtpNode;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Key-value observed current remote folder. Setting it is what triggers a listing, so
		/// navigation, double-click, the parent button and ConnectHelper all go through this
		/// setter.
		/// </summary>
		[Export("remoteCurrentPath")]
		private string RemoteCurrentPath
		{
			get => _remoteCurrentPath;
			set
			{
				// Assigning the same value does nothing, which avoids relisting the current
				// folder.
				if (value != _remoteCurrentPath)
				{
					WillChangeValue("remoteCurrentPath");
					var tmpValue = Daldevel.Utils.StringUtils.NullToEmpty(value);
					// Example: "docs" is stored as "/docs"; null becomes "/".
					_remoteCurrentPath = tmpValue.StartsWith("/", StringComparison.InvariantCulture) ? tmpValue : "/" + tmpValue;
					
					DidChangeValue("remoteCurrentPath");

					// A listing is requested unless the tree's root already shows this path. The
					// tree itself changes later, when ComCompleted handles the listing.
					if (_rootNode == null || _remoteCurrentPath != _rootNode.Path)
					{
						FtpInit(_remoteCurrentPath);
					}

					var tmpPath = Daldevel.Utils.StringUtils.NullToEmpty(connectionString);
					var connectStr = tmpPath.EndsWith("/", StringComparison.InvariantCulture) ? tmpPath : tmpPath + "/";
					// The trailing slash on both sides makes "/a" versus "/ab" style paths compare
					// as folders, for example "/a/" against "/".
					var tmpRemoteCurrentPath = Daldevel.Utils.StringUtils.NullToEmpty(RemoteCurrentPath);
					var tmpRemotePath = tmpRemoteCurrentPath.EndsWith("/", StringComparison.InvariantCulture) ? tmpRemoteCurrentPath : tmpRemoteCurrentPath + "/";
					// True when the current folder is inside the connection root but not the root
					// itself. Example: root "/" and current "/a" give true; current "/" gives
					// false.
					IsRemoteRoot = tmpRemotePath != connectStr && tmpRemotePath.Contains(connectStr);
					
					AvailableRemotePaths = GetPathTree(tmpRemotePath);
				}
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor used when the view is loaded from a nib by handle. It sets none of the
		/// readonly client or path fields.
		/// </summary>
		public EmbeddedFtpNativeViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The connectors' form: the client the view drives, the local folder it shows, whether the
		/// logs area is shown, and whether (and where) the log is also written to a file. The view
		/// (EmbeddedFtpNativeView) loads on first use, after these are set, as AwakeFromNib uses them.
		/// </summary>
		public EmbeddedFtpNativeViewController(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult connectionResult, IDaldevelProtocolsClient ftp, string localPath, bool showLogsArea, bool isLogEnabled, string logPath)
			: base(nameof(EmbeddedFtpNativeView))
		{
			this.ftp = ftp;
			this.localPath = localPath;
			this.showLogsArea = showLogsArea;
			this.isLogEnabled = isLogEnabled;
			this.logPath = logPath;
			EmbeddedContainingWindow = (AppUIEditorTabControllerItem)connectionResult?.EmbeddedContainingWindow;
			EmbeddedContainer = connectionResult?.EmbeddedContainer as IFormConnectionContainer;
			ConnectionResult = connectionResult;
			Connection = connectionResult?.Connection;
		}

		#endregion

		#region Convenience Init

		/// <summary>
		/// Releases each outlet and clears its reference. Each step is null-checked, so calling
		/// this more than once is harmless.
		/// </summary>
		private void DisposeOutlet()
		{
			if (feLocalFileExplorer != null)
			{
				feLocalFileExplorer.Dispose();
				feLocalFileExplorer = null;
			}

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

			if(pnlLogs != null)
			{
				pnlLogs.Dispose();
				pnlLogs = null;
			}
			
			if (svBottom != null)
			{
				svBottom.Dispose();
				svBottom = null;
			}

			if(svMain != null)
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

		/// <summary>
		/// Runs once the nib's outlets are connected, so all wiring to the outlets and to the
		/// client happens here. Client events raised before this point have no handlers in this
		/// controller.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			ovRemote.Delegate = new OutlineViewDelegate();
			ovRemote.DataSource = new OutlineViewDataSource(this);
			// The remote tree accepts drags from the local explorer (uploads) and from itself
			// (moves).
			ovRemote.RegisterForDraggedTypes(new string[] { feLocalFileExplorer.DragUTI, RemoteDragUTI });
			ovRemote.DoubleClick += OvRemote_DoubleClick;
			ovRemoteMenu.Delegate = new MenuDelegate(this);
			// Keyboard shortcuts handled by the outline view use the same handlers and enable
			// checks as the context menu.
			ovRemote.SetDeleteAction(DeleteTransferItem_Click, () => CanDeleteTransferItem());
			ovRemote.SetCopyAction(Copy_Click, () => CanCopy());
			ovRemote.SetPasteAction(Paste_Click, () => CanPaste());
			ovRemote.SetMoveAction(Move_Click, () => CanMove());
			// Lets the local explorer accept rows dragged from the remote tree, which are
			// downloaded by FeLocalFileExplorer_OnDragDrop.
			feLocalFileExplorer.RegisterForMoreDragTypes(new string[] { RemoteDragUTI });
			feLocalFileExplorer.CanPasteFromOutside += FeLocalFileExplorer_CanPasteFromOutside;
			feLocalFileExplorer.PasteFromOutside += FeLocalFileExplorer_PasteFromOutside;
			feLocalFileExplorer.OnDragDrop += FeLocalFileExplorer_OnDragDrop;
			feLocalFileExplorer.OnValidateDrop += FeLocalFileExplorer_OnValidateDrop;
			trTransfers.OnAbort += TrTransfers_OnAbort;

			svMain.Delegate = new SvMainDelegate(this);

			if (!showLogsArea)
			{
				// When logs are hidden, the panel leaves the view hierarchy, but LogDisplay still
				// appends to txtLogs.
				pnlLogs.RemoveFromSuperview();
			}

			ftp.Connected += OpenFtpHelper;
			ftp.Completed += ComCompleted;
			ftp.FileExist += OnExists;
			ftp.Log += OnLog;
			ftp.Progress += ETACalculatorHelper;
			ftp.Disconnected += DisconnectFtpHelper;
			ftp.Interactive += OnInteractive;
			ftp.SshServerAuthentication += OnSshServerAuthentication;
			ftp.SslCertificateVerify += OnSslCertificateVerify;
			// Shows the local folder given to the constructor in the left pane.
			feLocalFileExplorer.SetPath(localPath, true);
		}

		public override bool Connect()
		{
			// Only CompletionCode.Success counts as connected.
			return ftp.Connect() == CompletionCode.Success;
		}

		/// <summary>
		/// Order matters: stop log polling, mark the disconnect as user-initiated, abort queued
		/// commands, then disconnect. The flag must be set before Disconnect so DisconnectFtpHelper
		/// does not report an error.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();

			tmrLogs.Stop();
			// A new delegate for the same method and target compares equal, so this removes the
			// handler added in Initialize.
			tmrLogs.Elapsed -= new ElapsedEventHandler(LogDisplay);
			isFtpDisconnected = true;
			ftp.AbortAll();
			ftp.Disconnect();
		}

		#region IDaldevelProtocolsClient

		/// <summary>
		/// Called by the client when a target file exists. The dialog runs through UIService.Invoke
		/// and dr is read afterwards, so the answer depends on Invoke completing before it returns.
		/// </summary>
		public FileExistsResponse OnExists(object sender, string message)
		{
			DialogResult dr = DialogResult.Cancel;

			Kernel.UIService.Invoke(() =>
			{
				dr = Kernel.UIService.ShowConfirmationMessageWithButtonYesAll(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwiteIt);
			});

			// Maps the dialog result: OK overwrites all, Cancel overwrites this one file, None
			// aborts, and any other result overwrites this file.
			if (dr == DialogResult.OK) return FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL;

			if (dr == DialogResult.Cancel) return FileExistsResponse.FILE_EXISTS_OVERWRITE;

			if (dr == DialogResult.None) return FileExistsResponse.FILE_EXISTS_ABORT;
			
			return FileExistsResponse.FILE_EXISTS_OVERWRITE;
		}

		/// <summary>
		/// Every line gets a trailing newline before it is queued, because LogDisplay appends the
		/// text as is.
		/// </summary>
		public void OnLog(object sender, LogType type, string message)
		{
			var line = message.EndsWith("\n", StringComparison.InvariantCulture) ? message : message + "\n";
			logsQueue.Enqueue(line);

			if (isLogEnabled)
			{
				if (!string.IsNullOrEmpty(logPath))
				{
					// The file copy adds a date and time prefix: "date time | line".
					var message2 = string.Format("{0} {1} | {2}\n", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), line);
					LogManager.LogToFile(logPath, message2);
				}
			}
		}

		#endregion

		/// <summary>
		/// Terminate runs only when the base class agrees to release. Otherwise the controller
		/// stays as it is and false is returned.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			Terminate();
			return true;
		}

		/// <summary>
		/// Starts log polling together with the base initialisation. Disconnecting undoes both
		/// steps.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			tmrLogs.Elapsed += new ElapsedEventHandler(LogDisplay);
			tmrLogs.Start();
		}
		
		#endregion

		#region Private Members

		/// <summary>
		/// Adds a row to the transfer view keyed by the command id, so ETACalculatorHelper and
		/// ComCompleted can later find it by that id. Multiple sources are joined with newlines.
		/// </summary>
		private void SaveProtocolsCommandDetails(IntPtr cmdId, ProtocolsCommandDetails pcd)
		{
			string source = string.Empty;
			string target = string.Empty;

			// For downloads the Target and joined Sources values are swapped before being passed
			// to AddTransfer together with the direction flag.
			if (pcd.Download)
			{
				source = pcd.Target;
				target = string.Join("\n", pcd.Sources);
			}
			else
			{
				source = string.Join("\n", pcd.Sources);
				target = pcd.Target;
			}

			trTransfers.AddTransfer(cmdId, source, target, pcd.Download);
		}

		/// <summary>
		/// True when the local explorer's own copy type is on the general pasteboard, meaning local
		/// files that can be uploaded.
		/// </summary>
		private bool ClipboardContainsSomethingToPaste()
		{
			return AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null;
		}

		/// <summary>
		/// True when remote paths copied by Copy_Click are on the general pasteboard.
		/// </summary>
		private bool ClipboardContainsRemoteItems()
		{
			return AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(DirectoryDragUTI) != null;
		}

		/// <summary>
		/// Makes node the only top-level item of the tree controller, loads its children, then
		/// expands it. Content is cleared first so the previous root and its subtree disappear.
		/// </summary>
		private void ReloadFolder(FtpNode node)
		{
			Kernel.UIService.Invoke(() =>
			{
				tcRemote.Content = ObjectHelper.NSNil;
				tcRemote.InsertObject(node, NSIndexPath.FromIndex(0));
			});

			// Runs outside the UI invokes, between inserting the root and expanding row 0.
			node.RefreshChildren();

			Kernel.UIService.Invoke(() =>
			{
				ovRemote.ExpandItem(ovRemote.ItemAtRow(0));
			});
		}

		/// <summary>
		/// Server-side copy of remote paths into node's folder. It does nothing when the client
		/// lacks the remote-copy interface. On completion, the Copy case in ComCompleted refreshes
		/// node.
		/// </summary>
		private void ClipboardPaste(FtpNode node, string[] paths = null)
		{
			if (node == null) return;
			var remoteCopy = ftp as IDaldevelProtocolsRemoteCopyClient;
			if (remoteCopy == null) return;

			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(DirectoryDragUTI);
			}

			if (paths == null || paths.Length == 0) return;

			// Conflicts are detected by the client, which can raise FileExist (OnExists) to ask
			// how to proceed.
			var id = remoteCopy.Copy(paths, node.FormattedFolderPath, TransferMode.TRANSFER_MODE_DETECT_CONFLICTS);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.list, node.Path, paths, false));
				}
			}
		}

		/// <summary>
		/// Creates a folder in the local file system through FileHelper. It returns its id, or null
		/// when creation was cancelled or failed, in which case nothing is refreshed.
		/// </summary>
		private string CreateFolder(PathNode parent)
		{
			string id = FileHelper.CreateNewFolder(parent.Path, this.View.Window.ToIWindow());

			if (id == null)
				return null;

			parent.RefreshChildren();
			return id;
		}

		/// <summary>
		/// Creating a remote folder starts with a listing of node. ComCompleted then picks a free
		/// untitled name from that fresh listing and issues NewDir (NextCommand createFolder).
		/// </summary>
		private void CreateFolder(FtpNode node)
		{
			IntPtr id = ftp.List(node.Path);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.createFolder, null, null, false));
				}
			}
		}
		
		private void Delete(FtpNode[] ftpNodes)
		{
			// The root node is filtered out of the paths sent to the server. The details still
			// keep every node so their parents can be refreshed.
			var paths = ftpNodes.Where(x => !x.IsRoot).Select(x => x.FormattedFolderPath).ToArray();

			var id = ftp.Delete(paths);
			
			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(ftpNodes, ProtocolsCommandDetails.CommandType.list, null, null, false));
				}
			}
		}

		/// <summary>
		/// Server-side move of remote paths into node's folder. Paths come from the argument for
		/// drags, or from the copied remote paths on the pasteboard for the menu. ComCompleted
		/// refreshes the destination and each source's parent.
		/// </summary>
		private void Move(FtpNode node, string[] paths = null)
		{
			if (node == null) return;
			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(DirectoryDragUTI);
			}
			if (paths == null || paths.Length == 0) return;

			var id = ftp.Move(paths, node.FormattedFolderPath, TransferMode.TRANSFER_MODE_DETECT_CONFLICTS);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.list, node.Path, paths, false));
				}
			}
		}

		/// <summary>
		/// Transfers remote paths into the local folder node through the client's Download command.
		/// A row is added to the transfer view so progress and completion show there.
		/// </summary>
		private void UploadWithPaths(PathNode node, string[] paths = null)
		{
			if (node == null) return;
			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(DirectoryDragUTI);
			}
			if (paths == null || paths.Length == 0) return;

			var id = ftp.Download(paths, node.FormattedFolderPath, TransferMode.TRANSFER_MODE_DETECT_CONFLICTS);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					// Download is true here, so ComCompleted's Download case completes the
					// transfer row and refreshes LocalNode.
					ProtocolsCommandDetails pcd = new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.list, node.Path, paths, true);
					dicProtocolsCommandDetailsByCmdId.Add(id, pcd);

					SaveProtocolsCommandDetails(id, pcd);
				}
			}
		}

		#region DataSource Methods
		private bool FeLocalFileExplorer_CanPasteFromOutside() => ClipboardContainsRemoteItems();

		/// <summary>
		/// Drop of remote tree rows onto a local folder. The pasteboard holds an archived array of
		/// remote paths written by OutlineViewwriteItemstoPasteboard.
		/// </summary>
		private bool FeLocalFileExplorer_OnDragDrop(NSDraggingInfo sender, PathNode node)
		{
			if (sender == null || sender.DraggingPasteboard == null)
				return false;

			// Only this controller's own drag type is read, so drags from another session's tree
			// are ignored.
			NSData data = sender.DraggingPasteboard.GetDataForType(RemoteDragUTI);
			if (data == null)
				return false;

			var pathArray = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
			if (pathArray == null)
				return false;

			var paths = pathArray.ToManagedArray<NSString>().Select(x => x.ToString()).ToArray();
			UploadWithPaths(node, paths);
			return true;
		}

		private void FeLocalFileExplorer_PasteFromOutside(PathNode node)
		{
			if (AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(DirectoryDragUTI) != null)
				UploadWithPaths(node);
		}

		/// <summary>
		/// Local drops are allowed only for remote rows, and always as a copy.
		/// </summary>
		private NSDragOperation FeLocalFileExplorer_OnValidateDrop(NSDraggingInfo sender)
		{
			if (sender.DraggingPasteboard.GetDataForType(RemoteDragUTI) != null)
			{
				return NSDragOperation.Copy;
			}
			return NSDragOperation.None;
		}
		#endregion

		#region Remote Helpers

		/// <summary>
		/// Builds the path popup entries for path: every ancestor below the connection root,
		/// nearest first, then the root itself. The current folder is not included. Example with
		/// root "/": "/a/b" gives ["/a", "/"].
		/// </summary>
		string[] GetPathTree(string path)
		{
			// Adds a trailing "/" so that GetParent below strips only that slash.
			path = Daldevel.Utils.StringUtils.NullToEmpty(path).EndsWith("/", StringComparison.InvariantCulture) ? path : Daldevel.Utils.StringUtils.NullToEmpty(path) + "/";
			var tmpPath = Daldevel.Utils.StringUtils.NullToEmpty(connectionString).TrimEnd('/');
			// The root is compared without its trailing "/" but with a leading one. Example: ""
			// becomes "/" and "/dav/" becomes "/dav".
			string connectStr = tmpPath.StartsWith("/", StringComparison.InvariantCulture) ? tmpPath : "/" + tmpPath;
			if (path == connectStr || !path.Contains(connectStr))
			{
				return new string[0];
			}
			// "/a/b/" gives "/a/b", whose Parent "/a" is the first entry. A top-level path has no
			// grandparent, so the result is empty.
			var parentDirectory = Directory.GetParent(path);
			if (parentDirectory == null || parentDirectory.Parent == null)
			{
				return new string[0];
			}
			var parentPath = parentDirectory.Parent.FullName;
			List<string> paths = new List<string>();
			// Climbs one level at a time until the root is reached or the path leaves it.
			while (parentPath != connectStr && parentPath.Contains(connectStr))
			{
				paths.Add(parentPath);
				parentPath = Directory.GetParent(parentPath).FullName;
			}
			paths.Add(connectStr);

			return paths.ToArray();
		}

		/// <summary>
		/// Finds the loaded tree node for a remote path. It walks up from path to the root path,
		/// then back down through loaded children. It returns null when the path is not under the
		/// root or a level is not loaded.
		/// </summary>
		FtpNode GetNodeByPath(string path)
		{
			if (_rootNode == null) return null;
			// Example with root "/home" and path "/home/a/b": the pushes are "/home/a/b",
			// "/home/a", "/home". The pops then go root, child "/home/a", grandchild "/home/a/b".
			var fileComponents = new Stack<string>();
			while (!string.IsNullOrEmpty(path))
			{
				fileComponents.Push(path);
				if (path == _rootNode.Path)
					path = null;
				else
				{
					var parent = Path.GetDirectoryName(path);
					// Running out of parents means path is not under the root.
					if (parent == null) return null;
					path = parent;
				}
			}

			FtpNode node = null;
			while (fileComponents.Count > 0)
			{
				var fileComponent = fileComponents.Pop();
				if (fileComponent == _rootNode.Path)
				{
					node = _rootNode;
				}
				else
				{
					var children = node.Children.ToManagedArray<FtpNode>();
					if (children == null)
					{
						node = null;
						break;
					}
					node = children.FirstOrDefault(x => x.Path == fileComponent);
				}

				if (node == null) break;
			}
			return node;
		}

		/// <summary>
		/// Linear scan of the currently visible rows. It returns -1 when no visible row has this
		/// exact path, for example inside a collapsed folder.
		/// </summary>
		int GetNodeRowByPath(string path)
		{
			for (int i = 0; i < ovRemote.RowCount; i++)
			{
				var item = ovRemote.ItemAtRow(i) as NSTreeNode;
				var node = item == null ? null : item.RepresentedObject as FtpNode;
				if (node != null)
				{
					if (string.Equals(node.Path, path)) return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Advances row past the visible descendants of ftpNode, recursing into expanded children.
		/// It stops at once when the item at the current row is collapsed.
		/// </summary>
		void RecursiveCalculRow(FtpNode ftpNode, ref int row)
		{
			if (!ovRemote.IsItemExpanded(ovRemote.ItemAtRow(row)))
				return;

			foreach (var child in ftpNode.Children.ToManagedArray<FtpNode>())
			{
				++row;
				RecursiveCalculRow(child, ref row);
			}
		}

		/// <summary>
		/// Requests a listing of currentPath with a trailing "/". When it completes, ComCompleted's
		/// List branch turns a listing tagged init into the new root node.
		/// </summary>
		void FtpInit(string currentPath)
		{
			currentPath = Daldevel.Utils.StringUtils.NullToEmpty(currentPath);
			currentPath = currentPath.EndsWith("/", StringComparison.InvariantCulture) ? currentPath : currentPath + "/";

			var id = ftp.List(currentPath);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(currentPath));
				}
			}
		}
		#endregion

		#region Debug Windows Helpers
		/// <summary>
		/// Timer callback. The timer is stopped while the queue drains so ticks cannot overlap, and
		/// it is restarted in finally even if an append throws. Each line is appended and scrolled
		/// into view on the UI thread.
		/// </summary>
		private void LogDisplay(object sender, ElapsedEventArgs e)
		{
			tmrLogs.Stop();
			try
			{
				while (logsQueue.TryDequeue(out var message))
				{
					Kernel.UIService.Invoke(() =>
					{
						// The text view is made editable only for the append and locked again
						// after it.
						txtLogs.Editable = true;
						(txtLogs.TextStorage as NSMutableAttributedString).Append(new NSAttributedString(message, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
						txtLogs.Editable = false;
						txtLogs.ScrollRangeToVisible(new NSRange(txtLogs.String.Length, 0));
					});
				}
			}
			finally
			{
				tmrLogs.Start();
			}
		}

		#endregion

		#region Managed Delegates Events

		/// <summary>
		/// Keeps the pane that contains svBottom at its size when the main split view resizes. Only
		/// the other panes absorb the change.
		/// </summary>
		class SvMainDelegate : NSSplitViewDelegate
		{
			private readonly EmbeddedFtpNativeViewController parent;
			public SvMainDelegate(EmbeddedFtpNativeViewController parent)
			{
				this.parent = parent;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				return !view.Subviews.Contains(parent.svBottom);
			}
		}

		/// <summary>
		/// Drag and drop for the remote tree. Drops are accepted only on folder nodes. Rows from
		/// this tree are moved, and files from the local explorer are uploaded.
		/// </summary>
		class OutlineViewDataSource : NSOutlineViewDataSource
		{
			private readonly EmbeddedFtpNativeViewController parent;

			public OutlineViewDataSource(EmbeddedFtpNativeViewController parent)
			{
				this.parent = parent;
			}

			public override bool AcceptDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
			{
				NSTreeNode child = item as NSTreeNode;
				if (child == null)
				{
					return false;
				}

				var node = child.RepresentedObject as FtpNode;
				if (node == null || node.Leaf)
					return false;

				// This controller's own remote drag type is checked first, so a drag carrying both
				// types is treated as a move.
				NSData data = info.DraggingPasteboard.GetDataForType(parent.RemoteDragUTI);
				if (data != null)
				{
					NSArray array = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
					if (array == null)
						return false;

					var paths = array.ToManagedArray<NSString>().Select(x => x.ToString()).ToArray();
					parent.Move(node, paths);
					return true;
				}
				else
				{
					data = info.DraggingPasteboard.GetDataForType(parent.feLocalFileExplorer.DragUTI);

					if (data != null)
					{
						NSArray array = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;
						if (array == null)
							return false;

						var paths = array.ToManagedArray<NSString>().Select(x => x.ToString()).ToArray();
						parent.LocalPaste(node, paths);
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Writes the dragged rows' remote paths as an archived NSArray under RemoteDragUTI.
			/// Dragging the root is refused.
			/// </summary>
			public override bool OutlineViewwriteItemstoPasteboard(NSOutlineView outlineView, NSArray items, NSPasteboard pboard)
			{
				var nodes = items.ToManagedArray<NSTreeNode>();

				if (nodes == null)
					return false;

				var ftpNodes = nodes.Select(x => x.RepresentedObject as FtpNode).Where(c => c != null);

				if (ftpNodes.Any(c => c.IsRoot))
					return false;

				var nodePathList = nodes.Where(n => n.RepresentedObject is FtpNode).Select(n => n.RepresentedObject as FtpNode).Select(n => n.FormattedFolderPath).ToArray();
				NSData data = NSKeyedArchiver.ArchivedDataWithRootObject(NSArray.FromObjects(nodePathList));
				var result = pboard.SetDataForType(data, parent.RemoteDragUTI);
				return true;
			}

			/// <summary>
			/// Must stay consistent with AcceptDrop: Move for this tree's rows, Copy for local
			/// files, None for files and the empty area.
			/// </summary>
			public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
			{
				NSTreeNode child = item as NSTreeNode;
				if (child == null)
				{
					return NSDragOperation.None;
				}

				var node = child.RepresentedObject as FtpNode;
				if (node == null || node.Leaf)
					return NSDragOperation.None;

				NSData data = info.DraggingPasteboard.GetDataForType(parent.RemoteDragUTI);

				if (data != null)
				{
					return NSDragOperation.Move;
				}
				else
				{
					data = info.DraggingPasteboard.GetDataForType(parent.feLocalFileExplorer.DragUTI);

					if (data != null)
					{
						return NSDragOperation.Copy;
					}
				}

				return NSDragOperation.None;
			}
		}

		/// <summary>
		/// Builds cell views bound to FtpNode properties: the name column binds to Name, CanRename
		/// and Icon; the size column to DisplayableSize; any other column to LastModified.
		/// </summary>
		class OutlineViewDelegate : NSOutlineViewDelegate
		{
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				NSTreeNode child = item as NSTreeNode;

				if (child == null)
				{
					return new NSView();
				}

				var node = child.RepresentedObject as FtpNode;

				if (node == null)
				{
					return new NSView();
				}
				
				if (tableColumn.Identifier == @"FilenameColumn")
				{
					var nsView = (NSTableCellView)outlineView.MakeView("FilenameCellView", this);
					// A new delegate per cell, holding the node, so ending an edit turns renaming
					// off again for that node.
					nsView.TextField.Delegate = new TextFieldDelegate(node);
					nsView.TextField.Bind(new NSString("Value"), node, "Name", ObjectHelper.NSDictionaryEmpty);
					// Binding Enabled and Editable to CanRename keeps the name read-only until
					// RenameItem_Click or the NewDir handling sets CanRename.
					nsView.TextField.Bind(new NSString("Enabled"), node, "CanRename", ObjectHelper.NSDictionaryEmpty);
					nsView.TextField.Bind(new NSString("Editable"), node, "CanRename", ObjectHelper.NSDictionaryEmpty);
					nsView.ImageView.Bind(new NSString("Image"), node, "Icon", ObjectHelper.NSDictionaryEmpty);
					return nsView;
				}
				
				if (tableColumn.Identifier == @"FilesizeColumn")
				{
					var nsView = (NSTableCellView)outlineView.MakeView("FilesizeCellView", this);
					nsView.TextField.Bind(new NSString("Value"), node, "DisplayableSize", ObjectHelper.NSDictionaryEmpty);
					return nsView;
				}

				var nsView2 = (NSTableCellView)outlineView.MakeView("DateTimeCellView", this);
				nsView2.TextField.Bind(new NSString("Value"), node, "LastModified", ObjectHelper.NSDictionaryEmpty);
				return nsView2;
			}

			/// <summary>
			/// Children are loaded lazily. A node flagged RefreshOnExpand reloads once on its first
			/// expansion, then the flag is cleared so later expansions reuse what was loaded.
			/// </summary>
			public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
			{
				NSTreeNode child = item as NSTreeNode;

				if (child == null)
				{
					return false;
				}

				var node = child.RepresentedObject as FtpNode;

				if (node == null)
				{
					return false;
				}

				if (node.RefreshOnExpand)
				{
					node.RefreshChildren();
					node.RefreshOnExpand = false;
				}
				
				return true;
			}
		}

		class TextFieldDelegate : NSTextFieldDelegate
		{
			readonly FtpNode node;

			public TextFieldDelegate(FtpNode node)
			{
				this.node = node;
			}

			/// <summary>
			/// Ends the rename mode opened by RenameItem_Click or the NewDir handling. Because of
			/// the bindings, the name field becomes read-only again.
			/// </summary>
			public override void EditingEnded(NSNotification notification)
			{
				node.CanRename = false;
			}
		}

		/// <summary>
		/// Rebuilds the remote context menu every time it opens, so items and enabled states match
		/// the current click, selection, pasteboard and client.
		/// </summary>
		private class MenuDelegate : NSMenuDelegate
		{
			NSMenuItem mnuNewFolder;
			NSMenuItem mnuDelete;
			NSMenuItem mnuMove;
			NSMenuItem mnuCopyPath;
			NSMenuItem mnuPaste;
			NSMenuItem mnuRefresh;
			NSMenuItem mnuRenameItem;
			private readonly EmbeddedFtpNativeViewController parent;

			public MenuDelegate(EmbeddedFtpNativeViewController parent)
			{
				this.parent = parent;

				mnuNewFolder = new NSMenuItem(UIResources.mnuNewFolder, parent.CreateFolder_Click);
				mnuDelete = new NSMenuItem(UIResources.butDelete, char.ConvertFromUtf32(8), parent.Delete_Click);
				mnuDelete.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
				mnuRenameItem = new NSMenuItem(UIResources.mnuRenameWithoutEllipsis, parent.RenameItem_Click);
				mnuCopyPath = new NSMenuItem(UIResources.mnuCopy, "C", parent.Copy_Click);
				mnuCopyPath.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
				mnuPaste = new NSMenuItem(UIResources.mnuPaste, "V", parent.Paste_Click);
				mnuCopyPath.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
				// Move shares Paste's "V" key and adds Option, which lets AppKit show the two as
				// alternates further below.
				mnuMove = new NSMenuItem(UIResources.mnuMove, "V", parent.Move_Click);
				mnuMove.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;
				mnuRefresh = new NSMenuItem(UIResources.mnuRefresh, parent.Refresh_Click);

			}
			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}
			
			/// <summary>
			/// Items are created once in the constructor and re-added here after RemoveAllItems.
			/// </summary>
			public override void MenuWillOpen(NSMenu menu)
			{
				menu.RemoveAllItems();
				var clickedNode = parent.ClickedRemoteNode;
				var remoteSelectedNodes = parent.SelectedRemoteNodes;
				bool canCreateFolder = false;
				bool canCopy = false;
				bool canGeneric = true;
				bool canPaste = false;
				bool canMove = false;

				if (clickedNode != null)
				{
					// New folder, paste and move need a folder under the click, not a file.
					canCreateFolder = !clickedNode.Leaf;
				}

				var canRemoteCopy = parent.ftp is IDaldevelProtocolsRemoteCopyClient;

				if (remoteSelectedNodes != null && remoteSelectedNodes.Length > 0)
				{
					canCopy = true;
					// canGeneric stays true with no selection and becomes true when the selection
					// includes the root. In both cases Delete and Rename are left out and Copy is
					// disabled.
					canGeneric = remoteSelectedNodes.Any(c => c.IsRoot);
					canMove = parent.ClipboardContainsRemoteItems();
					// && binds tighter than ||: paste is possible with local files on the
					// pasteboard, or with copied remote paths when the client can copy remotely.
					canPaste = parent.ClipboardContainsSomethingToPaste() || canMove && canRemoteCopy;
				}

				mnuNewFolder.Enabled = canCopy && canCreateFolder;
				menu.AddItem(mnuNewFolder);
				menu.AddItem(NSMenuItem.SeparatorItem);

				if (!canGeneric)
				{
					mnuDelete.Enabled = canCopy;
					menu.AddItem(mnuDelete);
					menu.AddItem(NSMenuItem.SeparatorItem);

					mnuRenameItem.Enabled = canCopy;
					menu.AddItem(mnuRenameItem);
					menu.AddItem(NSMenuItem.SeparatorItem);
				}

				mnuCopyPath.Enabled = canCopy && !canGeneric;
				menu.AddItem(mnuCopyPath);

				mnuPaste.Enabled = canCopy && canCreateFolder && canPaste;
				mnuMove.Enabled = canCopy && canCreateFolder && canMove;
				mnuPaste.Alternate = false;
				mnuMove.Alternate = false;

				// With remote copy, Paste is always shown. When remote paths are also copied, Move
				// is added and both are marked Alternate, so holding Option swaps Paste for Move.
				// Without remote copy only one of the two is shown.
				if (canRemoteCopy)
				{
					menu.AddItem(mnuPaste);
					if (canMove)
					{
						menu.AddItem(mnuMove);
						mnuPaste.Alternate = true;
						mnuMove.Alternate = true;
					}
				}
				else
				{
					if (!canMove)
					{
						menu.AddItem(mnuPaste);
					}
					else
					{
						menu.AddItem(mnuMove);
					}
				}

				menu.AddItem(NSMenuItem.SeparatorItem);

				mnuRefresh.Enabled = canCopy;
				menu.AddItem(mnuRefresh);
			}
		}
		#endregion
		
		#region Events Helpers

		/// <summary>
		/// Cancelling a row in the transfer view aborts the client command with the same id.
		/// </summary>
		private void TrTransfers_OnAbort(Client.TransferView.Transfer tag)
		{
			if (tag == null) return;
			ftp.Abort(tag.ID);
		}

		void Move_Click(NSObject sender)
		{
			Move_Click(sender, EventArgs.Empty);
		}

		bool CanMove()
		{
			// Used to enable the Move shortcut: copied remote paths must exist and at least one
			// item must be targeted.
			return ClipboardContainsRemoteItems() && SelectedRemoteNodes.Length != 0;
		}

		void Paste_Click(NSObject sender)
		{
			Paste_Click(sender, EventArgs.Empty);
		}

		bool CanPaste()
		{
			// The ternary binds loosest: when remote paths with remote copy are available, or
			// local files are on the pasteboard, paste is enabled if something is targeted.
			return ClipboardContainsRemoteItems() && ftp is IDaldevelProtocolsRemoteCopyClient || ClipboardContainsSomethingToPaste() ? SelectedRemoteNodes.Length != 0 : false;
		}

		void Copy_Click(NSObject sender)
		{
			Copy_Click(sender, EventArgs.Empty);
		}

		bool CanCopy()
		{
			// Copy is disabled when the root is among the targets.
			return SelectedRemoteNodes.Length != 0 && !SelectedRemoteNodes.Any(c => c.IsRoot);
		}

		void DeleteTransferItem_Click(NSObject sender)
		{
			Delete_Click(sender, EventArgs.Empty);
		}

		bool CanDeleteTransferItem()
		{
			if (SelectedRemoteNodes.Length == 0)
			{
				return false;
			}

			return !SelectedRemoteNodes.Any(c => c.IsRoot);
		}

		/// <summary>
		/// Creates the new folder inside the first targeted node.
		/// </summary>
		void CreateFolder_Click(object sender, EventArgs e)
		{
			var nodes = SelectedRemoteNodes;
			if (nodes == null || nodes.Length == 0) return;

			CreateFolder(nodes[0]);
		}

		private void Refresh_Click(object sender, EventArgs e)
		{
			var nodes = SelectedRemoteNodes;
			if (nodes == null || nodes.Length == 0) return;

			// Each node reloads its own children. The current root is not replaced.
			Array.ForEach(nodes, node => node.RefreshChildren());
		}

		/// <summary>
		/// Picks the starting folder once per controller and sets RemoteCurrentPath, which starts
		/// the first listing. It reads ConnectionResult and Connection, so the connector
		/// constructor must have supplied them.
		/// </summary>
		void ConnectHelper()
		{
			if (!isFtpTabChanged)
			{
				string c;
				if (ConnectionResult.ConnectionType == ConnectionType.WebDav)
				{
					var tmpPath = Daldevel.Utils.StringUtils.NullToEmpty(Connection.WebDav.HomeDirectory);
					connectionString = tmpPath.StartsWith("/", StringComparison.InvariantCulture) ? tmpPath : "/" + tmpPath;
				}
				else
				{
					connectionString = "/";
				}

				c = string.Empty;
				switch (ConnectionResult.ConnectionType)
				{
					case ConnectionType.WebDav:
						c = Connection.WebDav.Directory;
						break;
					case ConnectionType.Scp:
						c = Connection.Scp.Directory;
						break;
					default:
						c = Connection.Ftp.Directory;
						break;
				}

				// Without a configured directory the server's home directory is used. A relative
				// one is combined with connectionString, while an absolute one replaces it because
				// Path.Combine discards the first part for a rooted second part. Example: "/dav"
				// with "docs" gives "/dav/docs".
				if (string.IsNullOrEmpty(c))
				{
					c = ftp.HomeDir;
				}
				else
				{
					c = Path.Combine(connectionString, c);
				}

				c = c.StartsWith("/", StringComparison.InvariantCulture) ? c : "/" + c;

				RemoteCurrentPath = c;

				isFtpTabChanged = true;
			}
		}
		
		#region IDaldevelProtocolsClient
		
		/// <summary>
		/// Client event, possibly off the UI thread, so ConnectHelper is run through UIService.
		/// </summary>
		private void OpenFtpHelper(object sender, EventArgs e)
		{
			Kernel.UIService.Invoke(() => ConnectHelper());
		}

		/// <summary>
		/// For a connection lost without a user disconnect: it logs the reason and shows an error
		/// for any code other than Success. Permission denied gets a different message.
		/// </summary>
		private void DisconnectFtpHelper(object sender, EventArgs e)
		{
			if (!isFtpDisconnected)
			{
				logsQueue.Enqueue($"Disconnected {(int)ftp.DisconnectionReason}: {ftp.DisconnectionReason.ToString()}\n");
				if (ftp.DisconnectionReason != CompletionCode.Success)
				{
					if (ftp.DisconnectionReason == CompletionCode.FAIL_PERMISSION_DENIED)
					{
						MessageHelper.ShowError(Properties.MsgResources.ErrorConnectingToHost, null, null);
					}
					else
					{
						MessageHelper.ShowError(Properties.MsgResources.ErrorUnableToEstablishTheConnectionPleaseMakeSureYourConnectionSettingsAreValid, null, null);
					}
				}
			}
		}

		/// <summary>
		/// Progress events are matched to a transfer row by command id, and the row is updated on
		/// the UI thread. Commands without a row, such as listings, are ignored.
		/// </summary>
		private void ETACalculatorHelper(object sender, IntPtr id, ulong progress, ulong size)
		{
			var transfer = trTransfers.Transfers.FirstOrDefault(c => (IntPtr)c.ID == id);
			if (transfer != null)
			{
				Kernel.UIService.Invoke(() =>
				{
					transfer.Progress = progress;
					transfer.Size = size;
				});
			}
		}

		/// <summary>
		/// Callback handed to every FtpNode. It reloads that folder's children through
		/// DoubleClickHelper.
		/// </summary>
		private void OpenFolderLocal_ClickHelper(object sender, EventArgs e)
		{
			FtpNode node = sender as FtpNode;

			if (node == null)
			{
				return;
			}

			DoubleClickHelper(node);
		}

		/// <summary>
		/// Rename callback for FtpNode. Target stores the node's Name at request time, and
		/// ComCompleted sets the name back to it when the Rename result fails.
		/// </summary>
		private void OnRename(object sender, FtpNode.RenameEventArgs e)
		{
			FtpNode node = sender as FtpNode;

			if (node == null)
			{
				return;
			}

			var id = ftp.Rename(node.FormattedFolderPath, e.NewName, TransferMode.TRANSFER_MODE_DETECT_CONFLICTS);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.list, node.Name, null, false));
				}
			}
		}

		/// <summary>
		/// Double-clicking a folder makes it the new current folder, so the tree is rebuilt with
		/// that folder as root. Files are ignored.
		/// </summary>
		private void OvRemote_DoubleClick(object sender, EventArgs e)
		{
			FtpNode node = clickedNode;

			if (node == null || node.Leaf)
			{
				return;
			}
			
			RemoteCurrentPath = node.Path;
		}

		/// <summary>
		/// Lists a folder with NextCommand none. ComCompleted's List branch then replaces node's
		/// children with the result while keeping the scroll position.
		/// </summary>
		private void DoubleClickHelper(FtpNode node)
		{
			var id = ftp.List(node.FormattedFolderPath);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.none, null, null, false));
				}
			}
		}

		#endregion
		#endregion

		#region Managed Methods
		/// <summary>
		/// Host key check. The response starts as abort and changes only when the sheet returns OK:
		/// remembered or one-time depending on the dialog's checkbox.
		/// </summary>
		private Daldevel.Protocols.SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code, string fingerPrintStr)
		{
			Daldevel.Protocols.SshServerAuthenticationResponse response = SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
			Kernel.UIService.Invoke(() =>
			{
				ServerMismatchViewController dialog = new ServerMismatchViewController(ftp.Host, ftp.Port, fingerPrintStr);
				if (DialogHelper.RunSheetForController(dialog) != DialogResult.OK)
				{
					response = SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
				}
				else if (dialog.RememberServer)
				{
					response = SshServerAuthenticationResponse.AuthorizeAndRemember;
				}
				else
				{
					response = SshServerAuthenticationResponse.AuthorizeOneTime;
				}
			});
			return response;
		}

		/// <summary>
		/// Certificate check following the same pattern: abort unless the sheet returns OK, then
		/// remember or one-time depending on AlwaysTrust.
		/// </summary>
		private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code, X509Certificate certificate)
		{
			SslCertificateVerifyResponse response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
			Kernel.UIService.Invoke(() =>
			{
				UntrustedCertificateViewController dialog = new UntrustedCertificateViewController(certificate);
				if (DialogHelper.RunSheetForController(dialog) != DialogResult.OK)
				{
					response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
				}
				else if (dialog.AlwaysTrust)
				{
					response = SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER;
				}
				else
				{
					response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME;
				}
			});
			return response;
		}
		/// <summary>The client's prompts: key and proxy passwords by their own prompts, any other secret as the password.</summary>
		private void OnInteractive(object sender, Interactive interactive)
		{
			switch (interactive.StringId)
			{
				case StringId.SSH_KEY_PASSWORD:
					TerminalControls.Answer(interactive, OnNeedKeyPassword(sender));
					return;
				case StringId.PROXY_PASSWORD:
					TerminalControls.Answer(interactive, OnNeedProxyPassword(sender));
					return;
				default:
					TerminalControls.Answer(interactive, OnNeedPassword(sender));
					return;
			}
		}

		/// <summary>
		/// Each prompt returns null when the user enters nothing or cancels, instead of an empty
		/// secret.
		/// </summary>
		private SecretString OnNeedProxyPassword(object sender)
		{
			string answer = String.Empty;
			Kernel.UIService.Invoke(() => answer = Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginProxyPassword_WizardTitle, null));
			return String.IsNullOrEmpty(answer) ? null : answer.ToSecretString();
		}

		private SecretString OnNeedKeyPassword(object sender)
		{
			string answer = String.Empty;
			Kernel.UIService.Invoke(() => answer = Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginPrivateKeyPassword_WizardTitle, null));
			return String.IsNullOrEmpty(answer) ? null : answer.ToSecretString();
		}

		private SecretString OnNeedPassword(object sender)
		{
			string answer = String.Empty;
			Kernel.UIService.Invoke(() => answer = Kernel.UIService.ShowLoginPassword(null, null));
			return String.IsNullOrEmpty(answer) ? null : answer.ToSecretString();
		}

		/// <summary>
		/// Handles every command the client reports finished. It fetches the completed results,
		/// logs each one, and uses the stored details to update the tree, complete transfer rows or
		/// issue a follow-up command.
		/// </summary>
		private void ComCompleted(object sender, EventArgs e)
		{
			IDaldevelProtocolsResult[] results = ftp.GetCompletedTransfers();

			for (int i = 0; i < results.Length; i++)
			{
				var result = results[i];
				logsQueue.Enqueue("ComCompleted: " + result.Result.ToString() + "\n");

				ProtocolsCommandDetails pcd = null;

				// The details are taken and the entry removed before anything else, so each id is
				// handled at most once and ids without details are only logged.
				if (dicProtocolsCommandDetailsByCmdId.ContainsKey(result.Id))
				{
					pcd = dicProtocolsCommandDetailsByCmdId[result.Id];
				}

				dicProtocolsCommandDetailsByCmdId.Remove(result.Id);

				// On failure, a rename restores the old name. Failed transfer, move and copy
				// results continue so their rows and folders update. Any other failed result
				// returns from the whole method, and later results in this batch are not
				// processed.
				if (result.Result != CompletionCode.Success)
				{
					if (result.Id != IntPtr.Zero)
					{
						if (result.DaldevelProtocolsCommandType == ResultType.Rename)
						{
							if ((pcd != null) && (pcd.Node != null))
							{
								Kernel.UIService.Invoke(() => pcd.Node.SetName(pcd.Target, false));
							}
						}
					}

					if ((result.DaldevelProtocolsCommandType != ResultType.Upload) && (result.DaldevelProtocolsCommandType != ResultType.Download)
						&& (result.DaldevelProtocolsCommandType != ResultType.Move) && (result.DaldevelProtocolsCommandType != ResultType.Copy))
					{
						return;
					}
				}

				if (result.Id != IntPtr.Zero && pcd != null)
				{
					switch (result.DaldevelProtocolsCommandType)
					{
						case ResultType.List:
							{
								// Builds the new root from a listing requested by FtpInit.
								// Example: Target "/" trims to "", which becomes "/", and a root
								// equal to connectionString is named after the user with the
								// session icon.
								if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.init)
								{
									string path = pcd.Target.TrimEnd(Path.DirectorySeparatorChar);
									path = string.IsNullOrEmpty(path) ? "/" : path;
									if (path == connectionString)
									{
										_rootNode = new FtpNode(ftp.User, connectionString, Managers.ImageResources.SessionFtpSmall, OpenFolderLocal_ClickHelper);
									}
									else
									{
										_rootNode = new FtpNode(System.IO.Path.GetFileName(path), path, imgFolder, null, OpenFolderLocal_ClickHelper, OnRename);
									}
									ReloadFolder(_rootNode);
								}
								else
								{
									// A listing for an existing node. Each entry becomes a child
									// with a folder icon for directories or the system icon for
									// the file's extension. Only files carry a size and date.
									var nodeToBeRefreshed = pcd.Node;
									var result2 = result.GetList();
									FtpNode[] children = new FtpNode[0];
									if (result2 != null)
									{
										children = result2.Select(item => {
											FtpNode child = null;
											NSImage iconFile = null;
											if (item.IsDirectory)
											{
												iconFile = imgFolder;
											}
											else
											{
												string ext = Path.GetExtension(item.Name);
												iconFile = NSWorkspace.SharedWorkspace.IconForFileType(ext);
											}
											if (item.IsDirectory)
											{
												child = new FtpNode(item.Name, Path.Combine(nodeToBeRefreshed.Path, item.Name), iconFile, nodeToBeRefreshed, OpenFolderLocal_ClickHelper, OnRename);
											}
											else
											{
												child = new FtpNode(item.Name, Path.Combine(nodeToBeRefreshed.Path, item.Name), iconFile, nodeToBeRefreshed, item.Size, item.LastModified, OpenFolderLocal_ClickHelper, OnRename);
											}
											return child;
										}).ToArray();
									}
									
									Kernel.UIService.Invoke(() =>
									{
										// The tree's scroll position is saved before the children
										// are replaced and restored after, so the view does not
										// jump.
										var scrollLocation = ovRemote.EnclosingScrollView.ContentView.Bounds.Location;
										nodeToBeRefreshed.RefreshChildren(children);
										ovRemote.EnclosingScrollView.ContentView.ScrollPoint(scrollLocation);
									});

									if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.createFolder)
									{
										// Finds a free name from the fresh listing. Example: if
										// the untitled-folder name exists, the counter goes from 1
										// to 2 and "name 2" is tried next, then "name 3".
										var nodePath = System.IO.Path.Combine(nodeToBeRefreshed.Path, Properties.UIResources.lblUntitledFolder);
										var tmpFolderName = nodePath;
										int tmpFolderNameCounter = 1;
										bool untitledFolderExists = false;
										do
										{
											if (children.Any(c2 => string.Equals(c2.Path, tmpFolderName)))
											{
												tmpFolderName = String.Format("{0} {1}", nodePath, tmpFolderNameCounter += 1);
											}
											else
											{
												untitledFolderExists = true;
											}
										} while (untitledFolderExists == false);

										Kernel.UIService.Invoke(() =>
										{
											// The parent is expanded before the folder is created
											// so the new row can be selected. RefreshOnExpand is
											// cleared first so expanding does not trigger another
											// listing.
											int row = GetNodeRowByPath(nodeToBeRefreshed.Path);
											var node = ovRemote.ItemAtRow(row);
											if (!ovRemote.IsItemExpanded(node))
											{
												nodeToBeRefreshed.RefreshOnExpand = false;
												ovRemote.ExpandItem(node);
											}
										});


										var id = ftp.NewDir(tmpFolderName);

										if (id != IntPtr.Zero)
										{
											if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
											{
												dicProtocolsCommandDetailsByCmdId.Add(id, new ProtocolsCommandDetails(nodeToBeRefreshed, ProtocolsCommandDetails.CommandType.newDir, tmpFolderName, null, false));
											}
										}
									}
								}
							}
							continue;
						case ResultType.NewDir:
							{
								// Inserts the created folder locally instead of relisting. It goes
								// before the first child whose name compares greater or equal.
								// Example: children "a", "c" with new "b" put it at index 1.
								var nodeToBeRefreshed = pcd.Node;
								var newFolderName = Path.GetFileName(pcd.Target);
								var children = nodeToBeRefreshed.Children.ToManagedArray<FtpNode>().ToList();
								int i2 = 0;
								for (; i2 < children.Count; i2++)
								{
									if (string.Compare(children[i2].Name, newFolderName) >= 0) 
										break;
								}
								children.Insert(i2, new FtpNode(newFolderName, pcd.Target, imgFolder, nodeToBeRefreshed, OpenFolderLocal_ClickHelper, OnRename));

								Kernel.UIService.Invoke(() => nodeToBeRefreshed.RefreshChildren(children.ToArray()));

								int row = -1;
								// The row is looked up after the children are replaced. If the new
								// folder is not visible, no selection or editing happens.
								Kernel.UIService.Invoke(() => row = GetNodeRowByPath(pcd.Target));

								if (row == -1)
								{
									continue;
								}
								Kernel.UIService.Invoke(() => ovRemote.SelectRow(row, false));
								// The calling thread waits 300 ms between selecting the row and
								// opening its name for editing.
								Thread.Sleep(300);
								Kernel.UIService.Invoke(() =>
								{
									var node = ovRemote.ItemAtRow(row) as NSTreeNode;
									var item = node == null ? null : node.RepresentedObject as FtpNode;
									if (item != null)
									{
										item.CanRename = true;
										ovRemote.EditColumn(0, row, new NSEvent(), false);
									}
								});
							}
							continue;
						case ResultType.Rename:
							{
								var node = pcd.Node;
								// After a successful rename, the parent folder is relisted so
								// names and order come from the server.
								if (pcd.NextCommand != ProtocolsCommandDetails.CommandType.list || node.Parent == null)
								{
									continue;
								}

								DoubleClickHelper(node.Parent);
							}
							continue;
						case ResultType.Delete:
							{
								if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.list)
								{
									// Each distinct parent of the deleted nodes reloads once.
									Kernel.UIService.Invoke(() => pcd.Nodes.Select(c => c.Parent).Distinct().ToList().ForEach(c => c.RefreshChildren()));
								}
							}
							continue;
						case ResultType.Download:
							{
								if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.list)
								{
									var transfer = trTransfers.Transfers.FirstOrDefault(c => (IntPtr)c.ID == result.Id);
									if (transfer != null)
									{
										// Marks the transfer row done with the converted
										// completion status, including failures. Then it refreshes
										// the local folder that received the files.
										Kernel.UIService.Invoke(() => transfer.Complete(result.Result.ToCompletionStatus()));
									}
									
									var node = pcd.LocalNode;
									if (node != null)
									{
										Kernel.UIService.Invoke(() => node.RefreshChildren());
									}
								}
							}
							continue;
						case ResultType.Upload:
							{
								if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.list)
								{
									var transfer = trTransfers.Transfers.FirstOrDefault(c => (IntPtr)c.ID == result.Id);
									if (transfer != null)
									{
										Kernel.UIService.Invoke(() => transfer.Complete(result.Result.ToCompletionStatus()));
									}
									
									var node = pcd.Node;
									if (node != null)
									{
										Kernel.UIService.Invoke(() => node.RefreshChildren());
									}
								}
							}
							continue;
						// The destination reloads, then every distinct source folder that is
						// loaded in the tree, so the moved items disappear from their old place.
						case ResultType.Move:
							if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.list)
							{
								pcd.Node.RefreshChildren();

								foreach (var sourcePath in pcd.Sources.Select(x => Path.GetDirectoryName(x)).Distinct())
								{
									FtpNode fp = GetNodeByPath(sourcePath);
									if (fp != null)
									{
										fp.RefreshChildren();
									}
								}
							}
							continue;
						case ResultType.Copy:
							// Breaks out of the switch to the shared refresh below. All other
							// cases continue to the next result.
							break;
						default:
							continue;
					}

					if (pcd.NextCommand == ProtocolsCommandDetails.CommandType.list)
					{
						pcd.Node.RefreshChildren();
					}
				}
			}
		}

		#region Move/Copy/Paste Helpers
		/// <summary>
		/// Target is the clicked row, else the first selected node. It must be a folder, and only
		/// copied remote paths are moved.
		/// </summary>
		private void Move_Click(object sender, EventArgs e)
		{
			var node = ClickedRemoteNode;
			if (node == null && SelectedRemoteNodes.Length >= 1)
			{
				node = SelectedRemoteNodes[0];
			}

			if (node == null || node.Leaf) return;

			if (AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(DirectoryDragUTI) != null)
			{
				Move(node);
			}
		}
		private void Paste_Click(object sender, EventArgs e)
		{
			var node = ClickedRemoteNode;
			if (node == null && SelectedRemoteNodes.Length >= 1)
			{
				node = SelectedRemoteNodes[0];
			}

			if (node == null || node.Leaf) return;

			// Both checks can succeed, so local files are uploaded and remote paths copied in the
			// same paste.
			if (AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null)
			{
				LocalPaste(node);
			}

			if (AppKit.NSPasteboard.GeneralPasteboard.GetDataForType(DirectoryDragUTI) != null)
			{
				ClipboardPaste(node);
			}
		}

		/// <summary>
		/// Puts the remote paths of the targeted nodes on the general pasteboard under
		/// DirectoryDragUTI. Nodes without a parent are skipped, and nothing is copied when the
		/// root is targeted.
		/// </summary>
		private void Copy_Click(object sender, EventArgs e)
		{
			var nodes = SelectedRemoteNodes;
			if (nodes == null || nodes.Length == 0) return;

			if (nodes.Any(c => c.IsRoot)) return;

			var paths = nodes.Where(c => c.Parent != null).Select(c => c.FormattedFolderPath).ToArray();
			if (paths.Length > 0)
			{
				FileHelper.CopyPaths(paths, DirectoryDragUTI);
			}
		}
		/// <summary>
		/// Opens the first targeted node's name for editing. CanRename must be set first, because
		/// the cell's Editable binding follows it. The root, which has no parent, cannot be
		/// renamed.
		/// </summary>
		void RenameItem_Click(object sender, EventArgs e)
		{
			var nodes = SelectedRemoteNodes;
			if (nodes == null || nodes.Length == 0) return;
			var node = nodes[0];
			if (node == null || node.Parent == null) return;
			var row = GetNodeRowByPath(node.Path);
			if (row != -1)
			{
				var item = ovRemote.ItemAtRow(row) as NSTreeNode;
				var current = item == null ? null : item.RepresentedObject as FtpNode;
				if (current != null)
				{
					current.CanRename = true;
					ovRemote.EditColumn(0, row, new NSEvent(), true);
				}
			}
		}

		/// <summary>
		/// Deletes every targeted node, but refuses the whole request when the root is among them.
		/// </summary>
		private void Delete_Click(object sender, EventArgs e)
		{

			if (SelectedRemoteNodes == null || SelectedRemoteNodes.Length == 0) return;

			if (SelectedRemoteNodes.Any(c => c.IsRoot)) return;

			Delete(SelectedRemoteNodes);
		}
		enum DeleteErrorAction
		{
			Skip,
			SkipAll,
			Cancel
		}
		/// <summary>
		/// Uploads local files into node's remote folder. It adds a transfer row with Download
		/// false, and ComCompleted's Upload case completes it and refreshes node.
		/// </summary>
		void LocalPaste(FtpNode node, string[] paths = null)
		{
			if (node == null) return;
			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(feLocalFileExplorer.PasteboardType);
			}
			if (paths == null || paths.Length == 0) return;

			var id = ftp.Upload(paths, node.FormattedFolderPath, TransferMode.TRANSFER_MODE_DETECT_CONFLICTS);

			if (id != IntPtr.Zero)
			{
				if (!dicProtocolsCommandDetailsByCmdId.ContainsKey(id))
				{
					var pcd = new ProtocolsCommandDetails(node, ProtocolsCommandDetails.CommandType.list, node.Path, paths, false);
					dicProtocolsCommandDetailsByCmdId.Add(id, pcd);
					SaveProtocolsCommandDetails(id, pcd);
				}
			}
		}

		#endregion
		#endregion
		#endregion
	}
}
