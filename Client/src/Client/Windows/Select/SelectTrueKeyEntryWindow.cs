/*
 * Modal dialog that lists the accounts of a vault opened through UIService.ShowTrueKeyUI for the
 * given credentials connection and lets the user pick one. Showing the dialog clicks refresh,
 * which checks that an email and password are set, opens the vault, and replaces the cached
 * account list. The search entry only re-filters that cache into the list store. The selected
 * row's account object backs SelectedAccount, which in turn enables the OK button.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Helpers;
using PasswordManagerAccess.TrueKey;
using UIBuild = Gtk.Builder;

namespace Client.Windows.Select
{
	public class SelectTrueKeyEntryWindow : BaseModalDialog
	{
		private const int MODEL_COLUMN_NAME = 0;
		private const int MODEL_COLUMN_URL = 1;
		private const int MODEL_COLUMN_NOTE = 2;
		private const int MODEL_COLUMN_ACCOUNT = 3;

		[UIBuild.Object] private readonly SearchEntry txtSearch = null;
		[UIBuild.Object] private readonly TreeView listAccount = null;
		[UIBuild.Object] private readonly ListStore storeAccount = null;
		[UIBuild.Object] private readonly Button butOk = null;
		[UIBuild.Object] private readonly Button butRefresh = null;

		private readonly CredentialsConnection connection;
		private readonly List<Account> accounts;

		public Account SelectedAccount
		{
			get
			{
				if (!listAccount.Selection.GetSelected(out var model, out var treeIter)) return null;
				// Every row stores its Account in column 3, so the direct cast holds for any
				// selected row.
				return (Account)model.GetValue(treeIter, MODEL_COLUMN_ACCOUNT);
			}
		}

		public SelectTrueKeyEntryWindow(CredentialsConnection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder()) { }
		private SelectTrueKeyEntryWindow(CredentialsConnection credentialsConnection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectTrueKeyEntryWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			connection = credentialsConnection;
			accounts = new List<Account>();
		}
		
		private void RefreshTree()
		{
			if (accounts == null) return;
			storeAccount.Clear();

			foreach (var account in accounts)
			{
				// Names are compared in upper case as substrings, so an empty search keeps every
				// account.
				if (!account.Name.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty)) continue;
				storeAccount.AppendValues(account.Name, account.Url, account.Note, account);
			}

			listAccount.ExpandAll();
		}

		private void OnShown(object sender, EventArgs args)
		{
			// Loading happens when the dialog is shown rather than in the constructor, by clicking
			// refresh.
			butRefresh.Click();
		}

		private void OnRefreshVaultEntries(object sender, EventArgs args)
		{
			// A missing email or password stops the refresh with an error and keeps the previous
			// accounts.
			if (string.IsNullOrEmpty(connection.TrueKeyEmail) || string.IsNullOrEmpty(connection.TrueKeyPassword))
			{
				UIService.ShowErrorMessage(MsgResources.TheCredentialsAreInvalid);
				return;
			}

			var trueKeyResult = UIService.ShowTrueKeyUI(connection);
			// A cancelled vault prompt also keeps the previous list and tree unchanged.
			if (trueKeyResult.Canceled) return;

			// The list is cleared only after a non-cancelled result. If that result has no
			// accounts, the tree is rebuilt empty.
			accounts.Clear();
			if (trueKeyResult.Vault?.Accounts == null) { RefreshTree(); return; }

			accounts.AddRange(trueKeyResult.Vault.Accounts);
			RefreshTree();
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			RefreshTree();
		}
		
		private void OnSelectionChange(object sender, EventArgs args)
		{
			butOk.Sensitive = SelectedAccount != null;
		}

		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (butOk.Sensitive) butOk.Click();
		}
	}
}
