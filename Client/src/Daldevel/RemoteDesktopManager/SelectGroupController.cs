/*
 * Shows connection groups in a dialog's outline view and reports which group or connections are
 * selected. The view is bound through an NSTreeController to a ConnectionTreeViewModel.
 * LoadConnectionList fills that model with the given connections plus a virtual group connection
 * for each multi-group name, then expands the outline. AwakeFromNib wires the controller and view
 * bindings and queues expansion and clicked-row selection for the next run-loop pass. It also adds
 * a button that selects the main form's current group and closes the dialog. The selection
 * properties read the tree controller's selected objects on each access, so they always follow the
 * live selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Core;
using CoreGraphics;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
	[Register("SelectGroupController")]
	public partial class SelectGroupController : BaseConnectionListViewController, Forms.ITreeConnectionSource, IConnectionSource {
		#region Dependency Properties
		/// <summary>
		/// The tree controller's contentArray binding reads "arrangedObjects.treeNodes" through
		/// this property, so TreeView must really be a TreeList.
		/// </summary>
		[Export("arrangedObjects")] public TreeList ArrangedObjects => (TreeList)this.ConnectionListViewModel.TreeView;

		/// <summary>
		/// Is the first entry of SelectedNodes, in the order the tree controller returns its
		/// selected objects, or null when nothing is selected.
		/// </summary>
		[Export("selectedNode")]
		public TreeListNode SelectedNode => this.AnySelected ? this.SelectedNodes[0] : null;
		/// <summary>
		/// Returns an empty array rather than null, so callers can test Length without a null
		/// check.
		/// </summary>
		[Export("selectedNodes")]
		public TreeListNode[] SelectedNodes => this.AnySelected ? this.tcGroups.SelectedObjects.Cast<TreeListNode>().ToArray() : new TreeListNode[0];
		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths { get; set; }

		/// <summary>
		/// Comes from CurrentConnections, so a selection holding only groups gives null here.
		/// </summary>
		public Connection CurrentConnection {
			get {
				var connections = this.CurrentConnections;
				return connections.Length == 0 ? null : connections[0];
			}
		}
		public Client.Scaffolds.ConnectionModel CurrentConnectionModel => this.CurrentConnection == null ? null : new Client.Scaffolds.ConnectionModel(this.CurrentConnection);
		/// <summary>
		/// Each read of CurrentConnectionsWithGroups rebuilds the list from the selection, so this
		/// getter builds it twice.
		/// </summary>
		public Connection CurrentConnectionWithGroup => this.CurrentConnectionsWithGroups.Length == 0 ? null : this.CurrentConnectionsWithGroups[0];
		/// <summary>
		/// A node whose Tag is not a Connection is expanded through AddGroupConnections with false.
		/// A direct connection node is added only if it is not already in the list and is not of
		/// Group type.
		/// </summary>
		public Connection[] CurrentConnections {
			get {
				var list = new List<Connection>();
				if (this.AnySelected) {
					foreach (ITreeListNode item in this.SelectedNodes) {
						var connection = ((ITagNode)item).Tag as Connection;
						if (connection == null) {
							// node is probably a group
							this.ConnectionListViewModel.AddGroupConnections(item, list, false);
						} else if (list.IndexOf(connection) < 0) {
							if (connection.ConnectionType != ConnectionType.Group) {
								list.Add(connection);
							}
						}
					}
				}

				return list.ToArray();
			}
		}

		/// <summary>
		/// Works like CurrentConnections but passes true to AddGroupConnections and keeps
		/// Group-type connections.
		/// </summary>
		public Connection[] CurrentConnectionsWithGroups {
			get {
				var list = new List<Connection>();
				if (this.AnySelected) {
					foreach (ITreeListNode item in this.SelectedNodes) {
						var connection = ((ITagNode)item).Tag as Connection;
						if (connection == null) {
							// node is probably a group
							this.ConnectionListViewModel.AddGroupConnections(item, list, true);
						} else if (list.IndexOf(connection) < 0) {
							list.Add(connection);
						}
					}
				}

				return list.ToArray();
			}
		}

		/// <summary>
		/// Makes "valueUInt32" (the SelectedNodeKey) and "dummy" depend on "identifier", so their
		/// key-value observers are notified whenever identifier changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key) {
			// we need this for divers otherwise bindings do not refresh!
			var set = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
			if (key == "valueUInt32" || key == "dummy") {
				set.AddObjects(new NSString("identifier"));
			}
			return set;
		}

		#region Designer Generated Code
		/// <summary>
		/// Each outlet is disposed and set to null, and the null checks let this run more than
		/// once.
		/// </summary>
		void ReleaseDesignerOutlets() {
			if (this.ovGroups != null) {
				this.ovGroups.Dispose();
				this.ovGroups = null;
			}
			if (this.tcGroups != null) {
				this.tcGroups.Dispose();
				this.tcGroups = null;
			}
		}
		[Outlet]
		NSOutlineView ovGroups { get; set; }
		[Outlet]
		NSTreeController tcGroups { get; set; }
		#endregion
		#endregion

		/// <summary>
		/// Feeds the bound tree nodes and also stores the ShowCredentialGroup and ShowSessionGroup
		/// flags.
		/// </summary>
		readonly ConnectionTreeViewModel ConnectionListViewModel = new ConnectionTreeViewModel(ConnectionTreeMode.SelectDirectory, null);

		/// <summary>
		/// Assigned in AwakeFromNib, so AdditionalDialogControls returns null before the nib is
		/// loaded.
		/// </summary>
		NSButton[] _additionalDialogControls;


		public SelectGroupController(IntPtr handle) : base(handle) {
		}
		[Export("initWithCoder:")]
		public SelectGroupController(NSCoder coder) : base(coder) {
		}
		public SelectGroupController() : base("SelectGroupController") {
		}

		/// <summary>
		/// The key paths are set before contentArray is bound, so the controller reads children
		/// correctly when the content arrives.
		/// </summary>
		public override void AwakeFromNib() {
			this.ovGroups.Delegate = new OutlineViewDelegate(Kernel.ImageService.SmallImageList);

			// The folders, as the nib binds them: the controller holds the model's nodes ("treeNodes", each with its
			// "children" and "isLeaf"), and the outline view shows the controller's nodes and selection.
			this.tcGroups.ChildrenKeyPath = "children";
			this.tcGroups.LeafKeyPath = "isLeaf";
			this.tcGroups.Bind("contentArray", this, "arrangedObjects.treeNodes", ObjectHelper.NSDictionaryEmpty);
			this.ovGroups.Bind("content", this.tcGroups, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
			this.ovGroups.Bind("selectionIndexPaths", this.tcGroups, "selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);
			// The list is loaded before the dialog loads this view (LoadConnectionList, then RunSheetForController):
			// it is expanded once the outline view is there.
			PerformSelector(new Selector("expandAll"), null, 0.0f);

			PerformSelector(new Selector("SelectClickedRow"), null, 0.0f);

			var fCurrentGroup = new NSButton {
				Title = UIResources.butCurrentGroup,
				BezelStyle = NSBezelStyle.Rounded,
				Bordered = true,
				Font = NSFont.SystemFontOfSize(13),
			};
			fCurrentGroup.SetButtonType(NSButtonType.MomentaryPushIn);
			// Looks up the main form's current group among the model's top nodes. If the group is
			// not found, an empty index path is assigned instead of a match. The dialog closes
			// either way.
			fCurrentGroup.Activated += (sender, e) => {
				NSIndexPath path = SearchFocusedGroup(((IConnectionSource)Kernel.UIService.FrmMain).CurrentGroup, this.ConnectionListViewModel.TreeView.Nodes);
				if (path == null) {
					this.tcGroups.SelectionIndexPath = new NSIndexPath();
				} else {
					this.tcGroups.SelectionIndexPath = path;
				}

				DialogHost.Close();
			};
			this._additionalDialogControls = new[] { fCurrentGroup };

			// Previous Windows version disable selecting multiple groups
			this.ovGroups.AllowsMultipleSelection = this._allowsMultipleSelection;

			this.DialogHost.OKButton.Title = UIResources.butSelect;

			base.AwakeFromNib();
		}

		/// <summary>
		/// Searches depth-first and matches Tag.ToString() case-insensitively, returning the first
		/// hit. Each level puts its own position before the child's path: a match at
		/// nodes[1].Nodes.Nodes[2] returns [2] from the inner call, then [1, 2] here. Nodes that
		/// are not TreeListNode are never compared but are still searched into.
		/// </summary>
		NSIndexPath SearchFocusedGroup(string focusGroup, ITreeListNode[] nodes) {
			for (uint i = 0; i < nodes.Length; i++) {
				var node = nodes[i] as TreeListNode;
				if (node != null) {
					if (string.Compare(node.Tag.ToString(), focusGroup, StringComparison.OrdinalIgnoreCase) == 0) {
						return NSIndexPath.Create(new uint[] { i });
					}
				}

				NSIndexPath index = SearchFocusedGroup(focusGroup, nodes[i].Nodes.Nodes);
				if (index != null) {
					var indices = new List<uint>((int)index.Length + 1) { i };
					for (nint index2 = 0; index2 < index.Length; index2++) {
						indices.Add((uint)index.IndexAtPosition(index2));
					}
					return NSIndexPath.Create(indices.ToArray());
				}

			}
			return null;
		}

		/// <summary>
		/// Top-level items (index path length 1) get a "LabelCell" that shows text only. Deeper
		/// items get a "GroupCell" whose image is bound to ImageIndex through the image-list
		/// transformer.
		/// </summary>
		class OutlineViewDelegate : NSOutlineViewDelegate {
			readonly ImageListIndexToImageTransformer _imageListTransformer;

			public OutlineViewDelegate(ImageList imageList) {
				this._imageListTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) {
				var isRootNode = ((NSTreeNode)item).IndexPath.Length == 1;
				var view = (NSTableCellView)outlineView.MakeView(isRootNode ? "LabelCell" : "GroupCell", this);
				view.TextField.Bind("value", item, "representedObject", ObjectHelper.NSDictionaryEmpty);

				if (!isRootNode) {
					NSDictionary options = NSDictionary.FromObjectAndKey(this._imageListTransformer, Client.AppkitConstants.NSValueTransformerBindingOption);
					view.ImageView.Bind("value", item, "representedObject.ImageIndex", options);
				}

				return view;
			}
		}
		#region Constants
		const string BINDING_SELECTED_NODE = "selectedNode";
		#endregion

		#region ITreeConnectionSource
		/// <summary>
		/// Keeps the value in a field as well as on the outline view, so a value set before the nib
		/// loads survives until AwakeFromNib applies it.
		/// </summary>
		public bool AllowsMultipleSelection {
			get { return this.ovGroups != null ? this.ovGroups.AllowsMultipleSelection : this._allowsMultipleSelection; }
			set {
				if (this.ovGroups != null) {
					this.ovGroups.AllowsMultipleSelection = value;
				}
				this._allowsMultipleSelection = value;
			}
		}
		bool _allowsMultipleSelection;

		public event EventHandler OnAfterLoadConnections;

		/// <summary>
		/// Returns null unless a group node is selected. It first looks up a stored group
		/// connection by name and, when none is found or the name is empty, creates a virtual one.
		/// </summary>
		public Connection CurrentGroupConnection {
			get {
				if (!this.IsGroupSelected) {
					return null;
				}

				if (!string.IsNullOrEmpty(this.CurrentGroup)) {
					Connection connectionGroup = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(this.CurrentGroup, true);
					if (connectionGroup != null) {
						return connectionGroup;
					}
				}

				return Kernel.ConnectionService.CreateVirtualGroupConnection(this.CurrentGroup);
			}
		}

		/// <summary>
		/// A selected node whose Tag is a string counts as a group. This reads ovGroups.Hidden, so
		/// the outlet must already be loaded.
		/// </summary>
		public bool IsGroupSelected => !this.ovGroups.Hidden && this.AnySelected && this.SelectedNodes[0].Tag is string;

		public void LoadConnectionList(Connection[] connections) {
			this.LoadConnectionList(string.Empty, connections);
		}

		/// <summary>
		/// When neither group flag is set, the method returns at once, leaving the model unchanged
		/// and not raising OnAfterLoadConnections. Empty multi-group names are skipped. Expansion
		/// happens here only if the outlet exists, because otherwise AwakeFromNib's deferred
		/// expandAll does it.
		/// </summary>
		public void LoadConnectionList(string group, Connection[] connections) {
			if (!this.ShowCredentialGroup && !this.ShowSessionGroup) {
				return;
			}

			this.ConnectionListViewModel.LoadConnectionList(Kernel.UIService.FrmMain, connections);

			// Add 'fake' entry for connections in a group
			var filteredConnections = new List<Connection>(connections);
			foreach (string name in GroupConnectionTypeManager.GetMultiGroups(group)) {
				if (!string.IsNullOrEmpty(name)) {
					// Don't show a virtual group with an empty string group name!
					Connection virtualGroupConnection = ConnectionManager.CreateGroupConnection(name);
					filteredConnections.Add(virtualGroupConnection);
				}
			}

			this.ConnectionListViewModel.LoadGroups(filteredConnections.ToArray());
			if (this.ovGroups != null) {
				this.ExpandAll();
			}
			this.OnAfterLoadConnections?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// saveState is ignored, and the list reloads with an empty group name.
		/// </summary>
		public void RefreshConnectionList(Connection[] connections, bool saveState = true) {
			this.LoadConnectionList(connections);
		}

		public bool Loading => false;

		public ConnectionRootType RootType => ConnectionRootType.All;
		public void SelectConnection(Connection connection, bool extendSelection) {
			LogManager.LogSilentError("Not Implemented.", true);
		}
		public void SelectConnection(Connection connection) {
			this.SelectConnection(connection, false);
		}

        public void SelectConnections(Connection[] connections, bool includeGroups = false) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		/// <summary>
		/// Returns empty for the sessions root, the tag text for a group node, the selected
		/// connection's Group otherwise, or null when no connection is selected. The root test
		/// comes first, so it takes precedence over the group test.
		/// </summary>
		public string CurrentGroup {
			get {
				if (this.IsConnectionRootSelected) {
					return string.Empty;
				}

				if (this.IsGroupSelected) {
					return this.SelectedNodes[0].Tag.ToString();
				}
				
				return this.CurrentConnection != null ? this.CurrentConnection.Group : null;
			}
		}

		/// <summary>
		/// Returns false whenever the tree controller reports CanRemove as false, before comparing
		/// the first selected node with SessionsRoot by reference.
		/// </summary>
		public bool IsConnectionRootSelected {
			get {
				if (!this.tcGroups.CanRemove) {
					return false;
				}

				return !this.ovGroups.Hidden && this.AnySelected && this.SelectedNodes[0] == this.ConnectionListViewModel.SessionsRoot;
			}
		}

		public string SelectedNodeKey => "valueUInt32";

		/// <summary>
		/// Returns the first item including groups only when this controller is the main form's
		/// tree source and group details are shown. Otherwise it falls back to CurrentConnection,
		/// which can be null even when groups are selected.
		/// </summary>
		public Connection CurrentFocusedConnection {
			get {
				if (!ArrayUtils.IsNullOrEmpty(this.CurrentConnectionsWithGroups)) {
					if (Kernel.UIService.FrmMain.TreeSource == this) {
						if (Kernel.UIService.IsShowGroupDetails) {
							return this.CurrentConnectionsWithGroups[0];
						}
					}
					return this.CurrentConnection;
				}

				return null;
			}
		}

		public void CollapseAll() {
			this.ovGroups.CollapseAll();
		}

		[Export("expandAll")]
		public void ExpandAll() {
			this.ovGroups.ExpandAll();
		}

		/// <summary>
		/// ClickedRow is -1 when no row was clicked, and a hit row replaces the selection instead
		/// of extending it.
		/// </summary>
		[Export("SelectClickedRow")]
		public void SelectClickedRow() {
			// Right-clicked a row, select it
			nint row = this.ovGroups.ClickedRow;
			if (row == -1) {
				// Ignore right-clicking outside any column
				return;
			}
			this.ovGroups.SelectRow(row, false);
		}
		public override IEnumerable<NSControl> AdditionalDialogControls => this._additionalDialogControls;

		public bool ShowCredentialGroup
		{
			get => this.ConnectionListViewModel.ShowCredentialGroupOnly;
			set => this.ConnectionListViewModel.ShowCredentialGroupOnly = value;
		}
		
		public bool ShowSessionGroup
		{
			get => this.ConnectionListViewModel.ShowSessionGroupOnly;
			set => this.ConnectionListViewModel.ShowSessionGroupOnly = value;
		}
		#endregion
		public SelectGroup View => (SelectGroup)base.View;

		/// <summary>
		/// These are set before base.Initialize, so the model is configured before the base class
		/// initializes.
		/// </summary>
		protected override void Initialize() {
			this.SelectionIndexPaths = new NSArray();
			this.ConnectionListViewModel.UseOptionFilter = false;

			base.Initialize();
		}

		/// <summary>
		/// Queries the tree controller on every access, and the selection members below build on
		/// it.
		/// </summary>
		bool AnySelected => this.tcGroups.SelectedObjects.Any();

		public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName) { }
		public virtual void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName) { }
    }
}
