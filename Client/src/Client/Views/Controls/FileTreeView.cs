/*
 * Shows a directory tree in a GTK TreeView and loads it lazily. Each directory row gets a single
 * "Loading..." placeholder child when it holds anything, and expanding the row replaces that
 * placeholder with the real children. Full paths are kept in loadedFiles so a path can be mapped
 * back to its row for reloading or moving. Drags inside the tree move files and folders on disk
 * and rebuild the affected rows, while drops from another widget are only reported through
 * OnDropResponse. The context menu deletes, opens or renames the selection, then reloads the
 * touched directories and keeps the scroll position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using Action = System.Action;
using Drag = Gtk.Drag;
using IconPressHandler = Gtk.IconPressHandler;
using Menu = Gtk.Menu;
using ModifierType = Gdk.ModifierType;
using Process = System.Diagnostics.Process;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.Controls
{
    public partial class FileTreeView : TreeView
    {
        /// <summary>
        /// Model column that holds each row's FileSystemInfo; placeholder rows store null there.
        /// </summary>
        private const int VALUE_ID = 2;

        [UI] private readonly Menu menuLocal = default;

        [UI] private readonly TreeStore storeLocalFiles = default;

        /// <summary>
        /// Set while this code expands a row itself, so OnRowExpandedHandler ignores that expansion
        /// instead of reloading the children again.
        /// </summary>
        private bool manualExpand;

        private DirectoryInfo rootDirectory;
        public event Action<string> OnDropResponse;

        public FileTreeView() : this(BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Maps a full path to its tree row. LoadChildren reads its directory's row from here and
        /// throws KeyNotFoundException if the path has no entry. Rows removed by clearing or moving
        /// have their keys dropped from here too.
        /// </summary>
        private readonly Dictionary<string, TreeIter> loadedFiles = new Dictionary<string, TreeIter>();

        public FileTreeView(Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            // Binds the [UI] fields from the builder, so it must come before menuLocal is
            // translated and attached below.
            builder.Autoconnect(this);

            this.Translate();
            this.menuLocal.Translate();

            RowExpanded += OnRowExpandedHandler;

            // The same row target is accepted from this widget and from other widgets. The tree is
            // both drag source and drop destination, so rows can be moved within it or dropped
            // onto from outside.
            var dragSourceEntry = new[]
            {
                new TargetEntry("GTK_TREE_MODEL_ROW", TargetFlags.SameWidget, 0),
                new TargetEntry("GTK_TREE_MODEL_ROW", TargetFlags.OtherWidget, 0)
            };

            Drag.SourceSet(this, ModifierType.Button1Mask, dragSourceEntry, DragAction.Copy | DragAction.Move);
            Drag.DestSet(this, DestDefaults.All, dragSourceEntry, DragAction.Copy | DragAction.Move);
            // The dragged payload is the full paths of all selected rows. They stay in DragData
            // until a drop on this tree uses them and clears them.
            DragDataGet += (o, args) =>
            {
                this.DragData = this.GetSelectedValues<FileSystemInfo>().Select(file => file.FullName).ToArray();
            };
            DragDrop += OnDragDropHandler;
            ButtonPressEvent += OnButtonPressedEventHandler;

            this.SetContextMenu(menuLocal);
        }

        public string[] DragData { get; set; }

        public DirectoryInfo RootDirectory
        {
            get => rootDirectory;
            // Replacing the root rebuilds the whole tree at once.
            set
            {
                rootDirectory = value;
                LoadRoot();
            }
        }

        /// <summary>
        /// A directory path reloads that directory's children and a file path reloads its parent's.
        /// A path that exists as neither is ignored. The directory must already have an entry in
        /// loadedFiles.
        /// </summary>
        public void RefreshPath(string path)
        {
            DirectoryInfo directoryToReload = null;

            if (Directory.Exists(path))
            {
                directoryToReload = new DirectoryInfo(path);
            }
            else if (File.Exists(path))
            {
                directoryToReload = Directory.GetParent(path);
            }

            if (directoryToReload == null)
            {
                return;
            }

            LoadChildren(directoryToReload);
        }

        public void Refresh()
        {
            // The scroll position is restored only after the rebuilt tree has been size-allocated,
            // since the new rows have no layout before that.
            this.SaveScrollPosition();
            LoadRoot();
            this.DoAfterSizeAllocated((tv) => ((TreeView)tv).ResetScrollPosition());
        }

        /// <summary>
        /// Clears the directory's child rows (the placeholder or earlier children) and forgets
        /// their paths. It then adds subdirectories first and files after, each group sorted
        /// case-insensitively by name, so "b.txt" and "A.txt" become "A.txt", "b.txt".
        /// Subdirectories go through LoadDirectory, so each gets its own placeholder.
        /// </summary>
        private void LoadChildren(DirectoryInfo directoryInfo)
        {
            var parent = loadedFiles[directoryInfo.FullName];
            var path = this.Model.GetPath(parent);
            var isExpanded = GetRowExpanded(path);
            var removed = this.ClearChildren(parent).Select(obj => ((FileSystemInfo)obj).FullName);
            foreach (var item in removed)
            {
                loadedFiles.Remove(item);
            }

            var dirOptions = new EnumerationOptions()
            {
                AttributesToSkip = FileAttributes.System | FileAttributes.Temporary | FileAttributes.Offline
            };
            var subDirectories = directoryInfo.GetDirectories("*", dirOptions);
            // Subdirectories that are links are left out of the tree.
            var filteredSubDirectories = subDirectories.Where(d => string.IsNullOrEmpty(d.LinkTarget)).ToArray();

            var files = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);

            Array.Sort(filteredSubDirectories, (d1, d2) => String.Compare(d1.Name, d2.Name, StringComparison.OrdinalIgnoreCase));
            filteredSubDirectories.ForEach(dir => LoadDirectory(parent, dir, false));

            Array.Sort(files, (d1, d2) => String.Compare(d1.Name, d2.Name, StringComparison.OrdinalIgnoreCase));
            files.ForEach(file => AddFileOrDirectory(parent, file, false));

            // The flag keeps the RowExpanded raised by this expansion from reloading the same
            // directory again.
            manualExpand = true;
            ExpandToPath(Model.GetPath(parent));
            manualExpand = false;
        }

         /// <summary>
         /// Adds one directory row. If the directory holds at least one non-link subdirectory or
         /// one directly contained file, it also adds a placeholder child, so the row shows an
         /// expander without listing its contents yet. Example: a folder whose only entry is a
         /// linked subfolder counts 0 + 0 and gets no placeholder.
         /// </summary>
         private TreeIter LoadDirectory(TreeIter parent, DirectoryInfo directoryInfo, bool checkAlphabeticalOrder = false)
        {
            var node = AddFileOrDirectory(parent, directoryInfo, checkAlphabeticalOrder);

            var dirOptions = new EnumerationOptions()
            {
                AttributesToSkip = FileAttributes.System | FileAttributes.Temporary | FileAttributes.Offline
            };
            var subDirectories = directoryInfo.GetDirectories("*", dirOptions);
            var filteredSubDirectories = subDirectories.Where(d => string.IsNullOrEmpty(d.LinkTarget)).ToArray();

            var fileOptions = new EnumerationOptions()
            {
                RecurseSubdirectories = false,
                AttributesToSkip = FileAttributes.System | FileAttributes.Temporary | FileAttributes.Offline
            };
            // Only count files directly under the directory (not recursively)
            var directFiles = directoryInfo.GetFiles("*", fileOptions);

            if (directFiles.Length + filteredSubDirectories.Length > 0)
            {
                // The text goes in column 1 and the value column (VALUE_ID) stays null.
                this.AppendValues(node, null, UIResources.lblLoading + "...", null);
            }

            return node;
        }

        /// <summary>
        /// Rebuilds the tree from RootDirectory as one top-level row and expands it. When the root
        /// has a placeholder, that expansion raises RowExpanded with manualExpand false, so
        /// OnRowExpandedHandler loads the root's children.
        /// </summary>
        private void LoadRoot()
        {
            this.Clear();

            var root = LoadDirectory(TreeIter.Zero, RootDirectory);

            ExpandRow(Model.GetPath(root), false);
        }

        /// <summary>
        /// Moves a file or directory into directoryInfo under the same name and returns info for
        /// the new location, joining the path with '/'. Dropping an item into the folder it already
        /// sits in gives src == dest, and the original object comes back with no move.
        /// </summary>
        private FileSystemInfo MoveFileTo(FileSystemInfo file, DirectoryInfo directoryInfo)
        {
            var src = file.FullName;
            var dest = $"{directoryInfo.FullName}/{file.Name}";
            if (src == dest)
            {
                return file;
            }

            FileSystemInfo newFileInfo = null;

            if (file is DirectoryInfo)
            {
                Directory.Move(src, dest);
                newFileInfo = new DirectoryInfo(dest);
            }
            else if (file is FileInfo)
            {
                File.Move(src, dest);
                newFileInfo = new FileInfo(dest);
            }

            return newFileInfo;
        }

        /// <summary>
        /// Runs before the tree's own handler. A right-click while more than one row is selected is
        /// marked handled, so the default click handling is skipped and the multi-row selection
        /// stays for the context menu.
        /// </summary>
        [ConnectBefore]
        private void OnButtonPressedEventHandler(object o, ButtonPressEventArgs args)
        {
            if (args.Event.Button == 3 && this.Selection.GetSelectedRows().Length > 1)
            {
                args.RetVal = true;
            }
        }

        /// <summary>
        /// Handles a drop onto the row under the pointer. A drop from another widget only reports
        /// the target row's path through OnDropResponse. A drag within this tree moves each dragged
        /// path on disk into the target folder, or into the parent folder of a target file. It then
        /// removes the old row and adds a new one under the matching row.
        /// </summary>
        [ConnectBefore]
        private void OnDragDropHandler(object o, DragDropArgs args)
        {
            // Marked handled first, so the drop is claimed by this handler even when it returns
            // early.
            args.RetVal = true;

            // A drop on empty space outside any row does nothing.
            if (!GetPathAtPos(args.X, args.Y, out TreePath treePath) || !this.Model.GetIter(out TreeIter parentIter, treePath))
            {
                return;
            }

            var parentTreeRow = (FileSystemInfo)this.Model.GetValue(parentIter, VALUE_ID);

            // Drag And Drop between 2 application
            if (Drag.GetSourceWidget(args.Context) != this)
            {
                OnDropResponse?.Invoke(parentTreeRow.FullName);
                this.DragData = null;
                return;
            }

            if (DragData?.Length == 0)
            {
                return;
            }

            var parentDirectoryInfo = parentTreeRow switch
            {
                FileInfo parentFile => Directory.GetParent(parentFile.FullName),
                DirectoryInfo parentDirectory => parentDirectory,
                _ => null
            };

            if (parentDirectoryInfo == null)
            {
                return;
            }

            foreach (var source in this.DragData ?? Array.Empty<string>())
            {
                // A source that is the drop target row itself, or that already moved with a dragged
                // parent folder, is skipped.
                if (!loadedFiles.TryGetValue(source, out var sourceIter) || parentIter.Equals(sourceIter))
                {
                    continue;
                }

                FileSystemInfo fileInfo;

                if (File.Exists(source))
                {
                    fileInfo = new FileInfo(source);
                }
                else if (Directory.Exists(source))
                {
                    fileInfo = new DirectoryInfo(source);
                }
                else
                {
                    return;
                }

                FileSystemInfo newFileInfo;
                try
                {
                    newFileInfo = MoveFileTo(fileInfo, parentDirectoryInfo);
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e, true);
                    continue;
                }

                // The old row is removed after the move, and the new row is added afterwards
                // under the target.
                WidgetUtils.Remove(this.Model, ref sourceIter);
                loadedFiles.Remove(source);
                // Keys of rows nested under a moved folder are forgotten as well. The separator
                // suffix keeps a sibling such as "/a/bc" when "/a/b" moves, while "/a/b/c" is
                // removed.
                foreach (var key in loadedFiles.Keys.Where(k => k.StartsWith(source + System.IO.Path.DirectorySeparatorChar)).ToList())
                {
                    loadedFiles.Remove(key);
                }

                // A file row is not a folder in the tree, so a drop on a file puts the new row
                // under that file's parent row.
                var targetIter = parentIter;
                if (parentTreeRow is FileInfo)
                {
                    this.Model.IterParent(out targetIter, parentIter);
                }

                switch (newFileInfo)
                {
                    case DirectoryInfo directory:
                        // The new row is added with checkAlphabeticalOrder set, unlike the bulk
                        // loads, which sort their lists before adding.
                        LoadDirectory(targetIter, directory, true); // Load as directory
                        break;
                    case FileInfo file:
                        AddFileOrDirectory(targetIter, file, true);
                        break;
                }
            }

            this.DragData = null;
        }

        /// <summary>
        /// Deletes every selected item after a yes/no confirmation, folders recursively. Each
        /// deleted item's parent is queued once for reloading, unless that parent is itself
        /// selected for deletion. Example: selecting "/a" and "/a/b" deletes both, in either order,
        /// and reloads only the parent of "/a".
        /// </summary>
        private void OnMnuDeleteLocal(object sender, EventArgs args)
        {
            var fsList = this.GetSelectedValues<FileSystemInfo>().ToArray();
            try
            {
                var toRefresh = new List<string>();
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
                {
                    return;
                }

                foreach (var file in fsList)
                {
                    // Already removed together with a selected parent folder.
                    if (!Directory.Exists(file.FullName) && !File.Exists(file.FullName))
                    {
                        continue;
                    }

                    var parentDirectoryInfo = Directory.GetParent(file.FullName);

                    if (Directory.Exists(file.FullName))
                    {
                        Directory.Delete(file.FullName, true);
                    }
                    else
                    {
                        file.Delete();
                    }

                    if (!toRefresh.Contains(parentDirectoryInfo?.FullName) && fsList.All(f => f.FullName != parentDirectoryInfo?.FullName))
                    {
                        toRefresh.Add(parentDirectoryInfo?.FullName);
                    }
                }

                this.SaveScrollPosition();
                toRefresh.ForEach(this.RefreshPath);
                this.DoAfterSizeAllocated((tv) => ((TreeView)tv).ResetScrollPosition());
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }
        }

        /// <summary>
        /// Opens the selected item with xdg-open, which hands it to the desktop's default
        /// application; failures are only logged.
        /// </summary>
        private void OnMnuOpenLocal(object sender, EventArgs args)
        {
            var fileSystemInfo = this.GetSelectedValue<FileSystemInfo>();

            try
            {
                Process.Start("xdg-open", new[] { fileSystemInfo.FullName });
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }
        }

        /// <summary>
        /// Asks for a new name, moves the item to that name in the same folder and reloads the
        /// folder. A cancelled dialog or a blank name stops with no change. A failed move is logged
        /// and the tree is not reloaded.
        /// </summary>
        private void OnMnuRenameLocal(object sender, EventArgs args)
        {
            var fileSystemInfo = this.GetSelectedValue<FileSystemInfo>();
            try
            {
                var newName = PromptForRename(fileSystemInfo.Name);

                if (string.IsNullOrWhiteSpace(newName))
                {
                    return;
                }

                var sourcePath = fileSystemInfo.FullName;
                var parentPath = Path.GetDirectoryName(sourcePath);
                var destPath = Path.Combine(parentPath, newName);

                if (File.Exists(sourcePath))
                {
                    File.Move(sourcePath, destPath);
                }
                else
                {
                    Directory.Move(sourcePath, destPath);
                }

                this.SaveScrollPosition();
                RefreshPath(parentPath);
                this.DoAfterSizeAllocated((tv) => ((TreeView)tv).ResetScrollPosition());
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }
        }

        /// <summary>
        /// Loads a directory's real children when its row is expanded, then expands the row again
        /// with manualExpand set so that expansion does not reload a second time. Placeholder and
        /// file rows are ignored because their value is not a DirectoryInfo.
        /// </summary>
        private void OnRowExpandedHandler(object o, RowExpandedArgs args)
        {
            if (manualExpand == true)
            {
                return;
            }

            if (this.Model.GetValue(args.Iter, VALUE_ID) is not DirectoryInfo directoryInfo)
            {
                return;
            }
            LoadChildren(directoryInfo);
            manualExpand = true;
            ExpandRow(this.Model.GetPath(args.Iter), false);

            manualExpand = false;
        }

        /// <summary>
        /// Shows a rename dialog prefilled with newFileName, or with oldFilename when that is null,
        /// and returns the entered name. Any response other than -5 returns null.
        /// </summary>
        protected static string PromptForRename(string oldFilename, string newFileName = null)
        {
            using var renameWindow = new NewNameWindow
            {
                HeaderTitle = $"{UIResources.lblRename} {oldFilename}",
                HeaderImage = ImageManager.DashboardApplicationLarge.ToPixbuf(),
                Label = UIResources.lblNewName,
                OldName = newFileName ?? oldFilename
            };
            if (renameWindow.Run() != -5)
            {
                return null;
            }

            return renameWindow.NewName;
        }
    }
}
