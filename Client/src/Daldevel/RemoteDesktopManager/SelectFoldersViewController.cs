/*
 * Shows the folders of one repository as a tree and returns the chosen folder path in
 * SelectedFolder. The root node stands for the selected repository. Under it,
 * ExtractGroupFromConnections takes the engine's group list, starts from groups with no parent,
 * and lets GroupTreeNode.AddChildren attach each group under the node whose path equals its parent
 * path. Repository choices come lazily from AvailableRepositories, each tagged with the current
 * data source. OK and double-click both call SelectGroup, which copies the selected node's group
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Services.Models;
using CoreGraphics;
using Client.Services;
using Client.Services.ViewModels;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectFoldersViewController")]
    public partial class SelectFoldersViewController : BaseViewController
    {
        #region Fields

        private NSArray availableRepositories;
        private NSButton[] additionalButtons;
        private string repositoryId;

        /// <summary>
        /// Set through the exported selectedRepository key; BuildTree draws nothing while it is
        /// null.
        /// </summary>
        private PopUpRepositoryModel selectedRepository;

        #endregion Fields

        #region Constructors

        public SelectFoldersViewController(ObjCRuntime.NativeHandle handle) :
            base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public SelectFoldersViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectFoldersViewController() : base("SelectFoldersView", NSBundle.MainBundle)
        {
        }

        public SelectFoldersViewController(ConnectionEngine engine, string repositoryId) : base(engine, "SelectFoldersView", NSBundle.MainBundle)
        {
            this.repositoryId = repositoryId;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Null until AwakeFromNib creates the expand and collapse buttons.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => this.additionalButtons;

        /// <summary>
        /// Engine whose connections fill the tree; set to Engine in AwakeFromNib before the first
        /// build.
        /// </summary>
        public ConnectionEngine SelectedEngine { get; private set; }

         /// <summary>
         /// Group path of the chosen node, empty for the repository root; null until a selection is
         /// confirmed.
         /// </summary>
         public string SelectedFolder { get; private set; }

        public new SelectFoldersView View => (SelectFoldersView)base.View;
        #endregion Properties

        #region Private Properties
        [Export("availableRepositories")]
        private NSArray AvailableRepositories
        {
            get
            {
                // Built only once; every later read returns the same array, so later changes in
                // the context's repositories are not reflected.
                if (this.availableRepositories == null)
                {
                    this.availableRepositories = this.GetAvailableRepositories();
                }

                return this.availableRepositories;
            }
        }

        /// <summary>
        /// Private but exported so a binding can set it; the setter raises change notifications but
        /// does not rebuild the tree.
        /// </summary>
        [Export("selectedRepository")]
        private PopUpRepositoryModel SelectedRepository
        {
            get { return this.selectedRepository; }
            set
            {
                this.WillChangeValue("selectedRepository");
                this.selectedRepository = value;
                this.DidChangeValue("selectedRepository");
            }
        }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Title = UIResources.lblFolders;
            this.hvHeader.Image = ImageResources.GroupFolderLarge;

            NSButton expandAll = new NSButton()
            {
                Image = ImageResources.DashboardExpandAllSmall,
                ToolTip = UIResources.lblExpandAll,
                Bordered = true,
                BezelStyle = NSBezelStyle.Rounded,
            };

            EventSubscriptionHandler.RegisterEventHandler(
                this.ExpandAll,
                eventHandler => expandAll.Activated += eventHandler,
                eventHandler => expandAll.Activated -= eventHandler);

            NSButton collapseAll = new NSButton()
            {
                Image = ImageResources.DashboardCollapseAllSmall,
                ToolTip = UIResources.lblCollapseAll,
                Bordered = true,
                BezelStyle = NSBezelStyle.Rounded,
            };

            EventSubscriptionHandler.RegisterEventHandler(
                this.CollapseAll,
                eventHandler => collapseAll.Activated += eventHandler,
                eventHandler => collapseAll.Activated -= eventHandler);

            // Stored for AdditionalDialogControls, which hands these buttons to the dialog host.
            this.additionalButtons = new[] { expandAll, collapseAll };
 
            this.ovFolders.DoubleClick += this.SelectAndClose;

            // Must come before BuildTree, which reads its connections from SelectedEngine.
            this.SelectedEngine = this.Engine;

            // Builds only if a repository is already selected; otherwise the tree controller keeps
            // its existing content.
            this.BuildTree();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            // OK proceeds only when a group node is selected and its path has been stored.
            return this.SelectGroup();
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Runs only after the base release succeeds; a false return keeps the handler
            // attached.
            this.ovFolders.DoubleClick -= this.SelectAndClose;

            return true;
        }
        #endregion Methods

        #region Private Methods

        private void BuildTree()
        {
            if (this.SelectedRepository?.RepositoryEntity == null)
            {
                return;
            }

            // The root carries an empty group path, which is what SelectedFolder receives when the
            // root itself is chosen.
            GroupTreeNode root = new GroupTreeNode(this.SelectedRepository.RepositoryEntity, this.SelectedEngine);
            this.ExtractGroupFromConnections(root);

            // Content is replaced with a one-element array, so each build discards the previous
            // tree.
            this.tcFolders.Content = NSArray.FromNSObjects(new[] { root });
        }

        private void ExpandAll(object sender, EventArgs e)
        {
            this.ovFolders.ExpandAll();
        }

        private void CollapseAll(object sender, EventArgs e)
        {
            this.ovFolders.CollapseAll();
        }
        #endregion Private Methods

        #region PopupInformation method


        private NSArray GetAvailableRepositories()
        {
            RepositoryEntity[] repositories = this.Engine.Context.Repositories;
            Guid currentId = this.Engine.DataSource.ID;

            List<PopUpRepositoryModel> repositoryList = new List<PopUpRepositoryModel>();
            // The user's own repository is listed first, followed by every repository in the
            // context; each item records the current data source ID.
            repositoryList.Add(new PopUpRepositoryModel(this.Engine.UserEngine.Repository, currentId));
            foreach (RepositoryEntity rep in repositories)
            {
                repositoryList.Add(new PopUpRepositoryModel(rep, currentId));
            }
            return NSArray.FromNSObjects(repositoryList.ToArray());
        }

        /// <summary>
        /// Popup item exposing repositoryId and repositoryName to bindings while keeping the entity
        /// and the data source ID for code.
        /// </summary>
        private class PopUpRepositoryModel : NSObject
        {
            public PopUpRepositoryModel(RepositoryEntity repositoryEntity, Guid dataSourceId)
            {
                this.RepositoryEntity = repositoryEntity;
                this.DataSourceId = dataSourceId;
            }

            [Export("repositoryId")]
            public string RepositoryId => this.RepositoryEntity.IDString;

            [Export("repositoryName")]
            private string RepositoryName => this.RepositoryEntity.Name;

            public Guid DataSourceId { get; private set; }

            public RepositoryEntity RepositoryEntity { get; private set; }
        }

        #endregion

        #region Private Method

        private void ExtractGroupFromConnections(GroupTreeNode root)
        {
            Connection[] connections = this.SelectedEngine.Connections;

            // Each item's GroupMain is treated below as a backslash-separated path whose last
            // segment is the group's name.
            Connection[] groups = GroupConnectionManager.GetConnectionGroupList(this.SelectedEngine, connections, false, true).ToArray();

            foreach (Connection group in groups)
            {
                // A group whose full path equals its own name has no parent, so it becomes a
                // direct child of the root; deeper groups are reached through AddChildren.
                if (group.Name == group.GroupMain)
                {
                    GroupTreeNode child = new GroupTreeNode(group, this.SelectedEngine);
                    root.AddChildren(child, groups);
                }
            }
        }

        private bool SelectGroup()
        {
            if (this.tcFolders.SelectedObjects.Length == 0)
            {
                return false;
            }

            // The as-cast gives null for anything that is not a GroupTreeNode, which is then
            // treated as no selection.
            GroupTreeNode groupTreeNode = this.tcFolders.SelectedObjects[0] as GroupTreeNode;

            if (groupTreeNode == null)
            {
                return false;
            }

            this.SelectedFolder = groupTreeNode.Group;

            return true;
        }

        private void SelectAndClose(object sender, EventArgs e)
        {
            // Closes with OK only when there is a host and a node was stored; otherwise the
            // double-click does nothing.
            if (this.DialogHost != null && this.SelectGroup())
            {
                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }
        #endregion Private Method

        #region Private Class

        /// <summary>
        /// Tree node for the repository root or one group; its children, count, name, image and
        /// leaf keys feed the tree controller.
        /// </summary>
        private class GroupTreeNode : NSObject
        {
            #region Fields

            private readonly List<GroupTreeNode> children = new List<GroupTreeNode>();

            private ConnectionEngine engine;

            private string name;

            #endregion Fields

            #region Constructors

            public GroupTreeNode(RepositoryEntity entity, ConnectionEngine engine)
            {
                this.engine = engine;
                this.name = entity.Name;
                this.Group = string.Empty;
                this.Image = entity.SmallImage;
            }

            public GroupTreeNode(Connection connection, ConnectionEngine engine)
            {
                this.engine = engine;
                this.name = connection.Name;
                // Full path such as A\B, later compared with parent paths in AddChildren and
                // returned as SelectedFolder.
                this.Group = connection.GroupMain;
                this.Image = connection.GetSmallImage(engine);
            }
            #endregion Constructors

            #region Properties

            [Export("children")]
            public GroupTreeNode[] Children => this.children.ToArray();

            [Export("count")]
            public int Count => this.children.Count();

            [Export("name")]
            public string ConnectionName => this.name;

            public string Group { get; private set; }

            [Export("image")]
            public NSImage Image { get; private set; }

            /// <summary>
            /// A node with no children shows as a leaf, so an empty group cannot be expanded.
            /// </summary>
            [Export("leaf")]
            private bool Leaf => this.children.Count() <= 0;

            #endregion Properties

            #region Methods

            /// <summary>
            /// Attaches child to this node, then scans the whole group list for groups whose parent
            /// path equals child.Group and attaches them under child recursively. Every level
            /// rescans the full list, so the work grows with the number of groups times the number
            /// of nodes.
            /// </summary>
            public void AddChildren(GroupTreeNode child, Connection[] groups)
            {
                this.children.Add(child);

                foreach (Connection connection in groups)
                {
                    string connectionGroup = connection.GroupMain;
                    // The last segment is the group's own name, and the others, joined back with
                    // backslashes, form its parent path: for A\B\C the name is C and the parent
                    // path is A\B.
                    string[] splittedGroup = connectionGroup.Split('\\');
                    string name = splittedGroup.Last();

                    string thisGroup = string.Empty;

                    // Skips any group whose own name equals the child's name; this includes the
                    // child itself, so it is never added below itself.
                    if (child.ConnectionName == name)
                    {
                        continue;
                    }

                    // Single-segment groups keep an empty parent path, which only matches a child
                    // whose Group is empty.
                    if (splittedGroup.Length > 1)
                    {
                        for (int i = 0; i < splittedGroup.Length - 1; i++)
                        {
                            thisGroup += splittedGroup[i] + "\\";
                        }

                        thisGroup = thisGroup.TrimEnd('\\');
                    }

                    // On a matching parent path the group becomes a child of child, for example
                    // A\B\C under the node whose Group is A\B.
                    if (thisGroup == child.Group)
                    {
                        child.AddChildren(new GroupTreeNode(connection, this.engine), groups);
                    }
                }
            }
            #endregion Methods
        }
        #endregion Private Class
    }
}
