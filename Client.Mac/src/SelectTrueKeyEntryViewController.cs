/*
 * Dialog controller for picking one TrueKey account. LoadAccounts checks the connection's email
 * and password, opens the TrueKey UI to get a vault, and wraps each account in an AccountItem kept
 * in _allAccounts. ApplyFilter copies the matching subset into Accounts, which the nib's array
 * controller shows. OK and double-click record the first selected item's Account, and Cancel
 * clears it. Each change to Filter reruns the filter, and the refresh button reloads from TrueKey.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using AppKit;
	using Client;
	using Core;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Foundation;
	using PasswordManagerAccess;
	using PasswordManagerAccess.TrueKey;
	
	[Register("SelectTrueKeyEntryViewController")]
	public class SelectTrueKeyEntryViewController : BaseViewController
	{
		private CredentialsConnection _connection;
		
		/// <summary>
		/// The filtered subset on display, replaced as a whole by each ApplyFilter call.
		/// </summary>
		private AccountItem[] _accounts;
		
		private string _filter;
		/// <summary>
		/// The full unfiltered list; LoadAccounts clears and refills it.
		/// </summary>
		private List<AccountItem> _allAccounts = 
			new List<AccountItem>();
		
		private Account _selectedAccount;

		/// <summary>
		/// Array controller from the nib; its selection is read on OK and on double-click.
		/// </summary>
		private NSArrayController _arrayController;

		public SelectTrueKeyEntryViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectTrueKeyEntryViewController(NSCoder coder) : base(coder)
		{
		}
		
		public SelectTrueKeyEntryViewController(CredentialsConnection connection) :
			base(nameof(SelectTrueKeyEntryViewController), NSBundle.MainBundle)
		{
			this._connection = connection;
		}

		public Account SelectedAccount
		{
			get
			{
				return this._selectedAccount;
			}
			set
			{
				this._selectedAccount = value;
			}
		}
		
		public new SelectTrueKeyEntryView View
		{
			get { return (SelectTrueKeyEntryView)base.View; }
		}
		
		[Export("accounts")]
		private AccountItem[] Accounts
		{
			get
			{
				return this._accounts;
			}
			set
			{
				this.WillChangeValue("accounts");
				this._accounts = value;
				this.DidChangeValue("accounts");
			}
		}
		
		[Export("filter")]
		private string Filter
		{
			get
			{
				return this._filter;
			}
			set
			{
				this.WillChangeValue(nameof(Filter));
				this._filter = value;
				this.DidChangeValue(nameof(Filter));
				// Recomputes Accounts after each filter change, so the list follows the typed
				// text.
				this.ApplyFilter();
			}
		}

		public override bool OnBeforeOKClick()
		{
			// An empty selection yields a null SelectedAccount but still returns true, letting the
			// dialog close.
			if (this._arrayController.SelectedObjects.Length == 0)
			{
				this.SelectedAccount = null;
				return true;
			}
			// With several rows selected, only the first one's account is kept.
			this.SelectedAccount = ((AccountItem)this._arrayController.SelectedObjects[0]).Account;
			return true;
		}

		public override void ViewDidLoad()
		{
			this.LoadAccounts();
		}

		protected override bool OnBeforeCancelClick()
		{
			this.SelectedAccount = null;
			return true;
		}

		private void LoadAccounts()
		{
			// Missing credentials show an error and return before the list is cleared, so the old
			// entries stay visible.
			if (string.IsNullOrEmpty(this._connection.TrueKeyEmail) || 
				string.IsNullOrEmpty(this._connection.TrueKeyPassword))
			{
				bool flag = Kernel.UIService.ShowErrorMessage(MsgResources.TheCredentialsAreInvalid, false);
				return;
			}
			// Cleared before reloading, so a refresh does not duplicate entries.
			this._allAccounts.Clear();
			IOpenTrueKeyResult trueKeyResult = Kernel.UIService.ShowTrueKeyUI(this._connection);
			// A null vault, such as from a cancelled login, leaves the list empty and refreshes
			// Accounts.
			if (trueKeyResult.Vault == null)
			{
				this.ApplyFilter();
				return;
			}
			Account[] accounts = trueKeyResult.Vault.Accounts;
			// A vault with a null accounts array leaves the list empty.
			if (accounts != null)
			{
				this._allAccounts.AddRange(
					from account in accounts select new AccountItem(account));
			}
			this.ApplyFilter();
		}

		private void ApplyFilter()
		{
			// A null or empty filter shows every loaded account.
			if (string.IsNullOrEmpty(this._filter))
			{
				this.Accounts = this._allAccounts.ToArray();
				return;
			}
			// Case-insensitive substring match on name, URL or note. For example, the filter
			// "Bank" matches an account named "my bank account".
			this.Accounts = (from item in this._allAccounts
													  where item.Name.ToLower().Contains(this._filter.ToLower()) ||
													  item.Url.ToLower().Contains(this._filter.ToLower()) ||
													  item.Note.ToLower().Contains(this._filter.ToLower())
													  select item).ToArray<AccountItem>();
		}

		[Outlet]
		private NSArrayController acAccounts
		{
			get
			{
				return this._arrayController;
			}
			set
			{
				this._arrayController = value;
			}
		}

		[Action("butRefreshClick:")]
		private void butRefreshClick(NSObject sender)
		{
			this.LoadAccounts();
		}

		[Action("tableViewDoubleClick:")]
		private void TableViewDoubleClick(NSObject _)
		{
			// A double-click with no selected row does nothing.
			if (this.acAccounts.SelectedObjects.Length == 0)
			{
				return;
			}
			this.SelectedAccount = ((AccountItem)this.acAccounts.SelectedObjects[0]).Account;
			base.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		private void ReleaseOutlets()
		{
			if (this.acAccounts != null)
			{
				this.acAccounts.Dispose();
				this.acAccounts = null;
			}
		}

		/// <summary>
		/// NSObject wrapper that exposes an account's fields under the key-value keys name, url and
		/// note, so table columns can bind to them.
		/// </summary>
		private class AccountItem : NSObject
		{
			private Account _account;

			public AccountItem(Account account)
			{
				this.Account = account;
			}
			
			[Export("name")]
			public string Name
			{
				// Each exported property reads straight from the wrapped Account.
				get { return this.Account.Name; }
			}
			
			[Export("url")]
			public string Url
			{
				get { return this.Account.Url; }
			}
			
			[Export("note")]
			public string Note
			{
				get { return this.Account.Note; }
			}

			public Account Account
			{
				get
				{
					return this._account;
				}
				set
				{
					this._account = value;
				}
			}
		}
	}
}
