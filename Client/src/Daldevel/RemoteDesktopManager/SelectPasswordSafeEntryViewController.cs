/*
 * Shows the entries of one password-safe database as a tree grouped by folder and lets the user
 * pick a single credential. The constructor taking a database path creates the PasswordSafeReader
 * and takes the tree's root name from the file name. AwakeFromNib sets up the header, watches the
 * tree controller's selection to enable the dialog's OK button, and builds the tree.
 * RefreshDataSource rebuilds the whole tree from the reader each time it runs, and it runs again
 * whenever Filter changes. PasswordSafeUuid and PasswordSafeName report the selected credential,
 * or null when nothing or a folder is selected.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register ("SelectPasswordSafeEntryViewController")]
    public class SelectPasswordSafeEntryViewController : BaseViewController
    {
        /// <summary>
        /// File name of the database without its extension, used as the label of the tree's root
        /// group node.
        /// </summary>
        private readonly string _passwordSafeName;
        private readonly PasswordSafeReader _passwordSafeReader;
        private string _filter;

        [Foundation.Export("filter")]
        private string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Raises the key-value change notifications around the assignment so bound
                // controls see the new text, then rebuilds the tree at once with no delay, so each
                // change rereads all entries from the reader.
                this.WillChangeValue("filter");
                _filter = value;
                this.DidChangeValue("filter");
                this.RefreshDataSource(true);
            }
        }

        public SelectPasswordSafeEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public SelectPasswordSafeEntryViewController(NSCoder coder): base(coder)
        {
        }

        /// <summary>
        /// Leaves the reader null, so RefreshDataSource returns without building any tree.
        /// </summary>
        public SelectPasswordSafeEntryViewController() : base("SelectPasswordSafeEntryViewController", NSBundle.MainBundle)
        {
        }

        public SelectPasswordSafeEntryViewController(string passwordSafeDatabase) : base("SelectPasswordSafeEntryViewController", NSBundle.MainBundle)
        {
            _passwordSafeReader = new PasswordSafeReader(passwordSafeDatabase);
            _passwordSafeName = Path.GetFileNameWithoutExtension(passwordSafeDatabase);
        }

        public PasswordSafeReader PasswordSafeReader
        {
            get
            {                
                return _passwordSafeReader;
            }
        }

        public string PasswordSafeUuid
        {
            get
            {
                // Only the first selected object is used; a selected GroupNode fails the cast and
                // gives null.
                if (this.tcEntries.SelectedObjects.Any())
                {
                    return (this.tcEntries.SelectedObjects[0] as CredentialNode)?.Uuid;                    
                }
                return null;
            }
        }

        public string PasswordSafeName
        {
            get
            {
                if (this.tcEntries.SelectedObjects.Any())
                {
                    // This is the node's displayed name, which for a credential still carries its
                    // bracketed detail text.
                    return (this.tcEntries.SelectedObjects[0] as CredentialNode)?.Name;
                }
                return null;
            }
        }

        public new SelectPasswordSafeEntryView View
        {
            get
            {
                return (SelectPasswordSafeEntryView)base.View;
            }
        }

        private KeyValuePair<string, string>[] _entries;

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSOutlineView ovEntries { get; set; }

        [Outlet]
        private NSTreeController tcEntries { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.NSImage = Managers.ImageResources.CredentialPasswordSafeLarge.ToNSImage();
            hvHeaderView.Title = Properties.UIResources.FrmSelectPasswordSafeEntry_WizardTitle;

            // Runs on each change of the tree controller's selection, so the OK button is enabled
            // only while a credential node is selected; without a dialog host nothing is toggled.
            this.ObservingHandler.StartObserving(this.tcEntries, "selectionIndexes", NSKeyValueObservingOptions.New, (keypath, ofObject, change) => 
            {
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = this.PasswordSafeUuid != null;
                }
            });
            this.RefreshDataSource(false);
        }


        /// <summary>
        /// Walks from root along a backslash-separated group path, creating any missing GroupNode
        /// on the way, and returns the deepest node. The first segment is skipped because root
        /// already stands for it, and an empty group becomes "ROOT", a single segment that maps to
        /// root itself. Example: "Safe\Servers\Web\" trims to "Safe\Servers\Web", giving Servers
        /// and then Web below root. Children are matched by exact, case-sensitive name.
        /// </summary>
        private TreeNode GetNodeForGroup(TreeNode root, string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                group = @"ROOT";
            }

            group = group.TrimEnd('\\');
            var split = group.Split('\\').Skip(1).ToArray();

            foreach (var id in split)
            {
                var exist = root.Children.FirstOrDefault(x => x.Name == id);
                if (exist == null)
                {
                    exist = new GroupNode { Name = id };
                    root.AddChild(exist);
                }
                root = exist;
            }
            return root;
        }

        private void RefreshDataSource(bool resetScroll)
        {
            if (_passwordSafeReader == null)
            {
                return;
            }

            // Each Key is later stored as a credential's Uuid, and each Value is parsed as a path
            // plus optional bracketed details.
            _entries = _passwordSafeReader.GetEntries();

            //reinit groups

            this.tcEntries.Content = new NSMutableArray();

            // A fresh root replaces the old tree on every refresh, so no nodes from earlier
            // refreshes are reused.
            var root = new GroupNode { Name = _passwordSafeName };

            foreach (var entry in _entries)
            {
                // Matching ignores case through ToUpper and looks anywhere in the whole entry
                // text, including its group path and bracketed details.
                if (!String.IsNullOrEmpty(Filter))
                {
                        if (!entry.Value.ToUpper().Contains(Filter.ToUpper()))
                    {
                        continue;
                    }
                }

                var name = entry.Value;
                var details = string.Empty;
                // Text after the first '[' is split off as details, e.g. "Servers\Web[admin]"
                // gives name "Servers\Web" and details "admin]"; the '[' is put back below so the
                // shown name keeps it.
                if (name.Contains(@"["))
                {
                    var schemaSplit = name.Split(new char[] { '[' });
                    details = schemaSplit[1];
                    name = schemaSplit[0];
                }

                var group = Kernel.FileService.GetDirectoryName(name);

                var entryName = FileManager.GetFileName(name);

                TreeNode ench = null;

                // Only entries with non-empty details become CredentialNodes; the others still
                // have their group path created by GetNodeForGroup below but add no leaf.
                if (!string.IsNullOrEmpty(details))
                {
                    entryName += @"[" + details;
                    ench = new CredentialNode { Name = entryName, Uuid = entry.Key };
                }
                
                var node = this.GetNodeForGroup(root, group);

                if (ench != null)
                {
                    node?.AddChild(ench);
                }

            }
            // The root is the controller's single top-level object; ExpandItem with null and true
            // expands every level.
            tcEntries.AddObject(root);

            ovEntries.ExpandItem(null, true);
        }

        /// <summary>
        /// Disposes each outlet and clears its reference, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (ovEntries != null)
            {
                ovEntries.Dispose();
                ovEntries = null;
            }

            if (tcEntries != null)
            {
                tcEntries.Dispose();
                tcEntries = null;
            }
        }

        /// <summary>
        /// Folder node; its icon is created once and shared by every instance.
        /// </summary>
        private class GroupNode : TreeNode
        {
            private static readonly NSImage _icon = ImageResources.GroupFolderSmall.ToNSImage();
            public GroupNode()
            {

            }

            public override NSImage Image
            {
                get
                {
                    return _icon;
                }
            }
        }

        /// <summary>
        /// Selectable credential node whose Uuid holds the reader's entry key.
        /// </summary>
        private class CredentialNode : TreeNode
        {
            private static readonly NSImage _icon = ImageResources.RibbonCredentialsSmall.ToNSImage();
            private string _uuid;

            public CredentialNode()
            {

            }

            public override NSImage Image
            {
                get
                {
                    return _icon;
                }
            }

            public string Uuid
            {
                get
                {
                    return _uuid;
                }
                set
                {
                    _uuid = value;
                }
            }
        }

        /// <summary>
        /// Base node read through the exported key-value names image, children, count, leaf and
        /// name. Children returns a new array copy on each read, so only AddChild changes the list;
        /// a node with no children reports leaf as true, an empty group included.
        /// </summary>
        private abstract class TreeNode : NSObject
        {
            private string _name = null;
            private List<TreeNode> _children = new List<TreeNode>();

            [Foundation.Export("image")]
            public abstract NSImage Image
            {
                get;
            }

            [Foundation.Export("children")]
            public TreeNode[] Children
            {
                get
                {
                    return _children.ToArray();
                }
            }

            [Foundation.Export("count")]
            public int Count
            {
                get
                {
                    return _children.Count;
                }
            }

            [Foundation.Export("leaf")]
            public bool IsLeaf
            {
                get
                {
                    return _children.Count == 0;
                }
            }

            [Foundation.Export("name")]
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }

            public void AddChild(TreeNode child)
            {
                _children.Add(child);
            }
        }
    }
}
