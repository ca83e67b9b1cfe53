/*
 * Builds the columns of the connection tree, fills their cells from each row's connection, tracks
 * checkbox ticks and filters which rows are shown. InitializeTreeViewColumns clears the existing
 * columns and then adds either a single Name column or one text column per visible saved layout
 * entry. Its finally block then binds colours and places the icon renderer, and optionally a
 * toggle, in whichever column is first. Each text column renders through a data function that
 * GetCellData picks from the column title, resolving the row's Tag to a Connection at draw time.
 * ApplyFilter writes the Visible column of every store row, refilters the view model and then
 * restores or chooses a selection, with the selection handler detached during the walk.
 */
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cairo;
using Client.Models.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Key = Gdk.Key;
using KeyModifier = Gdk.Key;
using Color = Gdk.Color;

namespace Client.Views.Controls;

public partial class ConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource, IConnectionSourceEx, IEngine
{
    /// <summary>
    /// Rebuilds all columns from a saved layout. The finally block runs even after the early
    /// returns, so a Name-only tree still gets its icon, colour binding and header handlers.
    /// </summary>
    private void InitializeTreeViewColumns(GridColumnInfo[] listViewInfo, bool showSelectCheckbox = false)
    {
        try
        {
            // First Remove All Column
            if (!Columns.IsEmpty())
            {
                // Removes from the last index down so that each removal does not shift the
                // positions of columns still to be removed.
                for (int i = (int)NColumns - 1; i >= 0; i--)
                {
                    RemoveColumn(Columns[i]);
                }
            }

            // With headers hidden, or outside navigation mode, the saved layout is ignored and
            // only the Name column is built.
            if (!OptionManager.Options.ShowHeaderTreeView || !isNavigationTreeMode)
            {
                InitializeNameColumn();
                return;
            }

            // With no saved layout the tree shows only the Name column.
            if (listViewInfo.IsNullOrEmpty())
            {
                InitializeNameColumn();
                return;
            }

            // Only entries marked visible become columns, and they are added in the order the
            // layout lists them.
            foreach (GridColumnInfo columnInfo in listViewInfo.Where(info => info.Visible))
            {
                // The Name entry is matched case-insensitively against the Name key and gets the
                // dedicated Name column rather than a generic text column.
                if (columnInfo.Name.Equals(ColumnNameDictionary[ConnectionTreeViewColumnID.Name], StringComparison.CurrentCultureIgnoreCase))
                {
                    InitializeNameColumn();
                    continue;
                }

                CellRendererText cell = new CellRendererText() { SingleParagraphMode = true };
                TreeViewColumn column = new TreeViewColumn()
                {
                    Title = ColumnNameToColumnTitle(columnInfo.Name),
                    Resizable = true,
                    Sizing = TreeViewColumnSizing.Fixed,
                    FixedWidth = columnInfo.Width,
                    Clickable = true,
                    Reorderable = true,
                    MinWidth = 25
                };
                column.PackStart(cell, false);
                // The renderer is looked up again from the displayed title, so
                // ColumnNameToColumnTitle and ColumnTitleDictionary must agree, or the column
                // falls back to empty text.
                column.SetCellDataFunc(cell, TreeCellDataFunc(GetCellData(column.Title)));
                AppendColumn(column);
            }
        }
        finally
        {
            if (isNavigationTreeMode)
            {
                AllChildren.OfType<Button>().ForEach(button => button.ButtonReleaseEvent += OnButtonReleasedHeader);
                // Binds each column's first text renderer to the model's Color column, so per-row
                // foreground colours apply in every column.
                Columns.ForEach(column => column.AddAttribute(column.Cells.OfType<CellRendererText>().FirstOrDefault(), "foreground-rgba", (int)ConnectionTreeViewColumnID.Color));
            }

            if (!Columns.IsNullOrEmpty())
            {
                // The icon is inert, so clicks on it do nothing, and it takes its pixbuf from
                // model column 0. Reordering it to position 0 puts it ahead of the text in the
                // first column.
                CellRendererPixbuf cellImage = new CellRendererPixbuf { Mode = CellRendererMode.Inert };
                CurrentImageColumn = Columns[0];
                CurrentImageColumn.PackStart(cellImage, false);
                CurrentImageColumn.SetAttributes(cellImage, "pixbuf", 0);
                CurrentImageColumn.Reorder(cellImage, 0);

                // The toggle is also moved to position 0 after the icon, so the first column reads
                // toggle, icon, text. Model columns 6 and 7 drive whether the toggle is
                // activatable and whether it is active.
                if (showSelectCheckbox)
                {
                    CellRendererToggle cellToggle = new CellRendererToggle { Mode = CellRendererMode.Activatable };
                    cellToggle.Toggled += OnToggleSelected;
                    CurrentImageColumn.PackStart(cellToggle, false);
                    CurrentImageColumn.SetAttributes(cellToggle, "activatable", 6, "active", 7);
                    CurrentImageColumn.Reorder(cellToggle, 0);
                }

                CurrentImageColumn.QueueResize();
            }
        }
    }

    /// <summary>
    /// The path from the toggle is in filtered-model coordinates. It is converted to the underlying
    /// store's iter before the node's checked state is flipped.
    /// </summary>
    private void OnToggleSelected(object o, ToggledArgs args)
    {
        TreePath path = new TreePath(args.Path);
        // If the path no longer exists in the filtered model, the toggle is ignored.
        if (!ConnectionModelFilter.GetIter(out TreeIter filterIter, path))
        {
            return;
        }

        TreeIter iter = ConnectionModelFilter.ConvertIterToChildIter(filterIter);
        if (IsNodeChecked(iter))
        {
            UncheckNode(iter);
        }
        else
        {
            CheckNode(iter);
        }
    }


    /// <summary>
    /// Wraps a per-connection text getter as a GTK cell data function, and skips all work for
    /// hidden columns.
    /// </summary>
    private TreeCellDataFunc TreeCellDataFunc(Func<Connection, string> action) => (treeColumn, cell, model, iter) =>
    {
        if (!treeColumn.Visible)
        {
            return;
        }

        // A group row carries a StringTag and is resolved with FindConnectionGroup(value, false).
        // Any other tag, such as the root's, gives null and therefore empty text.
        Connection connection = model.GetValue(iter, TreeSchema.Tag) switch
        {
            Connection value => value,
            StringTag tag => FindConnectionGroup(tag.Value, false),
            _ => null
        };

        if (cell is CellRendererText text)
        {
            text.Text = connection is null ? string.Empty : action?.Invoke(connection);
        }
    };

    /// <summary>
    /// Reverse-looks-up the column ID from the title. An unknown title yields the default pair, and
    /// a None key, like any ID without a case, renders empty text.
    /// </summary>
    private Func<Connection, string> GetCellData(string columnTitle)
    {
        KeyValuePair<ConnectionTreeViewColumnID, string> data = ColumnTitleDictionary.FirstOrDefault(pair => pair.Value == columnTitle);
        if (data.Key == ConnectionTreeViewColumnID.None)
        {
            return _ => string.Empty;
        }

        // For groups whose GroupMain differs from the formatted group name, the Name column shows
        // only FileManager.GetFileName of that formatted name. Otherwise ShowNameWithParent
        // chooses between the parent-qualified name and the formatted name. AlternateHosts
        // replaces CRLF before lone CR, so "a\r\nb\rc" becomes "a\nb\nc" and then "a, b, c"; doing
        // CR first would turn CRLF into two separators. IsAvailable stays empty while availability
        // checks are off.
        return data.Key switch
        {
            ConnectionTreeViewColumnID.Name => (connection) => connection.ConnectionType == ConnectionType.Group && connection.GroupMain != connection.GetGroupNameFormatted(Engine)
                ? FileManager.GetFileName(connection.GetGroupNameFormatted(Engine))
                : ShowNameWithParent
                    ? connection.GetNameWithParent(Engine)
                    : connection.GetNameFormatted(Engine),
            ConnectionTreeViewColumnID.Host => connection => connection.Host,
            ConnectionTreeViewColumnID.AlternateHosts => connection => connection.AlternateHosts.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", ", "),
            ConnectionTreeViewColumnID.URL => connection => connection.HostUrl,
            ConnectionTreeViewColumnID.Username => connection => ConnectionTypeManager.GetHostUserName(Engine, connection, false),
            ConnectionTreeViewColumnID.Description => connection => connection.GetDescriptionColumnValue(Engine),
            ConnectionTreeViewColumnID.Status => GetStatusColumValue,
            ConnectionTreeViewColumnID.Expiration => connection => FormatManager.FormatDate(connection.MetaInformation.Expiration, false),
            ConnectionTreeViewColumnID.ConnectionType => connection => connection.ConnectionTypeName,
            ConnectionTreeViewColumnID.StatusMessage => connection => connection.StatusMessage,
            ConnectionTreeViewColumnID.SpecificSettings => connection => connection.OverrideModeLabel,
            ConnectionTreeViewColumnID.Serial => connection => connection.MetaInformation.SerialNumber,
            ConnectionTreeViewColumnID.CustomField1 => connection => connection.GetCustomField1ValueLabel(Engine),
            ConnectionTreeViewColumnID.CustomField2 => connection => connection.GetCustomField2ValueLabel(Engine),
            ConnectionTreeViewColumnID.CustomField3 => connection => connection.GetCustomField3ValueLabel(Engine),
            ConnectionTreeViewColumnID.CustomField4 => connection => connection.GetCustomField4ValueLabel(Engine),
            ConnectionTreeViewColumnID.CustomField5 => connection => connection.GetCustomField5ValueLabel(Engine),
            ConnectionTreeViewColumnID.Parameter => connection => connection.Parameter,
            ConnectionTreeViewColumnID.TaskCount => connection => connection.TodoOpenCountLabel,
            ConnectionTreeViewColumnID.AttachmentCount => connection => connection.AttachmentCountLabel,
            ConnectionTreeViewColumnID.OS => connection => connection.OSLabel,
            ConnectionTreeViewColumnID.IsVirtualMachine => connection => connection.IsVirtualMachineLabel,
            ConnectionTreeViewColumnID.IPAddress => connection => connection.IPAddressLabel,
            ConnectionTreeViewColumnID.LastInventoryLoad => connection => FormatManager.FormatDate(connection.MetaInformation.LastLoadFromInventoryDate, false),
            ConnectionTreeViewColumnID.DynamicCredential => connection => connection.CredentialDynamicDescription,
            ConnectionTreeViewColumnID.Permission => connection => connection.GetPermissionLabel(),
            ConnectionTreeViewColumnID.MAC => connection => connection.MetaInformation.MAC,
            ConnectionTreeViewColumnID.Manufacturer => connection => connection.MetaInformation.Manufacturer,
            ConnectionTreeViewColumnID.ModelInformation => connection => connection.MetaInformation.ModelInformation,
            ConnectionTreeViewColumnID.CustomerNumber => connection => connection.MetaInformation.CustomerNumber,
            ConnectionTreeViewColumnID.Company => connection => connection.MetaInformation.Company,
            ConnectionTreeViewColumnID.Site => connection => connection.MetaInformation.Site,
            ConnectionTreeViewColumnID.Rack => connection => connection.MetaInformation.Rack,
            ConnectionTreeViewColumnID.Version => connection => connection.MetaInformation.Version,
            ConnectionTreeViewColumnID.ServerFeatureRoles => connection => connection.ServerFeatureRoleLabel,
            ConnectionTreeViewColumnID.CreationDateTime => connection => FormatManager.FormatDateTime(connection.CreationDateTime),
            ConnectionTreeViewColumnID.UpdateDateTime => connection => FormatManager.FormatDateTime(connection.UpdateDateTime),
            ConnectionTreeViewColumnID.Repository => connection => connection.IsPrivate ? UIResources.lblPrivateVault : RepositoryManager.GetRepositoryName(Engine),
            ConnectionTreeViewColumnID.HandbookCount => connection => connection.HandbookCountLabel,
            ConnectionTreeViewColumnID.Domain => connection => ConnectionTypeManager.GetHostDomain(Engine, connection, false),
            ConnectionTreeViewColumnID.Tag => connection => connection.MetaInformation.Keywords,
            ConnectionTreeViewColumnID.Details => connection => connection.Details,
            ConnectionTreeViewColumnID.IsAvailable => connection => !CheckForServerAvailability ? string.Empty : ToConnectionIsAvailableString(GetIsOnlineResult(connection)),
            _ => _ => string.Empty,
        };
    }

    /// <summary>
    /// Mirrors the global PingManager setting, so every tree view shares one on/off state.
    /// </summary>
    public bool CheckForServerAvailability => PingManager.CheckForServerAvailability;

    /// <summary>
    /// A node tagged with a Connection is used directly, and otherwise its tag is looked up as a
    /// group name. Nodes that resolve to nothing are dropped.
    /// </summary>
    public Connection[] CheckedConnections()
    {
        return GetAllCheckedNodes().Select(t => t.Tag as Connection ?? Engine.FindConnectionGroup(t.Tag as string, true)).Where(t => t != null).ToArray();
    }

    /// <summary>
    /// Visits every row the view's Model exposes. A Selected value that is missing or not a bool
    /// counts as unchecked, and returning false keeps the walk going.
    /// </summary>
    private List<TreeListNode> GetAllCheckedNodes()
    {
        List<TreeListNode> checkedNodes = new List<TreeListNode>();
        Model.Foreach((model, _, iter) =>
        {
            if ((model.GetValue(iter, (int)ConnectionTreeViewColumnID.Selected) as bool?) ?? false)
            {
                checkedNodes.Add(new TreeListNode(model, iter, 1, 2));
            }
            return false;
        });

        return checkedNodes;
    }

    /// <summary>
    /// Returns Undefined without querying PingManager when availability checks are disabled.
    /// </summary>
    public ConnectionIsAvailable GetIsOnlineResult(Connection connection)
    {
        if (!CheckForServerAvailability)
        {
            return ConnectionIsAvailable.Undefined;
        }

        return PingManager.GetIsOnlineResult(Engine, connection);
    }

    public void ApplyFilter(string filterText)
    {
        // The current selection is captured before any Visible flag changes, so it can be
        // reapplied afterwards.
        TreeStore newConnectionStore = ConnectionStore;
        Connection firstConnectionFound = null;
        Connection[] selectedConnections = CurrentSelection;
        List<Connection> visibleConnections = [];
        List<Connection> visibleSubConnections = [];
        // Detached so that the many writes below do not fire the handler. It is reattached before
        // the selection is restored, so the restore does notify.
        Selection.Changed -= OnTreeSelectionChanged;

        // With no filter text, a row is shown when Include(connection, false) accepts it or it is
        // a sub-connection. Root rows are always kept visible but are not counted as matches.
        if (string.IsNullOrEmpty(filterText))
        {
            newConnectionStore?.Foreach((model, path, iter) =>
            {
                Connection connection = null;
                bool isRoot = false;
                bool shouldShow = false;
                switch (model.GetValue(iter, TreeSchema.Tag))
                {
                    case Connection value:
                        connection = value;
                        break;
                    case StringTag tag:
                        connection = FindConnectionGroup(tag.Value, false);
                        break;
                    case IntTag:
                        isRoot = true;
                        break;
                }

                shouldShow = Include(connection, false) || connection is { IsSubConnection: true };
                model.SetValue(iter, (int)ConnectionTreeViewColumnID.Visible, shouldShow || isRoot);
                if (shouldShow)
                {
                    visibleConnections.Add(connection);
                }

                return false;
            });
        }
        else
        {
            newConnectionStore?.Foreach((model, path, iter) =>
            {
                Connection connection = null;
                bool isRoot = false;
                bool shouldShow = false;
                switch (model.GetValue(iter, TreeSchema.Tag))
                {
                    case Connection value:
                        connection = value;
                        break;
                    case StringTag tag:
                        connection = FindConnectionGroup(tag.Value, false);
                        break;
                    case IntTag:
                        isRoot = true;
                        break;
                }


                if (connection != null)
                {
                    // A sub-connection appears only if a matching parent already added it to
                    // visibleSubConnections. This relies on that parent being visited earlier in
                    // the store's depth-first walk.
                    if (connection.IsSubConnection)
                    {
                        shouldShow = visibleSubConnections.Contains(connection);

                    }
                    else
                    {
                        // Include receives true only when sub-connections are included in the
                        // filter and the "only" option is off.
                        shouldShow = Include(connection, (OptionManager.Options.IncludeSubConnectionsInFilter && !OptionManager.Options.IncludeSubConnectionsOnlyInFilter));
                        if (shouldShow)
                        {
                            foreach (Connection subConnection in GetSubConnections(connection, Engine))
                            {
                                // IncludeSubConnectionsInFilter adds every sub-connection of a
                                // matching parent. Otherwise, with
                                // IncludeSubConnectionsOnlyInFilter, a sub-connection is added
                                // only if it matches the filter itself.
                                if (OptionManager.Options.IncludeSubConnectionsInFilter)
                                {
                                    visibleSubConnections.Add(subConnection);
                                }
                                else if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter && Include(subConnection, false))
                                {
                                    visibleSubConnections.Add(subConnection);
                                }
                            }
                        }
                    }
                }

                model.SetValue(iter, (int)ConnectionTreeViewColumnID.Visible, shouldShow || isRoot);
                if (shouldShow)
                {
                    // Records the first match in walk order as the fallback selection target.
                    firstConnectionFound ??= connection;
                    visibleConnections.Add(connection);

                    // Marks every ancestor visible so a match inside a group is not hidden by its
                    // parent. Only the lambda's local iter is replaced, not Foreach's own
                    // position.
                    while (model.IterParent(out TreeIter parentIter, iter))
                    {
                        model.SetValue(parentIter, (int)ConnectionTreeViewColumnID.Visible, true);
                        iter = parentIter;
                    }
                }

                return false;
            });
        }

        Selection.Changed += OnTreeSelectionChanged;

        // The root is always forced visible, and its label is refreshed to reflect the filter.
        ConnectionStore.SetValue(Root, (int)ConnectionTreeViewColumnID.Visible, true);
        //Update Tree Title
        ConnectionStore.SetValue(Root, (int)ConnectionTreeViewColumnID.Name, GetRootText());
        (Model as TreeModelFilter)?.Refilter();

        // A filtered tree is fully expanded so matches are on screen; otherwise only the root is
        // expanded.
        if (IsFiltered)
        {
            ExpandAll();
        }
        else
        {
            ExpandRoot(false);
        }

        List<Connection> selection = [];
        bool hasSelection = false;
        // Keeps only previously selected connections that are still visible after filtering.
        foreach (Connection connection in selectedConnections)
        {
            if (visibleConnections.Contains(connection))
            {
                selection.Add(connection);
            }
        }

        if (!selection.IsEmpty())
        {
            SelectConnections(selection.ToArray(), true);
            hasSelection = true;
        }

        // If nothing ended up selected, the fallback is the first visible item when nothing
        // matched, then the first match, and otherwise expanding the root.
        if (Selection.CountSelectedRows() < 1)
        {
            if (visibleConnections.IsEmpty())
            {
                Selection.SelectPath(ConnectionModelFilter.GetPath(FirstVisibleItem));
            }
            else if (firstConnectionFound != null)
            {
                SelectConnection(firstConnectionFound);
            }
            else
            {
                ExpandRoot(true);
            }
            hasSelection = true;
        }

        // Reached when no reselection happened but rows are still selected. The handler is raised
        // by hand because any change made while it was detached went unreported.
        if (!hasSelection)
        {
            OnTreeSelectionChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Forwards the refresh to the main form when it implements IConnectionSource, and otherwise
    /// does nothing.
    /// </summary>
    public void BeginRefreshView(bool checkOnline)
    {
        if (UIManager.FrmMain is IConnectionSource connectionSource)
        {
            connectionSource.BeginRefreshView(checkOnline);
        }
    }
}
