/*
 * Lets the user pick one password from a modal tree and exposes it through CurrentPassword. The
 * constructor binds widgets, builds a PasswordstateReader and loads every password; typing in the
 * search box or pressing refresh fetches the passwords again, sorts them by their ToString text
 * and rebuilds the store under a single root row. OK follows the selection, and activating a row
 * clicks OK only when OK is enabled.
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
	public class SelectPasswordstatePasswordEntryWindow : BaseModalDialog
	{
		/// <summary>
		/// Store column holding the RDMPassword; the root row leaves it null.
		/// </summary>
		private const int COLUMN_PASSWORDLISTITEM_VALUE = 2;
		
		[Builder.Object] private Button butClear;
		[Builder.Object] private Button butOk;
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
		private readonly string token;
		private readonly string url;
		private readonly string virtualAppName;
		private PasswordstateReader passwordstateReader;

		public SelectPasswordstatePasswordEntryWindow(CredentialsConnection connectionCredentials)
			: this(connectionCredentials, BuilderHelper.CreateBuilder())
		{
		}
		
		private SelectPasswordstatePasswordEntryWindow(CredentialsConnection connectionCredentials, Builder builder)
			: base(builder.GetRawOwnedObject("SelectPasswordstatePasswordEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
			credentialsConnection = connectionCredentials;

			passwordstateReader = new PasswordstateReader(credentialsConnection);

			InitializeTree();
        }
		
		

		public RDMPassword CurrentPassword
		{
			get
			{
				// No selected row gives null without reading the model; a selected root row also
				// gives null because its value column is empty.
				if (!this.treeVault.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				return model.GetValue(iter, COLUMN_PASSWORDLISTITEM_VALUE) as RDMPassword;
			}
		}
		
		
		private void OnSelectionChanged(object sender, System.EventArgs e)
        {
			// Example: the root row gives null, falls back to -1 and leaves OK disabled; a
			// password row enables OK unless its PasswordID is -1.
			butOk.Sensitive = (CurrentPassword?.PasswordID ?? -1) != -1;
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
			// Filters on Name, case-insensitively through ToUpper, but sorts by ToString text; an
			// empty search box keeps all passwords.
			var itemList = passwordstateReader.GetPasswords()
				.Select(pl => new KeyValuePair<string, RDMPassword>(pl.ToString(), pl))
				.Where(pl => pl.Value.Name.ToUpper().Contains(txtSearch.Text.ToUpper()))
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
			
			var itemList = passwordstateReader.GetPasswords()
				.Select(pl => new KeyValuePair<string, RDMPassword>(pl.ToString(), pl))
				.OrderBy(kv => kv.Key)
				.ToArray();

			LoadItemsInTreeView(itemList);
		}
		private void LoadItemsInTreeView(KeyValuePair<string, RDMPassword>[] itemKeyValuePairs)
		{
			storeVault.Clear();
			var root =  storeVault.AppendValues(UIResources.lblPassword, ImageResources.CredentialPasswordstateSmall.ToPixbuf(), null);
			foreach (var item in itemKeyValuePairs)
			{
				// Every password row shows its full ToString text and the same credentials icon,
				// whatever the password.
				storeVault.AppendValues(root, item.Value.ToString(), ImageResources.RibbonCredentialsSmall.ToPixbuf(), item.Value);
			}

			treeVault.ExpandAll();
		}

		
		private void OnButRefresh(object sender, System.EventArgs args)
		{
			// Clearing the text before reloading makes the tree and the empty search box agree on
			// an unfiltered list.
			txtSearch.Text = string.Empty;
			InitializeTree();
		}

		
	}
}
