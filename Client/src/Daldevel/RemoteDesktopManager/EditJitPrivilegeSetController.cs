/*
 * Edits one PAM just-in-time privilege set in a dialog with three parts: a name field, a checklist
 * of the provider groups passed in, and a checklist of assigned accounts that the Select button
 * can add to from the PAM brokering tree. LoadView builds the views and then fills two private row
 * lists, groupItems and accountItems. The nested data sources and delegates read those lists by
 * row index to draw check boxes and names. Check box clicks write straight back into the row
 * items, and PrivilegeSet changes only when a caller invokes SaveChanges, which copies the name
 * and the checked groups and accounts onto it. After any change to a list, its table must be
 * reloaded, because the tables keep no copy of the rows.
 */
using Client;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Common;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager;

public class EditJitPrivilegeSetController : BaseViewController
{
    /// <summary>
    /// Every group the table can show. A group id held by the privilege set but absent from this
    /// array gets no row, so it is left out when SaveChanges rewrites GroupExternalIds.
    /// </summary>
    private readonly PamJitGroup[] availableGroups;
    /// <summary>
    /// This connection's ID and PAM provider type set which entries the brokering tree in
    /// OnSelectAccounts contains.
    /// </summary>
    private readonly Connection connection;
    private readonly ConnectionEngine engine;
    private readonly bool showAssignedAccounts;
    /// <summary>
    /// Row models for the two tables. The data sources report their Count and the delegates index
    /// into them, so every change must be followed by ReloadData on the matching table.
    /// </summary>
    private readonly List<AccountSelectionItem> accountItems = [];
    private readonly List<GroupSelectionItem> groupItems = [];
    private NSTextField? accountsLabel;
    private NSScrollView? accountsScrollView;
    private NSTableView? accountsTableView;
    private NSTableView? groupsTableView;
    private NSTextField? nameField;
    private NSButton? selectAccountsButton;

    public EditJitPrivilegeSetController(ConnectionEngine engine, Connection connection,
        PamJitPrivilegeSet privilegeSet, PamJitGroup[] availableGroups, bool showAssignedAccounts = true)
    {
        this.engine = engine;
        this.connection = connection;
        this.PrivilegeSet = privilegeSet;
        this.availableGroups = availableGroups;
        this.showAssignedAccounts = showAssignedAccounts;
    }

    /// <summary>
    /// The set being edited, held as the object passed in; only SaveChanges writes to it.
    /// </summary>
    public PamJitPrivilegeSet PrivilegeSet { get; }

    public override void LoadView()
    {
        try
        {
            View = new BaseView(new CGRect(0, 0, 568, 280));

            // Name field
            var nameLabel = new NSTextField
            {
                Frame = new CGRect(25, 245, 180, 20),
                StringValue = UIResources.lblPrivilegeSetName ?? "Privilege set name",
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };
            View.AddSubview(nameLabel);

            nameField = new NSTextField
            {
                Frame = new CGRect(210, 242, 330, 24),
                StringValue = PrivilegeSet.PrivilegeSetName ?? string.Empty
            };
            View.AddSubview(nameField);

            // Groups section
            var groupsLabel = new NSTextField
            {
                Frame = new CGRect(25, 210, 180, 20),
                StringValue = UIResources.lblAssignedProviderPrivileges ?? "Assigned provider privileges",
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };
            View.AddSubview(groupsLabel);

            // Has no header row, only a check column and a name column. A group is included
            // through the check box in its row, not through the row selection.
            groupsTableView = new NSTableView
            {
                AllowsMultipleSelection = false,
                UsesAlternatingRowBackgroundColors = true,
                HeaderView = null,
                RowHeight = 20
            };

            // GetViewForItem compares against the identifiers "Check" and "Name" to decide which
            // cell view to build, so renaming one here needs the same change in the delegate.
            var groupsCheckColumn = new NSTableColumn("Check")
            {
                Title = string.Empty,
                Width = 30,
                MinWidth = 30,
                MaxWidth = 30
            };
            groupsTableView.AddColumn(groupsCheckColumn);

            var groupsNameColumn = new NSTableColumn("Name")
            {
                Title = string.Empty,
                Width = 300
            };
            groupsTableView.AddColumn(groupsNameColumn);

            // Both helpers hold this controller and read groupItems each time a row is drawn.
            groupsTableView.Delegate = new GroupsTableDelegate(this);
            groupsTableView.DataSource = new GroupsTableDataSource(this);

            var groupsScrollView = new NSScrollView
            {
                Frame = new CGRect(210, 140, 330, 65),
                DocumentView = groupsTableView,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                BorderType = NSBorderType.BezelBorder
            };
            View.AddSubview(groupsScrollView);

            // Accounts section
            accountsLabel = new NSTextField
            {
                Frame = new CGRect(25, 105, 180, 20),
                StringValue = UIResources.lblAssignedPrivilegedAccounts ?? "Assigned privileged accounts",
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };
            View.AddSubview(accountsLabel);

            accountsTableView = new NSTableView
            {
                AllowsMultipleSelection = false,
                UsesAlternatingRowBackgroundColors = true,
                HeaderView = null,
                RowHeight = 20
            };

            var accountsCheckColumn = new NSTableColumn("Check")
            {
                Title = string.Empty,
                Width = 30,
                MinWidth = 30,
                MaxWidth = 30
            };
            accountsTableView.AddColumn(accountsCheckColumn);

            var accountsNameColumn = new NSTableColumn("Name")
            {
                Title = string.Empty,
                Width = 200
            };
            accountsTableView.AddColumn(accountsNameColumn);

            accountsTableView.Delegate = new AccountsTableDelegate(this);
            accountsTableView.DataSource = new AccountsTableDataSource(this);

            accountsScrollView = new NSScrollView
            {
                Frame = new CGRect(210, 35, 190, 65),
                DocumentView = accountsTableView,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                BorderType = NSBorderType.BezelBorder
            };
            View.AddSubview(accountsScrollView);

            selectAccountsButton = new NSButton
            {
                Frame = new CGRect(410, 35, 90, 28),
                Title = UIResources.lblSelect ?? "Select",
                BezelStyle = NSBezelStyle.Rounded
            };
            selectAccountsButton.Activated += OnSelectAccounts;
            View.AddSubview(selectAccountsButton);

            // Runs after both tables exist, so the ReloadData at the end of each loader reaches a
            // live table. Groups come from availableGroups and accounts from the set's
            // ConnectionIds.
            LoadGroupsData();
            LoadAccountsData();
        }
        catch (Exception ex)
        {
            // Any exception while building is reported, and the view is replaced by an empty
            // BaseView of the same 568 by 280 size, so the dialog still opens but without its
            // controls.
            UIManager.ShowErrorMessage($"Failed to initialize dialog: {ex.Message}");
            View = new BaseView(new CGRect(0, 0, 568, 280));
        }
    }

    /// <summary>
    /// Copies the dialog's state onto PrivilegeSet. A blank or whitespace-only name shows an error
    /// and returns before anything is written, so the set keeps all its old values. Otherwise the
    /// trimmed name is stored, and the group and account arrays are replaced as a whole by the
    /// checked rows in table order.
    /// </summary>
    public void SaveChanges()
    {
        var privilegeSetName = nameField?.StringValue?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(privilegeSetName))
        {
            UIManager.ShowErrorMessage("Privilege set name cannot be empty.");
            return;
        }

        PrivilegeSet.PrivilegeSetName = privilegeSetName;

        var selectedGroupIds = new List<string>();
        // Example: with available groups A, B and C and a set holding only B, the rows start
        // unchecked, checked and unchecked. If the user also checks C, GroupExternalIds becomes
        // [B, C], in the order of availableGroups.
        foreach (var group in groupItems.Where(g => g.IsSelected))
            selectedGroupIds.Add(group.ExternalId);

        PrivilegeSet.GroupExternalIds = selectedGroupIds.ToArray();

        var selectedConnections = new List<PamJitConnection>();
        // Unchecked accounts are dropped here, so clearing a box removes that account from the
        // set. Rows added through Select are kept for as long as they stay checked.
        foreach (var account in accountItems.Where(a => a.IsSelected))
            selectedConnections.Add(account.Connection);

        PrivilegeSet.ConnectionIds = selectedConnections.ToArray();
    }

    /// <summary>
    /// Each connection already on the set becomes a checked row. A null ConnectionIds gives an
    /// empty list, and the table is reloaded even when the loop throws.
    /// </summary>
    private void LoadAccountsData()
    {
        accountItems.Clear();

        try
        {
            var connectionIds = PrivilegeSet.ConnectionIds ?? [];
            foreach (var conn in connectionIds)
            {
                accountItems.Add(new AccountSelectionItem { Connection = conn, IsSelected = true });
            }
        }
        catch (Exception ex)
        {
            UIManager.ShowErrorMessage($"Failed to load accounts: {ex.Message}");
        }

        accountsTableView?.ReloadData();
    }

    /// <summary>
    /// Builds one row per available group, checked when its ExternalId is in the set's
    /// GroupExternalIds; a null id array leaves every row unchecked. With no groups, the list is
    /// still cleared and the table reloaded, so no old rows remain.
    /// </summary>
    private void LoadGroupsData()
    {
        groupItems.Clear();

        if (availableGroups == null || availableGroups.Length == 0)
        {
            groupsTableView?.ReloadData();
            return;
        }

        try
        {
            foreach (var group in availableGroups)
            {
                groupItems.Add(new GroupSelectionItem
                {
                    Name = group.DisplayName ?? group.Name,
                    Detail = group.Detail,
                    ExternalId = group.ExternalId,
                    IsSelected = PrivilegeSet.GroupExternalIds?.Contains(group.ExternalId) ?? false
                });
            }
        }
        catch (Exception ex)
        {
            UIManager.ShowErrorMessage($"Failed to load groups: {ex.Message}");
        }

        groupsTableView?.ReloadData();
    }

    /// <summary>
    /// Opens the PAM entry picker as a sheet and appends the chosen entry as a checked account row.
    /// It stops with an error when there is no PAM data source, when loading the tree throws, or
    /// when the tree root has no children. It stops silently when the sheet is not confirmed with
    /// OK, when the id or the name is empty, or when a row already has that id.
    /// </summary>
    private void OnSelectAccounts(object sender, EventArgs e)
    {
        var pam = engine.DataSource?.Pam;
        if (pam == null)
        {
            UIManager.ShowErrorMessage("PAM data source is not available.");
            return;
        }

        BrokeringTreeItem? treeRoot;
        try
        {
            // Asks for the tree of this connection's ID, limited to entries of the connection's
            // provider type and of the PAMJustConnect type.
            treeRoot = pam.GetPamBrokeringTree(false, connection.ID,
                new List<PamConnectionType>
                {
                    connection.PAMProvider.PamType,
                    PamConnectionType.PAMJustConnect
                }, true);
        }
        catch (Exception ex)
        {
            UIManager.ShowErrorMessage($"Failed to load accounts: {ex.Message}");
            return;
        }

        if (treeRoot?.Children == null || treeRoot.Children.Count == 0)
        {
            UIManager.ShowErrorMessage(MsgResources.NoAccountsFound);
            return;
        }

        var pamController = new SelectPAMEntryViewController(engine, treeRoot);
        var result = DialogHelper.RunSheetForController(pamController);

        if (result != System.Windows.Forms.DialogResult.OK)
            return;

        var entryId = pamController.EntryID;
        var entryName = pamController.EntryName;

        if (string.IsNullOrEmpty(entryId) || string.IsNullOrEmpty(entryName))
            return;

        // Compares the string form of each row's Guid with the picked id, so picking an account
        // that is already listed, checked or not, changes nothing.
        if (accountItems.Any(a => a.Connection.Id.ToString() == entryId))
            return;

        // The new row exists only in accountItems until SaveChanges copies it into ConnectionIds.
        accountItems.Add(new AccountSelectionItem
        {
            Connection = new PamJitConnection { Id = Guid.Parse(entryId), Name = entryName },
            IsSelected = true
        });

        accountsTableView?.ReloadData();
    }

    // Account selection item used in the table view
    private class AccountSelectionItem
    {
        public bool IsSelected { get; set; }
        public PamJitConnection Connection { get; set; } = new();
    }

    // Account table data source
    private class AccountsTableDataSource : NSTableViewDataSource
    {
        private readonly EditJitPrivilegeSetController controller;

        public AccountsTableDataSource(EditJitPrivilegeSetController controller)
        {
            this.controller = controller;
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return controller.accountItems.Count;
        }
    }

    // Account table delegate
    private class AccountsTableDelegate : NSTableViewDelegate
    {
        private readonly EditJitPrivilegeSetController controller;

        public AccountsTableDelegate(EditJitPrivilegeSetController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Builds a new view for every cell rather than reusing one. The check column gets a
        /// switch-style button that mirrors IsSelected. Other columns get a read-only label, and
        /// the Name column shows the account name in bold at 12 point.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // A row index outside accountItems gets an empty view instead of causing an index
            // exception.
            if (row < 0 || row >= controller.accountItems.Count)
                return new NSView();

            var item = controller.accountItems[(int)row];

            if (tableColumn.Identifier == "Check")
            {
                var checkbox = new NSButton
                {
                    Title = string.Empty,
                    State = item.IsSelected ? NSCellStateValue.On : NSCellStateValue.Off,
                    Tag = row
                };
                checkbox.SetButtonType(NSButtonType.Switch);
                // The handler captures this row's item, so a click updates that entry directly,
                // and SaveChanges later reads the new state from it.
                checkbox.Activated += (sender, e) => { item.IsSelected = checkbox.State == NSCellStateValue.On; };
                return checkbox;
            }

            var textField = new NSTextField
            {
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };

            if (tableColumn.Identifier == "Name")
            {
                textField.StringValue = item.Connection.Name ?? string.Empty;
                var font = NSFont.BoldSystemFontOfSize(12);
                if (font != null)
                    textField.Font = font;
            }
            else if (tableColumn.Identifier == "Detail")
            {
                textField.StringValue = string.Empty;
                textField.TextColor = NSColor.Gray;
                var font = NSFont.SystemFontOfSize(11);
                if (font != null)
                    textField.Font = font;
            }

            return textField;
        }
    }

    // Groups selection item used in the table view
    private class GroupSelectionItem
    {
        public string Detail { get; set; }
        public bool IsSelected { get; set; }
        public string ExternalId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    // Groups table data source
    private class GroupsTableDataSource : NSTableViewDataSource
    {
        private readonly EditJitPrivilegeSetController controller;

        public GroupsTableDataSource(EditJitPrivilegeSetController controller)
        {
            this.controller = controller;
        }

        public override nint GetRowCount(NSTableView tableView)
        {
            return controller.groupItems.Count;
        }
    }

    // Groups table delegate
    private class GroupsTableDelegate : NSTableViewDelegate
    {
        private readonly EditJitPrivilegeSetController controller;

        public GroupsTableDelegate(EditJitPrivilegeSetController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Builds cells the same way as the accounts delegate, but over groupItems; the Name column
        /// shows the label chosen in LoadGroupsData.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            if (row < 0 || row >= controller.groupItems.Count)
                return new NSView();

            var item = controller.groupItems[(int)row];

            if (tableColumn.Identifier == "Check")
            {
                var checkbox = new NSButton
                {
                    Title = string.Empty,
                    State = item.IsSelected ? NSCellStateValue.On : NSCellStateValue.Off,
                    Tag = row
                };
                checkbox.SetButtonType(NSButtonType.Switch);
                checkbox.Activated += (sender, e) => { item.IsSelected = checkbox.State == NSCellStateValue.On; };
                return checkbox;
            }

            var textField = new NSTextField
            {
                Editable = false,
                Bordered = false,
                DrawsBackground = false
            };

            if (tableColumn.Identifier == "Name")
            {
                textField.StringValue = item.Name;
                var font = NSFont.BoldSystemFontOfSize(12);
                if (font != null)
                    textField.Font = font;
            }
            else if (tableColumn.Identifier == "Detail")
            {
                textField.StringValue = item.Detail ?? string.Empty;
                textField.TextColor = NSColor.Gray;
                var font = NSFont.SystemFontOfSize(11);
                if (font != null)
                    textField.Font = font;
            }

            return textField;
        }
    }
}
