/*
 * Shows a modal tree of credential entries and lets the user pick one. The entries come from a
 * data source, for either a given repository or the user vault. Refresh loads the EntrySummary
 * tree and BuildTree wraps it in DPSTreeNode objects and copies them into the TreeStore. A
 * TreeModelFilter over that store hides rows that do not match the search box. When the connection
 * passed in uses an explicit DPS filter, Filter prunes entries by type and name while the store is
 * built, and IsChildSearched applies it again during searches. On OK or row activation,
 * SelectEntrySummary checks the selected entry's type, stores it in SelectedEntry and the dialog
 * closes with an Ok response.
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
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Select
{
    public class SelectDPSCredentialEntryWindow : BaseModalDialog
    {

        /// <summary>
        /// Wraps an EntrySummary for the tree store and builds its whole subtree eagerly in the
        /// constructor, resolving each node's icon once so the Pixbuf can be reused by the store
        /// row.
        /// </summary>
        private class DPSTreeNode
        {
            private readonly Pixbuf image;
            private readonly List<DPSTreeNode> children = new List<DPSTreeNode>();
            public DPSTreeNode(EntrySummary entry)
            {
                Entry = entry;
                image = GetImage().ToPixbuf();
                foreach (EntrySummary entery in entry.Children)
                {
                    children.Add(new DPSTreeNode(entery));
                }
            }
            /// <summary>
            /// Returns a new array copy on every call; VisibleFunc and IsChildSearched call this
            /// per row, so each visibility check allocates.
            /// </summary>
            public DPSTreeNode[] Children
            {
                get { return children.ToArray(); }
            }
            public int Count
            {
                get { return children.Count; }
            }
            public EntrySummary Entry { get; private set; }
            public Pixbuf Image
            {
                get
                {
                    return image;
                }
            }
            public string Name
            {
                get { return Entry.Name; }
            }

            /// <summary>
            /// Finds a type descriptor for the icon. For credential, group and data entries,
            /// MasterSubType is parsed into the matching enum (a failed parse leaves the enum's
            /// default value). The subtype is passed as empty when it only repeats that enum's
            /// name. If the specific manager finds nothing, the generic ConnectionTypeManager
            /// lookup by type and subtype is tried, and null is returned when both fail.
            /// </summary>
            private Daldevel.Drawing.Image GetImage()
            {
                BaseConnectionTypeDescriptor descriptor = null;
                switch (Entry.ConnectionType)
                {
                    case ConnectionType.CredentialEntry:
                        Enum.TryParse(Entry.MasterSubType, out CredentialResolverConnectionType credType);

                        //To workaround a bug in db entries where it used data entry type in MST
                        if (credType.ToString() == Entry.ConnectionSubType)
                        {
                            descriptor = CredentialTypeManager.Find(credType, string.Empty);
                        }
                        else
                        {
                            descriptor = CredentialTypeManager.Find(credType, Entry.ConnectionSubType);
                        }
                        break;

                    case ConnectionType.Group:
                        Enum.TryParse(Entry.MasterSubType, out GroupConnectionType groupType);
                        if (groupType.ToString() == Entry.ConnectionSubType)
                        {
                            descriptor = GroupConnectionTypeManager.Find(groupType, string.Empty);
                        }
                        else
                        {
                            descriptor = GroupConnectionTypeManager.Find(groupType, Entry.ConnectionSubType);
                        }
                        break;

                    case ConnectionType.DataEntry:
                        Enum.TryParse(Entry.MasterSubType, out DataEntryConnectionType dataType);
                        descriptor = DataEntryConnectionTypeManager.Find(dataType, dataType.ToString() == Entry.ConnectionSubType ? string.Empty : Entry.ConnectionSubType);
                        break;
                }

                if (descriptor == null)
                {
                    descriptor = ConnectionTypeManager.Find(Entry.ConnectionType, Entry.ConnectionSubType);
                }

                if (descriptor == null)
                {
                    return null;
                }

                return descriptor.DefaultSmallImage;
            }
        }

        /// <summary>
        /// Store column holding the DPSTreeNode; BuildTree appends rows as (name, node, image), so
        /// column 0 is the label and column 2 the icon. SelectedNodeChanged uses the literal 1 for
        /// the same column.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 1;

        [UI] private readonly Button butClear;
        [UI] private readonly Button butOk;
        [UI] private readonly Button butCollapseAll;
        [UI] private readonly Button butExpandAll;
        [UI] private readonly Entry txtSearch;
        [UI] private readonly Gtk.Image imgHeader;
        [UI] private readonly Label lblHeader;
        [UI] private readonly TreeView tvCredTree;
        [UI] private readonly TreeStore tsCredentials;
        [UI] private readonly TreeModelFilter filteredCredentials;

        private readonly string credentialTarget;
        private readonly string selectedCredentialID;
        private readonly RDMSConnectionDataSource datasource;
        private readonly ConnectionEngine engine;
        private readonly Guid? repositoryID;
        /// <summary>
        /// Path in the unfiltered store, not in the view, of the row to preselect; BuildTree
        /// converts it through the filter before selecting.
        /// </summary>
        private TreePath selectedCredPath;
        private EntrySummary entries;
        private bool isFiltered;
        private string nameFilter;
        private bool nameFilteringCaseSensitive;
        private DpsNameFilteringMode nameFilteringMode;

        public SelectDPSCredentialEntryWindow(RDMSConnectionDataSource datasource, Guid? repositoryID, Connection connection = null, string selectedCredentialID = null, ConnectionEngine engine = null) : this(datasource, repositoryID, connection, selectedCredentialID, engine, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Takes the builder so the dialog object can be pulled from it for the base constructor
        /// before Autoconnect binds the [UI] fields from that same builder.
        /// </summary>
        private SelectDPSCredentialEntryWindow(RDMSConnectionDataSource datasource, Guid? repositoryID, Connection connection, string selectedCredentialID, ConnectionEngine engine, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectDPSCredentialEntryWindow)))
        {
            // Must run before any [UI] field is touched, since it is what assigns them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = engine ?? EngineCurrencyManager.CurrentUIEngine;

            // Filter settings are copied from the connection's credentials. Without a connection,
            // filtering is off, the mode is StartsWith, matching is case-insensitive and the name
            // filter is empty.
            isFiltered = connection != null && connection.Credentials.DPSMethod == DPSMethod.ExplicitFilter;
            nameFilteringMode = connection != null ? connection.Credentials.DPSNameFilteringMode : DpsNameFilteringMode.StartsWith;
            nameFilteringCaseSensitive = connection != null && connection.Credentials.DPSNameFilteringCaseSensitive == DefaultBoolean.True;
            nameFilter = connection != null ? connection.Credentials.DPSFilter : string.Empty;

            this.datasource = datasource;
            this.repositoryID = repositoryID;
            this.selectedCredentialID = selectedCredentialID ?? string.Empty;

            lblHeader.Text = BusinessResources.CredentialResolverConnectionType_DPS;

            // A row with children is shown if any descendant matches the search, and a leaf is
            // shown if it is not a group or meta-group and its name contains the search text,
            // ignoring case. With an empty search box Contains("") is true, so every non-group
            // leaf shows; a childless group never does.
            filteredCredentials.VisibleFunc = (model, iter) =>
            {
                DPSTreeNode node = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                if (node == null)
                {
                    return false;
                }
                if (node.Children.Any())
                {
                    return IsChildSearched(node);
                }

                return node.Entry.ConnectionType != ConnectionType.Group && node.Entry.ConnectionType != ConnectionType.MetaGroup && node.Name.ToLower().Contains(txtSearch.Text.ToLower());
            };

            // Loads the data during construction so the dialog opens already populated.
            Refresh();
        }

        public EntrySummary SelectedEntry { get; set; }

        public bool IsFiltered
        {
            get { return isFiltered; }
        }

        /// <summary>
        /// Counts non-group rows across the whole store, ignoring the search box but after Filter
        /// pruning, and includes the top row when its type is not a group. Returning false from the
        /// callback keeps Foreach walking every row.
        /// </summary>
        public int GetEntriesCount()
        {
            int count = 0;
            tsCredentials.Foreach((model, path, iter) =>
            {
                DPSTreeNode node = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                if (node == null)
                {
                    return false;
                }

                if (node.Entry.ConnectionType == ConnectionType.Group || node.Entry.ConnectionType == ConnectionType.MetaGroup)
                {
                    return false;
                }

                count++;
                return false;
            });

            return count;
        }

        /// <summary>
        /// Returns the first non-group row in store order, which is depth-first starting at the top
        /// row; returning true from the callback stops the walk at that row.
        /// </summary>
        public EntrySummary GetFilteredEntry()
        {
            DPSTreeNode dpsTreeNodeResult = null;
            tsCredentials.Foreach((model, path, iter) =>
            {
                DPSTreeNode node = model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode;
                if (node == null)
                {
                    return false;
                }

                if (node.Entry.ConnectionType == ConnectionType.Group || node.Entry.ConnectionType == ConnectionType.MetaGroup)
                {
                    return false;
                }

                dpsTreeNodeResult = node;
                return true;
            });
            return dpsTreeNodeResult.Entry;
        }

        /// <summary>
        /// Shared by the OK button and row activation; when the selection is rejected the dialog
        /// stays open and no response is sent.
        /// </summary>
        private void SelectAndClose(object sender, EventArgs e)
        {
            if (SelectEntrySummary())
            {
                Respond(ResponseType.Ok);
                Hide();
            }
        }

        /// <summary>
        /// Rebuilds the store from scratch. It appends the top row with a fixed label, adds
        /// descendants, then maps the remembered store path through the filter to expand to and
        /// select it. ConvertChildPathToPath gives null when that row is hidden, and then nothing
        /// is selected.
        /// </summary>
        private void BuildTree()
        {
            if (entries == null)
            {
                return;
            }
            DPSTreeNode root;
            TreeIter rootIter = TreeIter.Zero;
            tsCredentials.Clear();
            selectedCredPath = new TreePath("0");

            root = new DPSTreeNode(entries);
            rootIter = tsCredentials.AppendValues("Daldevel Server", root, root.Image);
            selectedCredPath = tsCredentials.GetPath(rootIter);
            AddChildNodes(root.Children, rootIter);
            TreePath viewPath = filteredCredentials.ConvertChildPathToPath(selectedCredPath);
            if (viewPath != null)
            {
                tvCredTree.ExpandToPath(viewPath);
                tvCredTree.Selection.SelectPath(viewPath);
            }
        }

        /// <summary>
        /// Appends nodes recursively under parentIter. When isFiltered, a node rejected by Filter
        /// is skipped together with its whole subtree. A node whose Id text equals
        /// selectedCredentialID becomes the row to preselect.
        /// </summary>
        private void AddChildNodes(DPSTreeNode[] children, TreeIter parentIter)
        {
            foreach (var node in children)
            {
                if (!isFiltered || Filter(node.Entry))
                {
                    TreeIter iter = tsCredentials.AppendValues(parentIter, node.Name, node, node.Image);

                    if (selectedCredentialID == node.Entry.Id.ToString())
                    {
                        selectedCredPath = tsCredentials.GetPath(iter);
                    }
                    if (node.Children.Length != 0)
                    {
                        AddChildNodes(node.Children, iter);
                    }
                }

            }
        }

        /// <summary>
        /// Decides whether an entry survives the explicit DPS filter. Null is rejected. Groups pass
        /// outright only when the name filter is blank, and meta-groups always pass. Any entry
        /// passes if one of its descendants does. Otherwise the type must be a manual (or untyped)
        /// credential, a Credentials or AdvancedCredentials data entry, a folder or a root, and
        /// then the name must match. For example, with filter "adm" and case ignored, StartsWith
        /// accepts "Admin" but not "SysAdmin", while Contains accepts both.
        /// </summary>
        private bool Filter(EntrySummary entry)
        {
            if (entry == null)
            {
                return false;
            }
            if (entry.ConnectionType == ConnectionType.Group && string.IsNullOrWhiteSpace(nameFilter))
            {
                return true;
            }

            if (entry.ConnectionType == ConnectionType.MetaGroup)
            {
                return true;
            }

            bool includeEntryType = false;
            if (entry.Children.Any())
            {
                foreach (var child in entry.Children)
                {
                    if (Filter(child))
                    {
                        return true;
                    }
                }
            }

            switch (entry.ConnectionType)
            {
                case ConnectionType.CredentialEntry:
                    // && binds tighter than ||: an empty MasterSubType is accepted as is,
                    // otherwise it must parse to Manual.
                    includeEntryType = string.IsNullOrWhiteSpace(entry.MasterSubType) || Enum.TryParse(entry.MasterSubType, out CredentialResolverConnectionType credType) && credType == CredentialResolverConnectionType.Manual;
                    break;

                case ConnectionType.DataEntry:
                    includeEntryType = !string.IsNullOrWhiteSpace(entry.MasterSubType) && Enum.TryParse(entry.MasterSubType, out DataEntryConnectionType dataType) && (dataType == DataEntryConnectionType.Credentials || dataType == DataEntryConnectionType.AdvancedCredentials);
                    break;
                
                case ConnectionType.Folder:
                case ConnectionType.Root:
                    includeEntryType = true;
                    break;
            }

            if (!includeEntryType)
            {
                return false;
            }

            // Contains, StartsWith and Exact honour the case setting; every other mode
            // falls through to a case-insensitive contains.
            if (nameFilteringMode == DpsNameFilteringMode.Contains)
            {
                return nameFilteringCaseSensitive
                    ? entry.ConnectionType != ConnectionType.Group && entry.Name.Contains(nameFilter)
                    : entry.ConnectionType != ConnectionType.Group && entry.Name.ToLower().Contains(nameFilter.ToLower());
            }
            else if (nameFilteringMode == DpsNameFilteringMode.StartsWith)
            {
                return nameFilteringCaseSensitive
                    ? entry.ConnectionType != ConnectionType.Group && entry.Name.StartsWith(nameFilter, StringComparison.CurrentCulture)
                    : entry.ConnectionType != ConnectionType.Group && entry.Name.StartsWith(nameFilter, StringComparison.CurrentCultureIgnoreCase);
            }
            else if (nameFilteringMode == DpsNameFilteringMode.Exact)
            {
                return nameFilteringCaseSensitive
                    ? entry.ConnectionType != ConnectionType.Group && string.Equals(entry.Name, nameFilter, StringComparison.CurrentCulture)
                    : entry.ConnectionType != ConnectionType.Group && string.Equals(entry.Name, nameFilter, StringComparison.CurrentCultureIgnoreCase);
            }

            // Lowercases both sides, so case is ignored here whatever nameFilteringCaseSensitive
            // holds.
            return entry.ConnectionType != ConnectionType.Group && entry.Name.ToLower().Contains(nameFilter.ToLower());
        }

        /// <summary>
        /// A repository ID selects that repository's credential tree; null falls back to the user
        /// vault. After the rebuild, Refilter re-runs VisibleFunc over the new rows and everything
        /// is expanded.
        /// </summary>
        private void Refresh()
        {
            entries = repositoryID != null ? datasource.GetCredentialTree(repositoryID.Value) : datasource.GetUserVaultCredentialTree();
            BuildTree();
            filteredCredentials.Refilter();
            tvCredTree.ExpandAll();
        }

        /// <summary>
        /// Depth-first search for a descendant matching the search text. A matching non-group child
        /// also has to pass Filter when isFiltered. A child that matches by name but fails Filter
        /// ends that branch without its descendants being checked. Non-matching children and groups
        /// are searched recursively.
        /// </summary>
        private bool IsChildSearched(DPSTreeNode dpsTreeNode)
        {
            foreach (var node in dpsTreeNode.Children)
            {
                if (node.Entry.ConnectionType != ConnectionType.Group && node.Entry.ConnectionType != ConnectionType.MetaGroup && node.Name.ToLower().Contains(txtSearch.Text.ToLower()))
                {
                    if (!isFiltered || Filter(node.Entry))
                    {
                        return true;
                    }
                }
                else if (node.Children.Any() && IsChildSearched(node))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same type rules as Filter to the selected row. Only a non-manual credential
        /// entry gets a warning; groups, meta-groups and other unsupported types are rejected
        /// silently, leaving SelectedEntry unchanged.
        /// </summary>
        private bool SelectEntrySummary()
        {
            if (tvCredTree.Selection.CountSelectedRows() < 1)
            {
                return false;
            }

            if (!tvCredTree.Selection.GetSelected(out var model, out var iter))
            {
                return false;
            }
            EntrySummary entry = (model.GetValue(iter, MODEL_COLUMN_VALUE) as DPSTreeNode)?.Entry;
            if (entry == null)
            {
                return false;
            }
            bool includeEntryType = false;
            switch (entry.ConnectionType)
            {
                case ConnectionType.CredentialEntry:
                    includeEntryType = string.IsNullOrWhiteSpace(entry.MasterSubType) || Enum.TryParse(entry.MasterSubType, out CredentialResolverConnectionType credType) && credType == CredentialResolverConnectionType.Manual;
                    if (!includeEntryType)
                    {
                        Kernel.UIService.ShowWarningMessage(MsgResources.ThisCredentialTypeIsNotSupported, false);
                    }

                    break;

                case ConnectionType.DataEntry:
                    includeEntryType = !string.IsNullOrWhiteSpace(entry.MasterSubType) && Enum.TryParse(entry.MasterSubType, out DataEntryConnectionType dataType) && (dataType == DataEntryConnectionType.Credentials || dataType == DataEntryConnectionType.AdvancedCredentials);
                    break;

                case ConnectionType.Folder:
                case ConnectionType.Root:
                    includeEntryType = true;
                    break;
            }

            if (!includeEntryType)
            {
                return false;
            }
            SelectedEntry = entry;
            return true;
        }
        /// <summary>
        /// Row activation (double-click or Enter) goes through the same path as the OK button.
        /// </summary>
        private void SelectAndClose(object sender, RowActivatedArgs e)
        {
            SelectAndClose(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Every keystroke re-evaluates row visibility, and then expands all rows so matches inside
        /// collapsed branches can be seen.
        /// </summary>
        private void OnSearchChanged(object sender, EventArgs args)
        {
            filteredCredentials.Refilter();
            tvCredTree.ExpandAll();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            Refresh();
        }

        private void Cancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        /// <summary>
        /// One handler serves both buttons and tells them apart by widget Name; anything other than
        /// the expand button collapses.
        /// </summary>
        private void OnCollapseExpandAll(object sender, EventArgs args)
        {
            if (((Widget)sender).Name == butExpandAll.Name)
            {
                tvCredTree.ExpandAll();
            }
            else
            {
                tvCredTree.CollapseAll();
            }
        }

        /// <summary>
        /// Sets the OK button's enabled state from the current selection; the real type check
        /// happens in SelectEntrySummary when OK is pressed, and no selection disables OK.
        /// </summary>
        private void SelectedNodeChanged(object sender, EventArgs args)
        {
            if (tvCredTree.Selection.CountSelectedRows() > 0)
            {
                if (!tvCredTree.Selection.GetSelected(out var model, out var iter))
                {
                    return;
                }

                var node = model.GetValue(iter, 1) as DPSTreeNode;

                butOk.Sensitive = node?.Entry.ConnectionType != ConnectionType.Group || node?.Entry.ConnectionType != ConnectionType.MetaGroup;
            }
            else
            {
                butOk.Sensitive = false;
            }
        }

    }
}
