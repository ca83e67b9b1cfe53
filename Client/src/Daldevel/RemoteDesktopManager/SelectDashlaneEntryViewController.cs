/*
 * Shows the accounts of an open Dashlane vault in a filterable table so that one can be picked. A
 * full refresh reloads the vault into a cached list, and changing the filter rebuilds only the
 * table rows from that cache. Rows are wrappers that carry the account Id, which maps the table
 * selection back to the real account. The OK button is enabled only while a row is selected, and a
 * double-click on a selected row closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utility;
using Daldevel.Utils;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.DotNetFramework;
using Button = AppKit.NSButton;
using PasswordManagerAccess;
using PasswordManagerAccess.Dashlane;
using Vault = PasswordManagerAccess.Dashlane.Vault;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectDashlaneEntryViewController")]
	public class SelectDashlaneEntryViewController : BaseViewController
	{

		#region Inner Class
		/// <summary>
		/// Exposes name, note and url through key-value coding for the table bindings. The setters
		/// raise change notifications so that bound cells update.
		/// </summary>
		private class MyAccountWrapper : NSObject
		{
			private string _name;
			private string _note;
			private string _url;

			public MyAccountWrapper(string id, string name, string url, string note)
			{
				Id = id;
				this._name = name;
				this._url = url;
				this._note = note;
			}

			/// <summary>
			/// Not exported for binding. It only links the wrapper back to the matching account.
			/// </summary>
			public String Id { get; private set; }

			#region Properties Binding

			[Export("name")]
			string Name
			{
				get
				{
					return this._name;
				}
				set
				{
					this.WillChangeValue("name");
					this._name = value;
					this.DidChangeValue("name");
				}
			}

			[Export("note")]
			string Note
			{
				get
				{
					return this._note;
				}
				set
				{
					this.WillChangeValue("note");
					this._note = value;
					this.DidChangeValue("note");
				}
			}

			[Export("url")]
			string Url
			{
				get
				{
					return this._url;
				}
				set
				{
					this.WillChangeValue("url");
					this._url = value;
					this.DidChangeValue("url");
				}
			}

			#endregion
		}
		#endregion

		#region Private fields

		private string _Filter;
		/// <summary>
		/// Set only by the vault constructor, so instances built from a handle or a coder have
		/// none, and refreshing shows an error.
		/// </summary>
		private readonly Vault _vault;
		/// <summary>
		/// The unfiltered account list. The array controller holds only the filtered wrappers.
		/// </summary>
		readonly List<Account> _dashlaneAccounts = new List<Account>();
		readonly Button _butRefresh = new Button();


		#endregion

		#region Constructors


		public SelectDashlaneEntryViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectDashlaneEntryViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectDashlaneEntryViewController(Vault vault) : base("SelectDashlaneEntryViewController", NSBundle.MainBundle)
		{
			_vault = vault;
		}
		#endregion

		#region Properties

		#region Properties Binding
		[Outlet]
		NSArrayController acAccounts { get; set; }

		[Outlet]
		NSTableView tvAccounts { get; set; }

		[Export("filter")]
		public string Filter
		{
			get
			{
				return this._Filter;
			}
			// Re-filters the cached list without reloading the vault, between the change
			// notifications.
			set
			{
				this.WillChangeValue("filter");
				this._Filter = value;
				this.RefreshEntries(true);
				this.DidChangeValue("filter");
			}
		}

		#endregion

		/// <summary>
		/// Null when there is no selection. Otherwise it returns the first cached account whose Id
		/// matches the selected wrapper.
		/// </summary>
		public Account SelectedAccount
		{
			get
			{
				if (acAccounts == null || acAccounts.SelectedObjects == null || acAccounts.SelectedObjects.Length < 1)
				{
					return null;
				}

				MyAccountWrapper wrapper = acAccounts.SelectedObjects[0] as MyAccountWrapper;

				if (wrapper == null)
				{
					return null;
				}

				return _dashlaneAccounts.FirstOrDefault(x => x.Id == wrapper.Id);
			}
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new Button[] {_butRefresh};
			}
		}

		new public SelectDashlaneEntryView View => (SelectDashlaneEntryView)base.View;

		#endregion

		#region Methods

		

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_butRefresh.Title = UIResources.butRefresh;
			_butRefresh.BezelStyle = NSBezelStyle.RegularSquare;
			_butRefresh.Bordered = true;
			_butRefresh.Font = NSFont.SystemFontOfSize(13);
			_butRefresh.SetButtonType(NSButtonType.MomentaryLight);			
			_butRefresh.Activated += ButRefresh_Activated;
			
			tvAccounts.DoubleClick += OnTvAccounts_DoubleClick;
		
			if (DialogHost != null)
			{
				// OK is enabled only while the selection index count indicates a selection.
				DialogHost.OKButton.Bind("enabled", acAccounts, "selectionIndexes.@count", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption)); 
			}

			this.RefreshEntries();

		}

		/// <summary>
		/// Blocks OK when nothing is selected.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (SelectedAccount == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Detaches the handlers that were attached in AwakeFromNib.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}			
			
			_butRefresh.Activated -= ButRefresh_Activated;
			tvAccounts.DoubleClick -= OnTvAccounts_DoubleClick;

			return true;
		}

		private void ButRefresh_Activated(object sender, EventArgs e)
		{
			this.RefreshEntries();
		}

		/// <summary>
		/// With skipRefresh set to false, the cache is cleared and refilled from the vault while a
		/// wait indicator shows. The finally block hides the indicator even when the refresh
		/// throws, and the exception still propagates.
		/// </summary>
		private void RefreshEntries(bool skipRefresh = false)
		{
			if (_vault == null)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheCredentialsAreInvalid, false);
				return;
			}

			acAccounts.Clear();

			if (!skipRefresh)
			{
				_dashlaneAccounts.Clear();

				UIManager.ShowWaitProgress(MsgResources.RefreshingTheAccountList);

				Account[] entries;
				try
				{
					DashlaneHelper.RefreshAccounts(this._vault);
                    
					entries = DashlaneHelper.GetAccountsFromCache();
				}
				finally
				{
					UIManager.HideWaitProgress();
				}

				if (entries != null && entries.Length > 0)
				{
					_dashlaneAccounts.AddRange(entries);
				}
			}

		    // Case-insensitive substring match on the name, url or note. A null filter becomes
		    // empty, which matches every account. For example, the filter "Mail" keeps an account
		    // named "gmail" because "gmail" contains "mail".
		    foreach (Account account in _dashlaneAccounts)
		    {
                if (account.Name.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant())
                    || account.Url.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant())
                    || account.Note.ToLowerInvariant().Contains(StringUtils.NullToEmpty(this.Filter).ToLowerInvariant()))
                {
                    MyAccountWrapper wrapper= new MyAccountWrapper(account.Id, account.Name, account.Url, account.Note);
                    acAccounts.AddObject(wrapper);
                }
            }
		}

		/// <summary>
		/// Closes with OK only when a row is selected and a dialog host exists.
		/// </summary>
		private void OnTvAccounts_DoubleClick(object sender, EventArgs e)
		{
			if (this.SelectedAccount != null)
			{
				if (DialogHost != null)
				{
					DialogHost.Close(DialogResult.OK);
				}
			}
		}

		/// <summary>
		/// Disposes each outlet that is still set and nulls it.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (acAccounts != null)
			{
				acAccounts.Dispose();
				acAccounts = null;
			}

			if (tvAccounts != null)
			{
				tvAccounts.Dispose();
				tvAccounts = null;
			}
		}

		#endregion
	}
}
