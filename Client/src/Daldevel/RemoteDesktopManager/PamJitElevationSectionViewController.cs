/*
 * Builds and runs a macOS settings panel for a PAM connection's just-in-time elevation options:
 * authorized groups, privilege sets, and advanced Active Directory settings. LoadView creates a
 * banner and three grid boxes. LoadDataFromConnection copies the connection's JitElevation values
 * into the controls, and OnBeforeOKClick writes the scalar control values back. The button
 * handlers edit the group and privilege-set arrays directly on the connection model through sheet
 * dialogs, then push the new arrays to the two table controllers. Visibility and enablement are
 * worked out in UpdatePrivilegeSetsVisibility and UpdateSectionsVisibility, which both end in
 * UpdateLayout to recompute the view's preferred size. Release unhooks handlers and notification
 * observers, but only on the main thread.
 */
namespace Daldevel.RemoteDesktopManager;

using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using Client.Scaffolds;

/// <summary>
/// Every control field is assigned in LoadView, so the methods that can run before or without it
/// null-check the fields they touch.
/// </summary>
public class PamJitElevationSectionViewController : BaseSettingsViewController
{
    private UITextFieldCell accountLocationField;
    private UIRow associatePrivilegeSetsRow;
    private NSBox banner;
    private UINumFieldCell delayField;
    private UIGrid grid;
    private UITextFieldCell groupLocationField;
    private UIBox groupsBox;
    private UIRow groupsTableRow;
    /// <summary>
    /// Holds the authorized groups shown in the middle column; after each change to the model array
    /// it is given the new array through UpdateData.
    /// </summary>
    private JitGroupsTableViewController? groupsTableViewController;
    private UITextFieldCell prefixField;
    private UIBox privilegeSetsBox;
    private UIRow privilegeSetsTableRow;
    /// <summary>
    /// The view returned by the privilege-sets table controller. It is dimmed when privilege sets
    /// are off, and when it is an NSScrollView wrapping an NSTableView the table is disabled as
    /// well.
    /// </summary>
    private NSView? privilegeSetsTableView;
    private JitPrivilegeSetsTableViewController? privilegeSetsTableViewController;
    private UIRow privilegeSetsToolbarRow;
    private UIPopUpButtonCell timeUnitPopup;

    private UIBox advancedBox;
    private UICheckBoxCell associatePrivilegeSetsCheckbox;
    private UIButtonCell addDisplayNameButton;
    private UIButtonCell addPrivilegeSetButton;
    private UIButtonCell deleteGroupButton;
    private UIButtonCell deletePrivilegeSetButton;
    private UIButtonCell editPrivilegeSetButton;
    private UIButtonCell selectGroupsButton;
    private UICheckBoxCell privilegeSetsCheckbox;
    /// <summary>
    /// Token returned by NSNotificationCenter.AddObserver, kept so Release can remove exactly this
    /// registration.
    /// </summary>
    private NSObject? groupsSelectionObserver;
    private NSObject? privilegeSetsSelectionObserver;
    /// <summary>
    /// Unit tag last applied to the delay field: 1 means seconds, 60 means minutes. It starts at 1
    /// to match the popup's initial selection, and OnTimeUnitChanged compares against it so the
    /// value is converted only on a real unit change.
    /// </summary>
    private nint selectedTimeUnitTag = 1;
    
#pragma warning disable CS8625
    /// <summary>
    /// Used by the Xamarin/.NET macOS runtime when it wraps an existing native instance.
    /// </summary>
    public PamJitElevationSectionViewController(NativeHandle handle) : base(handle) { }

    /// <summary>
    /// Exported as initWithCoder: so the controller can be created from an archived interface.
    /// </summary>
    [Foundation.Export("initWithCoder:")]
    public PamJitElevationSectionViewController(NSCoder coder) : base(coder) { }
#pragma warning restore CS8625
    
    /// <summary>
    /// Main constructor. The engine reaches the base class and is later read as Engine for data
    /// source checks and for building the dialog controllers.
    /// </summary>
    public PamJitElevationSectionViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : 
        base(engine, descriptor) { }

    /// <summary>
    /// The passed connection is not used; the controls are reloaded from this.ConnectionModel
    /// instead.
    /// </summary>
    public override void LoadConnectionInControls(Connection connection)
    {
        this.LoadDataFromConnection();
    }

    /// <summary>
    /// Builds the whole UI in three boxes. The final two visibility calls must run after every
    /// control exists, because they read the checkbox, table and buttons created here.
    /// </summary>
    public override void LoadView()
    {
        base.LoadView();
        
        // Class.Name can be null, so the type name is used as a fallback for the grid's
        // identifier.
        var controllerName = this.Class.Name ?? "PamJitElevationSectionViewController";
        this.grid = new UIGrid(controllerName);

        // Create banner (shown only when creating a new connection)
        this.banner = new NSBox
        {
            BoxType = NSBoxType.Custom,
            BorderWidth = 1,
            BorderColor = NSColor.Separator,
            CornerRadius = 4
        };

        // The label is inset 12 points on each side of the 560-wide banner, so its width is 560 -
        // 2 × 12 = 536.
        var bannerLabel = new NSTextField
        {
            StringValue = MsgResources.SaveTheProviderFirstInOrderToAccessTheseSettings ?? string.Empty,
            Editable = false,
            Bordered = false,
            DrawsBackground = false,
            TextColor = NSColor.Label,
            Frame = new CGRect(12, 12, 536, 20),
            Alignment = NSTextAlignment.Center,
        };

        // The font lookup is null-checked; if it returns null the label keeps its default font.
        var bannerFont = NSFont.SystemFontOfSize(13);
        if (bannerFont != null)
            bannerLabel.Font = bannerFont;

        this.banner.AddSubview(bannerLabel);
        // This is only an initial frame; UpdateLayout later moves the banner to the top and sizes
        // its width to the grid.
        this.banner.Frame = new CGRect(0, 0, 560, 44);
        
        // Section 1: Just-in-time (JIT) privilege elevation
        this.groupsBox = this.grid.CreateBox(UIResources.lblJustInTimePrivilegeElevation ?? "Just-in-time (JIT) privilege elevation");
        
        // Full width for both controls
        float totalWidth = 750.0f;
        
        // Create container for both controls
        var combinedContainer = new NSView(new CGRect(0, 0, totalWidth, 100));
        
        // Left side: Description label
        var descriptionContainer = new NSView(new CGRect(0, 0, 250, 100));
        // The 750-point row is split into three 250-point columns: this description at x 0, the
        // groups table at x 250, and the button stack at x 500.
        var descriptionLabel = new NSTextField
        {
            Frame = new CGRect(5, 0, 240, 100),
            StringValue = UIResources.lblSelectProviderPrivilegesForTemporaryElevation ?? "Select provider privileges to be available for temporary elevation",
            Editable = false,
            Bordered = false,
            DrawsBackground = false,
            LineBreakMode = NSLineBreakMode.ByWordWrapping
        };
        descriptionContainer.AddSubview(descriptionLabel);
        combinedContainer.AddSubview(descriptionContainer);
        
        // Groups: Create groups table controller (middle)
        this.groupsTableViewController = new JitGroupsTableViewController([]);
        // GetView returns the view hosting the groups table; its frame places it in the middle
        // column.
        var groupsView = this.groupsTableViewController.GetView();
        groupsView.Frame = new CGRect(250, 0, 250, 100);
        combinedContainer.AddSubview(groupsView);

        // Subscribe to table selection changes
        var groupsTableView = this.groupsTableViewController.GetTableView();
        // The table view is passed as the notification object, so only selection changes in this
        // groups table reach OnGroupsSelectionChanged.
        this.groupsSelectionObserver = NSNotificationCenter.DefaultCenter.AddObserver(
            NSTableView.SelectionDidChangeNotification,
            OnGroupsSelectionChanged,
            groupsTableView);

        // Group action buttons
        this.selectGroupsButton = new UIButtonCell(UIResources.lblSelect ?? "Select");
        // Each group button handler reads the current table selection when it runs, so none of
        // them need state from this method.
        this.selectGroupsButton.NativeButton.Activated += OnSelectGroupsClicked;

        this.addDisplayNameButton = new UIButtonCell(UIResources.lblAddDisplayName ?? "Add display name");
        this.addDisplayNameButton.NativeButton.Activated += OnEditDisplayNameClicked;

        this.deleteGroupButton = new UIButtonCell(UIResources.lblDelete ?? "Delete");
        this.deleteGroupButton.NativeButton.Activated += OnDeleteGroupClicked;

        // Right side: Button stack (far right)
        var buttonStackView = new NSView(new CGRect(500, 0, 250, 100));
        // AppKit's y axis grows upward, so y values of 66, 32 and -2 stack Select at the top and
        // Delete at the bottom. Each button is 24 high with 10-point gaps, for example 32 + 24 =
        // 56, then 10 up to 66.
        this.selectGroupsButton.NativeButton.Frame = new CGRect(10, 66, 230, 24);
        buttonStackView.AddSubview(this.selectGroupsButton.NativeButton);

        this.addDisplayNameButton.NativeButton.Frame = new CGRect(10, 32, 230, 24);
        buttonStackView.AddSubview(this.addDisplayNameButton.NativeButton);

        this.deleteGroupButton.NativeButton.Frame = new CGRect(10, -2, 230, 24);
        buttonStackView.AddSubview(this.deleteGroupButton.NativeButton);
        
        combinedContainer.AddSubview(buttonStackView);
        
        // The cell and its row are both 100 high, matching the height of every column view inside
        // the container.
        var combinedCell = new UICustomViewCell(totalWidth, 100, combinedContainer);
        this.groupsTableRow = this.groupsBox.CreateRow(100, combinedCell);
        
        // Section 2: Privilege Sets
        this.privilegeSetsBox = this.grid.CreateBox(UIResources.lblJitPrivilegeSets ?? "JIT privilege sets");
        
        // Enable/Disable checkbox
        this.privilegeSetsCheckbox = new UICheckBoxCell(UIResources.lblEnablePrivilegeSets ?? "Enable privilege sets");
        // The checkbox's stored state is set by LoadDataFromConnection and read back in
        // OnBeforeOKClick.
        this.privilegeSetsBox.CreateStandardRow(this.privilegeSetsCheckbox);
        // Toggling the checkbox re-runs UpdatePrivilegeSetsVisibility, which dims or undims the
        // table and enables or disables the toolbar buttons.
        this.privilegeSetsCheckbox.NativeButton.Activated += this.OnPrivilegeSetsChanged;

        // Associate checkbox (visible only for hub data sources)
        this.associatePrivilegeSetsCheckbox = new UICheckBoxCell(UIResources.lblAssignPrivilegeSetsToPrivilegedAccounts ?? "Assign privilege sets to privileged accounts");
        // The associate row is shown only when the engine's data source reports IsHub. Its
        // visibility is set once here and is not changed later.
        this.associatePrivilegeSetsRow = this.privilegeSetsBox.CreateStandardRow(this.associatePrivilegeSetsCheckbox);
        this.associatePrivilegeSetsRow.Visible = this.Engine.DataSource.IsHub;

        // Toolbar buttons
        this.addPrivilegeSetButton = new UIButtonCell(ImageResources.GetSvgSmallImage("Add"), true);
        this.addPrivilegeSetButton.NativeButton.Activated += this.OnAddPrivilegeSetClicked;
        // All three toolbar buttons start disabled; UpdatePrivilegeSetsVisibility and
        // OnPrivilegeSetsSelectionChanged enable them based on the checkbox and the table
        // selection.
        this.addPrivilegeSetButton.NativeButton.Enabled = false;

        this.editPrivilegeSetButton = new UIButtonCell(ImageResources.GetSvgSmallImage("Edit"), true);
        this.editPrivilegeSetButton.NativeButton.Activated += this.OnEditPrivilegeSetClicked;
        this.editPrivilegeSetButton.NativeButton.Enabled = false;

        this.deletePrivilegeSetButton = new UIButtonCell(ImageResources.GetSvgSmallImage("Cross"), true);
        this.deletePrivilegeSetButton.NativeButton.Activated += this.OnDeletePrivilegeSetClicked;
        this.deletePrivilegeSetButton.NativeButton.Enabled = false;

        // An empty label cell placed between the edit and delete buttons in the toolbar row.
        var toolbarSpacer = new UILabelCell(string.Empty, 1.0f, true);

        this.privilegeSetsToolbarRow = this.privilegeSetsBox.CreateStandardRow(
            this.addPrivilegeSetButton,
            this.editPrivilegeSetButton,
            toolbarSpacer,
            this.deletePrivilegeSetButton);

        // Table view for privilege sets
        this.privilegeSetsTableViewController = new JitPrivilegeSetsTableViewController([]);
        // This view is kept in a field because the visibility code changes its alpha and reaches
        // into it for the NSTableView.
        this.privilegeSetsTableView = this.privilegeSetsTableViewController.GetView();

        // Subscribe to table selection changes
        var privilegeSetsTableView = this.privilegeSetsTableViewController.GetTableView();
        // Scoped to this table view so that selection changes in the groups table do not trigger
        // privilege-set button updates.
        this.privilegeSetsSelectionObserver = NSNotificationCenter.DefaultCenter.AddObserver(
            NSTableView.SelectionDidChangeNotification,
            this.OnPrivilegeSetsSelectionChanged,
            privilegeSetsTableView);

        // A 200-point-high cell and row give the privilege-sets list a fixed height in the box.
        var customViewCell = new UICustomViewCell(200, this.privilegeSetsTableView);
        this.privilegeSetsTableRow = this.privilegeSetsBox.CreateRow(200, customViewCell);
        
        // Section 3: Advanced
        this.advancedBox = this.grid.CreateBox(UIResources.lblAdvanced ?? "Advanced");
        
        // Prefix field
        this.prefixField = new UITextFieldCell(250);
        // The 27-character limit in this label is enforced only in OnBeforeOKClick, not while
        // typing.
        var prefixLabel = new UIMultiLineLabelCell(UIResources.lblJitTemporaryGroupNamePrefixMax ?? "Temporary group name prefix (max: 27 characters)", 175, 40);
        prefixLabel.NativeLabel.LineBreakMode = NSLineBreakMode.ByWordWrapping;
        this.advancedBox.CreateStandardRow(prefixLabel, this.prefixField);

        // Group creation location
        this.groupLocationField = new UITextFieldCell(220);
        // Icon-only 24×24 button using the system action image. It opens ShowOUInputDialog and
        // writes the result to both the model and the text field.
        var groupLocationBrowseButton = new UIButtonCell(string.Empty);
        groupLocationBrowseButton.NativeButton.BezelStyle = NSBezelStyle.RegularSquare;
        groupLocationBrowseButton.NativeButton.Image = NSImage.ImageNamed(NSImageName.ActionTemplate);
        groupLocationBrowseButton.NativeButton.ImagePosition = NSCellImagePosition.ImageOnly;
        groupLocationBrowseButton.NativeButton.Activated += this.OnBrowseGroupLocationClicked;
        groupLocationBrowseButton.NativeButton.SetFrameSize(new CGSize(24, 24));
        this.advancedBox.CreateStandardRow(
            new UILabelCell(UIResources.lblJitTemporaryGroupCreationLocation ?? "Temporary group creation location", 175),
            this.groupLocationField,
            groupLocationBrowseButton);
        
        // Account creation location
        this.accountLocationField = new UITextFieldCell(220);
        // Same construction as the group location button, but wired to the account location
        // handler and field.
        var accountLocationBrowseButton = new UIButtonCell(string.Empty);
        accountLocationBrowseButton.NativeButton.BezelStyle = NSBezelStyle.RegularSquare;
        accountLocationBrowseButton.NativeButton.Image = NSImage.ImageNamed(NSImageName.ActionTemplate);
        accountLocationBrowseButton.NativeButton.ImagePosition = NSCellImagePosition.ImageOnly;
        accountLocationBrowseButton.NativeButton.Activated += this.OnBrowseAccountLocationClicked;
        accountLocationBrowseButton.NativeButton.SetFrameSize(new CGSize(24, 24));
        this.advancedBox.CreateStandardRow(
            new UILabelCell(UIResources.lblJitTemplateAccountCreationLocation ?? "JIT account creation location", 175),
            this.accountLocationField,
            accountLocationBrowseButton);
        
        // Delay field with time unit
        this.delayField = new UINumFieldCell(80, 0, 10080);
        // The popup's menu items carry their seconds-per-unit multiplier as the item tag.
        this.timeUnitPopup = new UIPopUpButtonCell(100);
        var timeUnitMenu = new NSMenu();
        // Tags are multipliers: 1 for Second and 60 for Minute. OnBeforeOKClick multiplies the
        // entered number by the selected tag, and LoadDataFromConnection selects an item by these
        // same tags.
        timeUnitMenu.AddItem(new NSMenuItem(UIResources.lblSecond ?? "Second", (ObjCRuntime.Selector?)null, string.Empty) { Tag = 1 });
        timeUnitMenu.AddItem(new NSMenuItem(UIResources.lblMinute ?? "Minute", (ObjCRuntime.Selector?)null, string.Empty) { Tag = 60 });
        this.timeUnitPopup.NativeButton.Menu = timeUnitMenu;
        // Selecting seconds here keeps the popup consistent with selectedTimeUnitTag's initial
        // value of 1.
        this.timeUnitPopup.NativeButton.SelectItemWithTag(1);
        
        // When the unit changes, the handler converts the number already in the field so the
        // duration stays about the same.
        this.timeUnitPopup.NativeButton.Activated += this.OnTimeUnitChanged;
        
        var delayLabel = new UILabelCell(UIResources.lblPropagationLatency ?? "Propagation latency", 150);
        var delayHelpButton = new UIHelpButtonCell();
        // The help button shows this text as its tooltip.
        delayHelpButton.NativeButton.ToolTip = UIResources.lblJitPropagationLatencyTooltip ?? "Time to wait for group membership changes to propagate in Active Directory";
        this.advancedBox.CreateStandardRow(
            delayLabel, 
            delayHelpButton,
            this.delayField, 
            this.timeUnitPopup);

        // Privilege sets table starts dimmed and disabled
        if (this.privilegeSetsTableView != null)
        {
            // Initial dimmed look for the unchecked state, matching what
            // UpdatePrivilegeSetsVisibility sets when privilege sets are off.
            this.privilegeSetsTableView.AlphaValue = 0.5f;
            // The table is disabled only when the hosting view is a scroll view whose document
            // view is an NSTableView; otherwise it is just dimmed.
            if (this.privilegeSetsTableView is NSScrollView scrollView
                    && scrollView.DocumentView is NSTableView tableView)
            {
                tableView.Enabled = false;
            }
        }
        
        // Applies the checkbox state to the table and toolbar, then runs UpdateLayout.
        this.UpdatePrivilegeSetsVisibility();
        // Applies IsNew and the provider type to the banner and the three boxes, then runs
        // UpdateLayout again.
        this.UpdateSectionsVisibility();
        
        // The banner is added straight to the view rather than into the grid, which is why
        // UpdateLayout positions it separately.
        this.View.AddSubview(this.banner);
        this.grid.EmbedUnder(this.View);
    }

    /// <summary>
    /// Copies control values into the PAM provider's JitElevation settings for PAM connections
    /// only. It returns false to keep the dialog open when the prefix is too long, and otherwise
    /// returns the base result.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (this.ConnectionModel?.Connection?.ConnectionType == ConnectionType.PAM)
        {
            // Groups and privilege sets are not saved here; their handlers have already replaced
            // or edited those arrays on this same provider object.
            var pamConnection = this.ConnectionModel.Connection.PAMProvider;

            // Save privilege sets checkbox
            if (this.privilegeSetsCheckbox != null)
            {
                pamConnection.JitElevation.PrivilegeSetsEnabled = this.privilegeSetsCheckbox.NativeButton.State == NSCellStateValue.On;
            }

            // Save associate checkbox
            if (this.associatePrivilegeSetsCheckbox != null)
            {
                pamConnection.JitElevation.AssociatePrivilegeSetsWithEntries = this.associatePrivilegeSetsCheckbox.NativeButton.State == NSCellStateValue.On;
            }

            // Save advanced settings
            if (this.prefixField != null)
            {
                var prefix = this.prefixField.NativeTextField.StringValue;
                // For example, a 28-character prefix shows the error and returns false. The two
                // checkbox values above have already been stored on the provider by that point.
                if (prefix.Length > 27)
                {
                    UIManager.ShowErrorMessage("Temporary group name prefix cannot exceed 27 characters.");

                    return false;
                }

                pamConnection.JitElevation.TemporaryGroupNamePrefix = prefix;
            }

            if (this.groupLocationField != null)
            {
                pamConnection.JitElevation.TemporaryGroupCreationLocation = this.groupLocationField.NativeTextField.StringValue;
            }

            if (this.accountLocationField != null)
            {
                pamConnection.JitElevation.TemplateAccountCreationLocation = this.accountLocationField.NativeTextField.StringValue;
            }

            if (this.delayField != null && this.timeUnitPopup != null)
            {
                // IntValue parses the field text as an integer in the unit currently shown.
                var delayValue = this.delayField.NativeTextField.IntValue;
                // The selected item's tag is its multiplier, 1 or 60.
                var multiplier = (int)this.timeUnitPopup.NativeButton.SelectedTag;
                // For example, 5 with Minute selected stores 5 × 60 = 300 seconds; 45 with Second
                // selected stores 45.
                pamConnection.JitElevation.DelayInSecond = delayValue * multiplier;
            }
        }

        return base.OnBeforeOKClick();
    }

    /// <summary>
    /// Detaches button handlers and removes both notification observers, but only when called on
    /// the main thread; the base Release result is returned in every case.
    /// </summary>
    public override bool Release()
    {
        if (NSThread.IsMain)
        {
            if (this.privilegeSetsCheckbox?.NativeButton != null)
                this.privilegeSetsCheckbox.NativeButton.Activated -= this.OnPrivilegeSetsChanged;
            
            if (this.selectGroupsButton?.NativeButton != null)
                this.selectGroupsButton.NativeButton.Activated -= this.OnSelectGroupsClicked;
            
            if (this.addDisplayNameButton?.NativeButton != null)
                this.addDisplayNameButton.NativeButton.Activated -= this.OnEditDisplayNameClicked;
            
            if (this.deleteGroupButton?.NativeButton != null)
                this.deleteGroupButton.NativeButton.Activated -= this.OnDeleteGroupClicked;
            
            if (this.privilegeSetsSelectionObserver != null)
            {
                // Each token is set to null after removal so a later Release call skips it.
                NSNotificationCenter.DefaultCenter.RemoveObserver(this.privilegeSetsSelectionObserver);
                this.privilegeSetsSelectionObserver = null;
            }
            
            if (this.groupsSelectionObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(this.groupsSelectionObserver);
                this.groupsSelectionObserver = null;
            }

            if (this.timeUnitPopup?.NativeButton != null)
                this.timeUnitPopup.NativeButton.Activated -= this.OnTimeUnitChanged;
            
        }

        return base.Release();
    }

    /// <summary>
    /// LoadView has already created the controls by this point, so the null checks in
    /// LoadDataFromConnection pass and every control receives its value.
    /// </summary>
    public override void ViewDidLoad()
    {
        base.ViewDidLoad();
        this.LoadDataFromConnection();
    }

    /// <summary>
    /// After the base class handles the edit-mode change, the banner and sections are re-evaluated
    /// against the current IsNew value.
    /// </summary>
    protected override void ConnectionEditModeChanged()
    {
        base.ConnectionEditModeChanged();
        this.UpdateSectionsVisibility();
    }

    /// <summary>
    /// Fills the controls from the connection only when it is a PAM connection, turning null
    /// strings into empty text. UpdateSectionsVisibility runs either way.
    /// </summary>
    private void LoadDataFromConnection()
    {
        if (this.ConnectionModel?.Connection?.ConnectionType == ConnectionType.PAM)
        {
            var pamConnection = this.ConnectionModel.Connection.PAMProvider;
            
            // Load privilege sets checkbox
            if (this.privilegeSetsCheckbox != null)
            {
                this.privilegeSetsCheckbox.NativeButton.State = pamConnection.JitElevation.PrivilegeSetsEnabled ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            // Load associate checkbox
            if (this.associatePrivilegeSetsCheckbox != null)
            {
                this.associatePrivilegeSetsCheckbox.NativeButton.State = pamConnection.JitElevation.AssociatePrivilegeSetsWithEntries ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            // Load advanced settings
            if (this.prefixField != null)
            {
                this.prefixField.NativeTextField.StringValue = pamConnection.JitElevation.TemporaryGroupNamePrefix ?? string.Empty;
            }
            
            if (this.groupLocationField != null)
            {
                this.groupLocationField.NativeTextField.StringValue = pamConnection.JitElevation.TemporaryGroupCreationLocation ?? string.Empty;
            }
            
            if (this.accountLocationField != null)
            {
                this.accountLocationField.NativeTextField.StringValue = pamConnection.JitElevation.TemplateAccountCreationLocation ?? string.Empty;
            }
            
            if (this.delayField != null && this.timeUnitPopup != null)
            {
                var delaySeconds = pamConnection.JitElevation.DelayInSecond;
                
                // Determine if delay is better represented in minutes
                if (delaySeconds >= 60 && delaySeconds % 60 == 0)
                {
                    // Display in minutes
                    this.delayField.NativeTextField.IntValue = delaySeconds / 60;
                    this.timeUnitPopup.NativeButton.SelectItemWithTag(60);
                }
                else
                {
                    // Display in seconds
                    this.delayField.NativeTextField.IntValue = delaySeconds;
                    this.timeUnitPopup.NativeButton.SelectItemWithTag(1);
                }
                // Records the unit just shown so the next OnTimeUnitChanged compares against it
                // rather than against an earlier unit.
                this.selectedTimeUnitTag = this.timeUnitPopup.NativeButton.SelectedTag;
            }

            // Both tables receive the model's current arrays; the privilege-set visibility is then
            // recomputed for the loaded checkbox state.
            this.groupsTableViewController?.UpdateData(pamConnection.JitElevation.AuthorizedGroups);
            this.privilegeSetsTableViewController?.UpdateData(pamConnection.JitElevation.PrivilegeSets);
            this.UpdatePrivilegeSetsVisibility();
        }
        
        this.UpdateSectionsVisibility();
    }

    /// <summary>
    /// Creates a set with a default name and opens the edit sheet. Only on OK is the set appended
    /// to the model; on cancel it is discarded.
    /// </summary>
    private void OnAddPrivilegeSetClicked(object? sender, EventArgs e)
    {
        var pamConnection = this.ConnectionModel.Connection.PAMProvider;
        
        var newPrivilegeSet = new PamJitPrivilegeSet
        {
            PrivilegeSetName = UIResources.lblNewPrivilegeSet ?? "New Privilege Set",
        };

        // Group assignments are offered when the data source reports IsBrarovan or when the
        // associate flag stored on the connection is set. The stored flag is used, not the
        // checkbox's current state.
        var showGroupAssignments = this.Engine.DataSource.IsBrarovan || pamConnection.JitElevation.AssociatePrivilegeSetsWithEntries;
        
        var editController = new EditJitPrivilegeSetController(
            this.Engine,
            this.ConnectionModel.Connection,
            newPrivilegeSet,
            pamConnection.JitElevation.AuthorizedGroups,
            showGroupAssignments);

        var result = DialogHelper.RunSheetForController(editController);
        
        if (result == System.Windows.Forms.DialogResult.OK)
        {
            // SaveChanges runs before the set is appended, so the stored set carries the dialog's
            // edits.
            editController.SaveChanges();
            
            // The array is replaced rather than changed in place: it is copied to a list, the new
            // set is appended, and the property is reassigned before the table is refreshed.
            var currentSets = new List<PamJitPrivilegeSet>(pamConnection.JitElevation.PrivilegeSets);
            currentSets.Add(newPrivilegeSet);
            pamConnection.JitElevation.PrivilegeSets = currentSets.ToArray();
            
            this.privilegeSetsTableViewController?.UpdateData(pamConnection.JitElevation.PrivilegeSets);
        }
    }

    /// <summary>
    /// Asks for an OU distinguished name. A non-null result is written to the model at once and
    /// mirrored into the text field, which OnBeforeOKClick later saves again.
    /// </summary>
    private void OnBrowseAccountLocationClicked(object? sender, EventArgs e)
    {
        var pamConnection = this.ConnectionModel.Connection.PAMProvider;
        // The dialog is prefilled from the model value, not from the text field, so unsaved typing
        // in the field is not shown.
        var currentValue = pamConnection.JitElevation.TemplateAccountCreationLocation ?? string.Empty;
        
        var ouDistinguishedName = this.ShowOUInputDialog(
            UIResources.lblJitTemplateAccountCreationLocation ?? "JIT account creation location",
            "Enter the distinguished name (DN) of the organizational unit:",
            currentValue);
        
        if (ouDistinguishedName != null)
        {
            pamConnection.JitElevation.TemplateAccountCreationLocation = ouDistinguishedName;
            if (this.accountLocationField != null)
            {
                this.accountLocationField.NativeTextField.StringValue = ouDistinguishedName;
            }
        }
    }

    /// <summary>
    /// Same flow as the account location handler, applied to the temporary group creation location.
    /// </summary>
    private void OnBrowseGroupLocationClicked(object? sender, EventArgs e)
    {
        var pamConnection = this.ConnectionModel.Connection.PAMProvider;
        var currentValue = pamConnection.JitElevation.TemporaryGroupCreationLocation ?? string.Empty;
        
        var ouDistinguishedName = this.ShowOUInputDialog(
            UIResources.lblJitTemporaryGroupCreationLocation ?? "Temporary group creation location",
            "Enter the distinguished name (DN) of the organizational unit:",
            currentValue);
        
        if (ouDistinguishedName != null)
        {
            pamConnection.JitElevation.TemporaryGroupCreationLocation = ouDistinguishedName;
            if (this.groupLocationField != null)
            {
                this.groupLocationField.NativeTextField.StringValue = ouDistinguishedName;
            }
        }
    }

    /// <summary>
    /// Requires a selected group; without one it shows an informational alert and returns.
    /// Otherwise it asks for confirmation before removing the group.
    /// </summary>
    private void OnDeleteGroupClicked(object? sender, EventArgs e)
    {
        var selectedGroup = this.groupsTableViewController?.GetSelectedGroup();
        
        if (selectedGroup == null)
        {
            var alert = new NSAlert
            {
                MessageText = MsgResources.PleaseSelectGroupFirst ?? "Please select a group first.",
                AlertStyle = NSAlertStyle.Informational
            };
            alert.RunModal();
            return;
        }
        
        var confirmAlert = new NSAlert
        {
            MessageText = MsgResources.ConfirmDeleteGroup ?? "Are you sure you want to remove this group?",
            AlertStyle = NSAlertStyle.Warning
        };

        confirmAlert.AddButton(UIResources.lblYes ?? "Yes");
        confirmAlert.AddButton(UIResources.lblNo ?? "No");

        var response = confirmAlert.RunModal();
        // 1000 is AppKit's return code for the first added button, which here is Yes.
        if (response == 1000) // First button (Yes)
        {
            var pamConnection = this.ConnectionModel.Connection.PAMProvider;
            var currentGroups = new List<PamJitGroup>(pamConnection.JitElevation.AuthorizedGroups);
            // List.Remove drops the first element equal to the selection under PamJitGroup's
            // equality; if nothing matches, the list is unchanged.
            currentGroups.Remove(selectedGroup);
            pamConnection.JitElevation.AuthorizedGroups = currentGroups.ToArray();
            
            this.groupsTableViewController?.UpdateData(pamConnection.JitElevation.AuthorizedGroups);
            // The selection may have changed, so the display-name button title is recomputed.
            this.UpdateButtonStates();
        }
    }
    
    /// <summary>
    /// Mirrors group deletion for privilege sets, with the set's name placed into the confirmation
    /// text through string.Format.
    /// </summary>
    private void OnDeletePrivilegeSetClicked(object? sender, EventArgs e)
    {
        var selectedPrivilegeSet = this.privilegeSetsTableViewController?.GetSelectedPrivilegeSet();
        
        if (selectedPrivilegeSet == null)
        {
            var alert = new NSAlert
            {
                MessageText = MsgResources.PleaseSelectPrivilegeSetFirst ?? "Please select a privilege set first.",
                AlertStyle = NSAlertStyle.Informational
            };
            alert.RunModal();
            return;
        }
        
        var message = string.Format(MsgResources.AreYouSureYouWantToDelete ?? "Are you sure you want to delete '{0}'?", 
            selectedPrivilegeSet.PrivilegeSetName);
        
        var alert2 = new NSAlert
        {
            MessageText = message,
            AlertStyle = NSAlertStyle.Warning
        };
        alert2.AddButton(UIResources.lblYes ?? "Yes");
        alert2.AddButton(UIResources.lblNo ?? "No");
        
        var response = alert2.RunModal();
        // 1000 is the first button, Yes; No or any other response leaves the model unchanged.
        if (response == 1000) // Yes button
        {
            var pamConnection = this.ConnectionModel.Connection.PAMProvider;
            var currentSets = new List<PamJitPrivilegeSet>(pamConnection.JitElevation.PrivilegeSets);
            currentSets.Remove(selectedPrivilegeSet);
            pamConnection.JitElevation.PrivilegeSets = currentSets.ToArray();
            
            this.privilegeSetsTableViewController?.UpdateData(pamConnection.JitElevation.PrivilegeSets);
        }
    }

    /// <summary>
    /// Opens the display-name sheet for the selected group. On OK it assigns the new name to the
    /// object returned by GetSelectedGroup, then asks the table to refresh.
    /// </summary>
    private void OnEditDisplayNameClicked(object? sender, EventArgs e)
    {
        var selectedGroup = this.groupsTableViewController?.GetSelectedGroup();
        
        if (selectedGroup == null)
        {
            var alert = new NSAlert
            {
                MessageText = MsgResources.PleaseSelectGroupFirst ?? "Please select a group first.",
                AlertStyle = NSAlertStyle.Informational
            };
            alert.RunModal();
            return;
        }
        
        var editController = new EditJitGroupDisplayNameController(selectedGroup);

        var result = DialogHelper.RunSheetForController(editController);
        
        if (result == System.Windows.Forms.DialogResult.OK)
        {
            selectedGroup.DisplayName = editController.DisplayName;
            this.groupsTableViewController?.RefreshData();
        }
    }

    /// <summary>
    /// Edits the selected set through the same sheet used for adding. SaveChanges applies the edits
    /// to that set object, so the model array is not reassigned; only RefreshData is called.
    /// </summary>
    private void OnEditPrivilegeSetClicked(object? sender, EventArgs e)
    {
        var selectedPrivilegeSet = this.privilegeSetsTableViewController?.GetSelectedPrivilegeSet();
        
        if (selectedPrivilegeSet == null)
        {
            var alert = new NSAlert
            {
                MessageText = MsgResources.PleaseSelectPrivilegeSetFirst ?? "Please select a privilege set first.",
                AlertStyle = NSAlertStyle.Informational
            };
            alert.RunModal();
            return;
        }
        
        var pamConnection = this.ConnectionModel.Connection.PAMProvider;

        // Uses the same rule as the add handler for showing group assignments.
        var showGroupAssignments = this.Engine.DataSource.IsBrarovan || pamConnection.JitElevation.AssociatePrivilegeSetsWithEntries;

        var editController = new EditJitPrivilegeSetController(
            this.Engine,
            this.ConnectionModel.Connection,
            selectedPrivilegeSet,
            pamConnection.JitElevation.AuthorizedGroups,
            showGroupAssignments);

        var result = DialogHelper.RunSheetForController(editController);
        
        if (result == System.Windows.Forms.DialogResult.OK)
        {
            editController.SaveChanges();
            this.privilegeSetsTableViewController?.RefreshData();
        }
    }

    /// <summary>
    /// Only the display-name button title depends on the groups selection.
    /// </summary>
    private void OnGroupsSelectionChanged(NSNotification notification)
    {
        this.UpdateButtonStates();
    }
    
    private void OnPrivilegeSetsChanged(object? sender, EventArgs e)
    {
        this.UpdatePrivilegeSetsVisibility();
    }

    /// <summary>
    /// Edit and delete are enabled only when the privilege-sets checkbox is on and a set is
    /// selected. The add button is not changed here.
    /// </summary>
    private void OnPrivilegeSetsSelectionChanged(NSNotification notification)
    {
        var isEnabled = this.privilegeSetsCheckbox?.NativeButton.State == NSCellStateValue.On;
        var hasSelection = this.privilegeSetsTableViewController?.GetSelectedPrivilegeSet() != null;
        
        if (this.editPrivilegeSetButton?.NativeButton != null)
            this.editPrivilegeSetButton.NativeButton.Enabled = isEnabled && hasSelection;
        if (this.deletePrivilegeSetButton?.NativeButton != null)
            this.deletePrivilegeSetButton.NativeButton.Enabled = isEnabled && hasSelection;
    }

    /// <summary>
    /// Merges the dialog's selection into the current groups by ExternalId. For example, current
    /// {A, B} and selected {B, C} gives {B, C}: A is dropped, the existing B object is kept along
    /// with its display name, and C is appended from the dialog.
    /// </summary>
    private void OnSelectGroupsClicked(object? sender, EventArgs e)
    {
        var pamConnection = this.ConnectionModel.Connection.PAMProvider;
        var currentGroups = new List<PamJitGroup>(pamConnection.JitElevation.AuthorizedGroups);

        var selectController = new SelectJitGroupsController(this.Engine, this.ConnectionModel.Connection, currentGroups);

        var result = DialogHelper.RunSheetForController(selectController);
        
        if (result == System.Windows.Forms.DialogResult.OK)
        {
            // Called before SelectedGroups is read, so the dialog's selection is gathered into
            // that list first.
            selectController.CollectSelectedGroupsIfNeeded();
            var selectedGroups = selectController.SelectedGroups;
            
            var selectedIds = selectedGroups.Select(g => g.ExternalId).ToHashSet();
            // Removes every current group whose ExternalId is not among the selected ones.
            currentGroups.RemoveAll(g => !selectedIds.Contains(g.ExternalId));
            
            var existingIds = currentGroups.Select(g => g.ExternalId).ToHashSet();
            // Adds only the selected groups not already present, so existing entries are not
            // duplicated.
            currentGroups.AddRange(selectedGroups.Where(g => !existingIds.Contains(g.ExternalId)));
            
            pamConnection.JitElevation.AuthorizedGroups = currentGroups.ToArray();
            
            this.groupsTableViewController?.UpdateData(pamConnection.JitElevation.AuthorizedGroups);
            this.UpdateButtonStates();
        }
    }

    /// <summary>
    /// Converts the number in the delay field when the unit popup changes, so the duration stays
    /// about the same.
    /// </summary>
    private void OnTimeUnitChanged(object? sender, EventArgs e)
    {
        if (this.delayField == null || this.timeUnitPopup == null)
            return;
        
        var currentValue = this.delayField.NativeTextField.IntValue;
        var newTag = this.timeUnitPopup.NativeButton.SelectedTag;
        // Choosing the unit already applied returns early, so the value is not converted twice.
        if (newTag == this.selectedTimeUnitTag)
            return;
        this.selectedTimeUnitTag = newTag;
        
        // Convert value based on the change in units
        if (newTag == 60) // Changed to Minutes
        {
            // Convert from seconds to minutes
            var minutesValue = currentValue / 60;
            // Division truncates: 150 seconds becomes 2 minutes, and 30 seconds becomes 0, then is
            // raised to 1 so a nonzero delay does not become zero. Zero stays zero.
            if (minutesValue == 0 && currentValue > 0)
                minutesValue = 1;
            this.delayField.NativeTextField.IntValue = minutesValue;
        }
        else if (newTag == 1) // Changed to Seconds
        {
            // Convert from minutes to seconds
            var secondsValue = currentValue * 60;
            // Minutes to seconds is exact; for example, 3 becomes 180.
            this.delayField.NativeTextField.IntValue = secondsValue;
        }
    }
    
    /// <summary>
    /// Shows a dialog for entering group/account location values
    /// </summary>
    private string? ShowOUInputDialog(string title, string message, string defaultValue)
    {
        // Shows a modal alert with a text field as its accessory view. It returns the trimmed text
        // on OK and null on Cancel or blank input, so callers treat both the same way and leave
        // the value unchanged.
        var alert = new NSAlert
        {
            MessageText = title,
            InformativeText = message,
            AlertStyle = NSAlertStyle.Informational
        };
        alert.AddButton(UIResources.lblOk ?? "OK");
        alert.AddButton(UIResources.lblCancel ?? "Cancel");

        var inputField = new NSTextField(new CGRect(0, 0, 400, 24))
        {
            StringValue = defaultValue,
            PlaceholderString = "CN=Users,DC=example,DC=com"
        };
        alert.AccessoryView = inputField;
        // Making the input field the initial first responder lets the user type without clicking
        // into it first.
        alert.Window.InitialFirstResponder = inputField;

        var response = alert.RunModal();
        if (response == 1000) // First button (OK)
        {
            var value = inputField.StringValue.Trim();
            // Whitespace-only input is trimmed to empty and returned as null, just like Cancel.
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        return null;
    }
    
    /// <summary>
    /// Updates button states based on selection
    /// </summary>
    private void UpdateButtonStates()
    {
        // Only the title of the display-name button is updated here. It reads "Edit" when the
        // selected group already has a non-empty DisplayName, and "Add" otherwise or when nothing
        // is selected.
        var selectedGroup = this.groupsTableViewController?.GetSelectedGroup();
        
        // Update title based on selection
        if (this.addDisplayNameButton != null)
        {
            var hasDisplayName = selectedGroup != null && !string.IsNullOrEmpty(selectedGroup.DisplayName);
            this.addDisplayNameButton.NativeButton.Title = hasDisplayName 
                ? UIResources.lblEditDisplayName ?? "Edit display name"
                : UIResources.lblAddDisplayName ?? "Add display name";
        }
    }
    
    /// <summary>
    /// Sets the preferred size to the grid's minimum size plus 44 points when the banner is shown,
    /// then pins the banner to the top. For example, a 600×300 grid with the banner shown gives
    /// 600×344, with the banner at y 300 and width 580.
    /// </summary>
    private void UpdateLayout()
    {
        if (this.grid != null)
        {
            // Calculate size based on visible content
            var minSize = this.grid.GetMinimumSize(false, true);
            
            // Add banner height if visible
            var bannerHeight = (this.banner?.Hidden == false) ? 44 : 0;
            // A banner whose field is null counts as not shown, since the comparison with false
            // fails, and adds no height.
            var viewHeight = minSize.Height + bannerHeight;
            
            this.View.PreferredSize = new CGSize(minSize.Width, viewHeight);
            
            // Position banner at top if visible
            if (this.banner != null)
            {
                // With AppKit's upward y axis, viewHeight - 44 puts the banner at the top. Its
                // width is 20 points less than the grid's.
                this.banner.Frame = new CGRect(0, viewHeight - 44, minSize.Width - 20, 44);
            }
        }
    }
    
    /// <summary>
    /// Computes the enabled state of the privilege-sets area from the checkbox alone, treating a
    /// missing checkbox as off. It then applies that state to the table's alpha and enablement and
    /// to the three toolbar buttons.
    /// </summary>
    private void UpdatePrivilegeSetsVisibility()
    {
        var isEnabled = this.privilegeSetsCheckbox != null && this.privilegeSetsCheckbox.NativeButton.State == NSCellStateValue.On;
        
        // Dim table view when disabled
        if (this.privilegeSetsTableView != null)
        {
            this.privilegeSetsTableView.AlphaValue = isEnabled ? 1.0f : 0.5f;
            // Enable/disable the table view interactions
            if (this.privilegeSetsTableView is NSScrollView scrollView 
                && scrollView.DocumentView is NSTableView tableView)
            {
                tableView.Enabled = isEnabled;
            }
        }

        // Update toolbar button states
        var hasSelection = this.privilegeSetsTableViewController?.GetSelectedPrivilegeSet() != null;
        
        if (this.addPrivilegeSetButton != null)
            this.addPrivilegeSetButton.NativeButton.Enabled = isEnabled;
        if (this.editPrivilegeSetButton != null)
            this.editPrivilegeSetButton.NativeButton.Enabled = isEnabled && hasSelection;
        if (this.deletePrivilegeSetButton != null)
            this.deletePrivilegeSetButton.NativeButton.Enabled = isEnabled && hasSelection;
        
        // Update content size after visibility changes
        this.UpdateLayout();
    }

    /// <summary>
    /// For a new connection it shows the banner and hides all three boxes. For an existing
    /// connection it hides the banner, shows groups and privilege sets, and shows the advanced box
    /// only for an Active Directory PAM provider.
    /// </summary>
    private void UpdateSectionsVisibility()
    {
        // Show banner only when creating new connection
        if (this.banner != null)
            this.banner.Hidden = !this.IsNew;
        
        // Disable/hide form sections when IsNew is true
        if (this.groupsBox != null)
            this.groupsBox.Visible = !this.IsNew;
        
        if (this.privilegeSetsBox != null)
            this.privilegeSetsBox.Visible = !this.IsNew;
        
        // Advanced section is visible only for Active Directory provider and when not new
        if (this.advancedBox != null)
        {
            // The null-conditional chain yields false when the connection or provider is missing,
            // which hides the advanced box.
            var isActiveDirectory = this.ConnectionModel?.Connection?.PAMProvider?.PamType == PamConnectionType.ActiveDirectory;
            this.advancedBox.Visible = !this.IsNew && isActiveDirectory;
        }
        
        // Update window size using helper method
        this.UpdateLayout();
    }
}
