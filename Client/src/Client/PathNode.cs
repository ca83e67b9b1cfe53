/*
 * A file-system tree node that Cocoa bindings read through its exported keys. RefreshChildren
 * lists the node's directory and keeps two sorted arrays of child nodes, one for files and one for
 * subfolders. It changes those arrays in place and wraps each refresh in change notifications.
 * Setting Name moves the file or folder on disk and then refreshes the parent, which drops the old
 * node and adds one for the new path. Child nodes point back to the parent whose RefreshChildren
 * created them.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client
{
    public class PathNode : NSObject
    {
        bool _canRename;
        bool _canRenameInCollectionView;
        NSImage _icon;
        string _name;
        Action _onCanRenameInCollectionViewChanged;
        bool _root;
        PathNode _parent;
        string _path;
        /// <summary>
        /// Holds file nodes only; subfolder nodes live in _folders, and AllChildren joins the two
        /// arrays.
        /// </summary>
        readonly NSMutableArray _childrens = new NSMutableArray();
        readonly NSMutableArray _folders = new NSMutableArray();
        /// <summary>
        /// One shared image, given to every folder node when the option to use icons from the
        /// apparent type is on.
        /// </summary>
        static readonly NSImage _folderImage = NSImage.ImageNamed(NSImageName.Folder);

        /// <summary>
        /// Root constructor: IsRoot is true, so CanRename stays false whatever _canRename holds.
        /// </summary>
        public PathNode(string name, string path, NSImage icon)
        {
            // Passing no rename flag only stores the name and raises notifications; nothing moves
            // on disk.
            SetName(name);
            Path = path;
            Icon = icon;
            Parent = null;
            IsRoot = true;
        }

        public PathNode(string name, string path, NSImage icon, PathNode parent)
        {
            SetName(name);
            Path = path;
            Icon = icon;
            Parent = parent;
            IsRoot = false;
        }

        /// <summary>
        /// The subfolders, then the files.
        /// </summary>
        [Export("children")]
        public NSArray AllChildren => NSArray.FromNSObjects(_folders.Concat(_childrens).ToArray());

        [Export("childrenCount")]
        public nuint AllChildrenCount => _childrens.Count + _folders.Count;

        [Export("canRename")]
        public bool CanRename
        {
            // A root is never renamable, even after CanRename is set to true.
            get => _canRename && !IsRoot;
            set
            {
                WillChangeValue("canRename");
                _canRename = value;
                DidChangeValue("canRename");
            }
        }

        [Export("canRenameInCollectionView")]
        public bool CanRenameInCollectionView
        {
            get => _canRenameInCollectionView;
            set
            {
                WillChangeValue("canRenameInCollectionView");
                _canRenameInCollectionView = value;
                DidChangeValue("canRenameInCollectionView");
                
                // The callback runs after the change notifications, so it already sees the new
                // value.
                _onCanRenameInCollectionViewChanged?.Invoke();
            }
        }

        [Export("folders")]
        public NSArray Folders => _folders;

        [Export("foldersCount")]
        public nuint FoldersCount => _folders.Count;

        public string FormattedFolderPath
        {
            get
            {
                if (Path == null) return null;

                // Appends a backslash for anything that is not an existing file, unless the path
                // ends with "..". For example, the directory "/Users/a/docs" gives
                // "/Users/a/docs\", while a missing path also gets the backslash because Leaf is
                // false for it.
                return Leaf || Path.EndsWith("..", StringComparison.InvariantCulture) ? Path : $@"{Path}\";
            }
        }

        [Export("icon")]
        public NSImage Icon
        {
            get => _icon;
            set
            {
                WillChangeValue("icon");
                _icon = value;
                DidChangeValue("icon");
            }
        }
        
        public bool IsRoot
        {
            get => _root;
            set => _root = value;
        }

        [Export("leaf")]
        public bool Leaf => File.Exists(Path);

        [Export("name")]
        public string Name
        {
            get => _name;
            // Assigning through the binding performs a real rename on disk (see SetName).
            set => SetName(value, true);
        }
            
        public Action OnCanRenameInCollectionViewChanged
        {
            set => _onCanRenameInCollectionViewChanged = value;
        }

        public PathNode Parent
        {
            get => _parent;
            set => _parent = value;
        }
            
        public string Path
        {
            get => _path;
            set => _path = value;
        }
            
        public void RefreshChildren()
        {
            // A missing path or a file path returns early, before any notifications are raised.
            if (!Directory.Exists(Path)) return;

            // Each WillChangeValue is paired with a DidChangeValue in the finally block, so
            // observers stay balanced even when an exception escapes.
            WillChangeValue("children");
            WillChangeValue("childrenIsEmpty");
            WillChangeValue("childrenCount");
            WillChangeValue("folders");
            WillChangeValue("foldersCount");
            try
            {
                // Records a failed file listing so the folder listing below does not show the same
                // access error a second time.
                var isPathAccessNotAuthorized = false;
                var directoryInfo = new DirectoryInfo(Path);
                FileInfo[] fileInfos = null;

                try
                {
                    fileInfos = directoryInfo.GetFiles().Where(c => {
                        return !(c.Attributes.HasFlag(FileAttributes.System) || c.Attributes.HasFlag(FileAttributes.Hidden));
                    }).OrderBy(c => c.Name).ToArray();
                }
                catch (UnauthorizedAccessException)
                {
                    UIService.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessToXIsNotAuthorizedPleaseMakeSureThatXHasAccessToTheFolderOrFullDiskAccess, Path, ApplicationManager.ApplicationName));
                    
                    isPathAccessNotAuthorized = true;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }

                // A null result means the listing failed, and the existing file nodes are then
                // left as they were.
                if (fileInfos != null)
                {
                    if (_childrens.Count > 0)
                    {
                        // Walks backwards so that removing a node does not shift the indices still
                        // to be visited. Removed nodes lose their Parent, so a later rename of one
                        // of them refreshes nothing.
                        for (var i = (int)_childrens.Count - 1; i >= 0; i--)
                        {
                            var node = _childrens.GetItem<PathNode>((nuint)i);

                            if (fileInfos.FirstOrDefault(c => string.Equals(c.FullName, node.Path)) == null)
                            {
                                node.Parent = null;
                                _childrens.RemoveObject((nint)(int)_childrens.IndexOf(node));
                            }
                        }
                    }

                    for (var index = 0; index < fileInfos.Length; index++)
                    {
                        var fileInfo = fileInfos[index];
                        // Merges in sorted order: the entry at each index is compared with the
                        // node at that index. If they match, the node is updated; otherwise a new
                        // node is inserted there. For example, nodes [a,c] and a listing [a,b,c]
                        // give a match at 0, an insert of b at 1 and a match for c at 2. Paths are
                        // compared ordinally and case-sensitively.
                        var node = _childrens.Count > 0 && _childrens.Count > (nuint)index ? _childrens.GetItem<PathNode>((uint)index) : null;
                        // With the option on, icons depend only on the file extension; with it
                        // off, each file's own icon is fetched.
                        var fileIcon = OptionManager.Options.GetFileIconsFromTheirApparentType
                            ? NSWorkspace.SharedWorkspace.IconForFileType(fileInfo.Extension)
                            : NSWorkspace.SharedWorkspace.IconForFile(fileInfo.FullName);

                        if (node != null && string.Equals(fileInfo.FullName, node.Path))
                        {
                            node.SetName(fileInfo.Name);
                            node.Icon = fileIcon;
                            continue;
                        }

                        var pathNode = new PathNode(fileInfo.Name, fileInfo.FullName, fileIcon, this);
                        _childrens.Insert(pathNode, index);
                    }
                }

                DirectoryInfo[] directoryInfos = null;

                try
                {
                    directoryInfos = directoryInfo.GetDirectories().Where(c => {
                        // Folders also skip dot-prefixed names, a filter that files do not get.
                        return !(c.Attributes.HasFlag(FileAttributes.System) || c.Attributes.HasFlag(FileAttributes.Hidden) || c.Name.StartsWith("."));
                    }).OrderBy(c => c.Name).ToArray();
                }
                catch (UnauthorizedAccessException)
                {
                    if(!isPathAccessNotAuthorized)
                        UIService.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.AccessToXIsNotAuthorizedPleaseMakeSureThatXHasAccessToTheFolderOrFullDiskAccess, Path, ApplicationManager.ApplicationName));
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }

                if (directoryInfos != null)
                {
                    if (_folders.Count > 0)
                    {
                        for (var i = (int)_folders.Count - 1; i >= 0; i--)
                        {
                            var node = _folders.GetItem<PathNode>((nuint)i);

                            if (directoryInfos.FirstOrDefault(c => string.Equals(c.FullName, node.Path)) == null)
                            {
                                node.Parent = null;
                                _folders.RemoveObject((nint)(int)_folders.IndexOf(node));
                            }
                        }
                    }

                    for (var index = 0; index < directoryInfos.Length; index++)
                    {
                        var directoryInfo2 = directoryInfos[index];
                        var node = _folders.Count > 0 && _folders.Count > (nuint)index ? _folders.GetItem<PathNode>((uint)index) : null;
                        // The same merge as for files, applied to the _folders array.
                        var fileIcon = OptionManager.Options.GetFileIconsFromTheirApparentType ? _folderImage : NSWorkspace.SharedWorkspace.IconForFile(directoryInfo2.FullName);

                        if (node != null && string.Equals(directoryInfo2.FullName, node.Path))
                        {
                            node.SetName(directoryInfo2.Name);
                            node.Icon = fileIcon;
                            continue;
                        }

                        var pathNode = new PathNode(directoryInfo2.Name, directoryInfo2.FullName, fileIcon, this);
                        _folders.Insert(pathNode, index);
                    }
                }
            }
            finally
            {
                DidChangeValue("foldersCount");
                DidChangeValue("folders");
                DidChangeValue("childrenCount");
                DidChangeValue("childrenIsEmpty");
                DidChangeValue("children");
            }
        }
        
        /// <summary>
        /// With rename false, only the displayed name and its notifications change. With rename
        /// true, the item is moved on disk, and the parent refresh then brings the tree up to date.
        /// </summary>
        public void SetName(string name, bool rename = false)
        {
            if (!rename)
            {
                WillChangeValue("name");
                _name = name;
                DidChangeValue("name");
                return;
            }

            try
            {
                // A ".." node is never moved; re-sending its current name lets bound editors
                // revert their text.
                if (_name != "..")
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        // The target is a sibling in the same parent directory. If something
                        // already exists there, nothing moves, but the typed name is still shown
                        // until the parent refresh restores the real file name. Path itself is not
                        // updated; the refresh removes this node and adds a new one for the moved
                        // item.
                        var path = System.IO.Path.Combine(Directory.GetParent(Path).FullName, name);
                        if (!System.IO.Directory.Exists(path) && !File.Exists(path))
                        {
                            if (System.IO.Directory.Exists(Path))
                                System.IO.Directory.Move(Path, path);
                            else if (File.Exists(Path))
                                System.IO.File.Move(Path, path);
                        }
                        
                        SetName(name);
                    }
                    else
                    {
                        // An empty name is rejected by re-announcing the old one.
                        SetName(_name);
                    }
                }else
                    SetName(_name);
                
            }
            catch (Exception ex)
            {
                // Failures such as a failed move are logged only, and the parent refresh below
                // still runs.
                LogManager.LogSilentError(ex);
            }finally
            {
                // A root has no parent, so nothing refreshes it and its displayed name keeps
                // whatever was set.
                if (Parent != null)
                {
                    Parent.RefreshChildren();
                }
            }
        }
    }
}
