/*
 * Lets the user pick one credential from a Pleasant Password Server folder hierarchy. The refresh
 * handler reads the whole hierarchy through PleasantPasswordServerReader and caches its root in
 * rootFolder. Search changes only rebuild the tree from that cache, so new server data appears
 * only after a refresh. Rows carry their SCredentialGroup or SCredential in the item column, and
 * OK is enabled only when the selected row holds an SCredential.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using PassMan.Client.ServiceModels;

namespace Client.Windows.Select
{
    public class SelectPleasantPasswordServerEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column layout of the store: display name, icon, then the group or credential object.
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
            : base(builder.GetRawOwnedObject(nameof(SelectPleasantPasswordServerEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            credentialConnection = credential;
            // Fires the refresh button's click handler, so the first load follows the same path as
            // a manual refresh.
            butRefresh.Click();
        }

        public SCredential SelectedPleasantPasswordServerEntry
        {
            get
            {
                // Folder rows hold an SCredentialGroup in the item column; only an SCredential
                // passes the as cast, and anything else gives null.
                return !treePleasantPassword.Selection.GetSelected(out var model, out var iter) ? null : model.GetValue(iter, MODEL_COLUMN_ITEM) as SCredential;
            }
        }

        private void RefreshTree()
        {
            storePleasantPassword.Clear();
            // The root node is appended empty and filled by LoadItemInTreeView, which returns
            // without setting any values when rootFolder is null.
            LoadItemInTreeView(storePleasantPassword.AppendNode(), rootFolder);
            treePleasantPassword.ExpandAll();
        }

        private void LoadItemInTreeView(TreeIter currentNode, SCredentialGroup group)
        {
            if (group == null)
            {
                return;
            }
            
            storePleasantPassword.SetValues(currentNode, group.Name, ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Folder).ToPixbuf(), group);

            // Credentials are filtered by a case-insensitive ordinal substring match on Name, but
            // folders are never filtered, so a folder with no matches still appears, empty.
            foreach (var credential in group.Credentials.Where(credential => credential.Name.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase)))
            {
                storePleasantPassword.AppendValues(currentNode, credential.Name, ImageResources.GetSvgSmallImage(SvgNames.Credentials).ToPixbuf(), credential);
            }

            // Recurses depth first, appending a blank child node for each subgroup before filling
            // it.
            group.Children.ForEach(g =>
            {
                LoadItemInTreeView(storePleasantPassword.AppendNode(currentNode), g);
            });
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            var pleasantPassword = new PleasantPasswordServerReader(Engine, credentialConnection);
            rootFolder = pleasantPassword.GetDatabaseHierarchy();
            RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // Rebuilds from the cached hierarchy without contacting the server again.
            RefreshTree();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = SelectedPleasantPasswordServerEntry != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
                butOk.Click();
        }
    }
}
