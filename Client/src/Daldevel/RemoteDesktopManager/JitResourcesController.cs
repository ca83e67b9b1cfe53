/*
 * Wraps two AppKit tables, one listing PAM just-in-time groups and one listing privilege sets.
 * Each table sits behind a controller object that owns the table, its scroll view and the array
 * behind the rows. Each controller creates a data source and a delegate that keep their own
 * reference to that array; they supply the row count and a read-only text cell for each column.
 * Callers place the view returned by GetView, read the selected item by row index, and load new
 * data through UpdateData. UpdateData rebuilds both helpers, because they would otherwise keep
 * pointing at the old array.
 */
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Common;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

// JIT Groups DataSource and Delegate
public class JitGroupsTableViewController : NSObject
{
    /// <summary>
    /// Column identifiers that GetViewForItem matches to choose the text for each cell.
    /// </summary>
    private const string DETAIL_COLUMN = "Detail";
    private const string DISPLAY_NAME_COLUMN = "DisplayName";
    private const string NAME_COLUMN = "Name";
    private readonly NSScrollView scrollView;
    private readonly NSTableView tableView;
    /// <summary>
    /// GetSelectedGroup uses a row index into this array, so it must be the same array the current
    /// data source counts.
    /// </summary>
    private PamJitGroup[] groups;

    public JitGroupsTableViewController(PamJitGroup[] groups)
    {
        this.groups = groups;

        tableView = new NSTableView
        {
            AllowsMultipleSelection = true,
            AllowsEmptySelection = true,
            UsesAlternatingRowBackgroundColors = true,
            RowSizeStyle = NSTableViewRowSizeStyle.Default,
            HeaderView = null
        };

        var displayNameColumn = new NSTableColumn(DISPLAY_NAME_COLUMN)
        {
            Title = UIResources.lblDisplayName ?? string.Empty,
            Width = 150,
            MinWidth = 100
        };

        var nameColumn = new NSTableColumn(NAME_COLUMN)
        {
            Title = UIResources.lblName ?? string.Empty,
            Width = 150,
            MinWidth = 100
        };

        var detailColumn = new NSTableColumn(DETAIL_COLUMN)
        {
            Title = UIResources.lblDetail ?? string.Empty,
            Width = 200,
            MinWidth = 150
        };

        tableView.AddColumn(displayNameColumn);
        tableView.AddColumn(nameColumn);
        tableView.AddColumn(detailColumn);

        tableView.Delegate = new GroupsTableDelegate(this.groups);
        tableView.DataSource = new GroupsTableDataSource(this.groups);

        scrollView = new NSScrollView
        {
            HasVerticalScroller = true,
            HasHorizontalScroller = true,
            BorderType = NSBorderType.BezelBorder,
            DocumentView = tableView
        };
    }

    /// <summary>
    /// SelectedRow is -1 when nothing is selected, and the range check turns that into null.
    /// Multiple selection is allowed, but only the single row that SelectedRow reports is returned.
    /// </summary>
    public PamJitGroup? GetSelectedGroup()
    {
        var row = tableView.SelectedRow;
        if (row < 0 || row >= groups.Length)
            return null;
        return groups[(int)row];
    }

    public NSTableView GetTableView()
    {
        return tableView;
    }

    /// <summary>
    /// Sets the scroll view to a 500 by 300 frame on every call, replacing any size set earlier.
    /// </summary>
    public NSView GetView()
    {
        scrollView.Frame = new CoreGraphics.CGRect(0, 0, 500, 300);
        return scrollView;
    }

    /// <summary>
    /// Redraws from the current array only. It shows changes made inside that array but not a
    /// replacement array; UpdateData handles a replacement.
    /// </summary>
    public void RefreshData()
    {
        tableView.ReloadData();
    }

    /// <summary>
    /// The helpers hold the array they were built with, so both are recreated here before the
    /// reload.
    /// </summary>
    public void UpdateData(PamJitGroup[] groups)
    {
        this.groups = groups;
        tableView.Delegate = new GroupsTableDelegate(this.groups);
        tableView.DataSource = new GroupsTableDataSource(this.groups);
        tableView.ReloadData();
    }

    // Table View Data Source for Groups
    private class GroupsTableDataSource : NSTableViewDataSource
    {
        private readonly PamJitGroup[] groups;

        public GroupsTableDataSource(PamJitGroup[] groups)
        {
            this.groups = groups;
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return groups.Length;
        }
    }

    // Table View Delegate for Groups
    private class GroupsTableDelegate : NSTableViewDelegate
    {
        private readonly PamJitGroup[] groups;

        public GroupsTableDelegate(PamJitGroup[] groups)
        {
            this.groups = groups;
        }

        /// <summary>
        /// A row out of range gets an empty label. In the display name column both names are
        /// combined: DisplayName "Ops" with Name "ops-admins" gives "Ops (ops-admins)". When
        /// DisplayName is null or empty, only Name is shown. A column that matches no identifier
        /// leaves the label empty.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var textField = new NSTextField
            {
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };

            if (row < 0 || row >= groups.Length)
            {
                textField.StringValue = string.Empty;
                return textField;
            }

            var item = groups[(int)row];

            // The first else pairs with the inner test on DisplayName and the second else with the
            // outer column test, so the chain gives one branch per column.
            if (tableColumn.Identifier == DISPLAY_NAME_COLUMN)
                if (!string.IsNullOrEmpty(item.DisplayName))
                    textField.StringValue = $"{item.DisplayName} ({item.Name})";
                else
                    textField.StringValue = item.Name ?? string.Empty;
            else if (tableColumn.Identifier == NAME_COLUMN)
                textField.StringValue = item.Name ?? string.Empty;
            else if (tableColumn.Identifier == DETAIL_COLUMN) textField.StringValue = item.Detail ?? string.Empty;

            return textField;
        }
    }
}

// JIT Privilege Sets DataSource and Delegate
public class JitPrivilegeSetsTableViewController : NSObject
{
    private const string ACCOUNTS_COLUMN = "Accounts";
    private const string GROUPS_COLUMN = "Groups";
    private const string NAME_COLUMN = "PrivilegeSetName";
    private readonly NSScrollView scrollView;
    private readonly NSTableView tableView;
    private PamJitPrivilegeSet[] privilegeSets;

    public JitPrivilegeSetsTableViewController(PamJitPrivilegeSet[] privilegeSets)
    {
        this.privilegeSets = privilegeSets;

        // Autoresizing mask translation is off for both the table and the scroll view, so the
        // caller must position the view from GetView with Auto Layout constraints. Unlike the
        // groups table, this table keeps its header row.
        tableView = new NSTableView
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            AllowsMultipleSelection = true,
            AllowsEmptySelection = true,
            UsesAlternatingRowBackgroundColors = true,
            RowSizeStyle = NSTableViewRowSizeStyle.Default
        };

        var nameColumn = new NSTableColumn(NAME_COLUMN)
        {
            Title = UIResources.lblPrivilegeSetName ?? string.Empty,
            Width = 150,
            MinWidth = 100
        };

        var groupsColumn = new NSTableColumn(GROUPS_COLUMN)
        {
            Title = UIResources.lblGroups ?? string.Empty,
            Width = 200,
            MinWidth = 150
        };

        var accountsColumn = new NSTableColumn(ACCOUNTS_COLUMN)
        {
            Title = UIResources.lblAccounts ?? string.Empty,
            Width = 150,
            MinWidth = 100
        };

        tableView.AddColumn(nameColumn);
        tableView.AddColumn(groupsColumn);
        tableView.AddColumn(accountsColumn);

        tableView.Delegate = new PrivilegeSetsTableDelegate(this.privilegeSets);
        tableView.DataSource = new PrivilegeSetsTableDataSource(this.privilegeSets);

        scrollView = new NSScrollView
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            HasVerticalScroller = true,
            HasHorizontalScroller = true,
            BorderType = NSBorderType.BezelBorder,
            DocumentView = tableView
        };
    }

    /// <summary>
    /// Same lookup as GetSelectedGroup: null when no row is selected, otherwise the one row that
    /// SelectedRow reports.
    /// </summary>
    public PamJitPrivilegeSet? GetSelectedPrivilegeSet()
    {
        var row = tableView.SelectedRow;
        if (row < 0 || row >= privilegeSets.Length)
            return null;
        return privilegeSets[(int)row];
    }

    public NSTableView GetTableView()
    {
        return tableView;
    }

    public NSView GetView()
    {
        return scrollView;
    }

    public void RefreshData()
    {
        tableView.ReloadData();
    }

    /// <summary>
    /// Recreates the delegate and data source, because each keeps the array it was built with.
    /// </summary>
    public void UpdateData(PamJitPrivilegeSet[] privilegeSets)
    {
        this.privilegeSets = privilegeSets;
        tableView.Delegate = new PrivilegeSetsTableDelegate(this.privilegeSets);
        tableView.DataSource = new PrivilegeSetsTableDataSource(this.privilegeSets);
        tableView.ReloadData();
    }

    // Table View Data Source for Privilege Sets
    private class PrivilegeSetsTableDataSource : NSTableViewDataSource
    {
        private readonly PamJitPrivilegeSet[] privilegeSets;

        public PrivilegeSetsTableDataSource(PamJitPrivilegeSet[] privilegeSets)
        {
            this.privilegeSets = privilegeSets;
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return privilegeSets.Length;
        }
    }

    // Table View Delegate for Privilege Sets
    private class PrivilegeSetsTableDelegate : NSTableViewDelegate
    {
        private readonly PamJitPrivilegeSet[] privilegeSets;

        public PrivilegeSetsTableDelegate(PamJitPrivilegeSet[] privilegeSets)
        {
            this.privilegeSets = privilegeSets;
        }

        /// <summary>
        /// A row out of range gets an empty view. The group and account columns show counts taken
        /// from the id arrays, with a null array counted as zero. A count of 0 gives "0 groups", 1
        /// gives the singular "1 group" text, and 3 gives "3 groups" through the {0} format; the
        /// fallback strings apply only when the resource is null. Any other column, including the
        /// name column, shows PrivilegeSetName.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            if (row < 0 || row >= privilegeSets.Length)
                return new NSView();

            var item = privilegeSets[(int)row];
            var textField = new NSTextField
            {
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };

            if (tableColumn.Identifier == GROUPS_COLUMN)
            {
                var groupCount = item.GroupExternalIds?.Length ?? 0;
                textField.StringValue = groupCount == 1
                    ? UIResources.lblOneGroup ?? "1 group"
                    : string.Format(UIResources.lblXGroups ?? "{0} groups", groupCount);
            }
            else if (tableColumn.Identifier == ACCOUNTS_COLUMN)
            {
                var connectionCount = item.ConnectionIds?.Length ?? 0;
                textField.StringValue = connectionCount == 1
                    ? UIResources.lblOneAccount ?? "1 account"
                    : string.Format(UIResources.lblXAccounts ?? "{0} accounts", connectionCount);
            }
            else
            {
                textField.StringValue = item.PrivilegeSetName ?? string.Empty;
            }

            return textField;
        }
    }
}
