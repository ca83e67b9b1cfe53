/*
 * Drives an outline view of connections: a tree controller binds to the model's tree nodes, and
 * the outline view shows that controller's content and selection. Selection properties read the
 * right-clicked row first and otherwise the tree controller's selected objects. They then map each
 * node by its tag's type: a Connection, a backslash-separated group path string, an int root code,
 * or a custom folder. Loading goes through LoadConnectionListPrivate, which saves scroll and
 * expansion state, rebuilds the model, restores the state and applies filter expansion;
 * RefreshInternal picks the connection source by Mode and then raises OnAfterLoadConnections.
 * Loads requested before AwakeFromNib return early, because the state helper it creates is still
 * null.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using AppKit;
	using CoreGraphics;
	using Core.Graphics;
	using Foundation;
	using global::Client;
	using Daldevel.Utils;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Utils;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
	using Daldevel.RemoteDesktopManager.Business.DataSources;
	using Daldevel.RemoteDesktopManager.Properties;

	[Register("ConnectionTreeViewController")]
	public partial class ConnectionTreeViewController : BaseConnectionListViewController, ITreeConnectionSourceMac
	{
		public ConnectionTreeViewController(IntPtr handle) : base(handle)
		{
		}


		[Export("initWithCoder:")]
		public ConnectionTreeViewController(NSCoder coder) : base(coder)
		{
		}

		public ConnectionTreeViewController() : base("ConnectionTreeView")
		{
		}

		[Outlet]
		NSOutlineView ovConnections { get; set; }

		[Outlet]
		NSScrollView ovConnectionsScrollView { get; set; }

		[Outlet]
		NSTreeController tcConnections { get; set; }

		[Outlet]
		NSTableColumn tcSecondColumn { get; set; }

		/// <summary>
		/// Disposes each outlet and sets it to null, so a second call does nothing and the null
		/// checks in SelectedNodes see the outlets as gone.
		/// </summary>
		private void DisposeConnectionTreeViewController() 
		{
            if (ovConnections != null)
            {
                ovConnections.Dispose();
                ovConnections = null;
            }

            if (tcConnections != null)
            {
                tcConnections.Dispose();
                tcConnections = null;
            }

            if (tcSecondColumn != null)
            {
                tcSecondColumn.Dispose();
                tcSecondColumn = null;
            }

            if (ovConnectionsScrollView != null)
            {
                ovConnectionsScrollView.Dispose();
                ovConnectionsScrollView = null;
            }
        }
        

		private const string DataEntryDragUTI = "com.daldevel.passwordvaultmanager.dataentryDrag";
		private const string SessionDragUTI = "com.daldevel.remotedesktopmanager.sessionDrag";
		/// <summary>
		/// Key of the exported selectedNode property; KeyPathsForValuesAffectingValueForKey ties it
		/// to selectionIndexPaths, so observers of selectedNode are notified whenever the index
		/// paths are set.
		/// </summary>
		private const string SelectedNodeKeyName = "selectedNode";

		/// <summary>
		/// The same type is used to register the outline view for drops and to write dragged items,
		/// so writer and drop target always agree within one application kind.
		/// </summary>
		public static string DragUTI
		{
			get
			{
				if (ApplicationManager.IsRemoteDesktopManager)
				{
					return SessionDragUTI;
				}
				else
				{
					return DataEntryDragUTI;
				}
			}
		}

		/// <summary>
		/// Set by InitializeTree when the view first appears; until then loads skip saving scroll
		/// and expansion state, and the after-load handler skips the toolbar refresh.
		/// </summary>
		private bool _initializeConnectionTreeView = false;
		private ConnectionTreeViewModel _connectionTreeViewModel;

		public event EventHandler OnAfterLoadConnections;
		/// <summary>
		/// The same dictionary instance is handed to the row delegate's color transformer in
		/// AwakeFromNib, and it is cleared at the start of every load.
		/// </summary>
		private readonly Dictionary<string, Connection> _customNullImages = new Dictionary<string, Connection>();
		/// <summary>
		/// Makes the default-mode refresh reload even when the connection service reports no
		/// change; cleared by that first load and set again briefly around the refresh after a
		/// rename.
		/// </summary>
		private bool _firstLoad = true;
		private NSArray _selectionIndexPaths;
		private CustomFolderManager _customFolderManager;
		private ConnectionTreeStateHelper _connectionTreeStateHelper;

		private bool _loading = false;
		private ConnectionTreeMode _mode = ConnectionTreeMode.Connection;

		/// <summary>
		/// True only when the collapse-on-filter option is on and the model is filtered;
		/// LoadConnectionListPrivate then collapses connection rows again after expanding
		/// everything.
		/// </summary>
		private bool ShouldFilterExpand => Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.CollapseSubConnectionsOnFilter && ConnectionTreeViewModel.IsFiltered;

		/// <summary>
		/// Built lazily on first read with the current Mode and CustomFolderManager, so both must
		/// be set before anything reads this property; later changes to either do not reach the
		/// model already built.
		/// </summary>
		private ConnectionTreeViewModel ConnectionTreeViewModel
		{
			get
			{
				if (_connectionTreeViewModel == null)
				{
					_connectionTreeViewModel = new ConnectionTreeViewModel(Mode, CustomFolderManager);
					_connectionTreeViewModel.NodeRenamed += OnNodeRename;
				}
				return _connectionTreeViewModel;
			}
		}

		private ConnectionTreeStateHelper ConnectionTreeStateHelper
		{
			get
			{
				return this._connectionTreeStateHelper;
			}
			set
			{
				this._connectionTreeStateHelper = value;
			}
		}

		private bool HasSelection
		{
			get
			{
				// A right-clicked row inside the row range counts as a selection even when it is
				// not the selected row, so context-menu actions see the row under the pointer;
				// otherwise the tree controller's selected objects decide.
				if (ovConnections.ClickedRow > -1 && ovConnections.ClickedRow < ovConnections.RowCount)
				{
					return true;
				}
				return ((NSObjectController)tcConnections).SelectedObjects.Any();
			}
		}

		public ConnectionTreeMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
			}
		}

		/// <summary>
		/// Exported so the tree controller can bind its content to arrangedObjects.treeNodes in
		/// AwakeFromNib; the cast expects the model's tree to be a TreeList.
		/// </summary>
		[Export("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get
			{
				return (TreeList)ConnectionTreeViewModel.TreeView;
			}
		}

		public Connection CurrentConnection
		{
			get
			{
				// Group nodes contribute their contents, so with only a group selected this is the
				// first connection found inside it, and null when the selection holds no plain
				// connection.
				Connection[] connections = this.CurrentConnections;
				if (connections.Length == 0)
				{
					return null;
				}
				return connections[0];
			}
		}

		public Client.Scaffolds.ConnectionModel CurrentConnectionModel
		{
			get
			{
				// A Connection tag is used directly; a non-empty string tag is treated as a group
				// path and looked up in the active store, falling back to a virtual group built
				// from the name (private store in Private mode, UI engine otherwise). Int root
				// tags, folder tags and empty names give null.
				if (SelectedNode != null)
				{
					Connection connection = SelectedNode.Tag as Connection;
					if (connection == null)
					{
						string name = SelectedNode.Tag as string;
						if (!string.IsNullOrEmpty(name))
						{
							connection = this.FindConnectionGroup(name);
							if (connection == null)
							{
								connection = this.Mode == ConnectionTreeMode.Private ? ConnectionManager.CreateVirtualGroupConnection(name) : EngineCurrencyManager.CurrentUIEngine.GetVirtualGroupConnection(name);
							}
						}
					}

					if (connection != null)
					{
						return new global::Client.Scaffolds.ConnectionModel(connection);
					}
				}
				return null;
			}
		}

		public Connection[] CurrentConnections
		{
			get
			{
				if (!HasSelection)
				{
					return new Connection[0];
				}

				List<Connection> list = new List<Connection>();
				var selectedNodes = this.SelectedNodes;
				if (ConnectionTreeViewModel == null || selectedNodes == null || selectedNodes.Length == 0)
				{
					return list.ToArray();
				}

				// Order follows the selected nodes; a directly tagged connection already in the
				// list is not added again.
				foreach (ITreeListNode node in selectedNodes)
				{
					Connection connection = node.Tag as Connection;
					if (connection == null)
					{
						// A group node adds its contained connections instead of itself.
						// Group entries are never added here, but they are included
						// in CurrentConnectionsWithGroups.
						ConnectionTreeViewModel.AddGroupConnections(node, list, false);
					}
					else if (list.IndexOf(connection) < 0)
					{
						// Group-type connections are left out even when their node is selected
						// directly, so this list holds only non-group entries.
						if (connection.ConnectionType != ConnectionType.Group)
						{
							list.Add(connection);
						}
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Same walk as CurrentConnections, but asks AddGroupConnections to include group entries
		/// and keeps directly selected group-type connections.
		/// </summary>
		public Connection[] CurrentConnectionsWithGroups
		{
			get
			{
				if (!HasSelection)
				{
					return new Connection[0];
				}

				List<Connection> result = new List<Connection>();
				if (this.SelectedNodes != null)
				{
					foreach (ITreeListNode node in this.SelectedNodes)
					{
						Connection connection = node.Tag as Connection;
						if (connection == null)
						{
							ConnectionTreeViewModel.AddGroupConnections(node, result, true);
						}
						else if (result.IndexOf(connection) < 0)
						{
							result.Add(connection);
						}
					}
				}
				return result.ToArray();
			}
		}

		public Connection CurrentConnectionWithGroup
		{
			get
			{
				if (this.CurrentConnectionsWithGroups.Length == 0)
				{
					return null;
				}
				return this.CurrentConnectionsWithGroups[0];
			}
		}

		public string CurrentCustomFolder
		{
			get
			{
				// Gives an empty string for the root, the folder name when the selected node or
				// its direct parent is a custom folder, and null otherwise; only one level up is
				// checked, so a connection two levels under a folder gives null.
				if (this.IsConnectionRootSelected)
				{
					return string.Empty;
				}
				if (this.HasSelection)
				{
					ICustomConnectionFolder folder = this.SelectedNode.Tag as ICustomConnectionFolder;
					if (folder == null)
					{
						var parentNode = this.SelectedNode.ParentNode;
						if (parentNode != null)
						{
							folder = parentNode.Tag as ICustomConnectionFolder;
						}
					}
					if (folder != null)
					{
						return folder.Name;
					}
				}
				return null;
			}
		}

		public bool CurrentCustomFolderIsEmpty
		{
			get
			{
				// True only for a selected custom folder node with no children; the root and every
				// other node report false.
				if (this.IsConnectionRootSelected)
				{
					return false;
				}
				if (this.HasSelection)
				{
					if (this.SelectedNode.Tag is ICustomConnectionFolder)
					{
						return this.SelectedNode.Children.Count == 0;
					}
				}
				return false;
			}
		}
		public Connection CurrentFocusedConnection
		{
			get
			{
				if (this.CurrentConnectionsWithGroups.IsNullOrEmpty())
				{
					return null;
				}

				// When this tree is the main window's tree source and group details are shown, the
				// first entry including groups is returned; otherwise the first plain connection,
				// which is null when only groups are selected.
				if (Kernel.UIService.FrmMain.TreeSource == this)
				{
					if (Kernel.UIService.IsShowGroupDetails)
					{
						return this.CurrentConnectionsWithGroups[0];
					}
				}
				return this.CurrentConnection;
			}
		}

		public string CurrentGroup
		{
			get
			{
                // Empty for the root; for a group node the string tag is the full
                // backslash-separated path; for a connection, its GroupMain.
                if (this.IsConnectionRootSelected)
                {
                    return string.Empty;
                }
				if (this.IsGroupSelected)
				{
					return this.SelectedNodes[0].Tag.ToString();
				}
				else if (this.CurrentConnection != null)
				{
					return this.CurrentConnection.GroupMain;
				}
				return null;
			}
		}

		public Connection CurrentGroupConnection
		{
			get
			{
				if (!this.IsGroupSelected)
				{
					return null;
				}

				string currentGroup = this.CurrentGroup;

				// An empty group name skips the store lookup and goes straight to a virtual group;
				// a non-empty name prefers the stored group and falls back to a virtual one built
				// from the name.
				if (string.IsNullOrEmpty(currentGroup))
				{
					return this.Mode == ConnectionTreeMode.Private ? ConnectionManager.CreateVirtualGroupConnection(currentGroup) : EngineCurrencyManager.CurrentUIEngine.GetVirtualGroupConnection(currentGroup);
				}
				else
				{
					Connection group = this.FindConnectionGroup(currentGroup);
					if (group != null)
					{
						return group;
					}

					return this.Mode == ConnectionTreeMode.Private ? ConnectionManager.CreateVirtualGroupConnection(currentGroup) : EngineCurrencyManager.CurrentUIEngine.GetVirtualGroupConnection(currentGroup);
				}
			}
		}

		public ITreeListNode[] CurrentSelectedNodes
		{
			get
			{
				ITreeListNode[] nodes = this.SelectedNodes;
				return nodes;
			}
		}

		public CustomFolderManager CustomFolderManager
		{
			get
			{
				return this._customFolderManager;
			}
			set
			{
				this._customFolderManager = value;
			}
		}

		public bool IsConnectionRootSelected
		{
			get
			{
				// The first selected node is compared by reference with the model's sessions root;
				// an empty tree or a hidden outline view gives false.
				if (ConnectionTreeViewModel.TreeView.Nodes.Count() == 0)
				{
					return false;
				}

				if (this.ovConnections.Hidden == false)
				{
					if (this.HasSelection)
					{
						return this.SelectedNodes[0] == this.ConnectionTreeViewModel.SessionsRoot;
					}
				}
				return false;
			}
		}

		public bool IsGroupSelected
		{
			get
			{
				if (this.ovConnections.Hidden == false)
				{
					// Favorite mode never reports a group, so group-only actions stay off there;
					// elsewhere a string tag on the first selected node marks a group.
					if (this.Mode != ConnectionTreeMode.Favorite)
					{
						if (this.HasSelection)
						{
							return this.SelectedNodes[0].Tag is string;
						}
					}
				}
				return false;
			}
		}

		public bool Loading
		{
			get
			{
				return _loading;
			}
			private set
			{
				_loading = value;
			}
		}

		public ConnectionRootType RootType
		{
			get
			{
				// Only a single selection is classified, by comparing its RootNode by reference
				// with the credentials and session tools roots; the sessions root, no selection
				// and multiple selections all give Unknows.
				if (this.SelectedNodes == null || this.SelectedNodes.Length == 0 || this.SelectedNodes.Length > 1)
				{
					return ConnectionRootType.Unknows;
				}
				if (this.SelectedNodes[0].RootNode == this.ConnectionTreeViewModel.CredentialsRoot)
				{
					return ConnectionRootType.Credentials;
				}
				if (this.SelectedNodes[0].RootNode == this.ConnectionTreeViewModel.SessionToolsRoot)
				{
					return ConnectionRootType.SessionTools;
				}
				return ConnectionRootType.Unknows;
			}
		}

		[Export("selectedNode")]
		public global::Client.TreeListNode SelectedNode
		{
			get
			{
				if (this.HasSelection)
				{
					return this.SelectedNodes[0];
				}
				return null;
			}
		}

		public string SelectedNodeKey
		{
			get
			{
				return SelectedNodeKeyName;
			}
		}

		[Export("selectedNodes")]
		public global::Client.TreeListNode[] SelectedNodes
		{
			get
			{
				// When at most one object is selected, a right-clicked row's node is returned
				// alone so menu actions target the row under the pointer. With two or more
				// selected objects the whole selection wins: rows A and B selected and a
				// right-click on C returns A and B.
				if (this.HasSelection && ovConnections != null)
				{
					if (tcConnections != null)
					{
						if (((NSTableView)ovConnections).ClickedRow > -1)
						{
                            var selectedObjectsCount = ((NSObjectController) tcConnections).SelectedObjects.Length;
                            if (selectedObjectsCount < 2)
                            {
                                var nsTreeNode = (NSTreeNode) ovConnections.ItemAtRow(((NSTableView) ovConnections).ClickedRow);
                                if (nsTreeNode != null)
                                {
                                    return new TreeListNode[] {(TreeListNode) nsTreeNode.RepresentedObject};
                                }
                            }
						}
						return ((NSObjectController)tcConnections).SelectedObjects.Cast<TreeListNode>().ToArray();
					}
				}
				return new TreeListNode[0];
			}
		}

		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths
		{
			get
			{
				return this._selectionIndexPaths;
			}
			// Will/DidChangeValue post the KVO notifications by hand; through
			// KeyPathsForValuesAffectingValueForKey they also notify observers of selectedNode.
			set
			{
				this.WillChangeValue("selectionIndexPaths");
				this._selectionIndexPaths = value;
				this.DidChangeValue("selectionIndexPaths");
			}
		}

		public ITreeList TreeView
		{
			get
			{
				return this.ConnectionTreeViewModel.TreeView;
			}
		}

		/// <summary>
		/// Called by the Objective-C runtime for each observed key; makes selectedNode and
		/// HasSelection depend on selectionIndexPaths so their observers refresh whenever the index
		/// paths are set.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
			if (key == SelectedNodeKeyName || key == "HasSelection")
			{
				keyPaths.AddObjects(new NSString("selectionIndexPaths"));
			}
			return keyPaths;
		}

		public override void AwakeFromNib()
		{
            // The delegate receives Mode as it is at this moment; a later Mode change does not
            // reach it.
            ovConnections.Delegate = new ConnectionTreeViewModelDelegate(Kernel.ImageService.SmallImageList, _customNullImages, Mode);
            ovConnections.DoubleClick += OvConnectionsOnDoubleClick;

            // The tree's content, as the nib binds it: the controller holds the model's nodes ("treeNodes", each
            // with its "children" and "isLeaf"), and the outline view shows the controller's nodes and selection.
            tcConnections.ChildrenKeyPath = "children";
            tcConnections.LeafKeyPath = "isLeaf";
            tcConnections.Bind("contentArray", this, "arrangedObjects.treeNodes", ObjectHelper.NSDictionaryEmpty);
            ovConnections.Bind("content", tcConnections, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            ovConnections.Bind("selectionIndexPaths", tcConnections, "selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);

			// The data source only writes drags and validates drops; the rows themselves come from
			// the bindings above.
			ovConnections.DataSource = new NSOutlineViewDataSource(this);

			ovConnections.RegisterForDraggedTypes(new [] { DragUTI });

			// Loads return early until this helper exists, so it must be created before any load.
			this.ConnectionTreeStateHelper = new global::Client.ConnectionTreeStateHelper(ovConnections);

			// The second column and the header appear only in Favorite mode.
			tcSecondColumn.Hidden = !(Mode == ConnectionTreeMode.Favorite);

			if (Mode != ConnectionTreeMode.Favorite)
			{
				ovConnections.HeaderView = null;
			}

			// The first appearance marks the tree initialized and raises OnAfterLoadConnections.
			View.DidAppear += RefreshViewAtAppear;
            var noAnimationOutlineView = ovConnections as Client.Controls.NoAnimationOutlineView;
            // Enter refreshes control states, then runs the first shortcut bound to Return whose
            // modifier mask has none of the masked bits set, and only when its menu item is
            // enabled and visible.
            if (noAnimationOutlineView != null) noAnimationOutlineView.OnEnter = () => {
                Kernel.ContextMenuManager.SetControlStates();

                var firstShortcut = Services.ShortcutManager.Shortcuts.FirstOrDefault(c => c.KeyEquivalent == "\r" && ((long)c.ModifierMask & 1966080) == 0);
                var itemMenu = firstShortcut?.GetMenuItem();
                if (itemMenu != null)
                {
                    if (itemMenu.Enabled && !itemMenu.Hidden)
                    {
                        itemMenu.Target.PerformSelector(itemMenu.Action, itemMenu, 0);
                    }
                }
            };

            base.AwakeFromNib();
        }

        public void BeginRefreshView(bool checkOnline)
        {
            LogManager.LogSilentError("BeginRefreshView is not implemented on this platform", true);
        }

        /// <summary>
        /// Uses the right-clicked row when there is one, otherwise the tree controller's first
        /// selected node; the rename permission check runs before the row is scrolled into view and
        /// edited.
        /// </summary>
        public void BeginRename()
        {
            if (!HasSelection)
            {
                return;
            }
            NSTreeNode nsTreeNode = null;
            nint row = -1;

            if (ovConnections.ClickedRow > -1)
            {
                nsTreeNode = (NSTreeNode)ovConnections.ItemAtRow(ovConnections.ClickedRow);
                row = ovConnections.ClickedRow;
            }
            else if (!tcConnections.SelectedNodes.IsNullOrEmpty())
            {
                nsTreeNode = tcConnections.SelectedNodes[0];
                row = ovConnections.RowForItem(nsTreeNode);
            }

            if (nsTreeNode == null)
            {
                return;
            }

            var node = (TreeListNode)nsTreeNode.RepresentedObject;
            if (!CanBeginRename(node))
            {
                return;
            }

            if (row < 0)
            {
                return;
            }

            ovConnections.ScrollRowToVisible(row);
            var rowView = ovConnections.GetRowView(row, true);

            // The synthesized mouse event at the row's origin supplies the event argument that
            // EditColumn takes; editing always starts in column 0.
            var mouseEvent = NSEvent.MouseEvent(NSEventType.RightMouseUp,
                rowView.Frame.Location, NSEventModifierMask.AlphaShiftKeyMask, 0, 0, null, 0, 0, 0);

            ovConnections.EditColumn(0, row, mouseEvent, true);
        }

        public void CollapseAll()
        {
            NSOutlineView outlineView = this.ovConnections;
            if (outlineView == null)
            {
                return;
            }
            // After collapsing everything only top-level rows remain; each is then expanded so one
            // level below the roots shows.
            outlineView.CollapseAll();

            // Walking from the last row backward keeps the indices of rows not yet visited stable,
            // because expanding a row inserts its children after it.
            for (nint i = outlineView.RowCount - 1; i >= 0; i--)
            {
                outlineView.ExpandItem(outlineView.ItemAtRow(i));
            }
        }

        public void EndRefreshView(bool checkOnline)
        {
            LogManager.LogSilentError("EndRefreshView is not implemented on this platform", true);
        }

		[Export("expandAll")]
		public void ExpandAll()
		{
			this.ovConnections.ExpandAll();
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{
			this.SelectGroup(groupName, connectionRootType);
			// Expands whatever row SelectGroup left selected.
			this.ovConnections.ExpandItem(this.ovConnections.ItemAtRow(this.ovConnections.SelectedRow));
		}

		/// <summary>
		/// Recurses depth-first through non-connection nodes; with includeConnectionGroup the
		/// stored group for each string-tagged node is added before its contents. Example: group A
		/// holding c1 and then subgroup A\B holding c2 gives [A, c1, A\B, c2] when both groups are
		/// stored, and [c1, c2] without the flag.
		/// </summary>
		public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup)
		{
			var connections = new List<Connection>();
			string currentGroup;
			Connection groupConnection;
			if (includeConnectionGroup)
			{
				currentGroup = nodeParam.Tag as string;
				groupConnection = this.FindConnectionGroup(currentGroup);
				if (groupConnection != null)
				{
					connections.Add(groupConnection);
				}
			}

			foreach (ITreeListNode node in nodeParam.Nodes)
			{
				Connection connection = node.Tag as Connection;
				if (connection == null)
				{
					var groupConnections = GetGroupConnections(node, includeConnectionGroup);
					if (groupConnections.Length != 0)
					{
						connections.AddRange(groupConnections);
					}
				}
				else
				{
					connections.Add(connection);
				}
			}
			return connections.ToArray();
		}

		public nint GetOutlineViewClickedRow()
		{
			return this.ovConnections.ClickedRow;
		}

		public override void Initialize(IMainFormMac frmMain)
		{
			if (frmMain != null)
			{
				this.SetContextMenuStrip(frmMain.ConnectionContextMenu);
			}
		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// Later loads now save and restore scroll and expansion state, and the after-load
			// handler, subscribed in Initialize, now refreshes the toolbar.
			this._initializeConnectionTreeView = true;
			if (this.OnAfterLoadConnections != null)
			{
				this.OnAfterLoadConnections(this, EventArgs.Empty);
			}
		}

		public void LoadConnectionList(Connection[] connections, bool saveState = true)
		{
			LoadConnectionListPrivate(connections, saveState);
		}

		public void NotifyCurrentConnectionListChanged()
		{
		}

		public void RefreshConnectionList(Connection[] connections, bool saveState = true)
		{
			this.LoadConnectionList(connections, saveState);
		}

		public void RefreshRoot()
		{
			// Only row 0, the top row, is reloaded after the model updates its root.
			if (ovConnections.RowCount > 0)
			{
				ConnectionTreeViewModel.UpdateRoot();
				ovConnections.ReloadItem(ovConnections.ItemAtRow(0));
			}
		}

		public void RefreshView(bool checkOnline)
		{
			RefreshInternal();
		}

		public void RefreshViewChangeRepository(bool checkOnline)
		{
			RefreshInternal();
		}

		public void SaveTreeState()
		{
			// Expects AwakeFromNib to have created the helper.
			this._connectionTreeStateHelper.SaveState();
		}

		public void SelectClickedRow()
		{
			nint row = GetOutlineViewClickedRow();

			// ClickedRow is -1 when no row was clicked; otherwise the selection is replaced by the
			// clicked row.
			if (row != -1)
			{
				this.SelectOutlineViewRow(row, false);
			}
		}

		public void SelectConnection(Connection connection, bool extendSelection)
		{
			if (connection == null)
			{
				return;
			}

			if (this.Mode == ConnectionTreeMode.Favorite)
			{
				this.SelectConnectionWithGroup(connection, extendSelection);
				return;
			}

			// Picks the top-level row holding the connection: 1 for credentials, 2 for session
			// tools, 0 otherwise, matching the int tags of root nodes and the codes used by
			// SelectGroup.
			int rootCode = FindConnectionRootCode(connection.ConnectionType);
			string[] groups = new string[0];
			if (!string.IsNullOrEmpty(connection.Group))
			{
				groups = connection.Group.Split('\\');
			}
			Guid connectionParentID = Guid.Empty;
			if (connection.Parent != null)
			{
				connectionParentID = connection.Parent.ID;
			}

			// Rows are walked top to bottom while the loop expands matches; RowCount is read on
			// every pass, so children inserted by an expansion are visited later in the same loop.
			// Example for group "A\B": the root row is expanded, then the row tagged "A", then
			// "A\B", which sets isGroupEmpty, and only after that are connection rows compared by
			// ID.
			bool found = false;
			bool isGroupEmpty = groups.Length == 0;
			int groupIndex = 0;
			for (nint i = 0; i < this.ovConnections.RowCount; i++)
			{
				var parentNode = this.ovConnections.ItemAtRow(i) as NSTreeNode;
				if (parentNode != null)
				{
					var node = parentNode.RepresentedObject as ITreeListNode;
					if (node != null)
					{
						if (!found)
						{
							if (node.Tag is int)
							{
								if ((int)node.Tag == rootCode)
								{
									this.ovConnections.ExpandItem(parentNode);
									found = true;
								}
							}
						}
						else if (!isGroupEmpty)
						{
							if (node.Tag is string)
							{
								if (((string)node.Tag) == string.Join("\\", groups, 0, groupIndex + 1))
								{
									this.ovConnections.ExpandItem(parentNode);
									isGroupEmpty = ++groupIndex >= groups.Length;
									// Group entries are selected through their group
									// row, where the group tag equals the connection's Group.
									// These entries are never reached as connection rows.
									if (connection.ConnectionType == ConnectionType.Group)
									{
										if (((string)node.Tag) == connection.Group)
										{
											this.ovConnections.SelectRow(i, extendSelection);
											this.ovConnections.ScrollRowToVisible(i);
										}
									}
								}
							}
						}
						else
						{
							Connection conn = node.Tag as Connection;
							if (conn != null)
							{
								// A child connection lives under its parent connection's row, so
								// that row is expanded first and continue skips comparing the
								// parent with the target.
								if (connectionParentID != Guid.Empty)
								{
									if (conn.ID == connectionParentID)
									{
										this.ovConnections.ExpandItem(parentNode);
										continue;
									}
								}
								if (conn.ID == connection.ID)
								{
									this.ovConnections.SelectRow(i, extendSelection);
									this.ovConnections.ScrollRowToVisible(i);
									// The first row with the target's ID is selected; when none
									// matches, the selection is left unchanged.
									return;
								}
							}
						}
					}
				}
			}
		}

		public void SelectConnection(Connection connection)
		{
			this.SelectConnection(connection, false);
		}

		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			// The first connection replaces the selection and each later one extends it.
			bool selectedExtended = false;

			foreach (var connection in connections)
			{
				this.SelectConnection(connection, selectedExtended);
				selectedExtended = true;
			}
		}

		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
			// Same root codes as FindConnectionRootCode: 1 for credentials, 2 for session tools, 0
			// for everything else.
			int rootCode = 0;
			switch (connectionRootType)
			{
				case ConnectionRootType.Credentials:
					rootCode = 1;
					break;
				case ConnectionRootType.SessionTools:
					rootCode = 2;
					break;

				default:
					rootCode = 0;
					break;
			}

			string[] groups = groupName.Split('\\');
			bool found = false;
			// An empty or whitespace name selects the root row itself; otherwise each path prefix
			// is matched in order, so "A\B" first expands the row tagged "A", then expands and
			// selects the row tagged "A\B".
			bool isEmptyGroup = string.IsNullOrWhiteSpace(groupName) || groups.Length == 0;
			int groupIndex = 0;
			for (nint i = 0; i < this.ovConnections.RowCount; i++)
			{
				var parentNode = this.ovConnections.ItemAtRow(i) as NSTreeNode;
				if (parentNode != null)
				{
					var node = parentNode.RepresentedObject as ITreeListNode;
					if (node != null)
					{
						if (!found)
						{
							if (node.Tag is int && (int)node.Tag == rootCode)
							{
								this.ovConnections.ExpandItem(parentNode);
								found = true;
								if (isEmptyGroup)
								{
									this.ovConnections.SelectRow(i, false);
									this.ovConnections.ScrollRowToVisible(i);
									return;
								}
							}
						}
						else if (!isEmptyGroup)
						{
							if (node.Tag is string)
							{
								if (((string)node.Tag) == string.Join("\\", groups, 0, groupIndex + 1))
								{
									this.ovConnections.ExpandItem(parentNode);

									if (++groupIndex >= groups.Length)
									{
										isEmptyGroup = true;

										this.ovConnections.SelectRow(i, false);
										this.ovConnections.ScrollRowToVisible(i);
										return;
									}
								}
							}
						}
					}
				}
			}
		}

		public void SelectNext(bool makeFirstResponder = false, NSWindow window = null)
		{
			if (makeFirstResponder)
			{
				if(window != null)
				{
					var result = window.MakeFirstResponder(this.ovConnections);
				}
			}

			if (ovConnections.RowCount > 0)
			{
				if (ovConnections.SelectedRowCount == 0)
				{
					ovConnections.SelectRow(0, false);
				}
				else
				{
					// Stays on the last row at the end; with no selection SelectNext picks row 0
					// and SelectPrevious the last row.
					ovConnections.SelectRow(ovConnections.SelectedRow == ovConnections.RowCount - 1 ? ovConnections.SelectedRow : ovConnections.SelectedRow + 1, false);
				}
			}
		}

		public void SelectOutlineViewRow(nint row, bool extendingSelection = true)
		{
			this.ovConnections.SelectRow(row, extendingSelection);
		}

		public void SelectPrevious(bool makeFirstResponder = false, NSWindow window = null)
		{
			if (makeFirstResponder)
			{
				if(window != null)
				{
					var result = window.MakeFirstResponder(this.ovConnections);
				}
			}

			if (ovConnections.RowCount > 0)
			{
				if (ovConnections.SelectedRowCount == 0)
				{
					ovConnections.SelectRow(ovConnections.RowCount - 1, false);
				}
				else
				{
					ovConnections.SelectRow(ovConnections.SelectedRow == 0 ? 0 : ovConnections.SelectedRow - 1, false);
				}
			}
		}

		public void SetContextMenuStrip(NSMenu contextMenuStrip)
		{
            ovConnections.Menu = contextMenuStrip;
		}

		public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
		{
			this.ConnectionTreeViewModel?.UpdateConnectedConnection(id, groupName, remoteAppName);
		}

		public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
		{
			this.ConnectionTreeViewModel?.UpdateDisconnectedConnection(id, groupName, remoteAppName);
		}

		protected Connection FindConnectionGroup(string currentGroup)
		{
			// Private mode looks in the private vault engine and every other mode in the data
			// source engine.
			if (this.Mode == ConnectionTreeMode.Private)
			{
				return EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(currentGroup, true);
			}
			return EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(currentGroup, true);
		}

		protected override void Initialize()
		{
			this.SelectionIndexPaths = new NSArray();

			this.Loading = false;

			// The after-load handler is subscribed here once; InitializeTree and RefreshInternal
			// raise the event.
			this.OnAfterLoadConnections += this.Connection_OnAfterLoadConnection;

			base.Initialize();
		}

		protected bool IsEmbedded(Connection[] currentConnections)
		{
		    // True when any connection opens embedded; an empty array gives false.
		    foreach (var cnx in currentConnections)
		    {
			    if (cnx.OpenEmbedded)
			    {
				    return true;
			    }
		    }

		    return false;
		}

		protected void OpenConnection(Connection[] currentConnections, OpenConnectionMode openConnectionMode)
		{
			// Does nothing without a main form, or when the model is read-only and does not allow
			// opening connections in read-only.
			if (Kernel.UIService.FrmMain == null || this.ConnectionTreeViewModel.ReadOnly && !this.ConnectionTreeViewModel.AllowOpenConnectionInReadOnly)
			{
				return;
			}

		    var result = Kernel.ActionService.OpenConnections(currentConnections, openConnectionMode, this);
		}

		/// <summary>
		/// Static, so the store is picked from PrivateConnectionManager.IsCurrent rather than from
		/// a controller's Mode; the image views use it to find the connection behind a row.
		/// </summary>
		private static Connection ConnectionFromNode(TreeListNode item)
		{
			if (item == null)
			{
				return null;
			}

			if (item.Tag is string)
			{
				if (!PrivateConnectionManager.IsCurrent)
				{
					return EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(item.Tag.ToString(), true);
				}
				else
				{
					return EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(item.Tag.ToString(), true);
				}
			}

			return item.Tag as Connection;
		}

		private bool CanBeginRename(TreeListNode item)
		{
			if (item == null)
			{
				return false;
			}

			if (this.ovConnections.Hidden)
			{
				return false;
			}

			// Edit permission is judged on CurrentConnectionWithGroup, the current selection, not
			// on item; a refusal from CanEdit also shows the access-denied message.
			if (item.Tag == null || !SecurityManager.EnableEdit(this.CurrentConnectionWithGroup))
			{
				return false;
			}

			var canEditResult = SecurityManager.CanEdit(this.CurrentConnectionWithGroup);
			if (!canEditResult.Result)
			{
				Kernel.UIService.ShowAccessDenied(canEditResult);
				return false;
			}

			Connection connection = item.Tag as Connection;
			string groupName = item.Tag as string;

			// Only connection nodes and non-empty group paths can be renamed, so root (int) and
			// folder nodes are refused.
			return connection != null || !string.IsNullOrEmpty(groupName);
		}

		private void ClearCustomNullImages()
		{
			this._customNullImages.Clear();
		}

		private void CollapseAllSubFilter()
		{
			// Walks bottom-up because collapsing a row removes the rows after it, which would
			// shift indices still to be visited.
			for (var i = ovConnections.RowCount - 1; i >= 0; i--)
			{
				if (ovConnections.ItemAtRow(i) is NSTreeNode item)
				{
					if (item.RepresentedObject is ITreeListNode node)
					{
						if (node.Tag is Connection connectionNode)
						{
							if (connectionNode.ConnectionType != ConnectionType.Group)
							{
								// Only connection rows that have sub-entries get collapsed, and
								// group entries are skipped: group rows stay
								// expanded, so filter hits remain visible one level down.
								if (node.Nodes.Nodes.Any())
								{
									ovConnections.CollapseItem(item);
								}
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search that pushes the matching connection node and then each ancestor as
		/// the recursion unwinds, so popping yields the path from the top: root R, group G,
		/// connection c pushes c, G, R and pops R, G, c. Children of connection nodes are not
		/// searched.
		/// </summary>
		private bool FindParentNode(Connection connection, ITreeList subNodes, ref Stack<ITreeListNode> parentNodes)
		{
			foreach (var node in subNodes.Nodes)
			{
				var cnx = node.Tag as Connection;
				if (cnx != null)
				{
					if (cnx.ID == connection.ID)
					{
						parentNodes.Push(node);
						return true;
					}
					continue;
				}

				if (this.FindParentNode(connection, node.Nodes, ref parentNodes))
				{
					parentNodes.Push(node);
					return true;
				}
			}
			return false;
		}

		private int FindConnectionRootCode(ConnectionType type)
		{
			// Credentials sit under root 1 only when they keep their own root, either not merged
			// or shown group-only; session tools likewise under root 2; anything else goes under
			// root 0.
			if (!DataSourceManager.MergeCredentials || ConnectionTreeViewModel.ShowCredentialGroupOnly)
			{
				if (type == ConnectionType.Credential)
				{
					return 1;
				}
			}
			if (!DataSourceManager.MergeSessionTools || ConnectionTreeViewModel.ShowSessionToolGroupOnly)
			{
				if (type == ConnectionType.SessionTool)
				{
					return 2;
				}
			}
			return 0;
		}

		private void Connection_OnAfterLoadConnection(object sender, EventArgs e)
		{
			if (this._initializeConnectionTreeView)
			{
				Kernel.UIService.RefreshNavigationToolbar();
				Decorators.DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();
			}
		}

		private void LoadConnectionListPrivate(Connection[] connections, bool saveState = true)
		{
			if (this._connectionTreeStateHelper == null)
			{
				return;
			}

			ClearCustomNullImages();

			// Scroll position is captured only once the tree is initialized and saveState is set;
			// Favorite mode neither saves nor restores state.
			CGRect? documentVisibleRect = new CGRect?();

			if (this._initializeConnectionTreeView && saveState)
			{
				if (this.Mode != ConnectionTreeMode.Favorite)
				{
					documentVisibleRect = new CGRect?(this.ovConnectionsScrollView.DocumentVisibleRect);
					this._connectionTreeStateHelper.SaveState();
				}
			}

			// Loading reads true while the model rebuilds the tree.
			this.Loading = true;
			ConnectionTreeViewModel.LoadConnectionList(Kernel.UIService.FrmMain, connections);
			this.Loading = false;

			if (this.Mode != ConnectionTreeMode.Favorite)
			{
				// The helper restores saved state, then the scroll rect captured above is brought
				// back into view.
				this._connectionTreeStateHelper.LoadState();

				if (documentVisibleRect.HasValue)
				{
					ovConnections.ScrollRectToVisible(documentVisibleRect.Value);
				}
			}
			// Filtered and Favorite trees expand fully; with ShouldFilterExpand, connection rows
			// with sub-entries are collapsed again afterwards.
			if (ConnectionTreeViewModel.IsFiltered || this.Mode == ConnectionTreeMode.Favorite)
			{
				this.ExpandAll();
			}

			if (ShouldFilterExpand)
			{
				CollapseAllSubFilter();
			}
		}

		private void RefreshViewAtAppear()
		{
			this.InitializeTree();
		}

		private void RefreshInternal()
		{
			switch (this.Mode)
			{
				case ConnectionTreeMode.Private:
					Kernel.PrivateConnectionService.Refresh(null);
					this.LoadConnectionList(PrivateConnectionManager.Connections);
					break;

				case ConnectionTreeMode.Favorite:
					// The selection is read before reloading, because the reload replaces the
					// nodes, and it is reselected after.
					var connections = this.CurrentConnections;
					var favorites = FavoriteManager.GetFavorites(FavoriteView.MergedBoth);
					foreach (var cnx in favorites)
					{
						cnx.ResetNameFormatted();
					}
					this.LoadConnectionList(favorites);
					this.SelectConnections(connections);
					break;

				default:
					// Reloads only when the service reports changed connections or on the first
					// load.
					if (Kernel.ConnectionService.RefreshConnections() || _firstLoad)
					{
						_firstLoad = false;
						this.LoadConnectionList(Kernel.ConnectionService.Connections);
					}
					break;
			}
			// Raised in every mode, even when the default mode skipped reloading.
			if (this.OnAfterLoadConnections != null)
			{
				this.OnAfterLoadConnections(this, EventArgs.Empty);
			}
		}

		private void OnNodeRename(object sender, RenameNodeEventArgs e)
		{
			if (e.Cancel)
			{
				// Reloading discards the edited text left in the cell.
				this.ovConnections.ReloadData();
				return;
			}

			TreeListNode node = e.EditedNode as TreeListNode;

			if (node == null)
			{
                return;
            }

			if (node == null || node.Tag == null || node.Name == null || string.IsNullOrWhiteSpace(node.Name))
			{
				return;
			}

			if (node.Tag is string)
			{
				string name = node.Name;

				// Example: a typed name "\X\\Y\" loses its outer backslashes and doubled
				// separators to become "X\Y", and under parent group "A" the new path is "A\X\Y".
				name = name.Trim('\\');

                while (name.Contains(@"\\"))
					name = name.Replace(@"\\", @"\");

				string parentFullGroup = string.Empty;

				if (node.ParentNode != null)
				{
					if (node.ParentNode.Tag != null)
					{
						if (node.ParentNode.Tag is string)
						{
							parentFullGroup = node.ParentNode.Tag?.ToString() + @"\";
						}
					}
				}

				string oldName = node.Tag.ToString();
				string newName = parentFullGroup + name;
				if (oldName == newName)
				{
					return;
				}

				Kernel.ActionService.RenameGroup(this.ConnectionTreeViewModel.TreeView, oldName, newName, Guid.Empty);
			}
			else if (node.Tag is Connection)
			{
				Connection connection = node.Tag as Connection;

				if (connection.Name == (string)node.Name)
				{
					return;
				}
				connection.Name = (string)node.Name;

				// A child connection is stored inside its parent, so the parent is saved.
				if (connection.IsChild)
				{
					Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, connection.Parent);
				}
				else
				{
					Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, connection);
				}
			}

			// Forces the default-mode refresh to reload whatever RefreshConnections returns;
			// finally clears the flag even when the refresh throws.
			this._firstLoad = true;

			try
			{
				this.RefreshView(true);
			}
			finally
			{
				this._firstLoad = false;
			}
		}

		private void OvConnectionsOnDoubleClick(object sender, EventArgs eventArgs)
		{
			try
			{
				if (this.SelectedNode == null)
				{
					return;
				}

				if (ovConnections.ClickedRow >= 0)
				{
					if (ovConnections.ItemAtRow(ovConnections.ClickedRow) is NSTreeNode item)
					{
						if (item != null)
						{
							if (item.RepresentedObject is TreeListNode node)
							{
								// Root and group rows toggle expansion on double-click.
								if (node.Tag is int || node.Tag is string)
								{
									if (ovConnections.IsItemExpanded(item))
									{
										ovConnections.CollapseItem(item);
									}
									else
									{
										ovConnections.ExpandItem(item);
									}
								}

							}
						}
					}
				}

				// A group selection executes the group entry instead of opening connections.
				if (this.IsGroupSelected)
				{
					Kernel.ActionService.ExecuteEntry(this.CurrentConnectionWithGroup, OpenConnectionMode.Default);
					return;
				}

				// The top node and selections without a plain connection open nothing.
				if (this.SelectedNode == this.ConnectionTreeViewModel.TreeView.Nodes[0])
				{
					return;
				}
				if (this.CurrentConnection == null)
				{
					return;
				}

				var connections = this.CurrentConnections;

				// In the favorites view the repository is switched to the first connection's
				// before opening.
				if (FavoriteManager.IsCurrent && !connections.IsNullOrEmpty())
				{
					ActionManager.SwitchConnectionRepository(connections[0], false);
				}

				this.OpenConnection(this.CurrentConnections, OpenConnectionMode.Default);
			}
			catch (Exception ex)
			{
				// Exceptions are logged rather than propagated out of the event handler.
				LogManager.HandleException(ex);
			}
		}

		private void SelectConnectionWithGroup(Connection connection, bool extendSelection = false)
		{
            if (connection == null)
            {
                return;
            }

			if (this.ovConnections.RowCount < 1)
			{
				return;
			}

			var parentNodes = new Stack<ITreeListNode>();
			if (!this.FindParentNode(connection, this.ConnectionTreeViewModel.TreeView, ref parentNodes))
			{
				return;
			}

			// Walks rows once while popping the path from FindParentNode: each ancestor row is
			// expanded when reached, putting its children in later rows, and the connection's row
			// is selected. If a path node is never reached, nothing is selected.
			int i = 0;
			var currentParentNode = parentNodes.Pop();
			while (i < this.ovConnections.RowCount && currentParentNode != null)
			{
				var parentNode = this.ovConnections.ItemAtRow(i) as NSTreeNode;
				var node = parentNode.RepresentedObject as ITreeListNode;
				if (node != null)
				{
					if (node == currentParentNode)
					{
						if (currentParentNode.Tag is Connection)
						{
							this.ovConnections.SelectRow(i, extendSelection);
							this.ovConnections.ScrollRowToVisible(i);

							return;
						}
						else
						{
							this.ovConnections.ExpandItem(parentNode);
							currentParentNode = parentNodes.TryPop(out ITreeListNode nextNode) ? nextNode : null;
						}
					}
				}
				i++;
			}
		}

		class NSOutlineViewDataSource : AppKit.NSOutlineViewDataSource
		{
			public NSOutlineViewDataSource(ConnectionTreeViewController controller)
			{
				this.Controller = controller;
			}

			private readonly Dictionary<Guid, NSArray> _draggedValues = new Dictionary<Guid, NSArray>();

			private ConnectionTreeViewController Controller { get; set; }

			private bool _rootGroupConnectionSelected;

			/// <summary>
			/// Stores the dragged items under a new GUID and puts only the archived GUID string on
			/// the pasteboard under DragUTI; also records whether any dragged node is top-level,
			/// stopping the scan at the first one found.
			/// </summary>
			public override bool OutlineViewwriteItemstoPasteboard(NSOutlineView outlineView, NSArray items, NSPasteboard pboard)
			{
				Guid identifier = Guid.NewGuid();
				this._draggedValues.Add(identifier, items);
				NSData data = NSKeyedArchiver.ArchivedDataWithRootObject(new NSString(identifier.ToString()));

				var result = pboard.SetDataForType(data, ConnectionTreeViewController.DragUTI);

				this._rootGroupConnectionSelected = false;

				for (nuint index = 0; !this._rootGroupConnectionSelected && index < items.Count; index++)
				{
					var nsTreeNode = items.GetItem<NSTreeNode>(index);
					ITreeListNode node = nsTreeNode.RepresentedObject as ITreeListNode;

					if (node.ParentNode == null)
					{
						this._rootGroupConnectionSelected = true;
					}
				}
				return true;
			}

			/// <summary>
			/// A drop between rows or on the top level, where item is not a tree node, gives None.
			/// </summary>
			public override NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index)
			{
				NSTreeNode nsTreeNode = item as NSTreeNode;
				if (nsTreeNode != null)
				{
					TreeListNode node = nsTreeNode.RepresentedObject as TreeListNode;
					if (node != null)
					{
						// Favorite mode accepts drops onto custom folders or a node without a tag.
						if (Controller.Mode == ConnectionTreeMode.Favorite)
						{
							if (node.Tag is ICustomConnectionFolder || node.Tag == null)
							{
								return NSDragOperation.Move;
							}
						}
						else if (SecurityManager.EnableEdit(Controller.CurrentConnection))
						{
							if (!OptionManager.Options.DisableDragAndDrop)
							{
								if (SecurityManager.CustomSecurity.AllowDragAndDrop)
								{
									if (!ConnectionManager.DataSourceSettings.DisableDragAndDrop)
									{
										if (!PolicyManager.Policy.DisableDragAndDrop)
										{
											if (node.Tag is int || node.Tag is string)
											{
												return NSDragOperation.Move;
											}
										}
									}
								}
							}
						}
					}
				}
				return NSDragOperation.None;
			}
		}

		[Register("ConnectionTreeTextFieldCell")]
		class ConnectionTreeTextFieldCell : AppKit.NSTextFieldCell
		{
			public ConnectionTreeTextFieldCell(string aString) : base(aString)
			{
			}

			public ConnectionTreeTextFieldCell(NSImage image) : base(image)
			{
			}

			public ConnectionTreeTextFieldCell()
			{
			}

			public ConnectionTreeTextFieldCell(NSCoder coder) : base(coder)
			{
			}

			public ConnectionTreeTextFieldCell(NSObjectFlag t) : base(t)
			{
			}

			public ConnectionTreeTextFieldCell(IntPtr handle) : base(handle)
			{
			}

			private NSFont _PersistentFont = NSFont.SystemFontOfSize(NSFont.SystemFontSize);

			[Export("persistentFont")]
			public NSFont PersistentFont
			{
				get
				{
					return this._PersistentFont;
				}
				// The manual KVO notifications keep the persistentFont binding in step, and the
				// control view is redrawn with the new font.
				set
				{
					WillChangeValue("persistentFont");
					this._PersistentFont = value;
					DidChangeValue("persistentFont");

					if (ControlView != null)
					{
						ControlView.NeedsDisplay = true;
					}
				}
			}

			public override void DrawInteriorWithFrame(CGRect cellFrame, NSView inView)
			{
				// Applies PersistentFont over the whole string before each draw, so the bound font
				// replaces any font the value carried.
				NSMutableAttributedString mutableAttributedString = new NSMutableAttributedString(this.AttributedStringValue);
				mutableAttributedString.AddAttribute(AppkitConstants.NSFontAttributeName, this.PersistentFont, new NSRange(0, mutableAttributedString.Length));
				this.AttributedStringValue = mutableAttributedString;

				base.DrawInteriorWithFrame(cellFrame, inView);
			}
		}

		[Register("ConnectionTreeImageView")]
		class ConnectionTreeImageView : NSImageView
		{
			TreeListNode _node;

			public ConnectionTreeImageView(CGRect frameRect) : base(frameRect)
			{
			}

			public ConnectionTreeImageView()
			{
			}

			public ConnectionTreeImageView(NSCoder coder) : base(coder)
			{
			}

			public ConnectionTreeImageView(NSObjectFlag t) : base(t)
			{
			}

			public ConnectionTreeImageView(IntPtr handle) : base(handle)
			{
			}

			/// <summary>
			/// Set through the "node" binding made by the row delegate; DrawRect resolves it to a
			/// connection.
			/// </summary>
			[Export("node")]
			public global::Client.TreeListNode Node
			{
				get
				{
					return this._node;
				}
				set
				{
					this.WillChangeValue("node");
					this._node = value;
					this.DidChangeValue("node");
				}
			}

			/// <summary>
			/// Draws at most one overlay over the icon, first match wins: checkout, green when
			/// checked out by the current user and red otherwise, then edit locked elsewhere,
			/// running elsewhere, shortcut alias, jump, and finally favorite status.
			/// </summary>
			public override void DrawRect(CGRect dirtyRect)
			{
				base.DrawRect(dirtyRect);

				var connection = ConnectionFromNode(this._node);

				if (connection == null)
				{
					return;
				}

				if (ConnectionStateManager.IsCheckedOut(connection))
				{
					if(ConnectionStateManager.IsCheckOutFromCurrentUser(connection))
						ImageResources.CheckOutGreenOverlaySmall.Draw(dirtyRect);
					else
						ImageResources.CheckOutRedOverlaySmall.Draw(dirtyRect);
					return;
				}


				if (ConnectionStateManager.IsLockEditElsewhere(connection))
				{
					ImageResources.LockEditOverlaySmall.Draw(dirtyRect);
					return;
				}

				if (ConnectionStateManager.IsRunningElsewhere(connection))
				{
					ImageResources.RunningOverlaySmall.Draw(dirtyRect);
					return;
				}

				switch (OptionManager.Options.ShortcutOverlayMode)
				{
					case ShortcutOverlayMode.AllShortcuts:
						if (connection.IsShortcut)
						{
							Resources.AliasOverlaySmall.Draw(dirtyRect);
							return;
						}
						break;

					// In OnlyShortcutRoot mode the alias overlay is drawn on shortcut copies but not
					// on the shortcut root.
					case ShortcutOverlayMode.OnlyShortcutRoot:
						if (connection.IsShortcut && !connection.IsShortcutRoot)
						{
							Resources.AliasOverlaySmall.Draw(dirtyRect);
							return;
						}
						break;
				}


				switch (OptionManager.Options.JumpDisplayClue)
				{
					case JumpDisplayClue.ConnectToClue:
					case JumpDisplayClue.ModifyDialogClue:
						{
							// The jump overlay is drawn only in the application kind that also
							// selects the session drag type.
							if (ApplicationManager.IsRemoteDesktopManager)
							{
								if (connection.IsJump)
								{
									ImageResources.JumpOverlaySmall.Draw(dirtyRect);
									return;
								}
							}
						}
						break;
				}

				if (OptionManager.Options.ShowFavoriteInConnectionList)
				{
					switch (connection.FavoriteStatus)
					{
						case FavoriteStatus.LocalFavorite:
							Resources.BorderedFavoriteLocalOverlaySmall.Draw(dirtyRect);
							break;
						case FavoriteStatus.SharedFavorite:
							Resources.BorderedFavoriteOverlaySmall.Draw(dirtyRect);
							break;
						case FavoriteStatus.MergedFavorite:
							Resources.BorderedFavoriteBothOverlaySmall.Draw(dirtyRect);
							break;
						default:
							break;
					}
				}
			}
		}

		class ConnectionTreeViewModelDelegate : NSOutlineViewDelegate
		{
			private readonly TreeListNodeToColorTransformer _connectionToColorTransformer;
			private readonly ImageListIndexToImageTransformer _connectionToImageTransformer;
			private readonly ConnectionTreeMode _connectionTreeMode;

			public ConnectionTreeViewModelDelegate(ImageList imageList, Dictionary<string, Connection> customNullImages, ConnectionTreeMode connectionTreeMode)
			{
				this._connectionToImageTransformer = new ImageListIndexToImageTransformer(imageList);
				this._connectionToColorTransformer = new TreeListNodeToColorTransformer(customNullImages);
				this._connectionTreeMode = connectionTreeMode;
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				NSTreeNode nsTreeNode = item as NSTreeNode;
				if (nsTreeNode == null)
				{
                    return null;
                }
                // An index path of length 1 marks a top-level node.
                bool treeRoot = nsTreeNode.IndexPath.Length == 1;
				// The repository image is used only for top-level rows outside Private mode when a
				// repository exists, is supported and the option to show it is on.
				var isRootNode = Managers.RepositoryManager.Repository != null && treeRoot && Managers.RepositoryManager.IsSupported() && Managers.OptionManager.Options.ShowRepositoryImageInTreeView && this._connectionTreeMode != ConnectionTreeMode.Private;

				if (tableColumn.Identifier == "ConnectionColumn")
				{
					// Top-level rows use RootConnectionCell when they show the repository image
					// and ConnectionRootCell otherwise; all other rows use ConnectionCell.
					NSTableCellView cellView = (NSTableCellView)outlineView.MakeView(treeRoot ? isRootNode ? "RootConnectionCell" : "ConnectionRootCell" : "ConnectionCell", this);

					cellView.TextField.Bind("value", item, "Name", new NSDictionary());
					cellView.TextField.Bind("textColor", item, "Tag", NSDictionary.FromObjectAndKey(this._connectionToColorTransformer, AppkitConstants.NSValueTransformerBindingOption));

					// Only non-top rows bind the icon, the overlay node and the font; top rows
					// outside Private mode show an error image when no repository is current, or
					// else the repository image.
					if (!treeRoot)
					{
						cellView.ImageView.Bind("value", item, "Tag", NSDictionary.FromObjectAndKey(this._connectionToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
						cellView.ImageView.Bind("node", item, "Tag", new NSDictionary());

						if (cellView.TextField.Cell is ConnectionTreeTextFieldCell connectionTreeTextFieldCell)
						{
							connectionTreeTextFieldCell.Bind("persistentFont", nsTreeNode, "FontCell", new NSDictionary());
						}
					}
					else if (this._connectionTreeMode != ConnectionTreeMode.Private)
					{
						if (Managers.RepositoryManager.IsNoneRepositoryCurrent)
						{
							cellView.ImageView.Image = ImageResources.ErrorSmall;
						}
						else if (isRootNode)
						{
							cellView.ImageView.Image = Managers.RepositoryManager.Repository.SmallImage;
						}
					}

					return cellView;
				}
				else
				{
					// The second column shows Name2 and shares the text color transformer with the
					// first.
					NSTableCellView cellView = (NSTableCellView)outlineView.MakeView(treeRoot ? "ConnectionRootCell" : "SecondConnectionColumnCell", this);

					cellView.TextField.Bind("value", item, "Name2", new NSDictionary());
					cellView.TextField.Bind("textColor", item, "Tag", NSDictionary.FromObjectAndKey(this._connectionToColorTransformer, AppkitConstants.NSValueTransformerBindingOption));

					if (cellView.TextField.Cell is ConnectionTreeTextFieldCell)
					{
						cellView.TextField.Cell.Bind("persistentFont", item, "FontCell", new NSDictionary());
					}

					return cellView;
				}
			}

			public override void ItemDidExpand(NSNotification notification)
			{
				// The first value in the notification's user info is taken as the expanded item,
				// and its expansion is recorded on the model node.
				NSTreeNode nsTreeNode = notification.UserInfo.Values[0] as NSTreeNode;

				if (nsTreeNode == null)
				{
					return;
				}

				TreeListNode node = nsTreeNode.RepresentedObject as TreeListNode;

				if (node == null)
				{
					return;
				}

				node.IsExpanded = true;
			}

			public override void ItemWillCollapse(NSNotification notification)
			{
				NSTreeNode nsTreeNode = notification.UserInfo.Values[0] as NSTreeNode;

				if (nsTreeNode == null)
				{
					return;
				}

				TreeListNode node = nsTreeNode.RepresentedObject as TreeListNode;

				if (node == null)
				{
					return;
				}

				// A node under an ancestor already marked collapsed keeps its IsExpanded flag, so
				// its expansion is remembered for when that ancestor reopens.
				bool isRootNode = true;
				TreeListNode parentNode = node.ParentNode as TreeListNode;

				while (parentNode != null)
				{
					if (!parentNode.IsExpanded)
					{
						isRootNode = false;
						break;
					}

					parentNode = parentNode.ParentNode as TreeListNode;
				}

				if (isRootNode)
				{
					node.IsExpanded = false;
				}
			}

			public override NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item)
			{
				var nsTreeNode = item as NSTreeNode;
				if (nsTreeNode != null)
				{
					var node = nsTreeNode.RepresentedObject as TreeListNode;
					if (node != null)
					{
						// The node supplies its own row view; items without a TreeListNode get a
						// plain NSTableRowView.
						var rowView = node.GetTableRowView();

						return rowView;
					}
				}
				return new NSTableRowView();
			}
		}
	}
}
