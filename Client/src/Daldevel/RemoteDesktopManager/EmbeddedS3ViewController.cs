/*
 * Browses S3-compatible storage in an outline view beside a local file explorer, and moves files
 * between the two. The root node stands for the account: its refresh rebuilds the S3 client and
 * lists buckets, and each bucket or folder node lists the keys under its prefix when it is
 * expanded. Node paths take the form "bucket/key", and GetBucket and GetKey split them back apart.
 * Folders exist only as empty "/"-terminated marker objects, so copying or deleting a folder
 * expands into a prefix listing followed by one call per key. Copy, paste and drag pass paths
 * through pasteboard types tied to this instance. S3 calls run inside Task.Run and block on Result
 * or Wait, and UI work is sent back through ThreadManager.Invoke.
 */
using System;
using System.Collections.Generic;
using Amazon.S3;
using Amazon.S3.Model;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using System.Threading.Tasks;
using Amazon.S3.Util;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedS3ViewController")]
	public partial class EmbeddedS3ViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// Both prefixes get this instance's guid appended (CopyDragUTI, PasteboardType), so only
		/// drags and copies made by this same controller match.
		/// </summary>
		private const string DragTypeName = "com.daldevel.amazons3.drag";
		private const string PasteTypeName = "com.daldevel.amazons3.paste";
		/// <summary>
		/// Built by RefreshEmbeddedS3View on every root refresh, and replaced by SetRegion when a
		/// bucket is created in another AWS region. Every S3 call in this class goes through it.
		/// </summary>
		private IAmazonS3 awsClient;
		private S3Connection s3Connection;
		private FtpNode rootNode;
		private readonly string guid = Guid.NewGuid().ToString();
		private readonly NSImage _folderImage = NSImage.ImageNamed(NSImageName.Folder);
		#region Constructors

		public EmbeddedS3ViewController (IntPtr handle) : base (handle)
		{
		}
		/// <summary>
		/// Every read uses ?., so a null result leaves these members null. AwakeFromNib reads
		/// Connection.S3 and Connection.Name, so Connection must be set before the nib loads.
		/// </summary>
		public EmbeddedS3ViewController(EmbeddedConnectionResult embeddedConnectionResult) : base("EmbeddedS3ViewController")
		{
			EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
			EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
			ConnectionResult = embeddedConnectionResult;
			Connection = embeddedConnectionResult?.Connection;
		}
		#endregion



		#region Binding properties

		/// <summary>
		/// The six exported flags below are recomputed by FileMenuDelegate.MenuWillOpen each time
		/// the context menu opens. Each setter wraps the assignment in
		/// WillChangeValue/DidChangeValue so Cocoa bindings observing the key see the change.
		/// </summary>
		private bool canmoveRemote;
		[Export ("canMoveRemote")]
		public bool CanMoveRemote {
			get {
				return canmoveRemote;
			}
			set {
				WillChangeValue ("CanMoveRemote");
				canmoveRemote = value;
				DidChangeValue ("CanMoveRemote");
			}
		}

		private bool canpasteRemote;
		[Export ("canPasteRemote")]
		public bool CanPasteRemote {
			get {
				return canpasteRemote;
			}
			set {
				WillChangeValue ("CanPasteRemote");
				canpasteRemote = value;
				DidChangeValue ("CanPasteRemote");
			}
		}

		private bool hasRemoteSelection;
		[Export ("hasRemoteSelection")]
		public bool HasRemoteSelection {
			get {
				return hasRemoteSelection;
			}
			set {
				WillChangeValue ("HasRemoteSelection");
				hasRemoteSelection = value;
				DidChangeValue ("HasRemoteSelection");
			}
		}

		private bool isRemoteRowDirectory;
		[Export ("remoteClickedRowIsDirectory")]
		public bool RemoteClickedRowIsDirectory {
			get {
				return isRemoteRowDirectory;
			}
			set {
				WillChangeValue ("RemoteClickedRowIsDirectory");
				isRemoteRowDirectory = value;
				DidChangeValue ("RemoteClickedRowIsDirectory");
			}
		}

		private bool selectionContainsBucket;
		[Export ("selectionContainsBucket")]
		public bool SelectionContainsBucket {
			get {
				return selectionContainsBucket;
			}
			set {
				WillChangeValue ("SelectionContainsBucket");
				selectionContainsBucket = value;
				DidChangeValue ("SelectionContainsBucket");
			}
		}

		private bool selectionContainsRoot;
		[Export ("selectionContainsRoot")]
		public bool SelectionContainsRoot {
			get {
				return selectionContainsRoot;
			}
			set {
				WillChangeValue ("SelectionContainsRoot");
				selectionContainsRoot = value;
				DidChangeValue ("SelectionContainsRoot");
			}
		}

		#endregion

		#region Properties

		public new EmbeddedS3View View {
			get {
				return (EmbeddedS3View)base.View;
			}
		}

		/// <summary>
		/// Drag type written by this outline and registered on both the outline (as a move within
		/// S3) and the local explorer (as a download).
		/// </summary>
		private string CopyDragUTI {
			get {
				return string.Format("{0}.{1}", DragTypeName, guid);
			}
		}

		/// <summary>
		/// Pasteboard type used by mnuCopyClick. Download, DownloadToLocal and the Can* checks read
		/// it back.
		/// </summary>
		private string PasteboardType {
			get {
				return string.Format("{0}.{1}", PasteTypeName, guid);
			}
		}

		/// <summary>
		/// ClickedRow is -1 when the menu or action was not started on a row.
		/// </summary>
		private bool IsClickedRowValid {
			get {
				return ovRemoteFiles.ClickedRow > -1 && ovRemoteFiles.ClickedRow < ovRemoteFiles.RowCount;
			}
		}

		private FtpNode ClickedRowData {
			get {
				var row = ovRemoteFiles.ClickedRow;
				if (row > -1 && row < ovRemoteFiles.RowCount)
				{
					var treeNode = ovRemoteFiles.ItemAtRow(row) as NSTreeNode;
					if (treeNode != null)
						return treeNode.RepresentedObject as FtpNode;
				}
				return null;
			}
		}

		/// <summary>
		/// A right-click on one row acts on that row alone, unless several rows are selected.
		/// Example: 3 rows are selected and any row is right-clicked, giving all 3 nodes. 1 row is
		/// selected and another row is right-clicked, giving only the clicked node. With no valid
		/// clicked row the selection is used, which may be empty. Entries can be null when a
		/// represented object is not an FtpNode.
		/// </summary>
		private FtpNode[] SelectionData {
			get {
				var nodes = new FtpNode[0];
				if (tcRemoteFiles.SelectedNodes != null && (tcRemoteFiles.SelectedNodes.Length > 1 || !IsClickedRowValid))
				{
					nodes = tcRemoteFiles.SelectedNodes.Select(x => x.RepresentedObject as FtpNode).ToArray();
				}
				else if (IsClickedRowValid)
				{
					var clickedNode = ClickedRowData;
					if (clickedNode != null)
						nodes = new[] { clickedNode };
				}
				return nodes;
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
		private NSTreeController tcRemoteFiles { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null. Any later access then fails instead of
		/// touching a released native object.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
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

			if (tcRemoteFiles != null)
			{
				tcRemoteFiles.Dispose();
				tcRemoteFiles = null;
			}

			if (feLocalFileExplorer != null)
			{
				feLocalFileExplorer.Dispose();
				feLocalFileExplorer = null;
			}
		}

		#endregion

		#region Virtual Methods

		/// <summary>
		/// The outline accepts drags from the local explorer (upload) and from itself (move). The
		/// local explorer accepts this outline's drags (download) and asks this controller through
		/// the paste events. Each Set*Action call pairs a menu handler with the predicate that
		/// enables it.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			ovRemoteFiles.Delegate = new FileOutlineViewDelegate();
			ovRemoteFiles.DataSource = new FileOutlineViewDataSource(this);
			ovRemoteFiles.RegisterForDraggedTypes(new[] { feLocalFileExplorer.DragUTI, CopyDragUTI });

			ovRemoteMenu.Delegate = new FileMenuDelegate(this);

			ovRemoteFiles.SetDeleteAction(mnuDeleteClick, CanDelete);
			ovRemoteFiles.SetCopyAction(mnuCopyClick, CanCopy);
			ovRemoteFiles.SetPasteAction(mnuPasteClick, CanPaste);
			ovRemoteFiles.SetMoveAction(mnuMoveClick, CanMove);

			feLocalFileExplorer.RegisterForMoreDragTypes(new[] { CopyDragUTI });
			feLocalFileExplorer.CanPasteFromOutside += CanPasteFromOutside;
			feLocalFileExplorer.PasteFromOutside += PasteFromOutside;
			feLocalFileExplorer.OnDragDrop += OnDragDrop;
			feLocalFileExplorer.OnValidateDrop += OnValidateDrop;

			// The root stands for the account; its refresh makes the client and lists the buckets.
			s3Connection = Connection.S3;
			// The path "/" yields an empty bucket and key, which is why the root is excluded from
			// copy, delete, paste and upload.
			rootNode = new FtpNode(Connection.Name, "/", _folderImage, RefreshRootFiles);
			tcRemoteFiles.AddObject(rootNode);
			rootNode.RefreshChildren();
		}

		#endregion

		#region Utils Methods

		/// <summary>
		/// Bucket is the first path segment. Example: "photos/2020/a.jpg" gives "photos", and
		/// "/photos/" also gives "photos". Split always returns at least one element, so an
		/// all-slash path gives "".
		/// </summary>
		private static string GetBucket(FtpNode node)
		{
			return GetBucket(node.Path);
		}

		private static string GetBucket(string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;

			path = path.Trim('/');
			var keys = path.Split('/');

			if (keys.Length < 1)
				return string.Empty;

			return keys[0];
		}

		private static string GetKey(FtpNode node)
		{
			return GetKey(node.Path);
		}

		/// <summary>
		/// Key is everything after the first "/" once leading slashes are removed, and a trailing
		/// "/" is kept so folder keys still end in "/". Example: "photos/2020/a.jpg" gives
		/// "2020/a.jpg". "photos/" and "photos" both give "", which DeleteObject treats as the
		/// whole bucket.
		/// </summary>
		private static string GetKey(string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;

			path = path.TrimStart('/');

			var delimiterIndex = path.IndexOf('/');
			if (delimiterIndex < 0)
				return string.Empty;

			return path.Substring(delimiterIndex + 1);
		}

		/// <summary>
		/// Plain prefix test: with "trip/" in paths, "trip/x" matches but "trips" does not.
		/// </summary>
		private static bool ChildIsInPaths(IEnumerable<string> paths, string child)
		{
			foreach (var path in paths)
			{
				if (child.StartsWith(path))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The second sort becomes the primary key, and the stable sort keeps depth order within
		/// each group. So folders come first, shallow to deep, then files, shallow to deep.
		/// Example: ["a/x.txt","a/b/","a/"] gives ["a/","a/b/","a/x.txt"]. CopyDirectory relies on
		/// this so parent markers exist before their contents.
		/// </summary>
		private static string[] ReorderPaths(string[] paths)
		{
			if (paths == null)
				return null;

			return paths.OrderBy(x => x.Count(y => y == '/')).OrderByDescending(x => x.EndsWith("/")).ToArray();
		}

		/// <summary>
		/// Mirror of ReorderPaths: files first, deepest first, then folders, deepest first.
		/// Example: ["a/","a/b/","a/x.txt","a/b/y.txt"] gives ["a/b/y.txt","a/x.txt","a/b/","a/"].
		/// DeleteDirectory uses this order so contents go before their markers.
		/// </summary>
		private static string[] ReversePaths(string[] paths)
		{
			if (paths == null)
				return null;
			return paths.OrderByDescending(x => x.Count(y => y == '/')).OrderBy(x => x.EndsWith("/")).ToArray();
		}

		#endregion

		#region Pasteboard Actions

		/// <summary>
		/// True when the local explorer has copied paths onto the general pasteboard, which a paste
		/// here turns into an upload.
		/// </summary>
		private bool CheckLocalPasteboardType()
		{
			return NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null;
		}

		private bool CheckS3PasteboardType()
		{
			return NSPasteboard.GeneralPasteboard.GetDataForType(PasteboardType) != null;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only the AWS provider switches regions. The client is rebuilt with the connection's keys
		/// only when the endpoint's display name differs from the current one.
		/// </summary>
		private void SetRegion(Amazon.S3.S3Region region)
		{
			var regionEndpoint = S3Manager.GetRegionEndpointFromS3Region(region);
			if (s3Connection.S3Provider != S3ProviderType.AWS)
				return;
			if (awsClient.Config.RegionEndpoint.DisplayName != regionEndpoint.DisplayName)
			{
				awsClient.Dispose();
				awsClient = S3Manager.GetS3Client(s3Connection.AccessKeyId, s3Connection.SecretAccessKeyID, regionEndpoint);
			}
		}

		/// <summary>
		/// Server-side copy within S3. Keys ending in "/" are handed to CopyDirectory, which calls
		/// back here for each file. A non-empty ETag in the response counts as success. S3 errors
		/// go to S3Manager and other errors are logged silently, and both return false.
		/// </summary>
		private bool CopyObject(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey)
		{
			if (string.IsNullOrEmpty(sourceBucket) ||
				string.IsNullOrEmpty(sourceKey) ||
				string.IsNullOrEmpty(destinationBucket) ||
				string.IsNullOrEmpty(destinationKey))
			{
				return false;
			}

			try
			{
				if (sourceKey.EndsWith("/"))
					return CopyDirectory(sourceBucket, sourceKey, destinationBucket, destinationKey);

				var copyObjectRequest = new CopyObjectRequest
				{
					SourceBucket = sourceBucket,
					SourceKey = sourceKey,
					DestinationBucket = destinationBucket,
					DestinationKey = destinationKey
				};

				if (!string.IsNullOrEmpty(awsClient.CopyObjectAsync(copyObjectRequest).Result.ETag))
					return true;

				return false;
			}
			catch (Amazon.S3.AmazonS3Exception ex)
			{
				S3Manager.ManageAmazonS3Exception(ex, "Perform Action");
				return false;
			}
			catch (Exception ex)
			{
				var r = LogManager.LogSilentError(ex);
				return false;
			}
		}

		/// <summary>
		/// Copies a folder by rewriting the source prefix. Example: source "docs/" to destination
		/// "backup/docs/" maps "docs/a/b.txt" to "backup/docs/a/b.txt". It stops at the first
		/// failure, leaving whatever was already copied. An empty listing returns false.
		/// </summary>
		private bool CopyDirectory(string sourceBucket, string sourceKey, string destinationBucket, string destinationKey)
		{
			if (string.IsNullOrEmpty(sourceBucket) ||
				string.IsNullOrEmpty(sourceKey) ||
				string.IsNullOrEmpty(destinationBucket) ||
				string.IsNullOrEmpty(destinationKey))
			{
				return false;
			}

			if (!destinationKey.EndsWith("/"))
				return false;

			// Creates every marker along the destination key ("backup/" and "backup/docs/") before
			// any content is copied.
			if (!CreateDirectory(destinationBucket, destinationKey))
				return false;

			var objectPaths = ReorderPaths(GetS3Files(sourceBucket, sourceKey));

			if (objectPaths == null || objectPaths.Length < 1)
				return false;

			foreach (var objectPath in objectPaths)
			{
				// The source's own marker is skipped because CreateDirectory above already made
				// the matching destination marker.
				if (!string.Equals(objectPath, sourceKey))
				{
					var destination = Path.Combine(destinationKey, objectPath.Substring(sourceKey.Length));
					if (objectPath.EndsWith("/"))
					{
						if (!CreateDirectory(destinationBucket, destination))
							return false;
					}
					else
					{
						if (!CopyObject(sourceBucket, objectPath, destinationBucket, destination))
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Copies, or moves when isMove is set, the S3 paths on this controller's pasteboard into
		/// the folder or bucket represented by the node, using server-side copies on a background
		/// task. When paths are given they are used instead of the pasteboard.
		/// </summary>
		private void Download(FtpNode fileOrDirectoryNode, bool isMove, string[] paths = null)
		{

			if (fileOrDirectoryNode == null || fileOrDirectoryNode.IsRoot)
				return;
			
			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(PasteboardType);
			}

			if (paths == null || paths.Length < 1)
				return;
			var t = Task.Run(() =>
			{
				var list = new List<FtpNode>();
				// For a bucket node this key is "", so items land at the bucket top level.
				var destinationKey = GetKey(fileOrDirectoryNode.Path);
				foreach (var path in paths)
				{
					var destination = destinationKey;
					// Example: folder path "docs/a/" pasted into "photos/2020/" targets "2020/a/",
					// and file "docs/x.txt" targets "2020/x.txt".
					if (path.EndsWith("/", StringComparison.InvariantCulture))
						destination = Path.Combine(destination, new DirectoryInfo(path).Name) + "/";
					else
						destination = Path.Combine(destination, Path.GetFileName(path));

					var sourceBucket = GetBucket(path);
					var sourceKey = GetKey(path);
					// A folder is never moved into itself or its own subtree. Example: moving
					// "docs/a/" into "docs/a/b/" targets "a/b/a/", which starts with "a/", so the
					// item is skipped.
					if (isMove && sourceKey.EndsWith("/", StringComparison.Ordinal) && string.Equals(sourceBucket, GetBucket(fileOrDirectoryNode)) && destination.StartsWith(sourceKey, StringComparison.Ordinal))
						continue;
					// Evaluated left to right: the source is deleted only after a successful copy
					// in move mode, and only a successful delete queues its parent for refresh.
					if (CopyObject(sourceBucket, sourceKey, GetBucket(fileOrDirectoryNode), destination) && isMove && DeleteFileOrDirectory(sourceBucket, sourceKey))
					{
						// Example: "docs/a/x.txt" gives parent path "docs/a/". Only a node already
						// loaded in the tree is found and refreshed, and each parent is refreshed
						// once.
						var parent = FindNode(Path.GetDirectoryName(path.TrimEnd('/')) + "/");
						if (parent != null)
							if (!list.Contains(parent))
								list.Add(parent);
					}
				}

				foreach (var result in list)
					result.RefreshChildren();
				
				fileOrDirectoryNode.RefreshChildren(); 
			});
		}

		/// <summary>
		/// Creates one empty marker object per "/"-terminated prefix: "a/b/c/" creates "a/",
		/// "a/b/", "a/b/c/". Text after the last "/" is not created. It returns false as soon as
		/// a marker fails.
		/// </summary>
		private bool CreateDirectory(string bucketName, string path)
		{
			// An empty path counts as success, so callers whose key is the bucket top level carry
			// on.
			if (string.IsNullOrEmpty(path))
				return true;

			var delimiter = "/";
			var remaining = path;
			var current = string.Empty;
			while (remaining.Contains(delimiter))
			{
				// Each pass moves one segment and its "/" from remaining onto current. Example:
				// "a/b" creates only "a/", and its loop ends with "b" left over.
				current += remaining.Substring(0, remaining.IndexOf(delimiter, StringComparison.InvariantCulture) + 1);
				remaining = remaining.Remove(0, remaining.IndexOf(delimiter, StringComparison.InvariantCulture) + 1);
				if (!CreateEmptyFolder(bucketName, current))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Writes a zero-length object under the given key. With a trailing "/" it then lists as a
		/// folder in AddButtonClick.
		/// </summary>
		private bool CreateEmptyFolder(string bucketName, string fileName)
		{
			if (bucketName == null)
				return false;

			if (string.IsNullOrEmpty(fileName))
				return false;

			try
			{
				var putRequest = new Amazon.S3.Model.PutObjectRequest();
				putRequest.BucketName = bucketName;
				putRequest.Key = fileName;
				putRequest.ContentBody = "";
				awsClient.PutObjectAsync(putRequest).Wait();
				return true;

			}
			catch (Amazon.S3.AmazonS3Exception amazonS3Exception)
			{
				S3Manager.ManageAmazonS3Exception(amazonS3Exception, "Create Folder");
				return false;
			}
			catch (Exception ex)
			{
				var r = LogManager.LogSilentError(ex);
				return false;
			}
		}

		/// <summary>
		/// Asks for confirmation, then deletes on a background task and refreshes each distinct
		/// parent once. A node whose Parent is null (the root) is skipped. A bucket node has key
		/// "", so deleting it empties and removes the bucket.
		/// </summary>
		private void DeleteButtonClick(FtpNode[] nodes)
		{
			if (nodes == null || nodes.Length < 1)
				return;

			if (UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) == System.Windows.Forms.DialogResult.No)
				return;

			var parents = new List<FtpNode>();
			Task.Run(() =>
			{
				foreach (var node in nodes)
				{
					if (node != null && node.Parent != null && DeleteFileOrDirectory(GetBucket(node), GetKey(node)))
					{
						var parent = node.Parent;
						if (parent != null)
							if (!parents.Contains(parent))
								parents.Add(parent);
					}
				}

				foreach (var result in parents)
					result.RefreshChildren();
			});
		}

		/// <summary>
		/// For a folder, its contents are deleted first and then its own marker through
		/// DeleteObject. The returned result comes only from that final DeleteObject call.
		/// </summary>
		private bool DeleteFileOrDirectory(string bucketName, string key)
		{
			if (string.IsNullOrEmpty(bucketName))
				return false;

			if (key.EndsWith("/"))
			{
				DeleteDirectory(bucketName, key);
			}

			return DeleteObject(bucketName, key);
		}

		/// <summary>
		/// Deletes every key under the folder prefix except the folder's own marker, in
		/// ReversePaths order, and stops at the first failure.
		/// </summary>
		private bool DeleteDirectory(string bucketName, string key)
		{
			if (string.IsNullOrEmpty(bucketName))
				return false;

			if (!key.EndsWith("/"))
				return false;

			var objectPaths = ReversePaths(GetS3Files(bucketName, key));

			if (objectPaths == null || objectPaths.Length < 1)
				return false;

			foreach (var objectPath in objectPaths)
			{
				if (!string.Equals(objectPath, key))
				{
					if (!DeleteObject(bucketName, objectPath))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// An empty fileName means the bucket itself: every listed key is deleted page by page,
		/// then the bucket. Errors are reported through ThreadManager.Invoke because this runs on
		/// background tasks.
		/// </summary>
		private bool DeleteObject(string bucketName, string fileName)
		{
			try
			{
				if (string.IsNullOrEmpty(fileName))
				{
					var request = new ListObjectsRequest
					{
						BucketName = bucketName
					};
					ListObjectsResponse response;
					do
					{
						response = awsClient.ListObjectsAsync(request).Result;
						foreach (var s3Object in response.S3Objects)
							awsClient.DeleteObjectAsync(new DeleteObjectRequest {BucketName = bucketName, Key = s3Object.Key}).Wait();


						// Paging continues with the next marker for as long as the response
						// reports truncation.
						request.Marker = response.NextMarker;
					} while (response.IsTruncated == true);

					var deleteBucketRequest = new DeleteBucketRequest
					{
						BucketName = bucketName
					};
					var result = awsClient.DeleteBucketAsync(deleteBucketRequest).Result;
					return true;
				}
				else
				{
					var deleteObjectRequest = new DeleteObjectRequest
					{
						BucketName = bucketName,
						Key = fileName
					};
					awsClient.DeleteObjectAsync(deleteObjectRequest).Wait();
					return true;
				}

			}
			catch (Amazon.S3.AmazonS3Exception s3Exception)
			{
				ThreadManager.Invoke(() => S3Manager.ManageAmazonS3Exception(s3Exception, Strings.DeleteFolder()), false, false);
				return false;

			}
			catch (Exception ex)
			{
				ThreadManager.Invoke(() => {
					var r = LogManager.LogSilentError(ex);
				}, false, false);
				return false;
			}

		}

		private bool DownloadDirectory(string key, string bucketName, string saveToPath)
		{
			return false;
		}

		/// <summary>
		/// Downloads one object into saveToPath under the key's file name. Validation and S3 errors
		/// are shown through ThreadManager.Invoke because this runs on a background task.
		/// </summary>
		private bool DownloadFile(string key, string bucketName, string saveToPath)
		{
			var errorMessage = MsgResources.UnableToDownloadTheFileSpace + Path.GetFileName(key);
			if (string.IsNullOrEmpty(key))
			{
				ThreadManager.Invoke(() => UIManager.ShowErrorMessage(errorMessage, null, null), false, false);
				return false;
			}

			if (string.IsNullOrEmpty(saveToPath) || !Directory.Exists(saveToPath))
			{
				ThreadManager.Invoke(() => UIManager.ShowErrorMessage(errorMessage, null, null), false, false);
				return false;
			}

			var localPath = Path.Combine(saveToPath, Path.GetFileName(key));

			try
			{
				var getRequest = new GetObjectRequest
				{
					BucketName = bucketName,
					Key = key
				};
				using (var response = awsClient.GetObjectAsync(getRequest).Result)
				{
					using (var responseStream = response.ResponseStream)
					{
						// The object is already requested at this point. overwrite starts as
						// Cancel, so the existing file is kept unless the prompt changes it.
						if (File.Exists(localPath))
						{
							var overwrite = System.Windows.Forms.DialogResult.Cancel;
							ThreadManager.Invoke(() => overwrite = UIManager.ShowOKCancelWarningMessage(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwiteIt), false, false);
							if (overwrite == System.Windows.Forms.DialogResult.Cancel)
								return false;
						}

						using (var fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write))
						{
							// Copies in 32 KB chunks. The last Read returns 0, writes nothing and
							// ends the loop.
							var buffer = new byte[32768];
							int bytesRead;
							do
							{
								bytesRead = responseStream.Read(buffer, 0, buffer.Length);
								fileStream.Write(buffer, 0, bytesRead);
							} while (bytesRead > 0);
							fileStream.Flush();
						}
					}
				}
				return true;
			}
			catch (Amazon.S3.AmazonS3Exception amazonS3Exception)
			{
				ThreadManager.Invoke(() => S3Manager.ManageAmazonS3Exception(amazonS3Exception, "Download File"), false, false);
				return false;
			}
			catch (Exception ex)
			{
				ThreadManager.Invoke(() =>
				{
					var r = LogManager.LogSilentError(ex);
					var f = UIManager.ShowErrorMessage(errorMessage, null, null);
				}, false, false);
				return false;
			}
		}

		/// <summary>
		/// Downloads S3 paths from the pasteboard, or from a drop, into a local folder node. Paths
		/// ending in "/" go to DownloadDirectory and others to DownloadFile, and the local node is
		/// refreshed on the UI thread afterward.
		/// </summary>
		private void DownloadToLocal(PathNode fileOrDirectoryNode, string[] paths = null)
		{
			if (fileOrDirectoryNode == null)
				return;

			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(PasteboardType);
			}

			if (paths == null || paths.Length < 1)
				return;

			var t = Task.Run(() =>
			{
				foreach (var path in paths)
				{
					if (!string.IsNullOrEmpty(path))
					{
						if (path.EndsWith("/", StringComparison.InvariantCulture))
						{
							var id = DownloadDirectory(GetKey(path), GetBucket(path), fileOrDirectoryNode.Path);
						}
						else
						{
							var id = DownloadFile(GetKey(path), GetBucket(path), fileOrDirectoryNode.Path);
						}
					}
				}

				ThreadManager.Invoke(() => fileOrDirectoryNode.RefreshChildren(), false, false);
			});
		}

		/// <summary>
		/// Disposes any previous client and builds a new one from the connection and its configured
		/// region.
		/// </summary>
		private void RefreshEmbeddedS3View()
		{
			awsClient?.Dispose();
			awsClient = S3Manager.GetS3Client(s3Connection, S3Manager.AmazonRegionEndpointToRegionEndpoint(s3Connection.AmazonRegionEndpoint));
		}

		/// <summary>
		/// Child loader given to every bucket and folder node. It lists keys under the node's
		/// prefix and keeps one entry per immediate child. Example: for prefix "2020/", the keys
		/// "2020/", "2020/a.jpg", "2020/trip/" and "2020/trip/b.jpg" give file "a.jpg" and a single
		/// folder "trip/".
		/// </summary>
		private void AddButtonClick(object sender, EventArgs e)
		{
			var node = sender as FtpNode;
			if (node == null || node.IsRoot || node.Leaf)
				return;

			Task.Run(() =>
			{
				var results = new List<FtpNode>();

				try
				{
					var bucketName = GetBucket(node);
					if (string.IsNullOrEmpty(bucketName))
					{
						return;
					}
					
					var folderName = GetKey(node);
					if (folderName == null)
					{
						return;
					}

					// When the connection forces a bucket, every other bucket loads no children.
					if (!string.IsNullOrEmpty(Connection.S3.ForcedBucket))
					{
						if (Connection.S3.ForcedBucket != bucketName)
							return;
					}

					var directories = new List<string>();
					try
					{
						var request = new ListObjectsRequest();
						request.BucketName = bucketName;
						request.Prefix = folderName;

						var addedList = new List<string>();
						do
						{
							var response = awsClient.ListObjectsAsync(request).Result;

							foreach (var s3Object in response.S3Objects)
							{
								var currentKey = s3Object.Key;
								if (currentKey.StartsWith(folderName, StringComparison.InvariantCulture))
									currentKey = currentKey.Remove(0, folderName.Length);

								// The folder's own marker becomes empty after the prefix is
								// stripped and is not shown.
								if (string.IsNullOrEmpty(currentKey))
									continue;

								var isDirectory = s3Object.Key.EndsWith("/", StringComparison.InvariantCulture);
								var delimiterIndex = currentKey.IndexOf("/", StringComparison.InvariantCulture);
								// A "/" before the last character means the key lies deeper than
								// one level, so only its first segment is kept, as a folder. A key
								// like "trip/" with only a trailing "/" is already a direct
								// folder.
								if (delimiterIndex > -1 && delimiterIndex < currentKey.Length - 1)
								{
									var command = currentKey.Substring(0, delimiterIndex);
									// directories remembers folders derived from deeper keys, and
									// addedList (checked below) remembers folder entries already
									// added. Together they keep a folder from appearing twice,
									// whichever of its marker or its contents is listed first.
									if (ChildIsInPaths(addedList, command) || directories.Contains(command))
										continue;

									directories.Add(command);
									currentKey = command + "/";
									isDirectory = true;
								}

								if (ChildIsInPaths(addedList, currentKey))
									continue;

								FtpNode stationNode;
								if (isDirectory)
								{
									addedList.Add(currentKey);
									// Path.Combine skips the empty folder key of a bucket node.
									// Example: "photos" + "" + "trip/" gives "photos/trip/".
									stationNode = new FtpNode(
										currentKey.TrimEnd('/'),
										Path.Combine(bucketName, folderName, currentKey),
										_folderImage,
										node,
										AddButtonClick,
										ChangeNodeName);
								}
								else
								{
									var extension = Path.GetExtension(currentKey);
									var size = s3Object.Size;
									// When LastModified cannot be read the date stays
									// DateTime.MinValue.
									var lastModified = DateTime.MinValue;
									try
									{
										lastModified = s3Object.LastModified.GetValueOrDefault();
									}
									catch (Exception)
									{
									}
									stationNode = new FtpNode(
										currentKey,
										Path.Combine(bucketName, folderName, currentKey),
										NSWorkspace.SharedWorkspace.IconForFileType(extension),
										node,
										size.GetValueOrDefault(),
										lastModified,
										AddButtonClick,
										ChangeNodeName);
								}

								results.Add(stationNode);
							}
							if (response.IsTruncated == true)
							{
								request.Marker = response.NextMarker;
							}
							else
							{
								request = null;
							}
						} while (request != null);
					}
					catch (Amazon.S3.AmazonS3Exception amazonS3Exception)
					{
						ThreadManager.Invoke(() => S3Manager.ManageAmazonS3Exception(amazonS3Exception, "Refresh S3 Files"));
					}
					catch (Exception ex)
					{
						ThreadManager.Invoke(() =>
						{
							LogManager.LogSilentError(ex);
						});
					}
				}
				finally
				{
					// Runs even after errors, so the node's children are always replaced, with a
					// partial or empty list when listing failed.
					ThreadManager.Invoke(() => node.RefreshChildren(results.ToArray()));
				}
			});
		}

		private void RefreshRootFiles(object sender, EventArgs e)
		{
			// The client is rebuilt before the root check, so any call here resets the client even
			// for a non-root sender.
			RefreshEmbeddedS3View();
			var node = sender as FtpNode;
			if (node == null || !node.IsRoot)
				return;

			Task.Run(() =>
			{
				var results = new List<FtpNode>();
				try
				{
					// Each bucket is shown only when its location can be read. A bucket whose
					// location request throws is left out of the list.
					var request = awsClient.ListBucketsAsync().Result;
					foreach (var s3Bucket in request.Buckets)
					{
						if (!string.IsNullOrEmpty(Connection.S3.ForcedBucket))
						{
							if (Connection.S3.ForcedBucket != s3Bucket.BucketName)
								continue;
						}
                        try
                        {
							var getBucketLocationRequest = new GetBucketLocationRequest();
							getBucketLocationRequest.BucketName = s3Bucket.BucketName;
							var location = awsClient.GetBucketLocationAsync(getBucketLocationRequest).Result.Location;
							// Label "name (region)", or just the name when the location is empty.
							// The node path is "name/".
							var displayLocation = string.IsNullOrEmpty(location.Value) ? s3Bucket.BucketName : $"{s3Bucket.BucketName} ({location.Value})";

							results.Add(new FtpNode(displayLocation,
								s3Bucket.BucketName + "/",
								Managers.ImageResources.S3BucketSmall,
								node, AddButtonClick, ChangeNodeName));
                        }
                        catch
						{
							//Ignore
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
				}
				finally
				{
					ThreadManager.Invoke(() => node.RefreshChildren(results.ToArray()));
				}
			});
		}

		/// <summary>
		/// Renames by copying to the new key and then deleting the old one, on the calling thread.
		/// Nodes whose Parent or grandparent is null (the root and buckets) are refused. Example:
		/// "2020/trip/" renamed "travel" becomes "2020/travel/", and "a.jpg" renamed "b.jpg"
		/// becomes "b.jpg". The result of the delete is not checked.
		/// </summary>
		private bool RenameNode(FtpNode node, string newName)
		{
			if (node == null || node.Parent == null || node.Parent.Parent == null)
				return false;

			var bucketName = GetBucket(node);
			if (string.IsNullOrEmpty(bucketName))
				return false;

			var oldKey = GetKey(node);
			if (string.IsNullOrEmpty(oldKey))
				return false;

			if (string.IsNullOrEmpty(newName))
				return false;

			var isDirectory = oldKey.EndsWith("/", StringComparison.InvariantCulture);
			var trimmedKey = oldKey.Trim('/');
			var newKey = newName;
			if (trimmedKey.Contains("/"))
				newKey = Path.Combine(trimmedKey.Substring(0, trimmedKey.LastIndexOf('/')), newName);

			if (isDirectory)
				newKey += "/";

			if (!CopyObject(bucketName, oldKey, bucketName, newKey))
				return false;

			DeleteFileOrDirectory(bucketName, oldKey);
			node.Parent.RefreshChildren();
			return true;
		}

		/// <summary>
		/// Renaming a node in the outline renames its object (RenameNode: copy, then delete).
		/// </summary>
		private void ChangeNodeName(object sender, FtpNode.RenameEventArgs e)
		{
			RenameNode(sender as FtpNode, e.NewName);
		}

		/// <summary>
		/// The loaded node of the remote tree whose path is the given one; null when none is.
		/// </summary>
		private FtpNode FindNode(string path)
		{
			var nodes = new List<FtpNode> { rootNode };
			// Breadth-first walk that appends children while iterating. Only children already
			// loaded into nodes are searched.
			for (var i = 0; i < nodes.Count; i++)
			{
				if (nodes[i] == null)
					continue;
				if (string.Equals(nodes[i].Path, path))
					return nodes[i];
				nodes.AddRange(nodes[i].Children.ToManagedArray<FtpNode>());
			}

			return null;
		}

		/// <summary>
		/// Uploads the local files and folders into the node's bucket and folder, then refreshes the node.
		/// </summary>
		private void UploadPaths(FtpNode fileOrDirectoryNode, string[] paths)
		{
			foreach (var path in paths)
			{
				// Directory.Exists decides between folder and file upload. Both go into the node's
				// bucket under the node's folder key.
				if (Directory.Exists(path))
					UploadDirectory(path, GetBucket(fileOrDirectoryNode), GetKey(fileOrDirectoryNode));
				else
					UploadFile(path, GetBucket(fileOrDirectoryNode), GetKey(fileOrDirectoryNode));
			}

			ThreadManager.Invoke(() => fileOrDirectoryNode.RefreshChildren(), false, false);
		}

		/// <summary>
		/// Remote nodes dropped on the local explorer are downloaded into the folder they were dropped on.
		/// </summary>
		private bool OnDragDrop(NSDraggingInfo info, PathNode node)
		{
			var paths = info?.DraggingPasteboard?.GetStringForType(CopyDragUTI);
			if (node == null || string.IsNullOrEmpty(paths))
				return false;

			// The drag string holds newline-separated "bucket/key" paths, and empty lines are
			// dropped.
			DownloadToLocal(node, paths.Split('\n', StringSplitOptions.RemoveEmptyEntries));
			return true;
		}

		private bool UploadDirectory(string directoryPath, string bucketName, string saveToPath)
		{
			return false;
		}

		private bool UploadFile(string fileName, string bucketName, string saveToPath)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			if (string.IsNullOrEmpty(bucketName) || string.IsNullOrEmpty(saveToPath))
				return false;

			if (!File.Exists(fileName))
				return false;

			// The key is the node's folder key plus the local file name. Example: "2020/" and
			// "/tmp/a.jpg" give "2020/a.jpg". An empty folder key returns false above.
			var keyName = Path.Combine(saveToPath, Path.GetFileName(fileName));

			try
			{
				var putRequest = new Amazon.S3.Model.PutObjectRequest();
				putRequest.FilePath = fileName;
				putRequest.BucketName = bucketName;
				putRequest.Key = keyName;
				awsClient.PutObjectAsync(putRequest).Wait();
				return true;
			}
			catch (Amazon.S3.AmazonS3Exception amazonS3Exception)
			{
				S3Manager.ManageAmazonS3Exception(amazonS3Exception, "Upload File");
				return false;
			}
			catch (Exception ex)
			{
				var r = LogManager.LogSilentError(ex);
				return false;
			}
		}

		/// <summary>
		/// Uploads local paths from the explorer's pasteboard, or the given ones, into a bucket or
		/// folder node on a background task. Files and the root are refused as targets.
		/// </summary>
		private void Upload(FtpNode fileOrDirectoryNode, string[] paths = null)
		{
			if (fileOrDirectoryNode == null)
				return;

			if (fileOrDirectoryNode.Leaf || fileOrDirectoryNode.IsRoot)
				return;

			if (paths == null)
			{
				paths = FileHelper.GetPathsFromPasteboard(feLocalFileExplorer.PasteboardType);
			}

			if (paths == null || paths.Length < 1)
				return;

			var t = Task.Run(() => UploadPaths(fileOrDirectoryNode, paths));
		}

		/// <summary>
		/// Lets the local explorer enable Paste when S3 paths copied here are on the pasteboard.
		/// </summary>
		private bool CanPasteFromOutside()
		{
			return CheckS3PasteboardType();
		}

		private void PasteFromOutside(PathNode folderNode)
		{
			if (NSPasteboard.GeneralPasteboard.GetDataForType(PasteboardType) != null)
			{
				DownloadToLocal(folderNode);
			}
		}

		/// <summary>
		/// The local explorer accepts a drop only when it comes from this outline, and treats it as
		/// a copy.
		/// </summary>
		private NSDragOperation OnValidateDrop(NSDraggingInfo sender)
		{
			if (sender.DraggingPasteboard.GetDataForType(CopyDragUTI) != null)
				return NSDragOperation.Copy;
			return NSDragOperation.None;
		}
		
		/// <summary>
		/// Returns every key under a "/"-terminated prefix, the folder's own marker included,
		/// following truncated pages. A name without a trailing "/" gives an empty array.
		/// </summary>
		private string[] GetS3Files(string bucketName, string fileOrDirectoryName)
		{
			var result = new List<string>();
			if (fileOrDirectoryName.EndsWith("/"))
			{
				var request = new ListObjectsRequest();
				request.BucketName = bucketName;
				request.Prefix = fileOrDirectoryName;

				do
				{
					var response = awsClient.ListObjectsAsync(request).Result;

					foreach (var s3Object in response.S3Objects)
					{
						result.Add(s3Object.Key);
					}

					if (response.IsTruncated == true)
						request.Marker = response.NextMarker;
					else
						request = null;
				} while (request != null);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Linear scan of the visible rows for the node whose Path equals key. Returns -1 when no
		/// such row is shown.
		/// </summary>
		private int GetIndexFromKey(string key)
		{
			var index = 0;
			while (index < ovRemoteFiles.RowCount)
			{
				var row = ovRemoteFiles.ItemAtRow(index) as NSTreeNode;
				var itemNode = (row == null ? null : row.RepresentedObject as FtpNode);

				if (itemNode != null)
				{
					if (string.Equals(itemNode.Path, key))
					{
						return index;
					}
				}
				index++;
			}

			return -1;
		}

		/// <summary>
		/// Copies paths of items inside buckets to this controller's pasteboard. If any selected
		/// node is the root or a bucket, nothing is copied.
		/// </summary>
		[Action ("mnuCopyClick:")]
		private void mnuCopyClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length == 0)
				return;

			if (nodes.Any(x => x.IsRoot || x.Parent == null || x.Parent.Parent == null))
				return;
			var list = new List<string>();

			foreach (var nd in nodes)
			{
				if (nd.Parent != null)
					list.Add(nd.FormattedFolderPath);
			}

			if (list.Count <= 0)
				return;

			FileHelper.CopyPaths(list.ToArray(), PasteboardType);
		}

		/// <summary>
		/// The root cannot be deleted, but buckets can, which removes the bucket and everything in
		/// it.
		/// </summary>
		[Action ("mnuDeleteClick:")]
		private void mnuDeleteClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length < 1)
				return;

			if (nodes.Any(x => x.IsRoot))
				return;

			DeleteButtonClick(nodes);
		}

		/// <summary>
		/// The target is the clicked row, falling back to the first selected node, and must be a
		/// bucket or folder. The S3 pasteboard items are then moved into it.
		/// </summary>
		[Action ("mnuMoveClick:")]
		private void mnuMoveClick(NSObject sender)
		{
			var node = this.ClickedRowData;
			if (node == null)
			{
				if (this.SelectionData.Length != 0)
					node = this.SelectionData[0];
			}

			if (node == null || node.Leaf || node.IsRoot)
				return;

			if (NSPasteboard.GeneralPasteboard.GetDataForType(PasteboardType) != null)
				Download(node, true);
		}

		/// <summary>
		/// Enabled only when the root is among the selected nodes. On AWS the client first moves to
		/// the chosen region, then the bucket is created and the root refreshed, which rebuilds the
		/// client from the connection's region.
		/// </summary>
		[Action ("mnuNewContainerClick:")]
		private void mnuNewContainerClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length < 1)
				return;

			var node = nodes.FirstOrDefault(x => x.IsRoot);
			if (node == null)
				return;

			var dlgNewBucket = new S3BucketSettingsViewController(s3Connection.S3Provider);
			if (dlgNewBucket.ShowDialog(View.Window) == System.Windows.Forms.DialogResult.OK)
			{
				var region = S3Manager.GetAwsRegionFromEndpoint(dlgNewBucket.Region, Connection.S3.S3Provider);
				SetRegion(region);
				S3Manager.CreateBucket(Connection.S3, awsClient, dlgNewBucket.Name, dlgNewBucket.Region);
				node.RefreshChildren();
			}
		}

		[Action ("mnuNewFolderClick:")]
		private void mnuNewFolderClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length < 1)
				return;

			var node = nodes[0];
			if (node == null)
				return;

			var name = Kernel.UIService.ShowTextFieldDialog(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuNewFolder);
			if (string.IsNullOrEmpty(name))
				return;

			// Example: node "photos/2020/" has key "2020/", and the name "trip" creates markers
			// "2020/" and "2020/trip/".
			var fullName = GetKey(node) + name + "/";

			if (CreateDirectory(GetBucket(node), fullName))
			{
				node.RefreshChildren();
			}
		}

		[Action ("mnuPasteClick:")]
		private void mnuPasteClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length < 1)
				return;

			var node = nodes[0];
			if (node == null || node.Leaf || node.IsRoot)
				return;

			// Both checks run, so local files and S3 paths on the pasteboard at the same time are
			// both pasted.
			if (NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null)
				Upload(node);

			if (NSPasteboard.GeneralPasteboard.GetDataForType(PasteboardType) != null)
				Download(node, false);
		}

		[Action ("mnuRefreshClick:")]
		private void mnuRefreshClick(NSObject sender)
		{
			var nodes = this.SelectionData;
			if (nodes == null || nodes.Length < 1)
				return;

			nodes.ForEach(x => x.RefreshChildren());
		}

		/// <summary>
		/// Makes the clicked node editable and starts editing column 0. FileNameDelegate clears
		/// CanRename when editing ends, and the new name reaches RenameNode through ChangeNodeName.
		/// </summary>
		[Action ("mnuRenameClick:")]
		private void mnuRenameClick(NSObject sender)
		{
			var index = this.GetIndexFromKey(this.ClickedRowData.Path);
			if (index > -1)
			{
				var node = ovRemoteFiles.ItemAtRow(index) as NSTreeNode;
				var result = (node == null ? null : node.RepresentedObject as FtpNode);

				if (result != null)
				{
					result.CanRename = true;
					ovRemoteFiles.EditColumn(0, index, new NSEvent(), true);
				}
			}
		}

		/// <summary>
		/// These four predicates enable the keyboard and menu actions registered in AwakeFromNib.
		/// </summary>
		private bool CanDelete()
		{
			return SelectionData.Length != 0 && !SelectionData.Any(x => x.IsRoot);
		}

		private bool CanCopy()
		{
			return SelectionData.Length != 0 && !SelectionData.Any(x => x.IsRoot);
		}

		private bool CanPaste()
		{
			return (CheckS3PasteboardType() || CheckLocalPasteboardType()) && SelectionData.Length != 0;
		}

		private bool CanMove()
		{
			return CheckS3PasteboardType() && SelectionData.Length != 0;
		}
		#endregion

		private class FileOutlineViewDataSource : NSOutlineViewDataSource
		{
			readonly EmbeddedS3ViewController _controller;
			public FileOutlineViewDataSource(EmbeddedS3ViewController controller)
			{
				_controller = controller;
			}

			/// <summary>
			/// Drops are accepted only on a bucket or folder. Drags from this outline are treated
			/// as moves, and local explorer drags as copies.
			/// </summary>
			public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
			{
				var nsNode = item as NSTreeNode;
				if (nsNode == null)
					return NSDragOperation.None;
				var pathNode = nsNode.RepresentedObject as FtpNode;
				if (pathNode == null || pathNode.Parent == null || pathNode.Leaf)
					return NSDragOperation.None;

				if (info.DraggingPasteboard.GetDataForType(_controller.CopyDragUTI) != null)
					return NSDragOperation.Move;
	            if (info.DraggingPasteboard.GetDataForType(_controller.feLocalFileExplorer.DragUTI) != null)
	                return NSDragOperation.Copy;

	            return NSDragOperation.None;
			}
		}

		private class FileOutlineViewDelegate : NSOutlineViewDelegate
		{
			public FileOutlineViewDelegate()
			{
			}
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var nsNode = item as NSTreeNode;
				if (nsNode == null)
					return new NSView();
				var node = nsNode.RepresentedObject as FtpNode;
				if (node == null)
					return new NSView();

				// Column identifiers pick the cell: "bucket" shows the node's Path, icon and
				// rename state, "date" shows the modified date, and any other identifier shows the
				// size.
				if (tableColumn.Identifier.Equals("bucket"))
				{
					var view = outlineView.MakeView("S3NameView", this) as NSTableCellView;
					view.TextField.Delegate = new FileNameDelegate(node);
					view.TextField.Bind(new NSString("value"), node, "Path", new NSDictionary());
					view.TextField.Bind(new NSString("editable"), node, "CanRename", new NSDictionary());
					view.TextField.Bind(new NSString("toolTip"), node, "CanRename", new NSDictionary());
					view.ImageView.Bind(new NSString("image"), node, "Icon", new NSDictionary());
					return view;
				}
				else if (tableColumn.Identifier.Equals("date"))
				{
					var view = outlineView.MakeView("S3DateView", this) as NSTableCellView;
					view.TextField.Bind(new NSString("value"), node, "LastModifiedDate", new NSDictionary());
					return view;
				}


				var view2 = outlineView.MakeView("S3SizeView", this) as NSTableCellView;
				view2.TextField.Bind(new NSString("value"), node, "SizeSort", new NSDictionary());
				return view2;
			}

			public override NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item)
			{
				return new TableRowView();
			}

			/// <summary>
			/// A node marked RefreshOnExpand reloads its children on the first expansion only,
			/// because the flag is then cleared.
			/// </summary>
			public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
			{
				var nsNode = item as NSTreeNode;
				if (nsNode == null)
					return false;
				var node = nsNode.RepresentedObject as FtpNode;
				if (node == null)
					return false;

				if (node.RefreshOnExpand)
				{
					node.RefreshChildren();
					node.RefreshOnExpand = false;
				}

				return true;
			}

			/// <summary>
			/// ShouldWhiten is recomputed on every draw. It is true only for a selected row while
			/// its outline is first responder in the key window of the active application.
			/// </summary>
			private class TableRowView : NSTableRowView
			{
				private bool shouldWhiten;
				[Export ("shouldWhiten")]
				private bool ShouldWhiten{
					get { return shouldWhiten; }
					set {
						if (shouldWhiten != value) {
							WillChangeValue ("ShouldWhiten");
							shouldWhiten = value;
							DidChangeValue ("ShouldWhiten");
						}
					}
				}

				public TableRowView()
				{

				}

				public override void DrawRect(CoreGraphics.CGRect dirtyRect)
				{
					ShouldWhiten = Selected &&
						Window.FirstResponder == Superview &&
						Window.IsKeyWindow && NSApplication.SharedApplication.Active;

					base.DrawRect(dirtyRect);
				}
			}
		}

		/// <summary>
		/// Leaves rename mode once editing of the name field ends.
		/// </summary>
		private class FileNameDelegate : NSTextFieldDelegate
		{
			private readonly FtpNode _node;
			public FileNameDelegate(FtpNode node)
			{
				_node = node;
			}
			public override void EditingEnded(NSNotification notification)
			{
				_node.CanRename = false;
			}
		}

		private class FileMenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedS3ViewController _controller;
			public FileMenuDelegate(EmbeddedS3ViewController controller)
			{
				_controller = controller;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{

			}

			/// <summary>
			/// Recomputes the bound flags just before the menu shows. A bucket is a node whose
			/// parent is the root, that is, whose grandparent is null. Paste is offered for either
			/// pasteboard type, and Move only for S3 paths.
			/// </summary>
			public override void MenuWillOpen(NSMenu menu)
			{
				_controller.SelectionContainsRoot = _controller.SelectionData.Any(x => x.IsRoot);
				_controller.SelectionContainsBucket = _controller.SelectionData.Any(x => x.Parent != null && x.Parent.Parent == null);
				_controller.HasRemoteSelection = _controller.SelectionData.Length != 0;
				_controller.RemoteClickedRowIsDirectory = _controller.ClickedRowData != null && !_controller.ClickedRowData.Leaf;
				_controller.CanMoveRemote = _controller.CheckS3PasteboardType();
				_controller.CanPasteRemote = _controller.CanMoveRemote || _controller.CheckLocalPasteboardType();
			}
		}
	}
}
