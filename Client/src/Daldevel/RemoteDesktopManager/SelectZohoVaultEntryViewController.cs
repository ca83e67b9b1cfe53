/*
 * Lets the user pick one Zoho Vault account from a tree shown in a dialog. The credential
 * constructor builds a tree model that AwakeFromNib and the refresh button ask to load. The
 * outline view shows that tree through the tcEntries tree controller. Each selection change in
 * tcEntries enables the host's OK button only when the selected node carries an account.
 * Double-clicking a row clicks OK. The selection observer added in AwakeFromNib is removed in
 * Release.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SelectZohoVaultEntryViewController : BaseViewController
	{
		public SelectZohoVaultEntryViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectZohoVaultEntryViewController (NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib named after the controller and passes the credentials straight to the tree
		/// model.
		/// </summary>
		public SelectZohoVaultEntryViewController (string userName, string password, string passphrase) : base ("SelectZohoVaultEntryViewController", NSBundle.MainBundle)
		{
			_treeViewModel = new ZohoVaultTreeViewModel (userName, password, passphrase);
		}

		#region Properties

		public new SelectZohoVaultEntryView View
		{
			get { return (SelectZohoVaultEntryView)base.View; }
		}

		[Export ("filter")]
		public string Filter 
		{ 
			get
			{
				return _filter; 
			}
			set
			{
				// The model is filtered between WillChangeValue and DidChangeValue, so observers
				// of "filter" are notified only after the tree reflects the new text.
				this.WillChangeValue ("filter");
				_filter = value;
				_treeViewModel.FilterEntries (_filter);
				this.DidChangeValue ("filter");
			}
		}

		/// <summary>
		/// Exported so nib bindings can reach the model's tree; the cast assumes the model's tree
		/// is a TreeList.
		/// </summary>
		[Export("treeView")]
		public TreeList TreeView
		{
			get { return (TreeList)_treeViewModel.TreeView; }
		}

		public PasswordManagerAccess.ZohoVault.Account CurrentAccount
		{
			// Only the first selected object counts, and the result is null when nothing is
			// selected, the object is not a tree node, or its Tag is not an account.
			get
			{
				if (tcEntries.SelectedObjects.Length > 0 && tcEntries.SelectedObjects[0] is ITreeListNode)
				{
					return ((ITreeListNode)tcEntries.SelectedObjects[0]).Tag as PasswordManagerAccess.ZohoVault.Account;
				}

				return null;
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Starts empty rather than null, so the getter never returns null before the first
		/// assignment.
		/// </summary>
		private string _filter = string.Empty;

		readonly ZohoVaultTreeViewModel _treeViewModel;

		#endregion
		
		#region Events

		[Action ("butRefreshClick:")]
		private void ButRefreshButtonClicked (NSObject sender)
		{
			_treeViewModel.LoadItemsInTree ();
		}

		void OvEntries_DoubleClick (object sender, EventArgs e)
		{
			// Double-click acts as OK only when a dialog host exists.
			if (DialogHost != null)
			{
				DialogHost.OKButton.PerformClick (this);
			}
		}

		#endregion
		
		#region NSViewController
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.Image = ImageResources.CredentialZohoVaultLarge;
			hvHeader.Title = UIResources.FrmSelectZohoVaultEntry_WizardTitle;

			ovEntries.Delegate = new NSOutlineViewDelegateClass ();
			ovEntries.DoubleClick += OvEntries_DoubleClick;

			// The tree is loaded before the selection observer is attached.
			_treeViewModel.LoadItemsInTree ();

			tcEntries.AddObserver (this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue (NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			// Only tcEntries selection changes are handled here; every other notification goes to
			// the base class.
			if ((string)keyPath == "selectedObjects" && observedObject == tcEntries)
			{
				if (DialogHost != null)
				{
					DialogHost.OKButton.Enabled = CurrentAccount != null;
				}
				return;
			}

			base.ObserveValue (keyPath, observedObject, change, context);
		}

		public override bool Release ()
		{
			// The observer is removed only when the base release reports success, pairing with the
			// AddObserver call in AwakeFromNib.
			if (base.Release ())
			{
				tcEntries.RemoveObserver (this, "selectedObjects", IntPtr.Zero);
				return true;
			}

			return false;
		}

		#endregion

		sealed class NSOutlineViewDelegateClass : NSOutlineViewDelegate
		{
			public NSOutlineViewDelegateClass ()
			{
			}

			public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Reuses the nib's "cellView" cell, binds its text to the item's "title" key and
				// gives every row the same small icon.
				var view = (NSTableCellView)outlineView.MakeView ("cellView", this);

				view.TextField.Bind ("value", item, "title", ObjectHelper.NSDictionaryEmpty);
				view.ImageView.Image = ImageResources.CredentialDefaultSmall;

				return view;
			}
		}
    }
}
