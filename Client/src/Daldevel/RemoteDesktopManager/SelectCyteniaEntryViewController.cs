/*
 * Lists Cytenia accounts for the user to pick one, under a header and with a filter. Setting
 * Filter restarts a one-shot 500 ms timer, and when it fires, accounts are loaded again through
 * CyteniaManager with the current filter. The result replaces the array controller's content as
 * AccountModel wrappers. The OK button follows the table selection, and SelectedAccount returns
 * the account behind the first selected row.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using System.Timers;
using Daldevel.RemoteDesktopManager.Properties;
using Cytenia.SDK;
using Cytenia.SDK.DTOs;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectCyteniaEntryViewController")]
	public class SelectCyteniaEntryViewController : BaseViewController
	{
		private bool isLoading;
		
		/// <summary>
		/// Debounce timer: each Filter change restarts it, and because AutoReset is turned off in
		/// AwakeFromNib it fires once, 500 ms after the last change, so three letters typed within
		/// that time cause a single reload.
		/// </summary>
		private readonly System.Timers.Timer filterTimer = new System.Timers.Timer(500);
		
		/// <summary>
		/// One image instance shared by every AccountModel row.
		/// </summary>
		private readonly NSImage accountImage = ImageResources.GetSvgSmallImage("Credentials", ImagePaletteType.Auto);

		private string filter = string.Empty;
		
		public SelectCyteniaEntryViewController(NativeHandle handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectCyteniaEntryViewController(NSCoder coder) : base(coder)
		{
		}
		
		public SelectCyteniaEntryViewController(ConnectionEngine engine) : base(engine, "SelectCyteniaEntryView", NSBundle.MainBundle)
		{
		}
		
		public Account SelectedAccount
		{
			get
			{
				// Null when nothing is selected or the first selected object is not an
				// AccountModel.
				return this.arrayController.SelectedObjects.Length > 0 && this.arrayController.SelectedObjects[0] is AccountModel a ? a.Account : null;
			}
		}

		public new SelectCyteniaEntryView View => (SelectCyteniaEntryView)base.View;

		[Export("filter")]
		private string Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				this.WillChangeValue("filter");
				this.filter = value;
				this.DidChangeValue("filter");
				
				this.filterTimer.Stop();
				this.filterTimer.Start();
			}
		}

		[Export("isLoading")]
		private bool IsLoading
		{
			get
			{
				return this.isLoading;
			}
			set
			{
				this.WillChangeValue("isLoading");
				this.isLoading = value;
				this.DidChangeValue("isLoading");
			}
		}

		[Outlet]
		private NSArrayController arrayController { get; set; }

		[Outlet]
		private HeaderView headerView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			if (this.DialogHost != null)
			{
				// Bound only when hosted; OK is enabled while the array controller has a
				// selection.
				this.DialogHost.OKButton.Bind("enabled", arrayController, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
			}

			this.headerView.Title = Properties.StaticResources.Cytenia;
			this.headerView.Image = ImageResources.GetSvgLargeImage("Cytenia", ImagePaletteType.Auto);

			this.filterTimer.AutoReset = false;
			// Elapsed is raised on a System.Timers.Timer pool thread, not the UI thread;
			// LoadAccounts sends its property and content changes through ThreadManager.Invoke.
			this.filterTimer.Elapsed += this.FilterTimerElapsed;

			this.LoadAccounts();
		}

		public void FilterTimerElapsed(object sender, ElapsedEventArgs args)
		{
			this.LoadAccounts();
		}

		private async void LoadAccounts()
		{
			// A call that arrives while a load is in progress returns at once without loading.
			if (this.IsLoading)
				return;

			ThreadManager.Invoke(() => this.IsLoading = true);

			try
			{
				// Requests accounts for the current filter, with null treated as empty; the 100
				// and 1 arguments are passed as given.
				var accounts = await CyteniaManager.GetAccounts(this.Filter ?? string.Empty, 100, 1);

				// A null or empty result clears the list rather than keeping the previous rows.
				if (accounts == null || accounts.Count == 0)
				{
					ThreadManager.Invoke(() => this.arrayController.Content = new NSArray());
				}
				else
				{
					ThreadManager.Invoke(() => this.arrayController.Content = NSArray.FromNSObjects(accounts.Select(account => new AccountModel(account, this.accountImage)).ToArray()));
				}
			}
			finally
			{
				// Cleared in finally, so a failed request does not block later loads.
				ThreadManager.Invoke(() => this.IsLoading = false);
			}
		}

		[Action("TableViewDoubleClick:")]
		private void TableViewDoubleClick(NSObject sender)
		{
			// Double-click closes with OK only when a row with an account is selected.
			if (this.SelectedAccount != null)
			{
				this.DialogHost?.Close(DialogResult.OK);
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.arrayController != null)
			{
				this.arrayController.Dispose();
				this.arrayController = null;
			}

			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}
		}
		
		/// <summary>
		/// NSObject row wrapper exposing the shared image and the account's name under the keys
		/// image and name; a null account shows an empty name.
		/// </summary>
		private class AccountModel : NSObject
		{
			private readonly Account account;
			
			public AccountModel(Account account, NSImage image)
			{
				this.account = account;
				this.Image = image;
			}
			
			public Account Account => account;
			
			[Export("image")]
			private NSImage Image { get; }
			
			[Export("name")]
			private string Name => this.account?.Name ?? string.Empty;
		}
	}
}
