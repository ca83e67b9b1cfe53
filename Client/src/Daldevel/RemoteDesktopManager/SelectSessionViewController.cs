/*
 * Shows sessions as a tree of checkable nodes in an outline view and reports which ones are
 * ticked. AwakeFromNib loads the tree into ConnectionTreeViewModel from the sessions given to the
 * constructor, or from the current engine's sessions. It observes the "selected" key of every
 * TreeListNode, and any change is cascaded down that node's subtree. SelectAllNodes raises
 * ignoreSelection while it cascades, so its own writes do not re-enter ObserveChange.
 * SelectedConnectionGuids must be set before the deferred initializeTree runs if nodes are to be
 * preselected. SelectedConnections walks the tree to collect ticked connections, plus folder group
 * connections when folder selection is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Core.Interop;
using Foundation;
using ObjCRuntime;
using PassMan.Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	#region SelectSessionViewController

	[Register(nameof(SelectSessionViewController))]
	public class SelectSessionViewController : BaseViewController
	{
		#region Delegates
		public delegate void SelectedStateChangedHandler(TreeListNode node);
		#endregion
		
		#region Fields
		private NSOutlineView ovConnectionsField;
		private NSTreeController tcConnectionsField;
		/// <summary>
		/// Fixed at construction; a null argument falls back to the engine's current session list.
		/// </summary>
		private readonly Connection[] sessions;
		private readonly bool supportFolderSelection;
		private readonly ConnectionTreeViewModel connections = new ConnectionTreeViewModel(ConnectionTreeMode.Default, null);
		/// <summary>
		/// True while SelectAllNodes cascades, so ObserveChange drops the change notices raised by
		/// those writes.
		/// </summary>
		private bool ignoreSelection;
		private SelectSessionViewController.SelectedStateChangedHandler onSelectedStateChanged;
		/// <summary>
		/// IDs of connections, or of folder group connections, to tick when the tree is first
		/// initialized; null leaves every node unticked.
		/// </summary>
		private Guid[] selectedConnectionGuids;
		private NSArray selectionIndexPaths;
		#endregion

		#region Constructors
		public SelectSessionViewController(IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public SelectSessionViewController(NSCoder coder) : base (coder)
		{
		}

		public SelectSessionViewController(Connection[] sessions = null, bool supportFolderSelection = false) : base (nameof(SelectSessionViewController), NSBundle.MainBundle)
		{
			if (sessions == null)
			{
				this.sessions = EngineCurrencyManager.CurrentUIEngine.Sessions;
			}
			else
            {
				this.sessions = sessions;
			}
			this.supportFolderSelection = supportFolderSelection;

		}
		#endregion

		#region Actions
		[Outlet]
		private NSOutlineView ovConnections
		{
		    get => this.ovConnectionsField;
		    set => this.ovConnectionsField = value;
		}

		[Outlet]
		private NSTreeController tcConnections
		{
		    get => this.tcConnectionsField;
		    set => this.tcConnectionsField = value;
		}
		#endregion

		#region Methods
		public event SelectedStateChangedHandler OnSelectedStateChanged
		{
			// An explicit add/remove over a private field lets ObserveChange invoke the handlers
			// directly.
			add { this.onSelectedStateChanged = (SelectedStateChangedHandler) Delegate.Combine(this.onSelectedStateChanged, value); }
			remove { this.onSelectedStateChanged = (SelectedStateChangedHandler) Delegate.Remove(this.onSelectedStateChanged, value); }
		}

		/// <summary>
		/// Exported under the arrangedObjects key for Objective-C key-value coding; SelectAll and
		/// UnselectAll post will/did change notices for this key around their bulk edits.
		/// </summary>
		[Export ("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get { return (TreeList) this.connections.TreeView; }
		}
		
		public Guid[] SelectedConnectionGuids
		{
		    get => this.selectedConnectionGuids;
		    set => this.selectedConnectionGuids = value;
		}

		/// <summary>
		/// Rebuilt on every read by a depth-first walk, so a parent's entry comes before the
		/// entries of its children.
		/// </summary>
		public Connection[] SelectedConnections
		{
			get
			{
				List<Connection> connections = new List<Connection>();

				foreach (TreeListNode node in this.connections.TreeView.Nodes)
				{
					LoadSelectedConnections(connections, node);
				}

				return connections.ToArray();
			}
		}

		[Export ("selectionIndexPaths")]
		public NSArray SelectionIndexPaths
		{
			get => this.selectionIndexPaths;
			set => this.selectionIndexPaths = value;
		}

		public new SelectSessionView View
		{
			get { return (SelectSessionView) base.View; }
		}
		#endregion
		
		#region NsViewController Base
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Installs the cell factory for the outline view; Release removes it again.
			ovConnections.Delegate = new OutlineViewDelegate(Kernel.ImageService.SmallImageList, this.supportFolderSelection);
			
			this.connections.LoadConnectionList(this.sessions);
			// Only nodes that exist at this point get observers.
			SetTreeListNodeObserving(ArrangedObjects.Nodes);
			// Queued with zero delay so initializeTree runs on a later run-loop pass, after nib
			// loading and after the caller has had a chance to set SelectedConnectionGuids.
			this.PerformSelector(new Selector("initializeTree"), null, 0.0);
		}
		#endregion
		
		#region Methods
		public void CollapseAll()
		{
			this.ovConnections.CollapseAll();
		}

		public void ExpandAll()
		{
			this.ovConnections.ExpandAll();
		}
		
		[Export("initializeTree")]
		public void InitializeTree()
		{
			// ignoreSelection is false here, so each preselecting write also passes through
			// ObserveChange: ticking a folder's ID ticks its whole subtree and raises
			// OnSelectedStateChanged.
			InitializeTree(this.SelectedConnectionGuids);
			this.ovConnections.ExpandAll();
		}

		public override bool Release()
		{
			// When the base declines to release, the delegate is left in place.
			if (!base.Release())
			{
				return false;
			}

			this.ovConnections.Delegate = null;
			return true;
		}

		public void SelectAll()
		{
			WillChangeValue("arrangedObjects");

			foreach (TreeListNode node in this.connections.TreeView.Nodes)
			{
				SelectAllNodes(node, true);
			}
			
			DidChangeValue("arrangedObjects");
		}

		public void UnselectAll()
		{
			WillChangeValue("arrangedObjects");

			foreach (TreeListNode node in this.connections.TreeView.Nodes)
			{
				SelectAllNodes(node, false);
			}
			
			DidChangeValue("arrangedObjects");
		}
		
		private Connection GetFolderFromString(string folder)
		{
		    // Matches on the group text; if several group connections share it the first one wins,
		    // and null is returned when none matches.
		    return this.sessions.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == folder);
		}

		private void LoadSelectedConnections(List<Connection> connections, TreeListNode treeListNode)
		{
			var node = treeListNode;

			// A selected node that is not a leaf contributes only when folder selection is on and
			// its tag is a folder name with a matching group connection.
			if (node.Selected)
			{
				if (node.Leaf)
				{
					if (node.Tag is Connection connection)
					{
						connections.Add(connection);
					}
				}

				if (this.supportFolderSelection)
				{
					if (node.Tag is string folderName)
					{
						var folder = GetFolderFromString(folderName);

						if (folder != null)
						{
							connections.Add(folder);
						}
					}
				}
			}

			// Children are visited even when this node is unticked, so ticked entries inside
			// unticked folders are still found.
			foreach (TreeListNode childNode in treeListNode.Nodes)
			{
				LoadSelectedConnections(connections, childNode);
			}
		}
		
		private void ObserveChange(string keyPath, NSObject ofObject, NSDictionary change)
		{

			if (this.ignoreSelection)
			{
				return;
			}

			// Example: unticking a folder writes false through its subtree, while the nested
			// notices are ignored, and the handler then receives the folder node once.
			if (ofObject is TreeListNode node)
			{
				if (change[AppkitConstants.NSKeyValueChangeNewKey] is NSNumber newValue)
				{
					SelectAllNodes(node, newValue.BoolValue);
				}

				this.onSelectedStateChanged?.Invoke(node);
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.ovConnections != null)
			{
				this.ovConnections.Dispose();
				this.ovConnections = null;
			}

			if (this.tcConnections != null)
			{
				this.tcConnections.Dispose();
				this.tcConnections = null;
			}
		}

		private void SelectAllNodes(TreeListNode node, bool select)
		{
			bool wasIgnoringSelection = this.ignoreSelection;
			try
			{
				this.ignoreSelection = true;

				// Only Connection nodes change, plus folder-name nodes when folder selection is
				// on; other nodes keep their state but their children are still visited.
				if (node.Selected != select)
				{
					if (node.Tag is Connection)
					{
						node.Selected = select;
					}

					if (this.supportFolderSelection)
					{
						if (node.Tag is string folderName)
						{
							node.Selected = select;
						}
					}
				}

				foreach (TreeListNode childNode in node.Nodes)
				{
					SelectAllNodes(childNode, select);
				}
			}
			finally
			{
				// Nested calls restore the value they found on entry, so the flag stays set until
				// the outermost call returns.
				this.ignoreSelection = wasIgnoringSelection;
			}
		}
		
		private void InitializeTree(Guid[] connectionIds, TreeListNode node)
		{
			// A null list means no preselection.
			if (connectionIds == null)
			{
				return;
			}

			if (node.Tag is Connection connection)
			{
				// Linear search of the ID array for every node visited.
				if (connectionIds.Contains(connection.ID))
				{
					node.Selected = true;
				}
			}

			if (this.supportFolderSelection)
			{
				if (node.Tag is string folderName)
				{
					var folder = GetFolderFromString(folderName);

					if (folder != null)
					{
						if (connectionIds.Contains(folder.ID))
						{
							node.Selected = true;
						}
					}
				}
			}

			foreach (TreeListNode childNode in node.Nodes)
			{
				InitializeTree(connectionIds, childNode);
			}
		}

		private void InitializeTree(Guid[] connectionIds)
		{
			foreach (TreeListNode node in this.connections.TreeView.Nodes)
			{
				InitializeTree(connectionIds, node);
			}
		}

		/// <summary>
		/// Recurses into each node's children before adding the observer to the node itself.
		/// </summary>
		private void SetTreeListNodeObserving(ITreeListNode[] nodes)
		{
			foreach (var node in nodes)
			{
				SetTreeListNodeObserving(node.Nodes.Nodes);

				if (node is TreeListNode treeListNode)
				{
					ObservingHandler.StartObserving(treeListNode, "selected", NSKeyValueObservingOptions.New, this.ObserveChange);
				}
			}
		}

		private class OutlineViewDelegate : NSOutlineViewDelegate
        {
			private readonly ImageListIndexToImageTransformer iconTransformer;
			private readonly bool supportFolderSelection;

			public OutlineViewDelegate(Core.Graphics.ImageList iconsList, bool supportFolderSelection)
            {
				this.iconTransformer = new ImageListIndexToImageTransformer(iconsList);
				this.supportFolderSelection = supportFolderSelection;
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
				// The cast assumes the outline view passes NSTreeNode items, as it does when a
				// tree controller supplies them.
				var node = (NSTreeNode) item;

				NSTableCellView cell;

				//The first node in the OutlineView is always the root node, which should not have a column header. 
				if (node.IndexPath.Length == 1)
				{
					cell = (NSTableCellView)outlineView.MakeView("t", this);
				}
                else
                {
					var treeListNode = node.RepresentedObject as TreeListNode;

					Connection connection = null;

					if (treeListNode != null)
					{
						connection = treeListNode.Tag as Connection;
					}

					// Leaves and connection nodes take "u", and so does every node when folder
					// selection is on; other folders take "b". The image binding goes through the
					// transformer that turns an image-list index into an image.
					cell = (NSTableCellView)outlineView.MakeView(node.IsLeaf || connection != null || this.supportFolderSelection ? "u" : "b", this);
					cell.ImageView.Bind("value".ToNSString(), item, "image", NSDictionary.FromObjectAndKey(this.iconTransformer, AppkitConstants.NSValueTransformerBindingOption));
                }

				// Every cell, including top-level ones, shows the node's name.
				cell.TextField.Bind("value".ToNSString(), item, "name", ObjectHelper.NSDictionaryEmpty);
				return cell;
            }
		}
		#endregion
	}
	#endregion
}
