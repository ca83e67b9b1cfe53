/*
 * Shows LastPass accounts in an outline view so the user can pick one. The tree is built from
 * either an account list or a single credentials connection. AwakeFromNib sets up the
 * expand/collapse buttons, sorting, cell views and OK-button state, then defers InitializeTree,
 * which loads the model and expands it. The tree controller's selection drives
 * SelectedLastPassEntry and the title and id properties. A KVO observer on the selection count
 * toggles the OK button until Release removes that observer.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using PasswordManagerAccess.LastPass;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectLastPassEntryViewController")]
    public class SelectLastPassEntryViewController : BaseViewController
    {
		private NSButton butCollapseAll = new NSButton();
		private NSButton butExpandAll = new NSButton();

		private LastPassTreeViewModel treeList = new LastPassTreeViewModel();

		private readonly IEnumerable<Account> accountList;
		private readonly string accountName;
		private readonly CredentialsConnection connection;

		public SelectLastPassEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectLastPassEntryViewController(NSCoder coder) : base(coder)
        {
        }

		/// <summary>
		/// A null account list returns early, so neither field is set and InitializeTree loads
		/// nothing from this source.
		/// </summary>
		public SelectLastPassEntryViewController(IEnumerable<Account> accountList, string accountName) : this()
		{
			if (accountList == null)
			{
				return;
			}

			this.accountName = accountName;

			this.accountList = accountList;
		}

		public SelectLastPassEntryViewController(CredentialsConnection connection) : this()
		{
			this.connection = connection;
		}

		/// <summary>
		/// Private, so callers must use one of the two data constructors, each of which chains here
		/// to load the nib.
		/// </summary>
		private SelectLastPassEntryViewController() : base("SelectLastPassEntryView", NSBundle.MainBundle)
        {
        }

		[Outlet]
		private NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		private NSTreeController tcEntryTree { get; set; }

        /// <summary>
        /// These buttons are created in code rather than in the nib; AwakeFromNib gives them titles
        /// and click handlers.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {
            butExpandAll,
            butCollapseAll,
        };


        [Export("filter")]
		public string Filter
		{
			get { return treeList.Filter; }
			set
			{
				// Setting the filter re-filters the model and expands the outline so matches
				// inside collapsed nodes are visible. The KVO brackets also refresh treeItems,
				// which depends on filter.
				WillChangeValue("filter");
				treeList.Filter = value;
				treeList.FilterEntries();
				ovEntryTree.ExpandAll();
				DidChangeValue("filter");
			}
		}

		public string LastPassEntryTitle => Connection?.Name;

		public string LastPassEntryUuid => Connection?.Id;

		/// <summary>
		/// Returns the Account tag of the first selected node, or null when nothing is selected or
		/// the tag is not an Account.
		/// </summary>
		public Account SelectedLastPassEntry
		{
			get
			{
				if (tcEntryTree.SelectedObjects.Length > 0)
				{
					var item = tcEntryTree.SelectedObjects[0] as ITreeListNode;
					if (item != null)
					{
						return item.Tag as Account;
					}
				}

				return null;
			}
		}

		[Export("treeItems")]
		public TreeList TreeItems => (TreeList)treeList.TreeView;

		public new SelectLastPassEntryView View => (SelectLastPassEntryView)base.View;

		private Account Connection
		{
			get
			{
				if (tcEntryTree.SelectedObjects.IsNullOrEmpty())
				{
					return null;
				}

				var item = tcEntryTree.SelectedObjects[0] as ITreeListNode;
				if (item != null)
				{
					return item.Tag as Account;
				}

				return null;
			}
		}

		/// <summary>
		/// Declares that treeItems depends on filter, so bindings on treeItems are re-read whenever
		/// Filter changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
		{
			return new NSSet("filter");
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			butExpandAll.Title = UIResources.butExpandAll;
			butExpandAll.BezelStyle = NSBezelStyle.Rounded;
			butExpandAll.Bordered = true;
			butExpandAll.Font = NSFont.SystemFontOfSize(13);
			butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
			butExpandAll.Activated += ButExpandAllActivated;

			butCollapseAll.Title = UIResources.butCollapseAll;
			butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
			butCollapseAll.Bordered = true;
			butCollapseAll.Font = NSFont.SystemFontOfSize(13);
			butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
			butCollapseAll.Activated += ButCollapseAllActivated;

			ovEntryTree.Delegate = new OutlineViewDelegate(treeList.ImageList);
			// Sorts siblings ascending by the Name of each node's Tag, using locale-aware
			// comparison.
			tcEntryTree.SortDescriptors = new[]
			{
				new NSSortDescriptor("Tag.Name", true, new Selector("localizedCompare:")),
			};

			// Deferred with zero delay to the next run-loop pass, so initializeTree runs after the nib
			// is fully set up.
			PerformSelector(new Selector("initializeTree"), null, 0);

			if (DialogHost != null)
			{
				// Binds OK enablement to the selection count through an is-not-nil transformer;
				// ObserveValue also sets it directly from SelectedLastPassEntry.
				DialogHost.OKButton.Bind("enabled".ToNSString(), tcEntryTree, "selection.@count", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			}

			// Release removes this observer; ObserveValue recognises it by key path and object.
			tcEntryTree.AddObserver(this, "selection.@count".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		/// <summary>
		/// Each data constructor fills only one source, so at most one load runs; the tree is then
		/// fully expanded.
		/// </summary>
		[Export("initializeTree")]
		public void InitializeTree()
		{
			if (connection != null)
			{
				treeList.LoadItemsInTreeView(connection);
			}

			if (accountList != null)
			{
				treeList.LoadItemsInTreeView(accountList, accountName);
			}

			ovEntryTree.ExpandAll();
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selection.@count" && ofObject == tcEntryTree)
			{
				if (DialogHost != null)
				{
					// OK is enabled only when the first selected node carries an Account tag.
					DialogHost.OKButton.Enabled = SelectedLastPassEntry != null;
				}
			}
			else
			{
				base.ObserveValue(keyPath, ofObject, change, context);
			}
		}

		public override bool Release()
		{
			// If the base release declines, the observer stays registered and false is returned.
			if (!base.Release())
			{
				return false;
			}

			tcEntryTree.RemoveObserver(this, "selection.@count", IntPtr.Zero);

			return true;
		}

		private void ReleaseDesignerOutlets()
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

		private void ButExpandAllActivated(object sender, EventArgs e)
		{
			ovEntryTree.ExpandAll();
		}

		private void ButCollapseAllActivated(object sender, EventArgs e)
		{
			ovEntryTree.CollapseAll();
		}

		private class OutlineViewDelegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer imageTransformer;

			public OutlineViewDelegate(Core.Graphics.ImageList imageList)
			{
				this.imageTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			/// <summary>
			/// Gets the "CellId" view from the outline view. Its text is bound to the node's Name,
			/// and its image to ImageIndex, converted through the image-list transformer.
			/// </summary>
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				var result = (NSTableCellView)outlineView.MakeView("CellId", this);

				result.TextField.Bind("value".ToNSString(), item, "Name", ObjectHelper.NSDictionaryEmpty);
				result.ImageView.Bind("value".ToNSString(), item, "ImageIndex", NSDictionary.FromObjectAndKey(imageTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return result;
			}
		}
	}
}
