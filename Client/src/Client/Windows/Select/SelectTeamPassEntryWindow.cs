/*
 * Modal dialog that lists TeamPass items for one user, grouped by folder, and exposes the selected
 * item. The constructor stores the host, API key and user name, then clicks Refresh. Refresh
 * points TeamPassHelper at that host and key, fetches the user's folders synchronously and
 * rebuilds the tree. RefreshTree also runs on every search change. It fetches each folder's items
 * again, keeps those whose label contains the search text ignoring case, and adds folders with any
 * match under a root row named after the user. Selecting an item row enables Ok, and activating a
 * row clicks Ok only when it is enabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Client.Helpers;
using Client.Utils;
using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using TeamPassManagement;

namespace Client.Windows.Select
{
    public class SelectTeamPassEntryWindow : BaseModalDialog
    {

        /// <summary>
        /// Column order of storeTeamPass rows: display text, icon, then the TeamPassFolder or
        /// TeamPassItem object.
        /// </summary>
        const int MODEL_COLUMN_NAME = 0;
        const int MODEL_COLUMN_IMAGE = 1;
        const int MODEL_COLUMN_ITEM = 2;

        [Builder.Object]
        private readonly SearchEntry txtSearch = null;

        [Builder.Object]
        private readonly TreeView treeTeamPass = null;

        [Builder.Object]
        private readonly TreeStore storeTeamPass = null;

        [Builder.Object]
        private readonly Button butOk = null;

        [Builder.Object]
        private readonly Button butRefresh = null;

        private readonly String host;

        private readonly String apiKey;

        private readonly String username;

        /// <summary>
        /// Null until the first refresh; RefreshTree does nothing while it is null.
        /// </summary>
        private TeamPassFolder[] entries;

        // ********************************************************************************

        public SelectTeamPassEntryWindow(String host, String apiKey, String username)
            : this(host, apiKey, username, BuilderHelper.CreateBuilder())
        {
        }

        // ********************************************************************************

        private SelectTeamPassEntryWindow(String host, String apiKey, String username, Builder builder)
            : base(builder.GetRawOwnedObject("SelectTeamPassEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.host = host;
            this.apiKey = apiKey;
            this.username = username;

            // Runs the same load path as a user pressing Refresh, so the tree is filled during
            // construction.
            butRefresh.Click();
        }

        // ********************************************************************************

        public TeamPassItem SelectedTeamPassItem
        {
            get
            {
                TreeIter iter;
                ITreeModel model;

                // With nothing selected the property is null; folder rows hold a TeamPassFolder
                // and the root holds no object, so the cast also yields null for them.
                if (!this.treeTeamPass.Selection.GetSelected(out model, out iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_COLUMN_ITEM) as TeamPassItem;
            }
        }

        // ********************************************************************************

        private void RefreshTree()
        {
            if (this.entries == null)
            {
                return;
            }

            // The store is cleared first so a rebuild never duplicates rows.
            this.storeTeamPass.Clear();

            // The root row gets only a name and icon, leaving its object column empty.
            TreeIter itUserRootNode = this.storeTeamPass.AppendValues(this.username,
                ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Connection).ToPixbuf());

            foreach (TeamPassFolder folder in this.entries)
            {
                // Each folder's items are requested again on every rebuild, and .Result waits for
                // each request in turn; an empty or missing search text keeps every item.
                TeamPassItem[] items = Task.Run(() => TeamPassHelper.GetItemsInFolder(folder.ID)).Result
                    .Where(item => item.Label.ToUpper().Contains(this.txtSearch?.Text.ToUpper() ?? String.Empty)).ToArray();

                // Folders with no matching items are left out of the tree entirely.
                if (items.Length <= 0)
                {
                    continue;
                }

                TreeIter itFolderNode = this.storeTeamPass.AppendValues(itUserRootNode, folder.Title, ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Connection).ToPixbuf(), folder);

                foreach (TeamPassItem item in items)
                {
                    this.storeTeamPass.AppendValues(itFolderNode, item.Label, ImageResources.GetSvgSmallImage(SvgNames.Teampass).ToPixbuf(), item);
                }
            }

            this.treeTeamPass.ExpandAll();
        }

        // ********************************************************************************

        private void OnRefresh(object sender, EventArgs args)
        {
            // These are static settings on TeamPassHelper, so they are reset before each fetch to
            // this dialog's host and key.
            TeamPassHelper.Uri = this.host;

            TeamPassHelper.ApiKey = this.apiKey;

            this.entries = Task.Run(() => TeamPassHelper.GetFolders(this.username)).Result.ToArray();

            this.RefreshTree();
        }

        // ********************************************************************************

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.RefreshTree();
        }

        // ********************************************************************************

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Ok is enabled only for item rows, because SelectedTeamPassItem is null for the root
            // and for folder rows.
            this.butOk.Sensitive = this.SelectedTeamPassItem != null;
        }

        // ********************************************************************************

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
