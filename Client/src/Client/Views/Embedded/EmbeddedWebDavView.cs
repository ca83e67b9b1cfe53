using System;
using System.Collections.Generic;
using System.Linq;
using Client.Windows.Login;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The WebDAV entry's file view: the explorer over the WebDAV client its connector (EmbeddedWebDavConnector) builds
    /// from the entry. Written from that connector, in the form of the FTP view beside it: the entry's folder listed in
    /// the tree and the list, folders opened, files downloaded, uploaded, deleted, and new folders made.
    /// </summary>
    public class EmbeddedWebDavView : EmbeddedFileExplorerGenericView
    {
        private readonly WebDavClient client;

        private readonly Dictionary<IntPtr, string> currentListCommands = new Dictionary<IntPtr, string>();

        private readonly Dictionary<IntPtr, string> currentTreeCommands = new Dictionary<IntPtr, string>();

        private readonly Dictionary<IntPtr, string> currentTransfers = new Dictionary<IntPtr, string>();

        private string homeDir;

        public EmbeddedWebDavView(EmbeddedConnectionResult result, WebDavClient client) : base(result)
        {
            this.client = client;
            LoadSettings();
        }

        protected override bool SupportsEdit => false;

        protected override bool SupportsPauseTransfer => true;

        public override bool Connect()
        {
            return client.Connect() == CompletionCode.SUCCESS;
        }

        public override void Disconnect()
        {
            client.AbortAll();
            client.Disconnect();
            base.Disconnect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (Connection.WebDav.AlwaysAskForPassword)
            {
                var loginWindow = new LoginPasswordWindow(UIResources.lblPassword, ImageResources.RibbonCredentialsLarge, null);
                if (loginWindow.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return false;
                }

                client.Password = SecretStringUtils.FromString(loginWindow.Password);
            }

            ShowLocalFiles = Connection.WebDav.ShowLocalFiles;
            SetStartingLocalPath = Connection.WebDav.LocalPath;
            ShowFileInTreeView = Connection.WebDav.ShowFilesInTreeView;

            client.Connected += OnConnected;
            client.Disconnected += (sender, e) => OnDisconnected(sender, e);
            client.Completed += OnCompleted;
            client.Progress += (sender, id, progress, size) => ThreadManager.BeginInvoke(() => SetProgress(id, progress, size));
            client.FileExist += OnFileExists;

            NodeWillExpand += itemData =>
            {
                if (IsConnected)
                {
                    GetList(itemData.FullPath, true, false);
                }
            };
            ButRefreshClicked += () =>
            {
                if (IsConnected)
                {
                    ClearAllNode();
                    OnConnected(this, EventArgs.Empty);
                }
            };
            ListDoubleClick += OnListDoubleClick;
            MnuDownloadClicked += OnMnuDownloadClicked;
            MnuDeleteClicked += OnMnuDeleteClicked;
            MnuNewFolderClicked += (item, folderName) => GetListAfter(client.NewDir(ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(CurrentListPath, folderName))), CurrentListPath);
            DragDropCompleted += OnDragDropCompleted;

            return base.Setup(connection, openConnectionMode);
        }

        protected override bool CancelTransfer(object id)
        {
            if (id == null)
            {
                return false;
            }

            client.Abort((IntPtr)id);
            return true;
        }

        protected override void DownloadItemToDirectoryForDragDrop(ItemData item, string localPath)
        {
            if (item == null)
            {
                return;
            }

            var id = client.Download(ToUnixPath(item.FullPath), localPath);
            AddProgress(id, item.Name, ToUnixPath(item.FullPath), localPath, (ulong)item.Size, true);
        }

        protected override void PauseTransfer(ItemTransferProgress itemProgress)
        {
            client.PauseTransfer(itemProgress.ID);
            itemProgress.IsPaused = true;
        }

        protected override void ResumeTransfer(ItemTransferProgress itemProgress)
        {
            client.UnpauseTransfer(itemProgress.ID);
            itemProgress.IsPaused = false;
        }

        private static ItemData ToItemData(string path, WebDavResult.ListItem item)
        {
            return new ItemData
            {
                Name = item.Name, FullPath = ToUnixPath(Daldevel.Hub.Interoperability.Common.FileUtils.Combine(path, item.Name)), IsDirectory = item.IsDirectory,
                LastModified = item.LastModified, Size = item.Size
            };
        }

        private void GetList(string path, bool fillTree, bool fillList)
        {
            path = ToUnixPath(path);
            var id = client.List(path);
            // Zero: the client queued nothing (not connected).
            if (id == IntPtr.Zero)
            {
                return;
            }

            if (fillTree)
            {
                currentTreeCommands[id] = path;
            }

            if (fillList)
            {
                currentListCommands[id] = path;
            }
        }

        /// <summary>Lists the folder again once the change (a new folder, an upload, a delete) is done.</summary>
        private void GetListAfter(IntPtr id, string path)
        {
            if (id != IntPtr.Zero)
            {
                currentTransfers[id] = path;
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (var item in client.CompletedTransfers)
                {
                    if (item.CommandType == ResultType.List)
                    {
                        currentTreeCommands.Remove(item.Id, out var treePath);
                        currentListCommands.Remove(item.Id, out var listPath);
                        if (item.Result != CompletionCode.Success)
                        {
                            continue;
                        }

                        var items = item.List.Where(x => x.Name != "." && x.Name != "..").OrderBy(x => !x.IsDirectory).ThenBy(x => x.Name).ToArray();
                        if (treePath != null)
                        {
                            ClearNode(treePath);
                            foreach (var listItem in items)
                            {
                                AddNode(ToItemData(treePath, listItem));
                            }
                        }

                        if (listPath != null)
                        {
                            ClearList();
                            CurrentListPath = listPath;
                            CurrentListFolderData = GetItemDataFromPath(listPath);
                            // Every folder but the root gets a ".." row to its parent.
                            if (listPath != "/" && !string.IsNullOrWhiteSpace(listPath))
                            {
                                AddListItem(new ItemData { FullPath = ToUnixPath(System.IO.Path.GetDirectoryName(listPath.TrimEnd('/'))), IsDirectory = true, IsParentDirectoryLink = true, Name = ".." });
                            }

                            foreach (var listItem in items)
                            {
                                AddListItem(ToItemData(listPath, listItem));
                            }
                        }

                        continue;
                    }

                    if (item.CommandType is ResultType.Upload or ResultType.Download)
                    {
                        if (item.Result == CompletionCode.Success)
                        {
                            ProgressCompleted(item.Id);
                        }
                        else
                        {
                            RemoveProgress(item.Id);
                        }
                    }

                    if (currentTransfers.Remove(item.Id, out var changedPath))
                    {
                        GetList(changedPath, true, StringUtils.EnsureTraillingString(changedPath, "/") == StringUtils.EnsureTraillingString(CurrentListPath, "/"));
                    }
                }
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            IsConnected = true;
            // An empty folder setting starts at the server's root.
            homeDir = string.IsNullOrWhiteSpace(Connection.WebDav.Directory) ? client.HomeDir : StringUtils.EnsureLeadingString(Connection.WebDav.Directory.Replace("\\", "/"), "/");

            ThreadManager.Invoke(() =>
            {
                if (!RecorderManager.StartRecording(this))
                {
                    EmbeddedViewManager.Close(this);
                }

                CreateRoot(homeDir);
            });

            GetList(homeDir, true, true);
        }

        private void OnDragDropCompleted(ItemTransferData itemData)
        {
            if (!IsConnected || itemData.Mode != TransferMode.Upload)
            {
                return;
            }

            foreach (var item in itemData.SelectedData.Where(item => item != null && !string.IsNullOrWhiteSpace(item.FullPath)))
            {
                var id = client.Upload(item.FullPath, StringUtils.EnsureTraillingString(CurrentListPath, "/"));
                GetListAfter(id, CurrentListPath);
                AddProgress(id, System.IO.Path.GetFileName(item.FullPath), item.FullPath, CurrentListPath, (ulong)item.Size, false);
            }
        }

        private void OnListDoubleClick(ItemData[] itemData)
        {
            var first = itemData.FirstOrDefault();
            if (first == null)
            {
                return;
            }

            if (first.IsDirectory)
            {
                GetList(first.FullPath, false, true);
            }
            else
            {
                OnMnuDownloadClicked(new[] { first });
            }
        }

        private void OnMnuDeleteClicked(ItemData[] itemData)
        {
            if (!itemData.Any() || !UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
            {
                return;
            }

            GetListAfter(client.Delete(itemData.Select(item => ToUnixPath(item.FullPath)).ToArray()), CurrentListPath);
        }

        private void OnMnuDownloadClicked(ItemData[] itemData)
        {
            var datas = itemData.Where(item => !item.IsParentDirectoryLink).ToArray();
            UIManager.ShowSelectFolder(folder =>
            {
                if (string.IsNullOrWhiteSpace(folder))
                {
                    return;
                }

                foreach (var item in datas)
                {
                    var id = client.Download(ToUnixPath(item.FullPath), folder);
                    AddProgress(id, item.Name, ToUnixPath(item.FullPath), folder, (ulong)item.Size, true);
                }
            });
        }
    }
}
