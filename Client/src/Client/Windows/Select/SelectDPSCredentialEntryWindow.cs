/*
 * Shows a modal tree of credential entries and lets the user pick one as SelectedEntry. The tree
 * comes either from one repository or from the user vault. Refresh fetches the tree and BuildTree
 * wraps it in DPSTreeNode objects appended to tsCredentials; when the connection is filtered,
 * entries that fail Filter are dropped. The TreeModelFilter then hides rows whose names don't
 * contain the search text. Choosing a row runs SelectEntrySummary, which accepts only a few entry
 * kinds, before the dialog responds Ok and hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Widget fields are filled by builder.Autoconnect, which matches each field name to an object
    /// in the UI definition, so renaming a field breaks that binding.
    /// </summary>
    public class SelectDPSCredentialEntryWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butCollapseAll;
        [Builder.Object] private readonly Button butExpandAll;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly Image imgHeader;
        [Builder.Object] private readonly Label lblHeader;
        [Builder.Object] private readonly TreeView tvCredTree;
        [Builder.Object] private readonly TreeStore tsCredentials;
        [Builder.Object] private readonly TreeModelFilter filteredCredentials;

        #region DPSTreeNode Subclass
        
        // used to store data for treeview items
        private class DPSTreeNode
        {
            private readonly List<DPSTreeNode> children = new List<DPSTreeNode>();
            private readonly Pixbuf image = null;

            /// <summary>
            /// The constructor builds the node's whole subtree by recursing over entry.Children and
            /// resolves its icon once, so the full tree is wrapped before any row is appended.
            /// </summary>
            public DPSTreeNode(ConnectionEngine engine, EntrySummary entry)
            {
                this.Entry = entry;
                this.Engine = engine;
                this.image = GetImage().ToPixbuf();

                foreach (EntrySummary child in entry.Children)
                {
                    this.children.Add(new DPSTreeNode(this.Engine, child));
                }
            }

            public ConnectionEngine Engine { get; set; }

            /// <summary>
            /// Returns a new array copy on every access, so the node's list can't be changed
            /// through it and every caller, such as the visibility function, allocates each time.
            /// </summary>
            public DPSTreeNode[] Children => this.children.ToArray();

            public int Count => this.children.Count;

            public EntrySummary Entry { get; }

            public Pixbuf Image => this.image;

            public string Name =>
                this.Entry.Name;

            /// <summary>
            /// Picks a connection type descriptor whose small image becomes the node icon. For
            /// CredentialResolver, Group and DataEntry entries, MasterSubType is parsed to the
            /// matching enum, and a failed parse leaves that enum's default value. When the parsed
            /// value's name equals ConnectionSubType the sub type is passed as "", otherwise it is
            /// passed as is: MasterSubType "Manual" with ConnectionSubType "Manual" looks up
            /// (Manual, ""). Other kinds, or a null descriptor, fall back to a lookup by
            /// ConnectionType and ConnectionSubType, and the result is null if that also finds
            /// nothing.
            /// </summary>
            private Daldevel.Drawing.Image GetImage()
            {
                BaseConnectionTypeDescriptor connectionTypeTemplate = null;
                switch (Entry.ConnectionType)
                {
                    case ConnectionType.CredentialResolver:
                        Enum.TryParse<CredentialResolverConnectionType>(Entry.MasterSubType, out var credType);
                        if (credType.ToString() == Entry.ConnectionSubType)
                        {
                            connectionTypeTemplate = CredentialTypeManager.Find(Engine, credType, "");
                        }
                        else
                        {
                            connectionTypeTemplate = CredentialTypeManager.Find(Engine, credType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.Group:
                        Enum.TryParse<GroupConnectionType>(Entry.MasterSubType, out var accountType);
                        if (accountType.ToString() == Entry.ConnectionSubType)
                        {
                            connectionTypeTemplate = GroupConnectionTypeManager.Find(accountType, "");
                        }
                        else
                        {
                            connectionTypeTemplate = GroupConnectionTypeManager.Find(accountType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.DataEntry:
                        Enum.TryParse<DataEntryConnectionType>(Entry.MasterSubType, out var type);
                        connectionTypeTemplate = DataEntryConnectionTypeManager.Find(Engine, type, type.ToString() == Entry.ConnectionSubType ? "" : Entry.ConnectionSubType);
                        break;
                }

                if (connectionTypeTemplate == null)
                {
                    connectionTypeTemplate = ConnectionTypeManager.Find(Engine, Entry.ConnectionType, Entry.ConnectionSubType);
                }

                return connectionTypeTemplate?.DefaultSmallImage;
            }
            #endregion
        }

        /// <summary>
        /// Index of the DPSTreeNode column; rows are appended as (name, node, image), so this must
        /// follow that column order.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 1;
        private readonly string credentialTarget;
        /// <summary>
        /// Id of the credential to preselect, compared with each entry Id's string form; an empty
        /// string when none was given.
        /// </summary>
        private readonly string selectedCredentialID;
        private readonly RDMSConnectionDataSource datasource;
        private readonly Guid? repositoryID;
        /// <summary>
        /// Store path of the row to expand and select after a build: the root row, unless an
        /// entry's Id matches selectedCredentialID.
        /// </summary>
        private TreePath selectedCredPath;
        private EntrySummary entries;
        /// <summary>
        /// This and the name filter fields are copied from the connection's credential settings;
        /// when isFiltered is true, AddChildNodes drops entries that Filter rejects.
        /// </summary>
        private bool isFiltered;
        private string nameFilter;
        private bool nameFilteringCaseSensitive;
        private DpsNameFilteringMode nameFilteringMode;
        
        public SelectDPSCredentialEntryWindow(ConnectionEngine engine, RDMSConnectionDataSource datasource, Guid? repositoryID, Connection connection = null, string selectedCredentialID = null) : this(engine, datasource, repositoryID, connection, selectedCredentialID, BuilderHelper.CreateBuilder())
        {
        }

        
        private SelectDPSCredentialEntryWindow(ConnectionEngine engine, RDMSConnectionDataSource datasource, Guid? repositoryID, Connection connection, string selectedCredentialID, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(SelectDPSCredentialEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // With no connection the dialog is unfiltered, uses the default name mode, compares
            // case-insensitively and has an empty name filter.
            this.isFiltered = connection != null && connection.Credentials.DPSMethod == DPSMethod.Filtered;
            this.nameFilteringMode = connection?.Credentials.DPSNameFilteringMode ?? default;
            this.nameFilteringCaseSensitive = connection != null && connection.Credentials.DPSNameFilteringCaseSensitive == DefaultBoolean.True;
            this.nameFilter = connection?.Credentials.DPSFilter ?? string.Empty;
            this.datasource = datasource;
            this.repositoryID = repositoryID;
            this.selectedCredentialID = selectedCredentialID ?? String.Empty;
            this.lblHeader.Text = BusinessResources.CredentialResolverConnectionType_DPS; 
            

            // A row with children is visible when any descendant matches the search
            // (IsChildSearched). A leaf is visible only when it isn't a Group or EntryCollection
            // and its name contains the search text, case-insensitively. An empty search box shows
            // every such leaf, since Contains("") is true.
            this.filteredCredentials.VisibleFunc = (model, iter) =>
            {
                var val = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;

                // if this is null (if val has not yet been assigned), return false for now
                if (val == null)
                {
                    return false;
                }

                // if the current node has children
                if (val.Children.Any())
                {
                    return IsChildSearched(val);
                }

                // otherwise return the text search result 
                return val.Entry.ConnectionType != ConnectionType.Group && val.Entry.ConnectionType != ConnectionType.EntryCollection && val.Name.ToLower().Contains(txtSearch.Text.ToLower());
            };

            // The initial load runs after the visibility function is set, so the first filtering
            // already uses it.
            this.Refresh();
        }

        public EntrySummary SelectedEntry { get; set; }

        public bool IsFiltered
        {
            get => this.isFiltered;
        }

        /// <summary>
        /// Counts rows in the unfiltered store, so entries dropped by Filter during the build are
        /// excluded but the search text is not applied. Group and EntryCollection rows are skipped,
        /// and returning false from the callback keeps Foreach walking every row.
        /// </summary>
        public int GetEntriesCount()
        {
            int count = 0;
            this.tsCredentials.Foreach((model, path, iter) =>
            {
                var val = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                if (val == null)
                {
                    return false;
                }
                if (val.Entry.ConnectionType == ConnectionType.Group || val.Entry.ConnectionType == ConnectionType.EntryCollection)
                {
                    return false;
                }
                ++count;
                return false;
            });
            return count;
        }

        /// <summary>
        /// Returns the entry of the first store row, in depth-first store order, that isn't a Group
        /// or EntryCollection; returning true stops Foreach at that row.
        /// </summary>
        public EntrySummary GetFilteredEntry()
        {
            DPSTreeNode dpsTreeNodeResult = null;
            this.tsCredentials.Foreach((model, path, iter) =>
            {
                var val = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                if (val == null)
                {
                    return false;
                }
                if (val.Entry.ConnectionType == ConnectionType.Group || val.Entry.ConnectionType == ConnectionType.EntryCollection)
                {
                    return false;
                }
                dpsTreeNodeResult = val;
                return true;
            });
            return dpsTreeNodeResult.Entry;
        }

        #region Events

        /// <summary>
        /// Closes with Ok only when SelectEntrySummary accepted the selection and set
        /// SelectedEntry; otherwise the dialog stays open.
        /// </summary>
        private void SelectAndClose(object sender, EventArgs e)
        {
            if (this.SelectEntrySummary())
            {
                this.Respond(ResponseType.Ok);
                this.Hide();
            }
        }

        #endregion

        #region Methods

        // Building the tree view by creating the nodes to insert
        void BuildTree()
        {
            // A null tree from the data source leaves the existing rows in place.
            if (entries == null)
            {
                return;
            }

            TreeIter parentIter = TreeIter.Zero;
            this.tsCredentials.Clear();
            this.selectedCredPath = new TreePath("0");
            
            DPSTreeNode dpsTree = new DPSTreeNode(Engine, this.entries);

            // The root row wraps the top entry of the fetched tree under a fixed label and is
            // never passed through Filter.
            parentIter = this.tsCredentials.AppendValues("Daldevel Server", dpsTree, dpsTree.Image);
            // The root path is the default selection; AddChildNodes replaces it when a
            // descendant's Id equals selectedCredentialID.
            this.selectedCredPath = this.tsCredentials.GetPath(parentIter);

            AddChildNodes(dpsTree.Children, parentIter);

            // The store path must be converted to the filter model's path for the view. The result
            // is null when the filter hides that row, and then nothing is expanded or selected.
            TreePath viewPath = this.filteredCredentials.ConvertChildPathToPath(this.selectedCredPath);
            if (viewPath != null)
            {
                //expand the tree to show the already selected credential 
                this.tvCredTree.ExpandToPath(viewPath);

                // Select the matching path
                this.tvCredTree.Selection.SelectPath(viewPath);
            }
        }

        /// <summary>
        /// Appends children depth-first, recursing into each kept child. A child rejected by Filter
        /// is skipped with its whole subtree. No passing entry is lost this way, because Filter
        /// accepts any entry that has a passing descendant.
        /// </summary>
        void AddChildNodes(DPSTreeNode[] children, TreeIter parentIter)
        {
            foreach (DPSTreeNode child in children)
            {
                if (this.isFiltered && !this.Filter(child.Entry))
                {
                    continue;
                }

                // Add the node to the store and append child nodes to the new node
                TreeIter row = this.tsCredentials.AppendValues(parentIter, child.Name, child, child.Image);

                // If several entries share the selected Id, the last one appended becomes the
                // selection.
                if (this.selectedCredentialID == child.Entry.Id.ToString())
                {
                    this.selectedCredPath = this.tsCredentials.GetPath(row);
                }

                if (child.Children.Length != 0)
                {
                    AddChildNodes(child.Children, row);
                }
            }
        }

        /// <summary>
        /// Decides whether an entry survives the connection's name filter. Null is rejected,
        /// EntryCollections always pass, and Groups pass outright when the name filter is blank.
        /// Other entries reach the name test only if they are a CredentialResolver with a blank or
        /// Manual sub type, a DataEntry of Credential or Template sub type, or a Web or Search
        /// entry.
        /// </summary>
        private bool Filter(EntrySummary entry)
        {
            if (entry is null)
            {
                return false;
            }

            if (entry.ConnectionType == ConnectionType.Group && string.IsNullOrWhiteSpace(this.nameFilter))
            {
                return true;
            }

            if (entry.ConnectionType == ConnectionType.EntryCollection)
            {
                return true;
            }

            // The child check runs before the kind check, so a Group with a non-blank name filter
            // still passes when any descendant passes.
            if (entry.Children.Any())
            {
                foreach (var childEntry in entry.Children)
                {
                    if (this.Filter(childEntry))
                    {
                        return true;
                    }
                }
            }

            var canUseChild = false;
            switch (entry.ConnectionType)
            {
                case ConnectionType.CredentialResolver:
                    canUseChild = string.IsNullOrWhiteSpace(entry.MasterSubType) || Enum.TryParse(entry.MasterSubType, out CredentialResolverConnectionType credentialResolverConnectionType) && credentialResolverConnectionType == CredentialResolverConnectionType.Manual;
                    break;
                case ConnectionType.DataEntry:
                    canUseChild = !string.IsNullOrWhiteSpace(entry.MasterSubType) && Enum.TryParse(entry.MasterSubType, out DataEntryConnectionType dataEntryConnectionType) && (dataEntryConnectionType == DataEntryConnectionType.Credential || dataEntryConnectionType == DataEntryConnectionType.Template);
                    break;
                case ConnectionType.Web:
                case ConnectionType.Search:
                    canUseChild = true;
                    break;
            }
            
            if (!canUseChild)
            {
                return false;
            }

            // Contains mode and the default case test for a substring, while Match compares the
            // whole name using culture rules. Example: with filter "sql", Contains mode and
            // case-insensitive matching, a Web entry "SQL Admin" lowers to "sql admin", which
            // contains "sql", so it passes. Match mode would reject it unless the name were "sql"
            // in some casing.
            switch (this.nameFilteringMode)
            {
                case DpsNameFilteringMode.Contains:
                    if (this.nameFilteringCaseSensitive)
                    {
                        return entry.ConnectionType != ConnectionType.Group && entry.Name.Contains(this.nameFilter);
                    }
                    else
                    {
                        return entry.ConnectionType != ConnectionType.Group && entry.Name.ToLower().Contains(this.nameFilter.ToLower());
                    }
                case DpsNameFilteringMode.Match:
                    if (this.nameFilteringCaseSensitive)
                    {
                        return entry.ConnectionType != ConnectionType.Group && string.Equals(entry.Name, this.nameFilter, StringComparison.CurrentCulture);
                    }
                    else
                    {
                        return entry.ConnectionType != ConnectionType.Group && string.Equals(entry.Name, this.nameFilter, StringComparison.CurrentCultureIgnoreCase);
                    }
                default:
                    return entry.ConnectionType != ConnectionType.Group && entry.Name.ToLower().Contains(this.nameFilter.ToLower());
            }
        }

        void Refresh()
        {
            // With a repository ID, that repository's credential tree is loaded; without one, the
            // user vault's tree is.
            this.entries = this.repositoryID.HasValue ? this.datasource.GetCredentialTree(this.repositoryID.Value) : this.datasource.GetUserVaultCredentialTree();
            this.BuildTree();
            // Refilter re-runs the visibility function over the rebuilt rows, and ExpandAll then
            // opens every visible level.
            this.filteredCredentials.Refilter();
            this.tvCredTree.ExpandAll();
        }

        /// <summary>
        /// Searches descendants depth-first for a non-Group, non-EntryCollection entry whose name
        /// contains the search text and which, when the connection is filtered, also passes Filter.
        /// Groups, collections and non-matching entries are searched through their own children.
        /// Example: searching "db" over root &gt; Group "Prod" &gt; Web "DB Login": Prod doesn't
        /// match, so its children are searched, and "db login" contains "db", so the root stays
        /// visible.
        /// </summary>
        private bool IsChildSearched(DPSTreeNode dpsTreeNode)
        {
            // recursively search all children nodes to see if they match the search criteria
            foreach (var childNode in dpsTreeNode.Children)
            {
                if (childNode.Entry.ConnectionType != ConnectionType.Group && childNode.Entry.ConnectionType != ConnectionType.EntryCollection && childNode.Name.ToLower().Contains(this.txtSearch.Text.ToLower()))
                {
                    if (!this.isFiltered || this.Filter(childNode.Entry))
                    {
                        return true;
                    }
                }
                else if (childNode.Children.Any() && IsChildSearched(childNode))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Reads the node from the selected row and accepts the same kinds that Filter lets through
        /// to its name test. Only an unsupported CredentialResolver shows a warning. Other rejected
        /// kinds, Groups included, return false silently and leave SelectedEntry unchanged.
        /// </summary>
        private bool SelectEntrySummary()
        {
            if (this.tvCredTree.Selection.CountSelectedRows() < 1)
            {
                return false;
            }

            if (!this.tvCredTree.Selection.GetSelected(out var model, out var iter))
            {
                return false;
            }

            var entry = (model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode)?.Entry;
            if (entry == null)
            {
                return false;
            }

            bool canConnect = false;
            switch (entry.ConnectionType)
            {
                case ConnectionType.CredentialResolver:
                    canConnect = string.IsNullOrWhiteSpace(entry.MasterSubType) || Enum.TryParse(entry.MasterSubType, out CredentialResolverConnectionType credentialResolverConnectionType) && credentialResolverConnectionType == CredentialResolverConnectionType.Manual;
                    if (!canConnect)
                    {
                        UIService.ShowWarningMessage(MsgResources.ThisCredentialTypeIsNotSupported, false);
                    }
                    break;
                case ConnectionType.DataEntry:
                    canConnect = !string.IsNullOrWhiteSpace(entry.MasterSubType) && Enum.TryParse(entry.MasterSubType, out DataEntryConnectionType dataEntryConnectionType) && (dataEntryConnectionType == DataEntryConnectionType.Credential || dataEntryConnectionType == DataEntryConnectionType.Template);
                    break;
                case ConnectionType.Web:
                case ConnectionType.Search:
                    canConnect = true;
                    break;
            }

            if (!canConnect)
            {
                return false;
            }

            this.SelectedEntry = entry;
            return true;
        }

        /// <summary>
        /// Row activation takes the same path as the Ok button, including the entry kind check.
        /// </summary>
        private void SelectAndClose(object sender, RowActivatedArgs e)
        {
            this.SelectAndClose(sender, EventArgs.Empty);
        }

        /// <summary>
        /// The store is left unchanged; only visibility is recomputed from the current search text,
        /// and expanding all reveals matches nested under groups.
        /// </summary>
        private void OnSearchChanged(object sender, EventArgs args)
        {
            this.filteredCredentials.Refilter();
            this.tvCredTree.ExpandAll();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.Refresh();
        }

        private void Cancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        /// <summary>
        /// Any sender whose widget Name differs from the expand button's collapses the tree, so the
        /// collapse button needs no check of its own.
        /// </summary>
        private void OnCollapseExpandAll(object sender, EventArgs args)
        {
            if (sender is Widget w && w.Name == this.butExpandAll.Name)
            {
                this.tvCredTree.ExpandAll();
            }
            else
            {
                this.tvCredTree.CollapseAll();
            }
        }

        /// <summary>
        /// Ok is enabled for any selected row except Group and EntryCollection rows; the finer
        /// check on the entry kind happens later in SelectEntrySummary. With nothing selected, Ok
        /// is disabled.
        /// </summary>
        private void SelectedNodeChanged(object sender, EventArgs args)
        {
            if (this.tvCredTree.Selection.CountSelectedRows() > 0)
            {
                if (!this.tvCredTree.Selection.GetSelected(out var model, out var iter))
                {
                    return;
                }

                var node = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                this.butOk.Sensitive = node?.Entry.ConnectionType != ConnectionType.Group && node?.Entry.ConnectionType != ConnectionType.EntryCollection;
            }
            else
            {
                this.butOk.Sensitive = false;
            }
        }

        #endregion
    }
}
