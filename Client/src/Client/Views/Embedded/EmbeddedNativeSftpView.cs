/*
 * Embeds an SFTP file explorer that drives an asynchronous SFTP client and feeds its results into
 * the base explorer's tree, file list and transfer-progress UI. Setup must run before Connect: it
 * creates the client, copies host, credentials, algorithms, proxy, server type and gateway
 * settings onto it, and wires both client events and explorer UI events. Most operations start a
 * client command that returns an IntPtr id, and the id is stored in one of several dictionaries
 * that record why the command was issued. OnCompleted later looks each finished id up to decide
 * whether to fill the tree, fill the list, open a downloaded file or refresh. Opening or editing
 * downloads into a temp directory and launches xdg-open, and edited copies are polled and uploaded
 * again when their content changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Client.Windows.Login;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils.Extensions;
using Daldevel.Utils;
using Daldevel.Utils.Extensions;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Embedded
{
    public class EmbeddedNativeSftpView : EmbeddedFileExplorerGenericView
    {
        /// <summary>
        /// Created in Setup, so Connect, Disconnect and every remote operation below assume Setup
        /// has already run.
        /// </summary>
        private SftpClient client;
        /// <summary>
        /// Remote folder used as the tree root; OnConnected sets it either from the client's home
        /// directory or from the configured directory.
        /// </summary>
        private string homeDir;
        /// <summary>
        /// The client's last log message.
        /// </summary>
        private string log;
        /// <summary>
        /// Pending List command ids mapped to the remote path whose listing should replace the file
        /// list when OnCompleted sees that id.
        /// </summary>
        private Dictionary<IntPtr, string> currentListCommands;
        /// <summary>
        /// Pending downloads to the temp directory whose copy is opened for editing, with change
        /// watching, once the download succeeds.
        /// </summary>
        private Dictionary<IntPtr, ItemData> listEdit;
        /// <summary>
        /// Pending downloads to the temp directory whose copy is only opened, with no watching,
        /// once the download succeeds.
        /// </summary>
        private Dictionary<IntPtr, ItemData> listOpen;
        /// <summary>
        /// Active uploads mapped to their remote destination folder; entries are added for
        /// drag-drop uploads and edit re-uploads and removed when OnCompleted sees the transfer
        /// finish or fail.
        /// </summary>
        private Dictionary<IntPtr, string> currentTransfers;
        /// <summary>
        /// Shared by every edit watcher so that one re-upload and its currentTransfers update
        /// finish before another watcher starts the next.
        /// </summary>
        private readonly object changeActionLock = new object();
        /// <summary>
        /// Pending command ids whose completion should refill a tree node (List results) or trigger
        /// a refresh (Delete, Copy, Move results); the value is the related path.
        /// </summary>
        private Dictionary<IntPtr, string> currentTreeCommands;

        public EmbeddedNativeSftpView(EmbeddedConnectionResult result)
            : base(result)
        {
            // Same condition Setup uses before it validates the log path: the log panel shows when
            // the verbose level is non-zero or command/reply logging is on.
            ShowLogs = Connection.Ftp.VerboseLevel != 0 || Connection.Ftp.CommandReplyLogEnabled;
            LoadSettings();
        }

        protected override bool SupportsEdit => false;

        /// <summary>
        /// Pausing is done through the client's PauseTransfer and UnpauseTransfer in the two
        /// methods below.
        /// </summary>
        protected override bool SupportsPauseTransfer => true;

        /// <summary>
        /// Only CompletionCode.Success counts as connected; loading the root folder happens
        /// afterwards in OnConnected, raised by the client's Connected event.
        /// </summary>
        public override bool Connect()
        {
            return client.Connect() == CompletionCode.Success;
        }

        /// <summary>
        /// Pending commands and transfers are aborted before the session closes; the base class
        /// then updates its own state.
        /// </summary>
        public override void Disconnect()
        {
            client.AbortAll();
            client.Disconnect();

            base.Disconnect();
        }

        /// <summary>
        /// Returns false without calling the base when the user cancels the password prompt;
        /// otherwise it returns base.Setup's result. Most settings come from the Connection
        /// property, but the pre-connection blob, the server name and the gateways come from the
        /// connection argument.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            listOpen = new Dictionary<IntPtr, ItemData>();
            listEdit = new Dictionary<IntPtr, ItemData>();

            currentTreeCommands = new Dictionary<IntPtr, string>();
            currentListCommands = new Dictionary<IntPtr, string>();
            currentTransfers = new Dictionary<IntPtr, string>();
            client = new SftpClient();
            client.Host = Connection.Ftp.Host;
            client.Port = Connection.Ftp.Port;
            client.User = Connection.Ftp.UserName;
            client.PreConnectionBlob = connection.Ftp.PreConnectionBlob;
            client.UserSpecifiedServerName = connection.UserSpecifiedServerName;

            // With always-ask on, the prompt is shown even when a password is stored; an empty
            // stored password leaves client.Password unset.
            if (Connection.Ftp.AlwaysAskForPassword)
            {
                var passphrase = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
                if (passphrase.Run() != (int)Gtk.ResponseType.Ok)
                    return false;
                client.Password = SecretStringUtils.FromString(passphrase.Password);
            }
            else if (!string.IsNullOrEmpty(Connection.Ftp.Password))
            {
                client.Password = SecretStringUtils.FromString(Connection.Ftp.Password);
            }

            // Manual uses the per-connection algorithm lists and Default uses the global options;
            // any other mode leaves SelectedAlgorithms as the client had it.
            if (Connection.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Manual)
            {
                client.SelectedAlgorithms = DaldevelTerminalManager.SshAlgorithmList(
                    Connection.Ftp.SshAlgorithmCipherList,
                    Connection.Ftp.SshAlgorithmHostKeyList,
                    Connection.Ftp.SshAlgorithmKexList,
                    Connection.Ftp.SshAlgorithmMacList);
            }
            else if (Connection.Ftp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Default)
            {
                var sshAlgorithms = DaldevelTerminalManager.SshAlgorithmList(
                    OptionManager.Options.SshAlgorithmCipherString,
                    OptionManager.Options.SshAlgorithmHostKeyString,
                    OptionManager.Options.SshAlgorithmKexString,
                    OptionManager.Options.SshAlgorithmMacString);
                client.SelectedAlgorithms = sshAlgorithms;
            }

            ShowLocalFiles = Connection.Ftp.ShowLocalFiles;
            SetStartingLocalPath = Connection.Ftp.LocalPath;
            // Called without a jump, so the key lands on client.SshKeyData and
            // client.SshKeyPassword.
            SetPrivateKey(Connection.Ftp.ToPrivateKey());

            if (Connection.Ftp.UseProxy)
            {
                client.ProxyHost = Connection.Ftp.ProxyUrl;
                client.ProxyUser = Connection.Ftp.ProxyUserName;
                // The stored proxy password is applied when it is non-empty or when always-ask is
                // off, so an empty password is still passed when asking is disabled; with asking
                // on and nothing stored, ProxyPassword stays unset.
                if (!string.IsNullOrEmpty(Connection.Ftp.ProxyPassword) || !Connection.Ftp.ProxyAlwaysAskForPassword)
                {
                    var unsplit = SecretStringUtils.FromString(Connection.Ftp.ProxyPassword);
                    client.ProxyPassword = unsplit;
                }

                client.ProxyPort = Connection.Ftp.ProxyPort;
                // Any proxy type outside these four leaves client.ProxyType unchanged.
                if (Connection.Ftp.ProxyType == FtpProxyType.NoProxyConfigured)
                    client.ProxyType = Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE;
                else if (Connection.Ftp.ProxyType == FtpProxyType.Socks4)
                    client.ProxyType = Daldevel.Protocols.ProxyType.Socks4;
                else if (Connection.Ftp.ProxyType == FtpProxyType.Socks5)
                    client.ProxyType = Daldevel.Protocols.ProxyType.Socks5;
                else if (Connection.Ftp.ProxyType == FtpProxyType.HTTP)
                    client.ProxyType = Daldevel.Protocols.ProxyType.Http;
            }

            // Box and any server type not listed both map to automatic detection.
            switch (Connection.Ftp.ServerType)
            {
                default:
                    client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                    break;
                case ProtocolsServerType.WindowsServer:
                    client.ServerType = Daldevel.Protocols.ServerType.WINDOWS;
                    break;
                case ProtocolsServerType.UnixServer:
                    client.ServerType = Daldevel.Protocols.ServerType.UNIX;
                    break;
                case ProtocolsServerType.Box:
                    client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                    break;
            }
            
            // Each configured gateway becomes one SshJump, in the same order as SSHGateways.
            if (connection.Ftp.UseSSHGateway)
            {
                var jumps = new List<SshJump>();
                foreach (var sshGateway in connection.Ftp.SSHGateways)
                {
                    var sshJump = new SshJump();

                    sshJump.Host = sshGateway.Host;
                    // A port of zero or below falls back to 22, the standard SSH port.
                    sshJump.Port = sshGateway.Port > 0 ? sshGateway.Port : 22;

                    // Only non-empty resolved values are applied, so an empty user name or
                    // password leaves the jump's own value in place.
                    var credentialModeInfo = DaldevelTerminalManager.ResolveSSHGatewayCredentials(connection, sshGateway.GetCredentialModeInfo());
                    if (!string.IsNullOrEmpty(credentialModeInfo.UserName))
                        sshJump.User = credentialModeInfo.UserName;
                    if (!string.IsNullOrEmpty(credentialModeInfo.Password))
                        sshJump.Password = SecretStringUtils.FromString(credentialModeInfo.Password);

                    // When the gateway takes its key from another connection entry, that entry is
                    // looked up and its resolved key replaces the gateway's key fields.
                    Connection gatewayConnection = null;
                    
                    if (sshGateway.PrivateKeyType == PrivateKeyType.PrivateKeyConnection)
                        gatewayConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(sshGateway.PrivateKeyConnectionID);

                    if(sshGateway.PrivateKeyType == PrivateKeyType.PrivateKeyConnection)
                        gatewayConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(sshGateway.PrivateKeyConnectionID);

                    if (gatewayConnection != null)
                    {
                        var dataPrivateKey = PrivateKeyManager.ResolvePrivateKey(gatewayConnection);
                        // Clearing the id and overwriting PrivateKeyType turns the gateway into a
                        // direct key description, so the MyPersonalPrivateKey check and
                        // ToPrivateKey below see the resolved key. This changes the gateway object
                        // held in the connection's settings.
                        sshGateway.PrivateKeyConnectionID = string.Empty;
                        sshGateway.PrivateKeyType = dataPrivateKey.PrivateKeyType;
                        sshGateway.PrivateKeyFileName = VariableManager.ExpandVariables(dataPrivateKey.PrivateKeyFileName);
                        sshGateway.PrivateKeyData = dataPrivateKey.PrivateKeyData;
                        sshGateway.PrivateKeyPassPhrase = dataPrivateKey.PrivateKeyPassPhrase;
                        sshGateway.PrivateKeyPromptForPassPhrase = dataPrivateKey.PrivateKeyPromptForPassPhrase;

                        // Overrides from the key entry win over the credentials resolved above.
                        if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyOverrideUsername))
                            sshJump.User = dataPrivateKey.PrivateKeyOverrideUsername;

                        if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyOverridePassword))
                            sshJump.Password = SecretStringUtils.FromString(dataPrivateKey.PrivateKeyOverridePassword);
                    }

                    // Personal keys are swapped for the key built by the template manager; this
                    // also applies when the entry resolved above was itself of this type.
                    if (sshGateway.PrivateKeyType == PrivateKeyType.MyPersonalPrivateKey)
                    {
                        var fakeEntry = TemplateManager.CreateMyPersonalPrivateKey(false);
                        sshGateway.PrivateKeyType = fakeEntry.Credentials.PrivateKeyType;
                        sshGateway.PrivateKeyData = fakeEntry.Credentials.PrivateKeyData;
                        sshGateway.PrivateKeyFileName = fakeEntry.Credentials.PrivateKeyFileName;
                        sshGateway.PrivateKeyPassPhrase = fakeEntry.Credentials.PrivateKeyPassPhrase;
                        sshGateway.PrivateKeyPromptForPassPhrase = fakeEntry.Credentials.PrivateKeyPromptForPassPhrase;

                        if (!string.IsNullOrEmpty(fakeEntry.Credentials.PrivateKeyOverrideUsername))
                            sshJump.User = fakeEntry.Credentials.PrivateKeyOverrideUsername;

                        if (!string.IsNullOrEmpty(fakeEntry.Credentials.PrivateKeyOverridePassword))
                            sshJump.Password = SecretStringUtils.FromString(fakeEntry.Credentials.PrivateKeyOverridePassword);
                    }

                    // With a jump argument, SetPrivateKey writes key data and passphrase onto the
                    // jump instead of the main client.
                    SetPrivateKey(sshGateway.ToPrivateKey(), sshJump);
                    jumps.Add(sshJump);
                }
                client.Jumps = jumps.ToArray();
            }
            ShowFileInTreeView = Connection.Ftp.ShowFilesInTreeView;

            client.VerboseLevel = (short)Connection.Ftp.VerboseLevel;
            client.IsShowingHiddenFiles = Connection.Ftp.ShowHiddenFiles;

            if (!string.IsNullOrEmpty(Connection.Ftp.ServerCommand))
                client.ServerCommand = Connection.Ftp.ServerCommand;

            client.Connected += OnConnected;
            client.Disconnected += OnDisconnected;
            client.Completed += OnCompleted;
            client.Progress += OnProgress;
            client.FileExist += OnFileExists;
            client.Log += OnLog;

            // The log path is checked only when logging is active and log-to-file is on. A path
            // with no root, or a root that does not exist, shows a warning and turns LogToFile
            // off, so OnLog stops writing to a file; for example "logs/sftp.log" has an empty root
            // and is rejected.
            if ((short)Connection.Ftp.VerboseLevel != 0 || Connection.Ftp.CommandReplyLogEnabled)
            {
                if (Connection.Ftp.LogToFile)
                {
                    try
                    {
                        string root = System.IO.Path.GetPathRoot(connection.Ftp.LogPath);

                        if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                        {
                            UIManager.ShowWarningMessage(MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                            Connection.Ftp.LogToFile = false;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e.Message);
                        UIManager.ShowWarningMessage(MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                        Connection.Ftp.LogToFile = false;
                    }
                }
            }

            client.Interactive += OnInteractive;
            client.SshServerAuthentication += OnSshServerAuthentication;
            client.SslCertificateVerify += OnSslCertificateVerify;

            // Expanding a tree node lists that folder into the tree only, and only while
            // connected.
            NodeWillExpand += (itemData) =>
            {
                if (!IsConnected)
                    return;
                GetList(itemData.FullPath, true, false);
            };

            ButRefreshClicked += OnRefreshClicked;

            // Search text is taken as an absolute remote path, so "var/log" becomes "/var/log". It
            // is listed into the file list only, and CurrentListPath is set at once, before the
            // listing completes.
            CbSearchClicked += (text) =>
            {
                if (!text.StartsWith("/"))
                    text = "/" + text;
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

            // The base setup runs last, after every client and UI handler is attached.
            return base.Setup(connection, openConnectionMode);
        }

        /// <summary>
        /// The id is the IntPtr the client returned when the transfer started, boxed as object. A
        /// null id returns false; any other id returns true whatever the abort does.
        /// </summary>
        protected override bool CancelTransfer(object id)
        {
            if (id == null)
                return false;

            client.Abort((IntPtr)id);
            return true;
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so one failing item does not interrupt the rest of
        /// a drag-drop.
        /// </summary>
        protected override void DownloadItemToDirectoryForDragDrop(ItemData item, string localPath)
        {
            if (item == null)
                return;

            try
            {
                var transferId = client.Download(ToUnixPath(item.FullPath), localPath);
                AddProgress(transferId, item.Name, ToUnixPath(item.FullPath), localPath, (ulong)item.Size, true);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Lists the transfer's destination folder and registers the command as a list command, so
        /// OnCompleted shows that folder in the file list.
        /// </summary>
        protected override void OpenFileLocation(ItemTransferProgress itemTransferProgress)
        {
            if (itemTransferProgress == null)
                return;

            var path = itemTransferProgress.DestinationPath;
            currentListCommands.Add(client.List(path), path);
        }

        /// <summary>
        /// The progress ID is the client's transfer id; IsPaused is set as soon as the request is
        /// sent, without waiting for any result.
        /// </summary>
        protected override void PauseTransfer(ItemTransferProgress itemProgress)
        {
            if (itemProgress == null)
                return;

            client.PauseTransfer((IntPtr)itemProgress.ID);
            itemProgress.IsPaused = true;
        }
        protected override void ResumeTransfer(ItemTransferProgress itemProgress)
        {
            if (itemProgress == null)
                return;

            client.UnpauseTransfer((IntPtr)itemProgress.ID);
            itemProgress.IsPaused = false;
        }

        private void DoRefresh()
        {
            RefreshFileList();
        }

        /// <summary>
        /// Runs on the UI thread. Any path other than "/" or blank gets a ".." row whose path is
        /// the parent, found by trimming the trailing slash first: "/home/user/docs/" becomes
        /// "/home/user/docs" and then "/home/user".
        /// </summary>
        private void FillList(string path, SftpResult.ListItem[] items)
        {
            ThreadManager.Invoke(() =>
            {
                CurrentListPath = path;
                CurrentListFolderData = GetItemDataFromPath(path);
                if (path != "/" && !string.IsNullOrWhiteSpace(path))
                {
                    AddListItem(new ItemData
                    {
                        FullPath = System.IO.Path.GetDirectoryName(path.TrimEnd('/')),
                        IsDirectory = true,
                        IsParentDirectoryLink = true,
                        Name = "..",
                    });
                }

                // Items arrive already filtered and sorted by OnCompleted; each child path is the
                // folder path combined with the name and converted to forward slashes.
                foreach (var item in items)
                {
                    AddListItem(new ItemData
                    {
                        Name = item.Name,
                        FullPath = ToUnixPath(FileUtils.Combine(path, item.Name)),
                        IsDirectory = item.IsDirectory,
                        LastModified = item.LastModified,
                        Size = item.Size
                    });
                }
            });
        }

        /// <summary>
        /// Clears the node before adding children, so a repeated listing replaces that node's
        /// children instead of appending to them.
        /// </summary>
        private void FillTree(string path, SftpResult.ListItem[] items)
        {
            ThreadManager.Invoke(() =>
            {
                ClearNode(path);

                foreach (var item in items)
                {
                    AddNode(new ItemData
                    {
                        Name = item.Name,
                        FullPath = ToUnixPath(FileUtils.Combine(path, item.Name)),
                        IsDirectory = item.IsDirectory,
                        LastModified = item.LastModified,
                        Size = item.Size
                    });
                }
            });
        }

        /// <summary>
        /// The path is given a trailing slash and forward slashes before listing, so "/home/user"
        /// is listed as "/home/user/". A zero id means the client did not start the command, and
        /// nothing is registered. One id can be registered in both dictionaries so that a single
        /// listing fills both views.
        /// </summary>
        private void GetList(string path, bool fillTree, bool fillList)
        {
            path = path.EnsureTraillingSlash();
            path = ToUnixPath(path);

            IntPtr id = client.List(path);
            if (id == IntPtr.Zero)
                return;

            if (fillTree)
                currentTreeCommands.Add(id, path);

            if (fillList)
                currentListCommands.Add(id, path);
        }

        /// <summary>
        /// Drains client.CompletedTransfers on the UI thread and dispatches on each result's
        /// CommandType, using the id dictionaries to recall why each command was started.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (SftpResult result in client.CompletedTransfers)
                {
                    switch (result.CommandType)
                    {
                        case ResultType.List:
                            // "." and ".." are dropped; sorting on !IsDirectory puts folders
                            // first, because false sorts before true, and then orders entries by
                            // name.
                            var items =
                                   result.List.ToList().Where(x => x.Name != "." && x.Name != "..")
                                       .OrderBy(x => !x.IsDirectory).ThenBy(x => x.Name).ToArray();

                            // Failed listings update neither view.
                            if (result.Result != CompletionCode.Success)
                                continue;

                            // A tree registration refills that node and a list registration clears
                            // and refills the file list; the same id can do both.
                            if (currentTreeCommands.ContainsKey(result.Id))
                            {
                                ClearNode(currentTreeCommands[result.Id]);
                                FillTree(currentTreeCommands[result.Id], items);
                                currentTreeCommands.Remove(result.Id);
                            }

                            if (currentListCommands.ContainsKey(result.Id))
                            {
                                ClearList();
                                FillList(currentListCommands[result.Id], items);
                                currentListCommands.Remove(result.Id);
                            }
                            continue;
                        // A new folder that was created successfully with details shows up through
                        // a refresh of the current folder.
                        case ResultType.NewDir:
                            if (result.Result != CompletionCode.Success || result.Details == null)
                                return;

                            RefreshFileList();
                            continue;
                        // On failure the progress row and the tracked transfer are removed. On
                        // success a pending open or edit of the temp copy runs first, then the
                        // progress is marked complete and the current folder is refreshed, which
                        // picks up uploaded files.
                        case ResultType.Download:
                        case ResultType.Upload:
                            if (result.Result != CompletionCode.Success)
                            {
                                RemoveProgress(result.Id);
                                if (currentTransfers.ContainsKey(result.Id))
                                    currentTransfers.Remove(result.Id);
                                return;
                            }

                            if (listOpen.ContainsKey(result.Id))
                            {
                                var data = listOpen[result.Id];
                                listOpen.Remove(result.Id);
                                OpenEdit(data, false);
                            }

                            if (listEdit.ContainsKey(result.Id))
                            {
                                var data = listEdit[result.Id];
                                listEdit.Remove(result.Id);
                                OpenEdit(data, true);
                            }
                            ProgressCompleted(result.Id);
                            if (currentTransfers.ContainsKey(result.Id))
                                currentTransfers.Remove(result.Id);
                            RefreshFileList();
                            continue;
                        // Successful copies and moves refresh the current folder so the pasted
                        // items appear.
                        case ResultType.Move:
                        case ResultType.Copy:
                            if (result.Result != CompletionCode.Success || result.Details == null)
                                return;

                            RefreshFileList();
                            continue;
                        // Delete and Rename leave the switch for the shared check below; any other
                        // result type is ignored.
                        case ResultType.Delete:
                            break;
                        case ResultType.Rename:
                            break;
                        default:
                            continue;
                    }

                    // Reached for Delete and Rename; a refresh happens only when the id was
                    // registered in currentTreeCommands, as OnMnuDeleteClicked does.
                    if (!currentTreeCommands.ContainsKey(result.Id))
                        return;

                    currentTreeCommands.Remove(result.Id);
                    RefreshFileList();
                }
            });
        }

        /// <summary>
        /// Runs on the client's event thread. IsConnected is set first so that handlers guarded by
        /// it, such as node expansion and selection, work from here on. If recording cannot start,
        /// the view is closed.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            IsConnected = true;
            ThreadManager.Invoke(() =>
            {
                if (!RecorderManager.StartRecording(this))
                    EmbeddedViewManager.Close(this);
            });

            if (string.IsNullOrWhiteSpace(Connection.Ftp.Directory))
            {
                homeDir = client.HomeDir;
            }
            else
            {
                homeDir = StringUtils.EnsureLeadingString(Connection.Ftp.Directory.Replace("\\", "/"), "/");
            }
            // The root node is created on the UI thread before the listing starts, so FillTree has
            // a node to fill.
            ThreadManager.Invoke(() => CreateRoot(homeDir));

            GetList(homeDir, true, true);
        }

        /// <summary>
        /// Forwards to the base handler with the client as sender.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            base.OnDisconnected(client, e);
        }

        /// <summary>
        /// Only upload drops are handled here; each dropped local item is uploaded into the folder
        /// shown in the list, with folders passed with a trailing separator and files as they are.
        /// </summary>
        private void OnDragDropCompleted(ItemTransferData itemData)
        {
            if (!IsConnected)
                return;

            if (itemData.Mode == TransferMode.Upload)
            {
                foreach (var localItem in itemData.SelectedData)
                {
                    if (localItem == null)
                        continue;
                    if (string.IsNullOrWhiteSpace(localItem.FullPath))
                        continue;

                    var id = client.Upload(localItem.IsDirectory ? localItem.FullPath.EnsureTraillingSlash() : localItem.FullPath, CurrentListPath.EnsureTraillingString("/"));
                    // Removing any existing entry first keeps Dictionary.Add from throwing if the
                    // client hands out an id already present.
                    if (currentTransfers.ContainsKey(id))
                        currentTransfers.Remove(id);
                    currentTransfers.Add(id, CurrentListPath);
                    AddProgress(id, System.IO.Path.GetFileName(localItem.FullPath), localItem.FullPath, CurrentListPath, (ulong)localItem.Size, false);
                }
            }

        }

        /// <summary>
        /// Only the first item counts. Files are opened without watching; folders are listed into
        /// the file list only, and CurrentListPath is updated immediately.
        /// </summary>
        private void OnListDoubleClick(ItemData[] itemData)
        {
            if (!itemData.Any())
                return;

            var item = itemData[0];
            if (!item.IsDirectory)
            {
                OpenItem(item, false);
            }
            else
            {
                GetList(item.FullPath, false, true);

                CurrentListPath = ToUnixPath(item.FullPath);
            }
        }

        /// <summary>
        /// Every non-blank message is kept as the last log message. It is written to file, stamped
        /// with local date and time, only when LogToFile is on and a path is set. Write failures
        /// are logged silently so the client's log callback never throws.
        /// </summary>
        private void OnLog(object sender, LogType type, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            log = message;

            if (Connection == null || !Connection.Ftp.LogToFile || string.IsNullOrEmpty(Connection.Ftp.LogPath))
                return;

            var appendedMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + message;
            try
            {
                LogManager.LogToFile(Connection.Ftp.LogPath, appendedMessage);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Paths are collected before the confirmation; declining leaves everything untouched.
        /// </summary>
        private void OnMnuDeleteClicked(ItemData[] itemData)
        {
            if (itemData == null)
                return;

            var itemNames = new List<string>();
            var parentPath = new HashSet<string>();
            foreach (var item in itemData)
            {
                itemNames.Add(ToUnixPath(item.FullPath));
                parentPath.Add(System.IO.Path.GetDirectoryName(item.FullPath));
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
                return;

            // Paths are joined with the platform path separator to form the registered value; on
            // Linux "/a/x" and "/a/y" become "/a/x:/a/y". On completion OnCompleted refreshes
            // CurrentListPath, not these paths.
            var resultList = string.Join(System.IO.Path.PathSeparator.ToString(), itemNames.ToArray());
            currentTreeCommands.Add(client.Delete(itemNames.ToArray()), resultList);
            // Tree nodes and list rows are removed at once without waiting for the server. A list
            // row is removed only when its parent matches the current folder, compared with
            // trailing slashes: "/a/x" has parent "/a", and "/a/" equals a CurrentListPath of
            // "/a/".
            foreach (var item in itemData)
            {
                RemoveNode(item.FullPath);
                if (System.IO.Path.GetDirectoryName(item.FullPath).EnsureTraillingString("/") == CurrentListPath.EnsureTraillingString("/"))
                    RemoveListItem(item.FullPath);
            }
        }

        /// <summary>
        /// Paths and sizes are copied before the folder dialog opens, so the callback uses the
        /// values taken at click time. An empty or cancelled folder choice starts nothing.
        /// </summary>
        private void OnMnuDownloadClicked(ItemData[] itemData)
        {
            var copyList = new List<ItemData>();
            foreach (var item in itemData)
            {
                copyList.Add(new ItemData()
                {
                    FullPath = ToUnixPath(item.FullPath),
                    Size = item.Size,
                    Name = item.Name
                });
            }

            try
            {
                UIManager.ShowSelectFolder((filename) =>
                {
                    if (string.IsNullOrEmpty(filename))
                        return;

                    foreach (var item in copyList)
                    {
                        var id = client.Download(ToUnixPath(item.FullPath), filename);
                        AddProgress(id, item.Name, ToUnixPath(item.FullPath), filename, (ulong)item.Size, true);
                    }
                });
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Null or unnamed entries are skipped; each remaining item is downloaded for editing, so
        /// its temp copy is watched and uploaded again on change.
        /// </summary>
        private void OnMnuEditClicked(ItemData[] datas)
        {
            foreach (var data in datas)
            {
                if (data == null)
                    continue;
                if (string.IsNullOrWhiteSpace(data.Name))
                    continue;
                OpenItem(data, true);
            }
        }

        /// <summary>
        /// The target folder is the item itself when it is a directory and its parent otherwise. An
        /// empty byte array is uploaded to create the file and the folder is relisted. After a
        /// fixed 500 ms wait the passed ItemData's FullPath is pointed at the new file and it is
        /// opened for editing.
        /// </summary>
        private void OnMnuNewFileClicked(ItemData item, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            var path = item.FullPath;
            if (!item.IsDirectory)
                path = System.IO.Path.GetDirectoryName(item.FullPath);

            client.Upload(new byte[0], ToUnixPath(FileUtils.Combine(path, fileName)));
            GetList(path, true, true);

            Task.Run(() =>
            {
                Task.Delay(500).Wait();
                item.FullPath = FileUtils.Combine(path, fileName);
                ThreadManager.Invoke(() => OpenItem(item, true));
            });
        }

        /// <summary>
        /// The tree node is always relisted, but the file list only when the parent folder is the
        /// one currently shown; the NewDir completion also refreshes the current folder.
        /// </summary>
        private void OnMnuNewFolderClicked(ItemData item, string folderName)
        {
            var path = item.FullPath;
            client.NewDir(ToUnixPath(FileUtils.Combine(path, folderName)));
            GetList(path, true, path.EnsureTraillingString("/") == CurrentListPath.EnsureTraillingString("/"));
        }

        /// <summary>
        /// Null or unnamed entries are skipped; each remaining item is downloaded and opened
        /// without change watching.
        /// </summary>
        private void OnMnuOpenClicked(ItemData[] datas)
        {
            foreach (var data in datas)
            {
                if (data == null)
                    continue;
                if (string.IsNullOrWhiteSpace(data.Name))
                    continue;
                OpenItem(data, false);
            }
        }
        /// <summary>
        /// The destination is the item itself when it is a directory and its parent otherwise. A
        /// selected item whose path appears inside the destination path is skipped, so pasting "/a"
        /// into "/a/b/" starts nothing for it.
        /// </summary>
        private void OnMnuPasteClicked(ItemTransferData itemData, ItemData destination)
        {
            if (itemData == null || destination == null)
                return;

            string destinationPath;
            if (destination.IsDirectory)
                destinationPath = destination.FullPath.EnsureTraillingString("/");
            else
                destinationPath = ToUnixPath(System.IO.Path.GetDirectoryName(destination.FullPath));
            if (string.IsNullOrWhiteSpace(destinationPath))
                return;

            var listItem = new List<string>();

            foreach (var selectedItem in itemData.SelectedData)
            {
                if (!destinationPath.Contains(selectedItem.FullPath))
                {
                    var name = ToUnixPath(selectedItem.FullPath);
                    listItem.Add(selectedItem.IsDirectory ? name + "/" : name);
                }
            }
            if (listItem.Count <= 0)
                return;

            // Copy keeps the sources; Cut moves them and removes their tree nodes at once. Any
            // other mode returns without starting a command. The id is registered with the
            // destination so its completion can be recognised.
            IntPtr id;
            switch (itemData.Mode)
            {
                case TransferMode.Copy:
                    id = client.Copy(listItem.ToArray(), destinationPath);
                    break;
                case TransferMode.Cut:
                    id = client.Move(listItem.ToArray(), destinationPath);
                    foreach (var selectedItem in itemData.SelectedData)
                        RemoveNode(selectedItem.FullPath);

                    break;
                default:
                    return;
            }
            currentTreeCommands.Add(id, destinationPath);
        }

        /// <summary>
        /// Only the first selected item is renamed; a blank answer cancels. Directories get a
        /// trailing slash on the old path, while the new name is passed exactly as typed.
        /// </summary>
        private void OnMnuRenameClicked(ItemData[] datas)
        {
            if (datas == null || datas.IsEmpty())
                return;

            var selectedItem = datas[0];
            var newName = PromptForRename(selectedItem.Name);
            if (string.IsNullOrWhiteSpace(newName))
                return;

            var oldName = selectedItem.IsDirectory ? ToUnixPath(selectedItem.FullPath) + "/" : ToUnixPath(selectedItem.FullPath);
            client.Rename(oldName, newName);
        }

        /// <summary>
        /// Shows a passphrase prompt for the jump's key; cancelling returns null.
        /// </summary>
        private SecretString OnNeedJumpKeyPassword(object sender, SshJump sshjump)
        {
            using (var passphrase = new PrivateKeyPassphraseWindow(sshjump.KeyData, sshjump.Host))
            {
                if (passphrase.Run() != (int)Gtk.ResponseType.Ok)
                    return null;

                return SecretStringUtils.FromString(passphrase.Passphrase);
            }
        }

        /// <summary>
        /// For SSH_KEY_PASSWORD prompts the key data comes from the jump at JumpIndex when that
        /// index is in range and is empty otherwise; every other prompt receives the main client's
        /// key data. The prompt itself is handled by the shared terminal handler.
        /// </summary>
        private void OnInteractive(object sender, Interactive interactive)
        {
            string keyData = string.Empty;
            if (interactive.StringId == StringId.SSH_KEY_PASSWORD)
            {
                if (!ArrayUtils.IsNullOrEmpty(client.Jumps) && client.Jumps.Length > interactive.JumpIndex)
                {
                    keyData = client.Jumps[interactive.JumpIndex].KeyData;
                }
            }
            else
            {
                keyData = client.SshKeyData;
            }

            DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters() { KeyData = keyData, Connection = Connection });
        }
        /// <summary>
        /// Shows the passphrase dialog with empty key data and the client's host; cancelling
        /// returns null.
        /// </summary>
        private SecretString OnNeedKeyPassword(object sender)
        {
            var res = UIManager.ShowPrivateKeyPassphrase(string.Empty, client.Host);
            if (res.Canceled)
                return null;

            return SecretStringUtils.FromString(res.Passphrase);
        }

        /// <summary>
        /// Returns null when the password dialog is not confirmed with Ok, otherwise the typed
        /// password as a secret string.
        /// </summary>
        private SecretString OnNeedPassword(object sender)
        {
            var passphrase = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
            if (passphrase.Run() != (int)Gtk.ResponseType.Ok)
                return null;

            return SecretStringUtils.FromString(passphrase.Password);
        }

        /// <summary>
        /// Same prompt and cancel rule as the main password, used for the proxy.
        /// </summary>
        private SecretString OnNeedProxyPassword(object sender)
        {
            var passphrase = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
            if (passphrase.Run() != (int)Gtk.ResponseType.Ok)
                return null;

            return SecretStringUtils.FromString(passphrase.Password);
        }

        /// <summary>
        /// BeginInvoke queues the update without blocking the client's thread, so progress rows
        /// change asynchronously.
        /// </summary>
        private void OnProgress(object sender, IntPtr transferId, ulong progress, ulong size)
        {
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
        /// The folder of the first selected item (the item itself, or a file's parent) is
        /// normalized and listed into the file list only when it differs from CurrentListPath,
        /// which avoids relisting the folder already shown.
        /// </summary>
        private void OnSelectionChanged(ItemData[] datas)
        {
            if (!IsConnected)
                return;

            if (datas == null || !datas.Any())
                return;

            var data = datas[0];
            if (data == null || string.IsNullOrWhiteSpace(data.FullPath))
                return;

            var path = data.IsDirectory ? data.FullPath : System.IO.Path.GetDirectoryName(data.FullPath).NullToEmpty();
            path = ToUnixPath(path).EnsureTraillingString("/");
            path = StringUtils.EnsureLeadingString(path, "/");
            if (path != CurrentListPath)
                GetList(path, false, true);
        }

        /// <summary>
        /// Raised on the client's thread; Invoke shows the dialog on the UI thread and waits, and
        /// the closure writes the answer. Yes authorizes once, No (the resume-and-remember button)
        /// authorizes and remembers, and anything else cancels.
        /// </summary>
        private SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " " + UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;
            var response = SshServerAuthenticationResponse.Cancel;
            ThreadManager.Invoke(() =>
            {
                var result = UIManager.ShowYesNoCancelMessage(
                    null,
                    message,
                    UIResources.lblResume,
                    UIResources.butResumeAndRememberServer,
                    UIResources.lblCancel);

                if (result == System.Windows.Forms.DialogResult.Yes)
                    response = SshServerAuthenticationResponse.AuthorizeOneTime;
                else if (result == System.Windows.Forms.DialogResult.No)
                    response = SshServerAuthenticationResponse.AuthorizeAndRemember;
                else
                    response = SshServerAuthenticationResponse.Cancel;
            });

            return response;
        }

        /// <summary>
        /// Same dialog pattern as the host key check: Yes accepts the certificate once, No accepts
        /// and remembers it, anything else aborts. The message names the certificate's issuer.
        /// </summary>
        private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code, X509Certificate certificate)
        {
            var message = string.Format("The identity of {0}. Can not be verified by {1}", certificate.Issuer, ApplicationManager.ApplicationName);
            var response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
            ThreadManager.Invoke(() =>
            {
                var result = UIManager.ShowYesNoCancelMessage(
                    null,
                    message.ToString(),
                    UIResources.lblResume,
                    UIResources.butResumeAndRememberServer,
                    UIResources.lblCancel);

                if (result == System.Windows.Forms.DialogResult.Yes)
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME;
                else if (result == System.Windows.Forms.DialogResult.No)
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER;
                else
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
            });

            return response;
        }

        /// <summary>
        /// Expects the downloaded copy at the temp directory plus the remote file name and does
        /// nothing if it is missing. Open mode launches xdg-open once. Edit mode records a baseline
        /// size and hash, starts a watcher that uploads the file again whenever it changes, and
        /// stops watching when the launched process exits.
        /// </summary>
        private void OpenEdit(ItemData data, bool edit)
        {
            try
            {
                if (data == null)
                    return;

                var tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(data.FullPath));

                if (!File.Exists(tmpPath))
                    return;

                if (edit)
                {
                    var originalFileSize = GetFileSize(tmpPath);
                    var originalFileHash = GetFileHash(tmpPath);

                    var watch = true;

                    // Uploads the temp copy to the remote parent folder with Overwrite, tracks it
                    // in currentTransfers and adds a progress row on the UI thread.
                    void ActionHandler(long size)
                    {
                        lock (changeActionLock)
                        {
                            data.Size = size;
                            var id = client.Upload(tmpPath, ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)), Daldevel.Protocols.TransferMode.Overwrite);
                            if (currentTransfers.ContainsKey(id))
                                currentTransfers.Remove(id);
                            currentTransfers.Add(id, ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)));
                            ThreadManager.Invoke(() => AddProgress(id, System.IO.Path.GetFileName(data.FullPath), tmpPath, data.FullPath, (ulong)data.Size, false));
                        }
                    }

                    Task.Run(() =>
                    {
                        while (watch)
                        {
                            // Polls every 350 ms until watch is cleared.
                            Task.Delay(350).Wait();
                            try
                            {
                                long size = GetFileSize(tmpPath);
                                byte[] hash = GetFileHash(tmpPath);

                                // Both size and hash must match to skip, so a save that changes
                                // content but keeps the same size is still caught by the hash; the
                                // new values become the baseline for the next comparison.
                                if (size == originalFileSize && originalFileHash.SequenceEqual(hash))
                                    continue;

                                originalFileSize = size;
                                originalFileHash = hash;
                                ActionHandler(size);
                            }
                            catch (Exception e)
                            {
                                // Read errors are logged and polling continues on the next tick.
                                LogManager.LogError(e);
                            }
                        }
                    });

                    var psi = new ProcessStartInfo("xdg-open") { Verb = "edit" };
                    psi.ArgumentList.Add(tmpPath);
                    Process myProcess = System.Diagnostics.Process.Start(psi);

                    // Polls the launched process every 100 ms; when it exits, or when
                    // Process.Start returned null, watch is cleared and the watcher stops after
                    // its current iteration.
                    Task.Run(() =>
                    {
                        while (myProcess != null && !myProcess.HasExited)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        watch = false;
                    });
                }
                else
                {
                    Process.Start("xdg-open", new[] { tmpPath });
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Any old temp copy with the same file name is deleted first, so OpenEdit's existence
        /// check reflects this download. Files with the same name from different remote folders
        /// share one temp path. The id is recorded so that OnCompleted opens or edits the copy
        /// after a successful download.
        /// </summary>
        private void OpenItem(ItemData item, bool edit)
        {
            try
            {
                var path = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(item.FullPath));
                if (File.Exists(path))
                    File.Delete(path);

                var id = client.Download(ToUnixPath(item.FullPath), FileManager.TempDirectory);

                AddProgress(id, item.Name, ToUnixPath(item.FullPath), FileManager.TempDirectory, (ulong)item.Size, true);
                if (edit)
                    listEdit.Add(id, item);
                else
                    listOpen.Add(id, item);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Does nothing while disconnected; otherwise clears the current folder's tree node and
        /// relists it into both the tree and the list.
        /// </summary>
        private void RefreshFileList()
        {
            if (!IsConnected)
                return;

            ClearNode(CurrentListPath);
            GetList(CurrentListPath, true, true);
        }

        /// <summary>
        /// With the authentication agent on, only client.UseAgent is set, even when called for a
        /// jump. A null key or NoPrivateKey changes nothing. File keys are read from disk, and a
        /// read failure is logged and falls back to the inline PrivateKeyData. Cancelling a
        /// passphrase prompt returns without setting any key. The result goes to the jump when one
        /// is given and to the main client otherwise.
        /// </summary>
        private void SetPrivateKey(DataPrivateKey dataPrivateKey, SshJump sshJump = null)
        {
            if (Connection == null)
                return;

            if (Connection.Ftp.UseSshAuthenticationAgent)
            {
                client.UseAgent = true;
            }
            else
            {
                if (dataPrivateKey == null || dataPrivateKey.PrivateKeyType == PrivateKeyType.NoPrivateKey)
                    return;

                var passphrase = dataPrivateKey.PrivateKeyPassPhrase;
                var data = dataPrivateKey.PrivateKeyData;
                if (dataPrivateKey.PrivateKeyType == PrivateKeyType.PrivateKeyFile)
                {
                    try
                    {
                        data = File.ReadAllText(dataPrivateKey.PrivateKeyFileName);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    }
                }

                if (dataPrivateKey.PrivateKeyPromptForPassPhrase)
                {
                    var res = UIManager.ShowPrivateKeyPassphrase(dataPrivateKey.PrivateKeyData, Connection.Host);
                    if (res.Canceled)
                        return;
                    passphrase = res.Passphrase;
                }

                if (sshJump == null)
                {
                    client.SshKeyData = data;
                    client.SshKeyPassword = SecretStringUtils.FromString(passphrase);
                }
                else
                {
                    sshJump.KeyData = data;
                    sshJump.KeyFilePassword = SecretStringUtils.FromString(passphrase);
                }
            }
        }
    }
}
