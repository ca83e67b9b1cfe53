/*
 * Shows a modal picker of password lists under one root row and exposes the chosen list through
 * CurrentPasswordList. Load, search and refresh each fetch the lists again from the
 * PasswordstateReader built in the constructor, pair each list with its ToString text, sort by
 * that text and pass the array to LoadItemsInTreeView, which clears and rebuilds the store. OK is
 * enabled only for a row holding a usable list, and activating a row clicks OK when OK is enabled.
 */
using System.Linq;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Custom;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Linux.Helpers;
using System.Collections.Generic;

namespace Client.Windows.Select
{
	public class SelectPasswordStateListEntryWindow : BaseModalDialog
	{
		/// <summary>
		/// Column of storeVault holding the RDMPasswordList; columns 0 and 1 carry the row text and
		/// icon, in the order values are passed to AppendValues.
		/// </summary>
		private const int COLUMN_PASSWORDLISTITEM_VALUE = 2;
		
		[Builder.Object] private Button butClear;
		[Builder.Object] private Button butOk;
		[Builder.Object] private Button butCollapseAll;
		[Builder.Object] private Button butExpandAll;
		[Builder.Object] private Entry txtSearch;
		[Builder.Object] private Image imgHeader;
		[Builder.Object] private Label lblHeader;
		[Builder.Object] private TreeView treeVault;
		[Builder.Object] private TreeStore storeVault;

		private readonly string credentialTarget;
		private readonly string username;
		private readonly string password;
		private readonly string selectedCredID;

		private TreePath selectedCredPath;
		private IKeeperRecord[] credentialsList;
		private string searchString;
		private readonly CyberArkSafe[] cyberArkSafes;

		private readonly CredentialsConnection credentialsConnection;
		private readonly PasswordstateReader passwordstateReader;

		public SelectPasswordStateListEntryWindow(CredentialsConnection connectionCredentials)
			: this(connectionCredentials, BuilderHelper.CreateBuilder())
		{
		}
		
		private SelectPasswordStateListEntryWindow(CredentialsConnection connectionCredentials, Builder builder)
			: base(builder.GetRawOwnedObject("SelectPasswordStateListEntryWindow"))
        {
            // Widgets must be bound here, before InitializeTree, because the first load writes to
            // storeVault and treeVault.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
			credentialsConnection = connectionCredentials;

			passwordstateReader = new PasswordstateReader(credentialsConnection);

			InitializeTree();
        }

		public RDMPasswordList CurrentPasswordList
		{
			get
			{
				if (!this.treeVault.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				return model.GetValue(iter, COLUMN_PASSWORDLISTITEM_VALUE) as RDMPasswordList;
			}
		}
		
		private void OnSelectionChanged(object sender, System.EventArgs e)
        {
			// The root row stores null, so selecting it yields -1 and disables OK; a list row
			// enables OK unless its PasswordListID is itself -1.
			butOk.Sensitive = (CurrentPasswordList?.PasswordListID ?? -1) != -1;
        }

        private void OnRowActivated(object sender, RowActivatedArgs e)
        {
            if (butOk.Sensitive)
            {
				butOk.Click();
            }
        }
		
		private void OnSearchChanged(object sender, System.EventArgs args)
		{
			// Upper-casing both sides makes the ListName match case-insensitive; an empty search
			// box matches every list, since Contains of an empty string is true.
			var itemList = passwordstateReader.GetPasswordLists()
				.Select(pl => new KeyValuePair<string, RDMPasswordList>(pl.ToString(), pl))
				.Where(pl => pl.Value.ListName.ToUpper().Contains(txtSearch.Text.ToUpper()))
				.OrderBy(kv => kv.Key)
				.ToArray();

			LoadItemsInTreeView(itemList);
			
		}

		private void InitializeTree()
		{
			if (passwordstateReader == null)
			{
				return;
			}
			
			var itemList = passwordstateReader.GetPasswordLists()
				.Select(pl => new KeyValuePair<string, RDMPasswordList>(pl.ToString(), pl))
				.OrderBy(kv => kv.Key)
				.ToArray();
			
			LoadItemsInTreeView(itemList);
		}
		private void LoadItemsInTreeView(KeyValuePair<string, RDMPasswordList>[] itemKeyValuePairs)
		{
			// The rebuild runs inside a wait indicator, which is hidden again once the rows are
			// expanded.
			UIService.ShowWaitProgress(string.Empty);

			storeVault.Clear();
			var root =  storeVault.AppendValues(UIResources.lblPasswordList, ImageResources.CredentialPasswordstateSmall.ToPixbuf(), null);
			foreach (var item in itemKeyValuePairs)
			{
				// The shown text drops the first character of the list's ToString, so that text
				// must not be empty; the sort key still uses the full text.
				storeVault.AppendValues(root, item.Value.ToString().Remove(0,1), item.Value.Image.ToPixbuf(), item.Value);
			}

			treeVault.ExpandAll();
			
			UIManager.HideWaitProgress();
		}

		
		private void OnButRefresh(object sender, System.EventArgs args)
		{
			txtSearch.Text = string.Empty;
			InitializeTree();
		}

		
	}
}
