/*
 * Shows a remote file system, reached through an SftpClient, as a GTK tree whose directory nodes
 * load on demand. Each remote command the view starts returns an id, which is stored in
 * currentTreeCommands with the directory that should be reloaded. When the client reports
 * completion, OnCompleted handles the finished results on the UI thread and usually issues a new
 * List for that directory, whose result then clears and refills the matching node. Connecting
 * builds a root row with a "loading" placeholder child, and expanding a row whose first child is a
 * placeholder requests its listing. Open and edit download a file into the temp directory and
 * launch it; edit also polls the copy and uploads it again whenever its size or hash changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Client.Helpers;
using Client.ModalWindow;
using Client.Utils;
using Client.Views.Embedded;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.Images;
using Daldevel.Localization;
using Daldevel.Native;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Windows.AbstractWindows;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using ItemData = Client.Views.Embedded.EmbeddedFileExplorerGenericView.ItemData;
using ItemTransferData = Client.Views.Embedded.EmbeddedFileExplorerGenericView.ItemTransferData;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Task = System.Threading.Tasks.Task;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using WForms = System.Windows.Forms;
using Drag = Gtk.Drag;

namespace Client.Views.Controls
{
    /// <summary>
    /// Each row appended by this class has three values: an icon pixbuf, a label and an ItemData.
    /// Placeholder rows carry an ItemData too, so lookups can cast the last column directly.
    /// </summary>
    public class SFTPTreeView : TreeView
    {
        /// <summary>
        /// Index of the ItemData column in storeExternFiles, matching the third value passed to
        /// every AppendValues call here.
        /// </summary>
        private const int VALUE_ID = 2;

        public event Action<Interactive> Interactive;

        public event Action<SftpResult[]> Completed;

        public event Action<SftpClient> Connected;

        public event Action<LogType, string> Log;

        /// <summary>
        /// Forwards client progress as transfer id, bytes done and total size.
        /// </summary>
        public event Action<nint, ulong, ulong> Progress;

        /// <summary>
        /// Carries id, display name, source path, destination path and size, plus a flag that is
        /// true for the downloads started here and false for the upload after an edited file
        /// changes.
        /// </summary>
        public event Action<nint, string, string, string, ulong, bool> AddProgress;

        public event Action<nint> ProgressCompleted;

        /// <summary>
        /// Raised when something dragged from another widget is dropped here, with the ItemData of
        /// the target directory, so the host can perform that transfer itself.
        /// </summary>
        public event Action<ItemData> DropResponse;

        /// <summary>
        /// The [UI] fields start as null and are filled from the builder by Autoconnect in the
        /// constructor.
        /// </summary>
        [UI]
        private readonly Menu mExtern = null;
        [UI]
        private readonly MenuItem mnuOpen = null;
        [UI]
        private readonly MenuItem mnuDownload = null;
        [UI]
        private readonly MenuItem mnuCopy = null;
        [UI]
        private readonly MenuItem mnuCut = null;
        [UI]
        private readonly MenuItem mnuPaste = null;
        [UI]
        private readonly MenuItem mnuRename = null;
        [UI]
        private readonly MenuItem mnuDelete = null;
        [UI]
        private readonly MenuItem mnuNewFolder = null;
        /// <summary>
        /// Tree model behind the view; every add, find and remove in this class goes through it.
        /// </summary>
        [UI]
        private readonly TreeStore storeExternFiles = null;
        /// <summary>
        /// Download ids of files opened for editing; OnCompleted takes the entry and starts editing
        /// once the download succeeds.
        /// </summary>
        private readonly Dictionary<nint, ItemData> listEdit = new();
        /// <summary>
        /// Download ids of files opened only for viewing, consumed the same way as listEdit.
        /// </summary>
        private readonly Dictionary<nint, ItemData> listOpen = new();
        /// <summary>
        /// Guards the upload step of the edit watchers, which run on background tasks.
        /// </summary>
        private object changeActionLock = new();
        /// <summary>
        /// Maps a command id to the path to reload or report when that command completes. Entries
        /// are added when a command starts and most are removed when OnCompleted handles the
        /// result. Dictionary.Add throws if an id is already present.
        /// </summary>
        private readonly Dictionary<nint, string> currentTreeCommands = new();
        /// <summary>
        /// Top row created by CreateRoot. AddNode and ToTreePath read the root's ItemData through
        /// it, so they need CreateRoot to have run first.
        /// </summary>
        private TreeIter root;

        public SftpClient Client { get; }

        /// <summary>
        /// Read by OnCompleted each time the client signals completion.
        /// </summary>
        public SftpResult[] CompletedTransfers => Client.CompletedTransfers;

        /// <summary>
        /// Snapshot of the selection taken when a drag starts from this tree; the drop handler uses
        /// it for in-tree moves.
        /// </summary>
        public ItemData[] DragData { get; set; }

        /// <summary>
        /// Set to true in OnConnected and to false in Disconnect. While it is false, AddNode adds
        /// nothing and expanding a row requests no listing.
        /// </summary>
        public bool IsConnected { get; set; }

        public bool IsShowingHiddenFile
        {
            get => Client.IsShowingHiddenFiles;
            set => Client.IsShowingHiddenFiles = value;
        }

        public Connection LoadedConnection { get; set; }

        /// <summary>
        /// Used as the root row's path and as the first directory listed after connecting, so it
        /// has to be set before the connection completes.
        /// </summary>
        public string RootDirectory { get; set; }

        /// <summary>
        /// When false, AddNode skips non-directory items and the tree shows folders only.
        /// </summary>
        public bool ShowFileInTreeView { get; set; }

        /// <summary>
        /// Creates the builder that supplies the widget and the [UI] objects bound in the private
        /// constructor.
        /// </summary>
        public SFTPTreeView(SftpClient sftpClient) : this(sftpClient, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base TreeView wraps the builder's root widget, so this instance is the widget
        /// defined there.
        /// </summary>
        private SFTPTreeView(SftpClient sftpClient, Builder builder) : base(
            BuilderHelper.GetRootWidget(builder))
        {
            // Binds the [UI] fields to the builder's objects; the menu and store fields below are
            // used only after this call.
            builder.Autoconnect(this);
            WidgetUtils.Translate(this);

            WidgetUtils.Translate(mExtern);
            // The translated menu becomes this tree's right-click menu.
            WidgetUtils.SetContextMenu(this, mExtern);

            Client = sftpClient;

            // OnSshServerAuthentication and OnFileExists return answers to the client; the other
            // handlers forward events or update the tree.
            Client.SshServerAuthentication += OnSshServerAuthentication;
            Client.Connected += OnConnected;
            Client.Completed += OnCompleted;
            Client.FileExist += OnFileExists;
            Client.Progress += OnProgress;
            Client.Log += OnLog;
            Client.Interactive += OnInteractive;

            // The same row target is offered for this widget and for other widgets, so rows can be
            // dragged inside the tree and between widgets. The drop handler tells the two cases
            // apart by the source widget.
            var targetDragData = new[]
            {
                new TargetEntry("GTK_TREE_MODEL_ROW", TargetFlags.Widget, 0),
                new TargetEntry("GTK_TREE_MODEL_ROW", TargetFlags.OtherWidget, 0)
            };

            Drag.SourceSet(this,
                ModifierType.Button1Mask,
                targetDragData,
                DragAction.Move | DragAction.Copy
            );

            Drag.DestSet(this,
                DestDefaults.All,
                targetDragData,
                DragAction.Move | DragAction.Copy
            );

            // Captures the selected items when drag data is requested; OnDragDropHandler reads
            // them when the drag started from this tree.
            DragDataGet += (o, args) =>
            {
                DragData = this.GetSelectedValues<ItemData>().ToArray();
            };

            DragDrop += OnDragDropHandler;
            // Expanding a row may trigger a lazy listing of its children.
            RowExpanded += TreeWillExpand;
        }

        /// <summary>
        /// Removes every child row of the node matching path while keeping the node itself. A blank
        /// path or a path with no matching row does nothing.
        /// </summary>
        private void ClearNode(string path, object id = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            // FindTreeNode compares against the tree form of a path, so the remote path is
            // converted first.
            path = ToTreePath(path);

            ThreadManager.Invoke(() =>
            {
                var itrNode = FindTreeNode(path, id);

                // TreeIter.Zero means no row matched.
                if (itrNode.Equals(TreeIter.Zero) || !storeExternFiles.IterHasChild(itrNode))
                {
                    return;
                }

                // Children are removed from the last index down, so removing one does not shift
                // the indices still to be visited.
                for (var i = storeExternFiles.IterNChildren(itrNode) - 1; i >= 0; i--)
                {
                    if (storeExternFiles.IterNthChild(out var child, itrNode, i))
                    {
                        storeExternFiles.Remove(ref child);
                    }
                }
            });
        }

        public void Connect()
        {
            Client.Connect();
        }

        /// <summary>
        /// Only the root's children are cleared; the root row stays in the store.
        /// </summary>
        public void Disconnect()
        {
            Client.Disconnect();
            IsConnected = false;

            ThreadManager.Invoke(() => { ClearNode(RootDirectory); });
        }

        /// <summary>
        /// Lists the root directory again; the result refills the root row through OnCompleted.
        /// </summary>
        public void Refresh()
        {
            GetList(RootDirectory);
        }

        /// <summary>
        /// Keeps the local path under the id until GetResultValue takes it, because OnCompleted
        /// removes download entries only when the transfer fails.
        /// </summary>
        public void Download(string remotePath, string localPath)
        {
            var id = Client.Download(ToUnixPath(remotePath), localPath);
            currentTreeCommands.Add(id, localPath);
        }

        /// <summary>
        /// Rebuilds the children of path from a listing. Each child's FullPath is path joined with
        /// the item name and converted to forward slashes.
        /// </summary>
        public void FillTree(string path, SftpResult.ListItem[] items)
        {
            ThreadManager.Invoke(() =>
                {
                    // Clearing first removes the placeholder and any older children, so a repeated
                    // listing replaces the node's contents instead of adding to them.
                    ClearNode(path);

                    foreach (var item in items)
                    {
                        var data = new ItemData
                        {
                            Name = item.Name,
                            FullPath = ToUnixPath(FileUtils.Combine(path, item.Name)),
                            IsDirectory = item.IsDirectory,
                            LastModified = item.LastModified,
                            Size = item.Size
                        };

                        AddNode(data);
                    }
                }
            );
        }

        /// <summary>
        /// Returns the path stored for a command id and removes it. Returns false with null when
        /// the id has no entry.
        /// </summary>
        public bool GetResultValue(nint resultId, out string value, bool deleteResult = true)
        {
            if (currentTreeCommands.TryGetValue(resultId, out value))
            {
                currentTreeCommands.Remove(resultId);
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Appends a row for itemData under the row of its parent directory. Returns TreeIter.Zero
        /// when the view is disconnected, when the item is a file while files are hidden, or when
        /// no parent row is found.
        /// </summary>
        protected virtual TreeIter AddNode(ItemData itemData, object id = null)
        {
            if (!IsConnected)
            {
                return TreeIter.Zero;
            }

            if ((!itemData.IsDirectory && !ShowFileInTreeView))
            {
                return TreeIter.Zero;
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            var parentPath = ToUnixPath(System.IO.Path.GetDirectoryName(itemData.FullPath));

            // The root's ItemData is the fallback parent for items at the top level.
            var rootData = (ItemData)storeExternFiles.GetValue(root, VALUE_ID);

            // Items directly under "/", or with no directory part, are attached to the root row,
            // e.g. FullPath "/etc" gives parent "/" and goes under the root.
            if (string.IsNullOrWhiteSpace(parentPath) || parentPath == "/")
            {
                parentPath = rootData.FullPath;
            }

            parentPath = ToTreePath(parentPath);

            var parentIter = FindTreeNode(parentPath, id);

            if (parentIter.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            // GetFileName returns null only for a null Name, which then shows the not-available
            // label.
            var label = System.IO.Path.GetFileName(itemData.Name) ?? UIResources.lblNA;
            var image = itemData.IsDirectory
                ? ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf()
                : ImageResources.GetSvgSmallImage("Document", ImagePaletteType.Grey90).ToPixbuf();

            var itr = storeExternFiles.AppendValues(
                parentIter,
                image,
                label,
                itemData
            );

            // Stores the row's iter on the item; OnMnuRename uses it to find the parent row.
            itemData.Iter = itr;

            if (itemData.IsDirectory)
            {
                // adding false child for directory to show expander
                storeExternFiles.AppendValues(itr,
                    ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf(),
                    $"{UIResources.lblLoading}...",
                    new ItemData { IsDummy = true }
                );
            }

            // Expanding raises RowExpanded, but the parent's first child is now a real row, so
            // TreeWillExpand requests no further listing.
            if (!GetRowExpanded(storeExternFiles.GetPath(parentIter)))
            {
                ExpandRow(storeExternFiles.GetPath(parentIter), false);
            }

            return itr;
        }

        /// <summary>
        /// Appends the single top row plus a placeholder child. A customItemData replaces the
        /// generated one, and its Name, when not blank, becomes the label.
        /// </summary>
        protected void CreateRoot(string path, string customIconKey = null,
            ItemData customItemData = null)
        {
            // Only backslashes are trimmed; a path like "/" keeps its slash.
            path = path.Trim('\\');

            string label;
            var itemData = customItemData;

            if (itemData == null)
            {
                // GetFileName("/") is empty, which is why the label falls back to "/" below.
                label = System.IO.Path.GetFileName(path);
                itemData = new ItemData
                {
                    FullPath = path,
                    Name = label,
                    IsDirectory = true,
                    IsRoot = true,
                    CustomIconKey = customIconKey
                };
            }
            else
            {
                label = string.IsNullOrWhiteSpace(itemData.Name) ? System.IO.Path.GetFileName(path) : itemData.Name;
            }

            root = storeExternFiles.AppendValues(
                ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf(),
                string.IsNullOrWhiteSpace(label) ? "/" : label,
                itemData);

            // create dummy to show expand arrow
            storeExternFiles.AppendValues(
                root,
                ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf(),
                $"{UIResources.lblLoading}...",
                new ItemData { IsDummy = true }
            );
        }

        /// <summary>
        /// Visits every row with Foreach, where returning false continues the walk, and skips
        /// placeholders. Rows whose TreePath contains path as a substring are collected. A query
        /// ending in "/" matches only directories, whose TreePath is compared with a trailing "/"
        /// added. Returns the first collected entry, or TreeIter.Zero when nothing matched.
        /// </summary>
        protected virtual TreeIter FindTreeNode(string path, object id = null)
        {
            var iterList = new Dictionary<TreeIter, ItemData>();

            storeExternFiles.Foreach((model, _, currentIter) =>
            {
                var itemData = (ItemData)model.GetValue(currentIter, VALUE_ID);

                if (itemData.IsDummy) // skip dummy child nodes
                {
                    return false;
                }

                if (path.EndsWith("/") && itemData.IsDirectory)
                {
                    if (StringUtils.EnsureTraillingString(itemData.TreePath, "/").Contains(path))
                    {
                        iterList.Add(currentIter, itemData);
                    }
                }
                else
                {
                    if (itemData.TreePath.Contains(path))
                    {
                        iterList.Add(currentIter, itemData);
                    }
                }

                return false;
            });

            if (iterList.IsEmpty())
            {
                return TreeIter.Zero;
            }

            if (id != null)
            {
                return iterList.ToArray().FirstOrDefault().Key;
            }

            return iterList.ToArray()[0].Key;
        }

        /// <summary>
        /// SHA-1 of a temporary copy of the file, used by the edit watcher only to detect changes.
        /// </summary>
        protected byte[] GetFileHash(string fileName)
        {
            using var fsTmpFile = GetFileStream(fileName);
            var hash = SHA1.Create()?.ComputeHash(fsTmpFile);

            fsTmpFile.Close();
            fsTmpFile.Dispose();
            return hash;
        }

        /// <summary>
        /// Called by the client when a target file already exists. The question is shown through
        /// ThreadManager.Invoke; Yes gives OverwriteOrResume and any other answer gives Skip.
        /// result is set inside the delegate and returned afterwards.
        /// </summary>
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

        /// <summary>
        /// Converts a remote path to the form compared by FindTreeNode. Blank input gives an empty
        /// string. Slashes are made forward, and a path that does not start with the root's
        /// FullPath is prefixed with the root's Name.
        /// </summary>
        protected string ToTreePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            path = ToUnixPath(path);
            path = path.TrimStart('\\');

            // When the root row holds no ItemData, or its FullPath is blank, the path is returned
            // without a root prefix.
            if (storeExternFiles.GetValue(root, VALUE_ID) is ItemData rootData)
            {
                if (!string.IsNullOrWhiteSpace(rootData.FullPath) && !path.StartsWith(rootData.FullPath))
                {
                    path = ToUnixPath(FileUtils.Combine(rootData.Name, path, "\\"));
                }
            }

            return path.Trim('\\');
        }

        /// <summary>
        /// Runs on the UI thread and dispatches each finished result by command type. Mkdir,
        /// Rename, Delete, Copy and Move reload the directory stored for their id. List refills
        /// that node. Download opens or edits the temp copy. Results whose id has no stored entry
        /// are skipped.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
                {
                    var complete = CompletedTransfers;
                    foreach (var transfer in complete)
                    {
                        switch (transfer.CommandType)
                        {
                            case ResultType.Mkdir:
                                // Removing with an out value takes the entry and reads it in one
                                // step, so the same id cannot reload twice.
                                if (!currentTreeCommands.Remove(transfer.Id, out var mkDirRemote))
                                {
                                    break;
                                }

                                GetList(mkDirRemote);
                                break;
                            case ResultType.List:
                                // Drops "." and ".." and sorts directories first, since false
                                // orders before true, then by name. For example "..", "b.txt" and
                                // directory "a" become "a", "b.txt".
                                var list =
                                    transfer.List
                                        ?.Where(x => x.Name != "." && x.Name != "..")
                                        .OrderBy(x => !x.IsDirectory)
                                        .ThenBy(x => x.Name)
                                        .ToArray();

                                if (currentTreeCommands.TryGetValue(transfer.Id, out var listRemote))
                                {
                                    // Clearing and refilling the node would move the view, so the
                                    // scroll position is saved and restored once the new rows have
                                    // been sized.
                                    this.SaveScrollPosition();
                                    ClearNode(listRemote);
                                    FillTree(listRemote, list);
                                    this.DoAfterSizeAllocated(_ => this.ResetScrollPosition());
                                    currentTreeCommands.Remove(transfer.Id);
                                }

                                break;
                            case ResultType.Rename:
                                if (!currentTreeCommands.TryGetValue(transfer.Id, out var listRemote3))
                                {
                                    break;
                                }

                                GetList(listRemote3);
                                currentTreeCommands.Remove(transfer.Id);
                                break;
                            case ResultType.Download:
                                if (transfer.Result != CompletionCode.Ok)
                                {
                                    if (currentTreeCommands.ContainsKey(transfer.Id))
                                    {
                                        currentTreeCommands.Remove(transfer.Id);
                                    }

                                    // A failed download is only dropped; later results in the same
                                    // batch are still processed and Completed is still raised.
                                    break;
                                }

                                // The entry is removed before OpenEdit, so the same download id
                                // cannot launch the file twice.
                                if (listOpen.ContainsKey(transfer.Id))
                                {
                                    var itemOpen = listOpen[transfer.Id];
                                    listOpen.Remove(transfer.Id);
                                    OpenEdit(itemOpen, false);
                                }

                                if (!listEdit.ContainsKey(transfer.Id))
                                {
                                    break;
                                }

                                var itemData = listEdit[transfer.Id];
                                listEdit.Remove(transfer.Id);

                                OpenEdit(itemData, true);
                                break;
                            case ResultType.Delete:
                            case ResultType.Copy:
                            case ResultType.Move:
                                if (!currentTreeCommands.Remove(transfer.Id, out var listRemote2))
                                {
                                    // An unknown id for delete, copy or move is skipped like the
                                    // others, so later results and the Completed event still follow.
                                    break;
                                }

                                GetList(listRemote2);
                                break;
                        }
                    }

                    // Raised after the whole batch is handled, with the same array that was
                    // processed.
                    Completed?.Invoke(complete);
                }
            );
        }

        /// <summary>
        /// Opens the downloaded temp copy, which has the remote file's name in the temp directory,
        /// with xdg-open. It returns quietly if data is null or the copy is missing. With edit set,
        /// it also watches the copy and uploads each change until the launched process exits.
        /// </summary>
        private void OpenEdit(ItemData data, bool edit)
        {
            try
            {
                if (data == null)
                {
                    return;
                }

                var tmpPath = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(data.FullPath));

                if (!File.Exists(tmpPath))
                {
                    return;
                }

                if (edit)
                {
                    var watch = true;
                    // The baseline size and hash keep the watcher from uploading a file that was
                    // never changed.
                    var originalFileSize = GetFileSize(tmpPath);
                    var originalFileHash = GetFileHash(tmpPath);

                    _ = Task.Run(() =>
                    {
                        while (watch)
                        {
                            // Polls every 350 ms; each pass copies and hashes the file through
                            // GetFileStream.
                            Task.Delay(350).Wait();
                            try
                            {
                                var size = GetFileSize(tmpPath);
                                var hash = GetFileHash(tmpPath);

                                // The file counts as changed only when the size or the SHA-1
                                // differs.
                                if (size == originalFileSize && originalFileHash.SequenceEqual(hash))
                                {
                                    continue;
                                }

                                // The baseline moves to the new state before uploading, so the
                                // same change is sent once.
                                originalFileSize = size;
                                originalFileHash = hash;

                                // Serializes the upload request across watcher tasks, since several
                                // edited files can each run their own poll loop; the map is updated
                                // on the UI thread, which reads and changes it everywhere else.
                                lock (changeActionLock)
                                {
                                    data.Size = size;
                                    // Overwrites the remote file by uploading the temp copy into
                                    // the remote file's directory.
                                    var id = Client.Upload(tmpPath, ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)),
                                        TransferMode.Overwrite);

                                    ThreadManager.Invoke(() =>
                                    {
                                        // Any existing entry for this id is removed first because
                                        // Dictionary.Add throws on a duplicate key.
                                        if (currentTreeCommands.ContainsKey(id))
                                        {
                                            currentTreeCommands.Remove(id);
                                        }

                                        currentTreeCommands.Add(id, ToUnixPath(FileUtils.GetDirectoryName(data.FullPath)));
                                        // Reports the upload with the temp copy as source and the
                                        // remote file path as destination.
                                        AddProgress?.Invoke(
                                            id,
                                            System.IO.Path.GetFileName(data.FullPath),
                                            tmpPath,
                                            data.FullPath,
                                            (ulong)data.Size, false);
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogError(ex);
                            }
                        }
                    });

                    // The path is quoted so names with spaces reach xdg-open as one argument, and
                    // the returned process is what ends the watch below.
                    var processInfo = new ProcessStartInfo("xdg-open", $"\"{tmpPath}\"") { Verb = "edit" };
                    var editionProcess = Process.Start(processInfo);

                    _ = Task.Run(() =>
                    {
                        // Checks every 100 ms. The pattern also ends the loop at once if
                        // Process.Start returned null.
                        while (editionProcess is { HasExited: false })
                        {
                            Thread.Sleep(100);
                        }

                        // Clearing watch stops the poll loop after its current pass.
                        watch = false;
                    });
                }
                else
                {
                    // View-only mode launches the file without watching it for changes.
                    Process.Start("xdg-open", $"\"{tmpPath}\"");
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Copies the file under a random name in the temp directory and opens the copy read-only
        /// with read sharing, so reading does not hold the original open. Callers dispose the
        /// stream.
        /// </summary>
        protected FileStream GetFileStream(string fileName)
        {
            // always create a copy of the file to prevent other using/lock it (check for Jira #20646)
            var tempFullPath = System.IO.Path.Combine(FileManager.TempDirectory, System.IO.Path.GetRandomFileName());

            File.Copy(fileName, tempFullPath, true);

            return new FileStream(tempFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Size is measured on a temporary copy, the same way GetFileHash reads it.
        /// </summary>
        protected long GetFileSize(string fileName)
        {
            using var fileStream = GetFileStream(fileName);
            var length = fileStream.Length;

            fileStream.Close();
            fileStream.Dispose();

            return length;
        }

        /// <summary>
        /// Client callbacks are re-raised without the sender, so the host subscribes to the view
        /// rather than to the client.
        /// </summary>
        private void OnInteractive(object sender, Interactive interactive)
        {
            Interactive?.Invoke(interactive);
        }

        private void OnLog(object sender, LogType type, string message)
        {
            Log?.Invoke(type, message);
        }

        private void OnProgress(object sender, nint transferId, ulong progress, ulong size)
        {
            Progress?.Invoke(transferId, progress, size);
        }

        /// <summary>
        /// Requests a listing of path with a trailing separator and forward slashes. The normalized
        /// path is stored under the id and later passed to ClearNode and FillTree by OnCompleted.
        /// </summary>
        private void GetList(string path)
        {
            path = path.EnsureTraillingSlash();
            path = ToUnixPath(path);
            var id = Client.List(path);
            currentTreeCommands.Add(id, path);
        }

        /// <summary>
        /// IsConnected is set before the root is built, since AddNode ignores items while
        /// disconnected. The root row is created on the UI thread and then the root directory is
        /// listed.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            Connected?.Invoke(Client);
            IsConnected = true;

            ThreadManager.Invoke(() => { CreateRoot(RootDirectory); });
            GetList(RootDirectory);
        }

        /// <summary>
        /// Looks only at the first child of the expanded row. A real parent whose first child is a
        /// placeholder gets a listing request, and the refill removes the placeholder. Rows already
        /// loaded have a real first child, so expanding them again sends nothing.
        /// </summary>
        private void TreeWillExpand(object o, RowExpandedArgs args)
        {
            if (!IsConnected)
            {
                return;
            }

            if (!storeExternFiles.IterChildren(out var child, args.Iter))
            {
                return;
            }

            var parentItemData = storeExternFiles.GetValue(args.Iter, VALUE_ID) as ItemData;
            var childData = storeExternFiles.GetValue(child, VALUE_ID) as ItemData;

            if (parentItemData == null || childData == null)
            {
                return;
            }

            if ((!parentItemData.IsDummy) && childData.IsDummy)
            {
                GetList(parentItemData.FullPath);
            }
        }

        /// <summary>
        /// Asks whether to keep connecting after a host key problem, showing the fingerprint. Yes
        /// (resume) gives AcceptOnce, No (resume and remember) gives AcceptAndRemember, and cancel
        /// or anything else disconnects.
        /// </summary>
        private static SshServerAuthenticationResponse OnSshServerAuthentication(
            object sender,
            SshServerAuthenticationCode code,
            string fingerprint)
        {
            var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " " +
                          UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;
            var response = SshServerAuthenticationResponse.Disconnect;
            ThreadManager.Invoke(() =>
            {
                var res = UIManager.ShowYesNoCancelMessage(
                    null,
                    message,
                    UIResources.lblResume,
                    UIResources.lblResumeAndRememberServer,
                    UIResources.lblCancel,
                    null);

                if (res == WForms.DialogResult.Yes)
                {
                    response = SshServerAuthenticationResponse.AcceptOnce;
                }
                else if (res == WForms.DialogResult.No)
                {
                    response = SshServerAuthenticationResponse.AcceptAndRemember;
                }
                else
                {
                    response = SshServerAuthenticationResponse.Disconnect;
                }
            });

            return response;
        }

        /// <summary>
        /// Null gives an empty string. Backslashes become slashes, then one pass collapses "//",
        /// e.g. a, two backslashes, b becomes "a//b" and then "a/b".
        /// </summary>
        private static string ToUnixPath(string path) => path?.Replace("\\", "/").Replace("//", "/") ?? string.Empty;

        /// <summary>
        /// ConnectBefore runs this ahead of the default drop handling, and RetVal true marks the
        /// drop as handled.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnDragDropHandler(object o, DragDropArgs args)
        {
            args.RetVal = true;

            // A drop outside any row does nothing.
            if (!GetPathAtPos(args.X, args.Y, out var targetPath) || !Model.GetIter(out var itr, targetPath))
            {
                return;
            }

            var dropValue = (ItemData)Model.GetValue(itr, VALUE_ID);
            var sourceWidget = Drag.GetSourceWidget(args.Context);

            // Dropping onto a file targets the directory that contains it.
            if (!dropValue.IsDirectory)
            {
                if (Model.IterParent(out var iterParent, itr))
                {
                    if (Model.GetValue(iterParent, VALUE_ID) is ItemData parentData)
                    {
                        dropValue = parentData;
                    }
                }
            }

            // Drags from other widgets are left to the host through DropResponse; only drags
            // started here become remote moves.
            if (sourceWidget != this)
            {
                DropResponse?.Invoke(dropValue);
            }
            else
            {
                // The target item itself is left out, so a folder dropped onto itself is not moved
                // into itself.
                var data = DragData.AsEnumerable().Where(item => item != dropValue).ToArray();

                var destination = dropValue.IsDirectory
                    ? dropValue.FullPath.EnsureTraillingString("/")
                    : ToUnixPath(System.IO.Path.GetDirectoryName(dropValue.FullPath));

                // Sources already in the destination are skipped, e.g. "/a/b.txt" dropped on
                // directory "/a" gives destination "/a/" and the same parent, so nothing moves.
                var source = data
                    .Select(item => ToUnixPath(item.FullPath))
                    .Where(s => (System.IO.Path.GetDirectoryName(s) ?? string.Empty).EnsureTraillingString("/") != destination)
                    .ToArray();

                if (source.Length == 0)
                {
                    return;
                }

                // One Move covers all sources. The destination is registered for reload, and the
                // source rows are removed right away instead of waiting for the result.
                var id = Client.Move(source.ToArray(), destination);
                currentTreeCommands.Add(id, destination);
                foreach (var src in source)
                {
                    RemoveNode(src);
                }
            }

            // Clears the snapshot taken at drag start once the drop is handled.
            DragData = null;
        }

        /// <summary>
        /// The destination directory is registered under the id, and the id is returned so the
        /// caller can track progress.
        /// </summary>
        public nint Upload(string path, string remoteDestinationDirectoryPath)
        {
            var id = Client.Upload(path, remoteDestinationDirectoryPath);
            currentTreeCommands.Add(id, remoteDestinationDirectoryPath);
            return id;
        }

        // Used to download and open a Unix file in the context of an SSH connexion
        // the file is downloaded into the temp dir
        private void OpenItem(ItemData item, bool edit)
        {
            // Deletes any older temp copy, then downloads the file into the temp directory and
            // registers the id in listEdit or listOpen. OnCompleted then calls OpenEdit in the
            // matching mode. Errors here are logged silently.
            try
            {
                var path = FileUtils.Combine(FileManager.TempDirectory, System.IO.Path.GetFileName(item.FullPath));

                // prevent occasional file access and overwrite
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // OpenEdit later looks for the file under this directory by the same file name.
                var id = Client.Download(ToUnixPath(item.FullPath), FileManager.TempDirectory);
                AddProgress?.Invoke(
                    id,
                    item.Name,
                    ToUnixPath(item.FullPath),
                    FileManager.TempDirectory,
                    (ulong)item.Size,
                    true);

                if (edit)
                {
                    listEdit.Add(id, item);
                }
                else
                {
                    listOpen.Add(id, item);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Rows with a blank name, such as placeholders whose ItemData has no Name, are skipped.
        /// </summary>
        private void OnMnuOpen(object sender, EventArgs args)
        {
            foreach (var item in this.GetSelectedValues<ItemData>())
            {
                if (item != null && !string.IsNullOrWhiteSpace(item.Name))
                {
                    OpenItem(item, false);
                }
            }
        }

        /// <summary>
        /// Collects rows whose FullPath contains path as a substring, plus placeholder rows whose
        /// parent row was already collected. Each match is inserted at the front, so removal runs
        /// in reverse visit order and children go before their parents.
        /// </summary>
        protected void RemoveNode(string path, object id = null)
        {
            var iterList = new List<TreeIter>();

            storeExternFiles.Foreach((model, currentPath, currentIter) =>
            {
                var itemData = (ItemData)storeExternFiles.GetValue(currentIter, VALUE_ID);
                if (!itemData.IsDummy && itemData.FullPath.Contains(path))
                {
                    iterList.Insert(0, currentIter);
                    return false;
                }

                // A placeholder is visited after its parent, so the parent is already in the list
                // when it matches.
                if (itemData.IsDummy && storeExternFiles.IterParent(out var parentItr, currentIter) && iterList.Contains(parentItr))
                {
                    iterList.Insert(0, currentIter);
                    return false;
                }

                return false;
            });

            foreach (var iter in iterList)
            {
                var itr = iter;
                storeExternFiles.Remove(ref itr);
            }
        }

        /// <summary>
        /// Same selection handling as OnMnuOpen, but each file is opened for editing and watched
        /// for changes.
        /// </summary>
        private void OnMnuEdit(object sender, EventArgs args)
        {
            foreach (var item in this.GetSelectedValues<ItemData>())
            {
                if (item != null && !string.IsNullOrWhiteSpace(item.Name))
                {
                    OpenItem(item, true);
                }
            }
        }

        /// <summary>
        /// Selected paths, sizes and names are copied before the folder dialog opens, so the
        /// callback uses what was selected at that moment.
        /// </summary>
        private void OnMnuDownload(object sender, EventArgs args)
        {
            var itemList = new List<ItemData>();

            foreach (var item in this.GetSelectedValues<ItemData>())
            {
                itemList.Add(new ItemData
                {
                    FullPath = ToUnixPath(item.FullPath),
                    Size = item.Size,
                    Name = item.Name
                });
            }

            try
            {
                UIManager.ShowSelectFolder(
                    filename =>
                    {
                        // An empty folder name, as when the dialog is cancelled, starts no
                        // download.
                        if (string.IsNullOrEmpty(filename))
                        {
                            return;
                        }

                        // Each download is reported through AddProgress but not stored in
                        // currentTreeCommands, so its completion does not reload the tree.
                        foreach (var item in itemList)
                        {
                            var id = Client.Download(ToUnixPath(item.FullPath), filename);
                            AddProgress?.Invoke(
                                id,
                                item.Name,
                                ToUnixPath(item.FullPath),
                                filename,
                                (ulong)item.Size,
                                true);
                        }
                    });
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// After confirmation, all selected paths go in one Delete request. The joined path list is
        /// stored under the id and the rows are removed from the tree at once.
        /// </summary>
        private void OnMnuDelete(object sender, EventArgs args)
        {
            var items = this.GetSelectedValues<ItemData>().ToArray();

            if (items.IsNullOrEmpty())
            {
                return;
            }

            var paths = new List<string>();
            var deletePathList = new HashSet<string>();
            foreach (var item in items)
            {
                paths.Add(ToUnixPath(item.FullPath));
                deletePathList.Add(System.IO.Path.GetDirectoryName(item.FullPath));
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
            {
                var path = string.Join(System.IO.Path.PathSeparator.ToString(), paths.ToArray());
                var id = this.Client.Delete(paths.ToArray());
                currentTreeCommands.Add(id, path);
                foreach (var item in items)
                {
                    RemoveNode(item.FullPath);
                }
            }
        }

        /// <summary>
        /// Returns null unless the dialog ends with OK; new folder and rename both use it.
        /// </summary>
        protected static string PromptForCreate()
        {
            using var dialog = new NewNameWindow { HeaderTitle = UIResources.lblNewName, HeaderImage = ImageManager.DashboardApplicationLarge.ToPixbuf(), Label = UIResources.lblNewName };
            if (dialog.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return dialog.NewName;
        }

        /// <summary>
        /// Only records the selection in Copy mode; nothing is sent to the server until paste.
        /// </summary>
        private void OnMnuCopy(object sender, EventArgs args)
        {
            ClipboardData = new ItemTransferData
            {
                Mode = EmbeddedFileExplorerGenericView.TransferMode.Copy,
                SelectedData = this.GetSelectedValues<ItemData>().ToArray()
            };
        }

        /// <summary>
        /// Shared by copy, cut and paste. After a Cut paste it is cleared, and after a Copy paste
        /// it is kept so the data can be pasted again.
        /// </summary>
        public ItemTransferData ClipboardData { get; set; }

        /// <summary>
        /// The new directory is created under the selected item's FullPath. That path is
        /// registered, so the Mkdir result in OnCompleted lists it again.
        /// </summary>
        private void OnMnuNewFolder(object sender, EventArgs args)
        {
            var newName = PromptForCreate();
            var selectedItem = this.GetSelectedValue<ItemData>();
            if (selectedItem == null || string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            var id = Client.NewDir(ToUnixPath(FileUtils.Combine(selectedItem.FullPath, newName)));
            currentTreeCommands.Add(id, selectedItem.FullPath);
        }

        /// <summary>
        /// Works out the target directory from the selection, with a file giving its parent. It
        /// then looks up the tree row for that directory and derives the final destination, ending
        /// in "/" for a directory. Copy sends Client.Copy. Cut sends Client.Move and removes the
        /// source rows at once. The destination is registered for reload either way.
        /// </summary>
        private void OnMnuPaste(object sender, EventArgs args)
        {
            if (ClipboardData == null)
            {
                return;
            }

            var selectedItem = this.GetSelectedValue<ItemData>();
            var transferData = ClipboardData;

            if (selectedItem == null)
            {
                return;
            }

            string destination;
            if (selectedItem.IsDirectory)
            {
                destination = selectedItem.FullPath;
            }
            else
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                destination = ToUnixPath(System.IO.Path.GetDirectoryName(selectedItem.FullPath));
            }

            if (string.IsNullOrWhiteSpace(destination))
            {
                return;
            }

            selectedItem = GetItemDataFromPath(destination, selectedItem);

            if (selectedItem == null || transferData == null)
            {
                return;
            }

            if (selectedItem.IsDirectory)
            {
                destination = selectedItem.FullPath.EnsureTraillingString("/");
            }
            else
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                destination = ToUnixPath(System.IO.Path.GetDirectoryName(selectedItem.FullPath));
            }

            if (string.IsNullOrWhiteSpace(destination))
            {
                return;
            }

            // Clean up the selected data into files/directory list.
            // Save in a temporary list to prevent modification on the clipboard variable
            var selectedPaths = new List<string>();

            foreach (var item in transferData.SelectedData)
            {
                var path = ToUnixPath(item.FullPath);
                if (!selectedPaths.Contains(path))
                {
                    // Directories get a trailing "/" in the path list sent to the client.
                    selectedPaths.Add(item.IsDirectory ? path + "/" : path);
                }
            }

            if (selectedPaths.Count == 0)
            {
                return;
            }

            nint id;
            switch (transferData.Mode)
            {
                case EmbeddedFileExplorerGenericView.TransferMode.Copy:
                    id = Client.Copy(selectedPaths.ToArray(), destination);
                    break;
                case EmbeddedFileExplorerGenericView.TransferMode.Cut:
                    id = Client.Move(selectedPaths.ToArray(), destination);
                    foreach (var item in transferData.SelectedData)
                    {
                        RemoveNode(item.FullPath);
                    }

                    break;
                // Any other mode sends nothing.
                default:
                    return;
            }

            currentTreeCommands.Add(id, destination);

            if (ClipboardData.Mode == EmbeddedFileExplorerGenericView.TransferMode.Cut)
            {
                ClipboardData = null;
            }
        }

        /// <summary>
        /// Converts path to tree form and returns the ItemData of the first matching row. Returns
        /// null for a blank path or when no row matches.
        /// </summary>
        protected virtual ItemData GetItemDataFromPath(string path, object id = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            path = ToTreePath(path);
            var itr = FindTreeNode(path, id);
            if (itr.Equals(TreeIter.Zero))
            {
                return null;
            }

            if (storeExternFiles.GetValue(itr, VALUE_ID) is ItemData ret)
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// The rename target is the selected item. The directory to reload is the parent row's
        /// FullPath, found through the Iter stored by AddNode, or the item's own path when it has
        /// no parent row.
        /// </summary>
        private void OnMnuRename(object sender, EventArgs args)
        {
            var newName = PromptForCreate();
            var selectedItem = this.GetSelectedValue<ItemData>();
            if (selectedItem == null || string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            var id = Client.Rename(selectedItem.FullPath, newName);
            var path = selectedItem.FullPath;
            if (Model.IterParent(out var parentIter, selectedItem.Iter))
            {
                path = ((ItemData)Model.GetValue(parentIter, VALUE_ID)).FullPath;
            }

            currentTreeCommands.Add(id, path);
        }

        /// <summary>
        /// Records the selection in Cut mode; rows stay in the tree until paste removes them.
        /// </summary>
        private void OnMnuCut(object sender, EventArgs args)
        {
            ClipboardData = new ItemTransferData
            {
                Mode = EmbeddedFileExplorerGenericView.TransferMode.Cut,
                SelectedData = this.GetSelectedValues<ItemData>().ToArray()
            };
        }
    }
}
