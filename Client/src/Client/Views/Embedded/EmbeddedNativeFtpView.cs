/*
 * Shows a remote FTP file system in an embedded explorer view by driving an FtpClient whose calls
 * return IntPtr command ids and finish asynchronously. Setup builds the client from the
 * connection's FTP settings (password, SSH tunnel or proxy, TLS, logging) and subscribes to both
 * the client's events and the base view's UI events, so it must run before Connect. Each pending
 * request is recorded by id in one of the tree, list, transfer, open or edit dictionaries, and
 * OnCompleted looks each finished id up there to decide what to relist, open or mark done.
 * OnConnected creates the root and lists the home directory. Open and edit download to the temp
 * directory and launch xdg-open; edits are polled and uploaded again when the file changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Client.Forms.Base;
using Client.Services;
using Client.Windows.Login;
using Core;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using Process = System.Diagnostics.Process;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The base view owns the tree, list and transfer progress widgets; this class turns UI actions
    /// into client calls and turns client completions back into UI updates.
    /// </summary>
    public class EmbeddedNativeFtpView : EmbeddedFileExplorerGenericView
    {
        /// <summary>
        /// Shared by every edit session's upload action, so concurrent re-uploads do not interleave
        /// their changes to currentTransfers and the item's size.
        /// </summary>
        private readonly object changeActionLock = new object();

        /// <summary>
        /// Created in Setup; every member that uses it assumes Setup has already run.
        /// </summary>
        private FtpClient client;

        /// <summary>
        /// List command id mapped to the remote path whose listing should replace the file list
        /// when that command completes.
        /// </summary>
        private Dictionary<IntPtr, string> currentListCommands;

        /// <summary>
        /// Upload or download id mapped to the remote directory to relist after the transfer
        /// succeeds; on failure the entry is only removed.
        /// </summary>
        private Dictionary<IntPtr, string> currentTransfers;

        /// <summary>
        /// List ids mapped to the tree path to refill, and delete or move ids mapped to the path to
        /// relist; for deletes the value is the item paths joined with PathSeparator.
        /// </summary>
        private Dictionary<IntPtr, string> currentTreeCommands;

        /// <summary>
        /// Set in OnConnected, either from the configured directory or from the server's home
        /// directory.
        /// </summary>
        private string homeDir;

        private string lastLogMessage;

        /// <summary>
        /// Download ids whose temp copy should be opened for editing, with upload on save, once the
        /// download succeeds.
        /// </summary>
        private Dictionary<IntPtr, EmbeddedFileExplorerGenericView.ItemData> listEdit;

        /// <summary>
        /// Download ids whose temp copy should be opened read-only once the download succeeds.
        /// </summary>
        private Dictionary<IntPtr, EmbeddedFileExplorerGenericView.ItemData> listOpen;

        public EmbeddedNativeFtpView(EmbeddedConnectionResult result) : base(result)
        {
            // The log panel appears when either verbose output or command and reply logging is on;
            // Setup uses the same condition to decide whether to check the log file path.
            ShowLogs = Connection.Ftp.VerboseLevel != 0 || Connection.Ftp.CommandReplyLogEnabled;
            LoadSettings();
        }

        protected override bool SupportsEdit => false;

        protected override bool SupportsPauseTransfer => true;

        public override bool Connect()
        {
            // A return code of 0 counts as success; any other code makes Connect report failure.
            return client.Connect() == 0;
        }

        public override void Disconnect()
        {
            // Pending commands are aborted before the session is closed, and the base view updates
            // its own state only after both.
            client.AbortAll();
            client.Disconnect();
            base.Disconnect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // New dictionaries on each Setup, so ids left from an earlier session cannot match
            // later completions.
            listOpen = new Dictionary<IntPtr, EmbeddedFileExplorerGenericView.ItemData>();
            listEdit = new Dictionary<IntPtr, EmbeddedFileExplorerGenericView.ItemData>();
            currentTreeCommands = new Dictionary<IntPtr, string>();
            currentListCommands = new Dictionary<IntPtr, string>();
            currentTransfers = new Dictionary<IntPtr, string>();
            client = new FtpClient();
            client.Host = Connection.Ftp.Host;
            client.Port = Connection.Ftp.Port;
            client.User = Connection.Ftp.UserName;

            // Cancelling the password prompt makes Setup return false at once, before proxy
            // settings, event handlers or the base Setup are reached.
            if (Connection.Ftp.AlwaysAskForPassword)
            {
                var loginWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge,
                    null);

                var result = loginWindow.Run();
                if (result != (int)Gtk.ResponseType.Ok)
                {
                    return false;
                }

                client.Password = SecretStringUtils.FromString(loginWindow.Password);
            }
            else
            {
                client.Password = SecretStringUtils.FromString(Connection.Ftp.Password);
            }

            // The SSH tunnel and the generic proxy exclude each other through else-if; when both
            // are enabled, only the SSH tunnel is configured.
            if (Connection.Ftp.UseFtpOverSsh)
            {
                client.ProxyHost = Connection.Ftp.FtpSshHost;
                client.ProxyUser = Connection.Ftp.FtpSshUserName;
                var sshFtpSshPassword = SecretStringUtils.FromString(Connection.Ftp.FtpSshPassword);
                client.ProxyPassword = sshFtpSshPassword;
                // A port of 0 is read as unset: 0 becomes 22, while 2222 stays 2222.
                client.ProxyPort = Connection.Ftp.FtpSshPort == 0 ? 22 : Connection.Ftp.FtpSshPort;
                client.ProxyType = ProxyType.SSH;
                // Manual mode takes the per-connection algorithm lists and UseGlobalSetting takes
                // the global options; any other mode leaves SelectedAlgorithms as the client has
                // it.
                if (Connection.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Manual)
                {
                    client.SelectedAlgorithms = DaldevelTerminalManager.SshAlgorithmList(
                        Connection.Ftp.SshAlgorithmCipherList,
                        Connection.Ftp.SshAlgorithmHostKeyList,
                        Connection.Ftp.SshAlgorithmKexList,
                        Connection.Ftp.SshAlgorithmMacList);
                }
                else if (Connection.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.UseGlobalSetting)
                {
                    var algorithms = DaldevelTerminalManager.SshAlgorithmList(
                        OptionManager.Options.SshAlgorithmCipherString,
                        OptionManager.Options.SshAlgorithmHostKeyString,
                        OptionManager.Options.SshAlgorithmKexString,
                        OptionManager.Options.SshAlgorithmMacString);
                    client.SelectedAlgorithms = algorithms;
                }

                // Key or agent authentication is configured only on the SSH tunnel path.
                SetPrivateKey();
            }
            else if (Connection.Ftp.UseProxy)
            {
                client.ProxyHost = Connection.Ftp.ProxyUrl;
                client.ProxyUser = Connection.Ftp.ProxyUserName;
                var proxyPass = SecretStringUtils.FromString(Connection.Ftp.ProxyPassword);
                client.ProxyPassword = proxyPass;
                client.ProxyPort = Connection.Ftp.ProxyPort;
                // Both HTTP variants map to the same Http proxy type and FtpProxy maps to none; an
                // unlisted proxy type leaves ProxyType unchanged.
                if (Connection.Ftp.ProxyType == FtpProxyType.ProxySocks)
                {
                    client.ProxyType = ProxyType.Socks5;
                }
                else if (Connection.Ftp.ProxyType == FtpProxyType.HttpProxy)
                {
                    client.ProxyType = ProxyType.Http;
                }
                else if (Connection.Ftp.ProxyType == FtpProxyType.HttpProxyWithConnect)
                {
                    client.ProxyType = ProxyType.Http;
                }
                else if (Connection.Ftp.ProxyType == FtpProxyType.FtpProxy)
                {
                    client.ProxyType = ProxyType.PROXY_TYPE_NONE;
                }
            }

            // FtpOverSSL maps to implicit and FtpOverTLS to explicit security; the four channel
            // flags are copied only when some security type is chosen.
            if (Connection.Ftp.SecurityType != FtpSecurityType.None)
            {
                switch (Connection.Ftp.SecurityType)
                {
                    case FtpSecurityType.FtpOverSSL:
                        client.Security = FtpClient.SecurityType.Implicit;
                        break;
                    case FtpSecurityType.FtpOverTLS:
                        client.Security = FtpClient.SecurityType.Explicit;
                        break;
                }

                client.IsTlsEnabled = Connection.Ftp.TLS;
                client.IsSslEnabled = Connection.Ftp.SSL;
                client.IsDataChannelSecure = Connection.Ftp.SecureTransfers;
                client.IsControlChannelClear = Connection.Ftp.ClearCommandChannel;
            }

            ShowLocalFiles = Connection.Ftp.ShowLocalFiles;
            SetStartingLocalPath = Connection.Ftp.LocalPath;

            ShowFileInTreeView = Connection.Ftp.ShowFilesInTreeView;

            client.VerboseLevel = (short)Connection.Ftp.VerboseLevel;
            client.IsCommandReplyLogEnabled = Connection.Ftp.CommandReplyLogEnabled;

            client.IsPassive = Connection.Ftp.PassiveMode;
            client.Connected += OnConnected;
            client.Disconnected += OnDisconnected;

            client.Completed += OnCompleted;
            client.Progress += OnProgress;
            client.FileExist += OnFileExists;
            client.Log += OnLog;
            // The log file path is checked only when logging would produce output; a failed check
            // turns LogToFile off on the connection, so OnLog writes nothing afterwards.
            if ((short)Connection.Ftp.VerboseLevel != 0 || Connection.Ftp.CommandReplyLogEnabled)
            {
                if (Connection.Ftp.LogToFile)
                {
                    try
                    {
                        // Only the root of the path is checked: "/var/log/ftp.log" gives "/",
                        // while a relative "ftp.log" gives an empty root and shows the warning.
                        var path = System.IO.Path.GetPathRoot(connection.Ftp.LogPath);
                        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                        {
                            UIManager.ShowWarningMessage(MsgResources
                                .UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                            Connection.Ftp.LogToFile = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex.Message);
                        UIManager.ShowWarningMessage(MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                        Connection.Ftp.LogToFile = false;
                    }
                }
            }

            // delegates
            client.Interactive += OnInteractive;
            client.SshServerAuthentication += OnSshServerAuthentication;
            client.SslCertificateVerify += OnSslCertificateVerify;
            // Expanding a tree node fills only the tree (fillTree true, fillList false) and does
            // nothing while disconnected.
            NodeWillExpand += itemData =>
            {
                if (!IsConnected)
                {
                    return;
                }

                GetList(itemData.FullPath, true, false);
            };

            ButRefreshClicked += OnRefreshClicked;

            // Search text is taken as an absolute remote path, so "pub" becomes "/pub"; it is
            // listed into the file list only, and CurrentListPath is set before the listing
            // returns.
            CbSearchClicked += text =>
            {
                if (!text.StartsWith("/"))
                {
                    text = "/" + text;
                }
                GetList(text, false, true);
                CurrentListPath = text;
            };

            MnuOpenClicked += OnMnuOpenClicked;
            MnuEditClicked += OnMnuEditClicked;
            MnuDownloadClicked += OnMnuDownloadClicked;
            MnuRenameClicked += OnMnuRenameClicked;
            MnuDeleteClicked += OnMnuDeleteClicked;
            MnuNewFolderClicked += OnMnuNewFolderClicked;
            MnuNewFileClicked += OnMnuNewFileClicked;
            MnuPasteClicked += OnMnuPasteClicked;
            TreeSelectionsChanged += OnSelectionChanged;
            ListDoubleClick += OnListDoubleClick;
            DragDropCompleted += OnDragDropCompleted;

            // The base Setup runs last, after every handler is attached.
            return base.Setup(connection, openConnectionMode);
        }

        protected override bool CancelTransfer(object id)
        {
            // The id is the IntPtr the client returned when the transfer started; null means there
            // is nothing to abort.
            if (id == null)
            {
                return false;
            }

            client.Abort((IntPtr)id);
            return true;
        }

        /// <summary>
        /// Dragging an item out of the view downloads it to the local drop folder; errors are
        /// logged and not thrown, so a failed drag leaves no progress row.
        /// </summary>
        protected override void DownloadItemToDirectoryForDragDrop(EmbeddedFileExplorerGenericView.ItemData item,
            string localPath)
        {
            if (item == null)
            {
                return;
            }

            try
            {
                // The true passed with the progress row is the same value every download here
                // uses, while uploads pass false.
                var id = client.Download(ToUnixPath(item.FullPath), localPath);

                AddProgress(id, item.Name, ToUnixPath(item.FullPath), localPath, (ulong)item.Size, true);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        protected override void OpenFileLocation(EmbeddedFileExplorerGenericView.ItemTransferProgress itemTransferProgress)
        {
            if (itemTransferProgress == null)
            {
                return;
            }

            // Get destination path of the target to populate the File Explorer
            var path = itemTransferProgress.DestinationPath;
             // The id goes into the list map, so its completion fills the file list with the
             // destination folder.
             currentListCommands.Add(client.List(path), path);
        }

        protected override void PauseTransfer(EmbeddedFileExplorerGenericView.ItemTransferProgress itemProgress)
        {
            if (itemProgress == null)
            {
                return;
            }
            // The progress item's paused flag is kept in step with the client, so the base view
            // can show the right pause or resume state.
            client.PauseTransfer((IntPtr)itemProgress.ID);
            itemProgress.IsPaused = true;
        }

        protected override void ResumeTransfer(EmbeddedFileExplorerGenericView.ItemTransferProgress itemProgress)
        {
            if (itemProgress == null)
            {
                return;
            }
            client.UnpauseTransfer((IntPtr)itemProgress.ID);
            itemProgress.IsPaused = false;
        }

        protected override void SetControlStatesContextMenu(Gtk.Widget source)
        {
            base.SetControlStatesContextMenu(source);
            // Copy is hidden because paste only carries out Cut; other transfer modes return
            // without sending a command.
            MenuCopy.Visible = false;
        }

        /// <summary>
        /// Refresh replays the post-connect flow on the existing session without reconnecting: it
        /// clears the tree, then OnConnected recreates the root and lists the home directory again.
        /// </summary>
        private void DoRefresh()
        {
            if (!IsConnected)
            {
                return;
            }

            // With IsConnected false, the tree expand and selection handlers, which check this
            // flag, ignore events until OnConnected sets it back to true.
            IsConnected = false;
            ClearAllNode();
            OnConnected(this, new EventArgs());
        }

        /// <summary>
        /// Runs on the UI thread. The caller has already cleared the list. CurrentListPath and the
        /// folder data are set to the path that was actually listed.
        /// </summary>
        private void FillList(string path, FtpResult.ListItem[] items)
        {
            ThreadManager.Invoke(() =>
            {
                CurrentListPath = path;
                CurrentListFolderData = GetItemDataFromPath(path);

                // Root and empty paths get no parent row. For "/pub/docs/" the trailing slash is
                // trimmed to "/pub/docs" and the ".." row points to "/pub".
                if (path != "/" && !string.IsNullOrWhiteSpace(path))
                {
                    AddListItem(new EmbeddedFileExplorerGenericView.ItemData
                    {
                        FullPath = System.IO.Path.GetDirectoryName(path.TrimEnd('/')), IsDirectory = true, IsParentDirectoryLink = true, Name = ".."
                    });
                }

                foreach (var item in items)
                {
                    AddListItem(new EmbeddedFileExplorerGenericView.ItemData
                    {
                        Name = item.Name, FullPath = ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(path, item.Name)), IsDirectory = item.IsDirectory,
                        LastModified = item.LastModified, Size = item.Size
                    });
                }
            });
        }

        /// <summary>
        /// Adds one node per entry under path on the UI thread; OnCompleted clears that node first,
        /// so old children do not pile up.
        /// </summary>
        private void FillTree(string path, FtpResult.ListItem[] items)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (var item in items)
                {
                    AddNode(new EmbeddedFileExplorerGenericView.ItemData
                    {
                        Name = item.Name, FullPath = ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(path, item.Name)), IsDirectory = item.IsDirectory,
                        LastModified = item.LastModified, Size = item.Size
                    });
                }
            });
        }

        /// <summary>
        /// One list command can serve both views: the same id goes into both maps when both flags
        /// are set, and a single completion fills the tree and the list. A zero id means the client
        /// queued nothing, so nothing is registered.
        /// </summary>
        private void GetList(string path, bool fillTree, bool fillList)
        {
            path = ToUnixPath(path);
            var result = client.List(path);
            if (result == IntPtr.Zero)
            {
                return;
            }

            if (fillTree)
            {
                currentTreeCommands.Add(result, path);
            }

            if (fillList)
            {
                currentListCommands.Add(result, path);
            }
        }

        /// <summary>
        /// Runs on the UI thread and walks client.CompletedTransfers, handling each result by
        /// command type; ids not found in any map are ignored.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (var item in client.CompletedTransfers)
                {
                    switch (item.CommandType)
                    {
                        case ResultType.List:

                            // Drops "." and "..", then sorts directories first (false sorts before
                            // true) and then by name: [b.txt, ".", c/, a/] becomes [a/, c/,
                            // b.txt].
                            var items = item.List.Where(x => x.Name != "." && x.Name != "..").ToList().OrderBy(x => !x.IsDirectory).ThenBy(x => x.Name).ToArray();
                            // A failed listing is skipped; later entries in CompletedTransfers
                            // are still processed on this pass.
                            if (item.Result != CompletionCode.Success)
                            {
                                break;
                            }

                            // Each tree entry is cleared and refilled, then removed, so a later
                            // result with the same id does not refill the node again.
                            if (currentTreeCommands.ContainsKey(item.Id))
                            {
                                ClearNode(currentTreeCommands[item.Id]);
                                FillTree(currentTreeCommands[item.Id], items);
                                currentTreeCommands.Remove(item.Id);
                            }

                            // Checked separately from the tree map because GetList can register
                            // one id in both maps.
                            if (currentListCommands.ContainsKey(item.Id))
                            {
                                ClearList();
                                FillList(currentListCommands[item.Id], items);
                                currentListCommands.Remove(item.Id);
                            }

                            break;
                        case ResultType.NewDir:
                            // Details[0].Name is the created directory, and its parent is
                            // relisted. For "/pub/new" the parent is "/pub"; the list is refreshed
                            // too when the list shows "/pub" or "/pub/", since both sides get a
                            // trailing slash before comparing.
                            if (item.Result != CompletionCode.Success || item.Details == null)
                            {
                                break;
                            }

                            var path = StringUtils.NullToEmpty(System.IO.Path.GetDirectoryName(item.Details[0].Name));
                            GetList(path, true, StringUtils.EnsureTraillingString(ToUnixPath(path), "/") ==
                                             StringUtils.EnsureTraillingString(CurrentListPath, "/"));
                            break;
                        case ResultType.Upload:
                        case ResultType.Download:

                            // On failure the progress row and any pending refresh entry are
                            // dropped. As with listings, the remaining completed items are still
                            // processed.
                            if (item.Result != CompletionCode.Success)
                            {
                                RemoveProgress(item.Id);
                                if (currentTransfers.ContainsKey(item.Id))
                                {
                                    currentTransfers.Remove(item.Id);
                                }

                                break;
                            }
                            else
                            {
                                // These ids came from OpenItem's download to the temp directory; a
                                // download id can sit in only one of the two maps, and OpenEdit
                                // launches the viewer or editor.
                                if (listOpen.ContainsKey(item.Id))
                                {
                                    var itemData = listOpen[item.Id];
                                    listOpen.Remove(item.Id);

                                    OpenEdit(itemData, false);
                                }

                                if (listEdit.ContainsKey(item.Id))
                                {
                                    var itemData = listEdit[item.Id];
                                    listEdit.Remove(item.Id);

                                    OpenEdit(itemData, true);
                                }
                                // Marks the progress row finished only on success; failed rows
                                // were already removed above.
                                ProgressCompleted(item.Id);
                            }

                            // Drag-drop uploads and edit re-uploads record their remote directory
                            // here, so the folder is relisted, and the list too when it currently
                            // shows that folder.
                            if (currentTransfers.ContainsKey(item.Id))
                            {
                                var uploadResult = currentTransfers[item.Id];
                                GetList(uploadResult, true, StringUtils.EnsureTraillingString(ToUnixPath(uploadResult), "/") ==
                                                            StringUtils.EnsureTraillingString(CurrentListPath, "/"));
                                currentTransfers.Remove(item.Id);
                            }

                            break;
                        case ResultType.Rename:
                            // A rename is handled only when its id was recorded in the tree map;
                            // the stored value is split into separate paths.
                            if (!currentTreeCommands.ContainsKey(item.Id))
                            {
                                break;
                            }

                            // PathSeparator is ':' on Unix and ';' on Windows, the same separator
                            // OnMnuDeleteClicked uses to join paths.
                            foreach (var s in currentTreeCommands[item.Id].Split(System.IO.Path.PathSeparator))
                            {
                                GetList(s, true, StringUtils.EnsureTraillingString(ToUnixPath(s), "/") ==
                                    StringUtils.EnsureTraillingString(CurrentListPath, "/"));
                            }

                            break;
                        case ResultType.Delete:
                        case ResultType.Move:
                            if (!currentTreeCommands.ContainsKey(item.Id))
                            {
                                break;
                            }

                            // The entry is removed before relisting; the list is refreshed only
                            // when CurrentListPath matches the stored string exactly, with no
                            // trailing-slash normalisation here.
                            var resultPath = currentTreeCommands[item.Id];
                            currentTreeCommands.Remove(item.Id);

                            GetList(resultPath, true, CurrentListPath == resultPath);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Marks the view connected before any listing, so the tree and selection handlers start
        /// working.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            IsConnected = true;

            if (string.IsNullOrWhiteSpace(Connection.Ftp.Directory))
            {
                homeDir = client.HomeDir;
            }
            else
            {
                // A configured directory wins over the server home: "pub\\files" becomes
                // "/pub/files".
                homeDir = StringUtils.EnsureLeadingString(Connection.Ftp.Directory.Replace("\\", "/"), "/");
            }


            // If recording cannot start, the view is closed; CreateRoot still runs in the same UI
            // callback afterwards.
            ThreadManager.Invoke(() =>
            {
                if (!RecorderManager.StartRecording(this))
                {
                    EmbeddedViewManager.Close(this);
                }

                CreateRoot(homeDir);
            });

            // Lists the home directory into both the tree and the file list with one command.
            GetList(homeDir, true, true);
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            // Passes the client, not this view, as the sender to the base handler.
            base.OnDisconnected(client, e);
        }

        private void OnDragDropCompleted(EmbeddedFileExplorerGenericView.ItemTransferData itemData)
        {
            if (!IsConnected)
            {
                return;
            }

            // Only uploads are handled. Directories get a trailing slash, and the destination is
            // the current list folder with a trailing slash.
            if (itemData.Mode == EmbeddedFileExplorerGenericView.TransferMode.Upload)
            {
                foreach (var item in itemData.SelectedData)
                {
                    if (item != null && !string.IsNullOrWhiteSpace(item.FullPath))
                    {
                        var id = client.Upload(item.IsDirectory ? StringUtils.EnsureTraillingSlash(item.FullPath) : item.FullPath, StringUtils.EnsureTraillingString(CurrentListPath, "/"));

                        // If the id is already present, its entry is replaced instead of making
                        // Add throw.
                        if (currentTransfers.ContainsKey(id))
                        {
                            currentTransfers.Remove(id);
                        }
                        currentTransfers.Add(id, CurrentListPath);

                        // The progress row uses the local path as source and the current remote
                        // folder as destination, marked as an upload with false.
                        AddProgress(id, System.IO.Path.GetFileName(item.FullPath), item.FullPath, CurrentListPath, (ulong)item.Size, false);

                    }
                }
            }
        }

        /// <summary>
        /// Only the first item counts: a file is downloaded and opened read-only, and a directory
        /// is listed into the file list.
        /// </summary>
        private void OnListDoubleClick(EmbeddedFileExplorerGenericView.ItemData[] itemData)
        {
            if (!itemData.Any())
            {
                return;
            }

            var firstItem = itemData[0];

            if (!firstItem.IsDirectory)
            {
                OpenItem(firstItem, false);
            }
            else
            {
                GetList(firstItem.FullPath, false, true);
                // CurrentListPath changes right away; FillList sets it again when the listing
                // arrives.
                CurrentListPath = ToUnixPath(firstItem.FullPath);
            }
        }

        private void OnInteractive(object sender, Interactive interactive)
        {
            // Keyboard-interactive prompts are handed to the terminal manager, together with the
            // client's SSH key data and this connection.
            DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters
            {
                KeyData = client.SshKeyData,
                Connection = Connection
            });
        }

        /// <summary>
        /// The log type is ignored. Lines are written to file only while LogToFile is on and a path
        /// is set; the console panel is not fed from here.
        /// </summary>
        private void OnLog(object sender, LogType type, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            if (Connection == null || !Connection.Ftp.LogToFile || string.IsNullOrEmpty(Connection.Ftp.LogPath))
            {
                return;
            }

            // Prefixes local time as "[<short date> <long time>] ".
            var time = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] ";
            var finalMessage = time + message;

            try
            {
                LogManager.LogToFile(Connection.Ftp.LogPath, finalMessage);
            }
            catch (Exception ex)
            {
                // Write errors are logged silently, so a log file problem never reaches the
                // client's callback.
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Paths are collected before the confirmation, and one delete command covers every
        /// selected item.
        /// </summary>
        private void OnMnuDeleteClicked(EmbeddedFileExplorerGenericView.ItemData[] itemData)
        {
            if (itemData == null)
            {
                return;
            }

            List<string> items = new();
            foreach (var item in itemData)
            {
                items.Add(ToUnixPath(item.FullPath));
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
            {
                return;
            }

            var result = string.Join(System.IO.Path.PathSeparator.ToString(), items.ToArray());
            // The tree map stores all paths joined by PathSeparator under the single delete id.
            currentTreeCommands.Add(client.Delete(items.ToArray()), result);

            // The UI is updated without waiting for the server: tree nodes go at once, and a list
            // row goes when its parent folder is the one shown. For "/pub/a.txt" the parent
            // "/pub/" matches a CurrentListPath of "/pub".
            foreach (var item in itemData)
            {
                RemoveNode(item.FullPath);
                if (StringUtils.EnsureTraillingString(System.IO.Path.GetDirectoryName(item.FullPath), "/") == StringUtils.EnsureTraillingString(CurrentListPath, "/"))
                {
                    RemoveListItem(item.FullPath);
                }
            }
        }

        private void OnMnuDownloadClicked(EmbeddedFileExplorerGenericView.ItemData[] itemData)
        {
            // Copies the needed fields before the folder dialog, so the callback works on a
            // snapshot with Unix paths.
            var datas = new List<EmbeddedFileExplorerGenericView.ItemData>();

            foreach (var item in itemData)
            {
                datas.Add(new EmbeddedFileExplorerGenericView.ItemData
                {
                    FullPath = ToUnixPath(item.FullPath), Size = item.Size, Name = item.Name
                });
            }

            try
            {
                // A cancelled or blank folder choice does nothing; otherwise each item gets its
                // own download id and progress row.
                UIManager.ShowSelectFolder(filename =>
                {
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        return;
                    }

                    foreach (var item in datas)
                    {
                        var id = client.Download(ToUnixPath(item.FullPath), filename);
                        AddProgress(id, item.Name, ToUnixPath(item.FullPath), filename, (ulong)item.Size, true);
                    }
                });
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        private void OnMnuEditClicked(EmbeddedFileExplorerGenericView.ItemData[] datas)
        {
            // Null or nameless entries are skipped; each remaining item is downloaded and then
            // opened for editing.
            foreach (var data in datas)
            {
                if (data == null || string.IsNullOrWhiteSpace(data.Name))
                {
                    continue;
                }

                OpenItem(data, true);
            }
        }

        private void OnMnuNewFileClicked(EmbeddedFileExplorerGenericView.ItemData item, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // A file selection uses its parent folder, so the new file is created next to that
            // file.
            string dirPath = item.FullPath;
            if (!item.IsDirectory)
            {
                dirPath = System.IO.Path.GetDirectoryName(item.FullPath);
            }

            // Creates the file by uploading an empty byte array, then relists the folder into both
            // views.
            client.Upload(new byte[0], ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(dirPath, fileName)));
            GetList(dirPath, true, true);

            // After a fixed 500 ms delay on a worker thread, item.FullPath is changed to the new
            // file's path, and OpenItem then downloads it for editing on the UI thread.
            Task.Run(() =>
            {
                Task.Delay(500).Wait();
                item.FullPath = Daldevel.Hub.Interoperability.Common.FileUtils.Combine(dirPath, fileName);
                ThreadManager.Invoke(() => { OpenItem(item, true); });
            });
        }

        private void OnMnuNewFolderClicked(EmbeddedFileExplorerGenericView.ItemData item, string folderName)
        {
            var path = item.FullPath;
            // The folder is created inside the item's path; the NewDir completion in OnCompleted
            // relists its parent again.
            client.NewDir(ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(path, folderName)));
            GetList(path, true, StringUtils.EnsureTraillingString(path, "/") == StringUtils.EnsureTraillingString(CurrentListPath, "/"));
        }

        private void OnMnuOpenClicked(EmbeddedFileExplorerGenericView.ItemData[] datas)
        {
            foreach (var data in datas)
            {
                if (data == null || string.IsNullOrWhiteSpace(data.Name))
                {
                    continue;
                }

                OpenItem(data, false);
            }
        }

        private void OnMnuPasteClicked(EmbeddedFileExplorerGenericView.ItemTransferData itemData,
            EmbeddedFileExplorerGenericView.ItemData destination)
        {
            if (itemData == null || destination == null)
            {
                return;
            }

            // Pasting onto a directory targets that directory with a trailing slash; pasting onto
            // a file targets the file's parent.
            string destinationPath;
            if (destination.IsDirectory)
            {
                destinationPath = StringUtils.EnsureTraillingString(destination.FullPath, "/");
            }
            else
            {
                destinationPath = ToUnixPath(System.IO.Path.GetDirectoryName(destination.FullPath));
            }

            if (string.IsNullOrWhiteSpace(destinationPath))
            {
                return;
            }
            var targets = new List<string>();
            foreach (var item in itemData.SelectedData)
            {
                // Skips items whose path occurs inside the destination, so "/pub" is not moved
                // into "/pub/sub/".
                if (destinationPath.Contains(item.FullPath))
                {
                    continue;
                }

                var path = ToUnixPath(item.FullPath);
                // Directories get a trailing slash, in the same way as uploads and renames here.
                targets.Add(item.IsDirectory ? path + "/" : path);
            }

            if (targets.Count <= 0)
            {
                return;
            }

            IntPtr id;
            // Only Cut issues a move; tree nodes are removed at once, and the destination is
            // relisted when the move completes.
            if (itemData.Mode == EmbeddedFileExplorerGenericView.TransferMode.Cut)
            {
                id = client.Move(targets.ToArray(), destinationPath);

                foreach (var item in itemData.SelectedData)
                {
                    RemoveNode(item.FullPath);
                }
            }
            else
            {
                return;
            }

            currentTreeCommands.Add(id, destinationPath);
        }

        private void OnMnuRenameClicked(EmbeddedFileExplorerGenericView.ItemData[] datas)
        {
            // Renames only the first selected item; a blank answer cancels.
            var data = datas[0];

            var newFileName = PromptForRename(data.Name);
            if (string.IsNullOrWhiteSpace(newFileName))
            {
                return;
            }

            // Directories are sent with a trailing slash, as in paste and upload.
            var path = data.IsDirectory ? ToUnixPath(data.FullPath) + "/" : ToUnixPath(data.FullPath);
            client.Rename(path, newFileName);
        }

        private void OnProgress(object sender, IntPtr transferId, ulong progress, ulong size)
        {
            // Progress is queued with BeginInvoke, while completions use Invoke.
            ThreadManager.BeginInvoke(() =>
            {
                SetProgress(transferId, progress, size);
            });
        }

        private void OnRefreshClicked()
        {
           DoRefresh();
        }

        /// <summary>
        /// Lists the folder of the selected tree item into the file list: a file gives its parent,
        /// so "/pub/a.txt" becomes "/pub/", with a leading and a trailing slash.
        /// </summary>
        private void OnSelectionChanged(EmbeddedFileExplorerGenericView.ItemData[] datas)
        {
            if (!IsConnected)
            {
                return;
            }

            if (datas == null || !datas.Any())
            {
                return;
            }

            var data = datas[0];
            // Root items pass even with a blank path; other items need a path.
            if (data == null || (string.IsNullOrWhiteSpace(data.FullPath) && !data.IsRoot))
            {
                return;
            }

            var currentPath = data.IsDirectory ? data.FullPath : System.IO.Path.GetDirectoryName(data.FullPath);
            currentPath = StringUtils.EnsureTraillingString(ToUnixPath(currentPath), "/");
            currentPath = StringUtils.EnsureLeadingString(currentPath, "/");

            // No request is made when the list already shows that folder.
            if (currentPath != CurrentListPath)
            {
                GetList(currentPath, false, true);
            }
        }

        private SshServerAuthenticationResponse OnSshServerAuthentication(object sender,
            SshServerAuthenticationCode code, string fingerprint)
        {
            var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " " +
                          UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;
            // Stays CancelConnection unless the dialog callback sets another value; the callback
            // runs through Invoke, and the value is returned afterwards.
            var response = SshServerAuthenticationResponse.CancelConnection;

            ThreadManager.Invoke(() =>
            {
                var result = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume,
                    UIResources.butResumeAndRememberServer, UIResources.lblCancel);
                // Yes allows this session only; the second button, labelled resume and remember,
                // returns No and stores the host; any other result cancels.
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    response = SshServerAuthenticationResponse.AuthorizeOneTime;
                }
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    response = SshServerAuthenticationResponse.AuthorizeAndRemember;
                }
                else
                {
                    response = SshServerAuthenticationResponse.CancelConnection;
                }
            });
            return response;
        }

        private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate)
        {
            var message =
                $"The identity of {certificate.Issuer}. Can not be verified by {ApplicationManager.ApplicationName}";
            // Works like the SSH host key prompt: Yes trusts once, No remembers, and anything else
            // denies, with DENY as the default.
            var response = SslCertificateVerifyResponse.DENY;

            ThreadManager.Invoke(() =>
            {
                var result = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume,
                    UIResources.butResumeAndRememberServer, UIResources.lblCancel);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME;
                }
                else if (result == System.Windows.Forms.DialogResult.No)
                {
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER;
                }
                else
                {
                    response = SslCertificateVerifyResponse.DENY;
                }
            });
            return response;
        }

        /// <summary>
        /// Works on the temp copy named after the remote file name; if that copy is missing,
        /// nothing opens.
        /// </summary>
        private void OpenEdit(EmbeddedFileExplorerGenericView.ItemData data, bool edit)
        {
            try
            {
                if (data == null)
                {
                    return;
                }

                var tmpPath = Daldevel.Hub.Interoperability.Common.FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(data.FullPath));
                if (!File.Exists(tmpPath))
                {
                    return;
                }

                if (edit)
                {
                    // Shared by the poll loop and the process watcher; the watcher clears it when
                    // the editor process exits, and the loop stops at its next pass.
                    var watch = true;
                    // Size and hash at launch time are the baseline, so the unchanged download is
                    // never uploaded again.
                    var originalFileSize = GetFileSize(tmpPath);
                    var originalFileHash = GetFileHash(tmpPath);

                    void Action(long size)
                    {
                        lock (changeActionLock)
                        {
                            data.Size = size;
                            // Uploads over the remote file's directory in Overwrite mode, and
                            // records that directory so OnCompleted relists it.
                            var id = client.Upload(tmpPath, ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.GetDirectoryName(data.FullPath)), Daldevel.Protocols.TransferMode.Overwrite);
                            if (currentTransfers.ContainsKey(id))
                            {
                                currentTransfers.Remove(id);
                            }

                            currentTransfers.Add(id, ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.GetDirectoryName(data.FullPath)));

                            // The progress row is added on the UI thread while the lock is still
                            // held.
                            ThreadManager.Invoke(() =>
                            {
                                AddProgress(id, System.IO.Path.GetFileName(data.FullPath), tmpPath, data.FullPath, (ulong)data.Size, false);
                            });
                        }
                    }

                    // Need to detect file saves
                    _ = Task.Run(() =>
                    {
                        // Checks every 350 ms while watching; read errors, such as a file briefly
                        // locked by the editor, are logged and the loop continues.
                        while (watch)
                        {
                            Task.Delay(350).Wait();
                            try
                            {
                                var fileSize = GetFileSize(tmpPath);
                                var fileHash = GetFileHash(tmpPath);

                                // A change in size or hash triggers an upload; the baseline is
                                // updated first, so the same content is not sent again on the next
                                // pass.
                                if (fileSize != originalFileSize || !originalFileHash.SequenceEqual(fileHash))
                                {
                                    originalFileSize = fileSize;
                                    originalFileHash = fileHash;
                                    Action(fileSize);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogError(ex);
                            }
                        }
                    });

                    ProcessStartInfo fileOpen = new ProcessStartInfo("xdg-open")
                    {
                        ArgumentList = { tmpPath },
                        Verb = "edit"
                    };
                    var editionProcess = Process.Start(fileOpen);

                    _ =Task.Run(() =>
                    {
                        // Process.Start can return null; in that case polling stops at once.
                        while ((editionProcess != null) && (!editionProcess.HasExited))
                        {
                            Thread.Sleep(100);
                        }

                        watch = false;
                    });

                }
                else
                {
                    // Read-only open: the temp file is launched with no watching and no upload.
                    ProcessStartInfo fileOpen = new ProcessStartInfo("xdg-open")
                    {
                        ArgumentList = { tmpPath }
                    };
                    Process.Start(fileOpen);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        private void OpenItem(EmbeddedFileExplorerGenericView.ItemData item, bool edit)
        {
            try
            {

                // Any earlier temp copy is deleted first, so OpenEdit's existence check only
                // passes once this download has written the file.
                var tmpPath = Daldevel.Hub.Interoperability.Common.FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(item.FullPath));
               if (File.Exists(tmpPath))
                {
                    File.Delete(tmpPath);
                }

                var result = client.Download(ToUnixPath(item.FullPath), FileManager.TempDirectory);
                AddProgress(result, item.Name, ToUnixPath(item.FullPath), FileManager.TempDirectory, (ulong)item.Size, true);

                // The download id decides what OnCompleted does when the download finishes:
                // listEdit leads to editing with upload, listOpen to a read-only open.
                if (edit)
                {
                    listEdit.Add(result, item);
                }
                else
                {
                    listOpen.Add(result, item);
                }
            }
            catch (Exception ex)
            {
                // Errors, including a duplicate id in the maps, are logged silently, and no open
                // follows.
                LogManager.LogSilentError(ex);
            }
        }

        private void SetPrivateKey()
        {
            if (Connection == null)
            {
                return;
            }

            // The agent, when enabled, is used in place of any stored key.
            if (Connection.Ftp.UseSshAuthenticationAgent)
            {
                client.UseAgent = true;
            }
            else
            {
                var dataPrivateKey = Connection.Ftp.ToPrivateKey();

                // With no key, or key type None, no key is set.
                if (dataPrivateKey == null || dataPrivateKey.PrivateKeyType == PrivateKeyType.None)
                {
                    return;
                }

                var passPhrase = dataPrivateKey.PrivateKeyPassPhrase;
                var fileName = dataPrivateKey.PrivateKeyFileName;

                if (Connection.Ftp.PrivateKeyPromptForPassPhrase)
                {
                    var connectionResult = UIManager.ShowPrivateKeyPassphrase(dataPrivateKey.PrivateKeyData,
                        Connection.Host);

                    // Cancelling the passphrase prompt leaves the client with no key.
                    if (connectionResult.Canceled)
                    {
                        return;
                    }

                    passPhrase = connectionResult.Passphrase;
                }

                if (dataPrivateKey.PrivateKeyType == PrivateKeyType.PrivateKeyText)
                {
                    // Key text is handed to the client as it is, so it is never written to disk.
                    client.SshKeyData = dataPrivateKey.PrivateKeyData;
                    client.SshKeyPassword = SecretStringUtils.FromString(passPhrase);
                }
                else if (dataPrivateKey.PrivateKeyType == PrivateKeyType.PrivateKeyFile)
                {
                    // A file key passes only its path; the client reads the file itself.
                    client.SshKeyPath = fileName;
                    client.SshKeyPassword = SecretStringUtils.FromString(passPhrase);
                }
            }
        }
    }
}
