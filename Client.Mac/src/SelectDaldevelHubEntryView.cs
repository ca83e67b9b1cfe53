/*
 * Lets the user pick one credential-like entry from a hub vault in a searchable outline.
 * RefreshButtonAction fetches the vault's connections for the host and user and keeps credential,
 * credential-type data entry and group connections. FilterDataSource then rebuilds the tree
 * controller content as one root node that holds the matching entries. A selection observer
 * enables OK only for non-root nodes. SelectDaldevelHubNode runs on OK or on a double-click, maps
 * the selected node back to its Connection by ID and stores it in SelectedHubEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources.RDMO.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectDaldevelHubEntryView")]
	public class SelectDaldevelHubEntryView : Client.BaseView
	{
		public SelectDaldevelHubEntryView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SelectDaldevelHubEntryView(NSCoder coder) : base(coder) { }
	}

	[Register("SelectDaldevelHubEntryViewController")]
	public class SelectDaldevelHubEntryViewController : Client.BaseViewController
	{
		public SelectDaldevelHubEntryViewController (IntPtr handle) : base (handle) { }
		[Export("initWithCoder:")]
		public SelectDaldevelHubEntryViewController(NSCoder coder) : base(coder) {
		}

		public SelectDaldevelHubEntryViewController(string host, string username, Vault hubVault) : base("SelectDaldevelHubEntryViewController", NSBundle.MainBundle) {
			_host = host;
			_username = username;
			_hubVault = hubVault;
		}

		public SelectDaldevelHubEntryViewController(HubVault hubVault, string host, string connectionID) : base("SelectDaldevelHubEntryViewController", NSBundle.MainBundle) {
            RDMOWebApiClient client = RDMOWebApiClientRegistry.Get(connectionID);
        }

        #region Properties

        /// <summary>
        /// Marks the synthetic root node: it serves as both its name and its EntryDefinitionKey,
        /// and selecting it never counts as a choice.
        /// </summary>
        private const string INDETERMINATE_ID = "root";

        private readonly string _host;
		private readonly Vault _hubVault;
		private readonly string _username;

		/// <summary>
		/// Holds the filtered fetch result; FilterDataSource and SelectDaldevelHubNode both read
		/// it, so RefreshButtonAction must set it before either runs.
		/// </summary>
		private Connection[] _dataSources;
		private string _searchTerm;

        public Connection SelectedHubEntry { get; internal set; }

        public new SelectDaldevelHubEntryView View => (SelectDaldevelHubEntryView) base.View;
		#endregion

		#region Bindings
		[Export("searchField")]
		private string SearchTerm
		{
			get => _searchTerm;
			set
			{
				WillChangeValue("searchTerm");
				_searchTerm = value;
				DidChangeValue("searchTerm");
				// Every change of the term rebuilds the tree from the cached list without fetching
				// again.
				FilterDataSource();
			}
		}
		#endregion

		#region Outlets
		[Outlet]
		private Client.HeaderView hvHeader { get; set; }
		[Outlet]
		private NSOutlineView ovHubCredentials { get; set; }
		[Outlet]
		private NSTreeController tcHubCredentials { get; set; }
        #endregion

        #region Class implementations
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = BusinessResources.CredentialResolverConnectionType_Hub;
            hvHeader.Image = ImageResources.CredentialHubLarge;

            // Fetches and fills the tree right away instead of waiting for a refresh click.
            RefreshButtonAction(null);

            ObservingHandler.StartObserving(tcHubCredentials, "selection", NSKeyValueObservingOptions.New,
                delegate (string keyPath, NSObject ofObject, NSDictionary change)
                {
                    // Child nodes never set EntryDefinitionKey, so it stays null and differs from
                    // the root marker; only child nodes enable OK.
                    if (tcHubCredentials.SelectedObjects.Length > 0)
                    {
                        var selectedItem = tcHubCredentials.SelectedObjects[0] as HubConnection;

                        if(DialogHost != null)
                            DialogHost.OKButton.Enabled = selectedItem.EntryDefinitionKey != INDETERMINATE_ID;
                    }
                    else
                    {
                        DialogHost.OKButton.Enabled = false;
                    }
                });

            ovHubCredentials.DoubleClick += OvHubCredentials_DoubleClick;

            // OK starts disabled until the observer sees a non-root selection.
            DialogHost.OKButton.Enabled = false;
        }

        public override bool OnBeforeOKClick()
        {
            // The base check runs first; the selection is only resolved once it passes.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return SelectDaldevelHubNode();
        }

        /// <summary>
        /// Fails with no selection, with the root selected, or when the node's ID matches no cached
        /// connection; SelectedHubEntry changes only on success.
        /// </summary>
        public bool SelectDaldevelHubNode()
        {
            if (tcHubCredentials.SelectedObjects.Length < 1)
            {
                return false;
            }

            HubConnection selectedItem = tcHubCredentials.SelectedObjects[0] as SelectDaldevelHubEntryViewController.HubConnection;

            if (selectedItem.EntryDefinitionKey == INDETERMINATE_ID)
            {
                return false;
            }

            Connection dataSource = _dataSources.FirstOrDefault(source => source.ID == selectedItem.ID);

            if (dataSource == null)
            {
                return false;
            }

            SelectedHubEntry = dataSource;

            return true;
        }

        public override bool Release()
        {
            if(!base.Release())
            {
                return false;
            }

            // Detaches the double-click handler only after the base release succeeds, matching its
            // subscription in AwakeFromNib.
            ovHubCredentials.DoubleClick -= OvHubCredentials_DoubleClick;

            return true;
        }

        private void FilterDataSource()
        {
            // Replacing Content with an empty array drops the previous tree before the new root is
            // added.
            tcHubCredentials.Content = new NSMutableArray();

            var rootNode = new HubConnection(_hubVault.Id);

            foreach (var dataSource in _dataSources)
            {
                // Case-insensitive substring match through ToLower. With the term "web", a
                // connection named "MyWebServer" is kept and "Mail" is skipped; an empty or null
                // term keeps everything.
                if (!string.IsNullOrEmpty(SearchTerm) && !dataSource.Name.ToLower().Contains(SearchTerm.ToLower()))
                {
                    continue;
                }

                rootNode.AddChild(dataSource);
            }

            tcHubCredentials.AddObject(rootNode);
            // Row 0 is the single root, expanded so the matches show without a click.
            ovHubCredentials.ExpandItem(ovHubCredentials.ItemAtRow(0));
        }

        private void OvHubCredentials_DoubleClick(object sender, EventArgs e)
        {
            if (SelectDaldevelHubNode())
            {
                // A double-click on a valid entry closes the dialog with an OK result directly; on
                // the root or with nothing selected it does nothing.
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        [Action("butRefresh_Click:")]
        private void RefreshButtonAction(NSObject sender)
        {
            _dataSources = DaldevelHubCredentialManager.GetConnections(_host, _username, _hubVault.Id).ToArray();

            // On an empty result it clears the tree to the bare root and returns early.
            if (_dataSources == null || _dataSources.Length < 1)
            {
                FilterDataSource();
                return;
            }

            // && binds tighter than ||, so this keeps three kinds: credential connections of the
            // custom credential type, data entries that include the credential type, and groups.
            _dataSources = _dataSources.Where(dataSource => dataSource.ConnectionType == ConnectionType.Credential && dataSource.Credentials.CredentialType == CredentialResolverConnectionType.Custom ||
                                                            dataSource.ConnectionType == ConnectionType.DataEntry && dataSource.DataEntry.HasType(DataEntryConnectionType.Credential) ||
                                                            dataSource.ConnectionType == ConnectionType.Group).ToArray();

            FilterDataSource();
        }

        #endregion

        #region Inner Class
        /// <summary>
        /// Tree node for the outline. The root has no connection and gets the folder icon, and each
        /// child wraps one Connection and shows its small image.
        /// </summary>
        private class HubConnection : NSObject
        {
            private readonly Connection _dataSource;
            private readonly List<HubConnection> _hubEntries = new List<HubConnection>();

			private string _name;
            private string _entryDefinitionKey;
            private Guid _id;

            public HubConnection(Guid id)
            {
                _name = INDETERMINATE_ID;
                EntryDefinitionKey = INDETERMINATE_ID;
                ID = id;

                _dataSource = null;
            }

            public HubConnection(Connection dataSource)
            {
                _name = dataSource.Name;
                ID = dataSource.ID;
                _dataSource = dataSource;
            }

            #region Binding
            [Export("children")]
            public HubConnection[] Children => _hubEntries.ToArray();

            [Export("count")]
            public int Count => _hubEntries.Count;

            public string EntryDefinitionKey { get => _entryDefinitionKey; private set => _entryDefinitionKey = value; }

            [Export("image")]
            private NSImage Image => (_dataSource == null ? ImageResources.GroupFolderSmall : _dataSource.SmallImage).ToNSImage();

            public Guid ID { get => _id; private set => _id = value; }

            /// <summary>
            /// A node is a leaf when it has no children, so a root with nothing matching shows as a
            /// leaf; children stay leaves because AddChild is only called on the root.
            /// </summary>
            [Export("leaf")]
            public bool IsLeaf => _hubEntries.Count == 0;

            [Export("name")]
            public string Name
            {
                get => _name;
                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
            #endregion

            /// <summary>
            /// Wraps the connection in a new node, which keeps the tree one level deep.
            /// </summary>
            public void AddChild(Connection dataSource)
            {
                _hubEntries.Add(new HubConnection(dataSource));
            }
        }
        #endregion
    }
}
