/*
 * Shows a filterable tree of password entries and reports which leaf entry the user picked, for
 * use in a dialog. The tree model supplies the items through the key-value-coded "treeItems"
 * property, and setting Filter re-filters the model and notifies observers that the items changed.
 * The tree controller's selection is observed so that the dialog's OK button is enabled only while
 * PasswordName is non-null, that is, while a leaf node holding an entry is selected. The observer
 * is added in AwakeFromNib and removed in Release.
 */
using System;
using AppKit;
using Foundation;
using Client;
using ObjCRuntime;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.CredentialResolverTypeDescriptors.Resolvers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectAuthAnvilPasswordServerEntryViewController")]
	public partial class SelectAuthAnvilPasswordServerEntryViewController : BaseViewController
	{
		readonly CredentialsConnection credential;
		/// <summary>
		/// Holds the filter text, the node images and the tree exposed as TreeItems.
		/// </summary>
		readonly AuthAnvilTreeViewModel tree = new AuthAnvilTreeViewModel();

		readonly NSButton collapseAllButton = new NSButton();
		readonly NSButton expandAllButton = new NSButton();
		
		public SelectAuthAnvilPasswordServerEntryViewController (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectAuthAnvilPasswordServerEntryViewController (NSCoder coder) : base(coder)
		{
		}

		public SelectAuthAnvilPasswordServerEntryViewController (CredentialsConnection credential) : base("SelectAuthAnvilPasswordServerEntryViewController", NSBundle.MainBundle)
		{
            this.credential = credential;
        }
		
		[Export("filter")]
		public string Filter
		{
			get => tree.Filter;
			set
			{
				// Will and Did bracket the change so that bound controls re-read treeItems only
				// after the model has been filtered.
				WillChangeValue("treeItems");
				tree.Filter = value;
				tree.FilterEntries();
				// Expanding after filtering keeps matches inside group nodes visible.
				ovEntryTree.ExpandAll();
				DidChangeValue("treeItems");
			}
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			expandAllButton.Title = UIResources.butExpandAll;
			expandAllButton.BezelStyle = NSBezelStyle.Rounded;
			expandAllButton.Bordered = true;
			expandAllButton.Font = NSFont.SystemFontOfSize(13);
			expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
			expandAllButton.Activated += (sender, args) => ovEntryTree.ExpandAll();

			collapseAllButton.Title = UIResources.butCollapseAll;
			collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
			collapseAllButton.Bordered = true;
			collapseAllButton.Font = NSFont.SystemFontOfSize(13);
			collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
			collapseAllButton.Activated += (sender, args) => ovEntryTree.CollapseAll();
			ovEntryTree.DoubleClick += (sender, args) =>
            {
				// A group node or an empty selection gives a null PasswordName, so double-clicking
				// it leaves the dialog open.
				if(PasswordName != null && DialogHost != null)
					DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            };
			
			ovEntryTree.Delegate = new EntryTreeViewDelegate(tree.ImageList);
			// Ascending compare on IsLeaf puts false before true, so group nodes are listed above
			// leaf entries.
			tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("IsLeaf", true, new Selector("compare:")) };

			// A zero delay queues the expansion on the run loop instead of running it now, so it
			// happens after AwakeFromNib returns.
			PerformSelector(new Selector("initializeTree"), null, 0.0);

			// Paired with the RemoveObserver call in Release.
			tcEntryTree.AddObserver(this, "selection", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Sets the OK button's initial state, before any selection change is observed.
			if (DialogHost != null)
				DialogHost.OKButton.Enabled = PasswordName != null;
		}
		
		[Export("initializeTree")]
		public void InitializeTree()
		{
			Extensions.ExpandAll(ovEntryTree);
		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			// Only the tree controller's selection is handled here; any other key path goes to the
			// base class.
			if (keyPath == "selection" && observedObject == tcEntryTree)
			{
				if(DialogHost != null)
					DialogHost.OKButton.Enabled = PasswordName != null;

				return;
			}
            base.ObserveValue(keyPath, observedObject, change, context);
        }

		public override bool Release()
		{
			if (!base.Release()) return false;

			// Runs only when the base release succeeded, so the observer is removed once.
			tcEntryTree.RemoveObserver(this, "selection", IntPtr.Zero);

			return true;
		}

		public bool IsConnected => false;

		public string PasswordGuid
		{
			get
			{
				var node = tcEntryTree.SelectedObjects.Length == 0 ? null : tcEntryTree.SelectedObjects[0] as ITreeListNode;
				// A selected node with children is a group, for example a folder of three entries,
				// and yields null.
				if (node == null || node.Nodes.Nodes.Length > 0) return null;

                // A node whose Tag is not an entry also yields null.
                return (node.Tag as AuthAnvilPasswordServerEntry)?.PasswordGuid.ToString();
            }
        }

		public string PasswordName
		{
			get
			{
				var node = tcEntryTree.SelectedObjects.Length == 0 ? null : tcEntryTree.SelectedObjects[0] as ITreeListNode;
				if (node == null || node.Nodes.Nodes.Length > 0) return null;

                return (node.Tag as AuthAnvilPasswordServerEntry)?.PasswordName;
            }
        }

		public SelectAuthAnvilPasswordServerEntryView View => (SelectAuthAnvilPasswordServerEntryView)base.View;

		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems() => new NSSet("filter");

		[Export("treeItems")]
		public TreeList TreeItems => (TreeList) tree.TreeView;

		class EntryTreeViewDelegate : NSOutlineViewDelegate
		{
			readonly ImageListIndexToImageTransformer imageTransformer;

			public EntryTreeViewDelegate(ImageList imageList)
			{
				imageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// "DataCell" must be a cell identifier defined in the outline view's nib.
				var view = (NSTableCellView)outlineView.MakeView("DataCell", this);
				view.TextField.Bind(new NSString("value"), item, "objectValue.Name", ObjectHelper.NSDictionaryEmpty);
				// The transformer turns the node's image index into an image from the tree's image
				// list.
				view.ImageView.Bind(new NSString("value"), item, "objectValue.ImageIndex", NSDictionary.FromObjectAndKey(imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				return view;
			}
		}
    }
}
