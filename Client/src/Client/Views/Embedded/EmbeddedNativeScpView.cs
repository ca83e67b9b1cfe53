/*
 * Runs an SCP file explorer inside an embedded view; FTP connections are converted to SCP settings
 * first. Setup builds the ScpClient from the connection: host, credentials, algorithms, proxy,
 * server type, gateway jumps and private keys. It then wires the client's events and the
 * explorer's UI events. Every remote operation is asynchronous and returns an IntPtr id, which is
 * stored in one of several id-keyed dictionaries. OnCompleted drains client.CompletedTransfers on
 * the UI thread and uses those dictionaries to decide whether a result fills the tree, fills the
 * list, finishes a progress row or opens a downloaded file. Setup must run before Connect or
 * Disconnect, because it creates both the client and the dictionaries.
 */
using Client.Views.Embedded.Objects;
using Client.Windows.Login;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Embedded
{
    public class EmbeddedNativeScpView : EmbeddedFileExplorerGenericView
    {
        /// <summary>
        /// Serializes UploadAction calls from the edit watchers in OpenEdit, so each re-upload and
        /// its currentTransfers update finish before the next one starts.
        /// </summary>
        private readonly object changeActionLock = new object();

        /// <summary>
        /// Created in Setup, so Connect, Disconnect and every handler need Setup to have run first.
        /// </summary>
        private ScpClient client;

        /// <summary>
        /// Remote start folder chosen in OnConnected, either from the connection's Directory
        /// setting or from client.HomeDir.
        /// </summary>
        private string homeDir;


        /// <summary>
        /// Holds the text of the most recent LOG_TYPE_MESSAGE entry received by OnLog.
        /// </summary>
        private string lastLogMessage;

        /// <summary>
        /// List command id to the folder it lists; OnCompleted fills the file list for these ids
        /// and then removes them.
        /// </summary>
        private Dictionary<IntPtr, string> currentListCommands;
        /// <summary>
        /// Download id to the item to open for editing once the download to the temp directory
        /// completes; the entry is consumed by OnCompleted.
        /// </summary>
        private Dictionary<IntPtr, ItemData> listEdit;
        /// <summary>
        /// Download id to the item to open read-only once the download completes; the entry is
        /// consumed by OnCompleted.
        /// </summary>
        private Dictionary<IntPtr, ItemData> listOpen;
        /// <summary>
        /// Upload id to the remote folder it targets; entries are removed when OnCompleted sees the
        /// transfer finish, whether it succeeded or failed.
        /// </summary>
        private Dictionary<IntPtr, string> currentTransfers;
        /// <summary>
        /// Command id to a folder path; List results refresh that tree node, while Move and Copy
        /// results refresh the view only if their id was registered here.
        /// </summary>
        private Dictionary<IntPtr, string> currentTreeCommands;
        /// <summary>
        /// Latch that makes the log-file error dialog appear only once per view, even when every
        /// later write fails as well.
        /// </summary>
        private bool errorMessageLogShow;

        public EmbeddedNativeScpView(EmbeddedConnectionResult result) : base(result)
        {
            // Provisional value; Setup later overwrites ShowLogs with the connection's ShowLogs
            // setting.
            ShowLogs = Connection.Scp.VerboseLevel != 0;
            LoadSettings();
        }

        protected override bool SupportsEdit => false;
        protected override bool SupportsPauseTransfer => true;

        /// <summary>
        /// Succeeds only when the client reports CompletionCode.SUCCESS; any other code maps to
        /// false.
        /// </summary>
        public override bool Connect()
        {
            return client.Connect() == CompletionCode.SUCCESS;
        }

        public override void Disconnect()
        {
            // Pending operations are aborted before the session is closed, and the base class
            // cleans up last.
            client.AbortAll();

            client.Disconnect();
            base.Disconnect();
        }

        /// <summary>
        /// Resets all id dictionaries, so ids recorded by an earlier session are dropped before the
        /// new client exists.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            listOpen = new Dictionary<IntPtr, ItemData>();
            listEdit = new Dictionary<IntPtr, ItemData>();
            currentTreeCommands = new Dictionary<IntPtr, string>();
            currentListCommands = new Dictionary<IntPtr, string>();
            currentTransfers = new Dictionary<IntPtr, string>();

            // From here on both SCP and FTP connections are read through Connection.Scp.
            if (Connection.ConnectionType == ConnectionType.FTP)
                Connection.Scp = Connection.Ftp.ToScpConnection();

            // A port of zero or below falls back to 22, so Port 0 becomes 22 while 2222 is kept.
            client = new ScpClient
            {
                Host = Connection.Scp.Host,
                Port = Connection.Scp.Port <= 0 ? 22 : Connection.Scp.Port,
                User = Connection.Scp.UserName,
                PreConnectionBlob = Connection.Scp.PreConnectionBlob,
                UserSpecifiedServerName = Connection.UserSpecifiedServerName
            };

            if (!string.IsNullOrEmpty(Connection.Scp.Shell))
                client.Shell = Connection.Scp.Shell;

            // Cancelling the prompt makes Setup return false before any event is wired or
            // base.Setup runs.
            if (Connection.Scp.AlwaysAskForPassword)
            {
                var loginPasswordWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
                if (loginPasswordWindow.Run() != (int)ResponseType.Ok)
                    return false;
                client.Password = SecretStringUtils.FromString(loginPasswordWindow.Password);
            }
            else
            {
                client.Password = SecretStringUtils.FromString(Connection.Scp.Password);
            }


            // Custom mode uses the connection's own algorithm lists and Default uses the global
            // options; any other mode leaves SelectedAlgorithms at the client's own value.
            if (Connection.Scp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom)
            {
                client.SelectedAlgorithms = DaldevelTerminalManager.SshAlgorithmList(Connection.Scp.SshAlgorithmCipherList, Connection.Scp.SshAlgorithmHostKeyList, Connection.Scp.SshAlgorithmKexList, Connection.Scp.SshAlgorithmMacList);
            }
            else if (Connection.Scp.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Default)
            {
                SshAlgorithms _algos = DaldevelTerminalManager.SshAlgorithmList(OptionManager.Options.SshAlgorithmCipherString, OptionManager.Options.SshAlgorithmHostKeyString, OptionManager.Options.SshAlgorithmKexString, OptionManager.Options.SshAlgorithmMacString);
                client.SelectedAlgorithms = _algos;
            }

            ShowLocalFiles = Connection.Scp.ShowLocalFiles;
            SetStartingLocalPath = Connection.Scp.LocalPath;
            // Called without a jump, so the resolved key, or the agent flag, is applied to the
            // main client.
            SetPrivateKey(Connection.Scp.ToPrivateKey());

            // Proxy type values other than the four listed leave client.ProxyType unchanged.
            if (Connection.Scp.UseProxy)
            {
                client.ProxyHost = Connection.Scp.ProxyUrl;
                client.ProxyUser = Connection.Scp.ProxyUserName;

                var _password = SecretStringUtils.FromString(Connection.Scp.ProxyPassword);
                client.ProxyPassword = _password;

                client.ProxyPort = Connection.Scp.ProxyPort;

                if (Connection.Scp.ProxyType == ProxyTunnelType.HTTP)
                    client.ProxyType = ProxyType.HTTP;
                else if (Connection.Scp.ProxyType == ProxyTunnelType.Socks4)
                    client.ProxyType = ProxyType.Socks4;
                else if (Connection.Scp.ProxyType == ProxyTunnelType.Socks5)
                    client.ProxyType = ProxyType.Socks5;
                else if (Connection.Scp.ProxyType == ProxyTunnelType.Socks4a)
                    client.ProxyType = ProxyType.Socks4A;
            }

            // Anything other than an explicit Windows or Unix server type lets the client detect
            // the server type itself.
            if (Connection.Scp.ServerType == ProtocolsServerType.WindowsServer)
            {
                client.ServerType = ServerType.WINDOWS;
            }
            else if(Connection.Scp.ServerType == ProtocolsServerType.UnixServer)
            {
                client.ServerType = ServerType.UNIX;
            }
            else
            {
                client.ServerType = ServerType.AUTO;
            }


            //Multi connection
            if (connection.Scp.UseSSHGateway)
            {
                // Each configured gateway becomes one SshJump, kept in the same order as
                // SSHGateways.
                var jumps = new List<SshJump>();

                foreach (var gateway in connection.Scp.SSHGateways)
                {
                    // Gateway ports of zero or below default to 22, as for the main host.
                    var _jump = new SshJump
                    {
                        Host = gateway.Host,
                        Port = gateway.Port > 0 ? gateway.Port : 22
                    };

                    // Empty user name or password values from the resolved credentials leave the
                    // jump's fields unset.
                    var _cred = DaldevelTerminalManager.ResolveSSHGatewayCredentials(connection, gateway.GetCredentialModeInfo());

                    if (!string.IsNullOrEmpty(_cred.UserName))
                    {
                        _jump.User = _cred.UserName;
                    }
                    if (!string.IsNullOrEmpty(_cred.Password))
                    {
                        _jump.Password = SecretStringUtils.FromString(_cred.Password);
                    }


                    // For a gateway whose key comes from another connection, the resolved key is
                    // copied onto the gateway object itself. Because PrivateKeyType is overwritten
                    // here, a resolved key of type MyPersonalPrivateKey also enters the block that
                    // follows.
                    Connection connectionToPrivateKey = null;
                    if (gateway.PrivateKeyType == PrivateKeyType.PrivateKeyConnection)
                        connectionToPrivateKey = EngineCurrencyManager.DataSourceEngine.FindConnection(gateway.PrivateKeyConnectionID);
                    if (gateway.PrivateKeyType == PrivateKeyType.PrivateKeyConnection)
                        connectionToPrivateKey = EngineCurrencyManager.DataSourceEngine.FindConnection(gateway.PrivateKeyConnectionID);

                    if (connectionToPrivateKey != null)
                    {
                        var _key = PrivateKeyManager.ResolvePrivateKey(connectionToPrivateKey);
                        // Clearing the id together with the type switch means the gateway now
                        // carries its key data directly.
                        gateway.PrivateKeyConnectionID = string.Empty;
                        gateway.PrivateKeyType = _key.PrivateKeyType;
                        gateway.PrivateKeyFileName = VariableManager.ExpandVariables(_key.PrivateKeyFileName);
                        gateway.PrivateKeyData = _key.PrivateKeyData;
                        gateway.PrivateKeyPassPhrase = _key.PrivateKeyPassPhrase;
                        gateway.PrivateKeyPromptForPassPhrase = _key.PrivateKeyPromptForPassPhrase;

                        // Override credentials stored with the key take precedence over the ones
                        // resolved from the gateway credentials above.
                        if (!string.IsNullOrEmpty(_key.PrivateKeyOverrideUsername))
                        {
                            _jump.User = _key.PrivateKeyOverrideUsername;
                        }

                        if (!string.IsNullOrEmpty(_key.PrivateKeyOverridePassword))
                        {
                            _jump.Password = SecretStringUtils.FromString(_key.PrivateKeyOverridePassword);
                        }
                    }

                    // Replaces the personal-key marker with the concrete key data and passphrase
                    // settings from the template.
                    if (gateway.PrivateKeyType == PrivateKeyType.MyPersonalPrivateKey)
                    {
                        var _key = TemplateManager.CreateMyPersonalPrivateKey(false);
                        gateway.PrivateKeyType = _key.Credentials.PrivateKeyType;
                        gateway.PrivateKeyData = _key.Credentials.PrivateKeyData;
                        gateway.PrivateKeyFileName = _key.Credentials.PrivateKeyFileName;
                        gateway.PrivateKeyPassPhrase = _key.Credentials.PrivateKeyPassPhrase;
                        gateway.PrivateKeyPromptForPassPhrase = _key.Credentials.PrivateKeyPromptForPassPhrase;

                        if (!string.IsNullOrEmpty(_key.Credentials.PrivateKeyOverrideUsername))
                        {
                            _jump.User = _key.Credentials.PrivateKeyOverrideUsername;
                        }

                        if (!string.IsNullOrEmpty(_key.Credentials.PrivateKeyOverridePassword))
                        {
                            _jump.Password = SecretStringUtils.FromString(_key.Credentials.PrivateKeyOverridePassword);
                        }
                    }

                    // Passing the jump makes SetPrivateKey store the key on this jump instead of
                    // on the client. It still returns early when the main connection uses the SSH
                    // agent.
                    SetPrivateKey(gateway.ToPrivateKey(), _jump);

                    jumps.Add(_jump);
                }

                // Jumps are assigned only when the gateway option is on; otherwise the client
                // connects directly.
                client.Jumps = jumps.ToArray();

            }

            ShowFileInTreeView = Connection.Scp.ShowFilesInTreeView;

            // The verbose level is narrowed to short for the client.
            client.VerboseLevel = (short)Connection.Scp.VerboseLevel;
            client.IsShowingHiddenFiles = Connection.Scp.ShowHiddenFiles;

            ShowLogs = Connection.Scp.ShowLogs;

            client.Connected += OnConnected;
            // The lambda forwards the client itself as the sender instead of the raw event sender.
            client.Disconnected += (sender, args) => { OnDisconnected(client, args); };
            client.Completed += OnCompleted;
            client.Progress += OnProgress;
            client.FileExist += OnFileExists;
            client.Log += OnLog;

            // Only the root of the log path is checked; if it is missing or invalid, LogToFile is
            // switched off, so OnLog writes nothing.
            if (Connection.Scp.VerboseLevel != 0 && Connection.Scp.LogToFile)
            {
                try
                {
                    var logfile = connection.Scp.LogPath;

                    // A rooted path such as /var/log/scp.log yields "/", while a relative path
                    // yields an empty root and leads to the warning.
                    string driveName = System.IO.Path.GetPathRoot(logfile);
                    if (string.IsNullOrEmpty(driveName) || !Directory.Exists(driveName))
                    {
                        UIManager.ShowWarningMessage(MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                        Connection.Scp.LogToFile = false;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex.Message, DebugLevel.Normal);
                    UIManager.ShowWarningMessage(MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                    Connection.Scp.LogToFile = false;
                }
            }

            // The key data is read when each prompt arrives, so it reflects whatever SetPrivateKey
            // stored.
            client.Interactive += (sender, interactive) => DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters { KeyData = client.SshKeyData, Connection = Connection });
            client.SshServerAuthentication += OnSshServerAuthentication;
            client.SslCertificateVerify += OnSslCertificateVerify;

            // Expanding a node lists its folder into the tree only and leaves the file list alone.
            NodeWillExpand += itemData =>
            {
                if (!IsConnected)
                    return;

                GetList(itemData.FullPath, true, false);
            };
            ButRefreshClicked += OnRefreshClicked;

            // A search for "home/user" becomes "/home/user". CurrentListPath is updated at once,
            // before the listing result arrives.
            CbSearchClicked += text =>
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

            // The base setup runs last, after every handler has been attached.
            return base.Setup(connection, openConnectionMode);
        }


        /// <summary>
        /// The id is the boxed IntPtr of a client operation; a null id returns false without
        /// calling the client.
        /// </summary>
        protected override bool CancelTransfer(object id)
        {
            if (id == null)
                return false;

            client.Abort((IntPtr)id);

            return true;
        }

        private void DoRefresh()
        {
            RefreshFileList();
        }

        /// <summary>
        /// A drag-out download shows a progress row but is not added to currentTransfers, listOpen
        /// or listEdit.
        /// </summary>
        protected override void DownloadItemToDirectoryForDragDrop(ItemData item, string localPath)
        {
            if (item == null)
                return;

            try
            {
                IntPtr out_transfer_id = client.Download(ToUnixPath(item.FullPath), localPath, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
                AddProgress(out_transfer_id, item.Name, ToUnixPath(item.FullPath), localPath, (ulong)item.Size, true);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Lists the transfer's destination folder into the file list.
        /// </summary>
        protected override void OpenFileLocation(ItemTransferProgress itemTransferProgress)
        {
            if (itemTransferProgress == null)
                return;

            string destinationPath = itemTransferProgress.DestinationPath;
            currentListCommands.Add(client.List(destinationPath), destinationPath);
        }

        protected override void PauseTransfer(ItemTransferProgress itemProgress)
        {
            if (itemProgress == null)
                return;

            // The id stored in the progress item is unboxed back to the client's IntPtr.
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

        /// <summary>
        /// Runs on the UI thread. Except at "/" or a blank path, a ".." entry pointing to the
        /// parent is added first; for example, "/home/user/" is trimmed to "/home/user", whose
        /// parent is "/home".
        /// </summary>
        private void FillList(string path, ScpResult.ListItem[] items)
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
                        Name = ".."
                    });
                }

                foreach (var item in items)
                {

                    // Each child's full path is its name joined to the listed folder and converted
                    // to Unix form.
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
        /// Clears the node on the UI thread before adding children, so repeated listings replace
        /// the children instead of appending to them.
        /// </summary>
        private void FillTree(string path, ScpResult.ListItem[] items)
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
        /// The path gets a trailing slash and Unix separators, so "/home/user" is listed as
        /// "/home/user/". An IntPtr.Zero id means no command was issued, and nothing is recorded. A
        /// single id can go into both dictionaries, so one result then fills both the tree and the
        /// list.
        /// </summary>
        private void GetList(string path, bool fillTree, bool fillList)
        {
            path = StringUtils.EnsureTraillingSlash(path);
            path = ToUnixPath(path);
            IntPtr out_rdp_transfer_id = client.List(path);
            if (out_rdp_transfer_id == IntPtr.Zero)
                return;

            if (fillTree)
                currentTreeCommands.Add(out_rdp_transfer_id, path);

            if (fillList)
                currentListCommands.Add(out_rdp_transfer_id, path);
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            // The whole completed batch is processed on the UI thread, which also serializes
            // access to the id dictionaries.
            ThreadManager.Invoke(() =>
            {
                foreach (ScpResult ret in client.CompletedTransfers)
                {
                    switch (ret.CommandType)
                    {
                        case ResultType.List:
                            //Remove .. and . and alway get folder before file
                            var filtered = ret.List.ToList().Where(x => x.Name != "." && x.Name != "..").OrderBy(x => !x.IsDirectory).ThenBy(x => x.Name).ToArray();

                            if (ret.Result != CompletionCode.SUCCESS)
                                break; 
                            // The same id may be in both dictionaries when GetList was called with
                            // fillTree and fillList both set.
                            if (currentTreeCommands.ContainsKey(ret.Id))
                            {
                                ClearNode(currentTreeCommands[ret.Id]);
                                FillTree(currentTreeCommands[ret.Id], filtered);
                                currentTreeCommands.Remove(ret.Id);
                            }
                            if (currentListCommands.ContainsKey(ret.Id))
                            {
                                ClearList();
                                FillList(currentListCommands[ret.Id], filtered);
                                currentListCommands.Remove(ret.Id);
                            }
                            break;
                        // New folders refresh the current listing; OnMnuNewFolderClicked also
                        // issues its own GetList.
                        case ResultType.NewDir:
                            if (ret.Result != CompletionCode.SUCCESS || ret.Details == null)
                                return;

                            RefreshFileList();
                            break;
                        // Uploads and downloads share one path: on failure the progress row and
                        // the transfer entry are removed, and on success any pending open or edit
                        // for this id is started before the progress row completes.
                        case ResultType.Download:
                        case ResultType.Upload:
                            if (ret.Result != CompletionCode.SUCCESS)
                            {
                                RemoveProgress(ret.Id);
                                if (currentTransfers.ContainsKey(ret.Id))
                                    currentTransfers.Remove(ret.Id);
                                return;
                            }


                            // A successful download registered by OpenItem now exists in the temp
                            // directory, so OpenEdit can launch it.
                            if (listOpen.ContainsKey(ret.Id))
                            {
                                ItemData itemData = listOpen[ret.Id];
                                listOpen.Remove(ret.Id);
                                OpenEdit(itemData, false);
                            }
                            if (listEdit.ContainsKey(ret.Id))
                            {
                                ItemData itemData = listEdit[ret.Id];
                                listEdit.Remove(ret.Id);
                                OpenEdit(itemData, true);
                            }

                            ProgressCompleted(ret.Id);

                            if (currentTransfers.ContainsKey(ret.Id))
                                currentTransfers.Remove(ret.Id);

                            RefreshFileList();
                            break;

                        // Delete and rename results only refresh the current folder.
                        case ResultType.Delete:
                        case ResultType.Rename:
                            if (ret.Result != CompletionCode.SUCCESS || ret.Details == null)
                                return;

                            RefreshFileList();
                            break;
                        case ResultType.Move:
                        case ResultType.Copy:
                            // Only move and copy ids registered by OnMnuPasteClicked trigger a
                            // refresh.
                            if (!currentTreeCommands.ContainsKey(ret.Id))
                                return;

                            currentTreeCommands.Remove(ret.Id);
                            RefreshFileList();
                            break;
                    }

                }
            });
        }

        /// <summary>
        /// Starting the recording runs on the UI thread; if it fails, the view is closed.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                if (!RecorderManager.StartRecording(this))
                {
                    EmbeddedViewManager.Close(this);
                }
            });

            IsConnected = true;


            // A configured directory such as "data\logs" becomes "/data/logs"; without one, the
            // server's home folder is used.
            if (string.IsNullOrWhiteSpace(Connection.Scp.Directory))
            {
                homeDir = client.HomeDir;
            }
            else
            {
                homeDir = StringUtils.EnsureLeadingString(Connection.Scp.Directory.Replace("\\", "/"), "/");
            }

            // The root node is created on the UI thread before the home folder is listed into both
            // the tree and the list.
            ThreadManager.Invoke(() => { CreateRoot(homeDir); });
            GetList(homeDir, true, true);
        }

        /// <summary>
        /// Only uploads are handled; other drag-drop modes are ignored.
        /// </summary>
        private void OnDragDropCompleted(ItemTransferData itemData)
        {
            if (!IsConnected)
                return;

            if (itemData.Mode == TransferMode.Upload)
            {
                foreach (ItemData data in itemData.SelectedData)
                {
                    if (data == null || string.IsNullOrWhiteSpace(data.FullPath)) continue;
                    // Local folders are passed with a trailing slash, and the target is the
                    // current list folder with a trailing "/".
                    IntPtr out_rdp_transfer_id =
                        client.Upload(data.IsDirectory ? data.FullPath.EnsureTraillingSlash() : data.FullPath,
                            CurrentListPath.EnsureTraillingString("/"), Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);

                    // Any existing entry with the same id is replaced, so Add cannot throw on a
                    // duplicate.
                    if (currentTransfers.ContainsKey(out_rdp_transfer_id))
                        currentTransfers.Remove(out_rdp_transfer_id);

                    currentTransfers.Add(out_rdp_transfer_id, CurrentListPath);

                    AddProgress(out_rdp_transfer_id, System.IO.Path.GetFileName(data.FullPath), data.FullPath, CurrentListPath,
                        (ulong)data.Size,
                        false);
                }
            }
        }

        /// <summary>
        /// Only the first selected item is used: a file is opened read-only, and a folder becomes
        /// the new listing.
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
        /// Blank messages are ignored; other messages are appended to the log file only when
        /// LogToFile is on and LogPath is set.
        /// </summary>
        private void OnLog(object sender, LogType type, string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            if (type == LogType.LOG_TYPE_MESSAGE)
            {
                lastLogMessage = message;
            }

            if (Connection == null) return;
            if (!Connection.Scp.LogToFile || string.IsNullOrEmpty(Connection.Scp.LogPath)) return;

            // Each line is prefixed with the local date and time in the current culture's short
            // date and long time formats.
            var line = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";
            try
            {
                LogManager.LogToFile(Connection.Scp.LogPath, line);
            }
            catch (Exception ex)
            {
                // The dialog appears on the first failure only, but every failure is still logged
                // silently.
                if (!errorMessageLogShow)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                }

                errorMessageLogShow = true;

                LogManager.LogSilentError(ex, true);
            }
        }

        /// <summary>
        /// Folders get a trailing slash and every path is converted to Unix form before the user is
        /// asked to confirm.
        /// </summary>
        private void OnMnuDeleteClicked(ItemData[] itemData)
        {
            if (itemData == null) return;

            List<string> paths = new List<string>();
            HashSet<string> parentFolders = new HashSet<string>();

            foreach (ItemData data in itemData)
            {
                string path = data.FullPath;
                if (data.IsDirectory)
                    path = path.EnsureTraillingSlash();
                paths.Add(ToUnixPath(path));
                parentFolders.Add(System.IO.Path.GetDirectoryName(path));
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems)) return;

            string parentFolder = String.Join(System.IO.Path.PathSeparator.ToString(), paths.ToArray());
            // One client call deletes all selected paths together.
            IntPtr out_rdp_transfer_id = client.Delete(paths.ToArray());

            if (!currentTreeCommands.ContainsKey(out_rdp_transfer_id))
                currentTreeCommands.Add(out_rdp_transfer_id, parentFolder);

            // Tree nodes and list rows are removed right away, without waiting for the delete
            // result. A list row is removed only when its parent folder is the folder currently
            // listed.
            foreach (ItemData data in itemData)
            {
                RemoveNode(data.FullPath);
                if (System.IO.Path.GetDirectoryName(data.FullPath).EnsureTraillingString("/") ==
                    CurrentListPath.EnsureTraillingString("/"))
                    RemoveListItem(data.FullPath);
            }
        }

        /// <summary>
        /// Any name that TrimIllegalFileChars shortens aborts the whole download before the folder
        /// dialog opens.
        /// </summary>
        private void OnMnuDownloadClicked(ItemData[] itemData)
        {
            List<ItemData> itemsData = new List<ItemData>();

            foreach (ItemData data in itemData)
            {
                string trimmedFileName = FileUtils.TrimIllegalFileChars(data.Name);
                if (data.Name.Length > trimmedFileName.Length)
                {
                    UIManager.ShowErrorMessage(MsgResources.OneOrMoreFileNamesContainIllegalCharacters);
                    return;
                }

                itemsData.Add(new ItemData { FullPath = ToUnixPath(data.FullPath), Size = data.Size, Name = data.Name });
            }

            try
            {
                // Downloads start only after the user picks a non-blank local folder; each file
                // gets its own transfer id and progress row.
                UIManager.ShowSelectFolder(delegate (string filename)
                {
                    if (string.IsNullOrWhiteSpace(filename))
                        return;

                    foreach (ItemData data in itemsData)
                    {
                        IntPtr out_rdp_transfer_id = client.Download(ToUnixPath(data.FullPath), filename, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
                        AddProgress(out_rdp_transfer_id, data.Name, ToUnixPath(data.FullPath), filename, (ulong)data.Size, true);
                    }
                });
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        private void OnMnuEditClicked(ItemData[] datas)
        {
            foreach (ItemData data in datas)
            {
                if (data != null && !string.IsNullOrWhiteSpace(data.Name))
                    OpenItem(data, true);
            }
        }

        /// <summary>
        /// An empty local file is created in the temp directory, uploaded into the selected folder
        /// (or into the folder of a selected file), and the parent folder is relisted.
        /// </summary>
        private void OnMnuNewFileClicked(ItemData item, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            string path = item.FullPath;
            if (!item.IsDirectory)
                path = System.IO.Path.GetDirectoryName(item.FullPath);

            string tmpFilePath = string.Empty;
            try
            {
                tmpFilePath = FileUtils.Combine(FileManager.TempDirectory, fileName);
                if (File.Exists(tmpFilePath))
                    File.Delete(tmpFilePath);

                File.Create(tmpFilePath).Close();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }


            IntPtr intPtr = client.Upload(tmpFilePath, ToUnixPath(FileUtils.Combine(path, fileName)), Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);

            GetList(path, true, true);
            // After a fixed 500 ms delay, not when the upload completes, the item is pointed at
            // the new file and opened for editing; OpenItem then downloads it again.
            Task.Run(() =>
            {
                Task.Delay(500).Wait();
                item.FullPath = FileUtils.Combine(path, fileName);
                ThreadManager.Invoke(() => { OpenItem(item, true); });
            });
        }

        /// <summary>
        /// The parent is always relisted into the tree, but into the file list only when it is the
        /// folder currently shown.
        /// </summary>
        private void OnMnuNewFolderClicked(ItemData item, string folderName)
        {
            string path = item.FullPath;
            client.NewDir(ToUnixPath(FileUtils.Combine(path, folderName)));
            GetList(path, true, path.EnsureTraillingString("/") == CurrentListPath.EnsureTraillingString("/"));
        }

        private void OnMnuOpenClicked(ItemData[] datas)
        {
            foreach (ItemData data in datas)
            {
                if (data != null && !string.IsNullOrWhiteSpace(data.Name))
                    OpenItem(data, false);
            }
        }

        /// <summary>
        /// A folder destination is used as is, with a trailing "/"; a file destination is replaced
        /// by its parent folder.
        /// </summary>
        private void OnMnuPasteClicked(ItemTransferData itemData, ItemData destination)
        {
            if (itemData == null || destination == null) return;

            string destinationFolder;
            if (destination.IsDirectory)
                destinationFolder = destination.FullPath.EnsureTraillingString("/");
            else
                destinationFolder = ToUnixPath(System.IO.Path.GetDirectoryName(destination.FullPath));

            if (string.IsNullOrWhiteSpace(destinationFolder)) return;

            List<string> paths = new List<string>();
            foreach (ItemData data in itemData.SelectedData)
            {
                // folder is inside selected folder
                if (destinationFolder.Contains(data.FullPath))
                    continue;

                string dir = ToUnixPath(data.FullPath);
                paths.Add(data.IsDirectory ? dir + "/" : dir); //must finish with a / for folder
            }

            // Nothing is sent when every selected item was skipped.
            if (paths.Count <= 0) return;

            IntPtr out_rdp_transfer_id;
            switch (itemData.Mode)
            {
                case TransferMode.Copy:
                    out_rdp_transfer_id = client.Copy(paths.ToArray(), destinationFolder, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
                    break;
                case TransferMode.Cut:
                    // A cut removes the source nodes from the tree right away; the refresh comes
                    // when the move result arrives.
                    out_rdp_transfer_id = client.Move(paths.ToArray(), destinationFolder, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
                    foreach (ItemData data in itemData.SelectedData)
                        RemoveNode(data.FullPath);
                    break;
                default:
                    return;
            }

            // Registering the id is what makes OnCompleted refresh the view for Move and Copy
            // results.
            currentTreeCommands.Add(out_rdp_transfer_id, destinationFolder);
        }

        /// <summary>
        /// Only the first selected item is renamed; a blank name or a cancelled prompt does
        /// nothing.
        /// </summary>
        private void OnMnuRenameClicked(ItemData[] datas)
        {
            if (datas == null || datas.IsEmpty())
                return;

            var data = datas[0];
            string newName = PromptForRename(data.Name);
            if (string.IsNullOrWhiteSpace(newName))
                return;

            // Folders are sent with a trailing slash, as in delete and paste.
            string path = data.IsDirectory ? ToUnixPath(data.FullPath) + "/" : ToUnixPath(data.FullPath);
            client.Rename(path, newName, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
        }

        /// <summary>
        /// Asks for a jump host key passphrase; returns null when the dialog is cancelled.
        /// </summary>
        private SecretString OnNeedJumpKeyPassword(object sender, SshJump sshjump)
        {
            using (var passwordWindow = new PrivateKeyPassphraseWindow(sshjump.KeyData))
            {
                if (passwordWindow.Run() != (int)ResponseType.Ok)
                    return null;

                return SecretStringUtils.FromString(passwordWindow.Passphrase);
            }
        }

        /// <summary>
        /// Asks for a jump host password; returns null when the dialog is cancelled.
        /// </summary>
        private SecretString OnNeedJumpPassword(object sender, SshJump jump)
        {
            using (var passwordWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge))
            {
                if (passwordWindow.Run() != (int)ResponseType.Ok)
                    return null;
                return SecretStringUtils.FromString(passwordWindow.Password);
            }
        }

        /// <summary>
        /// Asks for the main key passphrase, naming the client host; returns null when cancelled.
        /// </summary>
        private SecretString OnNeedKeyPassword(object sender)
        {
            var _passwordResult = UIManager.ShowPrivateKeyPassphrase(string.Empty, client.Host);

            if (_passwordResult.Canceled) return null;


            return SecretStringUtils.FromString(_passwordResult.Passphrase);
        }

        /// <summary>
        /// Password prompt for the main host; returns null when the dialog is not confirmed.
        /// </summary>
        private SecretString OnNeedPassword(object sender)
        {
            var loginPasswordWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
            if (loginPasswordWindow.Run() != (int)ResponseType.Ok)
                return null;

            return SecretStringUtils.FromString(loginPasswordWindow.Password);
        }

        /// <summary>
        /// Proxy password prompt; returns null when the dialog is not confirmed.
        /// </summary>
        private SecretString OnNeedProxyPassword(object sender)
        {
            var loginPasswordWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge);
            if (loginPasswordWindow.Run() != (int)ResponseType.Ok)
                return null;

            return SecretStringUtils.FromString(loginPasswordWindow.Password);
        }

        private void OnProgress(object sender, IntPtr transferId, ulong progress, ulong size)
        {
            // BeginInvoke queues the UI update without blocking the client thread that reports
            // progress.
            ThreadManager.BeginInvoke(() => { SetProgress(transferId, progress, size); });
        }

        private void OnRefreshClicked()
        {
            DoRefresh();
        }

        /// <summary>
        /// Selecting "/home/user/a.txt" resolves to "/home/user/". The folder is listed only when
        /// it differs from CurrentListPath.
        /// </summary>
        private void OnSelectionChanged(ItemData[] datas)
        {
            if (!IsConnected)
                return;


            if (datas == null || !datas.Any()) return;

            var data = datas[0];
            if (data == null || string.IsNullOrWhiteSpace(data.FullPath)) return;
            string folder = data.IsDirectory ? data.FullPath : StringUtils.NullToEmpty(System.IO.Path.GetDirectoryName(data.FullPath));

            folder = StringUtils.EnsureLeadingString(ToUnixPath(folder).EnsureTraillingString("/"), "/");
            if (folder != CurrentListPath)
                GetList(folder, false, true);
        }

        /// <summary>
        /// Blocks on the UI thread for the user's choice. Yes accepts this connection once, No
        /// accepts and remembers the host, and Cancel or closing the dialog aborts.
        /// </summary>
        private SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " " + UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;

            var response = SshServerAuthenticationResponse.Abort;

            ThreadManager.Invoke(() =>
            {
                var dialogResult = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume,
                    UIResources.butResumeAndRememberServer, UIResources.lblCancel);

                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    response = SshServerAuthenticationResponse.Accept;
                else if (dialogResult == System.Windows.Forms.DialogResult.No)
                    response = SshServerAuthenticationResponse.AcceptAndRemember;
                else
                    response = SshServerAuthenticationResponse.Abort;
            });

            return response;
        }

        /// <summary>
        /// Unlisted verification codes leave the detail text empty. The certificate issuer and the
        /// application name are passed to the message as format arguments.
        /// </summary>
        private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code, X509Certificate certificate)
        {
            var detail = string.Empty;

            switch (code)
            {
                case SslCertificateVerifyCode.SSL_CERTIFICATE_HOST_CHANGED:
                    detail = MsgResources.SSLInvalidCertificateHostChanged;
                    break;
                case SslCertificateVerifyCode.SSL_CERTIFICATE_NOT_KNOWN:
                    detail = MsgResources.SSLInvalidCertificateNotKnown;
                    break;
                case SslCertificateVerifyCode.SSL_CERTIFICATE_REVOCATION_ERROR:
                    detail = MsgResources.SSLInvalidCertificateRevocationError;
                    break;
                case SslCertificateVerifyCode.SSL_CERTIFICATE_SELF_SIGNED:
                    detail = MsgResources.SSLInvalidCertificateSelfSigned;
                    break;
            }

            string message = string.Format(MsgResources.SSLInvalidCertificate + " " + detail, certificate.Issuer, ApplicationManager.ApplicationName);

            var response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;

            // Uses the same dialog mapping as the host key prompt: Yes accepts once, No remembers
            // the certificate, and anything else aborts.
            ThreadManager.Invoke(() =>
            {
                var dialogResult = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume, UIResources.butResumeAndRememberServer, UIResources.lblCancel);


                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME;
                else if (dialogResult == System.Windows.Forms.DialogResult.No)
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER;
                else
                    response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
            });

            return response;
        }

        /// <summary>
        /// Works on the temp copy that OpenItem downloaded, found by its file name; if that copy is
        /// missing, nothing is opened.
        /// </summary>
        private void OpenEdit(ItemData data, bool edit)
        {
            try
            {
                if (data == null) return;

                string tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(data.FullPath));
                if (!File.Exists(tmpPath))
                    return;

                if (edit)
                {
                    // The size and SHA-style hash taken here are the baseline; the watcher uploads
                    // only when either one changes.
                    bool watch = true;
                    long originalFileSize = GetFileSize(tmpPath);
                    byte[] originalFileHash = GetFileHash(tmpPath);

                    // Re-uploads the temp file into the remote file's folder in Overwrite mode,
                    // registers the transfer and adds a progress row on the UI thread.
                    void UploadAction(long size)
                    {
                        lock (changeActionLock)
                        {
                            data.Size = size;
                            IntPtr out_rdp_transfer_id = client.Upload(tmpPath,
                                ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)), Daldevel.Protocols.TransferMode.Overwrite);

                            if (currentTransfers.ContainsKey(out_rdp_transfer_id))
                                currentTransfers.Remove(out_rdp_transfer_id);

                            currentTransfers.Add(out_rdp_transfer_id, ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)));

                            ThreadManager.Invoke(delegate
                            {
                                AddProgress(out_rdp_transfer_id, System.IO.Path.GetFileName(data.FullPath), tmpPath, data.FullPath, (ulong)data.Size,
                                    false);
                            });
                        }
                    }

                    // Polls every 2 seconds until the editor exits. The baseline is updated before
                    // the upload, so unchanged content is not sent twice, and errors are logged
                    // without stopping the loop.
                    Task.Run(() =>
                    {
                        while (watch)
                        {
                            Task.Delay(2000).Wait();
                            try
                            {
                                long currentSize = GetFileSize(tmpPath);
                                byte[] currentHash = GetFileHash(tmpPath);

                                if (currentSize == originalFileSize && originalFileHash.SequenceEqual(currentHash))
                                    continue;

                                originalFileSize = currentSize;
                                originalFileHash = currentHash;
                                UploadAction(currentSize);
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogError(ex);
                            }
                        }
                    });

                    // Opens the file with xdg-open; a second task waits for that process, checking
                    // every 100 ms, and then clears the watch flag. If no process is returned, the
                    // flag is cleared at once.
                    ProcessStartInfo startInfo = new ProcessStartInfo("xdg-open") { Verb = "edit", ArgumentList = { tmpPath } };
                    Process editionProcess = Process.Start(startInfo);
                    Task.Run(() =>
                    {
                        while (editionProcess != null && !editionProcess.HasExited)
                            System.Threading.Thread.Sleep(100);

                        watch = false;
                    });
                }
                else
                {
                    // Read-only opening starts xdg-open without any change watcher.
                    Process.Start(new ProcessStartInfo("xdg-open") { ArgumentList = { tmpPath } });
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Rejects names containing illegal file characters, then deletes any stale temp copy, so
        /// OpenEdit's existence check reflects only this download.
        /// </summary>
        private void OpenItem(ItemData item, bool edit)
        {
            try
            {
                string trimmedFileName = FileUtils.TrimIllegalFileChars(item.Name);
                if (item.Name.Length > trimmedFileName.Length)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheFileNameContainsIllegalCharacters);
                    return;
                }

                string tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(item.FullPath));
                if (File.Exists(tmpPath))
                    File.Delete(tmpPath);


                // The file is downloaded into the temp directory, and its id is mapped to the item
                // in listEdit or listOpen; OnCompleted uses that entry to start OpenEdit.
                IntPtr out_rdp_transfer_id = client.Download(ToUnixPath(item.FullPath), FileManager.TempDirectory, Daldevel.Protocols.TransferMode.TRANSFER_MODE_NORMAL);
                AddProgress(out_rdp_transfer_id, item.Name, ToUnixPath(item.FullPath), FileManager.TempDirectory, (ulong)item.Size, true);

                if (edit)
                    listEdit.Add(out_rdp_transfer_id, item);
                else
                    listOpen.Add(out_rdp_transfer_id, item);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        /// <summary>
        /// Reloads the current folder into both the tree node and the list; when not connected,
        /// nothing happens.
        /// </summary>
        private void RefreshFileList()
        {
            if (!IsConnected)
                return;

            ClearNode(CurrentListPath);
            GetList(CurrentListPath, true, true);
        }

        /// <summary>
        /// With the SSH agent enabled, only client.UseAgent is set and no key is applied, even for
        /// a jump. A missing key or PrivateKeyType.None changes nothing.
        /// </summary>
        private void SetPrivateKey(DataPrivateKey dataPrivateKey, SshJump sshJump = null)
        {
            if (Connection == null)
                return;

            if (Connection.Scp.UseSshAuthenticationAgent)
            {
                client.UseAgent = true;
                return;
            }

            if (dataPrivateKey == null || dataPrivateKey.PrivateKeyType == PrivateKeyType.None)
                return;



            string passphrase = dataPrivateKey.PrivateKeyPassPhrase;
            string privateKeyUnsecureString = dataPrivateKey.PrivateKeyData;

            // For file keys, the file's content replaces the inline key data; if the read fails,
            // the error is logged silently and the inline data is used.
            if (dataPrivateKey.PrivateKeyType == PrivateKeyType.File)
            {
                try
                {
                    privateKeyUnsecureString = File.ReadAllText(dataPrivateKey.PrivateKeyFileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                }
            }

            // Cancelling the passphrase prompt returns without setting any key.
            if (dataPrivateKey.PrivateKeyPromptForPassPhrase)
            {
                using (var privateKeyPassphraseWindow = new PrivateKeyPassphraseWindow(privateKeyUnsecureString)) // SSH key undecrypted
                {
                    if (privateKeyPassphraseWindow.Run() != (int)ResponseType.Ok)
                        return;
                    passphrase = privateKeyPassphraseWindow.Passphrase;
                }
            }


            // Without a jump, the key goes to the main client; otherwise it is stored on the given
            // jump.
            if (sshJump == null)
            {
                client.SshKeyData = privateKeyUnsecureString;
                client.SshKeyPassword = SecretStringUtils.FromString(passphrase);
                return;
            }

            sshJump.KeyData = privateKeyUnsecureString;
            sshJump.KeyFilePassword = SecretStringUtils.FromString(passphrase);
        }
    }
}
