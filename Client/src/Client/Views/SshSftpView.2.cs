/*
 * Shows a local file tree and a remote SFTP tree side by side for an SSH terminal session and
 * moves files between them by drag and drop. Connect builds the local tree, rooted at the user
 * profile, and then the SFTP tree, whose client is linked to the terminal. Disconnect disposes
 * both trees and sets them to null, so Refresh and the drop handlers need an earlier Connect.
 * Transfers report through the Progress, AddProgress, ProgressCompleted and RemoveProgress events,
 * keyed by the id the SFTP tree returns. SFTP log messages are appended to a file when the
 * connection's terminal settings enable it.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Client.Views
{
    public class SshSftpView : BaseView
    {
        [Utils.UI] private readonly FileChooserButton fcbLocalFiles = null;
        [Utils.UI] private readonly Paned paned = null;
        [Utils.UI] private readonly ScrolledWindow localFilesWindow = null;
        [Utils.UI] private readonly ScrolledWindow externFilesWindow = null;
        [Utils.UI] private readonly TreeStore storeExternFolders = null;

        public event Action<nint, ulong, ulong> Progress;
        public event Action<nint> ProgressCompleted;
        public event Action<nint, string, string, string, ulong, bool> AddProgress;
        public event Action<nint> RemoveProgress;

        private readonly XtermSsh loadedTerminal;
        private readonly Business.Connection loadedConnection = null;
        private bool startingLocationHandled;
        private bool panedPositionSetted;
        public bool ShowFileInTreeView { get; set; }
        /// <summary>
        /// False before Connect and after Disconnect, because sftpTreeView is null then.
        /// </summary>
        public bool Connected => sftpTreeView?.IsConnected == true;

        /// <summary>
        /// Hides the base Visible. The first time the view is shown, the splitter is moved after
        /// the next draw to half the paned's allocated height, for example 300 for a height of 600.
        /// </summary>
        public new bool Visible
        {
            get { return base.Visible; }
            set
            {
                if (value && !panedPositionSetted)
                {
                    this.DoAfterNextDraw(_ =>
                    {
                        paned.Position = paned.Allocation.Height / 2;
                        panedPositionSetted = true;
                    });
                }
                base.Visible = value;
            }
        }

        private SFTPTreeView sftpTreeView;
        private FileTreeView fileTreeView;
        private TreeIter root;

        public SshSftpView(Business.Connection connection, XtermSsh terminal) : base()
        {
            loadedConnection = connection;
			loadedTerminal = terminal;
			
            // Starts from the connection's terminal setting; the SFTP tree itself is configured
            // from the connection directly at 433.
            ShowFileInTreeView = connection.Terminal.ShowFilesInTreeView;
		}

        public void Connect()
        {
            InitializeFileTreeView();
            InitializeSFtpConnection();
        }

        public void Disconnect()
        {
            // Each tree is released only if it exists and is then set to null, so a repeated call
            // finds nothing to do.
            if (sftpTreeView != null)
            {
                sftpTreeView.Disconnect();
                sftpTreeView.Dispose();
                sftpTreeView = null;
            }

            if (fileTreeView != null)
            {
                // Removes the file chooser handler added in InitializeFileTreeView, so a later
                // Connect doesn't subscribe it twice.
                fcbLocalFiles.FileSet -= OnLocalFilesFileSet;
                fileTreeView.Dispose();
                fileTreeView = null;
            }
        }

        public void Refresh()
        {
            // The local tree is always refreshed, the remote tree only while connected; both trees
            // must exist.
            this.fileTreeView.Refresh();
            if (!this.sftpTreeView.IsConnected)
            {
                return;
            }
            this.sftpTreeView.Refresh();
        }

        private void InitializeFileTreeView()
        {
            this.fileTreeView = new FileTreeView();
            this.fileTreeView.Visible = true;
            this.localFilesWindow.Add(this.fileTreeView);

            // A drop onto the local tree downloads whatever is being dragged from the SFTP tree
            // into the drop directory; an empty destination is ignored.
            this.fileTreeView.OnDropResponse += (destination) =>
            {
                if (string.IsNullOrEmpty(destination))
                {
                    return;
                }

                DownloadItemsToDirectoryForDragDrop(this.sftpTreeView.DragData, destination);
            };

            //Events
            fcbLocalFiles.FileSet += OnLocalFilesFileSet;

            // The local tree starts at the user's profile folder.
            this.ListLocalDirectory(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        private void OnLocalFilesFileSet(object sender, EventArgs args)
        {
            this.fileTreeView.RootDirectory = new DirectoryInfo(fcbLocalFiles.Filename);
        }

        protected void DownloadItemsToDirectoryForDragDrop(EmbeddedFileExplorerGenericView.ItemData[] items, string localPath)
        {
            // Items download one after another; the first exception is logged and stops the
            // remaining items.
            if (items.Length == 0)
            {
                return;
            }

            try
            {
                foreach (var itemData in items)
                {
                    this.sftpTreeView.Download(itemData.FullPath, localPath);
                }
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
            }
        }

        private void InitializeSFtpConnection()
        {
            // The terminal's SFTP verbosity setting is cast to short for the client.
            var sftpClient = new SftpClient { VerboseLevel = (short)loadedConnection.Terminal.VerboseSFTP };
            this.sftpTreeView = new SFTPTreeView(sftpClient) { 
                ShowFileInTreeView = loadedConnection.Terminal.ShowFilesInTreeView,
                IsShowingHiddenFile = loadedConnection.Terminal.ShowHiddenFiles,
                Visible = true
            };

            // Links the terminal to the same client the SFTP tree uses.
            loadedTerminal.LinkSftpClient(sftpClient);
            
            this.externFilesWindow.Add(this.sftpTreeView);
            
            // Handlers are attached before Connect at 457, so events raised during connection are
            // handled.
            this.sftpTreeView.Log += OnLog;
            this.sftpTreeView.Completed += OnCompleted;
            this.sftpTreeView.Interactive += OnInteractive;
            // These add the delegates subscribed to this view's events at this moment, so handlers
            // attached to Progress or AddProgress after Connect are not forwarded.
            this.sftpTreeView.Progress += this.Progress;
            this.sftpTreeView.AddProgress += this.AddProgress;
            this.sftpTreeView.DropResponse += OnSftpTreeViewDropResponse;
            // Once connected, the remote root is the configured starting location, or the server's
            // home directory when none is set.
            this.sftpTreeView.Connected += (SftpClient sftpClient) =>
            {
                var startingLocation = string.IsNullOrEmpty(loadedConnection?.Terminal.SFTPStartingLocation)
                    ? sftpClient.HomeDir
                    : loadedConnection.Terminal.SFTPStartingLocation;
                
                this.sftpTreeView.RootDirectory = startingLocation;
            };
            this.sftpTreeView.Connect();
        }

        /// <summary>
        /// Turns the paths dragged from the local tree into upload items, starts an upload for each
        /// and reports it through AddProgress. Size is set only for files, so directories are
        /// reported with size 0.
        /// </summary>
        private void OnSftpTreeViewDropResponse(EmbeddedFileExplorerGenericView.ItemData targetItemData)
        {
            var dragDatas = this.fileTreeView.DragData;
            var foundItems = new List<EmbeddedFileExplorerGenericView.ItemData>();
            var filteredItems = new List<object>();
            foreach (var url in dragDatas)
            {
                FileSystemInfo fileSystemInfo = null;
                // A path that is neither an existing directory nor an existing file is skipped.
                if (Directory.Exists(url))
                {
                    fileSystemInfo = new DirectoryInfo(url);
                }
                else if (File.Exists(url))
                {
                    fileSystemInfo = new FileInfo(url);
                }

                if (fileSystemInfo != null)
                {
                    filteredItems.Add(fileSystemInfo);

                    var itemData = new EmbeddedFileExplorerGenericView.ItemData
                    {
                        FullPath = fileSystemInfo.FullName,
                        IsDirectory = fileSystemInfo is DirectoryInfo,
                    };

                    if (fileSystemInfo is FileInfo fi)
                    {
                        itemData.Size = fi.Length;
                    }

                    foundItems.Add(itemData);
                }
            }

            if (foundItems.Count <= 0)
            {
                return;
            }

            foreach (var itemData in foundItems)
            {
                if (itemData == null || string.IsNullOrWhiteSpace(itemData.FullPath))
                {
                    continue;
                }

                // Directory sources and the target get a trailing "/": the local directory
                // "/home/u/docs" dropped on "/srv" uploads as "/home/u/docs/" into "/srv/".
                var id = this.sftpTreeView.Upload(itemData.IsDirectory ? itemData.FullPath.EnsureTraillingString("/") : itemData.FullPath,
                    targetItemData.FullPath.EnsureTraillingString("/"));

                this.AddProgress?.Invoke(id, System.IO.Path.GetFileName(itemData.FullPath), itemData.FullPath, targetItemData.FullPath, (ulong)itemData.Size, false);
            }
        }

        private void ListLocalDirectory(string path)
        {
            try
            {
                // The chooser and the tree are both pointed at the path; any failure is logged
                // silently.
                this.fcbLocalFiles.SetFilename(path);
                this.fileTreeView.RootDirectory = new DirectoryInfo(path);
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
            }
        }

        private void OnCompleted(SftpResult[] results)
        {
            // The whole batch of results is handled inside ThreadManager.Invoke, so the progress
            // events and the tree refresh run there.
            ThreadManager.Invoke(() =>
            {
                foreach (var result in results)
                {
                    switch (result.CommandType)
                    {
                        case ResultType.Upload:
                        case ResultType.Download:
                        {
                            // A failed upload or download removes its progress entry; continue
                            // moves to the next result.
                            if (result.Result != CompletionCode.SUCCESS)
                            {
                                this.RemoveProgress?.Invoke(result.Id);
                                continue;
                            }

                            this.ProgressCompleted?.Invoke(result.Id);
                            // After a success, the local tree is refreshed at the local path
                            // stored for that transfer id, if there is one.
                            if (this.sftpTreeView.GetResultValue(result.Id, out string localPath))
                            {
                                fileTreeView.RefreshPath(localPath);
                            }
                        }
                            break;
                    }
                }
            });
        }

        private void OnInteractive(Interactive interactive)
        {
            // Prompts from the SFTP session go to the terminal manager together with the client's
            // SSH key data and this connection.
            DaldevelTerminalManager.OnInteractive(this.Engine, this, interactive, new TerminalInteractiveParameters
            {
                KeyData = this.sftpTreeView.Client.SshKeyData,
                Connection = this.loadedConnection
            });
        }

        private void OnLog(LogType type, string message)
        {
            if (String.IsNullOrWhiteSpace(message))
                return;

            // A message is written only when a connection exists, SFTP file logging is on and a
            // log path is set.
            if (this.loadedConnection == null || !this.loadedConnection.Terminal.LogToFileSFTP || String.IsNullOrEmpty(loadedConnection.Terminal.LogPathSFTP))
                return;

            // Prefixes the local date and time in brackets, followed by the message.
            string log = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + message;

            try
            {
                LogManager.LogToFile(loadedConnection.Terminal.LogPathSFTP, log);
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
            }
        }
    }
}
