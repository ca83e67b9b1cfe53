/*
 * Modal dialog that lists items from TeamPassHelper as a tree: a root row named after the user,
 * one child row for each folder that has matching items, and those items beneath it. Refresh
 * points the static TeamPassHelper at this dialog's host and key, fetches the folders, and
 * rebuilds the tree. The search entry rebuilds from the cached folders only, but each rebuild
 * fetches every folder's items again. The selected row's item column feeds SelectedTeamPassItem,
 * which in turn enables the OK button.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using TeamPassManagement;
using Action = System.Action;
using UIBuild = Gtk.Builder;

namespace Client.Windows.Select
{
	public class SelectTeamPassEntryWindow : BaseModalDialog
	{
		private const int MODEL_COLUMN_NAME = 0;
		private const int MODEL_COLUMN_IMAGE = 1;
		private const int MODEL_COLUMN_ITEM = 2;

		[UIBuild.Object] private readonly SearchEntry txtSearch = null;
		[UIBuild.Object] private readonly TreeView treeTeamPass = null;
		[UIBuild.Object] private readonly TreeStore storeTeamPass = null;
		[UIBuild.Object] private readonly Button butOk = null;
		[UIBuild.Object] private readonly Button butRefresh = null;

		private readonly string host;
		private readonly string apiKey;
		private readonly string username;

		private TeamPassManagement.TeamPassFolder[] entries;

		public TeamPassItem SelectedTeamPassItem
		{
			get
			{
				// The root row stores null and folder rows store a TeamPassFolder in the item
				// column, so the cast yields null for them.
				if (!treeTeamPass.Selection.GetSelected(out var model, out var treeIter)) return null;
				return model.GetValue(treeIter, MODEL_COLUMN_ITEM) as TeamPassItem;
			}
		}

		public SelectTeamPassEntryWindow(string host, string apiKey, string username) : this(host, apiKey, username, BuilderHelper.CreateBuilder()) { }
		private SelectTeamPassEntryWindow(string host, string apiKey, string username, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectTeamPassEntryWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.host = host;
			this.apiKey = apiKey;
			this.username = username;

			// Clicking the refresh button runs OnRefresh, so the tree is already loaded when
			// construction finishes.
			butRefresh.Click();
		}
		
		private void RefreshTree()
		{
			if (entries == null) return;
			storeTeamPass.Clear();

			var rootIter = storeTeamPass.AppendValues(username, ImageResources.GroupFolderSmall.ToPixbuf(), null);
			foreach (var folder in entries)
			{
				// Each folder's items are fetched on a worker task and waited for; labels are
				// matched in upper case as substrings, so an empty search keeps every item.
				var itemsInFolder = Task.Run(() => TeamPassHelper.GetItemsInFolder(folder.ID)).Result.Where(item => item.Label.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty)).ToArray();
				// Folders with no matching items are left out of the tree entirely.
				if (itemsInFolder.Length <= 0) continue;
				
				var iter = storeTeamPass.AppendValues(rootIter, folder.Title, ImageResources.GroupFolderSmall.ToPixbuf(), folder);
				foreach (var item in itemsInFolder) storeTeamPass.AppendValues(iter, item.Label, ImageResources.CredentialTeampassSmall.ToPixbuf(), item);
			}

			treeTeamPass.ExpandAll();
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			// TeamPassHelper's endpoint and key are static, so they are set again before every
			// fetch.
			TeamPassHelper.Uri = host;
			TeamPassHelper.ApiKey = apiKey;
			entries = Task.Run(() => TeamPassHelper.GetFolders(username)).Result.ToArray();
			RefreshTree();
		}

		private void OnSearchChange(object sender, EventArgs args)
		{
			RefreshTree();
		}
		
		private void OnSelectionChange(object sender, EventArgs args)
		{
			butOk.Sensitive = SelectedTeamPassItem != null;
		}

		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (butOk.Sensitive) butOk.Click();
		}
	}
}
