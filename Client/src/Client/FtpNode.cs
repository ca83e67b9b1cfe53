/*
 * Represents one entry of a remote file tree as a key-value-observable NSObject whose exported
 * properties AppKit views can bind to. A node with Leaf false asks for its contents by raising a
 * refresh callback from RefreshChildren(). The caller then supplies the results through
 * RefreshChildren(nodes), which merges them into the existing children, so nodes that match by
 * Path keep their object identity. Setters bracket each change with WillChangeValue/DidChangeValue
 * so observers see updates. Edits to Name go through a rename callback, and a rejected or failed
 * rename announces the old name again.
 */
using System;
using System.Linq;
using AppKit;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;

namespace Client
{
    public class FtpNode : NSObject
    {
        /// <summary>
        /// Carries the requested name to the rename handler before the node's own name changes.
        /// </summary>
        public class RenameEventArgs : EventArgs
        {
            public RenameEventArgs(string newName)
            {
                this.NewName = newName;
            }

            public string NewName { get; private set; }
        }

        /// <summary>
        /// Raised by RefreshChildren() and subscribed once by the private constructor that every
        /// public constructor chains to.
        /// </summary>
        private readonly EventHandler onRefreshChildren;
        private readonly EventHandler<RenameEventArgs> onRename;
        /// <summary>
        /// Set only by the constructor that takes a size and a date, and the only thing that makes
        /// LastModifiedFormatted return a date.
        /// </summary>
        private readonly bool isDateTimeFolder;
        private bool canRename = false;
        private NSImage icon;
        /// <summary>
        /// Stored inverted: this field holds the opposite of the Leaf property, so true here means
        /// Leaf is false. NameComparer reads the field directly.
        /// </summary>
        private bool leaf;
        private bool loading = false;
        private string name;
        private long sizeValue;
        private bool isRoot;

        private readonly NSMutableArray children = new NSMutableArray();

        private DateTime lastModified = DateTime.MinValue;

        /// <summary>
        /// Creates a root node with no parent and no rename handler. IsRoot keeps CanRename false,
        /// and the null Parent makes SetName reject renames.
        /// </summary>
        public FtpNode(string name, string path, NSImage icon, EventHandler onRefreshChildrenHandle) : this(onRefreshChildrenHandle)
        {
            SetName(name);
            this.Path = path;
            this.Icon = icon;
            this.Leaf = false;
            this.Parent = null;
            this.IsRoot = true;
        }

        public FtpNode(string name, string path, NSImage icon, FtpNode parent, EventHandler onRefreshChildrenHandle, EventHandler<RenameEventArgs> onRenameHandle) : this(onRefreshChildrenHandle)
        {
            SetName(name);
            this.Path = path;
            this.Icon = icon;
            this.Leaf = false;
            this.Parent = parent;
            this.IsRoot = false;
            this.onRename += onRenameHandle;
        }

        /// <summary>
        /// The only constructor that leaves Leaf true, so only these nodes report a size. The other
        /// constructors set Leaf false, which also resets the size to -1.
        /// </summary>
        public FtpNode(string name, string path, NSImage icon, FtpNode parent, long size, DateTime lastModified, EventHandler onRefreshChildrenHandle, EventHandler<RenameEventArgs> onRenameHandle) : this(onRefreshChildrenHandle)
        {
            SetName(name);
            this.Path = path;
            this.Icon = icon;
            this.Leaf = true;
            this.Parent = parent;
            SetSize(size);
            this.isDateTimeFolder = true;
            this.SetLastModified(lastModified);
            this.IsRoot = false;
            this.onRename += onRenameHandle;
        }

        private FtpNode(EventHandler onRefreshChildrenHandle)
        {
            this.onRefreshChildren += onRefreshChildrenHandle;
        }

        [Export("canRename")]
        public bool CanRename
        {
            get
            {
                // Root nodes never report themselves as renamable, whatever value was assigned.
                return canRename
                       && !IsRoot;
            }
            set
            {
                WillChangeValue("canRename");
                canRename = value;
                DidChangeValue("canRename");
            }
        }

        [Export("children")]
        public NSArray Children
        {
            get { return children; }
        }

        [Export("childrenCount")]
        public nuint ChildrenCount
        {
            get { return children.Count; }
        }

        public string FormattedFolderPath
        {
            get
            {
                if (Path == null)
                {
                    return null;
                }

                // Nodes with Leaf true keep their path unchanged, and any other path gets a
                // trailing slash, so /pub becomes /pub/ while /pub/ stays as it is.
                if (Leaf 
                    || Path.EndsWith("/", StringComparison.InvariantCulture))
                {
                    return Path;
                }

                return $"{Path}/";
            }
        }

        [Export("icon")]
        public NSImage Icon
        {
            get { return icon; }
            set
            {
                WillChangeValue("icon");
                icon = value;
                DidChangeValue("icon");
            }
        }

        public bool IsRoot
        {
            get { return isRoot; }
            set { this.isRoot = value; }
        }

        [Export("lastModified")]
        public string LastModifiedFormatted
        {
            get
            {
                if (!this.isDateTimeFolder)
                {
                    return String.Empty;
                }

                return FormatManager.FormatDateTime(lastModified);
            }
        }

        [Export("leaf")]
        public bool Leaf
        {
            get { return !leaf; }
            set
            {
                WillChangeValue("leaf");
                // Inverts on store, and when Leaf is set false the size is reset to -1 after the
                // notification.
                leaf = !value;
                DidChangeValue("leaf");

                if (leaf)
                {
                    SetSize(-1);
                }
            }
        }

        [Export("loading")]
        public bool Loading
        {
            get { return loading; }
            set
            {
                WillChangeValue("loading");
                loading = value;
                DidChangeValue("loading");
            }
        }

        [Export("name")]
        public string Name
        {
            get { return name; }
            set { SetName(value, true); }
        }

        [Export("nameComparer")]
        public string NameComparer
        {
            get {
                // Nodes whose Leaf property is false get the AZZZZ prefix, and nodes with Leaf
                // true return the bare name.
                return (this.leaf ? "AZZZZ" : "" ) + this.Name;
            }
        }

        public FtpNode Parent { get; set; }

        public string Path { get; set; }

        public bool RefreshOnExpand { get; set; } = true;

        [Export("size")]
        public string SizeFormatted
        {
            get
            {
                // Only nodes with Leaf true show a size; the others return an empty string.
                if (!Leaf)
                {
                    return String.Empty;
                }

                return FormatManager.FormatByteToString(sizeValue);
            }
        }

        [Export("sizeValue")]
        private long SizeValue
        {
            get { return sizeValue; }
        }

        public void RefreshChildren()
        {
            // Only nodes with Leaf false request contents. Loading stays true until
            // RefreshChildren(nodes) clears it in its finally block.
            if (!Leaf)
            {
                if (onRefreshChildren != null)
                {
                    UIService.Invoke(() => Loading = true);
                    onRefreshChildren(this, EventArgs.Empty);
                }
            }
        }

        public void RefreshChildren(FtpNode[] nodes)
        {
            // Both keys are announced before any change and closed in reverse order in the finally
            // block, so observers get a matched pair even if the merge throws.
            WillChangeValue("children");
            WillChangeValue("childrenCount");

            try
            {
                // OrderBy is stable, so the second sort groups by Leaf, false first, while keeping
                // name order within each group.
                nodes = nodes.OrderBy(x => x.Name).OrderBy(x => x.Leaf).ToArray();

                // Children are matched to the new list by Path through Equals(FtpNode), and
                // unmatched ones are detached and removed. The count is unsigned, so the reverse
                // loop relies on the int cast: decrementing 0 wraps around, and the cast reads the
                // result as -1, which ends the loop.
                if (children.Count > 0)
                {
                    // We delete the child that don't exist anymore, by iterating
                    // in reverse to avoid exceptions.
                    for (nuint i = (children.Count - 1); (int)i >= 0; i--)
                    {
                        FtpNode child = children.GetItem<FtpNode>(i);

                        if (nodes.FirstOrDefault(x => x.Equals(child)) == null)
                        {
                            child.Parent = null;
                            children.RemoveObject((int)children.IndexOf(child));
                        }
                    }
                }

                // A child at the same index that matches the new node is updated in place, keeping
                // the existing object. Otherwise the new node is inserted there and later children
                // shift right. For example, children A, C with new list A, B, C update A, insert B
                // at index 1, then find C at index 2 and update it.
                for (int i = 0; i < nodes.Length; i++)
                {
                    FtpNode node = nodes[i];
                    // An index past the end yields null, so the remaining new nodes are appended
                    // by Insert.
                    FtpNode child = children.Count > 0 && (int)children.Count > i ? children.GetItem<FtpNode>((nuint) i) : null;

                    if (child != null)
                    {
                        if (node.Equals(child))
                        {
                            child.SetName(node.Name);
                            child.Icon = node.Icon;
                            child.Leaf = node.Leaf;
                            child.SetSize(node.SizeValue);
                            child.SetLastModified(node.lastModified);
                            continue;
                        }
                    }

                    children.Insert(node, i);
                }
            }
            finally
            {
                DidChangeValue("childrenCount");
                DidChangeValue("children");
                Loading = false;
            }
        }

        public void SetLastModified(DateTime date)
        {
            WillChangeValue("lastModified");
            WillChangeValue("lastModifiedValue");
            lastModified = date;
            DidChangeValue("lastModifiedValue");
            DidChangeValue("lastModified");
        }

        /// <summary>
        /// Without rename the name is set directly. With rename, as used by the Name setter, the
        /// change is accepted only when the current name is not .., the new one is non-empty and
        /// the node has a parent. Otherwise the old name is set again, and the notification that
        /// follows makes bound views show it again.
        /// </summary>
        public void SetName(string name, bool rename = false)
        {
            if (!rename)
            {
                WillChangeValue("name");
                this.name = name;
                DidChangeValue("name");
                return;
            }

            try
            {
                if (this.name != "..")
                {
                    if (!String.IsNullOrEmpty(name) && this.Parent != null)
                    {
                        if (onRename != null)
                        {
                            // The handler runs before the local name changes. If it throws, the
                            // name stays as it was, the error is logged and the old name is shown again.
                            onRename(this, new RenameEventArgs(name));
                        }

                        SetName(name);
                        return;
                    }
                }

                SetName(this.name);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                SetName(this.name);
            }
        }

        public void SetSize(long size)
        {
            // SizeFormatted is derived from sizeValue, so both keys are notified.
            WillChangeValue("size");
            WillChangeValue("sizeValue");
            sizeValue = size;
            DidChangeValue("sizeValue");
            DidChangeValue("size");
        }

        protected virtual bool Equals(FtpNode node)
        {
            if (node == null)
            {
                return false;
            }

            // Identity rests on Path alone, compared with ordinal string equality, so two nodes
            // with null paths count as equal.
            return String.Equals(Path, node.Path);
        }
    }
}
