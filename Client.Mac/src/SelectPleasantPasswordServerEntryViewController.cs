/*
 * Lets the user pick one credential entry from a tree loaded through a CredentialsConnection, with
 * filtering and extra expand and collapse buttons. A tree view model holds the items and the
 * filter text. Setting Filter refilters the model, and because treeItems depends on filter, bound
 * controls reload TreeItems. AwakeFromNib sets up the buttons, cell delegate and sorting, defers
 * loading the tree, ties the OK button to the selection and registers a selection observer, which
 * Release removes. The selected-entry properties read the first selected node's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Interfaces;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using MacControl = AppKit.NSControl;
namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectPleasantPasswordServerEntryViewController")]
	public class SelectPleasantPasswordServerEntryViewController : BaseViewController
	{
		/// <summary>
		/// Null when built through the handle or coder constructors, in which case InitializeTree
		/// skips loading.
		/// </summary>
		private readonly Business.CredentialsConnection _connection;
		/// <summary>
		/// Buttons created in code rather than in the nib are handed out through
		/// AdditionalDialogControls.
		/// </summary>
		private readonly NSButton _butCollapseAll = new NSButton();
		private readonly NSButton _butExpandAll = new NSButton();
		private readonly PleasantPasswordServerTreeViewModel _treeViewModel = new PleasantPasswordServerTreeViewModel();

		// Called when created from unmanaged code
		public SelectPleasantPasswordServerEntryViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SelectPleasantPasswordServerEntryViewController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public SelectPleasantPasswordServerEntryViewController (Business.CredentialsConnection connection) : base ("SelectPleasantPasswordServerEntryViewController", NSBundle.MainBundle)
		{
			_connection = connection;
		}

		[Outlet]
		private NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		private NSTreeController tcEntryTree { get; set; }
		
		private void DisposeOutlets()
		{
			if (tcEntryTree != null) 
			{
				tcEntryTree.Dispose();
				tcEntryTree = null;
			}
			if (ovEntryTree != null) 
			{
				ovEntryTree.Dispose();
				ovEntryTree = null;
			}
		}

		#region Computed Properties
		
		/// <summary>
		/// Builds a new array on each call, but it holds the same two button instances.
		/// </summary>
		public override IEnumerable<MacControl> AdditionalDialogControls => new MacControl[]{_butExpandAll, _butCollapseAll};

		[Export ("filter")]
		public string Filter
		{
			get => _treeViewModel.Filter;
			set
			{
				// Refiltering happens inside the will/did pair, so observers of "filter" and of
				// the dependent "treeItems" read the new tree when DidChangeValue fires. ExpandAll
				// keeps the matches visible.
				WillChangeValue("filter");
				_treeViewModel.Filter = value;
				_treeViewModel.FilterEntries();
				ovEntryTree.ExpandAll();
				DidChangeValue("filter");
			}
		}

		/// <summary>
		/// Both return null when no credential is selected, and the Id is turned into a string.
		/// </summary>
		public string PleasantPasswordServerId => SelectedPleasantPasswordServerEntry == null ? null : SelectedPleasantPasswordServerEntry.Id.ToString();

		public string PleasantPasswordServerName => SelectedPleasantPasswordServerEntry == null ? null : SelectedPleasantPasswordServerEntry.Name;

		/// <summary>
		/// Only the first selected object counts. A selected node whose Tag is not an SCredential
		/// gives null, just as an empty selection does.
		/// </summary>
		public PassMan.Client.ServiceModels.SCredential SelectedPleasantPasswordServerEntry => tcEntryTree.SelectedObjects.Length > 0 ? (tcEntryTree.SelectedObjects[0] as ITreeListNode)?.Tag as PassMan.Client.ServiceModels.SCredential : null;

		[Export ("treeItems")]
		public TreeList TreeItems => (TreeList) _treeViewModel.TreeView;
		
		public new SelectPleasantPasswordServerEntryView View => (SelectPleasantPasswordServerEntryView) base.View;

		/// <summary>
		/// Cocoa calls this to learn that treeItems depends on filter, so every change to filter
		/// also signals its bindings that treeItems has changed.
		/// </summary>
		[Export ("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
		{
			return new NSSet("filter");
		}

		#endregion Computed Properties

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			_butExpandAll.Title = UIResources.butExpandAll;
			_butExpandAll.BezelStyle = NSBezelStyle.Rounded;
			_butExpandAll.Bordered = true;
			_butExpandAll.Font = NSFont.SystemFontOfSize(13f);
			_butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
			_butExpandAll.Activated += BUT_EXPANDALL_Activated;

			_butCollapseAll.Title = UIResources.butCollapseAll;
			_butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
			_butCollapseAll.Bordered = true;
			_butCollapseAll.Font = NSFont.SystemFontOfSize(13f);
			_butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
			_butCollapseAll.Activated += BUT_COLLAPSEALL_Activated;


			ovEntryTree.Delegate = new OutlineDelegate(_treeViewModel.ImageList);

			// Sorts by Name with Finder-style comparison, so "item2" comes before "item10".
			tcEntryTree.SortDescriptors = new NSSortDescriptor[] {new NSSortDescriptor("Name", true, new ObjCRuntime.Selector("localizedStandardCompare:"))};

			// Queues initializeTree on the run loop with zero delay instead of calling it here, so
			// loading runs after AwakeFromNib returns.
			PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);

			if (DialogHost != null)
			{
				// The binding maps the selection through the is-not-nil transformer. The selection
				// observer below also sets Enabled from whether the selection is a credential.
				DialogHost.OKButton.Bind ("enabled", tcEntryTree, "selection", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			}

			// This registration must be balanced by the RemoveObserver call in Release.
			tcEntryTree.AddObserver (this, "selection".ToNSString (), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		[Export ("initializeTree")]
		public void InitializeTree()
		{
			if (_connection != null)
			{
				_treeViewModel.LoadItemsInTreeView(_connection);
			}
			
			ovEntryTree.ExpandAll();
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			// Only selection changes from the tree controller are handled here, and every other
			// notice goes to the base class.
			if (keyPath == "selection".ToNSString())
			{
				if (observedObject == tcEntryTree)
				{
					if(DialogHost != null)
						DialogHost.OKButton.Enabled = SelectedPleasantPasswordServerEntry != null;

					return;
				}
			}
			
			base.ObserveValue(keyPath, observedObject, change, context);
		}

		public override bool Release()
		{
			// The observer is removed only after the base release succeeds, and on false it stays
			// registered.
			if (!base.Release())
			{
				return false;
			}

			tcEntryTree.RemoveObserver (this, "selection", IntPtr.Zero);

			return true;
		}
		
		class OutlineDelegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;

			/// <summary>
			/// The transformer turns a node's Icon30 image-list index into the image shown in its
			/// cell.
			/// </summary>
			public OutlineDelegate(ImageList imageList)
			{
				_imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Reuses a cell with the identifier TreeViewColumn from the nib, and the cast
				// fails if that identifier names another view type.
				var view = (NSTableCellView)outlineView.MakeView(@"TreeViewColumn", this);

				// Each time a cell is handed out, its text is bound to the node's Name and its
				// image to Icon30 through the transformer.
				view.TextField.Bind(@"value", item, "Name", ObjectHelper.NSDictionaryEmpty);

				view.ImageView.Bind("value", item, "Icon30", NSDictionary.FromObjectAndKey(_imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return view;
			}
		}

		private void BUT_EXPANDALL_Activated (object sender, EventArgs e)
		{
			ovEntryTree.ExpandAll();
		}

		private void BUT_COLLAPSEALL_Activated (object sender, EventArgs e)
		{
			ovEntryTree.CollapseAll();
		}
	}
}
