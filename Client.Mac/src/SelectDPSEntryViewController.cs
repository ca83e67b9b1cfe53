/*
 * Shows a tree of entries fetched from a data source and lets the user pick one credential or data
 * entry, which it then exposes as SelectedEntry. LoadCredTree fetches the tree into DpsTree, and
 * ReloadSource rebuilds the tree controller's content as one root DataSourceNode, filtered when
 * SearchString is non-empty. An observer on the tree controller's arranged objects toggles the
 * dialog's OK button. OK and double-click both go through OkButtonStrategy, which checks the
 * entry's type and subtype and only then records SelectedEntry. DataSourceNode wraps each
 * EntrySummary with the keys the outline view reads and resolves its icon from a type descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Foundation;
using Client.Mac;
using Client.Mac.PasswordManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectDPSEntryViewController")]
    public class SelectDPSEntryViewController : BaseViewController
    {
        /// <summary>
        /// Concrete data source that LoadCredTree uses to fetch the credential tree; it is assigned
        /// only by the constructor that takes a data source.
        /// </summary>
        private readonly RDMSConnectionDataSource _dataSource;
        /// <summary>
        /// Identifier passed to GetCredentialTree; together with _dataSource it decides which tree
        /// is shown.
        /// </summary>
        private readonly Guid _dataSourceId;

        private string _searchString;
        /// <summary>
        /// Exported for key-value coding. The setter raises will-change and did-change
        /// notifications around the assignment so observers see the new value, then rebuilds the
        /// tree, so each change of the search text refilters at once.
        /// </summary>
        [Export("searchString")]
        private string SearchString
        {
            get { return _searchString; }
            set
            {
                WillChangeValue("searchString");
                _searchString = value;
                DidChangeValue("searchString");
                ReloadSource();
            }
        }

        /// <summary>
        /// Last tree fetched by LoadCredTree. ReloadSource builds its nodes from this tree, so
        /// filtering by search text reuses it without fetching again.
        /// </summary>
        private EntrySummary DpsTree;
        /// <summary>
        /// Set only by OkButtonStrategy once an entry passes its type checks; callers read it after
        /// the dialog closes with OK.
        /// </summary>
        public EntrySummary SelectedEntry { get; private set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSOutlineView ovCredTree { get; set; }

        [Outlet]
        private NSTreeController tcCredsTree { get; set; }

        public SelectDPSEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectDPSEntryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when the controller is created in code. It loads the named interface from the main
        /// bundle and keeps the data source and id for LoadCredTree.
        /// </summary>
        public SelectDPSEntryViewController(IRDMSConnectionDataSource dataSource, Guid id) : base("SelectDPSEntryViewController", NSBundle.MainBundle)
        {
            _dataSource = dataSource as RDMSConnectionDataSource;
            _dataSourceId = id;
        }


        new public SelectDPSEntryView View => (SelectDPSEntryView)base.View;

        /// <summary>
        /// The tree is loaded before observation of arranged objects starts. OK stays disabled
        /// until ObserveValue sees a selection, and double-clicks in the outline view run the same
        /// validation as the OK button.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.hvHeader.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.CredentialDPSLarge;
            this.hvHeader.Title = Properties.BusinessResources.CredentialResolverConnectionType_DPS;
            LoadCredTree();
            this.ObservingHandler.StartObserving(this.tcCredsTree, "arrangedObjects", NSKeyValueObservingOptions.New, this.ObserveValue);
            this.ovCredTree.DoubleClick += this.OnDoubleClickHandler;
            this.DialogHost.OKButton.Enabled = false;
        }

        /// <summary>
        /// Runs the base check first. Only if that passes is the selected entry validated, which
        /// also stores it in SelectedEntry.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            return OkButtonStrategy();
        }

        /// <summary>
        /// Replacing Content with an empty array drops the previous root, so exactly one root node
        /// remains after AddObject. A null or empty search builds the full tree; otherwise the
        /// filtering constructor prunes it. Row 0 is the root, so expanding it shows its first
        /// level. DpsTree must be loaded before this runs.
        /// </summary>
        private void ReloadSource()
        {
            this.tcCredsTree.Content = new NSMutableArray();
            if (string.IsNullOrEmpty(SearchString))
            {
                var node = new DataSourceNode(DpsTree);
                this.tcCredsTree.AddObject(node);
            }
            else
            {
                var node = new DataSourceNode(DpsTree, SearchString);
                this.tcCredsTree.AddObject(node);
            }

            this.ovCredTree.ExpandItem(this.ovCredTree.ItemAtRow(0));
        }

        /// <summary>
        /// Fetches a fresh tree from the data source, then rebuilds the view; the refresh button
        /// calls this to pick up changes.
        /// </summary>
        private void LoadCredTree()
        {
            DpsTree = this._dataSource.GetCredentialTree(_dataSourceId);
            ReloadSource();
        }

        [Action("butRefresh_Click:")]
        private void RefreshCredTree(NSObject sender)
        {
            LoadCredTree();
        }


        /// <summary>
        /// A double-click accepts the selection only when OkButtonStrategy validates it, and then
        /// closes the dialog with OK. Otherwise the dialog stays open, though an unsupported
        /// credential subtype still shows its error.
        /// </summary>
        void OnDoubleClickHandler(object sender, EventArgs e)
        {
            if (OkButtonStrategy())
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Called whenever the arranged objects change. With a selection, the first selected node
        /// decides whether OK is enabled; with none, OK is disabled.
        /// </summary>
        void ObserveValue(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (this.tcCredsTree.SelectedObjects.Length != 0)
            {
                var node = this.tcCredsTree.SelectedObjects[0] as DataSourceNode;
                if (this.DialogHost != null)
                {
                    this.DialogHost.OKButton.Enabled = !(node.Entry.ConnectionType == ConnectionType.Group && node.Entry.ConnectionType == ConnectionType.Undefined);
                }
            }
            else
            {
                this.DialogHost.OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// Checks the first selected node and returns true only for an accepted entry, storing that
        /// entry in SelectedEntry. Every other path returns false and leaves SelectedEntry
        /// unchanged.
        /// </summary>
        private bool OkButtonStrategy()
        {
            if (this.tcCredsTree.SelectedObjects.Length < 1)
            {
                return false;
            }

            var node = this.tcCredsTree.SelectedObjects[0] as DataSourceNode;
            var entry = node.Entry;

            if (entry == null)
            {
                return false;
            }


            var isConnectionTypeValid = false;
            // Only credentials and data entries can be chosen; any other connection type, such as
            // a group, falls through as invalid.
            if (entry.ConnectionType == ConnectionType.Credential || entry.ConnectionType == ConnectionType.DataEntry)
            {
                // An entry with no master subtype, or only whitespace, is accepted without further
                // checks.
                if (string.IsNullOrWhiteSpace(entry.MasterSubType))
                {
                    isConnectionTypeValid = true;
                }
                else
                {
                    switch (entry.ConnectionType)
                    {
                        case ConnectionType.Credential:
                            {
                                CredentialResolverConnectionType subType;
                                // Example: MasterSubType "Default" parses to the Default resolver
                                // type and is accepted. Any other resolver type, or text that does
                                // not parse, is rejected, and an error message is shown to the
                                // user.
                                if (Enum.TryParse(entry.MasterSubType, out subType))
                                {
                                    isConnectionTypeValid = subType == CredentialResolverConnectionType.Default;
                                }

                                if (!isConnectionTypeValid)
                                {
                                    Kernel.UIService.ShowErrorMessage(MsgResources.ThisCredentialTypeIsNotSupported);
                                }
                            }
                            break;
                        case ConnectionType.DataEntry:
                            {
                                var subType = DataEntryConnectionType.Empty;
                                // Only the Json and Note subtypes are accepted; other subtypes, or
                                // text that does not parse, are rejected without a message.
                                if (Enum.TryParse(entry.MasterSubType, out subType))
                                {
                                    isConnectionTypeValid = subType == DataEntryConnectionType.Json || subType == DataEntryConnectionType.Note;
                                }
                            }
                            break;
                    }
                }
            }

            if (!isConnectionTypeValid)
            {
                return false;
            }

            this.SelectedEntry = entry;
            return true;
        }

        /// <summary>
        /// Disposes each outlet once and nulls it, so a repeated call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tcCredsTree != null)
            {
                tcCredsTree.Dispose();
                tcCredsTree = null;
            }

            if (ovCredTree != null)
            {
                ovCredTree.Dispose();
                ovCredTree = null;
            }
        }

        /// <summary>
        /// Wraps one EntrySummary for the tree controller and outline view. Its children are built
        /// recursively in the constructor, so the whole subtree exists once the root is created.
        /// </summary>
        private class DataSourceNode : NSObject
        {
            [Export("image")]
            public NSImage Image
            {
                get
                {
                    return image;
                }
            }

            /// <summary>
            /// Returns a new array copy of the child list on each read, which lets the filtering
            /// constructor remove from the list while looping over this copy.
            /// </summary>
            [Export("children")]
            public DataSourceNode[] Nodes
            {
                get
                {
                    return children.ToArray();
                }
            }

            [Export("leaf")]
            public bool IsLeaf
            {
                get
                {
                    return this.children.Count == 0;
                }
            }

            [Export("name")]
            public string Name => Entry.Name;

            public EntrySummary Entry { get; private set; }

            readonly NSImage image;


            readonly List<DataSourceNode> children = new List<DataSourceNode>();

            [Export("count")]
            public int Count => this.children.Count;

            /// <summary>
            /// For group, credential and data entry types, the master subtype is parsed into the
            /// matching enum, and a failed parse leaves the enum's default value. When the parsed
            /// name equals ConnectionSubType, the lookup uses an empty subtype; otherwise it passes
            /// ConnectionSubType through. Example: MasterSubType "Json" with ConnectionSubType
            /// "Json" looks up Json with an empty subtype. Any other type, or a lookup that returns
            /// null, falls back to the general ConnectionTypeManager search.
            /// </summary>
            BaseConnectionTypeDescriptor GetConnectionTypeDescriptor()
            {
                BaseConnectionTypeDescriptor typeDescriptor = null;
                switch (Entry.ConnectionType)
                {
                    case ConnectionType.Group:
                        var groupType = GroupConnectionType.Empty;
                        Enum.TryParse(Entry.MasterSubType, out groupType);
                        if (groupType.ToString() == Entry.ConnectionSubType)
                        {
                            typeDescriptor = GroupConnectionTypeManager.Find(groupType, string.Empty);
                        }
                        else
                        {
                            typeDescriptor = GroupConnectionTypeManager.Find(groupType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.Credential:
                        CredentialResolverConnectionType credentialType;
                        Enum.TryParse(Entry.MasterSubType, out credentialType);
                        if (credentialType.ToString() == Entry.ConnectionSubType)
                        {
                            typeDescriptor = CredentialTypeManager.Find(credentialType, string.Empty);
                        }
                        else
                        {
                            typeDescriptor = CredentialTypeManager.Find(credentialType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.DataEntry:
                        var dataEntryType = DataEntryConnectionType.Empty;
                        Enum.TryParse(Entry.MasterSubType, out dataEntryType);
                        if (dataEntryType.ToString() == Entry.ConnectionSubType)
                        {
                            typeDescriptor = DataEntryConnectionTypeManager.Find(dataEntryType, string.Empty);
                        }
                        else
                        {
                            typeDescriptor = DataEntryConnectionTypeManager.Find(dataEntryType, Entry.ConnectionSubType);
                        }
                        break;
                }

                if (typeDescriptor == null)
                {
                    typeDescriptor = ConnectionTypeManager.Find(Entry.ConnectionType, Entry.ConnectionSubType);
                }

                return typeDescriptor;
            }

            /// <summary>
            /// Builds the full subtree without filtering; the icon stays null when no type
            /// descriptor is found.
            /// </summary>
            public DataSourceNode(EntrySummary entry)
            {
                Entry = entry;

                var connectionTypeDescriptor = GetConnectionTypeDescriptor();
                this.image = connectionTypeDescriptor?.DefaultSmallImage.ToNSImage();
                foreach (var child in entry.Children)
                {
                    children.Add(new DataSourceNode(child));
                }
            }

            /// <summary>
            /// Filters the subtree by search text, comparing lowercased names so the match ignores
            /// case. Non-group children are kept only when their name contains the text. Groups are
            /// always descended into and then dropped if nothing survived inside them. Example:
            /// searching "web" under a group holding "WebCred" and a subgroup with only "Db" keeps
            /// WebCred and removes the subgroup. The node itself is never dropped, so the root
            /// always appears.
            /// </summary>
            public DataSourceNode(EntrySummary entry, string searchString)
            {
                Entry = entry;
                var connectionTypeDescriptor = GetConnectionTypeDescriptor();
                this.image = connectionTypeDescriptor?.DefaultSmallImage.ToNSImage();

                foreach (var child in entry.Children)
                {
                    if (child.ConnectionType != ConnectionType.Group)
                    {
                        if (!child.Name.ToLower().Contains(searchString.ToLower()))
                        {
                            continue;
                        }
                    }
                    children.Add(new DataSourceNode(child, searchString));
                }

                // Loops over the Nodes copy, so removing from children does not disturb the loop.
                // Each child's constructor has already pruned its own subtree, so checking one
                // level here is enough.
                foreach (var child in this.Nodes)
                {
                    if (child.Entry.ConnectionType == ConnectionType.Group)
                    {
                        if (child.IsLeaf)
                        {
                            bool removed = children.Remove(child);
                        }
                    }
                }
            }
        }
    }
}
