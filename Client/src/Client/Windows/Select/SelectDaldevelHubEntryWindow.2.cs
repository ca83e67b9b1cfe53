/*
 * Lets the user pick a credential entry from a hub vault in a modal dialog. The constructor binds
 * the widgets, wraps the builder's tree view in a ConnectionTreeView, sets the header and emits
 * the refresh button's click. OnRefreshEntries clears the store and calls LoadItems. That method
 * fetches connections from the legacy personal manager or the vault-based manager, keeps manual
 * credentials, advanced-credential data entries and container types, sorts them by formatted name
 * and hands them to the tree view. OK is enabled only while a row holding a Connection is
 * selected, and double-click or row activation press it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Client.Windows.Select;
using Button = Gtk.Button;
using UI = Gtk.Builder.ObjectAttribute;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{
    public class SelectDaldevelHubEntryWindow : BaseModalDialog
    {
        private const int NAME_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        [UI] private readonly Button butOk;
        [UI] private readonly Button butRefresh;
        [UI] private readonly Label lblTitle;
        [UI] private readonly Gtk.Image imgHeader;
        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly TreeStore storeEntry;
        [UI] private readonly TreeModelFilter storeFilter;
        [UI] private readonly TreeView tvEntries;
        
        private readonly string host;
        private readonly Vault hubVault;
        private readonly string username;
        private readonly bool isHubPersonal;
        private readonly bool isHubPersonalV2;

        private readonly ConnectionTreeView tvConnectionTree;
        private TreeIter rootIter;

        public SelectDaldevelHubEntryWindow(string host, string username, Vault hubVault, bool isHubPersonal, bool isHubPersonalV2 = false) : this(host, username, hubVault, isHubPersonal, isHubPersonalV2, BuilderHelper.CreateBuilder())
        {
        }
        
        private SelectDaldevelHubEntryWindow(
            string host, 
            string username, 
            Vault hubVault, 
            bool isHubPersonal,
            bool isHubPersonalV2,
            Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectDaldevelHubEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The ConnectionTreeView drives the builder-created TreeView through its handle, so
            // loading and filtering go through this wrapper instead of the raw store.
            tvConnectionTree = new ConnectionTreeView(ConnectionSourceContext.LocalDataSource, tvEntries.OwnedHandle) { UseOptionFilter = false };

            this.hubVault = hubVault;
            this.host = host;
            this.username = username;
            this.isHubPersonal = isHubPersonal;
            this.isHubPersonalV2 = isHubPersonalV2;

            lblTitle.Text = this.isHubPersonal ? Daldevel.RemoteDesktopManager.Properties.StaticResources.HubPersonal : Daldevel.RemoteDesktopManager.Properties.StaticResources.HubBusiness;
            imgHeader.Pixbuf = (Pixbuf)(this.isHubPersonal ? ImageResources.CredentialHubPersonalLarge : ImageResources.CredentialHubLarge);
            // Emits the refresh button's clicked signal so the first load takes the same path as a
            // user refresh.
            butRefresh.Click();
        }

        /// <summary>
        /// Reads the object column of the selected row; gives null when nothing is selected or that
        /// column does not hold a Connection.
        /// </summary>
        public Connection SelectedEntry
        {
            get
            {
                if (tvEntries.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, OBJECT_COL_INDEX) as Connection;
                }

                return null;
            }
        }

        /// <summary>
        /// Maps an entry definition key to a small icon; any key other than the two listed gives
        /// null.
        /// </summary>
        private Daldevel.Drawing.Image GetImage(string entryDefinitionKey)
        {
            Daldevel.Drawing.Image image = null;
            switch (entryDefinitionKey)
            {
                case "!WebLogin":
                    image = ImageResources.DataEntryWebSmall;
                    break;
                case "!Credentials":
                    image = ImageResources.CredentialDefaultSmall;
                    break;
            }

            return image;
        }

        private void LoadItems()
        {
            List<Connection> connections;

            // The legacy personal manager is used only for personal hubs not flagged V2. Business
            // hubs and V2 personal hubs are queried by the vault's Id.
            if (this.isHubPersonal && !this.isHubPersonalV2)
            {
                connections = DaldevelHubPersonalLegacyCredentialManager.GetConnections(this.host, this.username);
            }
            else
            {
                connections = DaldevelHubCredentialManager.GetConnections(this.host, this.username, this.hubVault.Id);
            }
            
            // With no connections the method returns early, leaving the store that
            // OnRefreshEntries just cleared empty.
            if (connections == null || connections.Count < 1)
                return;
            
            // Filter and sort the connections
            var fiteredConnections = connections.Where((c) =>
                (c.ConnectionType == ConnectionType.CredentialEntry && c.Credentials.CredentialType == CredentialResolverConnectionType.Manual)
                || (c.ConnectionType == ConnectionType.DataEntry && c.DataEntry.HasType(DataEntryConnectionType.AdvancedCredentials))
                || (c.ConnectionType == ConnectionType.Group || c.ConnectionType == ConnectionType.Folder || c.ConnectionType == ConnectionType.Root)).ToList();
            // Sorts by formatted name with current culture and case ignored, so "alpha" comes
            // before "Beta".
            fiteredConnections.Sort((c1, c2) =>
            {
                return string.Compare(c1.GetNameFormatted(), c2.GetNameFormatted(), StringComparison.CurrentCultureIgnoreCase);
            }
            );

            // Create tree
            tvConnectionTree.LoadConnectionList(Engine, fiteredConnections.ToArray(), ConnectionViewMode.ConnectionTree, true);

        }

        /// <summary>
        /// A double-click presses OK only while it is enabled, so an empty selection can't be
        /// confirmed this way.
        /// </summary>
        private void OnButtonPress(object sender, ButtonPressEventArgs args)
        {
            if (args.Event.Type == EventType.TwoButtonPress && butOk.Sensitive)
                butOk.Click();
        }

        private void OnRefreshEntries(object sender, EventArgs args)
        {
            storeEntry.Clear();
            LoadItems();
            // Expands only the first top-level row, one level deep, because false means not
            // recursive.
            if (storeEntry.GetIterFirst(out var rootIter))
                tvEntries.ExpandRow(storeEntry.GetPath(rootIter), false);
        }

        /// <summary>
        /// Stores the search text as the custom filter and applies it, then expands every row so
        /// matches nested in collapsed groups show.
        /// </summary>
        private void OnSearchChange(object sender, EventArgs args)
        {
            tvConnectionTree.CustomFilterString = txtSearch.Text;
            tvConnectionTree.ApplyFilter(txtSearch.Text);
            tvEntries.ExpandAll();
        }

        /// <summary>
        /// Keeps OK in step with whether the selected row carries a Connection.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            butOk.Sensitive = SelectedEntry != null;
        }

        /// <summary>
        /// Row activation acts like pressing OK, and only while OK is enabled.
        /// </summary>
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
                butOk.Click();
        }
    }
}
