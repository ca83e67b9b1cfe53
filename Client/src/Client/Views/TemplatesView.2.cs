/*
 * Shows connection templates in two tree views, one for local templates and one for shared ones,
 * each on its own notebook page, and runs the add, edit, duplicate, delete, import and export
 * actions on them. Each row holds a name, a description, the Connection object and an icon. A
 * template group's entries are laid out as nested group and sub-connection rows under its template
 * row. The selection properties read the tree on the current page, and SetControlStates recomputes
 * the buttons from that selection whenever it changes. Every change is stored through
 * TemplateManager and followed by a refresh, which rebuilds the trees and reselects the template
 * that was current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Migrate;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using Container = Gtk.Container;
using DialogResult = System.Windows.Forms.DialogResult;
using Drag = Gtk.Drag;
using Task = System.Threading.Tasks.Task;

namespace Client.Views
{
    public class TemplatesView : Container
    {
        /// <summary>
        /// Classifies the current selection for SetControlStates. A sub-connection wins over a
        /// plain connection, which wins over a template or template group; Undefined means nothing
        /// usable is selected, such as a folder row or no row at all.
        /// </summary>
        private enum MenuMode
        {
            Undefined,
            Template,
            TemplateGroup,
            Connection,
            SubConnection
        }

        /// <summary>
        /// Column indices into every tree row: the display name is at 0, the Connection at 2 and
        /// the icon at 3. Column 1 holds the description, which is always the second value passed
        /// to AppendValues.
        /// </summary>
        const int TV_LOCAL_TEMPLATE_NAME = 0;
        const int TV_LOCAL_TEMPLATE_VALUE = 2;
        const int TV_LOCAL_TEMPLATE_IMAGE = 3;

        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor; until then they are
        /// null.
        /// </summary>
        [UI] readonly Button butAddTemplate = null;
        [UI] readonly Button butImportTemplate = null;
        [UI] readonly Button butExportTemplate = null;
        [UI] readonly Button butDeleteTemplate = null;
        [UI] readonly Button butDuplicateTemplate = null;
        [UI] readonly Button butEditTemplate = null;
        [UI] readonly Button butRefresh = null;
        [UI] readonly MenuButton mnuButtonAddTemplate = null;
        [UI] readonly MenuItem mnuAddTemplateToGroup = null;
        [UI] readonly Notebook nbTemplates = null;
        [UI] readonly TreeView tvLocalTemplates = null;
        [UI] readonly TreeView tvSharedTemplates = null;
        [UI] readonly Box btnBox = null;

        /// <summary>
        /// Context menu built from the toolbar buttons; both trees share it, so SetControlStates
        /// updates it through the same button objects.
        /// </summary>
        private readonly Menu menuTemplates;

        /// <summary>
        /// When this is null, SetControlStates returns without touching any widget. The action
        /// methods use its Engine.Security without a null check.
        /// </summary>
        public BaseConnectionDataSource DataSource { set; get; }
        public bool ShowGroupTemplateDetails { get; set; } = true;


        /// <summary>
        /// The getter returns the ID of every selected row whose value is a Connection. That
        /// includes entries inside template groups, not only templates; folder rows, which hold
        /// null, are skipped. With no current tree or no selection it returns an empty array.
        /// </summary>
        public Guid[] SelectedTemplatesID
        {
            get
            {
                List<Guid> list = new List<Guid>();
                if (CurrentTree == null)
                {
                    return list.ToArray();
                }

                TreePath[] paths = CurrentTree.Selection.GetSelectedRows(out var model);
                if (paths.IsEmpty())
                {
                    return list.ToArray();
                }

                foreach (TreePath path in paths)
                {
                    model.GetIter(out var iter, path);

                    if (model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) is Connection localTemplate)
                    {
                        list.Add(localTemplate.ID);
                    }
                }

                return list.ToArray();
            }
            set
            {
                // Any earlier selection is cleared first, so a null or empty value leaves the tree
                // with nothing selected.
                CurrentTree.Selection.UnselectAll();
                if (value.IsNullOrEmpty())
                {
                    return;
                }

                SelectConnections(CurrentTree, value);
            }
        }
        private Connection[] templates = null;
        /// <summary>
        /// Setting a non-null array makes RefreshList show only these connections in the current
        /// tree, instead of loading both trees from TemplateManager; SetControlStates also hides
        /// the Refresh button while it is set.
        /// </summary>
        public Connection[] Templates
        {
            get => templates;
            set
            {
                templates = value;
                RefreshList();
            }
        }
        /// <summary>
        /// This is the first selected non-template connection, but only when that connection is a
        /// sub-connection.
        /// </summary>
        public Connection CurrentSubConnection => CurrentConnection is { IsSubConnection: true } ? CurrentConnection : null;
        /// <summary>
        /// For each selected row, collects that row and every row below it, each paired with the
        /// template group that owns it; pairs without a group, such as plain templates or folders,
        /// are dropped. Example: selecting a group row with two entries under template group G
        /// yields (G, group), (G, entry1), (G, entry2). If a parent and its child are both
        /// selected, the child appears twice.
        /// </summary>
        public (Connection TemplateGroup, Connection Connection)[] CurrentConnectionsExtendedSelection
        {
            get
            {
                var rows = CurrentTree.Selection.GetSelectedRows();
                return rows.SelectMany(n => GetTemplateGroupAndConnection(n))
                .Where(t => t.TemplateGroup != null)
                .ToArray();
            }
        }

        /// <summary>
        /// The first selected Connection that is neither a template nor a template group, meaning
        /// an entry inside a group. It is null when there is no current tree.
        /// </summary>
        public Connection CurrentConnection => CurrentTree?.GetSelectedValues<Connection>().FirstOrDefault(c => !IsTemplate(c));

        /// <summary>
        /// The first selected row that is a template or template group; an entry inside a group is
        /// never returned here.
        /// </summary>
        public Connection CurrentTemplate => CurrentTree.GetSelectedValues<Connection>().ToArray().FirstOrDefault(IsTemplate);

        /// <summary>
        /// All selected templates and template groups; entries inside groups and folder rows are
        /// left out.
        /// </summary>
        public Connection[] CurrentTemplates => CurrentTree.GetSelectedValues<Connection>().Where(c => c != null && IsTemplate(c)).ToArray();
        public bool IsAddMode { set; get; }

        public bool HideCredentialTemplates { set; get; }


        /// <summary>
        /// The setter changes both trees so they stay consistent, while the getter reads only the
        /// tree on the current page.
        /// </summary>
        public bool MultiSelect
        {
            get => this.CurrentTree.Selection.Mode == SelectionMode.Multiple;
            set
            {
                tvLocalTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
                tvSharedTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
            }
        }

        public bool OnlyShowRDPTemplates { set; get; }

        public bool OnlyShowGroupTemplates { set; get; }

        public bool UseInSessionToolOnly { set; get; }

        public bool UseInHostEntryOnly { set; get; }

        string filter;
        /// <summary>
        /// A null value reads back as empty, which turns filtering off in AddListToTree. Every set
        /// rebuilds the list.
        /// </summary>
        public string Filter
        {
            get => filter ?? string.Empty;
            set
            {
                filter = value;
                this.RefreshList();
            }
        }

        /// <summary>
        /// When true, AddListToTree skips template groups that hold more than one entry that is not
        /// a sub-connection.
        /// </summary>
        public bool HideComplexeTemplateGroup { get; set; }

        /// <summary>
        /// Starts at the first selected row and climbs through its parents until a row holds a
        /// template group. It returns null when there is no selection, when a row on the way holds
        /// no Connection (for example a folder row), or when the top is reached. Example: an entry
        /// inside group A of template group G climbs entry, then A, then G, and returns G. A plain
        /// top-level template returns null.
        /// </summary>
        public Connection CurrentTemplateGroup
        {
            get
            {
                if (CurrentTree.Selection.CountSelectedRows() < 1)
                {
                    return null;
                }

                // The first selected row; GetSelected does not work when several rows may be
                // selected.
                CurrentTree.Model.GetIter(out var selectedRow, CurrentTree.Selection.GetSelectedRows(out var model)[0]);

                var currentConnection = CurrentTree.Model.GetValue(selectedRow, TV_LOCAL_TEMPLATE_VALUE) as Connection;
                if (currentConnection == null)
                {
                    return null;
                }

                while (!currentConnection.IsTemplateGroup)
                {
                    model.IterParent(out var parent, selectedRow);
                    if (parent.Equals(TreeIter.Zero))
                    {
                        return null;
                    }

                    var currentNode = CurrentTree.Model.GetValue(parent, TV_LOCAL_TEMPLATE_VALUE) as Connection;
                    if (currentNode == null)
                    {
                        return null;
                    }

                    selectedRow = parent;
                    currentConnection = currentNode;
                }

                return currentConnection;
            }
        }

        /// <summary>
        /// Uses the page widget itself when it is a TreeView; otherwise it takes the first TreeView
        /// found inside the page container. It is null when the page has neither.
        /// </summary>
        TreeView CurrentTree
        {
            get
            {
                var tree = this.nbTemplates.CurrentPageWidget as TreeView;
                if (tree is null && this.nbTemplates.CurrentPageWidget is Container container)
                {
                    tree = container.GetFirstChildOfType<TreeView>();
                }

                return tree;
            }
        }

        /// <summary>
        /// Public entry point: creates the builder that supplies the root widget and the [UI]
        /// fields.
        /// </summary>
        public TemplatesView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        TemplatesView(BaseConnectionDataSource dataSource, Builder builder)
            : base(BuilderHelper.GetRootWidget(builder))
        {
            // Autoconnect must run before anything else here, because the [UI] fields stay null
            // until it binds them.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.DataSource = dataSource;

            // A selection change in either tree recomputes which buttons are shown and enabled.
            this.tvLocalTemplates.Selection.Changed += (_, _) => this.SetControlStates();
            this.tvSharedTemplates.Selection.Changed += (_, _) => this.SetControlStates();

            // The separator items split the menu into the edit actions, import/export and refresh.
            menuTemplates = WidgetUtils.MakeMenuFromExistingButtons(new IActionable[] { this.butAddTemplate, this.mnuButtonAddTemplate, this.butEditTemplate, this.butDuplicateTemplate, this.butDeleteTemplate,
                                                                    new SeparatorMenuItem(), this.butImportTemplate, this.butExportTemplate,
                                                                    new SeparatorMenuItem(), this.butRefresh });

            WidgetUtils.SetContextMenu(this.tvLocalTemplates, this.menuTemplates);
            WidgetUtils.SetContextMenu(this.tvSharedTemplates, this.menuTemplates);

            // Fills both trees once at construction.
            this.RefreshTemplates();
        }

        /// <summary>
        /// These flags are only ever set to true, so a hidden page stays hidden; SetControlStates
        /// reads them each time it runs.
        /// </summary>
        private bool hideLocalTemplates = false;
        private bool hideSharedTemplates = false;

        public void HideLocalTemplates()
        {
            this.hideLocalTemplates = true;
            this.SetControlStates();
        }

        public void HideSharedTemplates()
        {
            this.hideSharedTemplates = true;
            this.SetControlStates();
        }

        /// <summary>
        /// Gets the data source of the global engine and does nothing when there is none. The
        /// global connection cache is refreshed when no template is selected, or when the source
        /// does not support the global vault; in that case the vault-mode parent source is
        /// refreshed instead. The trees are rebuilt in every case. RefreshGlobalVault follows the
        /// same steps but decides on the template passed to it.
        /// </summary>
        public void RefreshTemplates(bool filterOutGlobals = false)
        {
            var source = EngineCurrencyManager.GlobalEngine.DataSource;
            
            if (source == null)
            {
                return;
            }
            
            var forceRefresh = CurrentTemplate == null;
            if (!source.IsGlobalVaultSupported)
            {
                source = source.VaultModeParentDataSource;
                var engine = source.Engine;
                forceRefresh = true;
            }

            if (forceRefresh)
            {
                GlobalConnectionManager.Refresh(source);
            }
            this.RefreshList(filterOutGlobals);
        }

        /// <summary>
        /// Recomputes visibility and sensitivity of every action from the data source permissions,
        /// the online state, template support and the current selection. It runs on each selection
        /// change and page switch, and after adds.
        /// </summary>
        public void SetControlStates()
        {
            if (DataSource == null)
            {
                return;
            }

            // The null-conditional makes the comparison false when there is no current tree, so
            // single-row actions stay enabled.
            var multipleSelection = CurrentTree?.Selection.CountSelectedRows() > 1;

            // Permissions are asked with a null entry, so they reflect the user's general add,
            // edit and delete rights rather than rights on the selected row.
            var addEntryEnable = DataSource.Engine.Security.EnableAdd(null, false);
            var editEntryEnable = DataSource.Engine.Security.EnableEdit(null);
            var deleteEntryEnable = DataSource.Engine.Security.EnableDelete(null);

            var sharedTemplateSupported = TemplateManager.IsSharedTemplateSupported;
            var localTemplateSupported = TemplateManager.IsLocalTemplateSupported;
            
            var selectedTemplate = this.CurrentTemplate;
            var selectedEntry = this.CurrentConnection;
            var subEntry = this.CurrentSubConnection;

            var menuMode = MenuMode.Undefined;

            // The sub-connection test must come first, because a sub-connection is also returned
            // by CurrentConnection and would otherwise be classed as a plain connection.
            if (subEntry != null)
            {
                menuMode = MenuMode.SubConnection;
            }
            else if (selectedEntry != null)
            {
                menuMode = MenuMode.Connection;
            }
            else if (selectedTemplate != null)
            {
                menuMode = selectedTemplate.IsTemplateGroup ? MenuMode.TemplateGroup : MenuMode.Template;
            }

            // When the tree is wrapped, for example in a scrolled container, the wrapper is what
            // sits on the notebook page, so showing or hiding it shows or hides the whole page.
            var sharedContainer = tvSharedTemplates.Parent is Notebook ? tvSharedTemplates : tvSharedTemplates.Parent;

            sharedContainer.Sensitive = DataSource.IsReady;
            // The shared page stays visible when shared templates are no longer supported but some
            // already exist, so they can still be seen.
            sharedContainer.Visible = (sharedTemplateSupported || TemplateManager.SharedTemplates.Length > 0) && !hideSharedTemplates;
            
            var localContainer = tvLocalTemplates.Parent is Notebook ? tvLocalTemplates : tvLocalTemplates.Parent;
            localContainer.Visible = localTemplateSupported && !hideLocalTemplates;
            
            // Refresh only applies to lists loaded from TemplateManager, not to a Templates array
            // supplied by the caller.
            butRefresh.Visible = Templates == null;

            // Changes to shared templates need both a connection to the server and shared template
            // support.
            addEntryEnable &= (!OfflineManager.IsOffline && sharedTemplateSupported);
            editEntryEnable &= (!OfflineManager.IsOffline && sharedTemplateSupported);
            deleteEntryEnable &= (!OfflineManager.IsOffline && sharedTemplateSupported);

            // On the local page, add, edit and delete are enabled regardless of permissions or the
            // offline state, overriding the lines above.
            if (nbTemplates.CurrentPageWidget == tvLocalTemplates.Parent)
            {
                addEntryEnable = true;
                editEntryEnable = true;
                deleteEntryEnable = true;
            }

            butAddTemplate.Sensitive = addEntryEnable;
            mnuButtonAddTemplate.Sensitive = addEntryEnable;
            // Inside a template group, other than on a sub-connection, the menu button with its
            // add-to-group choice replaces the plain add button; exactly one of the two is
            // visible.
            mnuButtonAddTemplate.Visible = CurrentTemplateGroup != null && CurrentSubConnection == null;
            butAddTemplate.Visible = !mnuButtonAddTemplate.Visible;

            // Duplicate and edit act on a single row, so they are disabled when several rows are
            // selected.
            butDuplicateTemplate.Sensitive = addEntryEnable && !multipleSelection;
            
            // Edit, duplicate and delete are visible for every mode except Undefined, that is,
            // whenever a template or an entry is selected.
            butDuplicateTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection or MenuMode.SubConnection;

            butDeleteTemplate.Sensitive = deleteEntryEnable;
            butDeleteTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection or MenuMode.SubConnection;

            butEditTemplate.Sensitive = editEntryEnable && !multipleSelection;
            butEditTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection or MenuMode.SubConnection;

            butImportTemplate.Sensitive = addEntryEnable;

            // The pattern "Template or TemplateGroup" belongs to the is test, so export is enabled
            // only for whole templates, never for entries inside a group.
            butExportTemplate.Sensitive = addEntryEnable && menuMode is MenuMode.Template or MenuMode.TemplateGroup;

            // Button visibility has just changed, so the helper updates the separators in the
            // button box and the context menu.
            WidgetUtils.UpdateSeparators(this.btnBox);

            WidgetUtils.UpdateSeparators(menuTemplates);
        }

        /// <summary>
        /// True for templates and template groups; false for null and for entries inside a group.
        /// </summary>
        static bool IsTemplate(Connection connection)
        {
            return connection != null && (connection.IsTemplate || connection.IsTemplateGroup);
        }

        /// <summary>
        /// Scans the whole model for a folder row, meaning a row with no Connection whose name
        /// matches ordinally, so "Web" and "web" become two folders. Returning true from the
        /// callback stops the scan at the first match. When none exists, a new top-level row is
        /// appended with an empty description, a null value and the group icon.
        /// </summary>
        static TreeIter FindOrCreateFolder(TreeView tree, string folder)
        {
            TreeIter folderIter = TreeIter.Zero;
            tree.Model.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) != null ||
                    model.GetValue(iter, TV_LOCAL_TEMPLATE_NAME) is not string groupName ||
                    !groupName.Equals(folder, StringComparison.Ordinal))
                {
                    return false;
                }
                folderIter = iter;
                return true;
            });

            if (folderIter.Equals(TreeIter.Zero))
            {
                folderIter = tree.Model.AppendValues(folder, string.Empty, null, ImageResources.NavGroupSmall.ToPixbuf());
            }

            return folderIter;
        }

        /// <summary>
        /// Searches only the direct children of parentNode for a Group-type entry whose Name or
        /// TemplateName equals name. If there is none, it appends a virtual group row built from
        /// the full path in group and shown as name. Example: for the path A\B, the first call is
        /// ("A", "A") and the second is ("B", "A\B") under the node for A.
        /// </summary>
        static TreeIter FindGroupNode(TreeView tv, TreeIter parentNode, string name, string group)
        {
            if (tv.Model.IterHasChild(parentNode))
            {
                for (int i = 0; i < tv.Model.IterNChildren(parentNode); i++)
                {
                    if (tv.Model.IterNthChild(out var childNode, parentNode, i) &&
                        tv.Model.GetValue(childNode, TV_LOCAL_TEMPLATE_VALUE) is Connection c &&
                        c.ConnectionType == ConnectionType.Group &&
                        (c.Name == name || c.TemplateName == name))
                    {
                        return childNode;
                    }
                }
            }

            var newGroup = ConnectionManager.CreateVirtualGroupConnection(group);
            return tv.AppendValues(parentNode, name, string.Empty, newGroup, ImageManager.GetSmallImage(newGroup).ToPixbuf());
        }

        /// <summary>
        /// Looks among the direct children of parentNode for the entry whose ID string equals
        /// connection.ParentID, ignoring case. If no match is found, it returns parentNode, so the
        /// sub-connection lands at group level instead. The parent therefore has to be appended
        /// before its sub-connections, which the sort in AddTemplateGroup ensures.
        /// </summary>
        static TreeIter FindParentNode(TreeView tv, TreeIter parentNode, Connection connection)
        {
            if (tv.Model.IterHasChild(parentNode))
            {
                for (int i = 0; i < tv.Model.IterNChildren(parentNode); i++)
                {
                    if (tv.Model.IterNthChild(out var childNode, parentNode, i) &&
                        tv.Model.GetValue(childNode, TV_LOCAL_TEMPLATE_VALUE) is Connection c &&
                        string.Equals(c.IDString, connection.ParentID, StringComparison.OrdinalIgnoreCase))
                    {
                        return childNode;
                    }
                }
            }
            return parentNode;
        }

        (Connection TemplateGroup, Connection Connection)[] GetTemplateGroupAndConnection(TreePath node, Connection templateGroup = null)
        {
            // Returns a (template group, connection) pair for this row and each row below it. A
            // row without a Connection, or a plain template, yields a single (null, null) pair,
            // which CurrentConnectionsExtendedSelection filters out.
            CurrentTree.Model.GetIter(out var currentIter, node);

            if (CurrentTree.Model.GetValue(currentIter, TV_LOCAL_TEMPLATE_VALUE) is not Connection currentConnection)
            {
                return new (Connection TemplateGroup, Connection Connection)[] { (null, null) };
            }

            if (currentConnection.IsTemplate)
            {
                return new (Connection TemplateGroup, Connection Connection)[] { (null, null) };
            }

            var list = new List<(Connection TemplateGroup, Connection Connection)>();

            // Only the outermost call searches for the owning group; recursive calls pass it in,
            // so each subtree is walked upward once.
            if (templateGroup == null)
            {
                TreeIter parent;
                CurrentTree.Model.IterParent(out parent, currentIter);

                // Climbs while the parent row holds a connection whose IsTemplate is false. It
                // stops at the first row that holds no Connection or holds a template, and that
                // row supplies the group.
                while (true)
                {
                    var currentNode = CurrentTree.Model.GetValue(parent, TV_LOCAL_TEMPLATE_VALUE) as Connection;
                    if (currentNode == null || currentNode.IsTemplate)
                    {
                        break;
                    }
                    CurrentTree.Model.IterParent(out parent, parent);
                }

                templateGroup = CurrentTree.Model.GetValue(parent, TV_LOCAL_TEMPLATE_VALUE) as Connection;
            }

            // When the climb ended on a row without a Connection, the entry has no owning group
            // and yields only the empty pair.
            if (templateGroup == null)
            {
                return new (Connection TemplateGroup, Connection Connection)[] { (null, null) };
            }

            list.Add((templateGroup, currentConnection));

            // Children are handled recursively with the same group, so a selected group or parent
            // brings in its whole subtree.
            if (CurrentTree.Model.IterHasChild(currentIter))
            {
                int count = CurrentTree.Model.IterNChildren(currentIter);

                for (int i = 0; i < count; i++)
                {
                    if (CurrentTree.Model.IterNthChild(out var childNode, currentIter, i))
                    {
                        if (childNode.Equals(TreeIter.Zero))
                        {
                            continue;
                        }

                        var values = GetTemplateGroupAndConnection(CurrentTree.Model.GetPath(childNode), templateGroup);

                        if (!values.IsNullOrEmpty())
                        {
                            list.AddRange(values);
                        }
                    }
                }
            }

            return list.ToArray();
        }

        void RefreshList(bool filterOutGlobals = false)
        {
            // The current template is read before the trees are cleared, so it can be selected
            // again by ID once the rows have been rebuilt.
            var currentTemplate = CurrentTemplate;

            if (Templates == null)
            {
                // With no Templates array, local and shared templates are filtered into separate
                // lists, sorted, and loaded into their own trees.
                var list = new SortableBindingList<Connection>();
                var showSharedTemplates = new SortableBindingList<Connection>();
                FilterTemplateList(list, showSharedTemplates, filterOutGlobals);
                showSharedTemplates.Sort(ConnectionManager.SortConnection);
                list.Sort(ConnectionManager.SortConnection);
                AddListToTree(tvSharedTemplates, showSharedTemplates.ToArray());
                AddListToTree(tvLocalTemplates, list.ToArray());
                tvLocalTemplates.ExpandAll();
            }
            else
            {
                // A caller-supplied Templates array fills only the tree on the current page.
                AddListToTree(this.CurrentTree, this.Templates);
                CurrentTree.ExpandAll();
            }

            if (currentTemplate != null)
            {
                SelectConnections(CurrentTree, new[] { currentTemplate.ID });
            }

            CurrentTree.ExpandAll();
        }

        /// <summary>
        /// For each ID, takes the first row anywhere in the model whose Connection has that ID; IDs
        /// with no row are ignored. An entry shown under several groups has several rows, and only
        /// its first row is selected. A null or empty array changes nothing.
        /// </summary>
        void SelectConnections(TreeView tv, Guid[] connections)
        {
            if (connections.IsNullOrEmpty())
            {
                return;
            }

            var iterList = new List<TreeIter>();

            foreach (var conn in connections)
            {
                var iter = tv.Model.FirstOrDefault<TreeIter>(iter =>
                {
                    var value = tv.Model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) as Connection;
                    return value != null && value.ID.Equals(conn);
                });

                if (!TreeIter.Zero.Equals(iter))
                {
                    iterList.Add(iter);
                }
            }

            tv.SelectIter(iterList.ToArray());
        }

        /// <summary>
        /// Clears the tree, then adds templates in this order: non-group templates before template
        /// groups, non-sub-connections first, then by group, then by name. A template with a folder
        /// goes under that folder's row; otherwise it becomes a top-level row.
        /// </summary>
        void AddListToTree(TreeView tv, Connection[] connections)
        { 
            tv.Clear();

            foreach (var connection in connections.OrderBy(c => c.IsTemplateGroup).ThenBy(c => c.IsSubConnection).ThenBy(c => c.Group).ThenBy(c => c.Name))
            {
                // Skips template groups with more than one non-sub-connection entry when
                // HideComplexeTemplateGroup is set.
                if (HideComplexeTemplateGroup)
                {
                    if (connection.IsTemplateGroup)
                    {
                        if (connection.TemplateGroup.Count(d => !d.IsSubConnection) > 1)
                        {
                            continue;
                        }
                    }
                }
                var templateName = TemplateManager.GetTemplateName(connection);
                // Line breaks in the description become spaces so each row stays on one line.
                var description = connection.Template.Description.Replace(Environment.NewLine, " ");

                // The filter is a case-insensitive substring test against the display name or the
                // folder. Example: "web" keeps a template named "WebServer" and any template filed
                // in a folder containing "Web". The filter only checks top-level templates; a
                // group that passes shows all of its entries.
                if (!string.IsNullOrEmpty(Filter) && !templateName.Contains(Filter, StringComparison.InvariantCultureIgnoreCase) && !connection.Template.Folder.Contains(Filter, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                TreeIter? groupNode = null;

                if (!string.IsNullOrEmpty(connection.Template.Folder))
                {
                    groupNode = FindOrCreateFolder(tv, connection.Template.Folder);
                }

                var templateNode = tv.Model.AppendValues(groupNode, templateName, description, connection, ImageManager.GetSmallImage(connection).ToPixbuf());
                
                AddTemplateGroup(tv, connection, templateNode);
            }
        }


        /// <summary>
        /// Selects the given template by ID in the current tree; null is ignored.
        /// </summary>
        void SelectTemplate(Connection currentTemplate)
        {
            if (currentTemplate == null)
            {
                return;
            }

            SelectConnections(CurrentTree, new[] { currentTemplate.ID });
        }

        /// <summary>
        /// Adds a template group's entries under its row, but only when ShowGroupTemplateDetails is
        /// set and the connection is a template group. Group-type entries are sorted first, and
        /// non-sub-connections come before sub-connections, so group and parent rows exist before
        /// the entries that go under them.
        /// </summary>
        void AddTemplateGroup(TreeView tv, Connection connection, TreeIter templateNode)
        {
            if (!ShowGroupTemplateDetails)
            {
                return;
            }

            if (!connection.IsTemplateGroup)
            {
                return;
            }

            var cpParams = new CloneOptions { ResetGroupName = true };

            foreach (var t in connection.TemplateGroup.OrderBy(t => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(t => t.IsSubConnection).ThenBy(c => c.Group).ThenBy(c => c.Name))
            {
                var conn = t;
                // An entry filed in several groups gets one row per group. Each row holds a copy
                // with GroupMain set to that group, which DeleteConnection later uses to find the
                // group a row stands for.
                var hasMoreThanOne = conn.Groups.Length > 1;

                foreach (var group in conn.Groups)
                {
                    if (hasMoreThanOne)
                    {
                        conn = conn.Copy(cpParams);
                        conn.GroupMain = group;
                    }
                    TreeIter nodeIter = templateNode;

                    IEnumerable<string> names = Connection.SplitGroup(group);
                    // A group-type entry is itself the node for the last part of its path, so that
                    // part is dropped. Example: a group whose path is A\B is appended under A, and
                    // later entries in A\B find it by name through FindGroupNode.
                    if (conn.ConnectionType == ConnectionType.Group && !names.IsNullOrEmpty())
                    {
                        names = names.Take(names.Count() - 1);
                    }

                    string groupCumul = null;
                    foreach (string name in names)
                    {
                        // Builds the running path segment by segment, joined with backslashes.
                        // Example: A, then A\B.
                        groupCumul = groupCumul == null ? name : groupCumul + "\\" + name;
                        nodeIter = FindGroupNode(tv, nodeIter, name, groupCumul);
                    }

                    // A sub-connection is placed under its parent's row when that row is found
                    // inside the group node.
                    if (conn.IsSubConnection)
                    {
                        nodeIter = FindParentNode(tv, nodeIter, conn);
                    }

                    // The row label is the entry's TemplateName, or its Name when TemplateName is
                    // empty.
                    tv.Model.AppendValues(nodeIter, string.IsNullOrEmpty(conn.TemplateName) ? conn.Name : conn.TemplateName , conn.Template.Description, conn, ImageManager.GetSmallImage(conn).ToPixbuf());
                }
            }
        }

        /// <summary>
        /// Creates a template group and opens its settings window. Local and shared flags are
        /// always opposite, the creator is recorded in the user format the data source asks for,
        /// and the creation time is in UTC. A shared group also gets the global repository ID. A
        /// Cancel response returns null without saving; any other response saves through
        /// SaveTemplate, which also refreshes the trees.
        /// </summary>
        Connection NewTemplateGroup(bool isLocal)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;

            var connection = new Connection()
            {
                ConnectionType = ConnectionType.TemplateGroup,
                LocalTemplate = isLocal,
                SharedTemplate = !isLocal,
                CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType),
                CreationDateTime = DateTime.UtcNow,
            };

            if (!isLocal)
            {
                connection.RepositoryID = RepositoryConsts.GlobalRepositoryID.ToString();
            }

            using var connWindow = new TemplateGroupSettingsWindow(connection);

            if (connWindow.Run() == (int)ResponseType.Cancel)
            {
                return null;
            }

            SaveTemplate(connection);
            return connection;
        }

        /// <summary>
        /// Adds an entry inside the current template group. It requires edit permission and does
        /// nothing without it.
        /// </summary>
        void AddConnection()
        {
            if (!DataSource.Engine.Security.EnableEdit(null)) 
            {
                return;
            }

            var currentTemplate = this.CurrentConnection;
            bool subConnection = false;
            if (currentTemplate != null)
            {
                // A selected group-type entry defaults to adding inside it.
                subConnection = currentTemplate.ConnectionType == ConnectionType.Group;

                if (TemplateManager.CanAddChild(currentTemplate))
                {
                    // Ctrl+Shift forces a child (Yes) and Ctrl alone forces a sibling (No); with
                    // neither key held, the user is asked, and Cancel aborts.
                    var result = KeyboardManager.ControlPressed ? KeyboardManager.ShiftPressed ? DialogResult.Yes : DialogResult.No : DialogResult.None;
                    if (result == DialogResult.None)
                    {
                        result = UIManager.ShowItemTypeSelection(currentTemplate);
                    }
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    subConnection = result == DialogResult.Yes;
                }
            }
            
            var templateGroup = this.CurrentTemplateGroup;
            // For a child, the selected connection is passed as the group or parent. In
            // NewTemplate, a group-type selection gives the new entry its path, so it lands inside
            // that group. Any other selection also becomes the new entry's parent, making it a
            // sub-connection. Document types are excluded because the last argument marks a
            // template-group context.
            NewTemplate(templateGroup, subConnection ? this.CurrentConnection : null, false, true);
            this.RefreshGlobalVault(templateGroup);
            this.SetControlStates();
        }

        /// <summary>
        /// Refreshes the global connection cache when no template is passed, or when the source
        /// does not support the global vault; in that case the vault-mode parent source is
        /// refreshed. The trees are rebuilt in every case.
        /// </summary>
        void RefreshGlobalVault(Connection currentTemplate = null, bool filterOutGlobals = false)
        {
            var source = EngineCurrencyManager.GlobalEngine.DataSource;
            
            if (source == null)
            {
                return;
            }
            
            var forceRefresh = currentTemplate == null;
            if (!source.IsGlobalVaultSupported)
            {
                source = source.VaultModeParentDataSource;
                forceRefresh = true;
            }
            

            if (forceRefresh)
            {
                GlobalConnectionManager.Refresh(source);
            }
            this.RefreshList(filterOutGlobals);
        }

        /// <summary>
        /// Lets the user pick an entry type in template mode, opens the connection editor for it,
        /// and stores the result either as its own template or inside a template group. It returns
        /// null whenever a dialog is not accepted, no type is chosen, or the data source check
        /// fails.
        /// </summary>
        Connection NewTemplate(Connection template = null, Connection groupOrParent = null, bool localTemplate = false, bool isTemplateGroup = false)
        {
            
            using var dialog = new AddConnectionWindow(null)
            {
                CanLoadCredentialTypes = true,
                CanLoadDataEntryTypes = true,
                CanLoadDocumentTypes = !isTemplateGroup,
                CanLoadGroupTypes = true,
                CanLoadImportTypes = false,
                CanLoadSessionToolTypes = true,
                CanLoadSessionTypes = true,
                CanLoadGeneral = true,
                CanLoadTemplates = false,
                IsAddTemplateMode = true
            };
            if (dialog.Run() != ((int)ResponseType.Accept))
            {
                return null;
            }

            var connections = dialog.GetList();
            if (connections.IsNullOrEmpty())
            {
                return null;
            }
            
            // Only the first item the add dialog returns is used.
            var newTemplate = connections[0];

            if (!ActionManager.CheckExpiredDataSource())
            {
                return null;
            }

            // Standalone templates get local or shared flags; a shared one gets the global
            // repository ID, while a local one keeps its own.
            if (template == null)
            {
                newTemplate.SharedTemplate = !localTemplate;
                newTemplate.LocalTemplate = localTemplate;
                newTemplate.RepositoryID = localTemplate ? newTemplate.RepositoryID : RepositoryConsts.GlobalRepositoryID.ToString();
            }

            if (groupOrParent != null)
            {
                // The new entry takes the group path of groupOrParent. It becomes a sub-connection
                // only when groupOrParent is not a group itself.
                newTemplate.Group = groupOrParent.Group;

                if (groupOrParent.ConnectionType != ConnectionType.Group)
                {
                    newTemplate.ParentID = groupOrParent.ID.ToString();
                }
            }
            
            // Entries added into a template group open the editor in sub-connection template mode;
            // everything else opens in connection template mode.
            ConnectionEditMode connectionEditMode = template?.IsTemplateGroup == true ? ConnectionEditMode.NewSubConnectionTemplate : ConnectionEditMode.NewConnectionTemplate;
            if (ActionManager.ShowConnectionEditor(new ConnectionEditorParameters {Connection = newTemplate, IsNew = true, ShowSidebar = true, ConnectionEditMode = connectionEditMode, ConnectionEditMethod = ConnectionEditMethod.Default, IsTemplate = true, LocalTemplate = localTemplate}) != DialogResult.OK)
            {
                return null;
            }

            // When no template group is involved, the entry is stored as its own template and
            // returned.
            if (template == null || !template.IsTemplateGroup)
            {
                TemplateManager.AddTemplate(newTemplate, true);
                return newTemplate;
            }

            // Entries inside a group are neither local nor shared. The entry is appended to the
            // group's array, the group is saved, and the group is returned rather than the new
            // entry.
            newTemplate.SharedTemplate = false;
            newTemplate.LocalTemplate = false;
            template.TemplateGroup = template.TemplateGroup.Concat(new[] { newTemplate }).ToArray();
            this.SaveTemplate(template);
            return template;
        }

       /// <summary>
       /// A shared template is stored as a Clone(true, true) result with shared flags, so the
       /// object passed in is not itself handed to the manager. Any other template, including one
       /// with neither flag set, has its stored local entry removed first, is forced to local
       /// flags, and is added back. The trees are refreshed after either path.
       /// </summary>
       void SaveTemplate(Connection template)
       {
            if (template.SharedTemplate)
            {
                Connection sharedTemplate = template.Clone(true, true);
                sharedTemplate.LocalTemplate = false;
                sharedTemplate.SharedTemplate = true;
                TemplateManager.AddTemplate(sharedTemplate, true);
            }
            else
            {
                TemplateManager.RemoveLocalTemplate(template);
                
                template.LocalTemplate = true;
                template.SharedTemplate = false;
                TemplateManager.AddTemplate(template, true);
            }
            this.RefreshTemplates();
        }

        /// <summary>
        /// Splits the manager's templates into the two tree lists. Both lists honour the
        /// group-only, RDP-only, hide-credential and add-mode filters, and the global vault filter
        /// applies only when the global connection manager is current. The host-entry and
        /// session-tool filters apply only to shared templates.
        /// </summary>
        void FilterTemplateList(SortableBindingList<Connection> localTemplateList, SortableBindingList<Connection> sharedTemplateList, bool filterOutForGlobalVault)
        {
            foreach (var template in TemplateManager.LocalTemplates)
            {
                if (OnlyShowGroupTemplates && template.ConnectionType != ConnectionType.Group)
                {
                    continue;
                }
                if (OnlyShowRDPTemplates && template.ConnectionType != ConnectionType.RemoteDesktop)
                {
                    continue;
                }
                if (HideCredentialTemplates && template.ConnectionType == ConnectionType.Credential)
                {
                    continue;
                }
                if (IsAddMode && (!template.Template.UseInAdd || !UsageProfileManager.SupportType(template)))
                {
                    continue;
                }
                
                if (filterOutForGlobalVault && GlobalConnectionManager.IsCurrent && !GlobalConnectionManager.IsConnectionTypeSupported(template))
                {
                    continue;
                }

                localTemplateList.Add(template);
            }

            // Shared templates come only from those the user has View permission on.
            foreach (var connection in TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.View))
            {
                if (OnlyShowGroupTemplates && connection.ConnectionType != ConnectionType.Group)
                {
                    continue;
                }
                if (OnlyShowRDPTemplates && connection.ConnectionType != ConnectionType.RemoteDesktop)
                {
                    continue;
                }
                if (HideCredentialTemplates && connection.ConnectionType == ConnectionType.Credential)
                {
                    continue;
                }
                if (IsAddMode && (!connection.Template.UseInAdd || !UsageProfileManager.SupportType(connection)))
                {
                    continue;
                }
                if (UseInHostEntryOnly && (!connection.Template.UseInHostEntry || !connection.IsSessionType()))
                {
                    continue;
                }
                if (UseInSessionToolOnly && !connection.Template.UseInSessionTool)
                {
                    continue;
                }

                if (filterOutForGlobalVault && GlobalConnectionManager.IsCurrent && !GlobalConnectionManager.IsConnectionTypeSupported(connection))
                {
                    continue;
                }

                // The list receives a Clone(true, true) result rather than the manager's instance.
                var session = connection.Clone(true, true);
                sharedTemplateList.Add(session);
            }
        }

        /// <summary>
        /// Template groups are edited in their settings window with the name prefilled, and Ok maps
        /// to OK while anything else maps to Cancel. Nothing is saved here; the callers save.
        /// Entries inside a group always open in NewConnection mode, whatever mode was passed.
        /// IsNew is true only for the Default edit method.
        /// </summary>
        DialogResult OpenConnectionEditor(Connection connection, ConnectionEditMode connectionEditMode, ConnectionEditMethod editMethod = ConnectionEditMethod.Default)
        {
            if (connection.ConnectionType == ConnectionType.TemplateGroup)
            {
                using (var tgForm = new TemplateGroupSettingsWindow(connection))
                {
                    tgForm.TemplateGroupName = connection.TemplateName;
                    
                    if (tgForm.Run() != ((int)ResponseType.Ok))
                        return DialogResult.Cancel;
                }

                return DialogResult.OK;
            }
            else if (!IsTemplate(connection))
            {
                connectionEditMode = ConnectionEditMode.NewConnection;
            }


            return ActionManager.ShowConnectionEditor(new ConnectionEditorParameters { ConnectionEditMode = connectionEditMode, ConnectionEditMethod = editMethod, IsNew = editMethod == ConnectionEditMethod.Default, Connection = connection });
        }

        /// <summary>
        /// Defaults to the current template group, or else the current template, and to the current
        /// connection inside it. With no connection, the template itself is edited in connection
        /// template mode; otherwise the entry is edited in sub-connection template mode.
        /// </summary>
        void Edit(Connection template = null, Connection connection = null)
        {
            template ??= this.CurrentTemplateGroup ?? this.CurrentTemplate;
            connection ??= this.CurrentConnection;

            if (DataSource.Engine.Security.EnableEdit(null) == false)
            {
                return;
            }

            ConnectionEditMode mode = ConnectionEditMode.NewConnectionTemplate;
            // The group path before editing is kept so a move made in the editor can be detected
            // afterwards.
            var group = connection?.Group;
            if (connection == null)
            {
                connection = template;
                if (connection == null)
                {
                    return;
                }
            }
            else
            {
                mode = ConnectionEditMode.NewSubConnectionTemplate;
            }

            if (connection.IsTemplateGroup)
            {
                using (var tgForm = new TemplateGroupSettingsWindow(connection))
                {
                    tgForm.TemplateGroupName = connection.TemplateName;
                    if (tgForm.Run() != ((int)ResponseType.Ok))
                    {
                        return;
                    }
                    SaveTemplate(connection);
                }
            }
            else
            {
                if (OpenConnectionEditor(connection, mode, ConnectionEditMethod.DefaultWithOkButton) != DialogResult.OK)
                {
                    return;
                }

                if (template.IsTemplateGroup)
                {
                    // Any entry with the edited entry's ID is removed and the edited one is
                    // appended. Row order does not matter because AddTemplateGroup sorts.
                    var connections = template.TemplateGroup.Where(t => t.ID != connection.ID).Concat(new[] { connection }).ToArray();

                    // When the path changed, a group-type entry rewrites that path through
                    // ReplaceGroup on every entry of the template group. Any other entry moves its
                    // own sub-connections, those whose ParentID equals its ID, to its new group.
                    if (group != connection.Group)
                    {
                        if (connection.ConnectionType == ConnectionType.Group)
                        {
                            foreach (var subConnection in connections)
                            {
                                subConnection.ReplaceGroup(group, connection.Group);
                            }
                        }
                        else
                        {
                            var subConnections = connections.Where(c => string.Equals(c.ParentID, connection.ID.ToString(), StringComparison.OrdinalIgnoreCase)).ToArray();
                            if (!subConnections.IsNullOrEmpty())
                            {
                                subConnections.ForEach(c => c.Group = connection.Group);
                            }
                        }
                    }

                    template.TemplateGroup = connections;
                }
                
                SaveTemplate(template);
            }
        }
        /// <summary>
        /// Deletes selected entries from inside template groups. Because the extended selection
        /// includes every row below a selected row, a group's contents are removed along with it.
        /// Each affected template group is saved separately.
        /// </summary>
        void DeleteConnection()
        {
            var selection = this.CurrentConnectionsExtendedSelection;
            if (selection.IsNullOrEmpty())
            {
                return;
            }

            var isOk = selection.Length == 1 
                       ? UIManager.ShowYesNoQuestionMessage($"{string.Format(MsgResources.DoYouReallyWantToDeleteXFromTemplateX, selection[0].Connection.Name, selection[0].TemplateGroup.TemplateName)}") 
                       : UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups);
            if (!isOk)
            {
                return;
            }

            // Entries are grouped by owning template group, so each group's array is rebuilt and
            // saved once.
            var groups = selection.GroupBy(t => t.TemplateGroup, g => g.Connection);
            var doubleShortcutDialogResultRemember = new Dictionary<Guid, DialogResult>();

            foreach (var group in groups)
            {
                var templateGroup = group.Key;
                if (templateGroup == null)
                {
                    return;
                }

                var currentTemplateGroup = templateGroup.TemplateGroup;

                foreach (var connection in group)
                {
                    // Entries already removed, for example one listed twice because its parent was
                    // selected too, are no longer in the array and are skipped.
                    var templateConnection = currentTemplateGroup.FirstOrDefault(t => t.ID == connection.ID);

                    if (templateConnection == null)
                    {
                        continue;
                    }

                    var choice = DialogResult.Yes;

                    // An entry filed in several groups asks whether to delete it everywhere (Yes)
                    // or only from this row's group (No). Cancel stops the whole deletion; groups
                    // handled before it stay saved.
                    if (templateConnection.Groups.Length > 1)
                    {
                        if (doubleShortcutDialogResultRemember.TryGetValue(connection.ID, out var result))
                        {
                            choice = result;
                        }
                        else
                        {
                            // An answer given for a parent is reused for its sub-connections, and
                            // an answer for an ID is reused for its other rows, so the question is
                            // asked once per entry.
                            if (Guid.TryParse(connection.ParentID, out var parentID) && doubleShortcutDialogResultRemember.TryGetValue(parentID, out var rememberedResult))
                            {
                                choice = rememberedResult;
                            }
                            else
                            {
                                choice = UIManager.ShowYesNoCancelMessage(ImageManager.GetLargeImage(connection), string.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, connection.Name, connection.Groups.Length), UIResources.butDeleteThemAll, UIResources.butDeleteOnlyThisEntry, UIResources.lblCancel);
                                if (choice == DialogResult.Cancel)
                                {
                                    return;
                                }

                                doubleShortcutDialogResultRemember.Add(connection.ID, choice);
                            }
                        }
                    }

                    switch (choice)
                    {
                        case DialogResult.Yes:
                            currentTemplateGroup = currentTemplateGroup.Where(t => t.ID != connection.ID).ToArray();
                            break;
                        case DialogResult.No:
                            // Removes only the group this row stands for. Example: Groups A and B,
                            // with the row under B, leaves Group as "A".
                            templateConnection.Group = string.Join(";", templateConnection.Groups.Except(new[] { connection.GroupMain }));
                            currentTemplateGroup = currentTemplateGroup.Where(t => t.ID != templateConnection.ID).Concat(new [] { templateConnection }).ToArray();
                            break;
                    }
                }

                templateGroup.TemplateGroup = currentTemplateGroup;
                this.SaveTemplate(templateGroup);
            }
        }

        /// <summary>
        /// With no template selected, the selection is treated as entries inside groups. Otherwise,
        /// after confirmation, shared templates go to the shared removal and all others to the
        /// local removal. The refresh that follows is forced, because no template is passed.
        /// </summary>
        void OnDeleteTemplate(object sender, EventArgs args)
        {
            var connections = this.CurrentTemplates;
            if (connections.IsNullOrEmpty())
            {
                DeleteConnection();
                return;
            }

            if (connections.Length == 1)
            {
                if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheTemplateX, connections[0].TemplateName)))
                {
                    return;
                }
            }
            else
            {
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteAllSelectedTemplates))
                {
                    return;
                }
            }

            connections.ForEach(t =>
            {
                if (t.SharedTemplate)
                {
                    TemplateManager.RemoveSharedTemplate(t);
                }
                else
                {
                    TemplateManager.RemoveLocalTemplate(t);
                }
            });


            RefreshGlobalVault();
        }

        /// <summary>
        /// Handler for the edit button and menu item.
        /// </summary>
        void EditTemplate(object sender, EventArgs args)
        {
            Edit();
        }

        /// <summary>
        /// Handler for row activation in either tree; it runs the same edit.
        /// </summary>
        void EditTemplate(object sender, RowActivatedArgs args)
        {
            Edit();
        }

        /// <summary>
        /// Handler for the add-to-group menu item.
        /// </summary>
        void AddTemplateToGroup(object sender, EventArgs args)
        {
            AddConnection();
        }

        /// <summary>
        /// Defaults to a local template when local templates are supported. Only when both kinds
        /// are supported and the app is online is the user asked: Yes creates a shared template and
        /// No a local one. Without add permission the question is skipped and a local template is
        /// made.
        /// </summary>
        void AddTemplate(object sender, EventArgs args)
        {
            var localTemplate = TemplateManager.IsLocalTemplateSupported;
            
            if (TemplateManager.IsLocalTemplateSupported && TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline)
            {
                var result = !OfflineManager.IsOffline && this.DataSource.Engine.Security.EnableAdd(null, false) ? UIManager.ShowYesNoCancelMessage(ApplicationManager.Descriptor.ApplicationLarge, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.NewSharedTemplate, MsgResources.CreateALocalTemplate, MsgResources.Cancel) : DialogResult.No;

                if (result == DialogResult.Cancel)
                {
                    return;
                }

                localTemplate = result == DialogResult.No;
            }

            Connection newTemplate = null;
            // Yes creates a single template and No a template group. When the result is null, the
            // refresh that follows forces a cache reload.
            switch (UIManager.ShowYesNoCancelMessage(null, MsgResources.DoYouWantToCreateATemplateOrTemplateGroup, UIResources.lblTemplate, UIResources.gbTemplateGroup, MsgResources.Cancel))
            {
                case DialogResult.Cancel:
                    return;
                case DialogResult.Yes:
                    newTemplate = NewTemplate(null, null, localTemplate);
                    break;
                case DialogResult.No:
                    newTemplate = NewTemplateGroup(localTemplate);
                    break;
            }
            
            this.RefreshGlobalVault(newTemplate);

            SetControlStates();
        }

        /// <summary>
        /// Imports templates from one or more chosen files. The shared-or-local choice is made once
        /// for all files, defaulting to shared only when local templates are unsupported.
        /// </summary>
        void ImportTemplate(object sender, EventArgs args)
        {
            var fileTFD = Kernel.UIService.ShowOpenPanel(ApplicationManager.Descriptor.DefaultFilter, true);

            if (fileTFD.IsNullOrEmpty())
            {
                return;
            }

            var sharedTemplate = !TemplateManager.IsLocalTemplateSupported;
            
            if (TemplateManager.IsLocalTemplateSupported && TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline)
            {
                var result = UIManager.ShowYesNoCancelMessage(null, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.NewSharedTemplate, MsgResources.CreateALocalTemplate, MsgResources.Cancel);

                if (result == DialogResult.Cancel)
                {
                    return;
                }

                sharedTemplate = result == DialogResult.Yes;
            }


            Connection newTemplate = null;
            foreach (var f in fileTFD)
            {
                if (File.Exists(f))
                {
                    //Import RDM Template here
                    var connectionsToImport = ImportExportManager.ReadConnectionsFromRDMFile(f);

                    if (!connectionsToImport.IsNullOrEmpty())
                    {
                        if (connectionsToImport.Length > 1)
                        {
                            // The wait indicator is shown only for multi-entry files; the finally
                            // block hides it under the same test and always ends the batch.
                            UIManager.ShowWaitProgress(MsgResources.Importing);
                        }

                        var engine = EngineCurrencyManager.DataSourceEngine;
                        try
                        {
                            engine.DataSource.BeginBatch();
                            
                            foreach (var connection in connectionsToImport)
                            {
                                // Names are cleared and storage flags set on every imported
                                // connection.
                                connection.Name = string.Empty;
                                connection.SharedTemplate = sharedTemplate;
                                connection.LocalTemplate = !sharedTemplate;

                                // Template groups, and the single entry of a one-entry file, go
                                // through the editor first. A non-OK result leaves the method;
                                // entries already added stay stored.
                                if (connection.ConnectionType == ConnectionType.TemplateGroup || connectionsToImport.Length == 1)
                                {
                                    if (this.OpenConnectionEditor(connection, ConnectionEditMode.NewConnectionTemplate,
                                            ConnectionEditMethod.DefaultWithOkButton) != DialogResult.OK)
                                    {
                                        return;
                                    }
                                }

                                // A null result from migration means the connection is stored as
                                // read.
                                var migratedConnection = MigrateSubConnectionsAction.MigrateTemplate(null, connection) ?? connection;

                                TemplateManager.AddTemplate(migratedConnection, true);
                                newTemplate = migratedConnection;
                            }
                        }
                        finally
                        {
                            engine.DataSource.EndBatch();

                            if (connectionsToImport.Length > 1)
                            {
                                UIManager.HideWaitProgress();
                            }
                        }

                        this.RefreshGlobalVault();
                        // After each file, the last template it imported is selected.
                        this.SelectTemplate(newTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the selected templates to a file, asking for confirmation when there are
        /// several. The default file name comes from the first template's name plus the default
        /// extension. Credentials are included; attachments, documentation and related entries are
        /// not, and the export is logged.
        /// </summary>
        void ExportTemplate(object sender, EventArgs args)
        {
            var connections = this.CurrentTemplates;
            if (connections == null) return;

            if (connections.Length > 1)
            {
                if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToExportAllSelectedTemplates))
                {
                    return;
                }
            }

            var filePath = Kernel.UIService.ShowSavePanel(ApplicationManager.Descriptor.DefaultFilter, connections[0].TemplateName + ApplicationManager.Descriptor.DefaultExtension, false, true);
            var exportSettings = new ConnectionExportSettings
            {
                IncludeCredentials = true,
                IncludeAttachments = false,
                IncludeDocumentation = false,
                LogExport = true,
                IncludeRelated = false,
                Version = RDMExportVersion.RDMv2
            };

            ImportExportManager.ExportToRDMFile(filePath, connections, exportSettings);
        }

        /// <summary>
        /// Duplicates an entry inside a template group and needs both a selected entry and its
        /// group, plus add permission. The copy gets a duplicate label and goes through Edit with
        /// that group, so it is stored into the group only when the editor returns OK.
        /// </summary>
        void DuplicateConnection()
        {
            var currentTemplate = CurrentConnection;
            var currentTemplateGroup = CurrentTemplateGroup;

            if (currentTemplateGroup == null)
            {
                return;
            }

            if (currentTemplate == null)
                return;

            if (DataSource.Engine.Security.EnableAdd(null, false) == false)
            {
                return;
            }

            currentTemplate = currentTemplate.Clone(false, true);
            currentTemplate.Name = ConnectionManager.FormatDuplicateConnectionLabel(currentTemplate.Name);
            Edit(currentTemplateGroup, currentTemplate);
        }

        /// <summary>
        /// With no template selected, this duplicates the selected entry inside its group instead.
        /// </summary>
        void OnDuplicate(object sender, EventArgs args)
        {
            var currentTemplate = this.CurrentTemplate;
            if (currentTemplate == null)
            {
                DuplicateConnection();
                return;
            }
            
            // Make sure everything is provided...
            AttachmentManager.EnsurePrivateAttachementBytesAreLoaded(currentTemplate, EngineCurrencyManager.EngineOrDefault(currentTemplate));

            // The attachment bytes are loaded before Clone, so the copy can carry them. The copy
            // gets a duplicate label derived from the displayed template name.
            var newTemplate = currentTemplate.Clone(false, true);
            newTemplate.TemplateName = ConnectionManager.FormatDuplicateConnectionLabel(TemplateManager.GetTemplateName(newTemplate));
            if (newTemplate.ConnectionType == ConnectionType.TemplateGroup)
            {

                using (var tgForm = new TemplateGroupSettingsWindow(newTemplate))
                {
                    tgForm.TemplateGroupName = newTemplate.TemplateName;
                    if (tgForm.Run() != ((int)ResponseType.Ok))
                    {
                        return;
                    }
                }
            }
            else if (OpenConnectionEditor(newTemplate, ConnectionEditMode.NewConnectionTemplate) != DialogResult.OK)
            {
                return;
            }
            
            // The copy is stored only after its editor or settings window is accepted. Because it
            // is passed to the refresh, the cache reload is skipped when the global vault is
            // supported.
            TemplateManager.AddTemplate(newTemplate, true);
            this.RefreshGlobalVault(newTemplate);
        }

        /// <summary>
        /// Passes no template, so the global connection cache is always reloaded.
        /// </summary>
        void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshGlobalVault();
        }

        /// <summary>
        /// Which actions are enabled depends on the page, for example add, edit and delete on the
        /// local page, so the states are recomputed on every switch.
        /// </summary>
        void OnSwitchPage(object sender, SwitchPageArgs args)
        {
            SetControlStates();
        }
    }
}
