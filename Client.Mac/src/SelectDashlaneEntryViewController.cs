/*
 * Lists the accounts of a Dashlane vault in a dialog so one can be picked. The full list lives in
 * the accounts field, while the array controller holds filtered AccountWrapper objects that the
 * table binds to. LoadAccounts either fetches from the vault behind a wait indicator (initial load
 * and the Refresh button) or just refilters the in-memory list (Filter changes). OK is enabled
 * only while something is selected, a double-click with a selection closes the dialog with OK, and
 * SelectedAccount maps the selected wrapper back to its Account by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;
using PasswordManagerAccess.Dashlane;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectDashlaneEntryViewController")]
	public class SelectDashlaneEntryViewController : BaseViewController
	{
		private NSArrayController accountsController;
		private NSTableView accountsTableView;
		private readonly Vault vault;
		private string filter;
		/// <summary>
		/// Unfiltered accounts from the last fetch; only a vault refresh replaces its contents.
		/// </summary>
		private readonly List<Account> accounts = new List<Account>();
		/// <summary>
		/// Created here rather than in the nib, and offered to the dialog host through
		/// AdditionalDialogControls.
		/// </summary>
		private readonly NSButton _refreshButton = new NSButton();

		public SelectDashlaneEntryViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectDashlaneEntryViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// A null vault is accepted here, and LoadAccounts then reports invalid credentials.
		/// </summary>
		public SelectDashlaneEntryViewController(Vault vault) : base("SelectDashlaneEntry", NSBundle.MainBundle)
		{
			this.vault = vault;
		}

		// ------------------------------------------------------------

		#region Exposed Outlets

		[Outlet]
		NSArrayController acAccounts
		{
			get { return this.accountsController; }
			set { this.accountsController = value; }
		}

		[Outlet]
		NSTableView tvAccounts
		{
			get { return this.accountsTableView; }
			set { this.accountsTableView = value; }
		}

		void ReleaseDesignerOutlets()
		{
			if (this.acAccounts != null)
			{
				this.acAccounts.Dispose();
				this.acAccounts = null;
			}

			if (this.tvAccounts != null)
			{
				this.tvAccounts.Dispose();
				this.tvAccounts = null;
			}
		}

		#endregion

		// ------------------------------------------------------------
		
		#region Exposed Actions

		#endregion

		// ------------------------------------------------------------

		#region Properties

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				// Each call wraps the same button instance, so handlers attached in AwakeFromNib
				// stay with it.
				return new NSButton[]
				{
					this._refreshButton
				};
			}
		}

		/// <summary>
		/// Exported for key-value coding so a search field can bind to "filter"; the setter
		/// refilters the cached list and brackets the change with will/did notifications.
		/// </summary>
		[Export("filter")]
		public string Filter
		{
			get { return this.filter; }
			set
			{
				WillChangeValue("filter");
				this.filter = value;
				this.LoadAccounts(true);
				DidChangeValue("filter");
			}
		}

		public Account SelectedAccount
		{
			get
			{
				// Only the first selected object counts; with no selection or no controller the
				// result is null.
				if (this.acAccounts?.SelectedObjects == null || this.acAccounts.SelectedObjects.Length < 1)
				{
					return null;
				}

				var selectedRow = this.acAccounts.SelectedObjects[0] as AccountWrapper;

				if (selectedRow == null)
				{
					return null;
				}

				// The lookup is by Id in the cached list, so with duplicate Ids the first match
				// wins, and the result is null if a refresh dropped that Id.
				return this.accounts.FirstOrDefault(i => i.Id == selectedRow.Id);
			}
		}

		public new SelectDashlaneEntryView View => (SelectDashlaneEntryView)base.View;

		#endregion

		// ------------------------------------------------------------

		#region Methods

		public override void AwakeFromNib()
		{
			// Loading ends with a vault fetch, after the button, double-click handler and OK
			// binding are in place.
			base.AwakeFromNib();

			//need to set it manually
			this._refreshButton.Title = UIResources.butRefresh;
			this._refreshButton.BezelStyle = NSBezelStyle.Rounded;
			this._refreshButton.Bordered = true;
			this._refreshButton.Font = NSFont.SystemFontOfSize(13);
			this._refreshButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this._refreshButton.Activated += this.RefreshButtonOnActivated;

			//listen to double clicks
			this.tvAccounts.DoubleClick += this.TvAccountsOnDoubleClick;

			// selectedObjects.@count goes through HasSelectionTransformer to drive the OK button's
			// Enabled state; without a dialog host no binding is made.
			this.DialogHost?.OKButton.Bind("Enabled", this.acAccounts, "selectedObjects.@count",
				NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			this.LoadAccounts();
		}

		public override bool OnBeforeOKClick()
		{
			if(!base.OnBeforeOKClick()) return false;

			// This blocks OK when the selection cannot be mapped back to a cached account.
			if (this.SelectedAccount == null)
			{
				return false;
			}

			return true;
		}

		public override bool Release()
		{
			// Handlers are detached only when the base release succeeds; otherwise they stay
			// attached.
			if (!base.Release()) return false;
			
			//stop listening to double clicks
			this._refreshButton.Activated -= this.RefreshButtonOnActivated;
			this.tvAccounts.DoubleClick -= this.TvAccountsOnDoubleClick;

			return true;
		}

		private void RefreshButtonOnActivated(object sender, EventArgs e)
		{
			this.LoadAccounts(false);
		}

		/// <summary>
		/// reloadFromCache true keeps the accounts list and only rebuilds the filtered wrappers;
		/// false clears it and fetches anew.
		/// </summary>
		void LoadAccounts(bool reloadFromCache = false)
		{
			if (this.vault == null)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheCredentialsAreInvalid, false);
				return;
			}

			// The controller is emptied on both paths so wrappers from an earlier load never pile
			// up.
			this.acAccounts.Clear();

			if (!reloadFromCache)
			{
				this.accounts.Clear();

#pragma warning disable 618
				Client.MessageBox.ShowWaitProgress(MsgResources.RefreshingTheAccountList);

				Account[] refreshedAccounts;

				// The finally block hides the wait indicator even when the refresh throws, and the
				// exception then propagates to the caller.
				try
				{
					DashlaneHelper.RefreshAccounts(this.vault);

					refreshedAccounts = DashlaneHelper.GetAccountsFromCache();
				}
				finally
				{
					Client.MessageBox.HideWaitProgress();
				}
#pragma warning restore 618

				// A null or empty result leaves the account list empty.
				if (refreshedAccounts != null && refreshedAccounts.Any())
				{
					this.accounts.AddRange(refreshedAccounts);
				}
			}

			// The match is a case-insensitive substring test on name, URL or note; e.g. filter
			// "MAIL" keeps an account named "Gmail". A null filter becomes an empty string, which
			// every string contains, so every account passes.
			foreach (var a in this.accounts)
			{
				//filter
				if (!a.Name.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant()) &&
					!a.Url.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant()) &&
					!a.Note.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant()))
				{
					continue;
				}

				// Accounts are copied into NSObject wrappers because the array controller and
				// table can bind only to Objective-C objects.
				var accountWrapper = new AccountWrapper(a.Id, a.Name, a.Url, a.Note);
				this.acAccounts.AddObject(accountWrapper);
			}
		}

        private void TvAccountsOnDoubleClick(object sender, EventArgs e)
        {
	        if (this.SelectedAccount == null)
	        {
		        return;
	        }

			// Closing with OK hands the current SelectedAccount to whoever opened the dialog.
			this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
        }

        #endregion

        #region AccountWrapper

		/// <summary>
		/// Exposes name, note and url as KVC keys for the table's column bindings; Id is not
		/// exported and serves only the SelectedAccount lookup.
		/// </summary>
		class AccountWrapper : NSObject
		{
			private string name;
			private string note;
			private string url;
			private string id;

			/// <summary>
			/// The fields are set directly, so no change notifications fire while the wrapper is
			/// built.
			/// </summary>
			public AccountWrapper(string id, string name, string url, string note)
			{
				this.Id = id;
				this.name = name;
				this.url = url;
				this.note = note;
			}

			public string Id
			{
				get { return this.id; }
				private set { this.id = value; }
			}

			[Export("name")]
			private string Name
			{
				get { return name; }
				set
				{
					this.WillChangeValue("name");
					this.name = value;
					this.DidChangeValue("name");
				}
			}

			[Export("note")]
			private string Note
			{
				get { return note; }
				set
				{
					this.WillChangeValue("note");
					this.note = value;
					this.DidChangeValue("note");
				}
			}

			[Export("url")]
			private string Url
			{
				get { return url; }
				set
				{
					this.WillChangeValue("url");
					this.url = value;
					this.DidChangeValue("url");
				}
			}
		}

		#endregion
	}
}
