/*
 * Lets the user pick one LastPass account from a filterable tree. The tree's data lives in a view
 * model that is filled from either a credentials connection or an account list, whichever
 * constructor received one. Loading is queued on the run loop from AwakeFromNib, so the outline
 * view and tree controller exist before items arrive. Selection state flows from the tree
 * controller: observing its canAdd key updates the host's OK button, and the Release override
 * removes that observer. Filter changes refilter the model and, through a dependent-key
 * declaration, make bindings re-read treeItems.
 */
using System;
using System.Collections.Generic;

using Client;

using AppKit;
using AppKit.Extension;
using Foundation;

using Core.Graphics;
using Core.Models.Session;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using PasswordManagerAccess.LastPass;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("SelectLastPassEntryViewController")]
	public class SelectLastPassEntryViewController : BaseViewController
	{
		/// <summary>
		/// Built in code rather than the nib, and handed to the dialog host through
		/// AdditionalDialogControls.
		/// </summary>
		readonly NSButton expandButton = new NSButton ();
		readonly NSButton collapseButton = new NSButton ();
		readonly LastPassTreeViewModel viewModel = new LastPassTreeViewModel ();
		/// <summary>
		/// Set by one public constructor each; InitializeTree loads whichever is non-null.
		/// </summary>
		readonly IEnumerable<Account> accountList;
		readonly string accountName;
		readonly CredentialsConnection connection;

		public SelectLastPassEntryViewController (IntPtr handle) : base (handle)
		{
			
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public SelectLastPassEntryViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}

		public SelectLastPassEntryViewController (IEnumerable<Account> accountList, string accountName) : this ()
		{
			// With a null list, accountName is also left unset, so InitializeTree loads nothing
			// from this path and the tree stays empty.
			if (accountList == null) {
				return;
			}

			this.accountName = accountName;
			this.accountList = accountList;
		}

		public SelectLastPassEntryViewController (CredentialsConnection connection) : this ()
		{
			this.connection = connection;
		}

		/// <summary>
		/// Private; the public constructors chain here to load the nib from the main bundle.
		/// </summary>
		SelectLastPassEntryViewController () : base ("SelectLastPassEntryViewController", NSBundle.MainBundle)
		{
		}

		public override IEnumerable<NSControl> AdditionalDialogControls {
			get {
				return new [] {
					expandButton, collapseButton
				};
			}
		}

		[Export("filter")]
		public string Filter {
			get { return viewModel.Filter; }
			// Refiltering happens between the two notices, so observers of filter, and of
			// treeItems through the dependent-key method, read the already-filtered tree.
			set {
				WillChangeValue ("filter");
				viewModel.Filter = value; 
				viewModel.FilterEntries ();
				ovEntryTree.ExpandAll ();
				DidChangeValue ("filter");
			}
		}

		/// <summary>
		/// Null when nothing is selected; otherwise the Name of the selected Account.
		/// </summary>
		public string LastPassEntryTitle { 
			get {
				if (SelectedEntry == null) {
					return default (string);
				}
				return SelectedEntry.Name;
			} 
		}

		public string LastPassEntryUuid { 
			get {
				if (SelectedEntry == null) {
					return default (string);
				}
				return SelectedEntry.Id;
			} 
		}

		/// <summary>
		/// Only the first selected object counts; null when nothing is selected or that node's Tag
		/// is not an Account.
		/// </summary>
		public Account SelectedLastPassEntry { 
			get {
				if (tcEntryTree.SelectedObjects.Length != 0) {
					if (tcEntryTree.SelectedObjects [0] is ITreeListNode node) {
						return node.Tag as Account;
					}
				}
				return default(Account);
			} 
		}

		/// <summary>
		/// Key-value coding re-reads this whenever filter changes, because of the
		/// keyPathsForValuesAffectingTreeItems method below.
		/// </summary>
		[Export("treeItems")]
		public TreeList TreeItems {
			get {
				return (TreeList)viewModel.TreeView;
			}
		}

		public new SelectLastPassEntryView View {
			get {
				return (SelectLastPassEntryView) base.View;
			}
		}

		Account SelectedEntry {
			get {
				if (tcEntryTree.SelectedObjects.IsNullOrEmpty ()) {
					return null;
				}
				if (tcEntryTree.SelectedObjects [0] is ITreeListNode node) {
					return node.Tag as Account;
				}
				return null;
			}
		}

		[Outlet]
		NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		NSTreeController tcEntryTree { get; set; }

		/// <summary>
		/// Cocoa calls this class method by naming convention to learn that a change to filter also
		/// changes treeItems.
		/// </summary>
		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems ()
		{
			return new NSSet (new string [] {"filter"});
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// These buttons are styled here because they are not in the nib.
			expandButton.Title = UIResources.butExpandAll;
			expandButton.BezelStyle = NSBezelStyle.Rounded;
			expandButton.Bordered = true;
			expandButton.Font = NSFont.SystemFontOfSize (13);
			expandButton.SetButtonType (NSButtonType.MomentaryPushIn);
			expandButton.Activated += (sender, e) => ovEntryTree.ExpandAll ();

			collapseButton.Title = UIResources.butCollapseAll;
			collapseButton.BezelStyle = NSBezelStyle.Rounded;
			collapseButton.Bordered = true;
			collapseButton.Font = NSFont.SystemFontOfSize (13);
			collapseButton.SetButtonType (NSButtonType.MomentaryPushIn);
			collapseButton.Activated += (sender, e) => ovEntryTree.CollapseAll ();

			// The delegate gets the view model's image list so each row can turn its image index
			// into an image.
			ovEntryTree.Delegate = new DataSource (viewModel.ImageList);

			// localizedStandardCompare: sorts as Finder does, so "Item 2" comes before "Item 10",
			// and ignores case.
			tcEntryTree.SortDescriptors = new NSSortDescriptor [] { new NSSortDescriptor ("Name", true, new ObjCRuntime.Selector ("localizedStandardCompare:")) };
			// A zero delay still queues InitializeTree on the run loop, so it runs after
			// AwakeFromNib returns instead of during nib loading.
			PerformSelector (new ObjCRuntime.Selector ("initializeTree"), null, 0.0);
			if (DialogHost != null) {
				// Initial binding; afterwards the canAdd observer below also sets Enabled directly
				// from whether an Account is selected.
				DialogHost.OKButton.Bind ("enabled", tcEntryTree, "canAdd", NSDictionary.FromObjectAndKey (AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			}
			// Balanced by RemoveObserver in Release, with the same key and zero context.
			tcEntryTree.AddObserver (this, "canAdd", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		/// <summary>
		/// Exported so the queued selector can reach it. With neither source set, no items load but
		/// the expand call still runs.
		/// </summary>
		[Export("initializeTree")]
		public void InitializeTree () {
			if (this.connection != null) {
				viewModel.LoadItemsInTreeView (this.connection);
			}
			if (accountList != null) {
				viewModel.LoadItemsInTreeView (accountList, this.accountName);
			}
			ovEntryTree.ExpandAll ();
		}

		/// <summary>
		/// Handles only canAdd from this tree controller; any other notification is passed to the
		/// base so its own observations keep working.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "canAdd") {
				if (ofObject == tcEntryTree) {
					if (DialogHost != null) {
						DialogHost.OKButton.Enabled = SelectedLastPassEntry != null;
					}
					return;
				}
			}
			base.ObserveValue (keyPath, ofObject, change, context);
		}

		public override bool Release ()
		{
			// If the base declines to release, the observer stays registered and false is
			// returned.
			if (!base.Release ()) {
				return false;
			}
			tcEntryTree.RemoveObserver (this, "canAdd", IntPtr.Zero);
			return true;
		}
		
		void ReleaseDesignerOutlets ()
		{
			if (this.tcEntryTree != null)
			{
				this.tcEntryTree.Dispose ();
				this.tcEntryTree = null;
			}
			if (this.ovEntryTree != null)
			{
				this.ovEntryTree.Dispose ();
				this.ovEntryTree = null;
			}
		}


		/// <summary>
		/// Serves as the outline view's delegate, building one cell view per row.
		/// </summary>
		class DataSource: NSOutlineViewDelegate {
			readonly ImageListIndexToImageTransformer imageTransformer;
			public DataSource (ImageList imageList)
			{
				imageTransformer = new ImageListIndexToImageTransformer (imageList);
			}
			public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Reuses or creates the cell whose identifier in the nib is "BaseId".
				var view = (NSTableCellView) outlineView.MakeView ("BaseId", this);
				view.TextField.Bind ("value", item, "Name", ObjectHelper.NSDictionaryEmpty);
				// The transformer turns the row's imageIndex into an image from the list given at
				// construction.
				view.ImageView.Bind ("value", item, "imageIndex", NSDictionary.FromObjectAndKey (imageTransformer, AppkitConstants.NSValueTransformerBindingOption));
				return view;
			}
		}
	}
}
