/*
 * Shows the result of a user synchronization as four editable selections: users to add, delete,
 * license and unlicense. It also collects options for created and removed database users, then
 * applies the chosen changes. The constructor turns each result list into a display-name
 * dictionary with every entry selected. The Edit*List handlers let the operator uncheck entries
 * through a selection sheet. OnBeforeOKClick removes the unchecked entries from the shared result
 * object and runs the four processing phases on a background task, sending progress and the final
 * result dialog back to the UI thread through ThreadManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using Client.Scaffolds;
using Client.Views.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client.Views.Security
{
    /// <summary>
    /// Dialog content controller inside a DialogHost. Its OK button starts the synchronization, and
    /// the background task closes the host after the result dialog has been shown.
    /// </summary>
    public class UserSynchronizationViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// Data source of the engine, taken once in the constructor and queried by SetControlStates
        /// for the authentication features it supports.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Counts taken in the constructor after duplicates are dropped. They never change
        /// afterwards and serve as the denominators in the edit button titles, while the
        /// dictionaries shrink when OK is clicked.
        /// </summary>
        private readonly int totalUsersToAdd;
        private readonly int totalUsersToDelete;
        private readonly int totalUsersToLicense;
        private readonly int totalUsersToUnlicense;
        /// <summary>
        /// Keyed by user display name; the value records whether that user is still selected. Every
        /// key starts as true, the edit sheets overwrite the values, and OnBeforeOKClick removes
        /// the false keys along with their matching result entries.
        /// </summary>
        private readonly Dictionary<string, bool> usersToAdd = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> usersToDelete = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> usersToLicense = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> usersToUnlicense = new Dictionary<string, bool>();
        /// <summary>
        /// Result object whose Added, Deleted, Licensed and Unlicensed lists are edited in place by
        /// the constructor and by OnBeforeOKClick. Whatever remains in them is what the Process
        /// calls receive.
        /// </summary>
        private readonly Core.Objects.UserSyncAction userSyncAction;
        /// <summary>
        /// Caches for the pop-up button contents, filled on first read by their exported getters.
        /// </summary>
        private NSArray availableAuthentificationTypes;
        private NSArray availableOffboardingModes;
        /// <summary>
        /// Starts as SqlServerOnly, the same value the setter falls back to for a null or unknown
        /// selection.
        /// </summary>
        private ServerUserType authentificationType = ServerUserType.SqlServerOnly;
        private bool canEnableDatabaseUser;
        private bool canEnableIntegratedSecurity;
        /// <summary>
        /// Checkbox backing fields: createDatabaseUser starts checked and deleteDatabaseUser
        /// unchecked. Their current values go into the add and delete parameters when the
        /// background task builds them.
        /// </summary>
        private bool createDatabaseUser = true;
        private bool deleteDatabaseUser;
        private string editAddListBtnTitle;
        private string editDeleteListBtnTitle;
        private string editLicenseListBtnTitle;
        private string editUnlicenseListBtnTitle;
        /// <summary>
        /// Bound to the enabled state of every input control in LoadView. Set to false when
        /// synchronization starts, so nothing can be edited while the background task runs.
        /// </summary>
        private bool enabled = true;
        private bool integratedSecurity;
        /// <summary>
        /// Holds the enum's default value until the offboarding pop-up assigns a selection.
        /// </summary>
        private UserSyncOffboardingMode offboardingMode;
        private string progressLabelText;
        /// <summary>
        /// Size of the phase currently running. The background task resets it before each phase,
        /// and UpdateProgress uses it as the denominator of the progress text.
        /// </summary>
        private int syncCount;

        private Thread thread;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds one dictionary per result list, keyed by display name. Each loop walks a ToList
        /// snapshot, so the live list can be edited inside the loop. When TryAdd fails because a
        /// display name is already present, one of the duplicate entries is removed from the result
        /// list. For example, an Added list of three entries where two share a display name ends
        /// with two entries and totalUsersToAdd at 2. This way each name maps to one result entry
        /// when OnBeforeOKClick later matches by name.
        /// </summary>
        public UserSynchronizationViewController(ConnectionEngine engine, Core.Objects.UserSyncAction userSyncAction) : base(engine)
        {
            this.userSyncAction = userSyncAction;
            dataSource = Engine.DataSource;
            // Added holds pairs, so the key comes from the first item's display name.
            foreach (var item in userSyncAction.Result.Added.ToList())
                if (!usersToAdd.TryAdd(item.Item1.Display, true))
                    userSyncAction.Result.Added.Remove(item);
            foreach (var item in userSyncAction.Result.Deleted.ToList())
                if (!usersToDelete.TryAdd(item.Display, true))
                    userSyncAction.Result.Deleted.Remove(item);
            foreach (var item in userSyncAction.Result.Licensed.ToList())
                if (!usersToLicense.TryAdd(item.Display, true))
                    userSyncAction.Result.Licensed.Remove(item);
            foreach (var item in userSyncAction.Result.Unlicensed.ToList())
                if (!usersToUnlicense.TryAdd(item.Display, true))
                    userSyncAction.Result.Unlicensed.Remove(item);
            // Totals are read after deduplication, so they count distinct display names.
            totalUsersToAdd = usersToAdd.Count;
            totalUsersToDelete = usersToDelete.Count;
            totalUsersToLicense = usersToLicense.Count;
            totalUsersToUnlicense = usersToUnlicense.Count;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setter used when the pop-up selection changes. A null value or one outside
        /// ServerUserType falls back to SqlServerOnly. SetControlStates runs inside the
        /// change-notification pair, so both CanEnable flags are recomputed from the new type
        /// before observers are told.
        /// </summary>
        [Export("authentificationType")]
        EnumValueModel AuthentificationTypeValue
        {
            set
            {
                WillChangeValue("authentificationType");
                if (value == null || !Enum.IsDefined(typeof(ServerUserType), value.Value))
                    authentificationType = ServerUserType.SqlServerOnly;
                else
                    authentificationType = (ServerUserType) value.Value;
                SetControlStates();
                DidChangeValue("authentificationType");
            }
        }

        /// <summary>
        /// Built once from the types the data source reports as supported, so the pop-up offers
        /// only those; later reads return the cached array.
        /// </summary>
        [Export("availableAuthentificationTypes")]
        NSArray AvailableAuthentificationTypes
        {
            get
            {
                if (availableAuthentificationTypes == null)
                    availableAuthentificationTypes = UIHelper.GetEnumValuesIncluded<ServerUserType>(Engine.DataSource.Security.SupportedServerUserTypes());
                return availableAuthentificationTypes;
            }
        }

        /// <summary>
        /// Unlike the authentication list, every UserSyncOffboardingMode value is offered, with no
        /// filtering by data source.
        /// </summary>
        [Export("availableOffboardingModes")]
        NSArray AvailableOffboardingModes
        {
            get
            {
                if (availableOffboardingModes == null) availableOffboardingModes = UIHelper.GetEnumValues<UserSyncOffboardingMode>();
                return availableOffboardingModes;
            }
        }

        /// <summary>
        /// Assigned by SetControlStates. The setter raises change notifications, so key-value
        /// observers see each recomputation.
        /// </summary>
        [Export("canEnableDatabaseUser")]
        private bool CanEnableDatabaseUser
        {
            get => canEnableDatabaseUser;
            set
            {
                WillChangeValue("canEnableDatabaseUser");
                canEnableDatabaseUser = value;
                DidChangeValue("canEnableDatabaseUser");
            }
        }

        [Export("canEnableIntegratedSecurity")]
        private bool CanEnableIntegratedSecurity
        {
            get => canEnableIntegratedSecurity;
            set
            {
                WillChangeValue("canEnableIntegratedSecurity");
                canEnableIntegratedSecurity = value;
                DidChangeValue("canEnableIntegratedSecurity");
            }
        }

        [Export("createDatabaseUser")]
        private bool CreateDatabaseUser
        {
            get => createDatabaseUser;
            set
            {
                WillChangeValue("createDatabaseUser");
                createDatabaseUser = value;
                DidChangeValue("createDatabaseUser");
            }
        }

        [Export("deleteDatabaseUser")]
        private bool DeleteDatabaseUser
        {
            get => deleteDatabaseUser;
            set
            {
                WillChangeValue("deleteDatabaseUser");
                deleteDatabaseUser = value;
                DidChangeValue("deleteDatabaseUser");
            }
        }

        /// <summary>
        /// Title of the add button. Each assignment through this setter notifies the bound button,
        /// which is how LoadView and EditAddList change its caption.
        /// </summary>
        [Export("editAddListBtnTitle")]
        private string EditAddListBtnTitle
        {
            get => editAddListBtnTitle;
            set
            {
                WillChangeValue("editAddListBtnTitle");
                editAddListBtnTitle = value;
                DidChangeValue("editAddListBtnTitle");
            }
        }

        [Export("editDeleteListBtnTitle")]
        private string EditDeleteListBtnTitle
        {
            get => editDeleteListBtnTitle;
            set
            {
                WillChangeValue("editDeleteListBtnTitle");
                editDeleteListBtnTitle = value;
                DidChangeValue("editDeleteListBtnTitle");
            }
        }

        [Export("editLicenseListBtnTitle")]
        private string EditLicenseListBtnTitle
        {
            get => editLicenseListBtnTitle;
            set
            {
                WillChangeValue("editLicenseListBtnTitle");
                editLicenseListBtnTitle = value;
                DidChangeValue("editLicenseListBtnTitle");
            }
        }

        [Export("editUnlicenseListBtnTitle")]
        private string EditUnlicenseListBtnTitle
        {
            get => editUnlicenseListBtnTitle;
            set
            {
                WillChangeValue("editUnlicenseListBtnTitle");
                editUnlicenseListBtnTitle = value;
                DidChangeValue("editUnlicenseListBtnTitle");
            }
        }

        [Export("enabled")]
        private bool Enabled
        {
            get => enabled;
            set
            {
                WillChangeValue("enabled");
                enabled = value;
                DidChangeValue("enabled");
            }
        }

        [Export("integratedSecurity")]
        private bool IntegratedSecurity
        {
            get => integratedSecurity;
            set
            {
                WillChangeValue("integratedSecurity");
                integratedSecurity = value;
                DidChangeValue("integratedSecurity");
            }
        }

        /// <summary>
        /// Null or undefined selections fall back to DeleteDatabaseUsers. No control state depends
        /// on this value, so nothing else is recomputed here.
        /// </summary>
        [Export("offboardingMode")]
        EnumValueModel OffboardingModeValue
        {
            set
            {
                WillChangeValue("offboardingMode");
                if (value == null || !Enum.IsDefined(typeof(UserSyncOffboardingMode), value.Value))
                    offboardingMode = UserSyncOffboardingMode.DeleteDatabaseUsers;
                else
                    offboardingMode = (UserSyncOffboardingMode) value.Value;
                DidChangeValue("offboardingMode");
            }
        }

        /// <summary>
        /// Bound to the progress label and written through UpdateProgress on the UI thread.
        /// </summary>
        [Export("progressLabelText")]
        private string ProgressLabelText
        {
            get => progressLabelText;
            set
            {
                WillChangeValue("progressLabelText");
                progressLabelText = value;
                DidChangeValue("progressLabelText");
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Lays out a single grid box from top to bottom: the add section, the delete section,
        /// optional license and unlicense sections, then the progress label. Finally it sizes the
        /// view, places the grid under a header and renames the OK button.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            var grid = new UIGrid(Class.Name);
            var box = grid.CreateBox();

            var uiButtonCell_editAddListBtn = new UIButtonCell(string.Empty, 200, true);
            // All entries start selected, so both counts in the caption are equal; three users to
            // add give "(3/3)". EditAddList later rewrites it with the checked count.
            EditAddListBtnTitle = $"{BusinessResources.UserSyncResultType_Added} ({usersToAdd.Count}/{usersToAdd.Count})";
            // Hands the subscription helper both the attach and the detach delegate for the
            // button's Activated event, rather than subscribing with a bare +=.
            EventSubscriptionHandler.RegisterEventHandler(EditAddList,
                eventHandler => uiButtonCell_editAddListBtn.NativeButton.Activated += eventHandler,
                eventHandler => uiButtonCell_editAddListBtn.NativeButton.Activated -= eventHandler);
            // Caption and enabled state come from bindings, so later changes to
            // EditAddListBtnTitle or Enabled update the button without touching it directly.
            uiButtonCell_editAddListBtn.NativeButton.Bind("title", this, "self.editAddListBtnTitle", null);
            uiButtonCell_editAddListBtn.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateStandardRow(uiButtonCell_editAddListBtn);

            var uiPopUpButtonCell_authentificationType = new UIPopUpButtonCell(300);
            // content supplies the enum value objects, contentValues their text key for display,
            // and selectedObject sends the chosen object back through the exported setter.
            uiPopUpButtonCell_authentificationType.NativeButton.Bind("content", this, "self.availableAuthentificationTypes", null);
            uiPopUpButtonCell_authentificationType.NativeButton.Bind("contentValues", this, "self.availableAuthentificationTypes.text", null);
            uiPopUpButtonCell_authentificationType.NativeButton.Bind("selectedObject", this, "self.authentificationType", null);
            uiPopUpButtonCell_authentificationType.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblAuthenticationType, true), uiPopUpButtonCell_authentificationType);

            var uiCheckBoxCell_integratedSecurity = new UICheckBoxCell(UIResources.lblIntegratedSecurity);
            uiCheckBoxCell_integratedSecurity.NativeButton.Bind("value", this, "self.integratedSecurity", null);
            uiCheckBoxCell_integratedSecurity.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateCheckboxRow(uiCheckBoxCell_integratedSecurity);

            var uiCheckBoxCell_createDatabaseUser = new UICheckBoxCell(UIResources.lblCreateDatabaseLoginSlashUser);
            uiCheckBoxCell_createDatabaseUser.NativeButton.Bind("value", this, "self.createDatabaseUser", null);
            uiCheckBoxCell_createDatabaseUser.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateCheckboxRow(uiCheckBoxCell_createDatabaseUser);

            box.CreateStandardRow(new UISpaceCell());

            var uiButtonCell_editDeleteListBtn = new UIButtonCell(string.Empty, 200, true);
            EditDeleteListBtnTitle = $"{BusinessResources.UserSyncResultType_Deleted} ({usersToDelete.Count}/{usersToDelete.Count})";
            EventSubscriptionHandler.RegisterEventHandler(EditDeleteList,
                eventHandler => uiButtonCell_editDeleteListBtn.NativeButton.Activated += eventHandler,
                eventHandler => uiButtonCell_editDeleteListBtn.NativeButton.Activated -= eventHandler);
            uiButtonCell_editDeleteListBtn.NativeButton.Bind("title", this, "self.editDeleteListBtnTitle", null);
            uiButtonCell_editDeleteListBtn.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateStandardRow(uiButtonCell_editDeleteListBtn);

            // Bound the same way as the authentication pop-up, but backed by the unfiltered
            // offboarding list.
            var uiPopUpButtonCell_offboardingMode = new UIPopUpButtonCell(300);
            uiPopUpButtonCell_offboardingMode.NativeButton.Bind("content", this, "self.availableOffboardingModes", null);
            uiPopUpButtonCell_offboardingMode.NativeButton.Bind("contentValues", this, "self.availableOffboardingModes.text", null);
            uiPopUpButtonCell_offboardingMode.NativeButton.Bind("selectedObject", this, "self.offboardingMode", null);
            uiPopUpButtonCell_offboardingMode.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblOffboarding, true), uiPopUpButtonCell_offboardingMode);

            var uiCheckBoxCell_deleteDatabaseUser = new UICheckBoxCell(UIResources.lblDeleteDatabaseLoginSlashUser);
            uiCheckBoxCell_deleteDatabaseUser.NativeButton.Bind("value", this, "self.deleteDatabaseUser", null);
            uiCheckBoxCell_deleteDatabaseUser.NativeButton.Bind("enabled", this, "self.enabled", null);
            box.CreateCheckboxRow(uiCheckBoxCell_deleteDatabaseUser);

            // The license and unlicense sections are added only when the constructor found users
            // for them. Otherwise their buttons are never created and their title fields stay
            // null.
            if (totalUsersToLicense > 0)
            {
                box.CreateStandardRow(new UISpaceCell());

                var uiButtonCell_editLicenseListBtn = new UIButtonCell(string.Empty, 200, true);
                EditLicenseListBtnTitle = $"{BusinessResources.UserSyncResultType_Licensed} ({usersToLicense.Count}/{usersToLicense.Count})";
                EventSubscriptionHandler.RegisterEventHandler(EditLicenseList,
                    eventHandler => uiButtonCell_editLicenseListBtn.NativeButton.Activated += eventHandler,
                    eventHandler => uiButtonCell_editLicenseListBtn.NativeButton.Activated -= eventHandler);
                uiButtonCell_editLicenseListBtn.NativeButton.Bind("title", this, "self.editLicenseListBtnTitle", null);
                uiButtonCell_editLicenseListBtn.NativeButton.Bind("enabled", this, "self.enabled", null);
                box.CreateStandardRow(uiButtonCell_editLicenseListBtn);
            }

            if (totalUsersToUnlicense > 0)
            {
                box.CreateStandardRow(new UISpaceCell());

                var uiButtonCell_editUnlicenseListBtn = new UIButtonCell(string.Empty, 200, true);
                EditUnlicenseListBtnTitle = $"{BusinessResources.UserSyncResultType_Unlicensed} ({usersToUnlicense.Count}/{usersToUnlicense.Count})";
                EventSubscriptionHandler.RegisterEventHandler(EditUnlicenseList,
                    eventHandler => uiButtonCell_editUnlicenseListBtn.NativeButton.Activated += eventHandler,
                    eventHandler => uiButtonCell_editUnlicenseListBtn.NativeButton.Activated -= eventHandler);
                uiButtonCell_editUnlicenseListBtn.NativeButton.Bind("title", this, "self.editUnlicenseListBtnTitle", null);
                uiButtonCell_editUnlicenseListBtn.NativeButton.Bind("enabled", this, "self.enabled", null);
                box.CreateStandardRow(uiButtonCell_editUnlicenseListBtn);
            }

            // Starts empty and shows text only once UpdateProgress runs during synchronization.
            var uiLabelCell_progressLabel = new UILabelCell(string.Empty);
            uiLabelCell_progressLabel.NativeLabel.Bind("value", this, "self.progressLabelText", null);
            box.CreateStandardRow(uiLabelCell_progressLabel);

            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbUserSynchronization;
            headerView.Image = ImageResources.RibbonRefreshFromADLarge;
            headerView.EmbedUnder(View);

            // Height is the grid's minimum plus 75 and width is fixed at 500. For example, a grid
            // minimum 320 tall gives a preferred size of 500 by 395.
            var size = grid.GetMinimumSize();
            size.Height += 75;
            size.Width = 500;
            View.PreferredSize = size;

            // Embedded after the header so the grid is placed relative to it.
            grid.EmbedUnder(View, headerView);

            // Runs after the bindings are set up so the CanEnable flags reflect the initial
            // SqlServerOnly type.
            SetControlStates();

            DialogHost.OKButton.Title = UIResources.lblSynchronize;
        }

        /// <summary>
        /// Removes unchecked users from the four selections and starts processing without blocking
        /// the UI. It returns false at once; the host is closed from the background task after the
        /// result dialog.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Locks every bound control so selections and options cannot change while the result
            // lists are processed.
            Enabled = false;

            // Keys are gathered first and removed afterwards because a Dictionary cannot be
            // modified while it is being enumerated. Each result entry is matched by display name,
            // which is unique per list after the constructor's deduplication. For example, five
            // users to add with two unchecked removes those two from Added and leaves usersToAdd
            // with three keys.
            var keysToRemove = new List<string>();
            foreach (var keyValuePair in usersToAdd)
                if (!keyValuePair.Value)
                {
                    userSyncAction.Result.Added.Remove(userSyncAction.Result.Added.FirstOrDefault(x => x.Item1.Display == keyValuePair.Key));
                    keysToRemove.Add(keyValuePair.Key);
                }

            foreach (var key in keysToRemove)
                usersToAdd.Remove(key);

            keysToRemove = new List<string>();
            foreach (var keyValuePair in usersToDelete)
                if (!keyValuePair.Value)
                {
                    userSyncAction.Result.Deleted.Remove(userSyncAction.Result.Deleted.FirstOrDefault(x => x.Display == keyValuePair.Key));
                    keysToRemove.Add(keyValuePair.Key);
                }

            foreach (var key in keysToRemove)
                usersToDelete.Remove(key);

            keysToRemove = new List<string>();
            foreach (var keyValuePair in usersToLicense)
                if (!keyValuePair.Value)
                {
                    userSyncAction.Result.Licensed.Remove(userSyncAction.Result.Licensed.FirstOrDefault(x => x.Display == keyValuePair.Key));
                    keysToRemove.Add(keyValuePair.Key);
                }

            foreach (var key in keysToRemove)
                usersToLicense.Remove(key);

            keysToRemove = new List<string>();
            foreach (var keyValuePair in usersToUnlicense)
                if (!keyValuePair.Value)
                {
                    userSyncAction.Result.Unlicensed.Remove(userSyncAction.Result.Unlicensed.FirstOrDefault(x => x.Display == keyValuePair.Key));
                    keysToRemove.Add(keyValuePair.Key);
                }

            foreach (var key in keysToRemove)
                usersToUnlicense.Remove(key);


            // Runs four phases in order on a thread-pool thread: add, delete, grant license,
            // remove license. Before each phase syncCount is set to that phase's remaining size.
            // The option properties are read when each parameter object is built, so the delete
            // options are read only after the add phase returns.
            Task.Run(() =>
            {
                syncCount = usersToAdd.Count;
                userSyncAction.ProcessAdd(UpdateProgress, new Core.Objects.UserSyncAction.AddParameters
                {
                    AuthenticationType = authentificationType,
                    IntegratedSecurity = IntegratedSecurity,
                    CreateDBLogin = CreateDatabaseUser
                });

                syncCount = usersToDelete.Count;
                userSyncAction.ProcessDelete(UpdateProgress, new Core.Objects.UserSyncAction.DeleteParameters
                {
                    OffboardingMode = offboardingMode,
                    DeleteDBLogin = DeleteDatabaseUser
                });


                syncCount = usersToLicense.Count;
                userSyncAction.ProcessAddLicense(UpdateProgress);

                syncCount = usersToUnlicense.Count;
                userSyncAction.ProcessRemoveLicense(UpdateProgress);

                // Showing the result dialog and closing the host touch AppKit views, so both run
                // on the UI thread. The null-conditional skips Close when no host is attached.
                ThreadManager.Invoke(() =>
                {
                    var syncResultsView = new SyncResultViewController(userSyncAction.ResultMessage.ToString());
                    syncResultsView.ShowDialog();
                    DialogHost?.Close();
                });
            });

            return false;
        }

        /// <summary>
        /// Opens a sheet listing usersToAdd for checking and unchecking. Cancel returns without
        /// this method writing to the dictionary. On OK, each arranged row supplies its checkbox
        /// and name: the checkbox state is stored under that name and checked rows are counted.
        /// Names missing from the arranged rows keep their previous value. Four users with one
        /// unchecked give "(3/4)", because the denominator is the fixed total.
        /// </summary>
        private void EditAddList(object sender, EventArgs e)
        {
            var userSelectionController = new UserSelectionViewController(Engine, usersToAdd);

            DialogResult res;
            using (userSelectionController)
            {
                res = DialogHelper.RunSheetForController(userSelectionController);
                if (res == DialogResult.Cancel)
                    return;
            }

            var objects = userSelectionController.ListCell.NativeArrayController.ArrangedObjects();

            var currentCount = 0;
            foreach (var row in objects)
            {
                // Row keys "selected" and "name" hold the checkbox and the display name; the
                // NSString converts implicitly when used as the string key.
                var nsButton = (NSButton)((UIMultiColumnListCell.ListObject)row).RowData["selected"];
                var nsString = (NSString)((UIMultiColumnListCell.ListObject)row).RowData["name"];

                if (nsButton.State == NSCellStateValue.On)
                    currentCount++;

                usersToAdd[nsString] = nsButton.State == NSCellStateValue.On;
            }

            EditAddListBtnTitle = $"{UIResources.lblAdded} ({currentCount}/{totalUsersToAdd})";
        }

        /// <summary>
        /// Same flow as EditAddList over usersToDelete, with the fixed delete total as denominator.
        /// </summary>
        private void EditDeleteList(object sender, EventArgs e)
        {
            var userSelectionController = new UserSelectionViewController(Engine, usersToDelete);

            DialogResult res;
            using (userSelectionController)
            {
                res = DialogHelper.RunSheetForController(userSelectionController);
                if (res == DialogResult.Cancel)
                    return;
            }

            var objects = userSelectionController.ListCell.NativeArrayController.ArrangedObjects();

            var currentCount = 0;
            foreach (var row in objects)
            {
                var nsButton = (NSButton)((UIMultiColumnListCell.ListObject)row).RowData["selected"];
                var nsString = (NSString)((UIMultiColumnListCell.ListObject)row).RowData["name"];

                if (nsButton.State == NSCellStateValue.On)
                    currentCount++;

                usersToDelete[nsString] = nsButton.State == NSCellStateValue.On;
            }

            EditDeleteListBtnTitle = $"{UIResources.lblDeleted} ({currentCount}/{totalUsersToDelete})";
        }

        /// <summary>
        /// Same flow as EditAddList over usersToLicense. It can only be reached when LoadView
        /// created the license button, that is, when totalUsersToLicense is above zero.
        /// </summary>
        private void EditLicenseList(object sender, EventArgs e)
        {
            var userSelectionController = new UserSelectionViewController(Engine, usersToLicense);

            DialogResult res;
            using (userSelectionController)
            {
                res = DialogHelper.RunSheetForController(userSelectionController);
                if (res == DialogResult.Cancel)
                    return;
            }

            var objects = userSelectionController.ListCell.NativeArrayController.ArrangedObjects();

            var currentCount = 0;
            foreach (var row in objects)
            {
                var nsButton = (NSButton)((UIMultiColumnListCell.ListObject)row).RowData["selected"];
                var nsString = (NSString)((UIMultiColumnListCell.ListObject)row).RowData["name"];

                if (nsButton.State == NSCellStateValue.On)
                    currentCount++;

                usersToLicense[nsString] = nsButton.State == NSCellStateValue.On;
            }

            EditLicenseListBtnTitle = $"{BusinessResources.UserSyncResultType_Licensed} ({currentCount}/{totalUsersToLicense})";
        }

        /// <summary>
        /// Same flow as EditAddList over usersToUnlicense, reachable only when its button was
        /// created in LoadView.
        /// </summary>
        private void EditUnlicenseList(object sender, EventArgs e)
        {
            var userSelectionController = new UserSelectionViewController(Engine, usersToUnlicense);

            DialogResult res;
            using (userSelectionController)
            {
                res = DialogHelper.RunSheetForController(userSelectionController);
                if (res == DialogResult.Cancel)
                    return;
            }

            var objects = userSelectionController.ListCell.NativeArrayController.ArrangedObjects();

            var currentCount = 0;
            foreach (var row in objects)
            {
                var nsButton = (NSButton)((UIMultiColumnListCell.ListObject)row).RowData["selected"];
                var nsString = (NSString)((UIMultiColumnListCell.ListObject)row).RowData["name"];

                if (nsButton.State == NSCellStateValue.On)
                    currentCount++;

                usersToUnlicense[nsString] = nsButton.State == NSCellStateValue.On;
            }

            EditUnlicenseListBtnTitle = $"{BusinessResources.UserSyncResultType_Unlicensed} ({currentCount}/{totalUsersToUnlicense})";
        }

        /// <summary>
        ///     Sets control states depending on data-source support.
        /// </summary>
        private void SetControlStates()
        {
            // Integrated security requires Windows authentication support plus one of two
            // conditions: the WindowsUserOnly type, or the SqlServerOnly type on a source that
            // also supports SQL Windows authentication. SqlServerOnly without that extra support
            // gives false, and any other type gives false.
            CanEnableIntegratedSecurity = dataSource.Security.IsWindowsAuthenticationSupported && (authentificationType == ServerUserType.WindowsUserOnly || (dataSource.Security.IsSQLWindowsAuthenticationSupported && authentificationType == ServerUserType.SqlServerOnly));
            // Database user creation requires login-creation support and one of three types:
            // SqlServerOnly, WindowsUserOnly or WindowsUserMapped. Any other type gives false.
            CanEnableDatabaseUser = dataSource.Security.IsCreateDatabaseLoginSupported && (authentificationType == ServerUserType.SqlServerOnly || authentificationType == ServerUserType.WindowsUserOnly || authentificationType == ServerUserType.WindowsUserMapped);
        }

        /// <summary>
        /// Passed as the progress callback to each Process call made on the background task. The
        /// label is bound through key-value coding, so the update is sent to the UI thread. count
        /// comes from the callback and syncCount is the phase size; for example, 2 of 5 shows the
        /// syncing label followed by "2/5".
        /// </summary>
        private void UpdateProgress(int count)
        {
            ThreadManager.Invoke(() => { ProgressLabelText = $"{UIResources.lblSyncing} {count.ToString()}/{syncCount}"; });
        }

        #endregion
    }
}
