/*
 * A macOS dialog controller for granting data source rights to several users, roles and
 * applications at once. LoadData fills availableList, and AwakeFromNib wires one checkbox per
 * right, the two table data sources and the observers. Entries move between availableList and
 * assignedList either by double-click, where the handlers change the lists and then rebuild both
 * tables, or by drag and drop, where the nested data source changes the array controllers first
 * and ConfirmDragAndDrop then brings the lists into line. The type filter and the search text
 * apply only to the available table. On OK the controller exposes the assigned identifiers as
 * Roles and the checked rights as Rights.
 */
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client
{
    /// <summary>
    /// Registering the class with the Objective-C runtime under this name lets the nib instantiate
    /// it and resolve its outlets.
    /// </summary>
    [Register("BatchGrantDataSourcePermissionViewController")]
    public class BatchGrantDataSourcePermissionViewController : BaseViewController
    {
        /// <summary>
        /// Pasteboard type that WriteRows writes under and both tables register for; a drag
        /// carrying any other type gives AcceptDrop no data to read.
        /// </summary>
        private static readonly string DRAG_UTI = "com.daldevel.BatchGrantDataSourcePermissionView.drag";

        /// <summary>
        /// Filled by InitPermissionCheck in the order of the calls in AwakeFromNib;
        /// GetSelectedSecurityRoleRights walks it in that order.
        /// </summary>
        private readonly List<NSButton> permissionList = new List<NSButton>();
        /// <summary>
        /// Stays null until the getter first runs or LoadData assigns a narrowed list through the
        /// property setter.
        /// </summary>
        private NSArray availablePermissionFilterType = null;
        private string searchText;
        /// <summary>
        /// Entries the rights will be granted to; GetRolesList reads it, and the double-click
        /// handlers and ConfirmDragAndDrop move models in and out of it.
        /// </summary>
        private readonly List<UnifiedEntityModel> assignedList = new List<UnifiedEntityModel>();
        /// <summary>
        /// Every loaded entry that is not assigned, kept unfiltered; Filter derives the subset the
        /// available table actually shows.
        /// </summary>
        private readonly List<UnifiedEntityModel> availableList = new List<UnifiedEntityModel>();

        public BatchGrantDataSourcePermissionViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchGrantDataSourcePermissionViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Constructor used from code; it loads the view from the nib of the given name in the main
        /// bundle.
        /// </summary>
        public BatchGrantDataSourcePermissionViewController(ConnectionEngine engine)
            : base(engine, "BatchGrantDataSourcePermissionView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Set only in OnBeforeOKClick, so it is null until OK has been pressed once.
        /// </summary>
        public SecurityRoleDataSourceRight[] Rights { get; private set; }

        /// <summary>
        /// Identifiers from GetRolesList, captured alongside Rights when OK is pressed.
        /// </summary>
        public string[] Roles { get; private set; }

        public new BatchGrantDataSourcePermissionView View
        {
            get
            {
                return (BatchGrantDataSourcePermissionView)base.View;
            }
        }

        /// <summary>
        /// Backs tvSelected; its selectionIndexes are observed in AssignControls to re-evaluate the
        /// OK button.
        /// </summary>
        [Outlet]
        NSArrayController acAssigned { get; set; }

        /// <summary>
        /// Backs tvUsersAndRoles; its content is rebuilt from Filter() each time the search text or
        /// filter type changes.
        /// </summary>
        [Outlet]
        NSArrayController acAvailable { get; set; }

        /// <summary>
        /// Key-value compliant list of filter choices for the bound type selector; the getter
        /// creates it lazily, and the setter raises the change notifications so the bound control
        /// reloads.
        /// </summary>
        [Export("availablePermissionFilterType")]
        NSArray AvailablePermissionFilterType 
        {
            get
            {
                if (this.availablePermissionFilterType == null)
                {
                    availablePermissionFilterType = UIHelper.GetEnumValues<PermissionFilterType>();
                }

                return availablePermissionFilterType;
            }

            set
            {
                this.WillChangeValue("availablePermissionFilterType");

                availablePermissionFilterType = value;

                this.DidChangeValue("availablePermissionFilterType");
            }
        }

        /// <summary>
        /// Bound to the search field; setting it re-filters the available table at once.
        /// </summary>
        [Export("searchText")]
        string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                this.WillChangeValue("searchText");

                this.searchText = value;

                this.DidChangeValue("searchText");

                FilterAvailable();
            }
        }

        /// <summary>
        /// Write-only binding; the choice is stored in the shared option extension rather than in a
        /// field, so Filter reads it from there. A null value, or one whose number is not a defined
        /// PermissionFilterType, is stored as All.
        /// </summary>
        [Export("selectedPermissionFilterType")]
        EnumValueModel SelectedPermissionFilterType 
        {
            set
            {
                this.WillChangeValue("selectedPermissionFilterType");

                if (value == null || !Enum.IsDefined(typeof(PermissionFilterType), value.Value))
                {
                    OptionManager.OptionExtension.PermissionFilterType = PermissionFilterType.All;
                }
                else
                {
                    OptionManager.OptionExtension.PermissionFilterType = (PermissionFilterType)value.Value;
                }

                this.DidChangeValue("selectedPermissionFilterType");

                // Runs after the option is stored, because Filter reads the stored option.
                FilterAvailable();
            }
        }

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSButton chkActivityLogs { get; set; }

        [Outlet]
        NSButton chkAddInRoot { get; set; }

        [Outlet]
        NSButton chkAdministrationLogs { get; set; }

        [Outlet]
        NSButton chkBuiltInTools { get; set; }

        [Outlet]
        NSButton chkCheckIn { get; set; }

        [Outlet]
        NSButton chkConsoleManagement { get; set; }

        [Outlet]
        NSButton chkDeletedEntries { get; set; }

        [Outlet]
        NSButton chkExport { get; set; }

        [Outlet]
        NSButton chkFlagAsClosed { get; set; }

        [Outlet]
        NSButton chkImport { get; set; }

        [Outlet]
        NSButton chkLicenses { get; set; }

        [Outlet]
        NSButton chkMacro { get; set; }

        [Outlet]
        NSButton chkPasswordPolicies { get; set; }

        [Outlet]
        NSButton chkRemoteTools { get; set; }

        [Outlet]
        NSButton chkReports { get; set; }

        [Outlet]
        NSButton chkSystemImage { get; set; }

        [Outlet]
        NSButton chkSystemsSettings { get; set; }

        [Outlet]
        NSButton chkTemplates { get; set; }

        [Outlet]
        NSButton chkUsers { get; set; }

        [Outlet]
        NSButton chkVaults { get; set; }

        [Outlet]
        NSButton chkVaultSettings { get; set; }

        [Outlet]
        NSButton chkWebManagement { get; set; }

        [Outlet]
        NSTableView tvSelected { get; set; }

        [Outlet]
        NSTableView tvUsersAndRoles { get; set; }

        /// <summary>
        /// Disposes each outlet and clears its reference, skipping any outlet that was never
        /// connected.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acAssigned != null)
            {
                acAssigned.Dispose();
                acAssigned = null;
            }

            if (acAvailable != null)
            {
                acAvailable.Dispose();
                acAvailable = null;
            }

            if (chkActivityLogs != null)
            {
                chkActivityLogs.Dispose();
                chkActivityLogs = null;
            }

            if (chkAddInRoot != null)
            {
                chkAddInRoot.Dispose();
                chkAddInRoot = null;
            }

            if (chkAdministrationLogs != null)
            {
                chkAdministrationLogs.Dispose();
                chkAdministrationLogs = null;
            }

            if (chkBuiltInTools != null)
            {
                chkBuiltInTools.Dispose();
                chkBuiltInTools = null;
            }

            if (chkCheckIn != null)
            {
                chkCheckIn.Dispose();
                chkCheckIn = null;
            }

            if (chkConsoleManagement != null)
            {
                chkConsoleManagement.Dispose();
                chkConsoleManagement = null;
            }

            if (chkDeletedEntries != null)
            {
                chkDeletedEntries.Dispose();
                chkDeletedEntries = null;
            }

            if (chkExport != null)
            {
                chkExport.Dispose();
                chkExport = null;
            }

            if (chkSystemImage != null)
            {
                chkSystemImage.Dispose();
                chkSystemImage = null;
            }

            if (chkFlagAsClosed != null)
            {
                chkFlagAsClosed.Dispose();
                chkFlagAsClosed = null;
            }

            if (chkImport != null)
            {
                chkImport.Dispose();
                chkImport = null;
            }

            if (chkLicenses != null)
            {
                chkLicenses.Dispose();
                chkLicenses = null;
            }

            if (chkMacro != null)
            {
                chkMacro.Dispose();
                chkMacro = null;
            }

            if (chkPasswordPolicies != null)
            {
                chkPasswordPolicies.Dispose();
                chkPasswordPolicies = null;
            }

            if (chkRemoteTools != null)
            {
                chkRemoteTools.Dispose();
                chkRemoteTools = null;
            }

            if (chkReports != null)
            {
                chkReports.Dispose();
                chkReports = null;
            }

            if (chkSystemsSettings != null)
            {
                chkSystemsSettings.Dispose();
                chkSystemsSettings = null;
            }

            if (chkTemplates != null)
            {
                chkTemplates.Dispose();
                chkTemplates = null;
            }

            if (chkUsers != null)
            {
                chkUsers.Dispose();
                chkUsers = null;
            }

            if (chkVaults != null)
            {
                chkVaults.Dispose();
                chkVaults = null;
            }

            if (chkVaultSettings != null)
            {
                chkVaultSettings.Dispose();
                chkVaultSettings = null;
            }

            if (chkWebManagement != null)
            {
                chkWebManagement.Dispose();
                chkWebManagement = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tvSelected != null)
            {
                tvSelected.Dispose();
                tvSelected = null;
            }

            if (tvUsersAndRoles != null)
            {
                tvUsersAndRoles.Dispose();
                tvUsersAndRoles = null;
            }
        }

        /// <summary>
        /// Order matters here: the checkboxes are tagged and observed before anything else,
        /// LoadData must fill availableList before AssignControls binds the tables, and the
        /// available table is first filled with every loaded entry instead of going through
        /// Filter().
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Image = ImageResources.DashboardRolesLarge;
            this.hvHeader.Title = UIResources.lblGrantAccess;

            // Each call ties a checkbox to one right, so adding a right to the dialog needs a new
            // outlet and a new call here.
            InitPermissionCheck(chkImport, SecurityRoleDataSourceRight.Import);
            InitPermissionCheck(chkExport, SecurityRoleDataSourceRight.Export);
            InitPermissionCheck(chkAddInRoot, SecurityRoleDataSourceRight.AddInRoot);
            InitPermissionCheck(chkVaultSettings, SecurityRoleDataSourceRight.EditDataSourceSettings);
            InitPermissionCheck(chkActivityLogs, SecurityRoleDataSourceRight.ViewActivityLogs);
            InitPermissionCheck(chkReports, SecurityRoleDataSourceRight.ViewReports);
            InitPermissionCheck(chkDeletedEntries, SecurityRoleDataSourceRight.ManageRecycleBin);
            InitPermissionCheck(chkAdministrationLogs, SecurityRoleDataSourceRight.ViewAdministrationLogs);
            InitPermissionCheck(chkCheckIn, SecurityRoleDataSourceRight.CheckInCheckOutEntries);
            InitPermissionCheck(chkFlagAsClosed, SecurityRoleDataSourceRight.FlagSessionLogsAsClosed);
            InitPermissionCheck(chkConsoleManagement, SecurityRoleDataSourceRight.UseConsoleManagement);
            InitPermissionCheck(chkBuiltInTools, SecurityRoleDataSourceRight.UseBuiltinTools);
            InitPermissionCheck(chkMacro, SecurityRoleDataSourceRight.UseMacroAndScripting);
            InitPermissionCheck(chkRemoteTools, SecurityRoleDataSourceRight.UseInteractiveTools);
            InitPermissionCheck(chkWebManagement, SecurityRoleDataSourceRight.UseWebManagement);
            InitPermissionCheck(chkTemplates, SecurityRoleDataSourceRight.ManageTemplateSettings);
            InitPermissionCheck(chkPasswordPolicies, SecurityRoleDataSourceRight.ManagePasswordPolicies);
            InitPermissionCheck(chkSystemImage, SecurityRoleDataSourceRight.SetSystemImage);
            InitPermissionCheck(chkUsers, SecurityRoleDataSourceRight.ViewUsers);
            InitPermissionCheck(chkVaults, SecurityRoleDataSourceRight.ViewDataSources);
            InitPermissionCheck(chkLicenses, SecurityRoleDataSourceRight.ViewDataSourceLicenses);
            InitPermissionCheck(chkSystemsSettings, SecurityRoleDataSourceRight.ViewSystemSettings);

            LoadData();
            AssignControls();

            BuildTable(acAvailable, availableList.ToArray());
            // An empty index set clears whatever the array controller selected by default, so no
            // row starts out selected.
            acAvailable.SelectionIndexes = new NSIndexSet();
        }

        /// <summary>
        /// The base check runs first and can veto. Roles and Rights are captured even when the
        /// result is false, and an empty result for either keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            this.Roles = GetRolesList();
            this.Rights = GetSelectedSecurityRoleRights();

            if (this.Roles.Count() < 1 || this.Rights.Count() < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the base refuses, the handlers and data sources stay attached; otherwise the
        /// double-click handlers are detached and the data sources dropped, undoing AssignControls.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            tvUsersAndRoles.DoubleClick -= tvUsersAndRoles_DoubleClick;
            tvSelected.DoubleClick -= tvSelected_DoubleClick;

            tvUsersAndRoles.DataSource = null;
            tvSelected.DataSource = null;

            return true;
        }

        /// <summary>
        /// Each table gets its own data source whose own and other controllers are swapped, so a
        /// drop onto one table pulls the dragged rows out of the other one.
        /// </summary>
        private void AssignControls()
        {
            tvUsersAndRoles.DoubleClick += tvUsersAndRoles_DoubleClick;
            tvSelected.DoubleClick += tvSelected_DoubleClick;

            tvUsersAndRoles.DataSource = new SecurityBatchPermissionsViewDataSource(this, acAvailable, acAssigned);
            tvSelected.DataSource = new SecurityBatchPermissionsViewDataSource(this, acAssigned, acAvailable);

            tvUsersAndRoles.RegisterForDraggedTypes(new string[] { DRAG_UTI });
            tvSelected.RegisterForDraggedTypes(new string[] { DRAG_UTI });

            // Key-value observing reports selection changes on the assigned controller, and
            // RolesChanged then recomputes whether OK may be pressed.
            this.ObservingHandler.StartObserving(acAssigned, "selectionIndexes", NSKeyValueObservingOptions.New, RolesChanged);

            // OK starts disabled because nothing is assigned or checked yet; RolesChanged turns it
            // on later.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// Only the available side is filtered; the assigned table always shows the whole of
        /// assignedList.
        /// </summary>
        private void BuildAllTables()
        {
            BuildTable(acAvailable, Filter());
            BuildTable(acAssigned, assignedList.ToArray());
        }

        /// <summary>
        /// Replaces the controller's content with a new array holding the same model objects, so
        /// the table redraws without copying any model.
        /// </summary>
        private void BuildTable(NSArrayController controller, UnifiedEntityModel[] modelsToDisplay)
        {
            NSMutableArray arr = new NSMutableArray();

            foreach (UnifiedEntityModel model in modelsToDisplay)
            {
                arr.Add(model);
            }

            controller.Content = arr;
        }

        /// <summary>
        /// Brings the two lists into line after AcceptDrop has already moved the objects between
        /// the array controllers. Each list is treated as a toggle: if it holds none of the
        /// transferred IDs the models are added, otherwise the matching entries are removed. For
        /// example, dragging role R from available to assigned removes R from availableList, which
        /// held it, and adds R to assignedList, which did not.
        /// </summary>
        private void ConfirmDragAndDrop(NSObject[] transferred)
        {
            List<UnifiedEntityModel> transferredModels = new List<UnifiedEntityModel>();

            foreach (NSObject transferredObject in transferred)
            {
                // Anything that is not a model is left out, so only entity models reach the lists.
                if (transferredObject is UnifiedEntityModel roleModel)
                {
                    transferredModels.Add(roleModel);
                }
            }

            var availableSelection = availableList
                .Where(entity => transferredModels.Any(model => model.ID == entity.ID))
                .ToArray();

            // ToArray never yields null, so the length check is what decides between adding and
            // removing here.
            if (availableSelection == null || availableSelection.Length == 0)
            {
                availableList.AddRange(transferredModels);
            }
            else
            {
                foreach (var entity in availableSelection)
                {
                    availableList.Remove(entity);
                }
            }

            var assignedSelection = assignedList
                .Where(entity => transferredModels.Any(model => model.ID == entity.ID))
                .ToArray();

            if (assignedSelection == null || assignedSelection.Length == 0)
            {
                assignedList.AddRange(transferredModels);
            }
            else
            {
                foreach (var entity in assignedSelection)
                {
                    assignedList.Remove(entity);
                }
            }
        }

        /// <summary>
        /// Works on a copy of availableList, so filtering never changes the list itself. All, or
        /// any value without a case below, passes every entry through.
        /// </summary>
        private UnifiedEntityModel[] Filter()
        {
            UnifiedEntityModel[] users = this.availableList.ToArray();

            switch (OptionManager.OptionExtension.PermissionFilterType)
            {
                case PermissionFilterType.Users:
                    // Plain users are the entries that are neither roles nor applications.
                    users = users.Where(entity => !entity.IsRole && !entity.IsApplication).ToArray();
                    break;
                case PermissionFilterType.Roles:
                    users = users.Where(entity => entity.IsRole).ToArray();
                    break;
                case PermissionFilterType.Applications:
                    users = users.Where(entity => entity.IsApplication).ToArray();
                    break;
            }

            // The search is a case-insensitive substring match on Name, so "adm" matches
            // "Administrators"; an empty or null search text skips this step.
            if (!string.IsNullOrEmpty(SearchText))
            {
                users = users.Where(u =>
                    u.Name.ToLower().Contains(SearchText.ToLower())).ToArray();
            }

            return users;
        }

        private void FilterAvailable()
        {
            BuildTable(acAvailable, Filter());
        }

        /// <summary>
        /// Collects the Role identifier of each assigned entry and skips null entries, so the
        /// result can be shorter than assignedList.
        /// </summary>
        private string[] GetRolesList()
        {
            List<string> rolesList = new List<string>();

            foreach (UnifiedEntityModel unified in assignedList)
            {
                if(unified != null)
                {
                    rolesList.Add(unified.Role);
                }
            }

            return rolesList.ToArray();
        }

        /// <summary>
        /// Rights are read back from each checked box's Tag, which InitPermissionCheck set to the
        /// right's numeric value, in the order the checkboxes were registered.
        /// </summary>
        private SecurityRoleDataSourceRight[] GetSelectedSecurityRoleRights()
        {
            List<SecurityRoleDataSourceRight> rights = new List<SecurityRoleDataSourceRight>();

            foreach (NSButton check in this.permissionList)
            {
                if (check.State == NSCellStateValue.On)
                {
                    // The cast back to the enum is only meaningful because InitPermissionCheck
                    // stored the enum's value in Tag.
                    int pval = (int)check.Tag;

                    rights.Add((SecurityRoleDataSourceRight)pval);
                }
            }

            return rights.ToArray();
        }

        /// <summary>
        /// Besides labelling and clearing the box, this observes the cell's state, so each check or
        /// uncheck runs RolesChanged and updates the OK button.
        /// </summary>
        private void InitPermissionCheck(NSButton check, SecurityRoleDataSourceRight right)
        {
            check.Tag = (int)right;
            check.Title = LocalizationManager.GetEnumText(right);
            check.State = NSCellStateValue.Off;
            this.ObservingHandler.StartObserving(check.Cell, "state", NSKeyValueObservingOptions.New, RolesChanged);
            permissionList.Add(check);
        }

        /// <summary>
        /// Builds availableList as roles first, then users, then applications, each wrapped in the
        /// same model type. When the application list is null or empty, the filter choices are
        /// rebuilt by passing Applications to GetEnumValues, through the setter, so the bound
        /// selector is notified.
        /// </summary>
        private void LoadData()
        {
            var srcSource = ConnectionManager.DataSource.Context;
            var roles = srcSource.Role.GetAllRoles(false, false);
            // GetUsersList may yield null, and the ?. only guards the ToArray call. The loop below
            // is skipped when there is no array.
            var users = srcSource.User.GetUsersList(true)?.ToArray();
            var apps = srcSource.User.GetApplications(true);

            foreach (var role in roles)
            {
                // Role models take their ID, name and Role identifier from the role entity.
                this.availableList.Add(new UnifiedEntityModel(role));
            }

            if (users != null)
            foreach (var user in users)
            {
                // The false flag marks these as ordinary users, so Name, Type and Image take the
                // user branches.
                this.availableList.Add(new UnifiedEntityModel(user, false));
            }

            if (apps != null)
            {
                if ((apps.Length == 0))
                {
                    // This only replaces the filter choices; an empty application list leaves
                    // availableList unchanged.
                    AvailablePermissionFilterType = UIHelper.GetEnumValues<PermissionFilterType>(new PermissionFilterType[] { PermissionFilterType.Applications });
                }

                foreach (var application in apps)
                {
                    // The true flag makes the model report itself as an application, which
                    // switches Name and Descript to the application's fields.
                    this.availableList.Add(new UnifiedEntityModel(application, true));
                }
            }
            else
            {
                AvailablePermissionFilterType = UIHelper.GetEnumValues<PermissionFilterType>(new PermissionFilterType[] { PermissionFilterType.Applications });
            }
        }

        /// <summary>
        /// OK is enabled only when at least one right is checked and at least one entry is
        /// assigned; with no dialog host attached, nothing happens.
        /// </summary>
        private void RolesChanged()
        {
            if (DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = GetSelectedSecurityRoleRights().Count() >= 1 && GetRolesList().Count() >= 1;
            }
        }

        /// <summary>
        /// Moves each selected assigned entry back to availableList, matched by ID rather than by
        /// reference, then rebuilds both tables. A selected object that is not an entity model ends
        /// the handler at once, skipping the rebuild for the moves already made.
        /// </summary>
        void tvSelected_DoubleClick(object sender, EventArgs e)
        {
            if (acAssigned.SelectedObjects == null || acAssigned.SelectedObjects.Length == 0)
            {
                return;
            }

            foreach (var selectedObject in acAssigned.SelectedObjects)
            {
                if (!(selectedObject is UnifiedEntityModel selected))
                {
                    return;
                }

                // The lookup goes by ID because the table shows the controller's objects, and the
                // list entry with the same ID is the one that has to move.
                UnifiedEntityModel unified = this.assignedList.FirstOrDefault(model => model.ID == selected.ID);

                this.assignedList.Remove(unified);
                this.availableList.Add(unified);
            }

            BuildAllTables();
        }

        /// <summary>
        /// Mirror of tvSelected_DoubleClick: selected available entries move to assignedList by ID,
        /// and both tables are rebuilt so the active filter still applies to what remains
        /// available.
        /// </summary>
        void tvUsersAndRoles_DoubleClick(object sender, EventArgs e)
        {
            if (acAvailable.SelectedObjects == null || acAvailable.SelectedObjects.Length == 0)
            {
                return;
            }

            foreach (var selectedObject in acAvailable.SelectedObjects)
            {
                if (!(selectedObject is UnifiedEntityModel selected))
                {
                    return;
                }

                UnifiedEntityModel unified = this.availableList.FirstOrDefault(model => model.ID == selected.ID); 

                this.availableList.Remove(unified);
                this.assignedList.Add(unified);
            }

            BuildAllTables();
        }

        /// <summary>
        /// Drag-and-drop source for one table. WriteRows stores the dragged row indexes and
        /// remembers which table began the drag, and AcceptDrop on the other table unarchives those
        /// indexes, moves the matching objects from the other controller into its own, and asks the
        /// view controller to bring the lists into line.
        /// </summary>
        class SecurityBatchPermissionsViewDataSource : NSTableViewDataSource
        {
            readonly NSArrayController acOther;
            readonly NSArrayController acThis;
            readonly BatchGrantDataSourcePermissionViewController controller;

            /// <summary>
            /// Static, so both data source instances share it: it holds the Identifier of the table
            /// that started the current drag and is cleared after a completed drop.
            /// </summary>
            static string sender = string.Empty;

            public SecurityBatchPermissionsViewDataSource(BatchGrantDataSourcePermissionViewController controller, NSArrayController acThis, NSArrayController acOther)
            {
                this.controller = controller;
                this.acThis = acThis;
                this.acOther = acOther;
            }

            public override bool AcceptDrop(NSTableView tableView, INSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                NSData data = info.DraggingPasteboard.GetDataForType(DRAG_UTI);

                // A drop onto the table that wrote the rows is refused, so reordering within one
                // table is not possible.
                if (sender == tableView.Identifier)
                {
                    return false;
                }

                if (data == null)
                    return false;

                // The indexes are positions in the source table's arranged objects, which is why
                // they are applied to acOther and not to this controller.
                NSIndexSet indexes = NSKeyedUnarchiver.GetUnarchivedObject(new Class(typeof(NSIndexSet)), data, out NSError error) as NSIndexSet;

                // Selecting the dragged rows in the source controller turns the archived indexes
                // back into model objects through SelectedObjects.
                acOther.SelectionIndexes = indexes;

                var copySelection = acOther.SelectedObjects;
                var acThisArranged = acThis.ArrangedObjects();

                // Objects the target controller already arranges are left out, so a drop never
                // shows the same object twice in one table.
                NSObject[] diff = copySelection.Except(acThisArranged).ToArray();

                acOther.Remove(diff);
                foreach (var droppedObject in diff)
                {
                    if(droppedObject is UnifiedEntityModel roleModel)
                        acThis.AddObject(roleModel);
                }

                sender = string.Empty;

                // Both tables are reloaded before the lists are updated, and ConfirmDragAndDrop
                // receives only the objects that actually moved.
                controller.tvSelected.ReloadData();
                controller.tvUsersAndRoles.ReloadData();
                controller.ConfirmDragAndDrop(diff);

                return true;
            }

            /// <summary>
            /// A move is offered for every drop position, including drops back onto the source
            /// table; AcceptDrop is what refuses those.
            /// </summary>
            public override NSDragOperation ValidateDrop(NSTableView tableView, INSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                return NSDragOperation.Move;
            }

            /// <summary>
            /// Starts a drag: a null index set aborts it, and the source table is recorded only
            /// after the pasteboard has accepted the data.
            /// </summary>
            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                if (rowIndexes == null)
                {
                    return false;
                }

                // Only the index set is archived, not the models, so the drop side resolves the
                // rows against the source controller's current arrangement.
                NSData data = NSKeyedArchiver.GetArchivedData(rowIndexes);
                pboard.DeclareTypes(new string[] { DRAG_UTI }, this);

                if (!pboard.SetDataForType(data, DRAG_UTI))
                {
                    return false;
                }

                sender = tableView.Identifier;

                return true;
            }
        }

        /// <summary>
        /// Wraps a role, or a user that may be an application, behind one set of exported keys the
        /// tables bind to. Only one of the two wrapped fields is set, and IsRole decides which one
        /// every getter reads.
        /// </summary>
        class UnifiedEntityModel : NSObject
        {
            private readonly RoleEntity role = null;
            private readonly UserListItem user = null;

            public UnifiedEntityModel (UserListItem user, bool isApp = false)
            {
                this.user = user;
                this.IsRole = false;
                this.IsApplication = isApp;
            }

            public UnifiedEntityModel(RoleEntity role)
            {
                this.role = role;
                this.IsRole = true;
                this.IsApplication = false;
            }

            /// <summary>
            /// Reads the role's ID for role models and the user's ID otherwise; both move and drop
            /// matching compare this value.
            /// </summary>
            public Guid ID => this.IsRole ? role.ID : user.ID;

            /// <summary>
            /// Fixed by the constructors in practice: role models are never applications, and user
            /// models take it from the isApp argument.
            /// </summary>
            public bool IsApplication { get; set; }

            public bool IsRole { get; private set; }

            /// <summary>
            /// Applications show their FullName, roles their Display and users their Name.
            /// </summary>
            [Export("name")]
            public string Name
            {
                get
                {
                    if (this.IsApplication)
                    {
                        return user.FullName;
                    }

                    return this.IsRole ? role.Display : user.Name;
                }
            }

            /// <summary>
            /// Application models swap the user fields, showing Name here and FullName as the
            /// title; role models show the full name of the role's user account.
            /// </summary>
            [Export("description")]
            string Descript
            {
                get
                {
                    if (this.IsApplication)
                    {
                        return user.Name;
                    }

                    return this.IsRole ? role.UserAccount.FullName : user.FullName;
                }
            }

            /// <summary>
            /// Applications and roles use fixed SVG icons, while users get an avatar image built
            /// from their name and email fields.
            /// </summary>
            [Export("image")]
            NSImage Image
            {
                get
                {
                    if (this.IsApplication)
                    {
                        return ImageResources.GetSvgSmallImage("CommandLine", ImagePaletteType.Palette5);
                    }

                    return this.IsRole ?
                        ImageResources.GetSvgSmallImage("Roles", ImagePaletteType.Palette5) :
                        AvatarManager.GetUserSmallImage(user.Name, user.Email, user.GravatarEmail);
                }
            }

            /// <summary>
            /// Localized label for the type column, chosen in the same order as the other getters:
            /// application first, then role, then user.
            /// </summary>
            [Export("type")]
            string Type
            {
                get
                {
                    if (this.IsApplication)
                    {
                        return UIResources.lblApplication;
                    }

                    return this.IsRole ? UIResources.lblUserGroup : UIResources.lblUser;
                }
            }

            /// <summary>
            /// This is the identifier handed back through Roles. With Brarovan or Hub it is the ID as a
            /// string; otherwise it is the group display name or the user name.
            /// </summary>
            public string Role
            {
                get
                {
                    // The data source kind is checked on every read, so the same model can give a
                    // different identifier if that kind changes between calls.
                    if(DataSourceManager.IsBrarovan || DataSourceManager.IsHub) return ID.ToString();

                    return this.IsRole ? this.role.Display : user.Name;
                }
            }
        }
    }
}
