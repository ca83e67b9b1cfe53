/*
 * Presents an Azure Blob Storage account as a file explorer. The tree shows the account root, its
 * containers and their virtual folders, and the list shows the folder picked in the tree. Setup
 * tests the connection, wires handlers to the base view's events, adds the container menu items
 * and starts CreateRoot. Listings run on pool threads in GetContainers and GetFileInfos, and
 * callers await them with ConfigureAwait(true) before filling the tree or list.
 * currentListContainer and CurrentListPath record what the list shows, so Refresh can tell whether
 * to refill it. Blobs whose URI path ends with "$$DIR$$" are listed as folders, and transfers
 * report back through TransferCompleted and TransferCanceled, which hop to the UI thread via
 * ThreadManager.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.AzureStorageManager;
using AccountInfo = Daldevel.RemoteDesktopManager.Managers.AzureStorageManager.AccountInfo;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Embedded
{
    public partial class EmbeddedAzureBlobStorageView : EmbeddedFileExplorerGenericView
    {
        /// <summary>
        /// Adds to ItemData what the Azure handlers need to build storage calls. IsContainerData is
        /// true for container entries made by GetContainers and false for blob entries made by
        /// GetFileInfos. TreePath puts the account name in front of FullPath, so nodes land under
        /// the account root node made in CreateRoot.
        /// </summary>
        protected class AzureItemData : ItemData
        {
            public string AccountName { get; set; }
            /// <summary>
            /// BlobContainer is set only on container entries and BlobItem only on blob entries.
            /// OnMnuPropertiesClicked needs the first, and OnMnuCopyUrlClicked reads the second's
            /// name.
            /// </summary>
            public BlobContainerItem BlobContainer { get; set; }
            public BlobItem BlobItem { get; set; }
            public string ContainerName { get; set; }
            /// <summary>
            /// Folder inside the container that the item was listed from, which is empty for
            /// containers, not the item's own path. Handlers append Name to get the item's path,
            /// e.g. ContainerPath "a" plus Name "b.txt" gives "a/b.txt".
            /// </summary>
            public string ContainerPath { get; set; }
            public bool IsContainerData { get; set; }

            // ReSharper disable once MemberCanBeProtected.Global
            public override string TreePath => string.Format("{0}/{1}", AccountName, FullPath);
        }

        /// <summary>
        /// Icon keys registered in Setup. Container entries use AZURECONTAINER and the account root
        /// node uses AZUREICON.
        /// </summary>
        private const string AZURECONTAINER = "AzureContainer";
        private const string AZUREICON = "AzureIcon";

        /// <summary>
        /// Read once from the connection settings and passed to RefreshNode on every Refresh.
        /// </summary>
        private readonly bool forceNodeRefresh;
        /// <summary>
        /// Container shown in the list, paired with CurrentListPath. It stays unset until something
        /// is listed; while it is empty the New folder item stays hidden and search does nothing.
        /// </summary>
        private string currentListContainer;
        /// <summary>
        /// Incremented before each AddProgress so every transfer gets its own IntPtr id: the first
        /// transfer gets 1, the next 2, and so on.
        /// </summary>
        private int transferCount;

        /// <summary>
        /// Shared by every edit-watch task started in OpenEdit. It serialises the size update and
        /// upload, so two edited files never upload at the same moment.
        /// </summary>
        private readonly object changeActionLock = new object();

        /// <summary>
        /// Builds AccountInfo from the connection's Azure settings here rather than in Setup,
        /// because Setup's connection test already needs it.
        /// </summary>
        public EmbeddedAzureBlobStorageView(EmbeddedConnectionResult result) : base(result)
        {
            AccountInfo = new AccountInfo(result.Connection.AzureStorage.AccountName,
                result.Connection.AzureStorage.AccountSharedKey, result.Connection.AzureStorage.UseSSL, 
                result.Connection.AzureStorage.UseDevelopmentStorage);
            ShowLocalFiles = result.Connection.AzureStorage.ShowLocalFiles;
            forceNodeRefresh = result.Connection.AzureStorage.ForceNodeRefresh;

            LoadSettings();
        }

        /// <summary>
        /// Account credentials and endpoint options passed to every AzureStorageManager call in
        /// this view.
        /// </summary>
        public AccountInfo AccountInfo { get; set; }
        // ReSharper disable once ConvertToAutoProperty
        public string DefaultRoot => Connection.AzureStorage.Container;
        protected MenuItem MenuNewContainer { get; private set; }
        protected MenuItem MenuProperties { get; private set; }

        protected override bool SupportsEdit => false;
        protected override bool SupportProgressUpdate => false;

        /// <summary>
        /// Returns false with an error message, before changing any state, when the account cannot
        /// be reached. Otherwise it stores the connection, wires the handlers and menus, and starts
        /// CreateRoot. CreateRoot is async void, so base.Setup runs before the container list
        /// arrives.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (!AzureStorageManager.TestConnection(AccountInfo))
            {
                UIManager.ShowErrorMessage(MsgResources.ConnectionCannotOpenedCurrentConfiguration);
                return false;
            }

            Connection = connection;
            IsConnected = true;
            SetStartingLocalPath = Connection.AzureStorage.LocalPath;
            ShowFileInTreeView = Connection.AzureStorage.ShowFilesInTreeView;
            EnableSearchBox = false;

            AddCustomIcon(ImageResources.GetRibbonSmall(SvgNames.Bucket), AZURECONTAINER);
            AddCustomIcon(ImageResources.GetRibbonSmall(SvgNames.AzureStorage), AZUREICON);

            ButRefreshClicked += DoRefreshAsync;
            ListDoubleClick += OnListDoubleClicked;
            MnuOpenClicked += OnMnuOpenClicked;
            MnuEditClicked += OnMnuEditClicked;
            MnuDownloadClicked += OnMnuDownloadClicked;
            MnuCopyUrlClicked += OnMnuCopyUrlClicked;
            MnuPasteClicked += OnMnuPasteClicked;
            MnuRenameClicked += OnMnuRenameClicked;
            MnuDeleteClicked += OnMnuDeleteClicked;
            MnuNewFolderClicked += OnMnuNewFolderClicked;
            DragDropCompleted += OnDragDropCompleted;
            NodeWillExpand += OnNodeWillExpand;
            TreeSelectionsChanged += OnTreeSelectionChanged;
            CbSearchClicked += OnSearchClick;

            // Both extra menu items start hidden. SetControlStatesContextMenu sets their
            // visibility for each selection.
            MenuProperties = new ImageMenuItem(UIResources.lblProperties + "...")
            {
                Visible = false,
                Sensitive = true,
                Image = new Image((Pixbuf)ImageResources.GetRibbonSmall(SvgNames.Properties))
            };
            MenuProperties.Activated += OnMnuPropertiesClicked;

            MenuNewContainer = new ImageMenuItem(UIResources.mnuNewContainer + "...")
            {
                Visible = false,
                Sensitive = true,
                Image = new Image((Pixbuf)ImageResources.GetRibbonSmall(SvgNames.AzureBlobStorage))
            };
            MenuNewContainer.Activated += OnNewContainerClicked;

            // Add appends at the end, so ReorderChild then moves the separator to index 3 and
            // Properties to index 4. New container stays at the end of MenuExtern.
            var sep = new SeparatorMenuItem { Visible = true, Sensitive = true };
            MenuExtern.Add(sep);
            MenuExtern.ReorderChild(sep, 3);
            MenuExtern.Add(MenuProperties);
            MenuExtern.ReorderChild(MenuProperties, 4);
            MenuExtern.Add(MenuNewContainer);
            
            CreateRoot();
            return base.Setup(connection, openConnectionMode);
        }

        /// <summary>
        /// These three helpers return null or false for plain ItemData entries, such as the ".."
        /// link or the account root, so callers must handle that.
        /// </summary>
        protected static string GetContainerName(ItemData data)
        {
            return (data as AzureItemData)?.ContainerName;
        }

        protected static string GetContainerPath(ItemData data)
        {
            return (data as AzureItemData)?.ContainerPath;
        }

        protected static bool IsContainer(ItemData data)
        {
            return (data as AzureItemData)?.IsContainerData ?? false;
        }

        /// <summary>
        /// Downloads one blob synchronously on the calling thread, unlike DownloadSelection, which
        /// uses pool tasks. An existing local file with the same name is deleted first. The blob
        /// name is ContainerPath joined with the file name taken from FullPath, and any exception
        /// is logged rather than thrown.
        /// </summary>
        protected override void DownloadItemToDirectoryForDragDrop(ItemData item, string localPath)
        {
            if (item == null) return;
            try
            {
                var fileName = System.IO.Path.GetFileName(item.FullPath);
                if (string.IsNullOrEmpty(fileName)) return;
                var destinationFileName = FileUtils.Combine(localPath, fileName);
                if (System.IO.File.Exists(destinationFileName))
                {
                    System.IO.File.Delete(destinationFileName);
                }
                var container = GetContainerName(item);
                var path = GetContainerPath(item);
                var filePath = CombinePath(path, fileName);
                var fullPath = FileUtils.Combine(localPath, fileName);
                transferCount++;
                var itemTransferProgress = AddProgress(new IntPtr(transferCount), fileName, GetFullPath(container, path), fullPath, (ulong)item.Size);
                // Success or failure of the download decides whether the progress entry is marked
                // completed or canceled. Both paths hop to the UI thread.
                if (AzureStorageManager.Download(AccountInfo, container, filePath, fullPath)) TransferCompleted(itemTransferProgress);
                else TransferCanceled(itemTransferProgress);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Hides the Azure-specific items and the base Open and New folder items first, then turns
        /// them back on from the first selected item. An entry that is not AzureItemData can only
        /// offer New container, and only when it is the account root, whose FullPath is the account
        /// name.
        /// </summary>
        protected override void SetControlStatesContextMenu(Widget source)
        {
            base.SetControlStatesContextMenu(source);
            MenuOpen.Visible = false;
            MenuProperties.Visible = false;
            MenuRename.Sensitive = false;
            MenuNewFolder.Visible = false;

            MenuNewContainer.Visible = false;

            var itemDatas = CurrentItemData(source);
            if (itemDatas == null) return;

            ItemData itemData = null;
            if (itemDatas.Length != 0)
            {
                itemData = itemDatas[0];
            }

            if (itemData == null) return;

            if (itemData is not AzureItemData azureItemData)
            {
                MenuNewContainer.Visible = itemData.FullPath == AccountInfo.AccountName;
                return;
            }

            // Open needs exactly one selected item that is not a directory. New folder needs a
            // listed container and a selection other than the account root.
            MenuOpen.Visible = itemDatas.Length == 1 && !itemDatas[0].IsDirectory;
            MenuProperties.Visible = azureItemData.IsContainerData;
            MenuRename.Sensitive = !azureItemData.IsContainerData;
            MenuNewFolder.Visible = itemData.FullPath != AccountInfo.AccountName && !string.IsNullOrWhiteSpace(currentListContainer);

            // These settings follow IsDirectory and come after the container rule above.
            // Containers are created with IsDirectory true, so rename ends up disabled for them
            // too.
            MenuCopy.Visible = !azureItemData.IsDirectory;
            MenuCopy.Sensitive = !azureItemData.IsDirectory;
            MenuCut.Visible = !azureItemData.IsDirectory;
            MenuCut.Sensitive = !azureItemData.IsDirectory;
            MenuRename.Visible = !azureItemData.IsDirectory;
            MenuRename.Sensitive = !azureItemData.IsDirectory;
        }

        /// <summary>
        /// Joins with '/' and skips an empty first part. For example, ("", "a.txt") gives "a.txt",
        /// ("x", "a.txt") gives "x/a.txt", and ("docs", "") gives "docs/".
        /// </summary>
        private static string CombinePath(string str1, string str2)
        {
            return string.IsNullOrEmpty(str1) ? str2 : $"{str1}/{str2}";
        }

        /// <summary>
        /// Container-qualified location shown in progress entries. For example, container "docs"
        /// with path "a" gives "docs/a".
        /// </summary>
        private static string GetFullPath(string container, string path)
        {
            return CombinePath(container, path);
        }

        /// <summary>
        /// Stops at the first broken rule, shows that rule's message and returns false. The rules
        /// are: length 3 to 63, only lowercase ASCII letters, digits and '-', and no trailing '-'.
        /// For example, "ab" fails on length, "MyBox" fails at 'M', "box-" fails the last rule and
        /// "my-box" passes. A null or empty name returns true.
        /// </summary>
        private static bool IsContainerNameValid(string containerName)
        {
            if (string.IsNullOrEmpty(containerName)) return true;

            if (containerName.Length is < 3 or > 63)
            {
                UIManager.ShowErrorMessage(MsgResources.ContainerNameMustBeBetween3And63CharactersLong);
                return false;
            }

            foreach (var t in containerName)
            {
                switch (t)
                {
                    // Allowed characters jump to the next character. Any other character falls
                    // through to the error below.
                    case >= 'a' and <= 'z':
                    case >= '0' and <= '9':
                    case '-':
                        continue;
                }

                UIManager.ShowErrorMessage(MsgResources.ContainerNameMustContainOnlyLowercaseLettersNumbersAndDashes);
                return false;
            }

            if (containerName.EndsWith('-'))
            {
                UIManager.ShowErrorMessage(MsgResources.ContainerNameMustNotWndWithADash);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Creates the account root node and clears its children, then lists the containers on a
        /// pool thread. ConfigureAwait(true) brings FillTree back to the captured context.
        /// </summary>
        private async void CreateRoot()
        {
            ShowProgressBar = false;
            CreateRoot(AccountInfo.AccountName, AZUREICON);
            ClearRoot();
            var result = await GetContainers().ConfigureAwait(true);
            FillTree(result);
        }

        /// <summary>
        /// Does nothing when not connected. It clears both tree and list before listing containers
        /// again, so the list stays empty until a node is selected.
        /// </summary>
        private async void DoRefreshAsync()
        {
            if (!IsConnected) return;
            ClearRoot();
            ClearList();
            var result = await GetContainers().ConfigureAwait(true);
            FillTree(result);
        }

        /// <summary>
        /// viewMode downloads one file to the temp folder and opens it, and returns at once if
        /// several items are selected. Outside view mode the user picks the folder, and the temp
        /// folder is kept if the dialog gives no path. Folders are downloaded by recursion, and
        /// each file downloads on its own pool task.
        /// </summary>
        private void DownloadSelection(ItemData[] items, bool viewMode, string downloadLocation = null)
        {
            if (items is not { Length: > 0 }) return;
            if (viewMode && items.Length > 1) return;
            foreach (var item in items)
            {
                var trimmedFileName = FileUtils.TrimIllegalFileChars(item.Name);
                // TrimIllegalFileChars shortens a name only when it removes a character. Any
                // shortened name rejects the whole batch before anything downloads.
                if (item.Name.Length <= trimmedFileName.Length) continue;
                UIManager.ShowErrorMessage(MsgResources.OneOrMoreFileNamesContainIllegalCharacters);
                return;
            }

            if (string.IsNullOrWhiteSpace(downloadLocation))
            {
                // Path.Combine with one argument returns that argument unchanged.
                downloadLocation = System.IO.Path.Combine(FileManager.TempDirectory);
                if (!viewMode)
                {
                    UIManager.ShowSelectFolder(filePath =>
                    {
                        if (string.IsNullOrEmpty(filePath)) return;
                        downloadLocation = filePath;
                    }, LocalTreePath);
                }
            }
            foreach (var item in items)
            {
                var filename = System.IO.Path.GetFileName(item.FullPath);
                // An item with no file name part in FullPath ends the loop, so later items are not
                // downloaded either.
                if (string.IsNullOrEmpty(filename)) return;

                var container = GetContainerName(item);
                var path = GetContainerPath(item);
                if (item.IsDirectory)
                {
                    var destinationFolderName = FileUtils.Combine(downloadLocation, item.Name);
                    if (!System.IO.Directory.Exists(destinationFolderName))
                    {
                        System.IO.Directory.CreateDirectory(destinationFolderName);
                    }

                    // A folder's own path is ContainerPath plus Name, e.g. "a" and "b" give "a/b".
                    // A container is listed from its ContainerPath, which is empty, so the whole
                    // container is listed from its root.
                    var itemPath = CombinePath(path, item.Name);
                    if (item is AzureItemData { IsContainerData: true })
                    {
                        itemPath = path;
                    }
                    // Folders download recursively: the listing feeds a nested call with the new
                    // local subfolder as target. This continuation runs off the UI thread and
                    // hands the nested call to the UI thread; result.Result rethrows if listing
                    // failed.
                    GetFileInfos(container, itemPath, false).ContinueWith(result =>
                        {
                            var fileInfos = result.Result;
                            ThreadManager.Invoke(() => DownloadSelection(fileInfos, viewMode, CombinePath(downloadLocation, item.Name)), false);
                        });
                }
                else
                {
                    // The local file name comes from FullPath, and the blob name is ContainerPath
                    // joined with that file name.
                    var destinationFileName = FileUtils.Combine(downloadLocation, filename);
                    transferCount++;
                    var itemTransferProgress = AddProgress(new IntPtr(transferCount), filename, GetFullPath(container, path), destinationFileName,
                        (ulong)item.Size);
                    // A file counts as completed only if the download succeeds and the malware
                    // check passes. Otherwise its progress entry is marked canceled.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        if (AzureStorageManager.Download(AccountInfo, container, CombinePath(path, filename), destinationFileName)
                            && !MalwareHelper.IsMalware(destinationFileName))
                        {
                            TransferCompleted(itemTransferProgress);
                            if (viewMode)
                            {
                                // In view mode the process is started with the download folder,
                                // not the file path.
                                ProcessManager.Start(downloadLocation, "", true, false, 0, true);
                            }
                        }
                        else
                        {
                            TransferCanceled(itemTransferProgress);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Records the container and path before clearing, so Refresh and OnTreeSelectionChanged
        /// can compare against what is shown. A non-empty path gets a ".." entry whose FullPath is
        /// the parent path. For example, "a/b" gives "a", and "a" gives the empty string from
        /// GetDirectoryName, which lists the container root.
        /// </summary>
        private void FillList(ItemData[] items, string containerName, string path)
        {
            currentListContainer = containerName;
            CurrentListPath = path;
            ClearList();

            if (!string.IsNullOrEmpty(path))
            {
                // Parent
                AddListItem(new ItemData
                {
                    Name = "..",
                    FullPath = ToUnixPath(System.IO.Path.GetDirectoryName(path)),
                    IsDirectory = true,
                    IsParentDirectoryLink = true
                });
            }

            // A null listing leaves only the ".." entry, or an empty list at a container root.
            if (items == null) return;
            // Directories come first, then entries sort by name.
            foreach (var item in items.OrderByDescending(x => x.IsDirectory).ThenBy(x => x.Name))
            {
                AddListItem(item);
            }
        }

        /// <summary>
        /// A null listing returns before ExpandRoot, so the tree is left as it is.
        /// </summary>
        private void FillTree(ItemData[] items)
        {
            if (items == null) return;
            foreach (var item in items.OrderByDescending(x => x.IsDirectory).ThenBy(x => x.Name))
            {
                AddNode(item);
            }

            ExpandRoot();
        }
        
        /// <summary>
        /// Runs ListContainer on a pool thread. Each container becomes a directory entry with
        /// FullPath and ContainerName equal to its name, an empty ContainerPath and IsContainerData
        /// set; this is the only place BlobContainer is filled.
        /// </summary>
        private System.Threading.Tasks.Task<ItemData[]> GetContainers()
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                var blobContainerItems = AzureStorageManager.ListContainer(AccountInfo);
                var tuple = new List<ItemData>();
                foreach (var blobContainerItem in blobContainerItems)
                {
                    var itemData = new AzureItemData
                    {
                        AccountName = AccountInfo.AccountName,
                        Name = blobContainerItem.Name,
                        IsDirectory = true,
                        FullPath = blobContainerItem.Name,
                        CustomIconKey = AZURECONTAINER,
                        ContainerName = blobContainerItem.Name,
                        ContainerPath = string.Empty,
                        BlobContainer = blobContainerItem,
                        IsContainerData = true
                    };
                    tuple.Add(itemData);
                }
                return tuple.ToArray();
            });
        }

        /// <summary>
        /// Lists one folder of one container on a pool thread. It returns null for null arguments,
        /// when the default-root filter applies, or when listing throws (the exception is logged at
        /// debug level). Callers must treat null as no listing.
        /// </summary>
        private System.Threading.Tasks.Task<ItemData[]> GetFileInfos(string containerName, string fullPath, bool showDefaultRoot)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                if (containerName == null || fullPath == null)
                {
                    return null;
                }

                // '!=' binds tighter than '&', and '&' tighter than '&&'. So this returns null
                // only when a default container is set, it differs from containerName and
                // showDefaultRoot is true.
                if (!string.IsNullOrEmpty(DefaultRoot) && DefaultRoot != containerName & showDefaultRoot)
                {
                    return null;
                }

                try
                {
                    var tuple = new List<ItemData>();
                    foreach (var blobItem in AzureStorageManager.ListAll(AccountInfo, containerName, fullPath))
                    {
                        if (blobItem == null) continue;
                        var uri = AzureStorageManager.GetUri(AccountInfo, containerName, blobItem.Name);
                        if (uri == null) continue;

                        var itemData = new AzureItemData();

                        // A blob whose path ends with the marker becomes a folder. Its name is the
                        // path with the container, the listed folder and the marker removed, then
                        // trimmed of '/'; an empty name is skipped. Its FullPath keeps the
                        // container, e.g. "/docs/a/b/$$DIR$$" gives "docs/a/b".
                        if (uri.LocalPath.EndsWith("$$DIR$$", StringComparison.Ordinal))
                        {
                            var substractAccount = AzureStorageManager.SubstractPath(containerName, uri.LocalPath);
                            substractAccount = AzureStorageManager.SubstractPath(fullPath, substractAccount);
                            substractAccount = substractAccount.Substring(0, substractAccount.LastIndexOf("$$DIR$$", 
                                StringComparison.OrdinalIgnoreCase));
                            substractAccount = substractAccount.Trim('/');
                            if (string.IsNullOrEmpty(substractAccount)) continue;

                            itemData.IsDirectory = true;
                            itemData.Name = substractAccount;
                            itemData.FullPath = uri.LocalPath.Substring(0, uri.LocalPath.LastIndexOf("$$DIR$$", 
                                    StringComparison.OrdinalIgnoreCase)).Trim('/');
                            itemData.LastModified = default;
                        }
                        else
                        {
                            // The name is the blob path without the container and the listed
                            // folder, and an empty result is skipped. FullPath is the URI path
                            // trimmed of '/', e.g. "/docs/a/f.txt" gives "docs/a/f.txt".
                            var name = AzureStorageManager.SubstractPath(containerName, uri.LocalPath);

                            name = AzureStorageManager.SubstractPath(fullPath, name);

                            if (string.IsNullOrEmpty(name)) continue;

                            itemData.IsDirectory = false;
                            itemData.Name = name;
                            itemData.FullPath = uri.LocalPath.Trim('/');
                            itemData.LastModified = blobItem.Properties.LastModified?.LocalDateTime ?? default;
                        }
                        // Every blob entry records the folder it was listed from as ContainerPath,
                        // so handlers can append Name to get its path.
                        itemData.ContainerName = containerName;
                        itemData.ContainerPath = fullPath;
                        itemData.IsContainerData = false;
                        itemData.AccountName = AccountInfo.AccountName;
                        itemData.BlobItem = blobItem;
                        // A blob with no ContentLength gets size 0.
                        itemData.Size = blobItem.Properties.ContentLength ?? 0;
                        tuple.Add(itemData);
                    }

                    return tuple.ToArray();
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    return null;
                }
            });
        }

        /// <summary>
        /// A double-clicked file is opened. The ".." entry lists its FullPath in the current
        /// container, and any other folder is listed at ContainerPath joined with its name.
        /// </summary>
        private async void OnListDoubleClicked(ItemData[] data)
        {
            var item = data.FirstOrDefault();
            if (item == null) return;

            if (!item.IsDirectory)
            {
                OpenItem(item);
                return;
            }

            ItemData[] fileInfos;
            if (item.IsParentDirectoryLink)
            {
                fileInfos = await GetFileInfos(currentListContainer, item.FullPath, false).ConfigureAwait(true);
                FillList(fileInfos, currentListContainer, item.FullPath);
                return;
            }

            var container = GetContainerName(item);
            var path = ToUnixPath(FileUtils.Combine(GetContainerPath(item), item.Name));
            fileInfos = await GetFileInfos(container, path, false).ConfigureAwait(true);
            FillList(fileInfos, container, path);
        }

        private void OnMnuCopyUrlClicked(ItemData item)
        {
            if (item is not AzureItemData azureItemData) return;

            // Container entries have no BlobItem, so a null blob name is passed, and a null URI
            // ends the handler.
            var uri = AzureStorageManager.GetUri(AccountInfo, azureItemData.ContainerName, azureItemData.BlobItem?.Name)?.ToString();
            if (uri == null) return;

            // "%24" is the URL encoding of '$'. For folder markers the encoded marker and the
            // trailing '/' are removed, so the copied URL ends at the folder.
            if (uri.EndsWith("%24%24DIR%24%24", StringComparison.Ordinal))
            {
                uri = uri.Substring(0, uri.LastIndexOf("%24%24DIR%24%24", StringComparison.OrdinalIgnoreCase));
                uri = uri.Trim('/');
            }

            ClipboardManager.SetText(uri);
        }

        /// <summary>
        /// Asks once, then deletes each selected item by kind: container, folder or file. The path
        /// is ContainerPath joined with Name. Container-qualified paths go into a set, so each
        /// folder is refreshed once however many items were deleted.
        /// </summary>
        private void OnMnuDeleteClicked(ItemData[] selectedItems)
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
                return;

            var foldersToRefresh = new HashSet<string>();
            var toRefreshContainerList = false;

            foreach (var selectedItem in selectedItems)
            {
                var containerName = GetContainerName(selectedItem);
                var path = ToUnixPath(FileUtils.Combine(GetContainerPath(selectedItem), selectedItem.Name));

                if (selectedItem.IsDirectory)
                {
                    if (selectedItem is AzureItemData { IsContainerData: true })
                    {
                        AzureStorageManager.DeleteContainer(AccountInfo, selectedItem.Name);
                        // A deleted container sets no folder path to refresh. Instead the whole
                        // container list is re-read at the end.
                        path = string.Empty;
                        toRefreshContainerList = true;
                    }
                    else
                    {
                        AzureStorageManager.DeleteDirectory(AccountInfo, containerName, path);
                    }
                }
                else
                {
                    AzureStorageManager.DeleteFile(AccountInfo, containerName, path);
                }

                if (!string.IsNullOrWhiteSpace(containerName) && !string.IsNullOrWhiteSpace(path))
                {
                    foldersToRefresh.Add(ToUnixPath(FileUtils.Combine(containerName, path)));
                }
            }

            // The first path segment is the container. GetContainerPath returns null when the
            // lookup finds no Azure entry, and such paths are skipped.
            foreach (var folder in foldersToRefresh)
            {
                var root = ToUnixPath(folder).Split('/')[0];
                
                var item = GetItemDataFromPath(folder);
                var path = GetContainerPath(item);
                if (path == null) continue;
                
                Refresh(root, path);
            }

            // Refreshes the current list, then, if a container was deleted, re-reads all
            // containers. DoRefreshAsync also clears the list.
            RefreshList();
            if (toRefreshContainerList)
                DoRefreshAsync();
        }

        private void OnMnuDownloadClicked(ItemData[] data)
        {
            if (data is not { Length: > 0 }) return;

            // When the selection starts at the root, only the container entries in it are
            // downloaded, which means whole containers.
            if (data[0].IsRoot)
            {
                var containerList = new List<ItemData>();
                foreach (var item in data)
                {
                    if (item is AzureItemData { IsContainerData: true } azureItem)
                    {
                        containerList.Add(azureItem);
                    }
                }

                DownloadSelection(containerList.ToArray(), false);
                return;
            }

            DownloadSelection(data, false);
        }

        /// <summary>
        /// Opens each named item for editing. OpenItem downloads it and OpenEdit uploads changes
        /// while the editor runs.
        /// </summary>
        private void OnMnuEditClicked(ItemData[] datas)
        {
            foreach (var data in datas)
            {
                if (data is null || string.IsNullOrWhiteSpace(data.Name))
                    continue;
                OpenItem(data, true);
            }
        }

        /// <summary>
        /// The new folder goes inside a selected folder. For a selected container or file it goes
        /// into the item's ContainerPath. The user is re-prompted while the name matches an entry
        /// already in that folder, and a null answer cancels.
        /// </summary>
        private async void OnMnuNewFolderClicked(ItemData item, string folderName)
        {
            if (item is null) return;

            var container = GetContainerName(item);
            var path = GetContainerPath(item);

            if (!IsContainer(item) && item.IsDirectory)
            {
                path = ToUnixPath(FileUtils.Combine(path, item.Name));
            }

            // An empty path is allowed and means the container root. Only null stops here.
            if (string.IsNullOrWhiteSpace(container) || path == null) return;

            var items = await GetFileInfos(container, path, false).ConfigureAwait(true);

            var usedNames = items != null ? items.Select(x => x.Name).ToArray() : Array.Empty<string>();
            while (usedNames.Contains(folderName))
            {
                UIManager.ShowWarningMessage(MsgResources.ThisNameAlreadyExists);
                folderName = PromptForNewName();
                if (folderName is null) return;
            }

            // For example, path "a" and name "new" give "a/new", while an empty path gives just
            // "new".
            AzureStorageManager.CreateDirectory(AccountInfo, container, !string.IsNullOrWhiteSpace(path)
                ? path + "/" + folderName
                : folderName);
            Refresh(container, path);
        }

        private void OnMnuOpenClicked(ItemData[] datas)
        {
            foreach (var data in datas)
            {
                if (data is null || string.IsNullOrWhiteSpace(data.Name))
                    continue;
                OpenItem(data);
            }
        }

        /// <summary>
        /// The destination folder is the target's FullPath when it is a directory, or its parent
        /// path otherwise. Each Azure item is copied under that folder with its own name. A cut
        /// removes the source after a successful copy, and both destination and source folders are
        /// refreshed.
        /// </summary>
        private void OnMnuPasteClicked(ItemTransferData transferData, ItemData destination)
        {
            if (transferData is null || destination is null) return;
            var destinationFolder = destination.IsDirectory ? destination.FullPath : ToUnixPath(System.IO.Path.GetDirectoryName(destination.FullPath));

            if (string.IsNullOrWhiteSpace(destinationFolder))
                return;

            var foldersToCut = new HashSet<(string Path, ItemData Item)>();
            var toRefreshContainerList = false;

            foreach (var item in transferData.SelectedData)
            {
                if (item is not AzureItemData azureItem)
                    continue;

                // Skips pasting an item into itself or its own subtree, detected by the
                // destination path containing the source path as whole path segments.
                if ($"/{ToUnixPath(FileUtils.Combine(azureItem.ContainerName, destinationFolder))}/".Contains($"/{azureItem.FullPath}/", StringComparison.Ordinal))
                    continue;

                var containerName = AzureStorageManager.GetContainerName(destinationFolder);
                var destinationPath = AzureStorageManager.SubstractPath(containerName, destinationFolder);
                var destinationName = destinationPath + "/" + azureItem.Name;

                var sourceContainerName = azureItem.ContainerName;
                var sourcePath = AzureStorageManager.SubstractPath(sourceContainerName, azureItem.FullPath);

                // Copy reports success as a bool, and the delete below relies on it.
                var copied = AzureStorageManager.Copy(AccountInfo, sourceContainerName, sourcePath, containerName, destinationName);

                // Cut is copy then delete of the source; the delete runs only when the copy
                // succeeded.
                if (transferData.Mode == TransferMode.Cut && copied)
                {
                    var currentFilePath = ToUnixPath(FileUtils.Combine(sourceContainerName, sourcePath));
                    // The source node is looked up before the delete, so its ContainerPath is
                    // still available to refresh the source folder afterwards.
                    foldersToCut.Add((currentFilePath, GetItemDataFromPath(currentFilePath)));

                    if (azureItem.IsDirectory)
                    {
                        if (azureItem.IsContainerData)
                        {
                            AzureStorageManager.DeleteContainer(AccountInfo, sourceContainerName);
                            toRefreshContainerList = true;
                        }
                        else
                        {
                            AzureStorageManager.DeleteDirectory(AccountInfo, sourceContainerName, sourcePath);
                        }
                    }
                    else
                    {
                        AzureStorageManager.DeleteFile(AccountInfo, sourceContainerName, sourcePath);
                    }
                }

                // The destination folder is refreshed after each pasted item.
                Refresh(containerName, destinationPath);
            }

            foreach (var folder in foldersToCut)
            {
                // An entry with no path or node is skipped.
                if (string.IsNullOrEmpty(folder.Path) ||
                    folder.Item is null)
                    continue;

                // The first segment is the source container, and the node's ContainerPath is the
                // folder the cut item came from.
                var root = ToUnixPath(folder.Path).Split('/')[0];
                var path = GetContainerPath(folder.Item);
                if (destinationFolder != null)
                {
                    Refresh(root, path);
                }
            }

            RefreshList();
            if (toRefreshContainerList)
                DoRefreshAsync();
        }

        /// <summary>
        /// Only container entries carry BlobContainer. The modal dialog edits the container's
        /// public access level, which is written with SetAccessPolicy only when the dialog returns
        /// OK. The window is disposed either way.
        /// </summary>
        private void OnMnuPropertiesClicked(object sender, EventArgs e)
        {
            var item = CurrentItemData(sender)?.FirstOrDefault();
            if (item is not AzureItemData azureItem)
                return;

            var container = azureItem.BlobContainer;
            if (container is null) return;
            var blobContainerClient = AzureStorageManager.GetBlobContainerClient(AccountInfo, container.Name);
            if (blobContainerClient is null) return;
            using (var azureContainerPropertiesWin = new AzureContainerPropertiesWindow(blobContainerClient))
            {
                if (azureContainerPropertiesWin.Run() != (int)ResponseType.Ok) return;
                blobContainerClient.SetAccessPolicy(azureContainerPropertiesWin.SelectedBlobContainerPublicAccessType);
            }
        }

        /// <summary>
        /// The item's path is ContainerPath joined with its name. The handler lists the parent
        /// folder, prompts for a name until it matches no sibling, and renames within the same
        /// folder. For example, "a/b.txt" renamed to "c.txt" becomes "a/c.txt".
        /// </summary>
        private async void OnMnuRenameClicked(ItemData[] data)
        {
            if (data is not { Length: >= 1 } || data[0] is null)
                return;

            var item = data[0];
            var containerName = GetContainerName(item);
            var path = GetContainerPath(item);
            
            path = ToUnixPath(FileUtils.Combine(path, item.Name));
            
            if (string.IsNullOrWhiteSpace(containerName) || string.IsNullOrWhiteSpace(path))
                return;

            var fileInfos = await GetFileInfos(containerName, ToUnixPath(System.IO.Path.GetDirectoryName(path)), false).ConfigureAwait(true);
            // Names in the renamed item's folder; a null listing means no names are taken.
            var usedNames = fileInfos?.Select(x => x.Name).ToArray() ?? Array.Empty<string>();

            var currentName = System.IO.Path.GetFileName(path);
            var newName = PromptForRename(currentName, currentName);
            
            while (usedNames.Contains(newName))
            {
                UIManager.ShowWarningMessage(MsgResources.ThisNameAlreadyExists);
                newName = PromptForRename(currentName, newName);
            }
            
            // A blank name ends the rename without calling storage.
            if (string.IsNullOrWhiteSpace(newName)) return;
            AzureStorageManager.Rename(AccountInfo, containerName, path, ToUnixPath(FileUtils.Combine(System.IO.Path.GetDirectoryName(path), newName)));
            Refresh(containerName, ToUnixPath(System.IO.Path.GetDirectoryName(path)));
        }

        /// <summary>
        /// Prompts until the name passes IsContainerNameValid, which shows why each rejected name
        /// failed. An empty answer cancels. After creating the container, the tree's container list
        /// is rebuilt.
        /// </summary>
        private void OnNewContainerClicked(object sender, EventArgs e)
        {
            var isValid = false;
            var name = string.Empty;
            while (!isValid)
            {
                name = PromptForNewName();
                if (string.IsNullOrEmpty(name)) return;
                isValid = IsContainerNameValid(name);
            }

            AzureStorageManager.CreateContainer(AccountInfo, name);
            DoRefreshAsync();
        }

        /// <summary>
        /// NodeExpanding stays set across the await, and the finally clears it even on early
        /// returns. A container node is listed from its empty ContainerPath, and a folder from its
        /// FullPath with the container removed. A null listing leaves the node's children as they
        /// were.
        /// </summary>
        private async void OnNodeWillExpand(ItemData itemData)
        {
            NodeExpanding = true;
            try
            {
                if (itemData is null || string.IsNullOrWhiteSpace(itemData.FullPath)) return;

                var containerName = GetContainerName(itemData);
                var path = IsContainer(itemData) ? GetContainerPath(itemData) : AzureStorageManager.SubstractPath(containerName, itemData.FullPath.TrimStart('/'));
                if (string.IsNullOrWhiteSpace(containerName) || path == null) return;

                var fileInfos = await GetFileInfos(containerName, path, false).ConfigureAwait(true);
                if (fileInfos == null) return;
                ClearNode(itemData.FullPath);
                FillTree(fileInfos);
            }
            finally
            {
                NodeExpanding = false;
            }
        }

        /// <summary>
        /// Lists the given path in the container the list already shows, and does nothing before
        /// any container has been listed.
        /// </summary>
        private async void OnSearchClick(string path)
        {
            if (string.IsNullOrWhiteSpace(currentListContainer))
                return;

            var fileInfos = await GetFileInfos(currentListContainer, path, false).ConfigureAwait(true);
            FillList(fileInfos, currentListContainer, path);
        }

        /// <summary>
        /// The root is ignored. A container lists from its root, a folder lists its own path, and a
        /// file lists the folder it is in. Nothing is re-listed when the list already shows that
        /// container and path.
        /// </summary>
        private async void OnTreeSelectionChanged(ItemData[] data)
        {
            if (data is not { Length: >= 1 } || data[0] is null)
                return;

            var item = data[0];
            if (item.IsRoot) return;

            var container = GetContainerName(item);
            var path = string.Empty;

            if (!IsContainer(item))
            {
                var temp = GetContainerPath(item);
                if (temp != null)
                {
                    path = item.IsDirectory ? ToUnixPath(FileUtils.Combine(temp, item.Name)) : temp;
                }
            }

            if (currentListContainer == container && CurrentListPath == path)
            {
                return;
            }

            var fileInfos = await GetFileInfos(container, path, false).ConfigureAwait(true);
            FillList(fileInfos, container, path);
        }

        /// <summary>
        /// Works on the temp copy that OpenItem downloaded, and returns if that copy is missing. A
        /// view opens it with xdg-open. An edit starts a task that checks size and hash every 2
        /// seconds and uploads on change, plus a task that waits for the started process to exit
        /// and then clears watch.
        /// </summary>
        private void OpenEdit(ItemData data, bool edit)
        {
            try
            {
                if (data == null)
                    return;

                var tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(data.FullPath));

                if (!System.IO.File.Exists(tmpPath))
                    return;

                if (edit)
                {
                    var originalFileSize = GetFileSize(tmpPath);
                    var originalFileHash = GetFileHash(tmpPath);

                    // Both tasks capture this one local variable. The exit-waiting task sets it to
                    // false, and the poll loop stops after its current pass.
                    var watch = true;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        while (watch)
                        {
                            System.Threading.Tasks.Task.Delay(2000).Wait();
                            try
                            {
                                var newSize = GetFileSize(tmpPath);
                                var newHash = GetFileHash(tmpPath);

                                // Nothing is uploaded when size and hash both match. Otherwise the
                                // baseline is updated first, so the same content is not uploaded
                                // again on the next pass.
                                if (newSize == originalFileSize && originalFileHash.SequenceEqual(newHash))
                                    continue;

                                originalFileSize = newSize;
                                originalFileHash = newHash;

                                lock (changeActionLock)
                                {
                                    data.Size = newSize;
                                    // The blob name is the item's full path with the container
                                    // prefix removed, e.g. "docs/a/b.txt" with container "docs"
                                    // gives "a/b.txt". It uses the item's own container.
                                    var containerName = GetContainerName(data);
                                    AzureStorageManager.Upload(AccountInfo, containerName, tmpPath,
                                        data.FullPath.Substring(containerName.Length).TrimStart('/'));
                                }
                            }
                            catch (Exception e)
                            {
                                LogManager.LogError(e);
                            }
                        }
                    });

                    var startInfo = new System.Diagnostics.ProcessStartInfo("xdg-open")
                    {
                        Verb = "edit"
                    };
                    startInfo.ArgumentList.Add(tmpPath);

                    var editionProcess = System.Diagnostics.Process.Start(startInfo);
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        while (editionProcess != null && !editionProcess.HasExited)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        watch = false;
                        editionProcess?.Dispose();
                    });
                }
                else
                {
                    System.Diagnostics.Process.Start("xdg-open", new[] { tmpPath })?.Dispose();
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Rejects names that lose characters to TrimIllegalFileChars. It deletes any stale temp
        /// copy, so OpenEdit's existence check only sees this download. The download runs on a pool
        /// task, and OpenEdit then runs on that task. Exceptions while setting up the transfer are
        /// logged silently.
        /// </summary>
        private void OpenItem(ItemData item, bool edit = false)
        {
            if (item is null) return;

            try
            {
                var trimmedFileName = FileUtils.TrimIllegalFileChars(item.Name);
                if (item.Name.Length > trimmedFileName.Length)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheFileNameContainsIllegalCharacters);
                    return;
                }

                var filename = System.IO.Path.GetFileName(item.FullPath);
                var tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(item.FullPath));
                if (System.IO.File.Exists(tmpPath))
                {
                    System.IO.File.Delete(tmpPath);
                }

                var container = GetContainerName(item);
                var path = GetContainerPath(item);
                // The blob name is ContainerPath joined with the file name from FullPath, and the
                // download lands in the temp folder under that file name.
                var destinationFileName = FileUtils.Combine(FileManager.TempDirectory, filename);
                transferCount++;

                var itemTransferProgress = AddProgress(new IntPtr(transferCount), filename, GetFullPath(container, path), destinationFileName,
                    (ulong)item.Size);

                System.Threading.Tasks.Task.Run(() =>
                {
                    if (AzureStorageManager.Download(AccountInfo, container, CombinePath(path, filename), destinationFileName))
                    {
                        TransferCompleted(itemTransferProgress);
                        OpenEdit(item, edit);
                    }
                    else
                    {
                        TransferCanceled(itemTransferProgress);
                    }
                });
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Does nothing when not connected. A null listing becomes an empty array, so the node is
        /// refreshed as empty. The list is refilled only when it shows this exact container and
        /// path. Callers do not wait on it, so several refreshes can run at once.
        /// </summary>
        private async void Refresh(string container, string path)
        {
            if (!IsConnected) return;

            var items = await GetFileInfos(container, path, false).ConfigureAwait(true) ?? Array.Empty<ItemData>();
            // The tree key is the container joined with the path, after any trailing '/' is
            // trimmed from the path.
            RefreshNode(items, FileUtils.Combine(container, path.TrimEnd('/')), forceNodeRefresh);
            if (currentListContainer == container && CurrentListPath == path)
            {
                FillList(items, container, path);
            }
        }

        /// <summary>
        /// Re-lists whatever folder the list currently shows.
        /// </summary>
        private void RefreshList()
        {
            Refresh(currentListContainer, CurrentListPath);
        }

        /// <summary>
        /// Marks the entry canceled on the UI thread and redraws the transfer list. The error
        /// message depends on the transfer's direction.
        /// </summary>
        private void TransferCanceled(ItemTransferProgress itemTransferProgress)
        {
            ThreadManager.Invoke(() =>
            {
                itemTransferProgress.Canceled = true;
                RefreshTransfers();
                UIManager.ShowErrorMessage(itemTransferProgress.IsDownload
                    ? MsgResources.UnableToDownloadTheFile
                    : MsgResources.UnableToUploadTheFile);
            }, false);
        }

        /// <summary>
        /// Marks the entry completed on the UI thread, redraws the transfers and re-lists the
        /// current folder, so uploaded blobs show up.
        /// </summary>
        private void TransferCompleted(ItemTransferProgress itemTransferProgress)
        {
            ThreadManager.Invoke(() =>
            {
                itemTransferProgress.Completed = true;
                RefreshTransfers();
                RefreshList();
            }, false);
        }

        /// <summary>
        /// Creates a folder marker named after the local folder under destination, and starts one
        /// upload task per file in it. It then recurses into each subfolder with the new
        /// destination. For example, "/tmp/pics" with destination "a" creates "a/pics" and uploads
        /// "/tmp/pics/x.png" to "a/pics/x.png"; an empty destination gives "pics".
        /// </summary>
        private void UploadDirectory(string bucket, string directoryPath, string destination)
        {
            if (string.IsNullOrWhiteSpace(directoryPath))
                return;

            var folderName = System.IO.Path.GetFileName(directoryPath);

            destination = CombinePath(destination, folderName);

            AzureStorageManager.CreateDirectory(AccountInfo, bucket, destination);

            foreach (var filename in System.IO.Directory.GetFiles(directoryPath))
            {
                var destinationFileName = CombinePath(destination, System.IO.Path.GetFileName(filename));
                transferCount++;

                // The progress entry's target is the currently listed location, not the file's
                // blob path, and its size is 0.
                var itemTransferProgress = AddProgress(new IntPtr(transferCount), System.IO.Path.GetFileName(filename), System.IO.Path.GetDirectoryName(filename), GetFullPath(currentListContainer, CurrentListPath), 0, false);

                System.Threading.Tasks.Task.Run(() =>
                {
                    if (AzureStorageManager.Upload(AccountInfo, bucket, filename, destinationFileName))
                    {
                        TransferCompleted(itemTransferProgress);
                    }
                    else
                    {
                        TransferCanceled(itemTransferProgress);
                    }
                });
            }

            // Subfolders are visited after this folder's uploads are queued, so its files may
            // still be uploading while deeper folders are created.
            foreach (var dir in System.IO.Directory.GetDirectories(directoryPath))
            {
                UploadDirectory(bucket, dir, destination);
            }
        }
    }
}
