/*
 * Shows the given connections as a tree under a root node for one repository and lets the user
 * pick a single entry, whose connection is then exposed as SelectedHubEntry. BuildTree filters the
 * list by the search text and hands the result to the root node. The root sorts it and files each
 * entry into nested folder nodes built from its backslash-separated group, and the tree controller
 * then shows the root expanded. A key-value observer on the tree controller's selection enables OK
 * only while the selected node carries a connection. OK and double-click both go through
 * SelectDaldevelHubNode, and every change of the search text rebuilds the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using CoreGraphics;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SelectDaldevelPamHubEntryViewController")]
    public partial class SelectDaldevelPamHubEntryViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Source list supplied by the caller; BuildTree only reads it and sorts a filtered copy,
        /// so the order of this list is left as given.
        /// </summary>
        private readonly List<Connection> connections;

        /// <summary>
        /// Created with the controller but only configured in AwakeFromNib; it reaches the dialog
        /// host through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton butCollapseAll = new NSButton();

        private readonly NSButton butExpandAll = new NSButton();

        /// <summary>
        /// Gives the root node its name and ID; SelectDaldevelHubNode compares against this ID to
        /// refuse the root as a choice.
        /// </summary>
        private readonly RepositoryEntity repository;

        /// <summary>
        /// Backing store for the observed searchField key; null or empty means no filtering.
        /// </summary>
        private string searchField;
        #endregion Fields

        #region Constructors

        public SelectDaldevelPamHubEntryViewController(ObjCRuntime.NativeHandle handle) :
            base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public SelectDaldevelPamHubEntryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Keeps the caller's list and repository by reference; the tree is not built until
        /// AwakeFromNib.
        /// </summary>
        public SelectDaldevelPamHubEntryViewController(ConnectionEngine engine, List<Connection> connections, Business.Entities.RepositoryEntity repositoryEntity) : base(engine, "SelectDaldevelHubEntryView", NSBundle.MainBundle)
        {
            this.connections = connections;
            this.repository = repositoryEntity;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// A new array is returned on each read, but it always holds the same two button instances.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { this.butExpandAll, this.butCollapseAll };

        public Connection SelectedHubEntry { get; internal set; }

        public new SelectDaldevelPamHubEntryView View => (SelectDaldevelPamHubEntryView)base.View;

        /// <summary>
        /// Exported under the key searchField so a binding can set it; each assignment raises the
        /// change notifications and then rebuilds the whole tree, even when the value is unchanged.
        /// </summary>
        [Export("searchField")]
        private string SearchField
        {
            get => this.searchField;
            set
            {
                this.WillChangeValue("searchField");
                this.searchField = value;
                this.DidChangeValue("searchField");
                this.BuildTree();
            }
        }

        #endregion Properties

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.butExpandAll.Title = UIResources.lblExpandAll;
            this.butExpandAll.BezelStyle = NSBezelStyle.Rounded;
            this.butExpandAll.Bordered = true;
            this.butExpandAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            this.butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
            this.butExpandAll.Activated += this.butExpandAll_Activated;

            this.butCollapseAll.Title = UIResources.lblCollapseAll;
            this.butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
            this.butCollapseAll.Bordered = true;
            this.butCollapseAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            this.butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
            this.butCollapseAll.Activated += this.butCollapseAll_Activated;

            this.hvHeader.Title = StaticResources.HubBusiness;
            this.hvHeader.Image = ImageResources.CredentialHubLarge;

            // Builds the initial tree before the selection observer is attached below; Refresh
            // adds nothing when there are no connections.
            Refresh();

            // From here on every change of selectionIndexPaths runs SelectedNodeChanged, which
            // keeps the OK button in step with the selection.
            this.tcHubCredentials.StartObserving("selectionIndexPaths", NSKeyValueObservingOptions.New, this.SelectedNodeChanged);
            this.ovHubCredentials.DoubleClick += this.CloseOnDoubleClick;

            // OK starts disabled and is enabled only when a node with a connection becomes
            // selected.
            this.DialogHost.OKButton.Enabled = false;
        }
        
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            // The base check runs first; OK is allowed only when a real entry could be stored in
            // SelectedHubEntry.
            return this.SelectDaldevelHubNode();
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Unhooked only when the base release succeeds; a false return leaves the handler
            // attached.
            this.ovHubCredentials.DoubleClick -= this.CloseOnDoubleClick;

            return true;
        }

        /// <summary>
        /// Returns true and stores the connection only for a leaf entry. No selection, the root
        /// (its ID equals the repository ID) and folder nodes (Connection null, ID Guid.Empty) all
        /// give false and leave SelectedHubEntry as it was.
        /// </summary>
        public bool SelectDaldevelHubNode()
        {
            if (this.tcHubCredentials.SelectedObjects.Length < 1)
            {
                return false;
            }
            
            // The tree controller holds only DaldevelHubNode objects, so this cast is expected
            // to succeed.
            DaldevelHubNode hubItem = this.tcHubCredentials.SelectedObjects[0] as DaldevelHubNode;

            if (hubItem.ID == this.repository.ID)
            {
                return false;
            }

            if (hubItem.Connection == null)
            {
                return false;
            }
            this.SelectedHubEntry = hubItem.Connection;

            return true;
        }
        #endregion Methods

        #region Methods: Links

        partial void butRefresh_Click(NSObject sender)
        {
            this.Refresh();
            // Refresh returns early without rebuilding when the list is null or empty, in which
            // case this only expands the tree already shown.
            this.butExpandAll_Activated(this, new EventArgs());
        }
        #endregion

        #region Private Method

        private void BuildTree()
        {
            // Replacing Content with an empty array drops the previous root before the new one is
            // added, so a rebuild never shows two roots.
            this.tcHubCredentials.Content = new NSMutableArray();
            DaldevelHubNode root = new DaldevelHubNode(this.repository, this);

            List<Connection> connections = new List<Connection>();
            foreach (Connection connection in this.connections)
            {
                // Hub connections always pass, whatever the search text; others pass when their
                // name contains the text, compared after lowercasing both, so searching "srv"
                // keeps "WebSRV01".
                if (string.IsNullOrEmpty(this.SearchField) || connection.ConnectionType == ConnectionType.Hub ||
                    connection.Name.ToLower().Contains(this.SearchField.ToLower()))
                {
                    connections.Add(connection);
                }
            }
            
            // BuildTreeFromRoot sorts this filtered list in place, which is why a fresh list is
            // used instead of the field.
            root.BuildTreeFromRoot(connections);
            this.tcHubCredentials.AddObject(root);
            // The root is expanded first, then every level is opened through the expand-all
            // handler.
            this.ovHubCredentials.ExpandItem(root, false);
            this.butExpandAll_Activated(this, new EventArgs());
        }

        private void butCollapseAll_Activated(object sender, EventArgs e)
        {
            this.ovHubCredentials.CollapseAll();
        }

        private void butExpandAll_Activated(object sender, EventArgs e)
        {
            this.ovHubCredentials.ExpandAll();
        }

        private void CloseOnDoubleClick(object sender, EventArgs e)
        {
            // Closes with OK only when the selection is a selectable entry; otherwise the dialog
            // stays open.
            if (this.SelectDaldevelHubNode())
            {
                this.DialogHost.Close(DialogResult.OK);
            }
        }
        
        private void Refresh()
        {
            // A null or empty list skips BuildTree entirely, so no root node is added.
            if (this.connections == null || this.connections.Count < 1)
            {
                return;
            }
            this.BuildTree();
        }

        /// <summary>
        /// Key-value observing callback for selectionIndexPaths; the change dictionary is not used,
        /// and the current selection is read directly from the tree controller.
        /// </summary>
        private void SelectedNodeChanged(string keyPath, NSObject observable, NSDictionary change)
        {
            if (this.tcHubCredentials.SelectedObjects.Length != 0)
            {
                DaldevelHubNode selectedHubEntry = this.tcHubCredentials.SelectedObjects[0] as DaldevelHubNode;
                if (this.DialogHost != null)
                {
                    // Folder and root nodes have no connection, so selecting them disables OK.
                    this.DialogHost.OKButton.Enabled = selectedHubEntry.Connection != null;
                }
            }
            else
            {
                this.DialogHost.OKButton.Enabled = false;
            }
        }
        
        #endregion Private Method

        #region Private Classes

        /// <summary>
        /// Tree node exposed to the tree controller and outline view through the exported keys
        /// children, count, leaf, name and image. A node is either the repository root, a folder
        /// made from one group segment, or a leaf wrapping a connection.
        /// </summary>
        private class DaldevelHubNode : NSObject
        {
            #region Fields

            /// <summary>
            /// Needed only so Image can reach the controller's Engine.
            /// </summary>
            private readonly SelectDaldevelPamHubEntryViewController container;

            private readonly List<DaldevelHubNode> children = new List<DaldevelHubNode>();

            private readonly bool leaf;

            private string name;

            #endregion Fields

            #region Constructors

            /// <summary>
            /// Root node: takes its name and ID from the repository and has no connection.
            /// </summary>
            public DaldevelHubNode(RepositoryEntity repositoryEntity, SelectDaldevelPamHubEntryViewController container)
            {
                this.container = container;
                this.name = repositoryEntity.DisplayName;
                this.ID = repositoryEntity.ID;
                this.Connection = null;
                this.leaf = false;

            }

            /// <summary>
            /// Leaf node for a connection; pathName and position are accepted but not stored.
            /// </summary>
            public DaldevelHubNode(Connection entry, string pathName, int position, SelectDaldevelPamHubEntryViewController container)
            {
                this.container = container;
                this.name = entry.Name;
                this.ID = entry.ID;
                this.Connection = entry;
                this.leaf = true;
            }

            /// <summary>
            /// Folder node: its ID is Guid.Empty and fullName and position are not stored, so
            /// folders differ from entries only by having a null Connection.
            /// </summary>
            public DaldevelHubNode(string name, string fullName, int position, SelectDaldevelPamHubEntryViewController container)
            {
                this.container = container;
                this.name = name;
                this.ID = Guid.Empty;
                this.leaf = false;
                this.Connection = null;
            }

            #endregion Constructors

            #region Properties

            /// <summary>
            /// Returns a new array copy on each read, so changing that array does not change the
            /// node.
            /// </summary>
            [Export("children")]
            public DaldevelHubNode[] Children => this.children.ToArray();

            public Connection Connection { get; private set; }

            [Export("count")]
            public int Count => this.children.Count;

            [Export("leaf")]
            public bool Leaf => this.leaf;

            public string EntryDefinitionKey { get; private set; }

            [Export("image")]
            private NSImage Image
            {
                get
                {
                    // Root and folder nodes, which have no connection, use the folder icon;
                    // entries ask their connection for its small image through the controller's
                    // engine.
                    if (this.Connection == null)
                    {
                        return ImageResources.GroupFolderSmall;
                    }

                    return this.Connection.GetSmallImage(this.container.Engine).ToNSImage();
                }
            }

            [Export("name")]
            public string Name
            {
                get => this.name;
                set
                {
                    this.WillChangeValue("name");
                    this.name = value;
                    this.DidChangeValue("name");
                }
            }

            public Guid ID { get; private set; }

            #endregion Properties

            #region Methods

            /// <summary>
            /// Consumes one group segment per level. With no segments left, the node is attached
            /// here; otherwise the first segment names a folder child that is reused if present or
            /// created, and the rest is passed down. For the path A\B, the entry ends up at root,
            /// then A, then B.
            /// </summary>
            public void BuildNode(DaldevelHubNode connection, string[] splittedGroup)
            {
                if (splittedGroup.Length == 0)
                {
                    this.children.Add(connection);
                }
                else
                {
                    List<string> remaining = splittedGroup.ToList();
                    string folderName = splittedGroup[0];

                    remaining.RemoveAt(0);

                    // Only folders match, so an entry that shares the segment name is never used
                    // as a parent.
                    DaldevelHubNode folder = this.FindGroup(folderName);

                    if (folder != null)
                    {
                        folder.BuildNode(connection, remaining.ToArray());
                    }
                    else
                    {
                        DaldevelHubNode child = new DaldevelHubNode(folderName, folderName, 2, this.container);
                        this.children.Add(child);
                        child.BuildNode(connection, remaining.ToArray());
                    }
                }
            }

            /// <summary>
            /// Sorts the given list in place with ConnectionComparer, so children are added in that
            /// order: grouped entries before ungrouped, Hub before others, then by name.
            /// </summary>
            public void BuildTreeFromRoot(List<Connection> allConnections)
            {
                ConnectionComparer comparer = new ConnectionComparer();
                allConnections.Sort(comparer);

                foreach (Connection connection in allConnections)
                {
                    string fullGroup = connection.Group;
                    DaldevelHubNode hubItem = new DaldevelHubNode(connection, fullGroup, 1, this.container);

                    if (!string.IsNullOrEmpty(fullGroup))
                    {
                        // Hub connections that have a group are not added anywhere; only ungrouped
                        // ones reach the tree, directly under this node.
                        if (connection.ConnectionType != ConnectionType.Hub)
                        {
                            // Trailing separators are removed so "A\B\" yields the segments A and
                            // B rather than a final empty folder; two adjacent separators inside
                            // the path still give an empty segment, which becomes a folder with an
                            // empty name.
                            fullGroup = fullGroup.TrimEnd('\\');
                            string[] group = fullGroup.Split("\\", StringSplitOptions.None);
                            this.BuildNode(hubItem, group);
                        }
                    }
                    else
                    {
                        this.BuildNode(hubItem, new string[0]);
                    }
                }
            }

            /// <summary>
            /// Searches a copy of the children for a folder (Connection null) with exactly this
            /// name; the string comparison is case-sensitive.
            /// </summary>
            private DaldevelHubNode FindGroup(string folderName)
            {
                return this.Children.FirstOrDefault(x => x.Name == folderName && x.Connection == null);
            }

            #endregion Methods

            private class ConnectionComparer : IComparer<Connection>
            {
                #region Public Methods

                /// <summary>
                /// Orders grouped connections before ungrouped ones, then Hub connections before
                /// others, then names by ordinal comparison; for two ungrouped non-Hub entries
                /// "Zeta" sorts before "alpha" because uppercase letters come first in ordinal
                /// order.
                /// </summary>
                public int Compare(Connection x, Connection y)
                {
                    if ((x == null && y == null) || (x != null && y == null))
                    {
                        return -1;
                    }
                    if (x == null)
                    {
                        return 1;
                    }
                    if (!string.IsNullOrEmpty(x.Group) && string.IsNullOrEmpty(y.Group))
                    {
                        return -1;
                    }
                    if (string.IsNullOrEmpty(x.Group) && !string.IsNullOrEmpty(y.Group))
                    {
                        return 1;
                    }
                    if (x.ConnectionType == ConnectionType.Hub && y.ConnectionType != ConnectionType.Hub)
                    {
                        return -1;
                    }
                    if (x.ConnectionType != ConnectionType.Hub && y.ConnectionType == ConnectionType.Hub)
                    {
                        return 1;
                    }

                    return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
                }

                #endregion Public Methods
            }
        }
        #endregion Private Classes
    }
}
