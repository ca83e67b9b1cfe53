/*
 * Connects to an Azure Key Vault and lists its secrets for the user to pick one; SelectedItem
 * returns the chosen SecretProperties. The constructor builds the SecretClient and then clicks
 * Refresh, so the first load runs through the same path as a manual refresh. GetSecretList fetches
 * the secret properties and stores them in currentSecretList, and RefreshTree rebuilds the store
 * from that list. The store is seen through a filter that matches the search text. Any fetch
 * failure shows an error and closes the dialog with Cancel.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Azure.Security.KeyVault.Secrets;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Windows.Select
{
	public class SelectAzureKeyVaultEntryWindow : BaseModalDialog
	{
		public SelectAzureKeyVaultEntryWindow(string url, string tenantID, string clientID, string clientSecret) : this(url, tenantID, clientID, clientSecret, BuilderHelper.CreateBuilder())
		{
		}

		const int MODEL_COLUMN_NAME = 0;
		const int MODEL_COLUMN_IMAGE = 1;
		const int MODEL_COLUMN_ITEM = 2;

		[Gtk.Builder.Object]
		private readonly Gtk.SearchEntry txtSearch;
		[Gtk.Builder.Object]
		private readonly Gtk.TreeView treeAuthAnvil;
		[Gtk.Builder.Object]
		private readonly Gtk.TreeModelFilter filterAuthAnvil;
		[Gtk.Builder.Object]
		private readonly Gtk.TreeStore storeAuthAnvil;
		[Gtk.Builder.Object]
		private readonly Gtk.Button butNextHundred;
		[Gtk.Builder.Object]
		private readonly Gtk.Button butOk;
		[Gtk.Builder.Object]
		private readonly Gtk.Button butRefresh;
		
		private readonly string url;

		/// <summary>
		/// Holds the last list fetched successfully; RefreshTree always draws from it.
		/// </summary>
		private readonly List<SecretProperties> currentSecretList = new List<SecretProperties>();
		private SelectAzureKeyVaultEntryWindow(string url, string tenantID, string clientID, string clientSecret, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectAzureKeyVaultEntryWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			this.url = url;

			// The client must exist before the Refresh click below, because GetSecretList uses it.
			Client = AzureKeyVaultManager.InitializeClient(url, tenantID, clientID, clientSecret);

			// A row is shown when its name in column 0 contains the search text, ignoring case, so
			// "db" matches "ProdDB". An empty search shows every row, and a row with a null name
			// is hidden.
			filterAuthAnvil.VisibleFunc = (model, iter) =>
			{
				return ((string)model.GetValue(iter, 0))?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;
			};

			try
			{
				// Clicking Refresh runs OnRefresh and loads the list for the first time.
				butRefresh.Click();
			}
			catch (System.Exception ex)
			{
				Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(ex.Message, false);
				Respond(Gtk.ResponseType.Cancel);
				Hide();
			}
		}

		public SecretProperties SelectedItem
		{
			get
			{
				if (!treeAuthAnvil.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				// Column 2 holds the SecretProperties object stored by RefreshTree.
				return model.GetValue(iter, MODEL_COLUMN_ITEM) as SecretProperties;
			}
		}

		public SecretClient Client { get; }

		private void RefreshTree(List<SecretProperties> secretList)
		{
			storeAuthAnvil.Clear();

			if (secretList == null || secretList.IsEmpty())
			{
				return;
			}

			foreach (var login in secretList)
			{
				// Columns are filled as name, icon and the SecretProperties item, in the order of
				// the MODEL_COLUMN constants.
				storeAuthAnvil.AppendValues(login.Name, ImageResources.RibbonCredentialsSmall.ToPixbuf(), login);
			}

			// Refilter applies the current search text to the newly added rows.
			filterAuthAnvil.Refilter();
		}

		private void GetSecretList()
		{
			(List<SecretProperties>, bool) result;

			try
			{
				async Task<(List<SecretProperties>, bool)> GetResult() => await AzureKeyVaultManager.GetSecretProperties(Client);

				// Reading Result blocks until the fetch finishes; a failure inside the task is
				// thrown here wrapped in an AggregateException and caught below.
				result = System.Threading.Tasks.Task.Run(GetResult).Result;
			}
			catch (System.Exception ex)
			{
				// Exceptions are logged and reported to the user, and the dialog closes with Cancel.
				LogManager.LogSilentError(ex, true);
				UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorFetchingTheSecretList, null, null);
				Respond(Gtk.ResponseType.Cancel);
				Hide();
				return;
			}

			//Notify the user and cancel if there's any failures
			if (result.Item2 == false)
			{
				UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorFetchingTheSecretList, null, null);
				Respond(Gtk.ResponseType.Cancel);
				Hide();
				return;
			}

			// The stored list is replaced only after a successful fetch.
			currentSecretList.Clear();
			currentSecretList.AddRange(result.Item1);
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			GetSecretList();
			// After a failed fetch this redraws the previous list, because currentSecretList was
			// left unchanged.
			RefreshTree(currentSecretList);
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			// Refilter re-runs the filter on every row whenever the search text changes.
			filterAuthAnvil.Refilter();
		}

		private void OnSelectionChange(object sender, EventArgs args)
		{
			// OK is enabled only while a row is selected.
			butOk.Sensitive = SelectedItem != null;
		}

		private void OnSelect(object sender, Gtk.RowActivatedArgs args)
		{
			// Activating a row clicks OK only when OK is enabled.
			if (butOk.Sensitive)
			{
				butOk.Click();
			}
		}
	}
}
