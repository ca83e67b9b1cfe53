using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Client.Helpers;
using Client.ModalWindow;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Images;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using WForms = System.Windows.Forms;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The explorer the file views (FTP, SFTP, SCP, blob storage) drive: the remote folders' tree, the list of the
    /// folder shown, the local files, the transfers and their context menus (EmbeddedFileExplorerGenericView.Explorer.glade).
    /// The views list through their engine and hand the rows here; the user's actions come back to them as events.
    /// </summary>
    public abstract partial class EmbeddedFileExplorerGenericView
    {
        private const int VALUE_ID = 2;

        private const int LIST_VALUE_ID = 4;

        private const int TRANSFER_VALUE_ID = 4;

        private Box boxExplorer;

        private Button butRefresh;

        private Entry cbSearch;

        private TreeView tvTree;

        private TreeView tvList;

        private TreeView tvTransfers;

        private ScrolledWindow swLocalFiles;

        private FileTreeView localFiles;

        private Menu mExplorer;

        private MenuItem mnuOpen;

        private MenuItem mnuEdit;

        private MenuItem mnuDownload;

        private MenuItem mnuCut;

        private MenuItem mnuPaste;

        private MenuItem mnuRename;

        private MenuItem mnuDelete;

        private MenuItem mnuNewFolder;

        private MenuItem mnuNewFile;

        private Menu mTransfers;

        private MenuItem mnuCancelTransfer;

        private MenuItem mnuPauseTransfer;

        private MenuItem mnuResumeTransfer;

        private MenuItem mnuOpenFileLocation;

        private TreeStore storeTree;

        private ListStore storeList;

        private ListStore storeTransfers;

        private TreeIter root = TreeIter.Zero;

        private bool showLocalFiles;

        public event Action<ItemData> NodeWillExpand;

        public event Action ButRefreshClicked;

        public event Action<string> CbSearchClicked;

        public event Action<ItemData[]> MnuOpenClicked;

        public event Action<ItemData[]> MnuEditClicked;

        public event Action<ItemData[]> MnuDownloadClicked;

        public event Action<ItemData[]> MnuRenameClicked;

        public event Action<ItemData[]> MnuDeleteClicked;

        public event Action<ItemData, string> MnuNewFolderClicked;

        public event Action<ItemData, string> MnuNewFileClicked;

        public event Action<ItemTransferData, ItemData> MnuPasteClicked;

        public event Action<ItemData[]> TreeSelectionsChanged;

        public event Action<ItemData[]> ListDoubleClick;

        public event Action<ItemTransferData> DragDropCompleted;

        public bool IsConnected { get; set; }

        /// <summary>
        /// The remote folder the list shows.
        /// </summary>
        public string CurrentListPath { get; set; }

        public ItemData CurrentListFolderData { get; set; }

        /// <summary>
        /// The rows a copy or cut put on the explorer's clipboard, until a paste of a cut takes them.
        /// </summary>
        public ItemTransferData ClipboardData { get; set; }

        public bool ShowFileInTreeView { get; set; }

        /// <summary>
        /// Whether the view's engine logs its commands and replies (the view writes them to its log file).
        /// </summary>
        public bool ShowLogs { get; set; }

        public bool ShowLocalFiles
        {
            get => showLocalFiles;
            set
            {
                showLocalFiles = value;
                if (swLocalFiles != null)
                {
                    swLocalFiles.Visible = value;
                }
            }
        }

        /// <summary>
        /// The local folder the local files' pane starts in (the user's home when empty or missing).
        /// </summary>
        public string SetStartingLocalPath
        {
            set
            {
                var path = string.IsNullOrWhiteSpace(value) || !Directory.Exists(value)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                    : value;
                localFiles.RootDirectory = new DirectoryInfo(path);
            }
        }

        protected MenuItem MenuCopy { get; private set; }

        protected virtual bool SupportsEdit => true;

        protected virtual bool SupportsPauseTransfer => false;

        private void InitializeExplorer()
        {
            var builder = BuilderHelper.CreateBuilder();
            boxExplorer = (Box)builder.GetObject(nameof(boxExplorer));
            butRefresh = (Button)builder.GetObject(nameof(butRefresh));
            cbSearch = (Entry)builder.GetObject(nameof(cbSearch));
            tvTree = (TreeView)builder.GetObject(nameof(tvTree));
            tvList = (TreeView)builder.GetObject(nameof(tvList));
            tvTransfers = (TreeView)builder.GetObject(nameof(tvTransfers));
            swLocalFiles = (ScrolledWindow)builder.GetObject(nameof(swLocalFiles));
            mExplorer = (Menu)builder.GetObject(nameof(mExplorer));
            mnuOpen = (MenuItem)builder.GetObject(nameof(mnuOpen));
            mnuEdit = (MenuItem)builder.GetObject(nameof(mnuEdit));
            mnuDownload = (MenuItem)builder.GetObject(nameof(mnuDownload));
            MenuCopy = (MenuItem)builder.GetObject("mnuCopy");
            mnuCut = (MenuItem)builder.GetObject(nameof(mnuCut));
            mnuPaste = (MenuItem)builder.GetObject(nameof(mnuPaste));
            mnuRename = (MenuItem)builder.GetObject(nameof(mnuRename));
            mnuDelete = (MenuItem)builder.GetObject(nameof(mnuDelete));
            mnuNewFolder = (MenuItem)builder.GetObject(nameof(mnuNewFolder));
            mnuNewFile = (MenuItem)builder.GetObject(nameof(mnuNewFile));
            mTransfers = (Menu)builder.GetObject(nameof(mTransfers));
            mnuCancelTransfer = (MenuItem)builder.GetObject(nameof(mnuCancelTransfer));
            mnuPauseTransfer = (MenuItem)builder.GetObject(nameof(mnuPauseTransfer));
            mnuResumeTransfer = (MenuItem)builder.GetObject(nameof(mnuResumeTransfer));
            mnuOpenFileLocation = (MenuItem)builder.GetObject(nameof(mnuOpenFileLocation));
            WidgetUtils.Translate(boxExplorer);
            WidgetUtils.Translate(mExplorer);
            WidgetUtils.Translate(mTransfers);

            storeTree = new TreeStore(typeof(Gdk.Pixbuf), typeof(string), typeof(ItemData));
            tvTree.Model = storeTree;
            tvTree.AppendColumn(UIResources.lblName, new CellRendererPixbuf(), "pixbuf", 0);
            tvTree.AppendColumn(string.Empty, new CellRendererText(), "text", 1);

            storeList = new ListStore(typeof(Gdk.Pixbuf), typeof(string), typeof(string), typeof(string), typeof(ItemData));
            tvList.Model = storeList;
            tvList.Selection.Mode = SelectionMode.Multiple;
            tvList.AppendColumn(string.Empty, new CellRendererPixbuf(), "pixbuf", 0);
            tvList.AppendColumn(UIResources.lblName, new CellRendererText(), "text", 1);
            tvList.AppendColumn(string.Empty, new CellRendererText(), "text", 2);
            tvList.AppendColumn(UIResources.lblDate, new CellRendererText(), "text", 3);

            storeTransfers = new ListStore(typeof(string), typeof(string), typeof(int), typeof(string), typeof(ItemTransferProgress));
            tvTransfers.Model = storeTransfers;
            tvTransfers.AppendColumn(UIResources.lblFileName, new CellRendererText(), "text", 0);
            tvTransfers.AppendColumn(string.Empty, new CellRendererText(), "text", 1);
            tvTransfers.AppendColumn(string.Empty, new CellRendererProgress(), "value", 2);
            tvTransfers.AppendColumn(string.Empty, new CellRendererText(), "text", 3);

            localFiles = new FileTreeView();
            swLocalFiles.Add(localFiles);
            localFiles.OnDropResponse += OnLocalFilesDrop;

            butRefresh.Clicked += (sender, args) => ButRefreshClicked?.Invoke();
            cbSearch.Activated += (sender, args) => CbSearchClicked?.Invoke(cbSearch.Text);
            tvTree.TestExpandRow += OnTreeTestExpandRow;
            tvTree.Selection.Changed += (sender, args) => TreeSelectionsChanged?.Invoke(tvTree.GetSelectedValues<ItemData>(VALUE_ID).ToArray());
            tvList.RowActivated += (sender, args) => ListDoubleClick?.Invoke(tvList.GetSelectedValues<ItemData>(LIST_VALUE_ID).ToArray());

            // Local files dropped on the list are uploaded to the folder it shows; the list's rows dragged to the local
            // files are downloaded there.
            Gtk.Drag.DestSet(tvList, DestDefaults.All, new[] { new TargetEntry("text/uri-list", 0, 0) }, Gdk.DragAction.Copy);
            tvList.DragDataReceived += OnListDragDataReceived;
            Gtk.Drag.SourceSet(tvList, Gdk.ModifierType.Button1Mask, new[] { new TargetEntry("GTK_TREE_MODEL_ROW", TargetFlags.App, 0) }, Gdk.DragAction.Copy);

            mnuOpen.Activated += (sender, args) => MnuOpenClicked?.Invoke(SelectedItems());
            mnuEdit.Activated += (sender, args) => MnuEditClicked?.Invoke(SelectedItems());
            mnuDownload.Activated += (sender, args) => MnuDownloadClicked?.Invoke(SelectedItems());
            mnuRename.Activated += (sender, args) => MnuRenameClicked?.Invoke(SelectedItems());
            mnuDelete.Activated += (sender, args) => MnuDeleteClicked?.Invoke(SelectedItems());
            MenuCopy.Activated += (sender, args) => ClipboardData = new ItemTransferData { Mode = TransferMode.Copy, SelectedData = SelectedItems() };
            mnuCut.Activated += (sender, args) => ClipboardData = new ItemTransferData { Mode = TransferMode.Cut, SelectedData = SelectedItems() };
            mnuPaste.Activated += OnMnuPaste;
            mnuNewFolder.Activated += (sender, args) => OnMnuNew(MnuNewFolderClicked, UIResources.mnuNewFolder);
            mnuNewFile.Activated += (sender, args) => OnMnuNew(MnuNewFileClicked, UIResources.lblFile);
            mnuCancelTransfer.Activated += (sender, args) => CancelTransfer(SelectedTransfer()?.ID);
            mnuPauseTransfer.Activated += (sender, args) => PauseTransfer(SelectedTransfer());
            mnuResumeTransfer.Activated += (sender, args) => ResumeTransfer(SelectedTransfer());
            mnuOpenFileLocation.Activated += (sender, args) => OpenFileLocation(SelectedTransfer());

            tvTree.SetContextMenu(mExplorer, null, SetControlStatesContextMenu);
            tvList.SetContextMenu(mExplorer, null, SetControlStatesContextMenu);
            tvTransfers.SetContextMenu(mTransfers, null, _ => SetControlStatesTransferMenu());

            Add(boxExplorer);
            boxExplorer.ShowAll();
            ShowLocalFiles = showLocalFiles;
        }

        /// <summary>
        /// Takes the explorer's settings: shows the local files' pane if the view asked for it.
        /// </summary>
        protected void LoadSettings()
        {
            ShowLocalFiles = showLocalFiles;
        }

        protected virtual bool CancelTransfer(object id) => false;

        protected virtual void DownloadItemToDirectoryForDragDrop(ItemData item, string localPath)
        {
        }

        protected virtual void OpenFileLocation(ItemTransferProgress itemTransferProgress)
        {
        }

        protected virtual void PauseTransfer(ItemTransferProgress itemProgress)
        {
        }

        protected virtual void ResumeTransfer(ItemTransferProgress itemProgress)
        {
        }

        /// <summary>
        /// Sets the context menu's items for the rows selected in the tree or the list it opens on.
        /// </summary>
        protected virtual void SetControlStatesContextMenu(Widget source)
        {
            var selected = source == tvTree ? tvTree.GetSelectedValues<ItemData>(VALUE_ID).ToArray() : SelectedItems();
            var hasSelection = selected.Any(i => !i.IsParentDirectoryLink);
            var hasFile = selected.Any(i => !i.IsDirectory);
            mnuOpen.Sensitive = hasFile;
            mnuEdit.Visible = SupportsEdit;
            mnuEdit.Sensitive = hasFile;
            mnuDownload.Sensitive = hasSelection;
            MenuCopy.Visible = true;
            MenuCopy.Sensitive = hasSelection;
            mnuCut.Sensitive = hasSelection;
            mnuPaste.Sensitive = ClipboardData != null && ClipboardData.SelectedData.Any();
            mnuRename.Sensitive = selected.Length == 1 && hasSelection && !selected[0].IsRoot;
            mnuDelete.Sensitive = hasSelection && !selected.Any(i => i.IsRoot);
        }

        private void SetControlStatesTransferMenu()
        {
            var progress = SelectedTransfer();
            mnuCancelTransfer.Sensitive = progress != null && !progress.Completed;
            mnuPauseTransfer.Visible = SupportsPauseTransfer;
            mnuResumeTransfer.Visible = SupportsPauseTransfer;
            mnuPauseTransfer.Sensitive = progress != null && !progress.Completed && !progress.IsPaused;
            mnuResumeTransfer.Sensitive = progress != null && progress.IsPaused;
            mnuOpenFileLocation.Sensitive = progress != null && progress.Completed;
        }

        protected virtual FileExistsResponse OnFileExists(object sender, string filename)
        {
            var result = FileExistsResponse.OverwriteOrResume;
            ThreadManager.Invoke(() =>
            {
                var res = ModalProgress.ShowYesNoQuestion(MsgResources.FileAlreadyExists, filename);
                result = res == WForms.DialogResult.Yes ? FileExistsResponse.OverwriteOrResume : FileExistsResponse.Skip;
            });
            return result;
        }

        protected void OnDisconnected(object sender, EventArgs e)
        {
            IsConnected = false;
            ThreadManager.Invoke(NotifyDisconnected);
        }

        #region Tree

        protected void CreateRoot(string path)
        {
            var itemData = new ItemData
            {
                FullPath = path,
                Name = string.IsNullOrEmpty(System.IO.Path.GetFileName(path.TrimEnd('/'))) ? "/" : System.IO.Path.GetFileName(path.TrimEnd('/')),
                IsDirectory = true,
                IsRoot = true
            };
            storeTree.Clear();
            root = storeTree.AppendValues(FolderImage(), itemData.Name, itemData);
            itemData.Iter = root;
            AppendDummy(root);
        }

        protected void AddNode(ItemData itemData)
        {
            if (!IsConnected || (!itemData.IsDirectory && !ShowFileInTreeView))
            {
                return;
            }

            var parentIter = FindTreeNode(System.IO.Path.GetDirectoryName(itemData.TreePath));
            if (parentIter.Equals(TreeIter.Zero))
            {
                return;
            }

            var itr = storeTree.AppendValues(parentIter, ItemImage(itemData), itemData.Name, itemData);
            itemData.Iter = itr;
            if (itemData.IsDirectory)
            {
                AppendDummy(itr);
            }

            if (!tvTree.GetRowExpanded(storeTree.GetPath(parentIter)))
            {
                tvTree.ExpandRow(storeTree.GetPath(parentIter), false);
            }
        }

        protected void ClearNode(string path)
        {
            var itrNode = FindTreeNode(path);
            if (itrNode.Equals(TreeIter.Zero))
            {
                return;
            }

            for (var i = storeTree.IterNChildren(itrNode) - 1; i >= 0; i--)
            {
                if (storeTree.IterNthChild(out var child, itrNode, i))
                {
                    storeTree.Remove(ref child);
                }
            }
        }

        protected void ClearAllNode()
        {
            storeTree.Clear();
            root = TreeIter.Zero;
            ClearList();
        }

        protected void RemoveNode(string path)
        {
            var itr = FindTreeNode(path);
            if (!itr.Equals(TreeIter.Zero) && !itr.Equals(root))
            {
                storeTree.Remove(ref itr);
            }
        }

        protected ItemData GetItemDataFromPath(string path)
        {
            var itr = FindTreeNode(path);
            return itr.Equals(TreeIter.Zero) ? null : (ItemData)storeTree.GetValue(itr, VALUE_ID);
        }

        private TreeIter FindTreeNode(string path)
        {
            var found = TreeIter.Zero;
            if (path == null || root.Equals(TreeIter.Zero))
            {
                return found;
            }

            path = SamePath(path);
            storeTree.Foreach((model, _, currentIter) =>
            {
                var itemData = (ItemData)model.GetValue(currentIter, VALUE_ID);
                if (!itemData.IsDummy && (SamePath(itemData.FullPath) == path || SamePath(itemData.TreePath) == path))
                {
                    found = currentIter;
                    return true;
                }

                return false;
            });
            return found;
        }

        private void OnTreeTestExpandRow(object sender, TestExpandRowArgs args)
        {
            // A folder not listed yet holds only its placeholder: expanding it asks the view for its listing.
            if (storeTree.IterChildren(out var child, args.Iter) && ((ItemData)storeTree.GetValue(child, VALUE_ID)).IsDummy)
            {
                NodeWillExpand?.Invoke((ItemData)storeTree.GetValue(args.Iter, VALUE_ID));
            }
        }

        private void AppendDummy(TreeIter parent)
        {
            storeTree.AppendValues(parent, FolderImage(), $"{UIResources.lblLoading}...", new ItemData { IsDummy = true });
        }

        #endregion

        #region List

        protected void AddListItem(ItemData itemData)
        {
            itemData.Iter = storeList.AppendValues(
                ItemImage(itemData),
                itemData.Name,
                itemData.IsDirectory ? string.Empty : FormatManager.FormatFileSize(itemData.Size).Trim(),
                itemData.IsParentDirectoryLink ? string.Empty : itemData.LastModified.ToString(),
                itemData);
        }

        protected void ClearList()
        {
            storeList.Clear();
        }

        protected void RemoveListItem(string path)
        {
            path = SamePath(path);
            storeList.Foreach((model, _, currentIter) =>
            {
                if (SamePath(((ItemData)model.GetValue(currentIter, LIST_VALUE_ID)).FullPath) == path)
                {
                    var itr = currentIter;
                    storeList.Remove(ref itr);
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// The rows selected in the list, or the tree's selected folder when the list has none.
        /// </summary>
        private ItemData[] SelectedItems()
        {
            var selected = tvList.GetSelectedValues<ItemData>(LIST_VALUE_ID).Where(i => !i.IsParentDirectoryLink).ToArray();
            return selected.Any() ? selected : tvTree.GetSelectedValues<ItemData>(VALUE_ID).ToArray();
        }

        private void OnMnuPaste(object sender, EventArgs args)
        {
            var destination = SelectedItems().FirstOrDefault() ?? CurrentListFolderData;
            MnuPasteClicked?.Invoke(ClipboardData, destination);
            if (ClipboardData?.Mode == TransferMode.Cut)
            {
                ClipboardData = null;
            }
        }

        private void OnMnuNew(Action<ItemData, string> clicked, string label)
        {
            var folder = tvTree.GetSelectedValues<ItemData>(VALUE_ID).FirstOrDefault(i => i.IsDirectory) ?? CurrentListFolderData;
            if (folder == null)
            {
                return;
            }

            var name = UIManager.ShowEntryPrompt(label, ImageManager.DashboardApplicationLarge, UIResources.lblName);
            if (!string.IsNullOrWhiteSpace(name))
            {
                clicked?.Invoke(folder, name);
            }
        }

        protected static string PromptForRename(string oldFilename)
        {
            return UIManager.ShowEntryPrompt($"{UIResources.lblRename} {oldFilename}", ImageManager.DashboardApplicationLarge, UIResources.lblNewName, oldFilename);
        }

        private void OnListDragDataReceived(object sender, DragDataReceivedArgs args)
        {
            var paths = System.Text.Encoding.UTF8.GetString(args.SelectionData.Data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(u => new Uri(u).LocalPath).Where(p => File.Exists(p) || Directory.Exists(p)).ToArray();
            if (!paths.Any())
            {
                return;
            }

            DragDropCompleted?.Invoke(new ItemTransferData
            {
                Mode = TransferMode.Upload,
                SelectedData = paths.Select(p => new ItemData
                {
                    Name = System.IO.Path.GetFileName(p),
                    FullPath = p,
                    IsDirectory = Directory.Exists(p),
                    Size = File.Exists(p) ? new FileInfo(p).Length : 0
                }).ToArray()
            });
        }

        private void OnLocalFilesDrop(string localPath)
        {
            var folder = Directory.Exists(localPath) ? localPath : System.IO.Path.GetDirectoryName(localPath);
            foreach (var item in tvList.GetSelectedValues<ItemData>(LIST_VALUE_ID).Where(i => !i.IsParentDirectoryLink))
            {
                DownloadItemToDirectoryForDragDrop(item, folder);
            }

            localFiles.RefreshPath(folder);
        }

        #endregion

        #region Transfers

        protected ItemTransferProgress AddProgress(nint id, string filename, string originPath, string destinationPath, ulong fileSize, bool isDownload = true)
        {
            var progress = new ItemTransferProgress
            {
                ID = id,
                Filename = filename,
                OriginPath = originPath,
                DestinationPath = destinationPath,
                FileSize = fileSize,
                IsDownload = isDownload
            };
            storeTransfers.AppendValues(filename, progress.Direction, progress.Percent, progress.EstimatedTime, progress);
            return progress;
        }

        protected void SetProgress(nint id, ulong progress, ulong size)
        {
            UpdateProgress(id, p =>
            {
                p.FileProgress = progress;
                p.FileSize = size;
            });
        }

        protected void ProgressCompleted(nint id)
        {
            UpdateProgress(id, p => p.Completed = true);
        }

        protected void RemoveProgress(nint id)
        {
            if (FindTransfer(id, out var itr))
            {
                storeTransfers.Remove(ref itr);
            }
        }

        private void UpdateProgress(nint id, Action<ItemTransferProgress> update)
        {
            if (!FindTransfer(id, out var itr))
            {
                return;
            }

            var progress = (ItemTransferProgress)storeTransfers.GetValue(itr, TRANSFER_VALUE_ID);
            update(progress);
            storeTransfers.SetValue(itr, 2, progress.Percent);
            storeTransfers.SetValue(itr, 3, progress.Completed ? string.Empty : progress.CurrentSpeed + " " + progress.EstimatedTime);
        }

        private bool FindTransfer(nint id, out TreeIter found)
        {
            var itr = TreeIter.Zero;
            storeTransfers.Foreach((model, _, currentIter) =>
            {
                var progress = (ItemTransferProgress)model.GetValue(currentIter, TRANSFER_VALUE_ID);
                if (progress.ID == id && !progress.Completed)
                {
                    itr = currentIter;
                    return true;
                }

                return false;
            });
            found = itr;
            return !itr.Equals(TreeIter.Zero);
        }

        private ItemTransferProgress SelectedTransfer() => tvTransfers.GetSelectedValue<ItemTransferProgress>(TRANSFER_VALUE_ID);

        #endregion

        #region Files

        protected static long GetFileSize(string fileName) => new FileInfo(fileName).Length;

        protected static byte[] GetFileHash(string fileName)
        {
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return SHA1.HashData(stream);
        }

        protected static string ToUnixPath(string path) => path?.Replace('\\', '/');

        private static string SamePath(string path) => StringUtils.EnsureTraillingString(ToUnixPath(path), "/");

        private static Gdk.Pixbuf FolderImage() => ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf();

        private static Gdk.Pixbuf FileImage() => ImageResources.GetSvgSmallImage("Document", ImagePaletteType.Grey90).ToPixbuf();

        #endregion
    }
}
