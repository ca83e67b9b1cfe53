/*
 * Shows the local file system under RootDirectory as a lazily loaded tree whose third column holds
 * each row's FileSystemInfo. A folder row that has content gets a "Loading..." placeholder child,
 * and expanding it runs LoadChildren, which swaps the placeholder for the real sorted entries.
 * loadedFiles maps full paths to rows and is updated on every add, reload and move, so RefreshPath
 * and drops can find rows by path. Drags inside the tree move files on disk and re-insert the rows
 * in sorted order, while drops from other widgets only report the target path through
 * OnDropResponse. The context menu deletes, opens or renames entries, then reloads the affected
 * folders while keeping the scroll position.
 */
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Action = System.Action;
using Drag = Gtk.Drag;
using Exception = System.Exception;
using FileLogger = Daldevel.RemoteDesktopManager.Managers.LogManager;
using ModifierType = Gdk.ModifierType;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Rectangle = Gdk.Rectangle;
using TargetFlags = Gtk.TargetFlags;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Controls;

public partial class FileTreeView : TreeView
{
    /// <summary>
    /// Index of the column holding the FileSystemInfo; columns are icon (0), name (1) and value
    /// (2), and some calls below use the literal 2 for the same column.
    /// </summary>
    private const int VALUE_ID = 2;

    [UI]
    private readonly Menu menuLocal;

    [UI]
    private readonly TreeStore storeLocalFiles;

    /// <summary>
    /// Set while this code expands rows itself, so OnRowExpandedHandler does not reload children a
    /// second time.
    /// </summary>
    private bool manualExpand = false;

    private DirectoryInfo? _rootDirectory;
    /// <summary>
    /// Keyed by FullName; LoadChildren uses the indexer, so refreshing a folder with no row here
    /// throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, TreeIter> loadedFiles = new();
    /// <summary>
    /// Raised with the full path of the drop-target row when the drag comes from another widget.
    /// </summary>
    public event Action<string>? OnDropResponse;

    public FileTreeView() : this(BuilderHelper.CreateBuilder())
    {
    }

    public FileTreeView(Builder builder) : base(BuilderHelper.GetRootWidget(builder))
    {
        builder.Autoconnect(this);
        this.Translate();
        this.menuLocal.Translate();

        this.RowExpanded += OnRowExpandedHandler;

        // The same row target is accepted from this widget and from other widgets; the drop
        // handler tells the two apart by the source widget.
        TargetEntry[] table = new TargetEntry[]
        {
            new ("GTK_TREE_MODEL_ROW", TargetFlags.SameWidget, 0),
            new ("GTK_TREE_MODEL_ROW", TargetFlags.OtherWidget, 0),
        };

        Drag.SourceSet(this, ModifierType.Button1Mask, table, DragAction.Copy | DragAction.Move);
        Drag.DestSet(this, DestDefaults.Highlight | DestDefaults.Motion | DestDefaults.Drop, table, DragAction.Copy | DragAction.Move);

        // When a drag starts, the full paths of all selected rows are recorded for
        // OnDragDropHandler to read.
        this.DragDataGet += (_, _) => DragData = this.GetSelectedValues<FileSystemInfo>().Select(f => f.FullName).ToArray();
        this.DragDrop += OnDragDropHandler;

        this.ButtonPressEvent += OnButtonPressedEventHandler;
        this.SetContextMenu(this.menuLocal);
    }

    public string[]? DragData { get; set; }

    /// <summary>
    /// Setting the root discards the whole tree and reloads it from the new directory.
    /// </summary>
    public DirectoryInfo? RootDirectory
    {
        get => _rootDirectory;
        set
        {
            _rootDirectory = value;
            LoadRoot();
        }
    }
    
    /// <summary>
    /// A file path refreshes its containing folder; a path that exists as neither file nor folder
    /// is ignored.
    /// </summary>
    public void RefreshPath(string path)
    {
        DirectoryInfo? refreshFolder = null;

        if (Directory.Exists(path))
        {
            refreshFolder = new DirectoryInfo(path);
        }
        else if (File.Exists(path))
        {
            refreshFolder = Directory.GetParent(path);
        }

        if (refreshFolder is null)
        {
            return;
        }

        LoadChildren(refreshFolder);
    }
    
    public void Refresh()
    {
        // The position is saved before the rows are rebuilt and restored only after the next size
        // allocation, once the new rows have been laid out.
        this.SaveScrollPosition();
        
        LoadRoot();
        
        this.DoAfterSizeAllocated((tv) =>
        {
            ((TreeView)tv).ResetScrollPosition();
        });
    }

    private void LoadChildren(DirectoryInfo directoryInfo)
    {
        var parent = loadedFiles[directoryInfo.FullName];

        var path = Model.GetPath(parent);
        GetRowExpanded(path);

        // The values of the removed rows are used to drop their paths from loadedFiles before the
        // folder is re-read.
        var fileList = this.ClearChildren(parent);
        fileList.ForEach(filename => loadedFiles.Remove(((FileSystemInfo)filename).FullName));

        // Offline, temporary and system folders are skipped, and folders with a LinkTarget
        // (symbolic links) are left out.
        var directories = directoryInfo.GetDirectories("*", new EnumerationOptions
        {
            AttributesToSkip = FileAttributes.Offline | FileAttributes.Temporary |
                               FileAttributes.System
        });

        var directoriesValid = directories.Where(d => string.IsNullOrEmpty(d.LinkTarget)).ToArray();

        var files = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);

        // Folders are added first and files after, each sorted case-insensitively; rows are simply
        // appended here, so this order is the display order.
        Array.Sort(directoriesValid, (d1, d2) => string.Compare(d1.Name, d2.Name, StringComparison.OrdinalIgnoreCase));
        directoriesValid.ForEach(dir => LoadDirectory(parent, dir));

        Array.Sort(files, (d1, d2) => string.Compare(d1.Name, d2.Name, StringComparison.OrdinalIgnoreCase));
        files.ForEach(file => AddFileOrDirectory(parent, file));

        // The folder is re-expanded under manualExpand so the expansion does not trigger another
        // LoadChildren.
        manualExpand = true;
        ExpandToPath(Model.GetPath(parent));
        manualExpand = false;
    }

    /// <summary>
    /// Adds the folder row and, if it holds any listed file or non-link subfolder, a placeholder
    /// child so GTK draws an expander; the real children load on expansion. For example, a folder
    /// with two files and one linked subfolder gives subCount 2 and gets a placeholder.
    /// </summary>
    private TreeIter LoadDirectory(TreeIter parent, DirectoryInfo directoryInfo, bool checkAlphabeticalOrder = false)
    {
        var parentDir = AddFileOrDirectory(parent, directoryInfo, checkAlphabeticalOrder);

        var directories = directoryInfo.GetDirectories("*", new EnumerationOptions
        {
            AttributesToSkip = FileAttributes.Offline | FileAttributes.Temporary |
                               FileAttributes.System
        });
        var directoriesValid = directories.Where(d => string.IsNullOrEmpty(d.LinkTarget)).ToArray();

        int subCount =
            directoryInfo.GetFiles("*",
                new EnumerationOptions
                {
                    RecurseSubdirectories = false,
                    AttributesToSkip = FileAttributes.Offline | FileAttributes.Temporary |
                                       FileAttributes.System
                }).Length +
            directoriesValid.Length;

        if (subCount > 0)
        {
            // The placeholder has no image or value, so OnRowExpandedHandler ignores it.
            this.AppendValues(parentDir, null, UIResources.lblLoading + "...", null);
        }

        return parentDir;
    }

    /// <summary>
    /// Adds one row (icon, name, file) under the parent and records it in loadedFiles. Sorted, it goes before the first
    /// sibling that follows it: folders before files, each in case-insensitive order.
    /// </summary>
    private TreeIter AddFileOrDirectory(TreeIter parent, FileSystemInfo file, bool checkAlphabeticalOrder = false)
    {
        var store = (TreeStore)Model;
        var isDirectory = file is DirectoryInfo;
        var image = isDirectory
            ? ImageResources.GetSvgSmallImage("Folder", ImagePaletteType.Grey70).ToPixbuf()
            : ImageResources.GetSvgSmallImage("Document", ImagePaletteType.Grey90).ToPixbuf();
        // TreeIter.Zero as the parent means the row goes at the top level.
        var hasParent = !parent.Equals(TreeIter.Zero);
        TreeIter iter;
        TreeIter sibling = TreeIter.Zero;
        var found = false;

        // Example: adding file "B.txt" beside folder "a" and files "a.txt" and "c.txt" passes the
        // folder (different kind), passes "a.txt" (compares greater) and stops at "c.txt", so it
        // is inserted before "c.txt"; with no stop it is appended.
        if (checkAlphabeticalOrder && (hasParent ? store.IterChildren(out sibling, parent) : store.GetIterFirst(out sibling)))
        {
            do
            {
                if (store.GetValue(sibling, VALUE_ID) is FileSystemInfo other &&
                    (isDirectory && other is not DirectoryInfo ||
                     isDirectory == other is DirectoryInfo && string.Compare(file.Name, other.Name, StringComparison.OrdinalIgnoreCase) < 0))
                {
                    found = true;
                    break;
                }
            } while (store.IterNext(ref sibling));
        }

        if (found)
            iter = store.InsertNodeBefore(sibling);
        else
            iter = hasParent ? store.AppendNode(parent) : store.AppendNode();

        store.SetValues(iter, image, file.Name, file);
        // An existing entry for the same path is overwritten with the new row.
        loadedFiles[file.FullName] = iter;
        return iter;
    }

    private void LoadRoot()
    {
        // Expanding the new root row raises RowExpanded with manualExpand false, so the handler
        // loads the root's children.
        this.Clear();
        
        var dir = LoadDirectory(TreeIter.Zero, RootDirectory);
        this.ExpandRow(Model.GetPath(dir), false);
    }

    private FileSystemInfo MoveFileTo(FileSystemInfo file, DirectoryInfo directoryInfo)
    {
        var sourcePath = $"{file.FullName}";
        // The target is built with "/" as separator; for /home/a/f.txt moved into /home/a both
        // strings match and the file is returned unmoved.
        var destPath = $"{directoryInfo.FullName}/{file.Name}";

        //Same dir, do nothing
        if (sourcePath == destPath)
        {
            return file;
        }

        FileSystemInfo? newFile = null;

        switch (file)
        {
            case DirectoryInfo:
                // Directory.Move and File.Move throw if the target already exists; the exception
                // reaches the drop handler, which logs it and goes on to the next item.
                Directory.Move(sourcePath, destPath);
                newFile = new DirectoryInfo(destPath);
                break;
            case FileInfo:
                File.Move(sourcePath, destPath);
                newFile = new FileInfo(destPath);
                break;
        }

        return newFile;
    }

    [GLib.ConnectBefore]
    private void OnButtonPressedEventHandler(object o, ButtonPressEventArgs args)
    {
        // Forcing multiple selection.
        if (args.Event.Button == 3 && this.Selection.GetSelectedRows().Length > 1)
        {
            // Returning true before the default handler runs stops a right-click from collapsing a
            // multi-row selection to the clicked row, so the context menu acts on all of them.
            args.RetVal = true;
        }
    }

    [GLib.ConnectBefore]
    private void OnDragDropHandler(object o, DragDropArgs args)
    {
        // The drop is marked as handled on every path, including the early returns.
        args.RetVal = true;
        if (!GetPathAtPos((int)args.X, (int)args.Y, out TreePath? destPath) ||
            !Model.GetIter(out TreeIter destIter, destPath)) return;

        var type = (FileSystemInfo)Model.GetValue(destIter, 2);
        // Drag and drop from external resource (ex. "RemoteClient - File Transfer - Local / DragComponent", or "Servers Files")
        // We are making a copy of the dragged file to our local collection.
        if (Drag.GetSourceWidget(args.Context) != this)
        {
            OnDropResponse?.Invoke(type.FullName);
            DragData = null;
            return;
        }
        
        // A null DragData is not caught here; the loop below then sees an empty list.
        if (DragData?.Length == 0 ) return;

        // Dropping on a file row moves items into the folder that contains that file.
        var destInfo = type switch
        {
            FileInfo info => Directory.GetParent(info.FullName),
            DirectoryInfo info => info,
            _ => null
        };

        if (destInfo == null) return;

        // New rows go under the folder row; for a file row that is its parent row.
        TreeIter destFolderIter = destIter;
        if (type is FileInfo) Model.IterParent(out destFolderIter, destIter);

        foreach (var destDir in DragData ?? []) // Don't accept dropping on the same folder
        {
            // A dragged row that is itself the drop target, or that already moved with a dragged
            // parent folder, is skipped.
            if (!loadedFiles.TryGetValue(destDir, out TreeIter fileIter) || destIter.Equals(fileIter)) continue;

            // The old row is removed after the move succeeds; if the path no longer exists on disk,
            // the loop exits and the remaining items are not processed.
            FileSystemInfo file;
            if (System.IO.File.Exists(destDir))
                file = new FileInfo(destDir);
            else if (System.IO.Directory.Exists(destDir))
                file = new DirectoryInfo(destDir);
            else
                return;

            FileSystemInfo movedFile;
            try
            {
                movedFile = MoveFileTo(file, destInfo);
            }
            catch (Exception exception)
            {
                FileLogger.LogSilentError(exception);
                continue;
            }

            // The old row and every recorded path under it are removed; the separator suffix keeps
            // "/r/d" from also removing "/r/dx".
            Model.Remove(ref fileIter);
            loadedFiles.Remove(destDir);
            foreach (var key in loadedFiles.Keys.Where(k => k.StartsWith(destDir + System.IO.Path.DirectorySeparatorChar)).ToList())
                loadedFiles.Remove(key);

            // The moved item is inserted in sorted position, and a moved folder gets a fresh
            // placeholder so its contents reload when expanded.
            switch (movedFile)
            {
                case DirectoryInfo subDirectoryInfo:
                    LoadDirectory(destFolderIter, subDirectoryInfo, true);
                    break;
                case FileInfo fileInfo:
                    AddFileOrDirectory(destFolderIter, fileInfo, true);
                    break;
            }
        }

        // Cleared so the next drop does not reuse these paths.
        DragData = null;
    }

    private void OnMnuDeleteLocal(object sender, EventArgs args)
    {
        // The selection is captured before the confirmation dialog opens.
        FileSystemInfo[] selectedValues = this.GetSelectedValues<FileSystemInfo>().ToArray();

        try
        {
            List<string> refreshPath = new();

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
            {
                return;
            }

            foreach (var file in selectedValues)
            {
                // Already removed together with a selected parent folder.
                if (!Directory.Exists(file.FullName) && !System.IO.File.Exists(file.FullName))
                {
                    continue;
                }

                // The parent is read before deletion so it can be refreshed afterwards.
                var parentDirectoryInfo = Directory.GetParent(file.FullName);

                if (Directory.Exists(file.FullName))
                {
                    Directory.Delete(file.FullName, true);
                }
                else
                {
                    file.Delete();
                }

                // If the current folder is not a (sub)folder of another deleting folder then refresh it
                if (!refreshPath.Contains(parentDirectoryInfo?.FullName) && (NotChildOfSelected(file, parentDirectoryInfo)))
                {
                    refreshPath.Add(parentDirectoryInfo?.FullName);
                }
            }

            this.SaveScrollPosition();

            // Each collected parent folder is reloaded once after all deletions.
            refreshPath.ForEach(RefreshPath);
            
            this.DoAfterSizeAllocated((tv) =>
            {
                ((TreeView)tv).ResetScrollPosition();
            });

        }
        catch (Exception exception)
        {
            FileLogger.LogSilentError(exception);
        }
        return;

        // True when the parent folder is not itself selected; for a selection of /r/d and
        // /r/d/f.txt, the file's parent /r/d is selected, so only /r is refreshed.
        bool NotChildOfSelected(FileSystemInfo f, DirectoryInfo? d)
        {
            return selectedValues.All(file => file.FullName != d?.FullName);
        }
    }

    private void OnMnuOpenLocal(object sender, EventArgs args)
    {
        var fileSystemInfo = this.GetSelectedValue<FileSystemInfo>();

        try
        {
            // xdg-open hands the path to the desktop's default application; a failure to start it
            // is only logged.
            Process.Start("xdg-open", new[] { fileSystemInfo.FullName });
        }
        catch (Exception exception)
        {
            FileLogger.LogSilentError(exception);
        }
    }

    private void OnMnuRenameLocal(object sender, EventArgs args)
    {
        var fileSystemInfo = this.GetSelectedValue<FileSystemInfo>();

        try
        {
            var newName = PromptForRename(fileSystemInfo.Name);

            // A cancelled dialog returns null, so nothing is renamed.
            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            var sourcePath = fileSystemInfo.FullName;
            var currentFolder = System.IO.Path.GetDirectoryName(sourcePath);

            var destPath = System.IO.Path.Combine(currentFolder, newName);

            // Any source path that is not an existing file is moved as a folder.
            if (System.IO.File.Exists(sourcePath))
            {
                System.IO.File.Move(sourcePath, destPath);
            }
            else
            {
                System.IO.Directory.Move(sourcePath, destPath);
            }

            this.SaveScrollPosition();

            RefreshPath(currentFolder);
            
            this.DoAfterSizeAllocated((tv) =>
            {
                ((TreeView)tv).ResetScrollPosition();
            });

        }
        catch (Exception exception)
        {
            FileLogger.LogSilentError(exception);
        }
    }

    private void OnRowExpandedHandler(object o, RowExpandedArgs args)
    {
        // Rows without a folder value, such as files or placeholders, and expansions done by this
        // code are ignored.
        if (manualExpand || Model.GetValue(args.Iter, 2) is not DirectoryInfo iterData)
            return;

        LoadChildren(iterData);

        // The row is opened again with manualExpand set so the reload cannot re-enter this
        // handler.
        manualExpand = true;
        this.ExpandRow(Model.GetPath(args.Iter), false);
        manualExpand = false;
    }

    /// <summary>
    /// Runs a modal name dialog prefilled with newFileName, or the old name when none is given, and
    /// returns the entered name on OK, otherwise null.
    /// </summary>
    protected static string? PromptForRename(string? oldFilename, string? newFileName = null)
    {
        using var newNameWindow = new NewNameWindow()
        {
            HeaderTitle = $"{UIResources.lblRename} {oldFilename}",
            HeaderImage = ImageManager.DashboardApplicationLarge.ToPixbuf(),
            Label = UIResources.lblNewName,
            OldName = newFileName ?? oldFilename
        };
        
        return newNameWindow.Run() == (int) ResponseType.Ok ? newNameWindow.NewName : null;
    }
}
