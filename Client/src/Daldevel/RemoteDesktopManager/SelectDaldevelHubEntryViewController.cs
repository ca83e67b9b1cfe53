/*
 * Runs a dialog page for picking one entry from a hub vault. RefreshData fetches the vault's
 * connections and keeps hub-credential entries, secret data entries and section directories.
 * RefreshCredentials then rebuilds the tree controller's content as one vault root node, under
 * which AddNodes nests entries by their Group path. The bound search field rebuilds that tree on
 * every change. When OK is clicked or a row is double-clicked, SelectDaldevelHubNode maps the
 * selected node back to a non-folder connection by ID and stores it in SelectedHubEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectDaldevelHubEntryView")]
	public class SelectDaldevelHubEntryView : BaseView
	{
        public SelectDaldevelHubEntryView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectDaldevelHubEntryView(NSCoder coder) : base(coder)
		{
		}
    }

	[Register("SelectDaldevelHubEntryViewController")]
	public class SelectDaldevelHubEntryViewController : BaseViewController
	{
		/// <summary>
		/// Tree node the outline view reads through the exported count, children, leaf, name and
		/// image keys; it is either the vault root or a wrapper around one connection.
		/// </summary>
		private class HubCredentialsViewNode : NSObject
		{
			private bool mIsLeaf;
			private Connection mConnection;
			private string mName;
			private string mEntryDefinitionKey;

			private Guid mID;
			[Export("count")]
			public int Count
			{
				get { return mChildren.Count; }
			}

			[Export("name")]
			public string Name
			{
				get { return mName; }

				set
				{
					WillChangeValue("name");
					mName = value;
					DidChangeValue("name");
				}
			}

			[Export("leaf")]
			public bool IsLeaf
			{
				get { return mIsLeaf; }
			}

			/// <summary>
			/// Children returns a new array on each read, so callers cannot change this list
			/// through it.
			/// </summary>
			private List<HubCredentialsViewNode> mChildren = new List<HubCredentialsViewNode>();
			[Export("children")]
			public HubCredentialsViewNode[] Children
			{
				get { return mChildren.ToArray(); }
			}

			public Connection Connection
			{
				get { return mConnection; }
				private set { mConnection = value; }
			}

			public string EntryDefinitionKey
			{
				get { return mEntryDefinitionKey; }
				private set { mEntryDefinitionKey = value; }
			}

			public Guid ID
			{
				get { return mID; }
				private set { mID = value; }
			}

			/// <summary>
			/// Root node: Strings.All in EntryDefinitionKey marks it as the one node that can never
			/// be chosen, and its null Connection makes Image show the group folder icon.
			/// </summary>
			public HubCredentialsViewNode(Guid vaultID)
			{
				mName = Strings.All;
				EntryDefinitionKey = Strings.All;
				ID = vaultID;
				Connection = null;
				mIsLeaf = false;
			}

			public HubCredentialsViewNode(Connection connection)
			{
				mName = connection.Name;
				ID = connection.ID;
				Connection = connection;
				// Only section directories are non-leaf, so only they get nested nodes in
				// AddNodes.
				mIsLeaf = (Connection.ConnectionType != ConnectionType.SectionDirectory);				
			}

			/// <summary>
			/// Wraps each of children as a node, then fills each folder node from candidates. Plain
			/// entries join it when their Group equals the folder's Group. Other folders join when
			/// their Group, cut at the last backslash, equals it. For example, folder Group "A"
			/// takes entry Group "A" and folder "A\B". Folders that end with no children are
			/// dropped.
			/// </summary>
			public void AddNodes(Connection[] candidates, Connection[] children)
			{
				foreach (var hubConnection in children)
				{
					mChildren.Add(new HubCredentialsViewNode(hubConnection));
				}

				var nodesToRemove = new List<HubCredentialsViewNode>();
				foreach (var child in mChildren)
				{
					if (!child.IsLeaf)
					{
						var childConnections = new List<Connection>();
						foreach (var subentry in candidates)
						{
							if (subentry.ConnectionType == ConnectionType.SectionDirectory)
							{
								// +Case where subentry and child are both section directory

								var subgroup = string.Empty;
								// Keeps a folder from being listed under itself.
								if (subentry.ID != child.Connection.ID)
								{
									var index = subentry.Group.LastIndexOf(@"\");
									// A Group with no backslash is top-level, so it cannot be a
									// subfolder of anything here.
									if (index != -1)
									{
										subgroup = subentry.Group.Substring(0, index);
										if (subgroup == child.Connection.Group)
										{
											childConnections.Add(subentry);
										}
									}
								}
							}
							else if (subentry.Group == child.Connection.Group)
							{
								childConnections.Add(subentry);
							}
						}
						// Same order as the root level: by connection type, then by name.
						childConnections = childConnections.OrderBy(item => item.ConnectionType).ThenBy(item => item.Name).ToList();

						// The connections wrapped at this level are taken out of the candidates
						// passed down to the nested call.
						var subchildren = candidates.Except(children).ToArray();
						child.AddNodes(subchildren, childConnections.ToArray());
						if (!child.IsLeaf)
						{
							if (child.Count <= 0)
							{
								nodesToRemove.Add(child);
							}
						}
					}
				}
				// Removal waits until after the loop, because changing mChildren while enumerating
				// it would throw.
				mChildren = mChildren.Except(nodesToRemove).ToList();
			}

			[Export("image")]
			private NSImage Image
			{
				get
				{
					if (Connection == null)
					{
						return ImageResources.GroupFolderSmall;
					}
					return Connection.SmallImage.NativeImage;
				}
			}
        }

        private const string Tcroot = "root";
		#region Members

        private readonly string mHost;
        private readonly Vault mHubVault;
        private readonly string mUsername;
        private Connection[] mConnections;
        private string mSearchString;
        private Connection mSelectedHubEntry;

		#endregion



        public SelectDaldevelHubEntryViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectDaldevelHubEntryViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib of the same name and keeps host, username and vault for RefreshData to
		/// fetch with.
		/// </summary>
		public SelectDaldevelHubEntryViewController(string host,string username, Vault hubVault)
            : base("SelectDaldevelHubEntryViewController", NSBundle.MainBundle)
        {
            this.mHost = host;
            this.mUsername = username;
            this.mHubVault = hubVault;
		}

		#region Properties

		public Connection SelectedHubEntry
		{
			get { return mSelectedHubEntry; }
	        internal set { mSelectedHubEntry = value; }
		}
		public new SelectDaldevelHubEntryView View
		{
			get { return (SelectDaldevelHubEntryView) base.View; }
		}

		#region Bindings

        /// <summary>
        /// Bound to the search field; each set raises the key-value change notices and then
        /// rebuilds the whole tree with the new filter.
        /// </summary>
        [Export("searchField")]
        string SearchString
        {
            get { return mSearchString; }
            set
            {
                WillChangeValue("searchField");
                mSearchString = value;
                DidChangeValue("searchField");

                RefreshCredentials();
            }
        }
		#endregion
        #endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeader { get; set; }

		[Outlet]
		private NSOutlineView ovHubCredentials { get; set; }

		[Outlet]
		private NSTreeController tcHubCredentials { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Data is loaded before the selection observer starts, and OK stays disabled until a
		/// selectable node is picked.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.Title = BusinessResources.CredentialResolverConnectionType_Hub;
            hvHeader.Image = ImageResources.CredentialHubLarge;
			RefreshData();

			// Observing
            ObservingHandler.StartObserving(tcHubCredentials, "selectedObjects", NSKeyValueObservingOptions.New, MySelectionChanged);

			ovHubCredentials.DoubleClick += ovHubCredentials_DoubleClick;
			DialogHost.OKButton.Enabled = false;
		}

		/// <summary>
		/// OK proceeds only if the base check passes and an entry could be resolved and stored.
		/// </summary>
		public override bool OnBeforeOKClick() //BaseViewController
		{
		    if (!base.OnBeforeOKClick())
			{
				return false;
			}

            return SelectDaldevelHubNode();
		}

        /// <summary>
        /// Returns false when nothing is selected, the root is selected, the ID is not in
        /// mConnections, or the match is a folder. Only on success does it set SelectedHubEntry.
        /// The OK path and double-click share it.
        /// </summary>
        public bool SelectDaldevelHubNode()
        {
            var selectedObjects = this.tcHubCredentials.SelectedObjects;
            if (selectedObjects.Length < 1)
            {
                return false;
            }

            var hvn = selectedObjects[0] as HubCredentialsViewNode;
            if (hvn.EntryDefinitionKey == Strings.All)
            {
                return false;
            }

            // mConnections holds the filtered list from the last RefreshData, so the ID is
            // resolved against what the tree was built from.
            var connection = mConnections.FirstOrDefault(item => item.ID == hvn.ID);
            if (connection == null || connection.ConnectionType == ConnectionType.SectionDirectory)
            {
                return false;
            }
            SelectedHubEntry = connection;
            return true;
        }

	    /// <summary>
	    /// Unhooks the double-click handler only once the base release has succeeded.
	    /// </summary>
	    public override bool Release()
		{
		    if (!base.Release())
			{
				return false;
			}
			ovHubCredentials.DoubleClick -= ovHubCredentials_DoubleClick;
			return true;
		}
        #endregion
        private void RefreshCredentials()
        {
            // Clears the previous tree so that only the newly built root is shown.
            this.tcHubCredentials.Content = new NSMutableArray();
            var vaultnode = new HubCredentialsViewNode(mHubVault.Id);

			var filteredList = new List<Connection>();

			foreach (var entry in mConnections)
			{
				// Case-insensitive substring match on the name, e.g. "srv" keeps "Prod-SRV1".
				// Folders always pass so matches stay reachable, and folders left empty are pruned
				// later by AddNodes.
				if (!string.IsNullOrEmpty(SearchString))
				{
					if (entry.ConnectionType != ConnectionType.SectionDirectory)
					{
						if (!entry.Name.ToLower().Contains(SearchString.ToLower()))
						{
							continue;
						}
					}
				}

				filteredList.Add(entry);
			}

			var children = filteredList.ToArray();

			// Top level means an ungrouped entry (empty Group) or a top-level folder, whose Group
			// equals its own name.
			children = children.Where(entry => entry.Group == string.Empty || entry.Group == entry.Name).ToArray();

			children = children.OrderBy(item => item.ConnectionType).ThenBy(item => item.Name).ToArray();

			// The full filtered list goes in as candidates, so nested levels can find their
			// members in it.
			vaultnode.AddNodes(filteredList.ToArray(), children);
            this.tcHubCredentials.AddObject(vaultnode);
		}

		private void RefreshData()
		{
			// ToArray would already have thrown on a null result, so the check below only matters
			// for an empty vault. On that early return the tree is cleared to the bare vault node.
			mConnections = DaldevelHubCredentialManager.GetConnections(mHost, mUsername, mHubVault.Id).ToArray();
			if (mConnections == null || mConnections.Length < 1)
			{
				RefreshCredentials();
				return;
			}

            // Keeps hub entries whose credentials are hub-resolved, data entries holding a secret,
            // and all section directories needed to build the folder structure.
            mConnections =
				mConnections.Where(
					item =>
						(item.ConnectionType == ConnectionType.Hub && ((item.Credentials.CredentialType == CredentialResolverConnectionType.Hub))) ||
						(item.ConnectionType == ConnectionType.DataEntryEntities && item.DataEntry.HasType(DataEntryConnectionType.Secret)) ||
						item.ConnectionType == ConnectionType.SectionDirectory)
					.ToArray();
			RefreshCredentials();
		}

		/// <summary>
		/// Disposes each outlet that is still set and clears the reference.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (tcHubCredentials != null)
			{
				tcHubCredentials.Dispose();
				tcHubCredentials = null;
			}

			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (ovHubCredentials != null)
			{
				ovHubCredentials.Dispose();
				ovHubCredentials = null;
			}
		}

		#region Events

        /// <summary>
        /// Fetches the connections again from the hub and rebuilds the tree, applying the current
        /// search string.
        /// </summary>
        [Action("butRefresh_Click:")]
        private void butRefresh_Click(NSObject sender)
        {
			RefreshData();
        }

        /// <summary>
        /// OK is enabled for any selected node except the vault root, and disabled when the
        /// selection is empty.
        /// </summary>
        private void MySelectionChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (tcHubCredentials.SelectedObjects.Length != 0)
            {
                var node = tcHubCredentials.SelectedObjects[0] as HubCredentialsViewNode;
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = node.EntryDefinitionKey != Strings.All;
                    return;
                }
            }
            else
            {
                DialogHost.OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// A double-click closes the dialog with an OK result only when it lands on a selectable
        /// entry; otherwise it does nothing.
        /// </summary>
        private void ovHubCredentials_DoubleClick(object sender, EventArgs e)
        {
            if (SelectDaldevelHubNode())
            {
                this.DialogHost.Close(DialogResult.OK);
            }
        }
		#endregion
    }
}
