/*
 * Shows local files beside the remote files of an SSH terminal's SFTP session and moves files
 * between them by drag and drop. Connect builds a local FileTreeView and an SFTPTreeView over a
 * new SftpClient that is also linked to the terminal. Disconnect disposes both trees and sets them
 * to null. Dragging remote items onto the local tree downloads them, and dragging local paths onto
 * the remote tree uploads them. Upload progress is reported through this view's events, and
 * finished downloads refresh the local path they wrote. SFTP log lines can also be appended to a
 * file set on the connection.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;

namespace Client.Views
{
    public class SshSftpView : BaseView
    {
        [UI] private readonly FileChooserButton fcbLocalFiles;
        [UI] private readonly Paned paned;
        [UI] private readonly ScrolledWindow localFilesWindow;
        [UI] private readonly ScrolledWindow externFilesWindow;
        [UI] private readonly TreeStore storeExternFolders;

        private readonly XtermSsh loadedTerminal;
        private readonly Connection loadedConnection;

        /// <summary>
        /// Taken from the connection here, but the SFTP tree reads the connection's setting again
        /// when it is created rather than this property.
        /// </summary>
        public bool ShowFileInTreeView { get; set; }

        private bool startingLocationHandled = false;
        private bool panedPositionSetted = false;

        private SFTPTreeView sftpTreeView;
        private FileTreeView fileTreeView;
        private TreeIter root;

        /// <summary>
        /// False before Connect and again after Disconnect, since both states leave sftpTreeView
        /// null.
        /// </summary>
        public bool Connected {
            get
            {
                return sftpTreeView != null && sftpTreeView.IsConnected;
            }
        }

        public SshSftpView(Connection connection, XtermSsh terminal) : base()
        {
            loadedConnection = connection;
            loadedTerminal = terminal;
            ShowFileInTreeView = connection.Terminal.ShowFilesInTreeView;
        }

        /// <summary>
        /// Hides the base property, so this logic runs only when Visible is set through an
        /// SshSftpView reference.
        /// </summary>
        public new bool Visible {
            get
            {
                return base.Visible;
            }
            set
            {
                // On the first show, after the next draw when the allocation is known, the divider
                // is placed at half height, for example 300 for a 600-pixel pane; later shows keep
                // the user's position.
                if (value && !panedPositionSetted) {
                    this.DoAfterNextDraw((_) =>
                    {
                        paned.Position = paned.Allocation.Height / 2;
                        panedPositionSetted = true;
                    });
                }
                base.Visible = value;
            }
        }

        /// <summary>
        /// Creates the local tree before the SFTP tree, and the connection itself starts last, in
        /// InitializeSFtpConnection.
        /// </summary>
        public void Connect()
        {
            InitializeFileTreeView();
            InitializeSFtpConnection();
        }

        /// <summary>
        /// Both trees are nulled after disposal, so a second call finds nothing to do.
        /// </summary>
        public void Disconnect()
        {
            if (sftpTreeView != null)
            {
                sftpTreeView.Disconnect();
                sftpTreeView.Dispose();
                sftpTreeView = null;
            }
            if (fileTreeView != null) {
                // Detaches the file chooser handler so it no longer writes to the disposed local
                // tree.
                fcbLocalFiles.FileSet -= OnLocalFilesFileSet;
                fileTreeView.Dispose();
                fileTreeView = null;
            }
        }

        /// <summary>
        /// Both trees are used without null checks, so this needs Connect to have run; the local
        /// tree is refreshed even when SFTP is offline.
        /// </summary>
        public void Refresh()
        {
            fileTreeView.Refresh();
            if (!sftpTreeView.IsConnected)
            {
                return;
            }

            sftpTreeView.Refresh();
        }

        /// <summary>
        /// Downloads each item into localPath in order; the first exception stops the remaining
        /// items and is logged.
        /// </summary>
        protected void DownloadItemsToDirectoryForDragDrop(EmbeddedFileExplorerGenericView.ItemData[] items, string localPath)
        {
            if (items.Length == 0) {
                return;
            }

            try {
                foreach (var item in items) {
                    sftpTreeView.Download(item.FullPath, localPath);
                }
            } catch (Exception ex) {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Progress and AddProgress are forwarded by adding their current delegates to the SFTP
        /// tree in InitializeSFtpConnection, so handlers must subscribe before Connect to receive
        /// them.
        /// </summary>
        public event Action<IntPtr, ulong, ulong> Progress;
        public event Action<IntPtr> ProgressCompleted;
        public event Action<IntPtr, string, string, string, ulong, bool> AddProgress;
        public event Action<IntPtr> RemoveProgress;

        private void InitializeFileTreeView()
        {
            fileTreeView = new FileTreeView()
            {
                Visible = true
            };
            localFilesWindow.Add(fileTreeView);
            // A drop on the local tree downloads whatever is being dragged from the remote tree;
            // an empty destination cancels it.
            fileTreeView.OnDropResponse += (destination) =>
            {
                if (string.IsNullOrEmpty(destination)) {
                    return;
                }

                DownloadItemsToDirectoryForDragDrop(sftpTreeView.DragData, destination);
            };

            fcbLocalFiles.FileSet += OnLocalFilesFileSet;

            //start with user profil
            ListLocalDirectory(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        /// <summary>
        /// Makes the folder picked in the chooser the local tree's root.
        /// </summary>
        private void OnLocalFilesFileSet(object sender, EventArgs args)
        {
            fileTreeView.RootDirectory = new DirectoryInfo(fcbLocalFiles.Filename);
        }

        private void InitializeSFtpConnection()
        {
            var sftpClient = new SftpClient
            {
                VerboseLevel = (short)loadedConnection.Terminal.VerboseSFTP
            };

            sftpTreeView = new SFTPTreeView(sftpClient)
            {
                ShowFileInTreeView = loadedConnection.Terminal.ShowFilesInTreeView,
                IsShowingHiddenFile = loadedConnection.Terminal.ShowHiddenFiles,
                Visible = true
            };

            // The terminal is linked to the same client object that the remote tree uses.
            loadedTerminal.LinkSftpClient(sftpClient);
            externFilesWindow.Add(sftpTreeView);
            sftpTreeView.Log += OnLog;
            sftpTreeView.Completed += OnCompleted;
            sftpTreeView.Interactive += OnInteractive;
            sftpTreeView.Progress += Progress;
            sftpTreeView.AddProgress += AddProgress;
            sftpTreeView.DropResponse += OnSftpTreeViewDropResponse;
            // Once connected, the remote tree opens at the configured starting location, or at the
            // server's home directory when none is set.
            sftpTreeView.Connected += sftpClient =>
            {
                var path = string.IsNullOrEmpty(loadedConnection?.Terminal.SFTPStartingLocation) ? sftpClient.HomeDir : loadedConnection.Terminal.SFTPStartingLocation;
                sftpTreeView.RootDirectory = path;
            };
            //Initiate file explorer
            sftpTreeView.Connect();
        }

        /// <summary>
        /// Turns the dragged local paths into items and uploads each one into the drop target.
        /// Paths that are neither an existing directory nor an existing file are skipped. Only
        /// files get a size, so directories report the default size to AddProgress.
        /// </summary>
        private void OnSftpTreeViewDropResponse(EmbeddedFileExplorerGenericView.ItemData targetItemData)
        {
            var filePaths = fileTreeView.DragData;
            var items = new List<EmbeddedFileExplorerGenericView.ItemData>();
            var infos = new List<object>();
            foreach (var path in filePaths) {
                FileSystemInfo info = null;
                bool isDirectory = Directory.Exists(path);
                if (isDirectory) {
                    info = new DirectoryInfo(path);
                }
                else if (File.Exists(path)) {
                    info = new FileInfo(path);
                }

                if (info != null)
                {
                    infos.Add(info);
                    var item = new EmbeddedFileExplorerGenericView.ItemData
                    {
                        FullPath = info.FullName,
                        IsDirectory = info is DirectoryInfo
                    };

                    if (info is FileInfo fileInfo) {
                        item.Size = fileInfo.Length;
                    }
                    items.Add(item);
                }
            }

            if (items.Count <= 0) {
                return;
            }

            foreach (var item in items) {
                if (item == null || string.IsNullOrWhiteSpace(item.FullPath)) {
                    continue;
                }
                // Directories and the target get a trailing slash, for example "/home/u/docs"
                // becomes "/home/u/docs/".
                var path = item.IsDirectory ? StringUtils.EnsureTraillingString(item.FullPath, "/") : item.FullPath;
                var result = sftpTreeView.Upload(path, StringUtils.EnsureTraillingString(targetItemData.FullPath, "/"));
                // The value returned by Upload is the id that later Progress and completion events
                // refer to.
                AddProgress?.Invoke(result, System.IO.Path.GetFileName(item.FullPath), item.FullPath, targetItemData.FullPath, (ulong) item.Size, false);
            }
        }

        /// <summary>
        /// Any failure while setting the chooser or the tree root is logged silently, and the view
        /// stays as it was.
        /// </summary>
        private void ListLocalDirectory(string path)
        {
            try
            {
                fcbLocalFiles.SetFilename(path);
                fileTreeView.RootDirectory = new DirectoryInfo(path);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Results are handled on the UI thread, and only downloads are acted on. A failed download
        /// removes its progress entry, while a successful one marks it completed and refreshes the
        /// local path recorded for its id.
        /// </summary>
        private void OnCompleted(SftpResult[] results)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (var result in results)
                {
                    switch (result.CommandType) {
                        #region [ Download ]
                        case ResultType.Download:
                        {
                            if (result.Result != CompletionCode.Success) {
                                RemoveProgress?.Invoke(result.Id); // error, remove the progress
                                break;
                            }

                            ProgressCompleted?.Invoke(result.Id); // notify progress completed
                            if (sftpTreeView.GetResultValue(result.Id, out string localPath, true)) {
                                fileTreeView.RefreshPath(localPath); // refresh the tree view after the download
                            }
                            break;
                        }
                        #endregion
                    }
                }
            });
        }

        /// <summary>
        /// Hands the SFTP client's key data and the connection to the terminal manager, which
        /// handles the interactive request.
        /// </summary>
        private void OnInteractive(Interactive interactive)
        {
            DaldevelTerminalManager.OnInteractive(Engine, this, interactive, new TerminalInteractiveParameters
            {
                KeyData = sftpTreeView.Client.SshKeyData,
                Connection = loadedConnection
            });
        }

        /// <summary>
        /// Writes a line only when it has text, a connection exists, file logging is on and a log
        /// path is set; write failures are logged silently.
        /// </summary>
        private void OnLog(LogType type, string message)
        {
            if (string.IsNullOrWhiteSpace(message)) {
                return;
            }

            if (loadedConnection == null || !loadedConnection.Terminal.LogToFileSFTP || string.IsNullOrEmpty(loadedConnection.Terminal.LogPathSFTP)) {
                return;
            }

            // The timestamp uses the current culture's short date and long time formats.
            var dateMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + message;
            try {
                LogManager.LogToFile(loadedConnection.Terminal.LogPathSFTP, dateMessage);
            }
            catch (Exception ex){
                LogManager.LogSilentError(ex);
            }
        }
    }
}
