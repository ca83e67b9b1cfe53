/*
 * Builds and maintains the main menu as a notebook of ribbon pages that can be turned into a
 * compact toolbar of drop-down menu buttons. The constructor translates the menus, registers a
 * long list of builder widgets as ActionButton instances, each tied to an ActionStateManager
 * state, and loads the layout toggles. SetControlStates and RefreshActionButtons then push the
 * current engine, option and selection state into those buttons and the side widgets. Style
 * switches between the ribbon and regular layouts by moving page contents between the notebook and
 * a Toolbar that takes its place in the parent; whether the toolbar field is null is the only
 * marker of which layout is active. Two flags, disableLayoutSignals and isSaveLocationLoaded, stop
 * programmatic updates of the toggles and the save-location combo box from being treated as user
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Button = Gtk.Button;
using MenuButton = Gtk.MenuButton;
using Separator = Gtk.Separator;
using UI = Gtk.Builder.ObjectAttribute;
using Widget = Gtk.Widget;
using ActionButton = Client.Views.Controls.ActionButton;

namespace Client.Menus
{
    /// <summary>
    /// Ribbon-style main menu built on CustomNotebook. It implements IActionButtonDisplay by
    /// exposing ActionButtons, which the refresh methods walk to show, hide, enable or disable each
    /// registered widget.
    /// </summary>
    public class MainMenu : CustomNotebook, IActionButtonDisplay
    {
        /// <summary>
        /// Index of the ListStore column in storeSaveLocation that holds the
        /// MyAccountSettingsSaveLocation value. The save-location getter and the setter's Foreach
        /// lookup both read this column, so a change to the store's column layout must be matched
        /// here.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Fields

        /// <summary>
        /// Fields marked [UI] are bound from the builder's UI definition by field name. Renaming a
        /// field without renaming the object id in the UI definition breaks that binding, and the
        /// field is then dereferenced in TranslateMenus or the constructor.
        /// </summary>
        [UI]
        private readonly Popover accountSettingsSubmenu;
        [UI]
        private readonly PopoverMenu importSubmenu;
        [UI]
        private readonly PopoverMenu exportSubmenu;
        [UI]
        private readonly PopoverMenu daldevelAccountMenu;
        [UI]
        private readonly Popover templatesSubmenu;
        [UI]
        private readonly Popover statusSubmenu;
        [UI]
        private readonly Popover playListSubmenu;
        [UI]
        private readonly Popover batchEditSubmenu;
        [UI]
        private readonly Popover openSessionSubmenu;
        [UI]
        private readonly Popover newEntrySubmenu;
        [UI]
        private readonly Popover backupSubmenu;

        /// <summary>
        /// Layout toggles whose Active state mirrors the saved layout options. LoadLayoutSettings
        /// sets them with disableLayoutSignals raised, so the guarded Toggled handlers do not call
        /// back into the main form.
        /// </summary>
        [UI]
        private readonly ToggleButton butToggleDashboard;
        [UI]
        private readonly ToggleButton butToggleNavigation;
        [UI]
        private readonly ToggleButton butLayoutStatusBar;
        [UI]
        private readonly ToggleButton butLayoutTopBar;
        /// <summary>
        /// Account sign-in options. SetControlStates copies the saved options into these controls,
        /// and the OnToggle and focus-out handlers copy user changes back into the options.
        /// </summary>
        [UI]
        private readonly CheckButton chkDaldevelAutoSignIn;
        [UI]
        private readonly CheckButton chkDaldevelKeepMeSignedIn;

        /// <summary>
        /// SetControlStates relabels mnuUseApplicationPassword with the stored account username
        /// once both a username and an application password are saved.
        /// </summary>
        [UI]
        private readonly ModelButton mnuUseApplicationPassword;
        [UI]
        private readonly ModelButton mnuHashiCorpVaultMyAccountSettings;
        /// <summary>
        /// Add-entry and open-connection entry points that exist only in the regular menu. They
        /// share action states with the ribbon buttons below and are collected in
        /// regularMenuOnlyWidgetGroup.
        /// </summary>
        [UI]
        private readonly ModelButton mnuRegularMenuAddEntry;
        [UI]
        private readonly ModelButton mnuRegularMenuOpenConnection;

        /// <summary>
        /// Ribbon-only counterparts of the two regular-menu entries above, collected in
        /// ribbonMenuOnlyWidgetGroup.
        /// </summary>
        [UI]
        private readonly Button mnuAddEntry;
        [UI]
        private readonly Button mnuOpenConnection;

        [UI]
        private readonly Entry txtDaldevelEmail;

        [UI]
        private readonly Button mnuClearApplicationPassword;

        /// <summary>
        /// Images and captions of the three custom clipboard buttons. RefreshActionButtons redraws
        /// them from ConnectionControlStates on every refresh.
        /// </summary>
        [UI]
        private readonly Image imgClipboardCustom1;
        [UI]
        private readonly Label lblClipboardCustom1;

        [UI]
        private readonly Image imgClipboardCustom2;
        [UI]
        private readonly Label lblClipboardCustom2;

        [UI]
        private readonly Image imgClipboardCustom3;
        [UI]
        private readonly Label lblClipboardCustom3;

        /// <summary>
        /// Captions of the custom field copy buttons. RefreshActionButtons builds each one from the
        /// localized copy word and the selected entry's field title.
        /// </summary>
        [UI]
        private readonly Label lblClipboardCustomField1;
        [UI]
        private readonly Label lblClipboardCustomField2;
        [UI]
        private readonly Label lblClipboardCustomField3;
        [UI]
        private readonly Label lblBackupAccount;
        [UI]
        private readonly Label lblDaldevelAccount;

        /// <summary>
        /// Containers whose visibility SetControlStates derives: boxSaveLocation together with its
        /// separator, boxAdministration from security and license rules, and the notebook page that
        /// holds boxReports.
        /// </summary>
        [UI]
        private readonly Box boxSaveLocation;
        [UI]
        private readonly Box boxAdministration;
        [UI]
        private readonly Box boxReports;

        /// <summary>
        /// Save-location combo box and its backing store. Each row's value column holds the enum
        /// value that the row stands for.
        /// </summary>
        [UI]
        private readonly ComboBox cbSaveLocation;
        [UI]
        private readonly ListStore storeSaveLocation;
        [UI]
        private readonly Separator sprtrSaveLocation;

        [UI]
        private readonly Image imgMnuViewPamDashboard;

        [UI]
        private readonly Image imgRegularMenuAddEntry;
        [UI]
        private readonly Image imgRegularMenuOpenConnection;

        /// <summary>
        /// Import buttons whose captions and tooltips TranslateMenus builds through SetText, adding
        /// the file extensions each import reads.
        /// </summary>
        [UI]
        private readonly ModelButton mnuImportFromAsbru;
        [UI]
        private readonly ModelButton mnuImportFromCoRD;
        [UI]
        private readonly ModelButton mnuImportFromPutty;
        [UI]
        private readonly ModelButton mnuImportFromRDCM;
        [UI]
        private readonly ModelButton mnuImportFromRoyalTS;
        [UI]
        private readonly ModelButton mnuImportFromVisionApp;
        [UI]
        private readonly ModelButton mnuImportRemmina;

        /// <summary>
        /// Layout popover. LoadLayoutSettings attaches it to mnuLayout only while the menu reports
        /// itself visible.
        /// </summary>
        [UI]
        private readonly PopoverMenu layoutSubMenu;
        [UI]
        private readonly MenuButton mnuLayout;

        /// <summary>
        /// Widgets shown only in the regular toolbar style. RefreshActionButtons hides and disables
        /// them while a ribbon style is active.
        /// </summary>
        private readonly WidgetGroup regularMenuOnlyWidgetGroup;
        /// <summary>
        /// Widgets shown only in the ribbon styles. RefreshActionButtons hides and disables them in
        /// the regular style.
        /// </summary>
        private readonly WidgetGroup ribbonMenuOnlyWidgetGroup;
        /// <summary>
        /// True when a change of cbSaveLocation counts as a user choice. Every programmatic fill or
        /// selection lowers it first, so OnSaveLocationChanged does not start a data migration.
        /// </summary>
        private bool isSaveLocationLoaded;
        /// <summary>
        /// Raised while LoadLayoutSettings writes option values into the layout toggles. During
        /// that time OnToggleNavigation, OnToggleStatusBar and OnToggleTopBar return without
        /// calling the main form.
        /// </summary>
        private bool disableLayoutSignals;
        /// <summary>
        /// The toolbar that stands in for this notebook in the regular style, and null in the
        /// ribbon style. Style is computed only from whether this field is null.
        /// </summary>
        private Toolbar toolbar;

        #endregion

        /// <summary>
        /// Every registered action button, including those taken from the batch edit popup.
        /// RefreshActionButtons iterates this list in insertion order.
        /// </summary>
        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        /// <summary>
        /// Order matters here. The menus are translated while toolbar is still null, so
        /// PrepareWidgetLabels walks the notebook itself. The layout toggles are loaded before
        /// their Toggled handlers are attached, so the first Active assignments reach none of those
        /// handlers.
        /// </summary>
        public MainMenu() : base()
        {
            TranslateMenus();

            // Gives this provider entry a resource caption with a trailing ellipsis, like the
            // other dialog-opening entries.
            this.mnuHashiCorpVaultMyAccountSettings.Text = StaticResources.HashiCorpVault + "...";

            // Each data source change reloads the save-location choices through LoadSaveLocations.
            // The constructor itself does not fill the store.
            DataSourceManager.DataSourceChanged += this.LoadSaveLocations;
            // From this point on, combo box changes count as user choices.
            this.isSaveLocationLoaded = true;

            // Batch edit gets its popup only when the builder has the button. The popup's own
            // action buttons are merged into this list, so a single refresh pass covers them as
            // well.
            Gtk.MenuButton menuBatchEdit = this.Builder.GetObject("mnuBatchEdit") as Gtk.MenuButton;
            if (menuBatchEdit != null)
            {
                BatchEdit.BatchEditConnectionMenu batchEditMenu = new BatchEdit.BatchEditConnectionMenu();
                menuBatchEdit.Popup = batchEditMenu;
                this.ActionButtons.AddRange(batchEditMenu.ActionButtons);
            }

            // Each registration binds one builder widget to the ActionStateManager state that
            // decides its visibility and sensitivity. A state can serve several widgets:
            // AddEntryState drives mnuRegularMenuAddEntry, mnuAddEntry and mnuAddEntry2. A builder
            // object of another type makes the cast throw InvalidCastException during
            // construction.
            this.ActionButtons.Add(new ActionButton(this.mnuRegularMenuAddEntry) { ActionState = ActionStateManager.AddEntryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuGoOffline")) { ActionState = ActionStateManager.GoOfflineState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuGoOnline")) { ActionState = ActionStateManager.GoOnlineState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAbout")) { ActionState = ActionStateManager.AboutState });
            // Both application-password entries are registered here. SetControlStates also
            // rewrites the label of mnuUseApplicationPassword.
            this.ActionButtons.Add(new ActionButton(this.mnuUseApplicationPassword) { ActionState = ActionStateManager.AddApplicationPasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClearApplicationPassword")) { ActionState = ActionStateManager.ClearApplicationPasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.MenuItem)this.Builder.GetObject("mnuQuickSearch")) { ActionState = ActionStateManager.QuickSearchState });
            this.ActionButtons.Add(new ActionButton((Gtk.MenuItem)this.Builder.GetObject("mnuAdvancedSearch")) { ActionState = ActionStateManager.AdvancedSearchState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddConnection")) { ActionState = ActionStateManager.AddConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddCredential")) { ActionState = ActionStateManager.AddCredentialState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddEntry")) { ActionState = ActionStateManager.AddEntryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddEntry2"), false) { ActionState = ActionStateManager.AddEntryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddDataEntry")) { ActionState = ActionStateManager.AddDataEntryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddDocument")) { ActionState = ActionStateManager.AddDocumentEntryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAllConnection")) { ActionState = ActionStateManager.AllConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDatabaseSettings")) { ActionState = ActionStateManager.DatabaseSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDatabasePermissions")) { ActionState = ActionStateManager.DatabasePermissionsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCloneConnection")) { ActionState = ActionStateManager.CloneConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuUsers")) { ActionState = ActionStateManager.UsersState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuUserGroups")) { ActionState = ActionStateManager.UserGroupsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuLicenses")) { ActionState = ActionStateManager.LicensesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuNetworkScan")) { ActionState = ActionStateManager.NetworkScanState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImages")) { ActionState = ActionStateManager.ImagesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAddGroup")) { ActionState = ActionStateManager.AddGroupState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCheckVersion")) { ActionState = ActionStateManager.CheckVersionState });
            // OpenSessionState drives three widgets: the ribbon button, the regular-menu button
            // and mnuOpenConnection2.
            this.ActionButtons.Add(new ActionButton(this.mnuOpenConnection) { ActionState = ActionStateManager.OpenSessionState });
            this.ActionButtons.Add(new ActionButton(this.mnuRegularMenuOpenConnection) { ActionState = ActionStateManager.OpenSessionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenConnection2"), false) { ActionState = ActionStateManager.OpenSessionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCloseSession")) { ActionState = ActionStateManager.CloseSessionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenedConnection")) { ActionState = ActionStateManager.OpenedConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuFavoriteConnection")) { ActionState = ActionStateManager.FavoriteConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSELROVIAConnection")) { ActionState = ActionStateManager.SELROVIAConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenEmbeddedConnection")) { ActionState = ActionStateManager.OpenEmbeddedState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenFullScreenConnection")) { ActionState = ActionStateManager.OpenFullscreenState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenFromCredentialEntry")) { ActionState = ActionStateManager.OpenFromCredentialEntry });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenFromTemplate")) { ActionState = ActionStateManager.OpenFromTemplateState });
            // These open-session variants and the VPN pair share their states with mnuVPNOpen and
            // mnuVPNClose, which are registered further down.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSubOpenNoVPN")) { ActionState = ActionStateManager.OpenWithoutVPNState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSubVPNOpen")) { ActionState = ActionStateManager.OpenVPNState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSubVPNClose")) { ActionState = ActionStateManager.CloseVPNState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPersonalConnection")) { ActionState = ActionStateManager.PersonalConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPamVault")) { ActionState = ActionStateManager.PamVaultState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuGlobalVault")) { ActionState = ActionStateManager.GlobalVaultState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuQuickConnect")) { ActionState = ActionStateManager.ShowQuickConnectState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuActivityLogs")) { ActionState = ActionStateManager.ActivityLogsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBroadcastCommands")) { ActionState = ActionStateManager.BroadcastCommandsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPasswordGenerator")) { ActionState = ActionStateManager.PasswordGeneratorState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSshKeyGenerator")) { ActionState = ActionStateManager.SshKeyGeneratorSate });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuRenameConnection")) { ActionState = ActionStateManager.RenameConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuStatus")) { ActionState = ActionStateManager.StatusConnectionState });

            // Status items are wrapped in ImageModelButton so that each one gets a status icon
            // from resources before registration. The archived and broken items also get a caption
            // from resources.
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuRemoveStatus"))
            {
                Image = ImageResources.RibbonStatusSmall
            })
            {
                ActionState = ActionStateManager.RemoveStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuLockedStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusLocked)
            })
            {
                ActionState = ActionStateManager.LockedStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuDisabledStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusDisabled)
            })
            {
                ActionState = ActionStateManager.DisabledStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuWarningStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusWarning)
            })
            {
                ActionState = ActionStateManager.WarningStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuExpiredStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusExpired)
            })
            {
                ActionState = ActionStateManager.ExpiredStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuArchivedStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusArchived),
                Text = BusinessResources.ConnectionStatusBehavior_Archived
            })
            {
                ActionState = ActionStateManager.ArchivedStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuBrokenStatus"))
            {
                Image = ImageResources.GetSvgSmallImage(SvgNames.Status, ImagePaletteType.StatusBroken),
                Text = BusinessResources.ConnectionStatusBehavior_Broken
            })
            {
                ActionState = ActionStateManager.BrokenStatusConnectionState
            });
            this.ActionButtons.Add(new ActionButton(new ImageModelButton(Builder.GetRawOwnedObject("mnuEditStatus"))
            {
                Image = ImageResources.RibbonStatusEditSmall
            })
            {
                ActionState = ActionStateManager.EditStatusConnectionState
            });

            // Data-source administration entries. SetControlStates afterwards checks whether any
            // child of boxAdministration remains visible.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)Builder.GetObject("mnuSecurityProvider")) { ActionState = ActionStateManager.SecurityProviderState });

            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("butDelete")) { ActionState = ActionStateManager.DeleteConnectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuProperties")) { ActionState = ActionStateManager.PropertiesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuForum")) { ActionState = ActionStateManager.ForumState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuHelpOnline")) { ActionState = ActionStateManager.HelpOnlineState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuHomePage")) { ActionState = ActionStateManager.HomePageState });
            // Clipboard entries for the three custom copy slots and the three custom fields.
            // RefreshActionButtons also rewrites their images and captions.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustom1")) { ActionState = ActionStateManager.ClipboardCustom1State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustom2")) { ActionState = ActionStateManager.ClipboardCustom2State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustom3")) { ActionState = ActionStateManager.ClipboardCustom3State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustomField1")) { ActionState = ActionStateManager.ClipboardCustomField1State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustomField2")) { ActionState = ActionStateManager.ClipboardCustomField2State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCustomField3")) { ActionState = ActionStateManager.ClipboardCustomField3State });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardUrl")) { ActionState = ActionStateManager.ClipboardUrlState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDataEntryCopySerial")) { ActionState = ActionStateManager.DataEntryCopySerialState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardUserNameAndPassword")) { ActionState = ActionStateManager.ClipboardUserNameAndPasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardUserName")) { ActionState = ActionStateManager.ClipboardUserNameState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardPassword")) { ActionState = ActionStateManager.ClipboardPasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardHost")) { ActionState = ActionStateManager.ClipboardHostState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardDomain")) { ActionState = ActionStateManager.ClipboardDomainState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardPaste")) { ActionState = ActionStateManager.ClipboardPasteState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardCopy")) { ActionState = ActionStateManager.ClipboardCopyState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuVPNOpen")) { ActionState = ActionStateManager.OpenVPNState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuVPNClose")) { ActionState = ActionStateManager.CloseVPNState });
            // The local favorites flag and unflag pair use separate states, so each can be shown
            // or hidden on its own.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuFlagFavorite")) { ActionState = ActionStateManager.AddToLocalFavoritesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuUnflagFavorite")) { ActionState = ActionStateManager.RemoveFromLocalFavoritesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuRequestTemporaryAccess")) { ActionState = ActionStateManager.RequestTemporaryAccessState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuGrantTemporaryAccess")) { ActionState = ActionStateManager.GrantTemporaryAccessState });
            // Backup entries. SetControlStates fills the backup account label only for a cloud
            // backup while logged in.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackup")) { ActionState = ActionStateManager.BackupState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupLogin")) { ActionState = ActionStateManager.BackupLoginState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupLogout")) { ActionState = ActionStateManager.BackupLogoutState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupConfiguration")) { ActionState = ActionStateManager.BackupConfigurationState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupExecute")) { ActionState = ActionStateManager.BackupExecuteState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupViewHistory")) { ActionState = ActionStateManager.BackupViewHistoryState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBackupRestore")) { ActionState = ActionStateManager.BackupRestoreState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDaldevelSignIn")) { ActionState = ActionStateManager.DaldevelSignInState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCreateDaldevelAccount")) { ActionState = ActionStateManager.DaldevelCreateAccountState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDaldevelLogout")) { ActionState = ActionStateManager.DaldevelSignOutState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuEditDaldevelAccount")) { ActionState = ActionStateManager.DaldevelEditAccountState });

            // Import and export entries. A few export states serve two widgets, such as
            // ExportSelectionState for mnuExportSelection and mnuExportSelection2, and
            // ExportRDPState for mnuExportRDP and mnuExportAsRDP.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImport")) { ActionState = ActionStateManager.ImportState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImportGenericCsv")) { ActionState = ActionStateManager.ImportFromCSVState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImportNetworkScan")) { ActionState = ActionStateManager.ImportNetworkScanState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImportConnection")) { ActionState = ActionStateManager.ImportConnectionState });
            this.ActionButtons.Add(new ActionButton(this.mnuImportFromAsbru) { ActionState = ActionStateManager.ImportFromAsbruState });
            this.ActionButtons.Add(new ActionButton(this.mnuImportFromRDCM) { ActionState = ActionStateManager.ImportFromRDCMState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImportRDP")) { ActionState = ActionStateManager.ImportRDPState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuImportSSHFromConfigFile")) { ActionState = ActionStateManager.ImportFromSSHConfigFileState });
            this.ActionButtons.Add(new ActionButton(this.mnuImportFromRoyalTS) { ActionState = ActionStateManager.ImportFromRoyalTSState });
            this.ActionButtons.Add(new ActionButton(this.mnuImportRemmina) { ActionState = ActionStateManager.ImportRemminaState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExport")) { ActionState = ActionStateManager.ExportState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportSelection")) { ActionState = ActionStateManager.ExportSelectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportSelection2")) { ActionState = ActionStateManager.ExportSelectionState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportRDP")) { ActionState = ActionStateManager.ExportRDPState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBatchEdit")) { ActionState = ActionStateManager.BatchEditMenuState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportAsRDP")) { ActionState = ActionStateManager.ExportRDPState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportSelectionXml")) { ActionState = ActionStateManager.ExportSelectionXmlState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportAll")) { ActionState = ActionStateManager.ExportAllConnectionsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExportAllXml")) { ActionState = ActionStateManager.ExportAllConnectionsXmlState });

            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuRefresh")) { ActionState = ActionStateManager.RefreshState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuLogOffDataSource")) { ActionState = ActionStateManager.LogOffDataSourceState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDataSources")) { ActionState = ActionStateManager.DataSourcesState });

            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOptions")) { ActionState = ActionStateManager.OptionsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuMyAccountInfo")) { ActionState = ActionStateManager.MyAccountInfoState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuMyPersonalCredentials")) { ActionState = ActionStateManager.MyPersonalCredentialsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuMyPrivilegedAccount")) { ActionState = ActionStateManager.MyPrivilegedAccountState });
            // Per-provider my-account-settings entries, each tied to its own state.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuAzureKeyVaultMyAccountSettings")) { ActionState = ActionStateManager.AzureKeyVaultMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBitwardenMyAccountSettings")) { ActionState = ActionStateManager.BitwardenMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBeyondTrustPasswordSafeMyAccountSettings")) { ActionState = ActionStateManager.BeyondTrustPasswordSafeMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCyberArkMyAccountSettings")) { ActionState = ActionStateManager.CyberArkMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCyberArkAimMyAccountSettings")) { ActionState = ActionStateManager.CyberArkAimMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDashlaneMyAccountSettings")) { ActionState = ActionStateManager.DashlaneMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDPSMyAccountSettings")) { ActionState = ActionStateManager.DPSMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuHubPersonalMyAccountSettings")) { ActionState = ActionStateManager.DaldevelPasswordHubPersonalState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBRAROVANPrivilegedAccountMyAccountSettings")) { ActionState = ActionStateManager.BRAROVANPrivilegedAccountMyAccountSettings });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuGoogleDriveMyAccountSettings")) { ActionState = ActionStateManager.GoogleDriveMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuHashiCorpVaultMyAccountSettings")) { ActionState = ActionStateManager.HashiCorpVaultMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuKasperskyMyAccountSettings")) { ActionState = ActionStateManager.KasperskyMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuKeePassMyAccountSettings")) { ActionState = ActionStateManager.KeePassMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuKeeperMyAccountSettings")) { ActionState = ActionStateManager.KeeperMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOnePasswordMyAccountSettings")) { ActionState = ActionStateManager.OnePasswordMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPasswordstateMyAccountSettings")) { ActionState = ActionStateManager.PasswordStateMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPleasantPasswordServerMyAccountSettings")) { ActionState = ActionStateManager.PleasantPasswordMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPMProUserSettingsManager")) { ActionState = ActionStateManager.PMProMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuSecretServerMyAccountSettings")) { ActionState = ActionStateManager.SecretServerMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuTeamPassMyAccountSettings")) { ActionState = ActionStateManager.TeamPassMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuChangeMasterKey")) { ActionState = ActionStateManager.ChangeMasterKeyState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDaldevelPasswordHub")) { ActionState = ActionStateManager.DaldevelPasswordHubState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExit")) { ActionState = ActionStateManager.ExitState });

            // View, tool and administration entries. Entries that are missing from the UI
            // definition still get an ActionButton, built around a null widget.
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewLog")) { ActionState = ActionStateManager.ViewLogState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuOpenExternalConnection")) { ActionState = ActionStateManager.OpenExternalState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuResetLayout")) { ActionState = ActionStateManager.ResetLayoutState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuExpandAll")) { ActionState = ActionStateManager.ExpandAllState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCollapseAll")) { ActionState = ActionStateManager.CollapseAllState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuLockApplication")) { ActionState = ActionStateManager.LockApplicationState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuView")) { ActionState = ActionStateManager.ViewState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewPassword")) { ActionState = ActionStateManager.ViewPasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewOTP")) { ActionState = ActionStateManager.ViewOTPState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuClipboardOTP")) { ActionState = ActionStateManager.ClipboardOTPState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuRootSettings")) { ActionState = ActionStateManager.EditRootState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuReports")) { ActionState = ActionStateManager.ReportsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewAdministrationLogs")) { ActionState = ActionStateManager.AdministrationLogsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewDeleted")) { ActionState = ActionStateManager.ViewDeletedState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuEmailSupport")) { ActionState = ActionStateManager.EmailSupportState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCheckIn")) { ActionState = ActionStateManager.CheckInState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCheckOut")) { ActionState = ActionStateManager.CheckOutState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCreateGroupShortcut")) { ActionState = ActionStateManager.CreateGroupShortcutState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuChangePassword")) { ActionState = ActionStateManager.ChangePasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuManagePassword")) { ActionState = ActionStateManager.ManagePasswordState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuVaults")) { ActionState = ActionStateManager.VaultsManagementState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuRSASecurID")) { ActionState = ActionStateManager.RSASecurIDMyAccountSettingsState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDataSourceMFA")) { ActionState = ActionStateManager.EditDataSourceMFAState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuCertificates")) { ActionState = ActionStateManager.EditCertificates });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuViewPamDashboard")) { ActionState = ActionStateManager.ViewPamDashboard });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuKeyAgent")) { ActionState = ActionStateManager.ViewKeyAgentManager });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuDiagnostic")) { ActionState = ActionStateManager.DiagnosticState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuProfiler")) { ActionState = ActionStateManager.ProfilerState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("MnuMigrateCustomImages")) { ActionState = ActionStateManager.MigrateCustomImagesState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("MnuPlaybackTRP")) { ActionState = ActionStateManager.TerminalPlaybackTrpState});
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuEntryTemplates")) { ActionState = ActionStateManager.EditTemplates });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuPersonalPrivateKey")) { ActionState = ActionStateManager.PersonalPrivateKeyState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuMoveToVault")) { ActionState = ActionStateManager.MoveToVaultState });
            this.ActionButtons.Add(new ActionButton((Gtk.Button)this.Builder.GetObject("mnuBusinessUnits")) { ActionState = ActionStateManager.BusinessUnitsState });

            // The groups are built after registration. RefreshActionButtons compares each
            // registered widget against the group of the style that is not active.
            this.regularMenuOnlyWidgetGroup = new WidgetGroup(this.mnuRegularMenuAddEntry, this.mnuRegularMenuOpenConnection, imgRegularMenuAddEntry, imgRegularMenuOpenConnection);
            this.ribbonMenuOnlyWidgetGroup = new WidgetGroup(this.mnuAddEntry, this.mnuOpenConnection);

            // Runs before the Toggled subscriptions below, so setting Active from the options here
            // triggers none of the layout handlers.
            LoadLayoutSettings();

            this.butToggleNavigation.Toggled += this.OnToggleNavigation;
            this.butToggleDashboard.Toggled += this.OnToggleDashboard;
            this.butLayoutStatusBar.Toggled += this.OnToggleStatusBar;
            this.butLayoutTopBar.Toggled += OnToggleTopBar;
        }

        /// <summary>
        /// Read-only access to the layout popover bound from the UI definition.
        /// </summary>
        public PopoverMenu LayoutSubMenu { get { return this.layoutSubMenu; } }

        /// <summary>
        /// Asks the main form to show or hide the top bar. The call is skipped while
        /// LoadLayoutSettings is syncing the toggles from the options.
        /// </summary>
        private void OnToggleTopBar(object sender, EventArgs args)
        {
            if (disableLayoutSignals)
                return;
            UIManager.FrmMain.ToggleMenu();
        }

        /// <summary>
        /// The main form's tree source, or null when no main form exists. Every
        /// ActionButton.SetControlState call receives it.
        /// </summary>
        public IConnectionSource Source => UIManager.FrmMain?.TreeSource;

        /// <summary>
        /// Hides the inherited Visible. In the regular style the notebook has been replaced by the
        /// toolbar, so visibility is read from and written to the toolbar; otherwise it is the
        /// notebook's own.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (Style == WindowUIStyle.Regular)
                {
                    return toolbar.Visible;
                }
                else
                {
                    return base.Visible;
                }
            }

            set
            {
                if (Style == WindowUIStyle.Regular)
                {
                    toolbar.Visible = value;
                }
                else
                {
                    base.Visible = value;
                }
            }
        }

        /// <summary>
        /// Derived, not stored: a toolbar means Regular and no toolbar means Ribbon, so the getter
        /// never returns Ribbon_Simplified.
        /// </summary>
        public WindowUIStyle Style
        {
            get
            {
                return this.toolbar == null ? WindowUIStyle.Ribbon : WindowUIStyle.Regular;
            }
            set
            {
                // Setting the style that is already active does nothing, so neither conversion
                // runs twice in a row.
                if (this.Style == value)
                {
                    return;
                }

                // Regular builds the toolbar from the notebook pages. Any other value, including
                // Ribbon_Simplified, tears down an existing toolbar and restores the notebook.
                // Setting Ribbon_Simplified while the ribbon is already shown changes nothing,
                // because toolbar is null.
                switch (value)
                {
                    case WindowUIStyle.Regular:
                        if (this.toolbar == null)
                        {
                            this.ToMenuBar();
                        }
                        else
                        {
                            this.ToRibbonMenu();
                        }
                        break;
                    default:
                        if (this.toolbar != null)
                        {
                            this.ToRibbonMenu();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Translates each popover submenu and rebuilds the import captions with their file
        /// extensions. It then normalizes labels and dropdown arrows in whichever container
        /// currently holds the widgets: the notebook in the ribbon style, the toolbar in the
        /// regular style.
        /// </summary>
        public void TranslateMenus()
        {
            accountSettingsSubmenu.Translate();
            importSubmenu.Translate();
            exportSubmenu.Translate();
            templatesSubmenu.Translate();
            statusSubmenu.Translate();
            playListSubmenu.Translate();
            batchEditSubmenu.Translate();
            openSessionSubmenu.Translate();
            newEntrySubmenu.Translate();
            backupSubmenu.Translate();
            daldevelAccountMenu.Translate();

            // Only some imports list extensions. CoRD and PuTTY get a bare caption with an
            // ellipsis.
            MainMenu.SetText(this.mnuImportFromAsbru, StaticResources.AsbruConnectionManager, ".yml");
            MainMenu.SetText(this.mnuImportFromCoRD, StaticResources.CoRD);
            MainMenu.SetText(this.mnuImportFromPutty, StaticResources.Putty);
            MainMenu.SetText(this.mnuImportFromRDCM, StaticResources.RDCMan, ".rdg");
            MainMenu.SetText(this.mnuImportFromRoyalTS, StaticResources.RoyalTS, ".rts, .rtsx, .rtsz");
            MainMenu.SetText(this.mnuImportFromVisionApp, StaticResources.VisionAppRemoteDesktop, ".vre, .vrd, .vrb, .rde, .csv");
            MainMenu.SetText(this.mnuImportRemmina, StaticResources.Remmina, ".remmina");

            PrepareWidgetLabels(this.Style != WindowUIStyle.Regular ? (Container)this : toolbar);
        }

        /// <summary>
        /// Builds a dialog-style caption: the text, then the extension in parentheses when one is
        /// given, then an ellipsis. For example, a text of Name with ".rdg" becomes "Name
        /// (.rdg)...", and the tooltip is the localized import-from text, a space, then that
        /// caption.
        /// </summary>
        internal static void SetText(Widget widget, string text, string extension = "")
        {
            if (!string.IsNullOrEmpty(extension))
            {
                text += " (" + extension + ")";
            }

            text += "...";
            // ModelButton is tested before Button because in GTK 3 it derives from Button and
            // keeps its caption in Text. A widget of none of these types keeps its caption but
            // still gets the tooltip.
            if (widget is MenuItem)
            {
                ((MenuItem)widget).Label = text;
            }
            else if (widget is ModelButton)
            {
                ((ModelButton)widget).Text = text;
            }
            else if (widget is Button)
            {
                ((Button)widget).Label = text;
            }

            widget.TooltipText = UIResources.lblImportFrom + " " + text;
        }

        /// <summary>
        /// Reverses ToMenuBar. It walks the notebook's children, in which each page Box is followed
        /// by its tab Label. For each label it finds the toolbar MenuButton named after that label,
        /// restyles the popover's contents for the ribbon and moves them back into the page box.
        /// Afterwards it swaps the toolbar out of the widget tree.
        /// </summary>
        private void ToRibbonMenu(bool simplified = false)
        {
            Box box = null;

            foreach (Widget widget in this.AllChildren)
            {
                // Remember the page box; the tab label that follows is paired with it.
                if (widget is Box)
                {
                    box = (Box)widget;
                    continue;
                }

                if (widget is Label)
                {
                    if (box != null)
                    {
                        // Toolbar buttons are matched by Name because ToMenuBar copied each tab
                        // label's Name onto the MenuButton it created.
                        MenuButton pageButton = this.toolbar.Children.OfType<ToolItem>()
                            .Select(t => t.GetFirstChildOfType<MenuButton>())
                            .FirstOrDefault(b => b != null && b.Name == widget.Name);
                        Box popoverBox = pageButton?.Popover?.GetFirstChildOfType<Box>();
                        // Popover widgets come first, followed by any widgets still in the page
                        // box. Reparenting all of them in that order leaves the page box with the
                        // popover items ahead of the items it kept.
                        Widget[] items = popoverBox != null ? popoverBox.Children.Concat(box.Children).ToArray() : box.Children;

                        foreach (Widget item in items)
                        {
                            // Buttons are restyled directly. A nested Box is restyled through its
                            // first MenuButton, the same way ToMenuBar treated it.
                            if (item is Container)
                            {
                                if (item is Button)
                                {
                                    UpdateWidgetStyle((Button)item, WindowUIStyle.Ribbon);
                                }
                                else if (item is Box)
                                {
                                    UpdateWidgetStyle(((Box)item).GetFirstChildOfType<MenuButton>(), WindowUIStyle.Ribbon);
                                }
                            }

                            // A GTK widget can have only one parent, so it is unparented before
                            // being attached to the page box.
                            item.Unparent();
                            item.Parent = box;
                        }
                    }
                }
            }

            // Copy the toolbar's visibility onto the notebook while Style still reads as Regular.
            // Once toolbar is null, this.Visible reports the notebook's own state instead.
            base.Visible = this.Visible;

            // Puts the notebook back where the toolbar sat in the widget tree.
            this.toolbar.ReplaceBy(this, true);

            // Clearing the field is what turns Style back to Ribbon.
            this.toolbar = null;
        }

        /// <summary>
        /// Restyles one widget for a layout and recurses into a button's first Image and first
        /// Label. A null widget is ignored, so callers can pass lookups that found nothing.
        /// </summary>
        private void UpdateWidgetStyle(Widget widget, WindowUIStyle style, bool ribbonSimplified = false)
        {
            if (widget == null)
            {
                return;
            }

            // Regular layout: labels do not wrap, images become medium, button content runs
            // horizontally with a spacing of 5, and menu popovers open to the right.
            if (style == WindowUIStyle.Regular)
            {
                switch (widget)
                {
                    case Label label:
                        label.Wrap = false;
                        break;
                    case Image image:
                        image.ToMediumImage();
                        break;
                    case Button button:
                        {
                            var box = button.GetFirstChildOfType<Box>();
                            var img = button.GetFirstChildOfType<Image>();
                            var lbl = button.GetFirstChildOfType<Label>();

                            UpdateWidgetStyle(img, style);
                            UpdateWidgetStyle(lbl, style);

                            box.Orientation = Orientation.Horizontal;
                            box.Spacing = 5;

                            // Menu buttons also get their popover side, the toolbarPopover style
                            // class and a matching arrow glyph. The old glyph is stripped first,
                            // so repeated restyles do not stack arrows.
                            if (button is MenuButton menuButton)
                            {
                                if (menuButton.Popover != null)
                                {
                                    menuButton.Popover.Position = PositionType.Right;
                                    menuButton.Popover.StyleContext.AddClass("toolbarPopover");
                                }

                                menuButton.Direction = ArrowType.Right;
                                this.RemoveArrowFromWidgetLabels(menuButton);
                                this.AddArrowToWidgetLabels(menuButton, menuButton.Direction);
                            }

                            break;
                        }
                }
            }
            else
            {
                // Ribbon layout: labels wrap, and images become large unless the layout is
                // simplified and the image name contains "Large", in which case they become
                // medium.
                switch (widget)
                {
                    case Label label:
                        label.Wrap = true;
                        break;
                    case Image image:
                        if (ribbonSimplified && image.Name.Contains("Large"))
                        {
                            image.ToMediumImage();
                        }
                        else
                        {
                            image.ToLargeImage();
                        }
                        break;
                    case Button button:
                        {
                            var box = button.GetFirstChildOfType<Box>();
                            var img = button.GetFirstChildOfType<Image>();
                            var lbl = button.GetFirstChildOfType<Label>();

                            UpdateWidgetStyle(img, style, ribbonSimplified);
                            UpdateWidgetStyle(lbl, style, ribbonSimplified);

                            // The simplified ribbon lays content out horizontally with a spacing
                            // of 2. The full ribbon stacks the image above the label with no
                            // spacing.
                            if (ribbonSimplified)
                            {
                                box.Orientation = Orientation.Horizontal;
                                box.Spacing = 2;
                            }
                            else
                            {
                                box.Orientation = Orientation.Vertical;
                                box.Spacing = 0;
                            }

                            if (button is MenuButton menuButton)
                            {
                                if (menuButton.Popover != null)
                                {
                                    // Ribbon popovers drop below the button and lose the style
                                    // class added for the toolbar.
                                    menuButton.Popover.Position = PositionType.Bottom;
                                    menuButton.Popover.StyleContext.RemoveClass("toolbarPopover");
                                }

                                menuButton.Direction = ArrowType.Down;
                                this.RemoveArrowFromWidgetLabels(menuButton);
                                this.AddArrowToWidgetLabels(menuButton, menuButton.Direction);
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds the regular layout. For each notebook page it buffers the page Box's buttons,
        /// separators and nested boxes, restyling the buttons on the way. When the page's tab Label
        /// follows, it creates a flat MenuButton captioned and named after that label, and that
        /// button's popover box receives the buffered widgets. The toolbar then replaces the
        /// notebook in its parent.
        /// </summary>
        private void ToMenuBar()
        {
            // Already in the regular layout; this stops a second call from building another
            // toolbar.
            if (this.toolbar != null)
            {
                return;
            }

            this.toolbar = new Toolbar();

            this.toolbar.StyleContext.AddClass("toolbar");

            var bufferBoxWidgets = new List<Widget>();

            foreach (var widget in this.AllChildren)
            {
                if (widget is Box box)
                {
                    // Each page box starts a fresh buffer. Child types other than buttons,
                    // separators and boxes stay in the page.
                    bufferBoxWidgets.Clear();

                    foreach (Widget item in box.Children)
                    {
                        if (item is Button button)
                        {
                            UpdateWidgetStyle(button, WindowUIStyle.Regular);
                            bufferBoxWidgets.Add(item);
                        }
                        else if (item is Separator sep)
                        {
                            bufferBoxWidgets.Add(sep);
                        }
                        else if (item is Box innerBox)
                        {
                            UpdateWidgetStyle(innerBox.GetFirstChildOfType<MenuButton>(), WindowUIStyle.Regular);
                            bufferBoxWidgets.Add(innerBox);
                        }
                    }
                    continue;
                }

                if (widget is Label label)
                {
                    var menuButton = new MenuButton();
                    var popover = new PopoverMenu();
                    popover.StyleContext.AddClass("toolbarPopover");
                    var popoverBox = new Box(Orientation.Vertical, 1) { Name = "PopoverBox" };
                    popover.Add(popoverBox);
                    menuButton.Popover = popover;
                    menuButton.Label = label.Text;
                    // The label's Name is copied so that ToRibbonMenu can find this button again
                    // and move its contents back.
                    menuButton.Name = label.Name;
                    menuButton.Relief = ReliefStyle.None;

                    // A page with nothing buffered gets no toolbar item, and its menu button is
                    // discarded.
                    if (bufferBoxWidgets.Any())
                    {
                        foreach (var bufferBoxWidget in bufferBoxWidgets)
                        {
                            bufferBoxWidget.Unparent();
                            popoverBox.Add(bufferBoxWidget);
                        }

                        var toolItem = new ToolItem();
                        toolItem.Add(menuButton);
                        this.toolbar.Add(toolItem);
                        // The popover box is shown explicitly because the popover is not part of
                        // the toolbar's widget tree when ShowAll runs below.
                        popoverBox.Show();
                    }
                }
            }

            // The new toolbar takes over the notebook's visibility. ShowAll makes it visible, so
            // the saved value is applied again afterwards to keep a hidden menu hidden.
            bool wasVisible = base.Visible;
            this.toolbar.Visible = wasVisible;

            this.ReplaceBy(this.toolbar, false);

            this.toolbar.ShowAll();
            this.toolbar.Visible = wasVisible;
        }

        /// <summary>
        /// Pushes the current UI engine's state into the menu: the reports page, the style-specific
        /// widget groups, all action buttons, the account options, the save-location controls, the
        /// cloud account labels and the administration box. RefreshActionButtons runs before the
        /// administration check because that check reads the Visible state the action buttons have
        /// just received.
        /// </summary>
        public void SetControlStates()
        {
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

            // The reports page shows only when the data source supports reports, the repository is
            // not locked and the role may view reports.
            this.GetNthPage(this.PageNum(boxReports)).Visible = engine.DataSource.Feature.Reports.IsSupported && !RepositoryManager.IsLocked && engine.Role.HasAccess(SecurityRoleDataSourceRight.ViewReport);

            // Only the widget group for the active style is shown. The Ribbon_Simplified test can
            // match only if Style were stored.
            regularMenuOnlyWidgetGroup.Visible = Style == WindowUIStyle.Regular;
            ribbonMenuOnlyWidgetGroup.Visible = Style == WindowUIStyle.Ribbon || Style == WindowUIStyle.Ribbon_Simplified;

            RefreshActionButtons();

            chkDaldevelAutoSignIn.Active = OptionManager.Options.RDMOAutomaticSignIn;
            chkDaldevelKeepMeSignedIn.Active = OptionManager.Options.KeepDaldevelAccountLoggedIn;
            txtDaldevelEmail.Text = OptionManager.Options.RDMOUserName;

            // The application-password entry shows the stored account username only when both the
            // username and the application password are set; otherwise it shows the generic
            // caption.
            if (!string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) && !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword))
            {
                mnuUseApplicationPassword.Label = OptionManager.Options.DaldevelAccountUsername;
            }
            else
            {
                mnuUseApplicationPassword.Label = UIResources.mnuApplicationPassword;
            }

            // The my-account-settings controls appear only when policy allows them and the current
            // data source is an enterprise data source that supports database account settings.
            bool showMyAccountSettings = !PolicyManager.Policy.DisableMyAccountSettings && engine?.DataSource != null && engine.DataSource.SupportDatabaseAccountSettings && DataSourceManager.IsEnterpriseDataSource(engine);

            sprtrSaveLocation.Visible = showMyAccountSettings;
            boxSaveLocation.Visible = showMyAccountSettings;
            // The location can be changed only when the data source's forced location is Default,
            // policy does not force local settings and the client is online. A null engine or null
            // settings make the comparison false, which disables the combo box.
            cbSaveLocation.Sensitive = engine?.DataSourceSettings?.ForcedMyAccountSettingsSaveLocation == MyAccountSettingsSaveLocation.Default && !PolicyManager.Policy.ForceLocalMyAccountSettings && !OfflineManager.IsOffline;
            // The assignment goes through the property setter, which lowers isSaveLocationLoaded,
            // so selecting the stored location starts no migration.
            this.CurrentMyAccountSettingsSaveLocation = DataSourceManager.UserSettings.GlobalSaveLocation;

            // Both account labels show the email on the first line and the first and last name on
            // the second, but only for a cloud backup while logged in.
            if (engine?.DataSource.BackupConnectionType == BackupConnectionType.DaldevelCloud && CloudManager.IsLogged)
            {
                try
                {
                    // If the user cancels the account lookup, the exception is caught and both
                    // labels keep whatever state they already had.
                    var info = CloudManager.GetAccountInfo();
                    if (info != null)
                    {
                        this.lblBackupAccount.Visible = this.lblDaldevelAccount.Visible = true;
                        this.lblDaldevelAccount.Text = this.lblBackupAccount.Text = $"{info.Email}\n{info.FirstName} {info.LastName}";
                    }
                }
                catch (UserCancelConnectionException)
                {

                }
            }
            else
            {
                // In every other case both labels are hidden and emptied, so no earlier account
                // stays on screen.
                this.lblBackupAccount.Visible = this.lblDaldevelAccount.Visible = false;
                this.lblDaldevelAccount.Text = this.lblBackupAccount.Text = string.Empty;
            }

            bool canShowLicense = RegistrationManager.CanShowLicenses();
            var sec = engine.DataSource?.Security;
            bool showSecurityProvider = sec != null && sec.IsSupported;

            var isAdminBoxShown = false;
            // The administration box counts as populated once any child other than a separator is
            // visible.
            foreach (Widget child in this.boxAdministration.Children)
            {
                if (child is Separator || !child.Visible)
                {
                    continue;
                }

                isAdminBoxShown = true;
                break;
            }

            // The box appears only when it is populated and either a security provider is
            // supported or licenses may be shown.
            boxAdministration.Visible = (showSecurityProvider || canShowLicense) && isAdminBoxShown;

            // In the regular layout each toolbar popover box runs UpdateSeparators, since buttons
            // inside it may have just been hidden.
            if (Style == WindowUIStyle.Regular && toolbar != null)
            {
                foreach (Widget widget in this.toolbar.Children)
                {
                    if (widget is ToolItem toolItem)
                    {
                        MenuButton menuButton = toolItem.GetFirstChildOfType<MenuButton>();
                        if (menuButton != null)
                        {
                            menuButton.Popover.GetFirstChildOfType<Box>().UpdateSeparators();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that computes the control states from the main form's current tree
        /// source.
        /// </summary>
        public void RefreshActionButtons() => RefreshActionButtons(new ConnectionControlStates(UIManager.FrmMain.TreeSource));

        /// <summary>
        /// Applies the style rule first. Widgets in the other style's group are hidden, disabled
        /// and skipped; every other button evaluates its own ActionState against Source and the
        /// given states. Style returns only Regular or Ribbon, so the throwing branch is reached
        /// only if Style changes.
        /// </summary>
        public void RefreshActionButtons(ConnectionControlStates states)
        {
            Widget[] excludedActionButtons;

            switch (Style)
            {
                case WindowUIStyle.Regular:
                    excludedActionButtons = this.ribbonMenuOnlyWidgetGroup.Widgets;
                    break;
                case WindowUIStyle.Ribbon:
                case WindowUIStyle.Ribbon_Simplified:
                    excludedActionButtons = this.regularMenuOnlyWidgetGroup.Widgets;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            this.ActionButtons.ForEach(button =>
            {
                // Buttons are compared as widgets against the excluded group's widget array.
                if (excludedActionButtons.Contains((Widget)button))
                {
                    var widget = ((Widget)button);
                    widget.Visible = false;
                    widget.Sensitive = false;
                    return;
                }

                button.SetControlState(Source, states);
            });

            // Custom clipboard icons are rendered at 16 pixels for the toolbar and 32 for the
            // ribbon. Null captions become empty strings.
            imgClipboardCustom1.Pixbuf = ImageResources.GetSvgImage(states.CustomClipboard1SvgName, ImagePaletteType.CopyButton, Style == WindowUIStyle.Regular ? 16 : 32);
            lblClipboardCustom1.Text = states.CustomClipboard1Text ?? string.Empty;
            imgClipboardCustom2.Pixbuf = ImageResources.GetSvgImage(states.CustomClipboard2SvgName, ImagePaletteType.CopyButton, Style == WindowUIStyle.Regular ? 16 : 32);
            lblClipboardCustom2.Text = states.CustomClipboard2Text ?? string.Empty;
            imgClipboardCustom3.Pixbuf = ImageResources.GetSvgImage(states.CustomClipboard3SvgName, ImagePaletteType.CopyButton, Style == WindowUIStyle.Regular ? 16 : 32);
            lblClipboardCustom3.Text = states.CustomClipboard3Text ?? string.Empty;

            // For example, custom field 1 titled Serial yields the copy word, a space and Serial.
            // An empty title falls back to the localized default name of custom field 1.
            this.lblClipboardCustomField1.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField1Title) ? UIResources.lblCopy + " " + UIResources.gbCustomField1 : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField1Title;
            this.lblClipboardCustomField2.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField2Title) ? UIResources.lblCopy + " " + UIResources.gbCustomField2 : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField2Title;
            this.lblClipboardCustomField3.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField3Title) ? UIResources.lblCopy + " " + UIResources.gbCustomField3 : UIResources.lblCopy + " " + states.CurrentConnection.MetaInformation.CustomField3Title;
        }

        /// <summary>
        /// Saves the dashboard pane preference, then either opens and refreshes the dashboard or
        /// closes it. Unlike the other layout handlers it does not check disableLayoutSignals, so
        /// it also runs when a later LoadLayoutSettings call changes this toggle.
        /// </summary>
        private void OnToggleDashboard(object sender, EventArgs args)
        {
            var tButton = (ToggleButton)sender;

            OptionManager.Options.ShowDashboardSectionPane = tButton.Active;
            OptionManager.SaveOptions(false);

            if (tButton.Active)
            {
                EmbeddedViewManager.OpenDashboard();
                // Refreshing right after opening makes the dashboard show the current tree source.
                EmbeddedViewManager.RefreshDashboard(UIManager.FrmMain.TreeSource);
            }
            else
            {
                EmbeddedViewManager.CloseDashboard();
            }
        }

        /// <summary>
        /// Navigation pane toggle; it is ignored while the toggles are synced from the options.
        /// </summary>
        private void OnToggleNavigation(object sender, EventArgs args)
        {
            if (this.disableLayoutSignals)
                return;
            UIManager.FrmMain.ToggleNavigation();
        }

        /// <summary>
        /// Opens or closes the thumbnail overview to match the toggle.
        /// </summary>
        private void OnToggleThumbnails(object sender, EventArgs args)
        {
            var tButton = (ToggleButton)sender;

            if (tButton.Active)
            {
                EmbeddedViewManager.OpenThumbnailOverview();
            }
            else
            {
                EmbeddedViewManager.CloseThumbnailOverview();
            }
        }

        /// <summary>
        /// Copies the check box into the in-memory options; this handler does not save them.
        /// </summary>
        private void OnToggleAutoSignIn(object sender, EventArgs args)
        {
            OptionManager.Options.RDMOAutomaticSignIn = this.chkDaldevelAutoSignIn.Active;
        }

        /// <summary>
        /// Copies the check box into the in-memory options, without saving.
        /// </summary>
        private void OnToggleKeepMeSignedIn(object sender, EventArgs args)
        {
            OptionManager.Options.KeepDaldevelAccountLoggedIn = this.chkDaldevelKeepMeSignedIn.Active;
        }

        /// <summary>
        /// Stores the typed email when the field loses focus, using an empty string when Text is
        /// null.
        /// </summary>
        private void OnDaldevelEmailFocusOut(object sender, FocusOutEventArgs args)
        {
            OptionManager.Options.RDMOUserName = txtDaldevelEmail.Text ?? "";
        }

        #region MyAccountSettings

        /// <summary>
        /// The getter reads the enum from the active combo row, or returns Default when no row is
        /// active. The setter selects the first row whose value column equals the given location.
        /// Rows without an enum value are skipped, and if no row matches, the selection is left as
        /// it was.
        /// </summary>
        private MyAccountSettingsSaveLocation CurrentMyAccountSettingsSaveLocation
        {
            get
            {
                if (this.cbSaveLocation.GetActiveIter(out var iter))
                {
                    return (MyAccountSettingsSaveLocation)this.storeSaveLocation.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return MyAccountSettingsSaveLocation.Default;
            }
            set
            {
                // Lowered while selecting, so the changed signal raised by SetActiveIter does not
                // migrate settings.
                this.isSaveLocationLoaded = false;

                this.storeSaveLocation.Foreach((model, path, iter) =>
                {
                    MyAccountSettingsSaveLocation val;
                    var temp = model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (temp is MyAccountSettingsSaveLocation)
                    {
                        val = (MyAccountSettingsSaveLocation)temp;
                    }
                    else
                    {
                        return false;
                    }

                    if (val != value)
                        return false;

                    this.cbSaveLocation.SetActiveIter(iter);
                    // Returning true stops Foreach at the first matching row.
                    return true;
                });

                this.isSaveLocationLoaded = true;
            }
        }

        /// <summary>
        /// Migrates the my-account settings to the newly chosen location. This happens only for
        /// user-made choices and only when policy and the data source engine allow account
        /// settings.
        /// </summary>
        private void OnSaveLocationChanged(object sender, EventArgs args)
        {
            if (PolicyManager.Policy.DisableMyAccountSettings || EngineCurrencyManager.DataSourceEngine?.DataSource == null || !EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings)
                return;

            if (this.isSaveLocationLoaded)
            {
                var selection = this.CurrentMyAccountSettingsSaveLocation;

                // Choosing Local first asks for confirmation, and a refusal returns before any
                // migration.
                if (selection == MyAccountSettingsSaveLocation.Local)
                {
                    if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToSaveYourSettingsLocally, false, System.Windows.Forms.MessageBoxIcon.Warning))
                        return;
                }

                MyAccountSettingsManager.MigrateData(selection);
            }
        }

        /// <summary>
        /// Status bar toggle; it is ignored while the toggles are synced from the options.
        /// </summary>
        private void OnToggleStatusBar(object sender, EventArgs e)
        {
            if (this.disableLayoutSignals)
                return;
            UIManager.FrmMain.ToggleStatusBar();
        }

        #endregion

        /// <summary>
        /// Recursively visits every descendant. Leaf labels pass through TrimDots, and each menu
        /// button whose parent is not a ToolItem gets its arrow glyph replaced by one matching its
        /// Direction. The button's own labels are processed by the recursion before the glyph is
        /// swapped.
        /// </summary>
        private void PrepareWidgetLabels(Container widget)
        {
            foreach (Widget item in widget.Children)
            {
                if (item is Container container)
                {
                    this.PrepareWidgetLabels(container);

                    if (item is MenuButton btn && !(item.Parent is ToolItem))
                    {
                        this.RemoveArrowFromWidgetLabels(btn);
                        this.AddArrowToWidgetLabels(btn, btn.Direction);
                    }
                }
                else if (item is Label label)
                {
                    label.Text = label.Text.TrimDots();
                }
            }
        }

        #region Events

        /// <summary>
        /// Rebuilds the save-location choices when the data source changes, with
        /// isSaveLocationLoaded lowered so that the refill starts no migration.
        /// </summary>
        private void LoadSaveLocations(object sender, DataSourceChangedEventArgs args)
        {
            this.isSaveLocationLoaded = false;

            this.storeSaveLocation.Clear();

            // The predicate marks the entry equal to the user's global save location as the one to
            // select.
            this.cbSaveLocation.PopulateLocalized<MyAccountSettingsSaveLocation>((value) => value == DataSourceManager.UserSettings.GlobalSaveLocation, new MyAccountSettingsSaveLocation[1], null);

            this.isSaveLocationLoaded = true;
        }

        /// <summary>
        /// Strips the arrow glyph from every descendant label by removing everything from the
        /// character before the last arrow to the end, which undoes the suffix
        /// AddArrowToWidgetLabels appends. For example, "Import ▼" has its last arrow at index 7,
        /// so Remove(6) leaves "Import". Labels without a glyph are unchanged.
        /// </summary>
        private void RemoveArrowFromWidgetLabels(Container widget)
        {
            Char[] arrows = new Char[] { '◀', '▶', '▲', '▼' };

            foreach (var item in widget.Children)
            {
                if (item is Container container)
                {
                    this.RemoveArrowFromWidgetLabels(container);
                }
                else if (item is Label label)
                {
                    var lastIndex = label.Text.LastIndexOfAny(arrows);
                    if (lastIndex != -1)
                        label.Text = label.Text.Remove(lastIndex - 1);
                }
            }
        }

        /// <summary>
        /// Appends the glyph for arrowType to every descendant label, or prepends it when
        /// insertAtEnd is false, with a separating space. Unknown arrow types fall back to the down
        /// arrow. The callers in this class strip existing glyphs first, because each call adds one
        /// more.
        /// </summary>
        private void AddArrowToWidgetLabels(Container widget, ArrowType arrowType = ArrowType.Down, bool insertAtEnd = true)
        {
            Char arrow;

            switch (arrowType)
            {
                case ArrowType.Left:
                    arrow = '◀';
                    break;
                case ArrowType.Right:
                    arrow = '▶';
                    break;
                case ArrowType.Up:
                    arrow = '▲';
                    break;
                case ArrowType.Down:
                default:
                    arrow = '▼';
                    break;
            }

            foreach (var item in widget.Children)
            {
                if (item is Container container)
                {
                    this.AddArrowToWidgetLabels(container, arrowType, insertAtEnd);
                }
                else if (item is Label label)
                {
                    if (insertAtEnd)
                        label.Text += $" {arrow}";
                    else
                        label.Text = $"{arrow} {label.Text}";
                }
            }
        }

        /// <summary>
        /// Syncs the layout toggles with the saved options under disableLayoutSignals and sets the
        /// top-bar tooltip from its state. It attaches the layout popover to mnuLayout only when
        /// the menu is visible under the current style's Visible rule.
        /// </summary>
        public void LoadLayoutSettings()
        {
            disableLayoutSignals = true;
            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            this.butToggleDashboard.Active = OptionManager.Options.ShowDashboardSectionPane;
            this.butLayoutStatusBar.Active = OptionManager.Options.ShowStatusBar;
            this.butLayoutTopBar.Active = OptionManager.Options.ShowTopSectionPane;

            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            this.butLayoutStatusBar.Active = OptionManager.Options.ShowStatusBar;
            var show = OptionManager.Options.ShowTopSectionPane;
            this.butLayoutTopBar.Active = show;
            // The tooltip follows the shown state: the hide text while the top pane is shown, the
            // show text otherwise.
            this.butLayoutTopBar.TooltipText = show ? UIResources.lblHideNavigationPane : UIResources.mnuShowNavigation;
            if (this.Visible)
                mnuLayout.Popover = this.layoutSubMenu;
            // The flag is lowered last, so later user clicks reach the main form again.
            disableLayoutSignals = false;
        }
        #endregion
    }
}
