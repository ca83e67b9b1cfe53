/*
 * Shows local and shared connection templates in two GTK tree views on a notebook, and runs the
 * add, edit, duplicate, delete, import and export actions on them. Each refresh reads templates
 * from TemplateManager, or uses a Templates array set from outside, filters them by the view's
 * option flags and rebuilds the rows as folder, template, group and member nodes. Every row keeps
 * its Connection in column 2. The selection properties read that column back, and SetControlStates
 * recomputes the buttons after each selection change or page switch. Edits are saved through
 * TemplateManager, then the tree is rebuilt and the template that was selected is selected again.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.Windows;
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
using Application = Gtk.Application;
using SelectionMode = Gtk.SelectionMode;
using DialogResult = System.Windows.Forms.DialogResult;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views;

/// <summary>
/// Both tree views share one row layout: column 0 holds the display name, column 1 the one-line
/// description, column 2 the Connection, and column 3 the icon pixbuf. Folder rows leave column 2
/// null, which is how the lookups tell them apart from template rows.
/// </summary>
public class TemplatesView : BaseView
{
    private const int TV_LOCAL_TEMPLATE_NAME = 0;
    /// <summary>
    /// Column index of the Connection object. Every selection helper and tree walk reads this
    /// column, so it must match the position used in the AppendValues calls.
    /// </summary>
    private const int TV_LOCAL_TEMPLATE_VALUE = 2;
    private const int TV_LOCAL_TEMPLATE_IMAGE = 3;

    /// <summary>
    /// The fields marked [UI] are filled by builder.Autoconnect in the constructor. Before that
    /// call they hold the null! placeholder.
    /// </summary>
    [UI] private readonly Button butAddTemplate = null!;
    [UI] private readonly Button butImportTemplate = null!;
    [UI] private readonly Button butExportTemplate = null!;
    [UI] private readonly Button butDeleteTemplate = null!;
    [UI] private readonly Button butDuplicateTemplate = null!;
    [UI] private readonly Button butEditTemplate = null!;
    [UI] private readonly Button butRefresh = null!;
    [UI] private readonly MenuButton mnuButtonAddTemplate = null!;
    [UI] private readonly MenuItem mnuAddTemplateToGroup = null!;

    [UI] private readonly Notebook nbTemplates = null!;

    [UI] private readonly TreeView tvLocalTemplates = null!;
    [UI] private readonly TreeView tvSharedTemplates = null!;

    [UI] private readonly Box btnBox = null!;

    /// <summary>
    /// Context menu built from the toolbar buttons, shared by both trees. SetControlStates
    /// refreshes its separators together with the button box.
    /// </summary>
    private readonly Menu menuTemplates;
    /// <summary>
    /// Backing store for Templates. When it is non-null, RefreshList shows only this array in the
    /// current tree and skips loading from TemplateManager.
    /// </summary>
    private Connection[]? templates;
    private string? filter;
    /// <summary>
    /// Set once by HideLocalTemplates or HideSharedTemplates. Nothing here clears them again, and
    /// SetControlStates applies them on every pass.
    /// </summary>
    private bool hideLocalTemplates;
    private bool hideSharedTemplates;
    /// <summary>
    /// When false, AddTemplateGroup returns at once, so template groups show as single rows without
    /// their member sessions and groups.
    /// </summary>
    public bool ShowGroupTemplateDetails { get; set; } = true;

    /// <summary>
    /// Getter: collects the ID of every selected row that holds a Connection, template or member
    /// alike, and skips folder rows. An absent tree or an empty selection gives an empty array.
    /// Setter: clears the selection first, so a null or empty value leaves nothing selected.
    /// </summary>
    public Guid[] SelectedTemplatesID
    {
        get
        {
            List<Guid> result = new();

            if (CurrentTree == null)
                return result.ToArray();

            TreePath[] selectedPaths = CurrentTree.Selection.GetSelectedRows(out ITreeModel model);
            if (selectedPaths.IsEmpty())
                return result.ToArray();
            
            foreach (TreePath path in selectedPaths)
            {
                model.GetIter(out TreeIter iter, path);
                if (model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) is Connection connection)
                    result.Add(connection.ID);
            }

            return result.ToArray();
        }
        set
        {
            CurrentTree.Selection.UnselectAll();

            if (value.IsNullOrEmpty())
                return;

            // SelectConnections skips IDs that are not found, so only the rows that exist end up
            // selected.
            SelectConnections(CurrentTree, value);
        }
    }
    
    /// <summary>
    /// Assigning this property rebuilds the tree right away. Setting null switches back to loading
    /// both trees from TemplateManager.
    /// </summary>
    public Connection[]? Templates
    {
        get => templates;
        set
        {
            templates = value;
            RefreshList();
        }
    }

    /// <summary>
    /// Gives the selected member only when it is a sub-connection. Otherwise it is null, even when
    /// a normal member is selected.
    /// </summary>
    public Connection? CurrentSubConnection
    {
        get
        {
            if (CurrentConnection == null)
                return null;

            return CurrentConnection.IsSubConnection ? CurrentConnection : null;
        }
    }

    /// <summary>
    /// Expands every selected row into (template group, connection) pairs, each row together with
    /// all of its descendants, and drops pairs without an owning template group. DeleteConnection
    /// uses this so that deleting a group row also covers the entries beneath it.
    /// </summary>
    public (Connection? TemplateGroup, Connection? Connection)[] CurrentConnectionsExtendedSelection =>
        (from n in CurrentTree.Selection.GetSelectedRows()
            from t in GetTemplateGroupAndConnection(n)
            where t.TemplateGroup != null
            select t).ToArray();

    /// <summary>
    /// First selected Connection that is neither a template nor a template group, i.e. a member row
    /// inside an expanded template group.
    /// </summary>
    public Connection? CurrentConnection => CurrentTree?.GetSelectedValues<Connection>()
        .FirstOrDefault(c => !IsTemplate(c));

    public Connection? CurrentTemplate => CurrentTree?.GetSelectedValues<Connection>().ToArray().FirstOrDefault(IsTemplate);

    /// <summary>
    /// The trailing ! hides the nullable result: when no notebook page has a tree, this gives null
    /// rather than an empty array.
    /// </summary>
    public Connection[] CurrentTemplates => CurrentTree?.GetSelectedValues<Connection>().Where(c => c is not null && IsTemplate(c)).ToArray()!;

    public bool IsAddMode { get; set; }

    public bool HideCredentialTemplates { get; set; }

    /// <summary>
    /// The setter changes both trees together, so they always share a mode. The getter reads only
    /// the visible tree.
    /// </summary>
    public bool MultiSelect
    {
        get { return CurrentTree.Selection.Mode == SelectionMode.Multiple; }
        set
        {
            tvLocalTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
            tvSharedTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
        }
    }

    /// <summary>
    /// This flag and the filter flags below it are read only by FilterTemplateList. Changing them
    /// has no effect until the next refresh.
    /// </summary>
    public bool OnlyShowRDPTemplates { get; set; }

    public bool OnlyShowGroupTemplates { get; set; }
    
    public bool UseInSessionToolOnly { get; set; }
    
    public bool UseInHostEntryOnly { get; set; }

    /// <summary>
    /// Matched case-insensitively in AddListToTree against the template name or its folder. Setting
    /// it rebuilds the list at once.
    /// </summary>
    public string Filter
    {
        get => filter ?? string.Empty;
        set
        {
            filter = value;
            RefreshList();
        }
    }

    /// <summary>
    /// When set, AddListToTree leaves out template groups that have more than one member that is
    /// not a sub-connection.
    /// </summary>
    public bool HideComplexeTemplateGroup { get; set; }
    
    /// <summary>
    /// Starts at the first selected row and climbs through the parents until it reaches a row whose
    /// Connection is a template group. Reaching the root (TreeIter.Zero) or a folder row without a
    /// Connection gives null. For example, selecting a session under group "A" inside group
    /// template "G" climbs session → A → G and returns G.
    /// </summary>
    public Connection? CurrentTemplateGroup
    {
        get
        {
            //Find first node of the tree.
            if (CurrentTree.Selection.CountSelectedRows() < 1)
                return null;

            CurrentTree.Model.GetIter(out var iter, CurrentTree.Selection.GetSelectedRows()[0]);
            if (CurrentTree.Model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) is not Connection connection)
                return null;

            while (!connection.IsTemplateGroup)
            {
                CurrentTree.Model.IterParent(out var parentIter, iter);
                if (parentIter.Equals(TreeIter.Zero))
                    return null;

                if (CurrentTree.Model.GetValue(parentIter, TV_LOCAL_TEMPLATE_VALUE) is not Connection connection2)
                    return null;

                connection = connection2;
                iter = parentIter;
            }

            return connection;
        }
    }
    
    /// <summary>
    /// The notebook page is either the TreeView itself or a container that wraps it. In the second
    /// case the first TreeView child is used. The result is null if neither matches.
    /// </summary>
    private TreeView? CurrentTree =>
        this.nbTemplates.CurrentPageWidget is TreeView tv
            ? tv
            : (nbTemplates.CurrentPageWidget as Container)?.GetFirstChildOfType<TreeView>();

    /// <summary>
    /// Treats both plain templates and template groups as templates. Member rows inside a group
    /// fail this test and count as connections.
    /// </summary>
    private static bool IsTemplate(Connection connection)
    {
        return connection is not null && (connection.IsTemplate || connection.IsTemplateGroup);
    }

    public TemplatesView() : this(BuilderHelper.CreateBuilder()) { }

    /// <summary>
    /// The order matters: Autoconnect must bind the [UI] fields before Translate, the selection
    /// handlers and the menu builder touch them. The initial RefreshTemplates then fills both
    /// trees.
    /// </summary>
    private TemplatesView(Builder builder) : base(BuilderHelper.GetRootWidget(builder))
    {
        builder.Autoconnect(this);
        this.Translate();
        tvLocalTemplates.Selection.Changed += (_, _) => { SetControlStates(); };
        tvSharedTemplates.Selection.Changed += (_, _) => { SetControlStates(); };

        // The menu reuses the toolbar buttons, and the trailing true is passed on to WidgetUtils.
        // The two SeparatorMenuItem entries split the editing, import/export and refresh actions.
        menuTemplates = WidgetUtils.MakeMenuFromExistingButtons(new IActionable[]
            {
                butAddTemplate, mnuButtonAddTemplate, butEditTemplate,
                butDuplicateTemplate, butDeleteTemplate, new SeparatorMenuItem(),
                butImportTemplate, butExportTemplate,
                new SeparatorMenuItem(), butRefresh
            }
            , true);
        
        tvLocalTemplates.SetContextMenu(menuTemplates);
        tvSharedTemplates.SetContextMenu(menuTemplates);

        // No template is selected yet at this point, so RefreshGlobalVault refreshes everything.
        RefreshTemplates();
    }

    /// <summary>
    /// Searches the whole model, nested rows included, for a row with no Connection whose name
    /// matches the folder exactly, ordinal and case-sensitive. Returning true stops Foreach at the
    /// first match. If none is found, a new top-level folder row with the folder icon is appended.
    /// Folders are therefore never nested.
    /// </summary>
    private static TreeIter FindOrCreateFolder(TreeView tree, string folder)
    {
        var folderIter = TreeIter.Zero;

        tree.Model.Foreach((model, _, iter) =>
        {
            if (model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) == null
                && model.GetValue(iter, 0) is string str && str.Equals(folder, StringComparison.Ordinal))
            {
                folderIter = iter;
                return true;
            }

            return false;
        });

        if (folderIter.Equals(TreeIter.Zero))
            folderIter = tree.Model.AppendValues(folder, string.Empty, null,
                ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.UI).ToPixbuf());

        return folderIter;
    }

    /// <summary>
    /// Searches only the direct children of parentNode for a Group-type Connection whose Name or
    /// TemplateName equals the segment name. If none is found, it appends a virtual group
    /// connection built from the full path in group, e.g. name "B" with group "A\B".
    /// </summary>
    private TreeIter FindGroupNode(TreeView tv, TreeIter parentNode, string name, string group)
    {
        if (tv.Model.IterHasChild(parentNode))
        {
            for (var i = 0; i < tv.Model.IterNChildren(parentNode); i++)
            {
                if (tv.Model.IterNthChild(out TreeIter currentIter, parentNode, i)
                    && tv.Model.GetValue(currentIter, TV_LOCAL_TEMPLATE_VALUE) is Connection { ConnectionType: ConnectionType.Group } currentConnection
                    && (currentConnection.Name == name || currentConnection.TemplateName == name))
                {
                    return currentIter;
                }
            }
        }

        var virtualGroupConnection = ConnectionManager.CreateVirtualGroupConnection(Engine, group);
        return tv.AppendValues(parentNode, name, string.Empty, virtualGroupConnection,
            ImageManager.GetSmallImage(Engine, virtualGroupConnection).ToPixbuf());
    }

    /// <summary>
    /// Returns the direct child of parentNode whose ID equals the connection's ParentID, compared
    /// case-insensitively. If there is no such child, it returns parentNode itself, so the
    /// sub-connection is placed at the group level instead.
    /// </summary>
    private static TreeIter FindParentNode(TreeView tv, TreeIter parentNode, Connection connection)
    {
        if (tv.Model.IterHasChild(parentNode))
        {
            for (var i = 0; i < tv.Model.IterNChildren(parentNode); i++)
            {
                if (tv.Model.IterNthChild(out TreeIter currentIter, parentNode, i)
                    && tv.Model.GetValue(currentIter, TV_LOCAL_TEMPLATE_VALUE) is Connection currentConnection
                    && string.Equals(currentConnection.IDString, connection.ParentID, StringComparison.OrdinalIgnoreCase))
                {
                    return currentIter;
                }
            }
        }

        return parentNode;
    }

    /// <summary>
    /// Folder rows, and rows whose Connection is a template, give a single (null, null) pair.
    /// Callers filter that pair out.
    /// </summary>
    private (Connection? TemplateGroup, Connection? Connection)[] GetTemplateGroupAndConnection(TreePath node, Connection? templateGroup = null)
    {
        CurrentTree.Model.GetIter(out TreeIter iter, node);
        if (CurrentTree.Model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) is not Connection connection || connection.IsTemplate)
            return new (Connection?, Connection?)[] { (null, null) };

        List<(Connection? TemplateGroup, Connection? Connection)> result = new();

        // A null templateGroup means this is the top-level call, so the owner is looked up by
        // climbing the tree. Recursive calls pass the owner down and skip the climb.
        if (templateGroup == null)
        {
            CurrentTree.Model.IterParent(out TreeIter parentIter, iter);
            // Climbs past member rows until the parent holds a template or no Connection at all.
            // Then it takes that row's Connection, if any, as the owner.
            while (CurrentTree.Model.GetValue(parentIter, TV_LOCAL_TEMPLATE_VALUE) is Connection parentConnection
                   && !parentConnection.IsTemplate)
            {
                CurrentTree.Model.IterParent(out parentIter, parentIter);
            }

            templateGroup = CurrentTree.Model.GetValue(parentIter, TV_LOCAL_TEMPLATE_VALUE) as Connection;
        }

        if (templateGroup == null)
            return new (Connection?, Connection?)[] { (null, null) };

        result.Add((templateGroup, connection));

        // Recurses into every child with the same owner, so the result lists the row first and
        // then its descendants depth-first.
        if (CurrentTree.Model.IterHasChild(iter))
        {
            var childCount = CurrentTree.Model.IterNChildren(iter);
            for (var i = 0; i < childCount; i++)
            {
                if (CurrentTree.Model.IterNthChild(out TreeIter childIter, iter, i) && !childIter.Equals(TreeIter.Zero))
                {
                    var children = GetTemplateGroupAndConnection(CurrentTree.Model.GetPath(childIter), templateGroup);
                    if (!children.IsNullOrEmpty())
                        result.AddRange(children);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Takes effect through SetControlStates, which hides the page container. The rows are still
    /// built on refresh.
    /// </summary>
    public void HideLocalTemplates()
    {
        hideLocalTemplates = true;
        SetControlStates();
    }

    public void HideSharedTemplates()
    {
        hideSharedTemplates = true;
        SetControlStates();
    }

    /// <summary>
    /// Passes the selected template so RefreshGlobalVault can skip the global refresh when it is
    /// not needed.
    /// </summary>
    public void RefreshTemplates()
    {
        RefreshGlobalVault(CurrentTemplate);
    }

    /// <summary>
    /// Returns early while no data source is loaded, leaving the widgets in their current state.
    /// </summary>
    public void SetControlStates()
    {
        if (Engine?.DataSource == null)
            return;

        var multipleSelection = CurrentTree is not null && CurrentTree.Selection.CountSelectedRows() > 1;
        var canAdd = Engine.Security.EnableAdd();
        var canEdit = Engine.Security.EnableEdit();
        var canDelete = Engine.Security.EnableDelete();
        var sharedTemplateSupported = TemplateManager.IsSharedTemplateSupported(Engine);
        var localTemplateSupported = TemplateManager.IsLocalTemplateSupported(Engine);
        
        var currentTemplate = CurrentTemplate;
        var currentTemplateGroup = CurrentTemplateGroup;
        var currentConnection = CurrentConnection;
        var currentSubConnection = CurrentSubConnection;
        
        // When several kinds are selected, a sub-connection wins over a normal connection, and a
        // connection wins over a template. With nothing selected the mode stays Undefined, which
        // hides the edit, duplicate and delete buttons.
        MenuMode menuMode = MenuMode.Undefined;
        if (currentSubConnection is not null)
            menuMode = MenuMode.SubConnection;
        else if (currentConnection is not null)
            menuMode = MenuMode.Connection;
        else if (currentTemplate is not null)
            menuMode = currentTemplate.IsTemplateGroup ? MenuMode.TemplateGroup : MenuMode.Template;
        
        // The tree's parent is the notebook itself when the tree is placed directly on a page. In
        // that case the tree is toggled; otherwise its wrapping container is.
        var sharedTemplateContainer = (tvSharedTemplates.Parent is Notebook ? tvSharedTemplates : tvSharedTemplates.Parent)!;
        sharedTemplateContainer.Sensitive = Engine.IsReady;
        // The shared page stays visible while shared templates already exist, even when the data
        // source no longer supports them, unless HideSharedTemplates was called.
        sharedTemplateContainer.Visible =
            (sharedTemplateSupported || TemplateManager.SharedTemplates(Engine).Length > 0) &&
            !hideSharedTemplates;
        
        var localTemplateContainer = (tvLocalTemplates.Parent is Notebook ? tvLocalTemplates : tvLocalTemplates.Parent);
        localTemplateContainer!.Visible = localTemplateSupported && !hideLocalTemplates;
        
        // Refresh is offered only when the view loads templates itself. An externally supplied
        // Templates array cannot be reloaded from here.
        butRefresh.Visible = Templates == null;

        // Shared-template actions need the security permission, an online engine and
        // shared-template support, all three.
        canAdd &= !Engine.IsOffline && sharedTemplateSupported;
        canEdit &= !Engine.IsOffline && sharedTemplateSupported;
        canDelete &= !Engine.IsOffline && sharedTemplateSupported;

        // On the local page every action is enabled, whatever the permissions or connection state,
        // because local templates are not restricted by these checks.
        if (nbTemplates.CurrentPageWidget == tvLocalTemplates.Parent)
        {
            canAdd = true;
            canEdit = true;
            canDelete = true;
        }

        butAddTemplate.Sensitive = canAdd;
        mnuButtonAddTemplate.Sensitive = canAdd;
        // The drop-down add button (which offers add to group) replaces the plain add button
        // whenever the selection lies inside a template group, except on a sub-connection. The two
        // buttons are never visible together.
        mnuButtonAddTemplate.Visible = currentTemplateGroup != null && currentSubConnection == null;
        butAddTemplate.Visible = !mnuButtonAddTemplate.Visible;
        
        // Duplicate and edit act on one item, so they are disabled when more than one row is
        // selected. Delete stays available.
        butDuplicateTemplate.Sensitive = canAdd && !multipleSelection;
        butDuplicateTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection
            or MenuMode.SubConnection;
        butDeleteTemplate.Sensitive = canDelete;
        
        butDeleteTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection
            or MenuMode.SubConnection;
        butEditTemplate.Sensitive = canEdit && !multipleSelection;
        
        butEditTemplate.Visible = menuMode is MenuMode.Template or MenuMode.TemplateGroup or MenuMode.Connection
            or MenuMode.SubConnection;
        
        butImportTemplate.Sensitive = canAdd;
        // Export writes templates through CurrentTemplates, so it is disabled for member
        // connections.
        butExportTemplate.Sensitive = canAdd && (menuMode is MenuMode.Template or MenuMode.TemplateGroup);
        
        // Buttons were shown or hidden above, so the separators are re-evaluated to avoid leading,
        // trailing or doubled separators.
        WidgetUtils.UpdateSeparators(btnBox);
        WidgetUtils.UpdateSeparators(menuTemplates);
    }

    /// <summary>
    /// The selection is captured before the trees are cleared, so the same template can be selected
    /// again after the rebuild.
    /// </summary>
    private void RefreshList(bool filterOutGlobals = false)
    {
        var currentTemplate = CurrentTemplate;

        if (Templates == null)
        {
            // Local and shared lists are filled separately and each is sorted with the connection
            // sort order before building its own tree.
            var localTemplateList = new SortableBindingList<Connection>();
            var sharedTemplateList = new SortableBindingList<Connection>();

            FilterTemplateList(localTemplateList, sharedTemplateList, filterOutGlobals);
            
            sharedTemplateList.Sort((c1, c2) => ConnectionManager.SortConnection(Engine, c1, c2));
            localTemplateList.Sort((c1, c2) => ConnectionManager.SortConnection(Engine, c1, c2));

            AddListToTree(tvSharedTemplates, sharedTemplateList.ToArray());
            AddListToTree(tvLocalTemplates, localTemplateList.ToArray());
            // Only the local tree is expanded here. The final ExpandAll below covers the visible
            // tree, so the shared tree is expanded only when it is the current page.
            tvLocalTemplates.ExpandAll();
        }
        else
        {
            AddListToTree(CurrentTree, Templates);
            CurrentTree.ExpandAll();
        }
        
        if (currentTemplate is not null)
        {
            SelectConnections(CurrentTree, new[] { currentTemplate.ID });
        }
        
        CurrentTree.ExpandAll();
    }

    // Same as SelectTemplate but uses the id instead of the Connection object
    private void SelectConnections(TreeView tv, Guid[] connections)
    {
        if (connections.IsNullOrEmpty())
            return;

        List<TreeIter> iters = new();
        foreach (var guid in connections)
        {
            var result = tv.Model.FirstOrDefault(iter =>
            {
                var con = tv.Model.GetValue(iter, TV_LOCAL_TEMPLATE_VALUE) as Connection;
                return con != null && ((Guid?)con.ID == guid);
            });

            if (!TreeIter.Zero.Equals(result))
            {
                iters.Add(result);
            }
        }

        tv.SelectIter(iters.ToArray());
    }

    /// <summary>
    /// Clears the tree and re-adds the connections sorted so that plain templates come before
    /// template groups, then by sub-connection flag, group and name.
    /// </summary>
    private void AddListToTree(TreeView tv, Connection[] connections)
    {
        tv.Clear();
        foreach (Connection currentConnection in connections
                     .OrderBy(c => c.IsTemplateGroup)
                     .ThenBy(c => c.IsSubConnection)
                     .ThenBy(c => c.Group)
                     .ThenBy(c => c.Name))
        {
            if (HideComplexeTemplateGroup && currentConnection.IsTemplateGroup)
            {
                // A template group counts as complex when it has two or more members that are not
                // sub-connections. A group with one session and its sub-connections still shows.
                if (currentConnection.TemplateGroup.Count(d => d.IsSubConnection is false) > 1)
                {
                    continue;
                }
            }
            
            var name = TemplateManager.GetTemplateName(currentConnection);
            // Row descriptions must stay on one line, so newlines are replaced with spaces.
            var description = currentConnection.Template.Description.Replace(Environment.NewLine, " ", StringComparison.Ordinal);

            // An entry is skipped unless the filter matches its name or its folder. Folder rows
            // are created only for entries that pass, so empty folders never appear.
            if (!string.IsNullOrEmpty(Filter) && !name.Contains(Filter, StringComparison.InvariantCultureIgnoreCase)
                                              && !currentConnection.Template.Folder.Contains(Filter, StringComparison.InvariantCultureIgnoreCase))
                continue;

            // A null parent appends the row at the top level. Templates without a folder sit
            // beside the folder rows.
            TreeIter? parentIter = null;
            if (!string.IsNullOrEmpty(currentConnection.Template.Folder))
                parentIter = FindOrCreateFolder(tv, currentConnection.Template.Folder);

            var iter = tv.Model.AppendValues(parentIter, name, description, currentConnection,
                ImageManager.GetSmallImage(Engine, currentConnection).ToPixbuf());

            AddTemplateGroup(tv, currentConnection, iter);
        }
    }

    /// <summary>
    /// Does nothing for null. Used after an import to select the last imported template.
    /// </summary>
    private void SelectTemplate(Connection? currentTemplate)
    {
        if (currentTemplate == null)
            return;

        SelectConnections(CurrentTree, new[] { currentTemplate.ID });
    }

    /// <summary>
    /// Expands a template group row into its members. Group-type members are added first so that
    /// later members whose path passes through them find them in FindGroupNode and do not create a
    /// virtual group.
    /// </summary>
    private void AddTemplateGroup(TreeView tv, Connection connection, TreeIter templateNode)
    {
        if (ShowGroupTemplateDetails is false)
            return;

        if (connection.IsTemplateGroup is false)
            return;

        ConnectionCopyParameters copyParams = new() { ResetGroupName = true };
        foreach (Connection cloneConnection in
                 connection
                     .TemplateGroup
                     .OrderBy(t => t.ConnectionType == ConnectionType.Group ? 0 : 1)
                     .ThenBy(c => c.IsSubConnection)
                     .ThenBy(c => c.Group)
                     .ThenBy(c => c.Name))
        {
            var cloneConnectionProcessed = cloneConnection;

            // A member with several groups is shown once under each of them, as shortcuts. Each
            // occurrence is a copy with its name reset and GroupMain set to that group, so it
            // knows which shortcut it is.
            var needClone = cloneConnectionProcessed.Groups.Length > 1;

            foreach (var group in cloneConnectionProcessed.Groups)
            {
                if (needClone)
                {
                    cloneConnectionProcessed = cloneConnectionProcessed.Copy(copyParams);
                    cloneConnectionProcessed.GroupMain = group;
                }

                var itemNode = templateNode;
                // For a Group-type member the last path segment is the group itself, so only its
                // ancestors are walked. For example, a group with path "A\B" is appended under A,
                // while a session in "A\B" walks A and then B.
                var groups = group.SplitGroup();
                if (cloneConnectionProcessed.ConnectionType == ConnectionType.Group && !groups.IsNullOrEmpty())
                {
                    groups = groups.Take(groups.Count() - 1);
                }

                string? parentGroup = null;
                foreach (var subGroup in groups)
                {
                    // parentGroup builds the cumulative path, "A", then "A\B". FindGroupNode uses
                    // it when a virtual group has to be created.
                    parentGroup = parentGroup == null ? subGroup : (parentGroup + "\\" + subGroup);
                    itemNode = FindGroupNode(tv, itemNode, subGroup, parentGroup);
                }

                // A sub-connection is placed under its parent session when that session is a
                // direct child of the group node reached.
                if (cloneConnectionProcessed.IsSubConnection)
                {
                    itemNode = FindParentNode(tv, itemNode, cloneConnectionProcessed);
                }

                // Members show their TemplateName when they have one, and otherwise their Name.
                tv.Model.AppendValues(itemNode,
                    string.IsNullOrEmpty(cloneConnectionProcessed.TemplateName)
                        ? cloneConnectionProcessed.Name
                        : cloneConnectionProcessed.TemplateName
                    , cloneConnectionProcessed.Template.Description
                    , cloneConnectionProcessed
                    , ImageManager.GetSmallImage(Engine, cloneConnectionProcessed).ToPixbuf());
            }
        }
    }

    /// <summary>
    /// Builds an empty template group, stamped with the creator and a UTC creation time, and opens
    /// the group settings window. Only a Cancel response returns null. Otherwise the group is saved
    /// and returned.
    /// </summary>
    private Connection? NewTemplateGroup(bool isLocal)
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        var template = new Connection
        {
            ConnectionType = ConnectionType.TemplateGroup,
            LocalTemplate = isLocal,
            SharedTemplate = !isLocal,
            CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType),
            CreationDateTime = DateTime.UtcNow
        };

        // Shared template groups are tied to the global repository. Local ones keep the default
        // repository ID.
        if (!isLocal)
            template.RepositoryID = ConnectionDefinitionManager.GlobalRepositoryID.ToString();

        using var window = new TemplateGroupSettingsWindow(template, null);
        if (window.Run() == (int)ResponseType.Cancel)
            return null;
        
        SaveTemplate(template);
        
        return template;
    }

    /// <summary>
    /// Adds a new member to the selected template group. It needs edit permission and does nothing
    /// without it.
    /// </summary>
    private void AddConnection()
    {
        if (Engine.Security.EnableEdit() is false)
            return;

        var currentConnection = CurrentConnection;

        // Default choice: when a Group is selected, the new item is created inside it. Otherwise
        // it goes beside the selection.
        var itemTypeEntry = false;
        if (currentConnection is not null)
        {
            itemTypeEntry = currentConnection.ConnectionType == ConnectionType.Group;
            if (TemplateManager.CanAddChild(Engine, currentConnection))
            {
                // Keyboard shortcut skips the prompt: Ctrl+Shift gives Yes (add as a child of the
                // selection), Ctrl alone gives No (add beside it). Without Ctrl the user is asked,
                // and Cancel aborts.
                var result = KeyboardManager.ControlPressed ? KeyboardManager.ShiftPressed ? DialogResult.Yes : DialogResult.No : DialogResult.None;

                if (result == DialogResult.None)
                    result = UIManager.ShowItemTypeSelection(Engine, currentConnection);

                if (result == DialogResult.Cancel)
                    return;

                itemTypeEntry = result == DialogResult.Yes;
            }
        }

        var currentTemplateGroup = CurrentTemplateGroup;
        // The selected connection is passed as group or parent only when the user chose to add
        // inside it. NewTemplate then copies its group and, for non-groups, sets the ParentID.
        NewTemplate(currentTemplateGroup, itemTypeEntry && currentConnection is not null ? CurrentConnection : null, false, true);

        RefreshGlobalVault(currentTemplateGroup);
        
        SetControlStates();
    }

    /// <summary>
    /// Reloads global connections when needed, then rebuilds the list. Without a data source it
    /// returns early, without rebuilding.
    /// </summary>
    private void RefreshGlobalVault(Connection? currentTemplate = null, bool filterOutGlobals = false)
    {
        var engine = EngineCurrencyManager.GlobalEngine;
        var dataSource = engine.DataSource;
        if (dataSource == null)
            return;

        // A full global refresh is done only when no template is given to keep selected.
        var refreshAll = currentTemplate == null;

        // When the current data source has no global vault, its vault-mode parent data source and
        // engine are used, and a full refresh is forced.
        if (!dataSource.IsGlobalVaultSupported)
        {
            dataSource = dataSource.VaultModeParentDataSource;
            engine = dataSource.Engine;
            refreshAll = true;
        }

        if (refreshAll)
        {
            GlobalConnectionManager.Refresh(engine);
        }

        RefreshList(filterOutGlobals);
    }

    /// <summary>
    /// Without a template group the entry becomes a standalone template. With one it is added to
    /// the group as a member, and the group is returned instead of the entry.
    /// </summary>
    private Connection? NewTemplate(Connection? template = null, Connection? groupOrParent = null, 
        bool localTemplate = false, bool isTemplateGroup = false)
    {
        // The type picker offers every type except imports and existing templates. Documents are
        // excluded only when the entry is meant for a template group.
        using var window = new AddConnectionWindow(Engine)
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

        if (window.Run() != (int)ResponseType.Accept)
            return null;

        var connections = window.GetList();
        if (connections.IsNullOrEmpty())
            return null;

        // Only the first picked item is used, even if the window returns several.
        var entry = connections[0];

        if (!ActionManager.CheckExpiredDataSource())
            return null;

        // Only standalone templates get the shared/local flags here. A shared template is assigned
        // the global repository, while a local one keeps the ID it has.
        if (template == null)
        {
            entry.SharedTemplate = !localTemplate;
            entry.LocalTemplate = localTemplate;
            entry.RepositoryID = localTemplate ? entry.RepositoryID : ConnectionDefinitionManager.GlobalRepositoryID.ToString();
        }

        // The new entry takes the group of the selected item. A non-group selection also becomes
        // its parent, which makes the entry a sub-connection.
        if (groupOrParent != null)
        {
            entry.Group = groupOrParent.Group;
            //You cannot be the sub connection of a group
            if (groupOrParent.ConnectionType != ConnectionType.Group)
            {
                entry.ParentID = groupOrParent.ID.ToString();
            }
        }

        ConnectionEditMode connectionEditMode =
            template?.IsTemplateGroup == true ? ConnectionEditMode.TemplateGroupConnection : ConnectionEditMode.Template;
        ConnectionEditorParameters connectionEditorParameters = new()
        {
            Connection = entry,
            IsNew = true,
            ShowSidebar = true,
            ConnectionEditMode = connectionEditMode,
            ConnectionEditMethod = default,
            IsTemplate = true,
            LocalTemplate = localTemplate
        };

        if (ActionManager.ShowConnectionEditor(Engine, connectionEditorParameters) != DialogResult.OK)
            return null;

        if (template is null || template.IsTemplateGroup is false)
        {
            TemplateManager.SaveTemplate(Engine, entry, true);

            return entry;
        }

        // A member of a template group is not a template on its own, so both flags are cleared
        // before it is appended to the group's member list.
        entry.SharedTemplate = false;
        entry.LocalTemplate = false;

        template.TemplateGroup = template.TemplateGroup.Concat(new[] {entry}).ToArray();
        SaveTemplate(template);
        return template;
    }

    /// <summary>
    /// Shared templates are saved as a deep clone with the flags forced to shared, so the object
    /// passed in is not handed to TemplateManager. Local templates are removed first and then saved
    /// again with the flags forced to local. Both paths rebuild the tree afterwards.
    /// </summary>
    private void SaveTemplate(Connection template)
    {
        if (template.SharedTemplate)
        {
            var cloneConnection = template.Clone(true, true);
            
            cloneConnection.LocalTemplate = false;
            cloneConnection.SharedTemplate = true;

            TemplateManager.SaveTemplate(Engine, cloneConnection, true);
        }
        else
        {
            TemplateManager.RemoveLocalTemplate(template, false);

            template.LocalTemplate = true;
            template.SharedTemplate = false;
            TemplateManager.SaveTemplate(Engine, template, true);
        }

        RefreshTemplates();
    }

    /// <summary>
    /// Applies the view's option flags to both sources. The host-entry and session-tool filters
    /// apply only to shared templates, while the other filters apply to both.
    /// </summary>
    private void FilterTemplateList(SortableBindingList<Connection> localTemplateList, SortableBindingList<Connection> sharedTemplateList, bool filterOutForGlobalVault)
    {
        foreach (var localTemplate in TemplateManager.LocalTemplates)
        {
            if (OnlyShowGroupTemplates && localTemplate.ConnectionType != ConnectionType.Group)
                continue;

            if ((OnlyShowRDPTemplates && localTemplate.ConnectionType != ConnectionType.RDPConfigured))
                continue;

            if (HideCredentialTemplates && localTemplate.ConnectionType == ConnectionType.Credential)
                continue;

            if (IsAddMode && (!localTemplate.Template.UseInAdd || !UsageProfileManager.SupportType(Engine, localTemplate)))
                continue;

            // When filtering for the global vault while it is current, types it cannot hold are
            // dropped.
            if (filterOutForGlobalVault && GlobalConnectionManager.IsCurrent && !GlobalConnectionManager.IsConnectionTypeSupported(localTemplate))
                continue;

            localTemplateList.Add(localTemplate);
        }

        foreach (var sharedTemplate in TemplateManager.GetTemplatesWithPermission(Engine))
        {
            if (OnlyShowGroupTemplates && sharedTemplate.ConnectionType != ConnectionType.Group)
                continue;

            if ((OnlyShowRDPTemplates && sharedTemplate.ConnectionType != ConnectionType.RDPConfigured))
                continue;

            if (HideCredentialTemplates && sharedTemplate.ConnectionType == ConnectionType.Credential)
                continue;

            if (IsAddMode && (!sharedTemplate.Template.UseInAdd || !UsageProfileManager.SupportType(Engine, sharedTemplate)))
                continue;

            if (UseInHostEntryOnly && (!sharedTemplate.Template.UseInHostEntry || !ConnectionDefinitionManager.IsSessionType(sharedTemplate, false)))
                continue;

            if (UseInSessionToolOnly && !sharedTemplate.Template.UseInSessionTool)
                continue;

            if (filterOutForGlobalVault && GlobalConnectionManager.IsCurrent && !GlobalConnectionManager.IsConnectionTypeSupported(sharedTemplate))
                continue;

            // Shared templates are cloned before display, so edits made on tree rows never change
            // TemplateManager's own instances.
            var cloneTemplate = sharedTemplate.Clone(true, true);
            sharedTemplateList.Add(cloneTemplate);
        }
    }
    
    /// <summary>
    /// Template groups open their settings window, with Ok mapped to OK and any other response to
    /// Cancel. Other connections open the connection editor, and non-templates are forced into
    /// Normal mode. The entry counts as new only when no edit method is given.
    /// </summary>
    private DialogResult OpenConnectionEditor(Connection connection, ConnectionEditMode connectionEditMode, ConnectionEditMethod editMethod = default)
    {
        if (connection.ConnectionType == ConnectionType.TemplateGroup)
        {
            using var window = new TemplateGroupSettingsWindow(connection, null);
            window.TemplateGroupName = connection.TemplateName;
            return window.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
        }

        if (IsTemplate(connection) is false)
        {
            connectionEditMode = ConnectionEditMode.Normal;
        }

        ConnectionEditorParameters connectionEditorParameters = new()
        {
            ConnectionEditMode = connectionEditMode, 
            ConnectionEditMethod = editMethod, 
            IsNew = editMethod == default, 
            Connection = connection
        };

        return ActionManager.ShowConnectionEditor(Engine, connectionEditorParameters);
    }

    /// <summary>
    /// With no connection given, it edits the template or template group itself. With one, it edits
    /// that member in TemplateGroupConnection mode and then writes it back into the group.
    /// </summary>
    private void Edit(Connection? template = null, Connection? connection = null)
    {
        if (template == null)
            template = CurrentTemplateGroup ?? CurrentTemplate;

        if (connection == null)
            connection = CurrentConnection;

        if (Engine.Security.EnableEdit() is false)
            return;

        var mode = ConnectionEditMode.Template;
        // The group is captured before the editor runs so that a change of group can be detected
        // and passed on afterwards.
        var oldGroup = connection?.Group;
        if (connection == null)
        {
            connection = template;
            if (connection == null)
                return;
        }
        else
        {
            mode = ConnectionEditMode.TemplateGroupConnection;
        }

        // Template groups are edited only through their settings window. On Ok they are saved
        // straight away.
        if (connection.IsTemplateGroup)
        {
            using var window = new TemplateGroupSettingsWindow(connection, null);
            window.TemplateGroupName = connection.TemplateName;
            if (window.Run() != (int)ResponseType.Ok)
                return;
            
            SaveTemplate(connection);
            return;
        }
        
        if (OpenConnectionEditor(connection, mode, ConnectionEditMethod.Template) != DialogResult.OK)
            return;

        if (template != null && template.IsTemplateGroup)
        {
            // The edited member replaces the entry with the same ID and is moved to the end. A
            // duplicate with a new ID is simply appended.
            var items = template.TemplateGroup.Where(t => t.ID != connection.ID).Concat(new[] { connection }).ToArray();
            if (oldGroup != connection.Group)
            {
                //Duplicate the group for sessions only because it can contains lot of sessions. Duplicating Sub connections is reasonable because it's not often used
                if (connection.ConnectionType == ConnectionType.Group)
                {
                    // Moving a group rewrites the group path of every member, so everything inside
                    // it moves too. For example, renaming "A" to "C" changes "A\B" to "C\B".
                    foreach (var item in items)
                    {
                        item.ReplaceGroup(oldGroup, connection.Group);
                    }
                }
                else
                {
                    // Moving a session moves only its direct sub-connections, matched by ParentID.
                    var subItems = items.Where(c =>
                            string.Equals(c.ParentID, connection.ID.ToString(), StringComparison.OrdinalIgnoreCase))
                        .ToArray();
                    if (!subItems.IsNullOrEmpty())
                    {
                        subItems.ForEach(c => { c.Group = connection.Group; });
                    }
                }
            }

            template.TemplateGroup = items;
        }

        SaveTemplate(template);
    }

    /// <summary>
    /// Deletes member entries, including the descendants of selected rows, from their template
    /// groups. One confirmation is asked first: by name for a single entry, generic for several.
    /// </summary>
    private void DeleteConnection()
    {
        var result = CurrentConnectionsExtendedSelection;
        if (result.IsNullOrEmpty())
            return;

        if (result.Length == 1)
        {
            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXFromTemplateX, result[0].Connection!.Name, result[0].TemplateGroup!.TemplateName)))
                return;
        }
        else
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups))
                return;
        }
        
        // Entries are grouped by owning template group, so each group has its members edited in
        // one pass and is saved once.
        var grouppedByTemplate = result.GroupBy(t => t.TemplateGroup, t => t.Connection);
        var templateGroupDecision = new Dictionary<Guid, DialogResult>();

        foreach (var entry in grouppedByTemplate)
        {
            var templateGroup = entry.Key;
            // A pair without an owner stops the whole deletion. Template groups handled earlier in
            // the loop are already saved.
            if (templateGroup is null)
                return;
            
            var templateConnections = templateGroup.TemplateGroup;
            foreach (var connection in entry)
            {
                var connectionInTemplate =
                    templateConnections.FirstOrDefault(t => t.ID == connection.ID);
                
                if (connectionInTemplate != null)
                {
                    var decision = DialogResult.Yes;
                    // An entry in several groups asks whether to delete all of its shortcuts or
                    // only this one. The answer is cached by ID, and its sub-connections reuse
                    // their parent's answer, so the question is asked once per entry.
                    if (connectionInTemplate.Groups.Length > 1)
                    {
                        if (templateGroupDecision.TryGetValue(connection.ID, out var cachedDecision))
                        {
                            decision = cachedDecision;
                        }
                        else if (Guid.TryParse(connection.ParentID, out var parentId) &&
                                 templateGroupDecision.TryGetValue(parentId, out var parentDecision))
                        {
                            decision = parentDecision;
                        }
                        else
                        {
                            decision = UIManager.ShowYesNoCancelMessage(
                                ImageManager.GetLargeImage(Engine, connection),
                                string.Format(
                                    MsgResources
                                        .TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem,
                                    connection.Name, connection.Groups.Length), UIResources.butDeleteThemAll,
                                UIResources.butDeleteOnlyThisEntry, UIResources.lblCancel);

                            // Cancel returns before this template group is saved. Template groups
                            // processed earlier keep their changes.
                            if (decision == DialogResult.Cancel)
                                return;

                            templateGroupDecision.Add(connection.ID, decision);
                        }
                    }

                    switch (decision)
                    {
                        // 1: Delete all the session, no dialog to ask, delete the connection from the SessionGroup
                        case DialogResult.Yes:
                            templateConnections = templateConnections.Where(t => t.ID != connection.ID).ToArray();
                            break;
                        // 2: Delete only the current session, delete the group and add back the session without the current group
                        case DialogResult.No:
                            // Keeps the entry but removes the shortcut's own group (GroupMain)
                            // from its group list. For example, groups "A" and "B" with GroupMain
                            // "B" leave only "A".
                            connectionInTemplate.Group = Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.ToGroup(connectionInTemplate.Groups.Except(new[] { connection.GroupMain }));
                            templateConnections = templateConnections.Where(t => t.ID != connectionInTemplate.ID)
                                .Concat(new[] { connectionInTemplate }).ToArray();
                            break;
                    }
                }
            }

            templateGroup.TemplateGroup = templateConnections;
            SaveTemplate(templateGroup);
        }
    }

    /// <summary>
    /// With no templates selected, deletion falls through to member entries inside template groups.
    /// </summary>
    private void OnDeleteTemplate(object? sender, EventArgs args)
    {
        var templates = CurrentTemplates;

        if (templates.IsNullOrEmpty())
        {
            DeleteConnection();
            return;
        }
        
        if (templates.Length == 1)
        {
            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheTemplateX, templates[0].TemplateName)))
                return;
        }
        else
        {
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteAllSelectedTemplates))
                return;
        }

        // Shared templates are deleted through the data source, local ones removed from local
        // storage. A full refresh follows because nothing stays selected.
        templates.ForEach(t =>
        {
            if (t.SharedTemplate)
            {
                TemplateManager.DeleteSharedTemplate(Engine, t);
            }
            else
            {
                TemplateManager.RemoveLocalTemplate(t, true);
            }
        });

        RefreshGlobalVault();
    }

    /// <summary>
    /// Handler for the edit button and menu item. It edits whatever is selected.
    /// </summary>
    private void EditTemplate(object? sender, EventArgs args)
    {
        Edit();
    }

    /// <summary>
    /// Handler for row activation, such as a double-click or Enter on a row. It behaves the same as
    /// the edit button.
    /// </summary>
    private void EditTemplate(object o, RowActivatedArgs args)
    {
        Edit(null, null);
    }

    private void AddTemplateToGroup(object? sender, EventArgs args)
    {
        AddConnection();
    }

    /// <summary>
    /// Starts local when local templates are supported. The user is asked shared or local only when
    /// both are supported and the engine is online. Without add permission the answer defaults to
    /// No, meaning local.
    /// </summary>
    private void AddTemplate(object? sender, EventArgs args)
    {
        var isLocal = TemplateManager.IsLocalTemplateSupported(Engine);

        if (TemplateManager.IsLocalTemplateSupported(Engine) && TemplateManager.IsSharedTemplateSupported(Engine) && !Engine.IsOffline)
        {
            var result = !Engine.IsOffline && Engine.Security.EnableAdd(null, false) ? UIManager.ShowYesNoCancelMessage(ApplicationManager.Descriptor.ApplicationLarge, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.NewSharedTemplate, MsgResources.CreateALocalTemplate, UIResources.lblCancel) : DialogResult.No;

            if (result == DialogResult.Cancel)
                return;

            isLocal = result == DialogResult.No;
        }

        Connection? newTemplate = null;

        // Second question: Yes creates a plain template, No creates a template group.
        switch (UIManager.ShowYesNoCancelMessage(null, MsgResources.DoYouWantToCreateATemplateOrTemplateGroup,UIResources.lblTemplate, UIResources.gbTemplateGroup, UIResources.lblCancel))
        {
            case DialogResult.Cancel:
                return;
            case DialogResult.Yes:
                newTemplate = NewTemplate(null, null, isLocal);
                break;
            case DialogResult.No:
                newTemplate = NewTemplateGroup(isLocal);
                break;
        }

        // The refresh is scoped to the new template when there is one. A cancelled creation leaves
        // null and triggers a full refresh.
        RefreshGlobalVault(newTemplate);
        SetControlStates();
    }

    private void ImportTemplate(object o, EventArgs args)
    {
        var filenames = UIService.ShowOpenPanel(ApplicationManager.Descriptor.DefaultFilter, true);

        if (filenames.IsNullOrEmpty())
            return;

        // Imports are shared when local templates are unsupported. When both kinds are supported
        // and the engine is online, the user picks, and Yes means shared.
        var isShared = !TemplateManager.IsLocalTemplateSupported(Engine);
        if (TemplateManager.IsLocalTemplateSupported(Engine) && TemplateManager.IsSharedTemplateSupported(Engine) && !Engine.IsOffline)
        {
            var result = UIManager.ShowYesNoCancelMessage(null, MsgResources.DoYouWantToCreateASharedOrLocalTemplate, MsgResources.NewSharedTemplate, MsgResources.CreateALocalTemplate, UIResources.lblCancel);

            if (result == DialogResult.Cancel)
                return;

            isShared = result == DialogResult.Yes;
        }

        Connection? lastConnection = null;
        foreach (var filename in filenames)
        {
            // Files that no longer exist, and files with no connections, are skipped silently.
            if (!File.Exists(filename))
                continue;

            var connections = ImportExportManager.ReadConnectionsFromRDMFile(filename);
            if (connections.IsNullOrEmpty())
                continue;

            if (connections.Length > 1)
            {
                UIManager.ShowWaitProgress(MsgResources.Importing);
            }
            
            var engine = EngineCurrencyManager.DataSourceEngine;
            try
            {
                // Saves go through a batch on the data source. The finally block always closes it
                // and hides the progress, even when the user cancels an editor halfway.
                engine.DataSource.BeginBatch(Engine);
                foreach (var connection in connections)
                {
                    // Name is cleared so each imported item is identified as a template by its
                    // TemplateName.
                    connection.Name = string.Empty;
                    connection.SharedTemplate = isShared;
                    connection.LocalTemplate = !isShared;

                    // Template groups, and single-item imports, are shown in the editor before
                    // saving. Cancelling returns from the whole import, so remaining files are
                    // skipped and no refresh runs.
                    if (connection.ConnectionType == ConnectionType.TemplateGroup || connections.Length == 1)
                    {
                        if (OpenConnectionEditor(connection, ConnectionEditMode.Template, ConnectionEditMethod.Template) != DialogResult.OK)
                            return;
                    }

                    // Migration returns a replacement when the template needs one, and otherwise
                    // null, in which case the imported connection is saved as read.
                    var newConnection = MigrateSubConnectionsAction.MigrateTemplate(engine, connection) ?? connection;
                    TemplateManager.SaveTemplate(Engine, newConnection, true);
                    lastConnection = newConnection;
                }
            }
            finally
            {
                engine.DataSource.EndBatch(Engine);
                if (connections.Length > 1)
                {
                    UIManager.HideWaitProgress();
                }
            }

            // Refresh and selection run once per file, so after several files the last template of
            // the last file is selected.
            RefreshGlobalVault();
            SelectTemplate(lastConnection);
        }
    }

    /// <summary>
    /// Exports the selected templates to one file. The suggested file name is built from the first
    /// template's name and the default extension.
    /// </summary>
    private void ExportTemplate(object o, EventArgs args)
    {
        var connections = CurrentTemplates;

        if (connections == null)
            return;

        if (connections.Length > 1 && !UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToExportAllSelectedTemplates))
            return;

        var filename = UIService.ShowSavePanel(
            ApplicationManager.Descriptor.DefaultFilter, 
            connections[0].TemplateName + ApplicationManager.Descriptor.DefaultExtension);

        // The export includes credentials but leaves out attachments, documentation and related
        // entries, and the export is logged.
        ConnectionExportSettings settings = new()
        {
            IncludeCredentials = true,
            IncludeAttachments = false,
            IncludeDocumentation = false,
            IncludeRelated = false,
            LogExport = true,
            Version = RDMExportVersion.V2
        };

        ImportExportManager.ExportToRDMFile(Engine, filename, connections, settings);
    }

    /// <summary>
    /// Copies the selected member, gives it the duplicate label, and opens it in Edit with the
    /// owning template group. Saving that edit appends the copy to the group.
    /// </summary>
    private void DuplicateConnection()
    {
        var connection = CurrentConnection;
        var templateGroup = CurrentTemplateGroup;

        if (templateGroup == null)
            return;

        if (connection == null)
            return;

        if (Engine.Security.EnableAdd() is false)
            return;

        connection = connection.Clone(false, true);
        connection.Name = ConnectionManager.FormatDuplicateConnectionLabel(connection.Name);

        Edit(templateGroup, connection);
    }

    /// <summary>
    /// With no template selected, duplication falls through to the selected member entry.
    /// </summary>
    private void OnDuplicate(object? sender, EventArgs args)
    {
        var template = CurrentTemplate;

        if (template == null)
        {
            DuplicateConnection();
            return;
        }

        // Private attachment data is loaded before cloning so the copy carries it.
        AttachmentManager.EnsurePrivateAttachementBytesAreLoaded(Engine, template);
        var clone = template.Clone(false, true);
        // The copy gets a duplicate label built from the source's display name, from
        // GetTemplateName.
        clone.TemplateName = ConnectionManager.FormatDuplicateConnectionLabel(TemplateManager.GetTemplateName(clone));

        if (clone.ConnectionType == ConnectionType.TemplateGroup)
        {
            //Special edition mode
            using var window = new TemplateGroupSettingsWindow(clone, null);
            window.TemplateGroupName = clone.TemplateName;
            if (window.Run() != (int)ResponseType.Ok)
                return;
        }
        else
        {
            if (OpenConnectionEditor(clone, ConnectionEditMode.Template) != DialogResult.OK)
                return;
        }

        // The duplicate is saved only after the dialog returns Ok or OK. The refresh then selects
        // it.
        TemplateManager.SaveTemplate(Engine, clone, true);

        RefreshGlobalVault(clone);
    }

    private void OnRefresh(object o, EventArgs args)
    {
        RefreshGlobalVault();
    }

    /// <summary>
    /// Switching pages changes CurrentTree, so button state has to follow the new page's selection.
    /// </summary>
    private void OnSwitchPage(object o, SwitchPageArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Kind of row that drives SetControlStates. Undefined means no template or member is selected.
    /// </summary>
    private enum MenuMode
    {
        Undefined,
        Template,
        TemplateGroup,
        Connection,
        SubConnection
    }
}
