/*
 * Shows a searchable tree of connections in a dialog and reports which node the user picked.
 * AwakeFromNib wires the delegates and the extra dialog buttons, then queues InitializeTree, which
 * loads Entries into connectionTreeViewModel. Setting the exported filter rebuilds the tree from
 * FilterTreeTable and hands its nodes to tcConnections. SelectedNodes reads the choice back and
 * prefers the clicked row over the tree controller's selection. Observers of selectedNode are told
 * to recompute whenever the selection count changes.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.i18n;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.General.Extension;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils.Mac.Impl;
using ImageList = Core.Graphics.ImageList;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EntrySelectionViewController")]
	public partial class EntrySelectionViewController : BaseViewController
	{
		/// <summary>
		/// Key under which SelectedNode is exported; KeyPathsForValuesAffectingValueForKey compares
		/// against the same string, so both must stay equal.
		/// </summary>
		const string selectedNodeKey = "selectedNode";
		readonly NSImage basicSessionImage;
		readonly NSButton butExpandAllNode = new NSButton();
		readonly ConnectionTreeViewModel connectionTreeViewModel = new ConnectionTreeViewModel(ConnectionTreeMode.ConnectionSelection) { DisableLoadSubConnectionInTreeView = true };
		readonly NSButton butCurrentFolderNode = new NSButton();
		readonly NSButton butCollapseAllNode = new NSButton();
		readonly string title;
		string _filter;
		/// <summary>
		/// Connections the tree is built from. FilterTreeTable enumerates this with foreach, so it
		/// must be assigned before Filter is set.
		/// </summary>
		Connection[] _entries;
		/// <summary>
		/// Stored only for key-value coding under selectionIndexPaths; nothing in this class reads
		/// it.
		/// </summary>
		NSArray _selectionIndexPaths;
		
		public EntrySelectionViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public EntrySelectionViewController (NSCoder coder) : base (coder)
		{
		}

		public EntrySelectionViewController(string title, NSImage image) : base(Properties.UIResources.EntrySelectionView, NSBundle.MainBundle)
		{
			this.title = title;
			basicSessionImage = image;
		}

		#region Outlets

		[Outlet]
		HeaderView hvHeaderView { get; set; }
		
		[Outlet]
		NSOutlineView ovConnections { get; set; }
		
		[Outlet]
		NSTreeController tcConnections { get; set; }
		
		[Outlet]
		NSSearchField txtSearchEntries { get; set; }

		void ReleaseDesignerOutlets()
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

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (txtSearchEntries != null)
			{
				txtSearchEntries.Dispose();
				txtSearchEntries = null;
			}
		}

		#endregion

		public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[]
																			{
																				butExpandAllNode,
																				butCollapseAllNode,
																				butCurrentFolderNode
																			};

		/// <summary>
		/// Exposes the view model's tree, cast to TreeList, to key-value coding under
		/// arrangedObjects.
		/// </summary>
		[Export("arrangedObjects")]
		public TreeList ArrangedObjects => (TreeList)connectionTreeViewModel.TreeView;

		public Connection[] Entries
		{
			get => _entries;
			set => _entries = value;
		}

		/// <summary>
		/// A group is selected when the outline is visible and the first selected node has no
		/// Connection in its Tag; the double-click handler uses this to toggle the group instead of
		/// confirming.
		/// </summary>
		public bool IsGroupSelected => ovConnections.Hidden == false
									   && IsAnyRowSelected && SelectedNodes[0].Tag as Connection == null;

		[Export(selectedNodeKey)]
		public TreeListNode SelectedNode => IsAnyRowSelected ? SelectedNodes[0] : null;

		public string SelectedNodeKey => selectedNodeKey;

        [Export("filter")]
		public string Filter
		{
			get => _filter;
            // Wraps the assignment in will/did change notifications so bound controls see the new
            // text. It then rebuilds the model from the filtered Entries, replaces the tree
            // controller content with the new nodes and expands every row so matches are visible.
            set
            {
				WillChangeValue("filter");
				_filter = value;
				DidChangeValue("filter");
				connectionTreeViewModel.LoadConnectionList(FilterTreeTable(_filter, Entries));
                tcConnections.Content = ((TreeList)connectionTreeViewModel.TreeView).TreeNodes;
				ovConnections.ExpandAll();
            }
		}

		/// <summary>
		/// While a click is being handled, ClickedRow is above -1 and wins over the tree controller
		/// selection, giving a one-element array. Otherwise the controller's selected objects are
		/// returned, or an empty array when nothing is selected.
		/// </summary>
		[Export("selectedNodes")]
		public TreeListNode[] SelectedNodes => IsAnyRowSelected
													? ovConnections.ClickedRow > -1
														? new[] { (TreeListNode)((NSTreeNode)ovConnections.ItemAtRow(ovConnections.ClickedRow)).RepresentedObject }
														: tcConnections.SelectedObjects.Cast<TreeListNode>().ToArray()
													: new TreeListNode[0];

		[Export("selectionIndexPaths")]
		public NSArray SelectionIndexPaths
		{
			set => _selectionIndexPaths = value;
			get => _selectionIndexPaths;
		}

		public new EntrySelectionView View => (EntrySelectionView)base.View;

		bool IsAnyRowSelected => ovConnections.ClickedRow > -1 || tcConnections.SelectedObjects.Any();

		/// <summary>
		/// Declares selectedNodes.@count as a dependency of selectedNode and valid, so observers of
		/// either are notified whenever the number of selected nodes changes; other keys keep only
		/// the inherited dependencies.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static new NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{

			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			if (key == selectedNodeKey || key == "valid")
			{
				var affectingKeys = new NSObject[] { (NSString)"selectedNodes.@count" };
				keyPaths.AddObjects(affectingKeys);
			}

			return keyPaths;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.NSImage = basicSessionImage;
			hvHeaderView.Title = title;

			txtSearchEntries.Delegate = new MyNSSearchFieldDelegate(ovConnections);
            ovConnections.Delegate = new MyOutlineViewDelegate(Kernel.ImageService.SmallImageList);

			// A double-click does nothing without a selection, expands or collapses a group, and
			// on a connection presses the dialog's OK button.
			ovConnections.DoubleClick += (sender, e) =>
			{
				if (SelectedNode == null)
				{
					return;
				}

				if (IsGroupSelected)
				{
					ToogleGroup();
				}
				else
				{
					DialogHost.OKButton.PerformClick(this);
				}
			};
			
			// Queues InitializeTree on the run loop with no delay instead of calling it here, so
			// the tree is loaded after AwakeFromNib returns.
			PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);

			butExpandAllNode.BezelStyle = NSBezelStyle.Rounded;
			butExpandAllNode.SetButtonType(NSButtonType.MomentaryPushIn);
			butExpandAllNode.Title = UIResources.butExpandAll;
			butExpandAllNode.Activated += (sender, e) => { ovConnections.ExpandAll(); };

			butCollapseAllNode.BezelStyle = NSBezelStyle.Rounded;
			butCollapseAllNode.SetButtonType(NSButtonType.MomentaryPushIn);
			butCollapseAllNode.Title = UIResources.butCollapseAll;
			butCollapseAllNode.Activated += (sender, e) => { ovConnections.CollapseAll(); };

			butCurrentFolderNode.BezelStyle = NSBezelStyle.Rounded;
			butCurrentFolderNode.SetButtonType(NSButtonType.MomentaryPushIn);
			butCurrentFolderNode.Title = UIResources.butCurrentFolder;
			// Walks the outline to the main form's CurrentGroup, whose levels are separated by
			// backslashes, starting with the children of the node in row 0. For "A\B" it expands
			// row 0, finds child A and expands it, then finds B, expands it and selects it. An
			// empty group selects row 0. An empty outline, a missing level or a node that is not a
			// TreeListNode stops the walk silently.
			butCurrentFolderNode.Activated += (sender, e) =>
			{
				if (ovConnections.RowCount == 0)
					return;
				var f = ((IConnectionSource)UIManager.FrmMain).CurrentGroup;
				if (string.IsNullOrEmpty(f))
				{
					ovConnections.SelectRow(0, false);
					return;
				}
				var f2 = new Queue<string>(f.Split(new[] { '\\' }, StringSplitOptions.None));
				var nTmp = ovConnections.ItemAtRow(0) as NSTreeNode;
				while (f2.Count() > 0)
				{
					if (nTmp == null)
						return;
					ovConnections.ExpandItem(nTmp, false);
					if (!(nTmp.RepresentedObject is TreeListNode))
						return;
					var f3 = f2.Dequeue();
					var found = false;
					foreach (var item in nTmp.Children)
					{
						if (item == null)
							continue;
						var o = item.RepresentedObject as TreeListNode;
						if (o == null)
							continue;
						if (o.Name.ToString() == f3)
						{
							// Only intermediate levels continue the loop; the last level is
							// selected and ends the handler.
							if (f2.Count() > 0)
							{
								nTmp = item;
								found = true;
							}
							else
							{
								ovConnections.ExpandItem(item);
								ovConnections.SelectRow(ovConnections.RowForItem(item), false);
								return;
							}
							break;
						}
					}
					if (!found)
						return;
				}
			};
		}

        /// <summary>
        /// Loads the unfiltered Entries with the option filter off and names shown with their
        /// parent, then expands every row.
        /// </summary>
        [Export("initializeTree")]
		public void InitializeTree()
		{
			connectionTreeViewModel.UseOptionFilter = false;
			connectionTreeViewModel.ShowNameWithParent = true;
			connectionTreeViewModel.LoadConnectionList(Entries);
            ovConnections.ExpandAll();
		}

        /// <summary>
        /// Acts on SelectedRow, not ClickedRow, so it toggles the row the outline view currently
        /// has selected.
        /// </summary>
        public void ToogleGroup()
        {
            var node = ovConnections.ItemAtRow(ovConnections.SelectedRow);

            if (ovConnections.IsItemExpanded(node))
            {
                ovConnections.CollapseItem(node);
            }
            else
            {
                ovConnections.ExpandItem(node);
            }
        }

        /// <summary>
        /// Keeps connections whose expanded name contains the filter text, ignoring case, plus
        /// children whose parent's expanded name matches. Web browser entries are always dropped.
        /// With filter "prod", a child "db1" under "Prod Servers" is kept. A null filter becomes
        /// empty, which every name contains, so only web browser entries are removed.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.Connection[] FilterTreeTable(string filterText, Daldevel.RemoteDesktopManager.Business.Connection[] ObservableCollectionResult)
        {
            filterText = StringUtils.NullToEmpty(filterText);

			List<Daldevel.RemoteDesktopManager.Business.Connection> filtered = new List<Daldevel.RemoteDesktopManager.Business.Connection>();
			foreach(Daldevel.RemoteDesktopManager.Business.Connection c in ObservableCollectionResult)
            {
				if (c.ConnectionType == ConnectionType.WebBrowser )
				{
					//skip web pages
					continue;
				}
				if (c.NameExpanded.ToLowerInvariant().Contains(filterText.ToLowerInvariant()) == false)
				{
					if (c.IsChild == false)
						continue;
					if (c.Parent.NameExpanded.ToLowerInvariant().Contains(filterText.ToLowerInvariant()) == false)
						continue;
				}
				filtered.Add(c);
			}
			return filtered.ToArray();
        }

		/// <summary>
		/// Supplies outline cells. Every row binds its text field to the tree node, and rows below
		/// the top level also bind an image through a transformer that turns image list indexes
		/// into images.
		/// </summary>
		class MyOutlineViewDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer imageTransformer;

			public MyOutlineViewDelegate(ImageList imageList)
			{
				imageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// An index path of length one means the node sits at the root of the tree.
				var isTopLevel = ((NSTreeNode)item).IndexPath.Length == 1;
				var identifier = isTopLevel ? "" : "";

				var cellView = (NSTableCellView)outlineView.MakeView(identifier, this);
				cellView.TextField.Bind("".ToNSString(), item, "", ObjectHelper.NSDictionaryEmpty);

				if (!isTopLevel)
				{
					cellView.ImageView.Bind("".ToNSString(), item, "", NSDictionary.FromObjectAndKey(imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				}

				return cellView;
			}
		}

		/// <summary>
		/// Lets the search field move the outline's selection. Two specific editing commands select
		/// the next or previous row and are reported as handled. Any other command returns false,
		/// so the field processes it normally.
		/// </summary>
		class MyNSSearchFieldDelegate : NSSearchFieldDelegate
		{
			readonly NSOutlineView outlineView;

			public MyNSSearchFieldDelegate(NSOutlineView outlineView)
			{
				this.outlineView = outlineView;
			}

			public override bool DoCommandBySelector(NSControl control, NSTextView textView, ObjCRuntime.Selector commandSelector)
			{
				if (commandSelector.Name == "")
				{
					Services.Extensions.SelectNext(outlineView, false, false);
					return true;
				}

				if (commandSelector.Name == "")
				{
					Services.Extensions.SelectPrevious(outlineView, false, false);
					return true;
				}

				return false;
			}
		}
    }
}
