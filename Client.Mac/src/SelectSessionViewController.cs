/*
 * Lets the user tick saved sessions in an outline view, and folders too when folder selection is
 * enabled. The constructor fixes the session array. AwakeFromNib builds the tree model from that
 * array and watches the "selected" key on every node. It then defers initializeTree, which ticks
 * the preselected IDs and expands all rows. A checkbox change reaches
 * observerController_ObservedValueChanged, which passes the new state down to the node's
 * descendants through SetSelectedState. A shared _handlingSelection flag stops those cascaded
 * writes from re-entering the observer. SelectedConnections walks the tree again on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	using Client;

	[Register("SelectSessionViewController")]
	public class SelectSessionViewController : BaseViewController
	{
		public SelectSessionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectSessionViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// When sessions is null, the tree is built from the current UI engine's sessions instead.
		/// </summary>
		public SelectSessionViewController(Connection[] sessions = null, bool supportFolderSelection = false) : base("SelectSessionView", NSBundle.MainBundle)
		{
			if (sessions == null)
			{
				this.sessions = Managers.EngineCurrencyManager.CurrentUIEngine.Sessions;
			}
			else
			{
				this.sessions = sessions;
			}

			this.supportFolderSelection = supportFolderSelection;
		}

		#region Fields

		private NSOutlineView _ovConnections;
		private NSTreeController _tcConnections;

		/// <summary>
		/// Backing model for the outline; ArrangedObjects exposes its TreeView to bindings under
		/// the "arrangedObjects" key.
		/// </summary>
		private readonly ConnectionTreeViewModel list = new ConnectionTreeViewModel(ConnectionTreeMode.AddSavedSessionSelector);

		private readonly Connection[] sessions;
		private readonly bool supportFolderSelection;

		/// <summary>
		/// True while SetSelectedState is running, so observer callbacks caused by its own writes
		/// return without cascading again.
		/// </summary>
		private bool _handlingSelection;

		public delegate void SelectedStateChangedHandler(TreeListNode node);

		public event SelectedStateChangedHandler OnSelectedStateChanged;

		/// <summary>
		/// IDs to tick on first display; set it before the view loads, because InitializeTree reads
		/// it only once. Null means nothing is preselected.
		/// </summary>
		private Guid[] _selectedConnectionGuids;

		private NSArray _selectionIndexPaths;

		#endregion

		#region Properties

		[Outlet]
		private NSOutlineView ovConnections
		{
			get { return _ovConnections; }
			set { _ovConnections = value; }
		}

		[Outlet]
		private NSTreeController tcConnections
		{
			get { return _tcConnections; }
			set { _tcConnections = value; }
		}

		[Export("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get { return (TreeList)list.TreeView; }
		}

		public Guid[] SelectedConnectionGuids
		{
			get { return _selectedConnectionGuids; }
			set { _selectedConnectionGuids = value; }
		}

		/// <summary>
		/// Rebuilt on every read by a depth-first walk, so the order follows the tree. With folder
		/// selection on, a ticked folder yields its matching Group connection.
		/// </summary>
		public Connection[] SelectedConnections
		{
			get
			{
				List<Connection> selectedSessions = new List<Connection>();

				foreach (TreeListNode node in list.TreeView.Nodes)
				{
					AddSelectedConnection(selectedSessions, node);
				}

				return selectedSessions.ToArray();
			}
		}

		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths
		{
			get { return _selectionIndexPaths; }
			set { _selectionIndexPaths = value; }
		}

		public new SelectSessionView View => (SelectSessionView)base.View;

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The delegate gets supportFolderSelection because it decides which cell template each
			// row uses.
			ovConnections.Delegate = new Delegate(Kernel.ImageService.SmallImageList, supportFolderSelection);
		
			// The tree must be loaded before observers are attached, since AddChildNodesObserver
			// only covers nodes that exist at this moment.
			list.LoadConnectionList(sessions);
			AddChildNodesObserver(ArrangedObjects.Nodes);

			// A zero delay still runs initializeTree on a later run-loop pass, after nib loading
			// has finished.
			this.PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);
		}

		/// <summary>
		/// Returns the first Group-type session whose Group equals the folder path, or null when no
		/// such session exists.
		/// </summary>
		private Connection GetGroupConnection(string group)
		{
			return sessions.FirstOrDefault(x => x.ConnectionType == ConnectionType.Group && x.Group == group);
		}

		/// <summary>
		/// Children are visited even when this node is not selected, so ticked sessions under an
		/// unticked folder are still collected.
		/// </summary>
		private void AddSelectedConnection(List<Connection> selectedConnections, TreeListNode node)
		{
			// if the node is a leaf, we add the node tag as a connection
			if (node.Selected)
			{
				// if the node tag is a connection, we add the nde tag
				if (node.Leaf)
				{
					if (node.Tag is Connection nodeTagAsConnection)
					{
						selectedConnections.Add(nodeTagAsConnection);
					}
				}

				// At this time, a group should only ever be selectable (returned)
				// when it's been used to add interfolder link.
				if (supportFolderSelection)
				{
					if (node.Tag is string nodeTagAsString)
					{
						Connection interfolderConnection = GetGroupConnection(nodeTagAsString);
						if (interfolderConnection != null)
						{
							selectedConnections.Add(interfolderConnection);
						}
					}
				}
			}

			// Go recursively through child nodes
			foreach (TreeListNode childNode in node.Nodes)
			{
				AddSelectedConnection(selectedConnections, childNode);
			}
		}

		public void CollapseAll()
		{
			ovConnections.CollapseAll();
		}

		public void ExpandAll()
		{
			ovConnections.ExpandAll();
		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// Tree will be initialized only after the tree has been loaded and is visible
			// Also, this will expand all nodes when first displaying the view
			// - Highlight desired rows
			// - Then expand nodes
			InitializeTree(SelectedConnectionGuids);
			// Expansion comes after ticking, matching the order noted above.
			ovConnections.ExpandAll();
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// The delegate is detached only when the base release succeeded; otherwise the view
			// keeps it.
			ovConnections.Delegate = null;

			return true;
		}

		public void SelectAll()
		{
			// The will/did pair tells observers of selectionIndexPaths about the whole bulk change
			// once, not once per node.
			WillChangeValue("selectionIndexPaths");

			foreach (TreeListNode node in list.TreeView.Nodes)
			{
				SetSelectedState(node, true);
			}

			DidChangeValue("selectionIndexPaths");
		}

		public void UnselectAll()
		{
			WillChangeValue("selectionIndexPaths");

			foreach (TreeListNode node in list.TreeView.Nodes)
			{
				SetSelectedState(node, false);
			}

			DidChangeValue("selectionIndexPaths");
		}

		private class Delegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer transformer;
			private readonly bool supportFolderSelection;

			public Delegate(Core.Graphics.ImageList imageList, bool supportFolderSelection)
			{
				transformer = new ImageListIndexToImageTransformer(imageList);
				this.supportFolderSelection = supportFolderSelection;
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				NSTreeNode treeNode = (NSTreeNode)item;

				NSTableCellView view;

				// Top-level rows (index path of length one) always use the group template and get
				// no image binding.
				if (treeNode.IndexPath.Length == 1)
				{
					view = (NSTableCellView)outlineView.MakeView("GroupColumn", this);
				}
				else
				{
					TreeListNode listNode = treeNode.RepresentedObject as TreeListNode;

					Connection connection = null;

					if (listNode != null)
					{
						connection = listNode.Tag as Connection;
					}

					string viewName;
					// For example, a non-leaf node tagged with a Connection uses DocumentColumn.
					// An untagged folder uses GroupColumn unless folder selection is enabled.
					if (treeNode.IsLeaf || connection != null || supportFolderSelection)
					{
						viewName = "DocumentColumn";
					}
					else
					{
						viewName = "GroupColumn";
					}

					view = (NSTableCellView)outlineView.MakeView(viewName, this);

					NSDictionary binding = NSDictionary.FromObjectAndKey(transformer, Client.AppkitConstants.NSValueTransformerBindingOption);
					view.ImageView.Bind("value", item, "imageIndex", binding);
				}

				view.TextField.Bind("value", item, "name", ObjectHelper.NSDictionaryEmpty);

				return view;
			}
		}

		private void observerController_ObservedValueChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			if (_handlingSelection)
			{
				return;
			}

			TreeListNode dict = ofObject as TreeListNode;

			if (dict != null)
			{
				// If the new value is not an NSNumber, nothing cascades, but the event below is
				// still raised.
				NSNumber boolResult = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;

				if (boolResult != null)
				{
					SetSelectedState(dict, boolResult.BoolValue);
				}

				// Raised only for changes that reach this handler outside a cascade, because
				// cascaded writes return early above.
				OnSelectedStateChanged?.Invoke(dict);
			}
		}

		private void SetSelectedState(TreeListNode node, bool selected)
		{
			// Restored in finally so an exception cannot leave observer callbacks switched off.
			var wasHandlingSelection = _handlingSelection;
			_handlingSelection = true;

			// The flag keeps the value it had before, so a nested recursive call does not clear it
			// for its caller.
			try
			{
				// Only change it if the state changes to ensure we don't loop endlessly..
				if (node.Selected != selected)
				{
					// Only session can be selected;
					// Group can be selected if "supportFolderSelection" is activated (to support linked folder)
					if (node.Tag as Connection != null)
					{
						node.Selected = selected;
					}

					if (supportFolderSelection)
					{
						if (node.Tag as string != null)
						{
							node.Selected = selected;
						}
					}
				}

				// Recursion continues whether or not this node changed. For example, with folder
				// selection off, a folder's own state stays the same while all its sessions are
				// set.
				foreach (TreeListNode childNode in node.Nodes)
				{
					SetSelectedState(childNode, selected);
				}
			}
			finally
			{
				_handlingSelection = wasHandlingSelection;
			}
		}

		/// <summary>
		/// Only sets Selected to true and never clears it, so nodes that are already ticked stay
		/// ticked.
		/// </summary>
		private void InitializeTree(Guid[] selectedConnectionGuids, TreeListNode node)
		{
			if (selectedConnectionGuids == null)
			{
				return;
			}

			// if the node tag is a connection, we highlight the row
			if (node.Tag is Connection connectionNode)
			{
				if (selectedConnectionGuids.Contains(connectionNode.ID))
				{
					node.Selected = true;
				}
			}

			// Same when we use supportFolderSelection (interfolder linking)
			// Tag will be a string with folder path instead of a connection
			if (supportFolderSelection)
			{
				if (node.Tag is string nodeTagAsString)
				{
					// A folder is ticked only when a Group connection for its path exists and that
					// connection's ID is among the requested IDs.
					Connection interfolderConnection = GetGroupConnection(nodeTagAsString);
					if (interfolderConnection != null)
					{
						if (selectedConnectionGuids.Contains(interfolderConnection.ID))
						{
							node.Selected = true;
						}
					}
				}
			}

			// Go recursively through child nodes
			foreach (TreeListNode childNode in node.Nodes)
			{
				InitializeTree(selectedConnectionGuids, childNode);
			}
		}

		private void InitializeTree(Guid[] selectedConnectionGuids)
		{
			foreach (TreeListNode node in list.TreeView.Nodes)
			{
				InitializeTree(selectedConnectionGuids, node);
			}
		}

		private void AddChildNodesObserver(ITreeListNode[] collection)
		{
			foreach (ITreeListNode node in collection)
			{
				// Descendants are registered before their parent; only TreeListNode instances get
				// a "selected" observer.
				AddChildNodesObserver(node.Nodes.Nodes);

				if (node is TreeListNode)
				{
					ObservingHandler.StartObserving(node as NSObject, "selected", NSKeyValueObservingOptions.New, observerController_ObservedValueChanged);
				}
			}
		}

		#endregion
	}
}
