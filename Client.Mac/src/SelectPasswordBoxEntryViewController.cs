/*
 * Dialog that shows password box accounts as a filterable tree and lets the user pick one. A
 * PasswordBoxTreeViewModel owns the tree data. The nib's tree controller and outline view bind to
 * TreeItems, and Filter rebuilds that tree. After the nib wakes, the tree is loaded on a deferred
 * call, either from a connection or from a supplied account list. Two code-built buttons are added
 * to the dialog host to expand or collapse the tree. The OK button tracks whether the selection
 * holds an Account, through a binding and a KVO observer. The observer added in AwakeFromNib is
 * removed in Release.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Daldevel.PasswordBoxManagement;
using Core.Graphics;
using Daldevel.Mac.UI;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Mac.UI.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPasswordBoxEntryViewController")]
    public class SelectPasswordBoxEntryViewController : BaseViewController
    {
	    /// <summary>
	    /// These buttons are created in code rather than in the nib, and they reach the dialog host
	    /// through AdditionalDialogControls. The one named btCancelAll collapses the tree.
	    /// </summary>
	    private readonly NSButton btCancelAll = new NSButton();
		private readonly NSButton btExpandAll = new NSButton();
		private readonly PasswordBoxTreeViewModel _treeModel = new PasswordBoxTreeViewModel();

		private readonly IEnumerable<Account> _accountList;
	    private readonly string _accountName;
		private readonly CredentialsConnection _connection;

		[Outlet]
		NSOutlineView ovEntryTree { get; set; }

		[Outlet]
		NSTreeController tcEntryTree { get; set; }

        public SelectPasswordBoxEntryViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectPasswordBoxEntryViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// With a null list, the fields stay unset, so InitializeTree loads nothing from a list.
		/// </summary>
		public SelectPasswordBoxEntryViewController(IEnumerable<Account> accountList, string accountName) : this()
		{
			if (accountList == null)
			{ return; }

			_accountName = accountName;
			_accountList = accountList;
		}

		/// <summary>
		/// A connection takes precedence over an account list when the tree is loaded.
		/// </summary>
		public SelectPasswordBoxEntryViewController(CredentialsConnection connection) : this()
		{
            _connection = connection;
		}

		public SelectPasswordBoxEntryViewController() : base((string)Daldevel.RemoteDesktopManager.Business.Dialogs.SelectPasswordBoxEntry, NSBundle.MainBundle)
		{
		}

		#region IDialogViewController implementation

	    public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get { return new [] { this.btExpandAll, this.btCancelAll}; }
		}

		#endregion

		#region Filter Property

		[Export("filter")]
		public string Filter
		{
			get { return _treeModel.Filter; }
			set
			{
				// treeItems is announced as changing before the model is refiltered, so the bound
				// tree controller reloads the filtered tree on DidChangeValue.
				WillChangeValue("treeItems");
				_treeModel.Filter = value;
				_treeModel.FilterEntries();

#pragma warning disable CS0612 // Type or member is obsolete
				// The tree is expanded after filtering so that matches nested in groups stay
				// visible.
				this.ovEntryTree.ExpandAll();
#pragma warning restore CS0612 // Type or member is obsolete

				DidChangeValue("treeItems");
			}
		}

		#endregion

				#region SelectedCredentialEntryNode Readonly Property
		/// <summary>
		/// Title and UUID both come from the first selected node and are null when nothing is
		/// selected or the node's Tag is not an Account.
		/// </summary>
		public string PasswordBoxEntryTitle
		{
			get { return this.SelectedCredentialEntryNode?.Name; }
		}
		#endregion
		#region SelectedCredentialEntryUuid Readonly Property
		public string PasswordBoxEntryUuid
		{
			get { return this.SelectedCredentialEntryNode?.Id; }
		}
		#endregion
		#region SelectedPasswordBoxEntries Readonly Property
		public Account SelectedPasswordBoxEntry
		{
			get
			{
				// Only the first selected object counts. A node that is not an ITreeListNode, or
				// whose Tag is not an Account, yields null.
				if (this.tcEntryTree.SelectedObjects.Length > 0)
				{
					return (this.tcEntryTree.SelectedObjects[0] as ITreeListNode)?.Tag as Account;
				}

				return null;
			}
		}
		#endregion

		#region TreeView Property
		[Export("treeItems")]
        public global::Client.TreeList TreeItems
		{
			// The model's TreeView is cast to Client.TreeList, which is the type bound under
			// treeItems.
			get { return (global::Client.TreeList)_treeModel.TreeView; }
		}
		#endregion

		#region View Property

		public new SelectPasswordBoxEntryView View
		{
			get { return (SelectPasswordBoxEntryView) base.View; }
		}

		#endregion

		#region Private Properties

		Account SelectedCredentialEntryNode
		{
			get
			{
				if (this.tcEntryTree.SelectedObjects.IsNullOrEmpty())
				{
					return null;
				}

				return (this.tcEntryTree.SelectedObjects[0] as ITreeListNode)?.Tag as Account;
			}
		}
		#endregion

		#region KeyPaths

		/// <summary>
		/// Cocoa's dependent-key convention uses this to tell observers of treeItems that it
		/// changes whenever filter changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingTreeItems")]
		public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
		{
            return new NSSet("filter");
		}

        #endregion

        #region UI Events

		public override void AwakeFromNib()
		{ 
			base.AwakeFromNib();

            this.btExpandAll.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butExpandAll;
			this.btExpandAll.BezelStyle = NSBezelStyle.Rounded;
			this.btExpandAll.Bordered = true;
			this.btExpandAll.Font = NSFont.SystemFontOfSize(13);
			this.btExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
			this.btExpandAll.Activated += (sender, e) =>
			{
#pragma warning disable CS0612 // Type or member is obsolete
				this.ovEntryTree.ExpandAll();
			};
			
			this.btCancelAll.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butCollapseAll;
			this.btCancelAll.BezelStyle = NSBezelStyle.Rounded;
			this.btCancelAll.Bordered = true;
			this.btCancelAll.Font = NSFont.SystemFontOfSize(13);
			this.btCancelAll.SetButtonType(NSButtonType.MomentaryPushIn);
			this.btCancelAll.Activated += (sender, e) =>
			{
				this.ovEntryTree.CollapseAll();
			};

			// The delegate builds each row's cell and maps image indexes through the model's image
			// list.
			this.ovEntryTree.Delegate = new OmniDataviewDelegate(_treeModel.ImageList);
			// Top-level order is by Name, ascending and case-insensitive.
			this.tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("Name", true, new Selector("caseInsensitiveCompare:")) };

			// The zero-delay perform defers tree loading to a later pass of the run loop, after
			// AwakeFromNib has returned.
			this.PerformSelector(new Selector("initializeTree"), null, 0.0);

			if (this.DialogHost != null)
			{
				// OK enablement is bound to the selection count. The observer below also sets
				// Enabled directly from whether an Account is selected.
				this.DialogHost.OKButton.Bind(new NSString(NSObjectExtensions.BindingNames.Enabled), this.tcEntryTree, "selection.@count", NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName,AppkitConstants.NSValueTransformerNameBindingOption ));
			}

			// This registration pairs with the RemoveObserver in Release.
			this.tcEntryTree.AddObserver(this, new NSString("selection.@count"), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// A connection wins over an account list. With neither set, the tree is only expanded.
			if (_connection != null)
			{
				_treeModel.LoadItemsInTreeView(_connection);
			}
			else if (_accountList != null)
			{
				_treeModel.LoadItemsInTreeView(_accountList, _accountName);
			}

#pragma warning disable CS0612 // Type or member is obsolete
			this.ovEntryTree.ExpandAll();
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
            // Only selection-count changes from this controller's tree controller are handled
            // here. Every other notification goes to the base.
            if (keyPath == new NSString("selection.@count")
				&& ReferenceEquals(ofObject, this.tcEntryTree))
			{
				if (this.DialogHost != null)
				{
					this.DialogHost.OKButton.Enabled = this.SelectedPasswordBoxEntry != null;
				}
			}
			else
			{
				base.ObserveValue(keyPath, ofObject, change, context);
			}
		}

		/// <summary>
		/// The observer is removed only when base release succeeds. On failure it stays registered.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			this.tcEntryTree.RemoveObserver(this, "selection.@count", IntPtr.Zero);

			return true;
		}

		/// <summary>
		/// Supplies the row views for the outline view. Each cell is bound to its tree item rather
		/// than filled once.
		/// </summary>
		private class OmniDataviewDelegate : NSOutlineViewDelegate
		{
            private readonly ImageListIndexToImageTransformer _imageListTransformer;

            public OmniDataviewDelegate(ImageList imageList)
			{
                _imageListTransformer = new ImageListIndexToImageTransformer(imageList);
			}

			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Cells are reused through the nib's "nameCell" identifier, so the bindings are
				// set again for every item.
				var cellView = (NSTableCellView)outlineView.MakeView(new NSString("nameCell"), this);

				// Bind Cell Values
				cellView.TextField.Bind(new NSString("value"), item, new NSString("Name"), ObjectHelper.NSDictionaryEmpty);
				// ImageIndex is converted to an image through the list passed to the constructor.
				cellView.ImageView.Bind(new NSString("value"), item, new NSString("ImageIndex"), NSDictionary.FromObjectAndKey(_imageListTransformer, AppkitConstants.NSValueTransformerBindingOption));

				return cellView;
			}
		}

		#endregion

		/// <summary>
		/// Disposes both outlets and nulls them.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (ovEntryTree != null)
			{
				ovEntryTree.Dispose();
				ovEntryTree = null;
			}

			if (tcEntryTree != null)
			{
				tcEntryTree.Dispose();
				tcEntryTree = null;
			}
		}
	}
}
