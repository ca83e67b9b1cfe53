/*
 * Shows a filterable outline of keychain entries and reports which one the user picked. A tree
 * view model, loaded either from a credentials connection or from a database and keychain pair,
 * supplies the nodes. An NSTreeController bound to treeItems presents them, and the filter key
 * re-filters the model and re-expands the outline. Loading is deferred from AwakeFromNib to
 * InitializeTree, so the outlets exist before the tree is filled.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using OnePasswordManagement;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectOnePasswordEntryViewController")]
	public class SelectOnePasswordEntryViewController : BaseViewController
	{
		/// <summary>
		/// Which source fields are set depends on the public constructor that ran; the handle and
		/// coder constructors set neither, which leaves the tree empty.
		/// </summary>
		private readonly CredentialsConnection credentialsConnection;
		private readonly string database;
		private readonly Keychain keyChain;

		private readonly OnePasswordTreeViewModel onePasswordTreeViewModel = new OnePasswordTreeViewModel();

		[Outlet]
		private NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		private NSTreeController tcEntryTree { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and clears it, so a repeated call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (this.ovEntryTree != null)
			{
				this.ovEntryTree.Dispose();
				this.ovEntryTree = null;
			}

			if (this.tcEntryTree != null)
			{
				this.tcEntryTree.Dispose();
				this.tcEntryTree = null;
			}
		}

		[Export("filter")]
		public string Filter
		{
			get
			{
				return this.onePasswordTreeViewModel.Filter;
			}
			set
			{
				this.WillChangeValue("filter");
				this.onePasswordTreeViewModel.Filter = value;
				// The model is filtered at once, and the DidChangeValue call, through the
				// dependency declared below, also tells treeItems observers to reload.
				this.onePasswordTreeViewModel.FilterEntries();
				this.ovEntryTree.ExpandAll();
				this.DidChangeValue("filter");
			}
		}

		public KeychainItem SelectedKeyChainItem
		{
			get
			{
				// Only the first selected node counts. It returns null when nothing is selected,
				// when the node is not an ITreeListNode, or when its tag is not a KeychainItem. A
				// node that passes the first check must also implement ITagNode, or the cast
				// throws.
				if (this.tcEntryTree.SelectedObjects.Length > 0)
				{
					var treeNode = this.tcEntryTree.SelectedObjects[0] as ITreeListNode;
					if (treeNode != null)
					{
						return ((ITagNode)treeNode).Tag as KeychainItem;
					}
				}
				return null;
			}
		}

		[Export("treeItems")]
		public TreeList TreeItems => this.onePasswordTreeViewModel.TreeView;
		
		/// <summary>
		/// Gets the type of the implementation.
		/// </summary>
		/// <value>The type of the implementation.</value>
		public SelectOnePasswordEntryView View { get { return (SelectOnePasswordEntryView)base.View; } }

		/// <summary>
		/// Gets the key value paths for values affecting TreeItems.
		/// </summary>
		/// <returns>The key value paths for values affecting TreeItems.</returns>
		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
		{
			// KVO calls this for the treeItems key, so every change to filter is also reported as
			// a change to treeItems.
			return new NSSet("filter");
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.ovEntryTree.Delegate = new ThisOutlineViewDelegate(onePasswordTreeViewModel.ImageList);
			// Nodes are sorted on their isGroup value, with the boolToInt: selector as the
			// comparator.
			this.tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("isGroup", true, new ObjCRuntime.Selector("boolToInt:")) };
			
			// A zero-delay perform queues InitializeTree on the run loop instead of calling it
			// now, so loading happens after nib awakening has finished.
			this.PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);
		}

		public SelectOnePasswordEntryViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectOnePasswordEntryViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectOnePasswordEntryViewController(CredentialsConnection credentialsConnection) : base("SelectOnePasswordEntryViewController", NSBundle.MainBundle)
		{
			this.credentialsConnection = credentialsConnection;
		}

		public SelectOnePasswordEntryViewController(string database, Keychain keyChain) : base("SelectOnePasswordEntryViewController", NSBundle.MainBundle)
		{
			this.database = database;
			this.keyChain = keyChain;
		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			
			if (this.credentialsConnection != null)
			{
				this.onePasswordTreeViewModel.LoadOnePasswordEntry(this.credentialsConnection);
			}

			// If both sources were set, both are loaded; each constructor supplies only one, so
			// normally a single branch runs.
			if (this.database != null && this.keyChain != null)
			{
				this.onePasswordTreeViewModel.LoadOnePasswordEntry(this.database, this.keyChain);
			}

			this.ovEntryTree.ExpandAll();
		}

		private class ThisOutlineViewDelegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer imageTransformer;

			public ThisOutlineViewDelegate(Core.Graphics.ImageList imageList)
			{
				this.imageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Each row gets a "DataCell" view from the outline, with its text bound to the
				// item's text and its image bound to imageIndex, which is mapped to an image from
				// the model's image list.
				var cellView = (NSTableCellView)outlineView.MakeView("DataCell", this);
				cellView.TextField.Bind(new NSString("value"), item, "text", ObjectHelper.NSDictionaryEmpty);
				cellView.ImageView.Bind(new NSString("value"), item, "imageIndex", NSDictionary.FromObjectAndKey(this.imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				return cellView;
			}
		}
		
	}
}
