/*
 * Lists the entries of a vault for a given host and user, shown through a ConnectionTreeView
 * wrapped around tvEntries, and returns the selected Connection. The constructor sets the title
 * and header icon from isHubPersonal, then clicks the refresh button to trigger the first load. On
 * refresh the store is cleared and LoadItems fetches the connections, keeps the supported kinds,
 * sorts them by formatted name and hands them to the tree view. Search text goes to the tree
 * view's filter, and Ok is enabled only while the selected row holds a Connection.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectDaldevelHubEntryWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Image imgHeader;
        
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeStore storeEntry;
        [Builder.Object] private readonly TreeModelFilter storeFilter;
        [Builder.Object] private readonly TreeView tvEntries;
        /// <summary>
        /// Column indexes in the entry store: column 1 holds the name and column 2 the Connection
        /// object that SelectedEntry reads.
        /// </summary>
        private const int NAME_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        private readonly string host;
        private readonly Vault hubVault;
        private readonly string username;
        private readonly bool isHubPersonal;
        private readonly bool isHubPersonalV2;
        private readonly ConnectionTreeView tvConnectionTree;
        private TreeIter rootIter;
        
        public SelectDaldevelHubEntryWindow(ConnectionEngine engine, string host, string username, Vault hubVault, bool isHubPersonal, bool isHubPersonalV2 = false)
                : this(engine, host, username, hubVault, isHubPersonal, isHubPersonalV2, BuilderHelper.CreateBuilder())
        {
        }
        
        private SelectDaldevelHubEntryWindow(ConnectionEngine engine, string host, string username, Vault hubVault, bool isHubPersonal, bool isHubPersonalV2, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(SelectDaldevelHubEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The wrapper drives tvEntries through its handle with its option filter off; loading
            // and searching go through this wrapper rather than through the store directly.
            tvConnectionTree = new ConnectionTreeView(ConnectionSourceContext.not_ls_security, tvEntries.OwnedHandle)
            {
                UseOptionFilter = false
            };

            this.hubVault = hubVault;
            this.host = host;
            this.username = username;
            this.isHubPersonal = isHubPersonal;
            this.isHubPersonalV2 = isHubPersonalV2;
            
            lblTitle.Text = this.isHubPersonal ? StaticResources.HubPersonal : StaticResources.HubBusiness;

            imgHeader.Pixbuf = this.isHubPersonal ? ImageResources.GetSvgLargeImage(SvgNames.HubPersonal, ImagePaletteType.color, ImageEffect.None) : ImageResources.GetSvgLargeImage(SvgNames.Hub, ImagePaletteType.color, ImageEffect.None);

            // The first load is started by emitting the refresh button's clicked signal rather
            // than by a direct call, so it runs the same steps as a user refresh.
            butRefresh.Click();
        }

        /// <summary>
        /// Null when no row is selected or when the selected row's object column doesn't hold a
        /// Connection.
        /// </summary>
        public Connection SelectedEntry
        {
            get
            {
                if (!tvEntries.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, OBJECT_COL_INDEX) as Connection;
            }
        }

        /// <summary>
        /// Maps two entry definition keys to small icons; any other key yields null.
        /// </summary>
        private Daldevel.Drawing.Image GetImage(string entryDefinitionKey)
        {
            Daldevel.Drawing.Image ret = null; 
            switch (entryDefinitionKey)
            {
                case "!WebLogin":
                    ret = ImageResources.GetSvgSmallImage(SvgNames.Web, ImagePaletteType.actionAccent2, ImageEffect.None);
                    break;
                case "!Credentials":
                    ret = ImageResources.GetSvgSmallImage(SvgNames.Credentials, ImagePaletteType.color, ImageEffect.None);
                    break;
            }

            return ret;
        }
        
        private void LoadItems()
        {
            // A null or empty result returns early, leaving the store empty as the refresh handler
            // cleared it.
            var connections = DaldevelHubCredentialManager.GetConnections(host, username, hubVault.Id);
            if (connections == null || connections.Count < 1)
            {
                return;
            }

            // Keeps Manual CredentialResolver entries, DataEntry entries that have the Template
            // type, and Group, Web and Search entries; all other kinds are dropped before display.
            var supportedConnections = connections.Where(c => (c.ConnectionType == ConnectionType.CredentialResolver && c.Credentials.CredentialType == CredentialResolverConnectionType.Manual) ||
                                                              (c.ConnectionType == ConnectionType.DataEntry && c.DataEntry.HasType(DataEntryConnectionType.Template)) ||
                                                              c.ConnectionType == ConnectionType.Group ||
                                                              c.ConnectionType == ConnectionType.Web ||
                                                              c.ConnectionType == ConnectionType.Search)
                .ToList();

            // Sorting is ordinal but ignores case, so "beta" comes before "Gamma", although a
            // case-sensitive ordinal compare would put 'G' before 'b'.
            supportedConnections.Sort((c1, c2) => String.Compare(
                c1.GetNameFormatted(this.Engine),
                c2.GetNameFormatted(this.Engine),
                StringComparison.OrdinalIgnoreCase));
            tvConnectionTree.LoadConnectionList(this.Engine, supportedConnections.ToArray(), ConnectionViewMode.Tree, true);
        }
        
        private void OnButtonPress(object sender, ButtonPressEventArgs args)
        {
            // A double-click acts as Ok only while Ok is enabled, so a row without a Connection
            // does nothing.
            if (args.Event.Type == EventType.TwoButtonPress && butOk.Sensitive)
            {
                butOk.Click();
            }
        }
        
        private void OnRefreshEntries(object sender, EventArgs args)
        {
            storeEntry.Clear();
            LoadItems();
            // Only the first top-level row is expanded, and only one level since the expand call
            // is not recursive.
            if (storeEntry.GetIterFirst(out var iter))
            {
                tvEntries.ExpandRow(storeEntry.GetPath(iter), false);
            }
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // The search text is stored on the wrapper and applied at once; expanding everything
            // afterwards shows matches nested inside groups.
            tvConnectionTree.CustomFilterString = txtSearch.Text;
            tvConnectionTree.ApplyFilter(txtSearch.Text);
            tvEntries.ExpandAll();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            butOk.Sensitive = this.SelectedEntry != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activation is ignored while Ok is disabled, matching the double-click rule.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
