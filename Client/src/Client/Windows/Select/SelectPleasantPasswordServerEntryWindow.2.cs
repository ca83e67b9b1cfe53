/*
 * Shows a modal tree of a credential hierarchy, with groups as folder nodes and credentials as
 * leaves, and exposes the selected credential. Refresh builds a new PleasantPasswordServerReader
 * and keeps the whole hierarchy in rootFolder; search only rebuilds the tree from that kept
 * hierarchy without fetching again.
 */
using System.Linq;
using Gtk;
using PassMan.Client.ServiceModels;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Custom;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Select
{
	public class SelectPleasantPasswordServerEntryWindow : BaseModalDialog
	{
		/// <summary>
		/// Store columns: name text, icon, and the bound group or credential object, in the order
		/// passed to SetValues and AppendValues.
		/// </summary>
		private const int MODEL_COLUMN_NAME = 0;
		private const int MODEL_COLUMN_IMAGE = 1;
		private const int MODEL_COLUMN_ITEM = 2;

		[Builder.Object] private readonly SearchEntry txtSearch;
		[Builder.Object] private readonly TreeView treePleasantPassword;
		[Builder.Object] private readonly TreeStore storePleasantPassword;
		[Builder.Object] private readonly Button butOk;
		[Builder.Object] private readonly Button butRefresh;

		private readonly Connection credentialConnection;
		private SCredentialGroup rootFolder;

		public SelectPleasantPasswordServerEntryWindow(Connection credential)
			: this(credential, BuilderHelper.CreateBuilder())
		{
		}

		private SelectPleasantPasswordServerEntryWindow(Connection credential, Builder builder)
			: base(builder.GetRawOwnedObject("SelectPleasantPasswordServerEntryWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			credentialConnection = credential;

			// Emitting clicked after Autoconnect runs whatever handler the builder bound to the
			// refresh button, so the first load takes the same path as a user click.
			butRefresh.Click();
		}

		public SCredential SelectedPleasantPasswordServerEntry
		{
			get
			{
				if (!treePleasantPassword.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				return model.GetValue(iter, MODEL_COLUMN_ITEM) as SCredential;
			}
		}

		private void RefreshTree()
		{
			this.storePleasantPassword.Clear();
			LoadItemInTreeView(this.storePleasantPassword.AppendNode(), rootFolder);
			this.treePleasantPassword.ExpandAll();
		}

		private void LoadItemInTreeView(TreeIter currentNode, SCredentialGroup group)
		{
			// A null group, as before any hierarchy is loaded, leaves the node already appended
			// for it blank.
			if(group == null)
				return;
			
			storePleasantPassword.SetValues(currentNode, 
				group.Name,
				ImageResources.GroupFolderSmall.ToPixbuf(),
				group);

			// Only credentials are filtered, by case-insensitive substring on Name; folders stay
			// even when none of their credentials match, e.g. searching "web" keeps "WebAdmin" and
			// drops "DB".
			foreach (var credential in group.Credentials.Where(credential => credential.Name.ToUpper().Contains(txtSearch.Text.ToUpper())))
			{
				storePleasantPassword.AppendValues(currentNode,
					credential.Name,
					ImageResources.RibbonCredentialsSmall.ToPixbuf(),
					credential);
			}
			
			group.Children.ForEach(g =>
			{
				// Each child group gets a fresh node under the current one before recursing, so a
				// folder lists its credentials before its subfolders.
				this.LoadItemInTreeView(storePleasantPassword.AppendNode(currentNode), g);
			});
		}
		
		private void OnRefresh(object sender, System.EventArgs args)
		{
			var reader = new PleasantPasswordServerReader(credentialConnection);
			rootFolder = reader.GetDatabaseHierarchy();
			
			RefreshTree();
		}

		private void OnSearchChange(object sender, System.EventArgs args)
		{
			RefreshTree();
		}
		
		private void OnSelectionChange(object sender, System.EventArgs args)
		{
			butOk.Sensitive = SelectedPleasantPasswordServerEntry != null;
		}
		
		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (butOk.Sensitive)
			{
				butOk.Click();
			}
		}
	}
}
