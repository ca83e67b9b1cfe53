/*
 * Builds and fills the columns of the connection tree and filters its rows by text.
 * InitializeTreeViewColumns rebuilds the columns from a saved layout, and GetCellData gives each
 * text column a function that turns a row's Connection into display text; TreeCellDataFunc wraps
 * that function for GTK. The store's columns are shared by index: 0 is the icon, 1 the row text, 2
 * the tag (Connection, StringTag or IntTag), 3 the visibility flag, 5 the foreground colour, 6 and
 * 7 the checkbox's activatable and checked state. OnToggleSelected and GetAllCheckedNodes read and
 * toggle column 7. ApplyFilter writes column 3 for every row, refilters, and then restores a
 * selection.
 */
using Client.Views.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Pango;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.Controls
{
    /// <summary>
    /// Custom tree view.
    /// </summary>
    public partial class ConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource
    {
        /// <summary>
        /// Initializes the tree view columns.
        /// </summary>
        /// <param name="listViewInfo">List view info</param>
        /// <param name="showSelectCheckbox">Display check box in the tree or not</param>
        private void InitializeTreeViewColumns(GridColumnInfo[] listViewInfo, bool showSelectCheckbox)
        {
            try
            {
                if (!Columns.IsEmpty())
                {
                    // Columns are removed from the last index down, so removing one never shifts
                    // the index of a column still waiting to be removed.
                    for (int i = (int)this.NColumns - 1; i >= 0; i--)
                    {
                        this.RemoveColumn(Columns[i]);
                    }
                }

                // Returning here still runs the finally block, so even the single Name column gets
                // the icon and checkbox renderers added below.
                if (!OptionManager.Options.ShowHeaderTreeView || !isNavigationTreeMode)
                {
                    this.InitializeNameColumn();
                    return;
                }

                // With no saved layout the tree shows only the Name column.
                if (listViewInfo.IsNullOrEmpty())
                {
                    this.InitializeNameColumn();
                    return;
                }

                // Only entries marked Visible become columns, and they are added in the saved
                // order, so the Name column can end up anywhere in the layout.
                foreach (var info in listViewInfo.Where(info => info.Visible))
                {
                    // Skip the technical Name column which was not captured when "show headers" was implemented
                    if (info.Name.Equals(ColumnNameDictionary[ConnectionTreeViewColumnID.Name], StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A saved Name entry gets the regular Name column at this position instead
                        // of a generic text column built from the saved data.
                        this.InitializeNameColumn();
                        continue;
                    }

                    // SingleParagraphMode keeps each cell's text on one line even when the value
                    // holds line breaks.
                    CellRendererText newTextField = new CellRendererText { SingleParagraphMode = true };

                    // Fixed sizing uses the saved width as is; a user can resize the column, but
                    // never below 25 pixels.
                    TreeViewColumn newColumn = new TreeViewColumn()
                    {
                        Title = ColumnNameToColumnTitle(info.Name),
                        Resizable = true,
                        Sizing = TreeViewColumnSizing.Fixed,
                        FixedWidth = info.Width,
                        Clickable = true,
                        Reorderable = true,
                        MinWidth = 25
                    };

                    newColumn.PackStart(newTextField, false);
                    // The data function is chosen from the title just set, so GetCellData has to
                    // map that title back to a column ID through ColumnTitleDictionary.
                    newColumn.SetCellDataFunc(newTextField, this.TreeCellDataFunc(GetCellData(newColumn.Title)));

                    this.AppendColumn(newColumn);
                }
            }
            finally
            {
                if (isNavigationTreeMode)
                {
                    // Each Button among the tree's children gets the header release handler, so
                    // clicks on the column headers are handled when the tree is in navigation
                    // mode.
                    this.AllChildren.OfType<Button>().ForEach(button => { button.ButtonReleaseEvent += this.OnButtonReleasedHeader; });
                    // The first text renderer of every column takes its colour from store column
                    // 5, so each row can have its own text colour.
                    Columns.ForEach(column => { column.AddAttribute(column.Cells.OfType<CellRendererText>().FirstOrDefault(), "foreground-rgba", 5); });
                }

                if (!Columns.IsNullOrEmpty())
                {
                    var selectRenderPixbuf = new CellRendererPixbuf() { Mode = CellRendererMode.Inert };
                    // The icon and checkbox are packed into whichever column comes first, whether
                    // that is Name or another saved column.
                    this.CurrentImageColumn = Columns[0];
                    this.CurrentImageColumn.PackStart(selectRenderPixbuf, false);
                    this.CurrentImageColumn.SetAttributes(selectRenderPixbuf, new object[] { "pixbuf", 0 });
                    // Moving the icon renderer to position 0 places it before the column's text
                    // renderer.
                    this.CurrentImageColumn.Reorder(selectRenderPixbuf, 0);

                    if (showSelectCheckbox)
                    {
                        var selectRenderToggle = new CellRendererToggle() { Mode = CellRendererMode.Activatable };
                        selectRenderToggle.Toggled += this.OnToggleSelected;
                        this.CurrentImageColumn.PackStart(selectRenderToggle, false);
                        // The toggle reads whether it can be clicked from store column 6 and its
                        // checked state from column 7, the same column that GetAllCheckedNodes
                        // scans.
                        this.CurrentImageColumn.SetAttributes(selectRenderToggle, new object[] { "activatable", 6, "active", 7 });
                        // Moving the toggle to position 0 after the icon gives the order checkbox,
                        // icon, text.
                        this.CurrentImageColumn.Reorder(selectRenderToggle, 0);
                    }

                    // A resize is queued so the column width takes the newly packed renderers into
                    // account.
                    this.CurrentImageColumn.QueueResize();
                }
            }
        }

        private void OnToggleSelected(object o, ToggledArgs args)
        {
            // The toggle reports its path in the coordinates of the filtered model the view shows,
            // not in the coordinates of the underlying store.
            var path = new TreePath(args.Path);
            if (!ConnectionModelFilter.GetIter(out var selectedCheckIter, path))
            {
                // If the path no longer matches a row in the filter, the click is ignored.
                return;
            }
            
            // The filter iterator is converted to an iterator on the child store, which is what
            // the check helpers work on.
            selectedCheckIter = ConnectionModelFilter.ConvertIterToChildIter(selectedCheckIter);

            if (IsNodeChecked(selectedCheckIter))
            {
                UncheckNode(selectedCheckIter);
            }
            else
            {
                CheckNode(selectedCheckIter);
            }
        }

        private TreeCellDataFunc TreeCellDataFunc(Func<Connection, string> action)
        {
            // Connection cellData
            return (treeColumn, cell, model, iter) =>
            {
                // Cells of hidden columns are skipped, so their text functions never run.
                if (!treeColumn.Visible)
                {
                    return;
                }

                // Column 2 holds either a Connection or a StringTag whose value names a group,
                // which is resolved with FindConnectionGroup. Any other tag, such as an IntTag,
                // leaves connection null.
                var connection = model.GetValue(iter, 2) is Connection connectionValue
                    ? connectionValue
                    : model.GetValue(iter, 2) is StringTag value ?
                        this.FindConnectionGroup(value.Value, ongoing: false)
                        : null;

                if (cell is CellRendererText cellText)
                {
                    // Rows without a resolved connection show empty text. If no text function was
                    // given, Text is set to null.
                    cellText.Text = connection == null ? string.Empty : action?.Invoke(connection);
                }
            };
        }

        private Func<Connection, string> GetCellData(string columnTitle)
        {
            // The ID is looked up by matching the column's translated title, so two IDs with the
            // same title would resolve to whichever comes first in the dictionary.
            var pair = ColumnTitleDictionary.FirstOrDefault(pair => pair.Value == columnTitle);
            // Text for columns with no known ID, or with IDs the switch does not handle, is always
            // an empty string.
            if (pair.Key == ConnectionTreeViewColumnID.None) return _ => string.Empty;

            // Used for dynamic cell display
            switch (pair.Key)
            {
                case ConnectionTreeViewColumnID.Name:
                    return (connection) =>
                    {
                        // A DataSource whose main group differs from its formatted group name
                        // shows only the file name of that formatted group name.
                        if (connection.ConnectionType == ConnectionType.DataSource && connection.GroupMain != connection.GetGroupNameFormatted())
                        {
                            return FileManager.GetFileName(connection.GetGroupNameFormatted());
                        }

                        // Otherwise ShowNameWithParent decides between the name with its parent
                        // and the plain formatted name.
                        return ShowNameWithParent ? connection.GetNameWithParent() : connection.GetNameFormatted();
                    };
                case ConnectionTreeViewColumnID.Host:
                    return (connection) => connection.Host;
                case ConnectionTreeViewColumnID.AlternateHosts:
                    // Every line break becomes a comma-separated list: "a\r\nb\rc" is first turned
                    // into "a\nb\nc" and then into "a, b, c". CRLF is replaced first so that it
                    // yields one separator, not two.
                    return (connection) => connection.AlternateHosts.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", ", ");
                case ConnectionTreeViewColumnID.URL:
                    return (connection) => connection.HostUrl;
                case ConnectionTreeViewColumnID.Username:
                    return (connection) => ConnectionTypeManager.GetHostUserName(connection);
                case ConnectionTreeViewColumnID.Description:
                    return (connection) => connection.GetDescriptionColumnValue();
                case ConnectionTreeViewColumnID.Status:
                    return this.GetStatusColumValue;
                case ConnectionTreeViewColumnID.Expiration:
                    return (connection) => FormatManager.FormatDate(connection.MetaInformation.Expiration);
                case ConnectionTreeViewColumnID.ConnectionType:
                    return (connection) => connection.ConnectionTypeName;
                case ConnectionTreeViewColumnID.StatusMessage:
                    return (connection) => connection.StatusMessage;
                case ConnectionTreeViewColumnID.SpecificSettings:
                    return (connection) => connection.OverrideModeLabel;
                case ConnectionTreeViewColumnID.Serial:
                    return (connection) => connection.MetaInformation.SerialNumber;
                case ConnectionTreeViewColumnID.CustomField1:
                    return (connection) => connection.GetCustomField1ValueLabel();
                case ConnectionTreeViewColumnID.CustomField2:
                    return (connection) => connection.GetCustomField2ValueLabel();
                case ConnectionTreeViewColumnID.CustomField3:
                    return (connection) => connection.GetCustomField3ValueLabel();
                case ConnectionTreeViewColumnID.CustomField4:
                    return (connection) => connection.GetCustomField4ValueLabel();
                case ConnectionTreeViewColumnID.CustomField5:
                    return (connection) => connection.GetCustomField5ValueLabel();
                case ConnectionTreeViewColumnID.Parameter:
                    return (connection) => connection.Parameter;
                case ConnectionTreeViewColumnID.TaskCount:
                    return (connection) => connection.TodoOpenCountLabel;
                case ConnectionTreeViewColumnID.AttachmentCount:
                    return (connection) => connection.AttachmentCountLabel;
                case ConnectionTreeViewColumnID.OS:
                    return (connection) => connection.OSLabel;
                case ConnectionTreeViewColumnID.IsVirtualMachine:
                    return (connection) => connection.IsVirtualMachineLabel;
                case ConnectionTreeViewColumnID.IPAddress:
                    return (connection) => connection.IPAddressLabel;
                case ConnectionTreeViewColumnID.LastInventoryLoad:
                    return (connection) => FormatManager.FormatDate(connection.MetaInformation.LastLoadFromInventoryDate);
                case ConnectionTreeViewColumnID.DynamicCredential:
                    return (connection) => connection.CredentialDynamicDescription;
                case ConnectionTreeViewColumnID.Permission:
                    return (connection) => connection.GetPermissionLabel();
                case ConnectionTreeViewColumnID.MAC:
                    return (connection) => connection.MetaInformation.MAC;
                case ConnectionTreeViewColumnID.Manufacturer:
                    return (connection) => connection.MetaInformation.Manufacturer;
                case ConnectionTreeViewColumnID.ModelInformation:
                    return (connection) => connection.MetaInformation.ModelInformation;
                case ConnectionTreeViewColumnID.CustomerNumber:
                    return (connection) => connection.MetaInformation.CustomerNumber;
                case ConnectionTreeViewColumnID.Company:
                    return (connection) => connection.MetaInformation.Company;
                case ConnectionTreeViewColumnID.Site:
                    return (connection) => connection.MetaInformation.Site;
                case ConnectionTreeViewColumnID.Rack:
                    return (connection) => connection.MetaInformation.Rack;
                case ConnectionTreeViewColumnID.Version:
                    return (connection) => connection.MetaInformation.Version;
                case ConnectionTreeViewColumnID.ServerFeatureRoles:
                    return (connection) => connection.ServerFeatureRoleLabel;
                case ConnectionTreeViewColumnID.CreationDateTime:
                    return (connection) => FormatManager.FormatDateTime(connection.CreationDateTime);
                case ConnectionTreeViewColumnID.UpdateDateTime:
                    return (connection) => FormatManager.FormatDateTime(connection.UpdateDateTime);
                case ConnectionTreeViewColumnID.Repository:
                    // Connections in the private vault show the private-vault label instead of
                    // looking up the name of a repository by ID.
                    return (connection) => connection.IsPrivate ? UIResources.lblPrivateVault : RepositoryManager.GetRepositoryName(connection.RepositoryID);
                case ConnectionTreeViewColumnID.HandbookCount:
                    return (connection) => connection.HandbookCountLabel;
                case ConnectionTreeViewColumnID.Domain:
                    return (connection) => ConnectionTypeManager.GetHostDomain(connection);
                case ConnectionTreeViewColumnID.Tag:
                    return (connection) => connection.MetaInformation.Keywords;
                case ConnectionTreeViewColumnID.Details:
                    return (connection) => connection.Details;
                case ConnectionTreeViewColumnID.IsAvailable:
                    // While availability checking is off this column stays empty, instead of
                    // showing a "not checked" text for every row.
                    return (connection) => CheckForServerAvailability ? ToConnectionIsAvailableString(this.GetIsOnlineResult(connection)) : string.Empty;
                default:
                    return _ => string.Empty;
            }
        }

        /// <summary>
        /// The setting is read from PingManager on every access, so a change takes effect at the
        /// next cell render or filter pass.
        /// </summary>
        public bool CheckForServerAvailability => PingManager.CheckForServerAvailability;

        /// <summary>
        /// All currently checked connections recursively
        /// </summary>
        /// <returns></returns>
        public Connection[] CheckedConnections()
        {
            // Each checked node resolves either to its Connection tag or to a group found by its
            // string tag; nodes that resolve to neither are dropped.
            return this.GetAllCheckedNodes()
                .Select(t => t.Tag as Connection ?? Engine.FindConnectionGroup(t.Tag as string, ongoing: true))
                .Where(t => t != null)
                .ToArray();
        }

        /// <summary>
        /// All currently checked nodes recursively
        /// </summary>
        /// <returns></returns>
        private List<TreeListNode> GetAllCheckedNodes()
        {
            var checkedNodes = new List<TreeListNode>();
            // The walk covers the model the view is bound to, reading the checkbox state from
            // column 7.
            this.Model.Foreach((model, _, iter) =>
            {
                // Get the useful checked values
                if (model.GetValue(iter, 7) as bool? == true)
                {
                    // The node is built with column 1 as the tree connection column and column 2
                    // as the string tag column, matching the store layout that the cell functions
                    // use.
                    checkedNodes.Add(new TreeListNode(model, iter, treeConnectionColumn: 1, stringTagColumn: 2));
                }

                // Returning false tells Foreach to continue, so every row is visited.
                return false;
            });

            return checkedNodes;
        }

        /// <summary>
        /// Get the cached state if preference, otherwise it will be defaulted as not available
        /// Preference can be "Force Enabled", "Force Disable" or "Auto"
        /// </summary>
        /// <returns>Is it online or offline?</returns>
        public ConnectionIsAvailable GetIsOnlineResult(Connection connection)
        {
            // When checking is turned off, NotChecked is returned without asking PingManager, so
            // no cached or new state is consulted.
            if (!CheckForServerAvailability)
            {
                return ConnectionIsAvailable.NotChecked;
            }

            return PingManager.GetIsOnlineResult(connection);
        }

        /// <summary>
        /// Applies the text filter to the connection tree.
        /// </summary>
        /// <param name="filterText">Text to filter on.</param>
        public void ApplyFilter(string filterText)
        {
            TreeStore store = ConnectionStore;

            Connection firstConnectionFound = null;
            // The current selection is saved first, so it can be restored after the filter has
            // changed which rows are visible.
            Connection[] selection = this.CurrentSelection;

            List<Connection> visibleConnections = new List<Connection>();
            List<Connection> visibleSubConnections = new List<Connection>();

            // The selection handler is detached while visibility changes, so rows hidden during
            // the pass do not fire selection events one by one. It is attached again before the
            // selection is restored.
            base.Selection.Changed -= this.OnTreeSelectionChanged;
            if (string.IsNullOrEmpty(filterText))
            {
                // With no filter text, a row's visibility depends only on Include and is not
                // passed from children to parents.
                store?.Foreach((model, path, iter) =>
                {
                    Connection connection = null;
                    bool isSessionConnection = false;

                    var curValue = model.GetValue(iter, 2);
                    if (curValue is Connection curValueAsConn)
                    {
                        connection = curValueAsConn;
                    }
                    else
                    {
                        if (curValue is StringTag curValueAsStringTag)
                        {
                            connection = this.FindConnectionGroup(curValueAsStringTag.Value, ongoing: false);
                        }
                        else if (model.GetValue(iter, 2) is IntTag)
                        {
                            // Session rows carry an IntTag and are kept visible, but they are
                            // never added to the list of visible connections.
                            isSessionConnection = true;
                        }
                    }

                    // Sub-connections always stay visible when no text filter is set.
                    bool visible = this.Include(connection) || (connection != null && connection.IsSubConnection);
                    model.SetValue(iter, 3, visible || isSessionConnection);
                    if (visible)
                    {
                        visibleConnections.Add(connection);
                    }

                    return false;
                });
            }
            else
            {
                // With filter text, rows are visited in depth-first order with each parent before
                // its children. This order is needed both for the sub-connection list and for
                // marking parents visible.
                store?.Foreach((model, path, iter) =>
                {
                    Connection connection = null;
                    bool isSessionConnection = false;

                    var curValue = model.GetValue(iter, 2);
                    if (curValue is Connection curValueAsConn)
                    {
                        connection = curValueAsConn;
                    }
                    else
                    {
                        if (curValue is StringTag curValueAsStringTag)
                        {
                            connection = this.FindConnectionGroup(curValueAsStringTag.Value, ongoing: false);
                        }
                        else if (model.GetValue(iter, 2) is IntTag)
                        {
                            isSessionConnection = true;
                        }
                    }
                    bool nodeVisible = false;
                    if (connection != null)
                    {
                        // Part of subconnection which passed through the filter
                        if (connection.IsSubConnection)
                        {
                            // A sub-connection is shown only if an earlier visited row that passed
                            // the filter added it to visibleSubConnections; reaching it first
                            // would hide it.
                            nodeVisible = visibleSubConnections.Contains(connection);
                        }
                        else
                        {
                            // The second argument is true only when sub-connections are included
                            // in the filter and the "only sub-connections" option is off.
                            nodeVisible = this.Include(connection, OptionManager.Options.IncludeSubConnectionsInFilter && !OptionManager.Options.IncludeSubConnectionsOnlyInFilter);

                            // Only add subconnections if they were requested, and it passed through the filter
                            if (nodeVisible)
                            {
                                var subConnection = this.GetSubConnections(connection, this.Engine);

                                foreach (var sub in subConnection)
                                {
                                    // With IncludeSubConnectionsInFilter every sub-connection of a
                                    // matching connection is shown. With only the "only" option
                                    // set, a sub-connection is shown only if it matches the filter
                                    // itself.
                                    if (OptionManager.Options.IncludeSubConnectionsInFilter)
                                    {
                                        visibleSubConnections.Add(sub);
                                    }
                                    else if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter && this.Include(sub))
                                    {
                                        visibleSubConnections.Add(sub);
                                    }
                                }
                            }
                        }
                    }

                    // A row that does not match is hidden here, even if a parent was made visible
                    // earlier; a later matching child can make this row visible again in the loop
                    // below.
                    model.SetValue(iter, 3, nodeVisible || isSessionConnection);

                    if (nodeVisible)
                    {
                        // The first match in tree order is kept as a fallback selection when none
                        // of the previous selection stays visible.
                        if (firstConnectionFound == null)
                        {
                            firstConnectionFound = connection;
                        }

                        visibleConnections.Add(connection);

                        // Every ancestor of a match is marked visible so the match can be reached
                        // in the tree. Reassigning iter only changes this local copy and does not
                        // affect where Foreach continues.
                        while (model.IterParent(out var parentiter, iter))
                        {
                            model.SetValue(parentiter, 3, true);
                            iter = parentiter;
                        }
                    }

                    return false;
                });
            }

            base.Selection.Changed += this.OnTreeSelectionChanged;

            // The Sessions root is forced visible after the pass, whatever the filter set for it.
            this.ConnectionStore.SetValue(this.SessionsRoot, 3, true);

            // Update parent tree text, as it is modifying the visibility of nodes
            this.ConnectionStore.SetValue(this.SessionsRoot, 1, this.GetRootText());

            (this.Model as Gtk.TreeModelFilter)?.Refilter();

            // A filtered tree is fully expanded to show every match; otherwise the root is passed
            // to ExpandRoot with expand false.
            if (this.IsFiltered)
            {
                this.ExpandAll();
            }
            else
            {
                this.ExpandRoot(expand: false);
            }

            // First, keep the previously selected connections, which are "visible"
            bool reselected = false;
            var newSelection = new List<Connection>();
            foreach (var connection in selection)
            {
                // Previously selected connections that are still visible are selected again.
                if (visibleConnections.Contains(connection))
                {
                    newSelection.Add(connection);
                }
            }

            if (!newSelection.IsEmpty())
            {
                this.SelectConnections(newSelection.ToArray(), true);
                reselected = true;
            }

            // If still nothing visible selected, try to select first visible
            if (base.Selection.CountSelectedRows() < 1)
            {
                // If nothing matched, the first visible item is selected by its path in the
                // filtered model.
                if (visibleConnections.IsEmpty())
                {
                    base.Selection.SelectPath(this.ConnectionModelFilter.GetPath(this.FirstVisibleItem));

                }
                else if (firstConnectionFound != null)
                {
                    // firstConnectionFound is set only in the text-filter pass. With an empty
                    // filter and nothing reselected, control therefore goes to the else branch
                    // below.
                    this.SelectConnection(firstConnectionFound);
                }
                else
                {
                    // no connections found with SelectConnection, try to select "Sessions" root iter
                    this.ExpandRoot(expand: true);
                }

                // Any of these three branches counts as reselecting, so the manual handler call
                // below is skipped.
                reselected = true;
            }


            // If still nothing selected because filter gave no result, at last call selection change to refresh other UI parts
            if (!reselected)
            {
                // When no selection was made, the selection handler is called directly so other
                // parts of the UI still refresh after the filter.
                this.OnTreeSelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
