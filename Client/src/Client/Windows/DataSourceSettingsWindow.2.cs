/*
 * Shows the settings of one connection data source in a modal dialog whose Gtk Stack holds one
 * settings page per section, each added under a string key. The constructor builds the pages,
 * adding some only when the data source reports support for them. The OpenedSection setter jumps
 * to a page by its key. While the dialog exists it is registered as an option-change dispatcher,
 * so DispatchSignal can relay a change made on one page to the other pages. OnOk has every page
 * write into one settings object and persists that object only if every page accepts.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views;
using Client.Views.SystemSettings;
using Client.Views.SystemSettings.AdvancedSystemSettings;
using Client.Views.SystemSettings.ApplicationSystemSettings;
using Client.Views.SystemSettings.CommonSystemSettings;
using Client.Views.SystemSettings.GeneralSystemSettings;
using Client.Views.SystemSettings.PasswordManagementSystemSettings;
using Client.Views.SystemSettings.SessionRecordingSystemSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

// ReSharper disable RedundantCheckBeforeAssignment

namespace Client.Windows
{
    public class DataSourceSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        #region Constants

        /// <summary>
        /// The constructor adds pages under these keys and OpenedSection selects pages by them, so
        /// the key used in both places must be identical.
        /// </summary>
        private const string VAULT = "vault";
        private const string PRIVATE_VAULT = "privateVault";
        private const string SECURITY = "security";
        private const string VAULT_SETTINGS = "vaultSettings";
        private const string SYSTEM_MESSAGE = "systemMessage";
        private const string TAGS = "tags";
        private const string USER_TEMPLATE = "userTemplate";
        private const string CUSTOM_USER = "customUser";
        private const string PASSWORD_POLICY = "passwordPolicy";
        private const string PASSWORD_TEMPLATES = "passwordTemplates";
        private const string FORBIDDEN_PASSWORDS = "forbiddenPasswords";
        private const string PASSWORD_VALIDATION = "passwordValidation";
        private const string APPLICATIONS = "applications";
        private const string OFFLINE = "offline";
        private const string CUSTOM_VARIABLES = "customVariables";
        private const string LOGS = "logs";
        private const string PATHS = "paths";
        private const string SERIAL_NUMBER = "serialNumber";
        private const string TYPE_SETTINGS = "typeSettings";
        private const string TYPE_AVAILABILITY = "typeAvailability";
        private const string VERSION_MANAGEMENT = "versionManagement";
        private const string SESSION_RECORDING = "sessionRecording";
        private const string TICKETING_SERVICE = "ticketingService";
        private const string ADVANCED = "advanced";
        private const string PERMISSION_SETS = "permissionSets";

        #endregion

        #region UI Controls

        /// <summary>
        /// Holds the settings pages; its Children are what DispatchSignal notifies and what OnOk
        /// asks to save.
        /// </summary>
        [Builder.Object]         private readonly Stack stack;

        #endregion

        #region Fields

        /// <summary>
        /// The data source being edited; OnOk checks it for null, reads its Security and passes it
        /// with the edited settings to DataSourceManager.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the private constructor with a new builder, then signals readiness. Because
        /// this call comes after the chained body, the dispatcher is marked ready only once every
        /// page has been added to the stack.
        /// </summary>
        public DataSourceSettingsWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// Loads the dialog's widget tree from the builder by the class name and binds the
        /// Builder.Object fields, so stack is set before any page is added to it.
        /// </summary>
        private DataSourceSettingsWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(DataSourceSettingsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Registration happens here, before any page is built, while readiness is signalled
            // later by the public constructor. The Destroyed handler removes the registration when
            // the window goes away.
            OptionChangeManager.RegisterDispatcher(this, false);
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);

            this.dataSource = dataSource;
            // Filters
            bool hasInstalledAddOnsSupport = dataSource?.Security != null && (dataSource.Security.IsInstalledAddOnsSupported || dataSource.Security.IsDefaultTagsSupported);
            // Each filter is false when Security is null. The custom user page needs Azure among
            // the supported server user types and also custom user password policy support; if
            // either is missing, the page is left out.
            bool hasCustomUserSupport = dataSource?.Security != null && dataSource.Security.SupportedServerUserTypes().Contains(ServerUserType.Azure) && dataSource.Security.IsCustomUserPasswordPolicySupported;
            bool hasUserTemplateSupport = dataSource?.Security != null && dataSource.Security.IsUserTemplateSupported;

            // These pages, and every later page without an if, are added for any data source
            // regardless of what it supports.
            this.stack.AddTitled(new VaultSystemSettingsView(dataSource.Engine), VAULT, UIResources.lblVault);
            this.stack.AddTitled(new PrivateVaultSystemSettingsView(dataSource), PRIVATE_VAULT, UIResources.lblPrivateVault);
            this.stack.AddTitled(new SecuritySystemSettingsView(dataSource.Engine), SECURITY, UIResources.lblSecuritySettings);
            this.stack.AddTitled(new PermissionSetsSystemSettingsView(dataSource.Engine), PERMISSION_SETS, UIResources.gbPermissionSets);

            // The vault settings page needs a non-null data source that supports either system
            // settings permissions or root templates.
            if (dataSource != null && (dataSource.IsSystemSettingsPermissionsSupported || dataSource.IsRootTemplatesSupported))
            {
                this.stack.AddTitled(new VaultSettingsSystemSettingsView(dataSource), VAULT_SETTINGS, UIResources.gbVaultSettings);
            }

            this.stack.AddTitled(new SystemMessageSystemSettingsView(dataSource), SYSTEM_MESSAGE, UIResources.lblSystemMessage);

            // The tags page appears when Security supports either installed add-ons or default
            // tags.
            if (hasInstalledAddOnsSupport)
            {
                this.stack.AddTitled(new TagsSystemSettingsView(dataSource), TAGS, UIResources.lblTags);
            }

            // Added only when Security reports user template support; OnOk also skips saving this
            // page type when Security says it is unsupported.
            if (hasUserTemplateSupport)
            {
                this.stack.AddTitled(new UserTemplateSystemSettingsView(dataSource), USER_TEMPLATE, UIResources.gbUserTemplate);
            }

            if (hasCustomUserSupport)
            {
                this.stack.AddTitled(new CustomUserSystemSettingsView(dataSource.Engine), CUSTOM_USER, UIResources.gbCustomUser);
            }

            this.stack.AddTitled(new PasswordPolicySystemSettingsView(dataSource), PASSWORD_POLICY, UIResources.gbPasswordPolicy);
            this.stack.AddTitled(new PasswordTemplatesSystemSettingsView(dataSource), PASSWORD_TEMPLATES, UIResources.lblPasswordTemplates);
            this.stack.AddTitled(new ForbiddenPasswordsSystemSettingsView(dataSource), FORBIDDEN_PASSWORDS, UIResources.gbForbiddenPassword);
            this.stack.AddTitled(new PasswordValidationSystemSettingsView(dataSource.Engine), PASSWORD_VALIDATION, UIResources.gbPasswordValidation);

            this.stack.AddTitled(new ApplicationsSystemSettingsView(dataSource.Engine), APPLICATIONS, UIResources.lblApplications);
            this.stack.AddTitled(new OfflineSystemSettingsView(dataSource), OFFLINE, UIResources.gbCacheOffline);
            this.stack.AddTitled(new CustomVariablesSystemSettingsView(dataSource), CUSTOM_VARIABLES, UIResources.lblCustomVariables);
            this.stack.AddTitled(new LogsSystemSettingsView(dataSource.Engine), LOGS, UIResources.lblLogs);
            this.stack.AddTitled(new PathsSystemSettingsView(dataSource), PATHS, UIResources.lblPaths);
            this.stack.AddTitled(new TypeSettingsSystemSettingsView(dataSource), TYPE_SETTINGS, UIResources.gbTypeSettings);
            this.stack.AddTitled(new TypeAvailabilitySystemSettingsView(dataSource), TYPE_AVAILABILITY, UIResources.gbTypeAvailability);
            this.stack.AddTitled(new VersionManagementSystemSettingsView(dataSource), VERSION_MANAGEMENT, UIResources.gbVersionManagement);
            this.stack.AddTitled(new SessionRecordingSystemSettingsView(dataSource), SESSION_RECORDING, UIResources.gbSessionRecording);
            this.stack.AddTitled(new TicketingServiceSystemSettingsView(dataSource), TICKETING_SERVICE, UIResources.lblTicketingService);
            this.stack.AddTitled(new AdvancedSystemSettingsView(dataSource), ADVANCED, UIResources.lblAdvanced);
        }

        #endregion

        #region Properties

        public bool IsReady { get; set; }

        /// <summary>
        /// Write-only; shows the page for a section at once, with no transition animation. For
        /// example, SystemSettings shows the page added under "vaultSettings". A section whose page
        /// the constructor did not add has no matching child in the stack. A value not listed in
        /// the switch leaves the visible page unchanged.
        /// </summary>
        public DataSourceSettingsSections OpenedSection
        {
            set
            {
                switch (value)
                {
                    case DataSourceSettingsSections.Vault:
                        this.stack.SetVisibleChildFull(VAULT, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.PrivateVault:
                        this.stack.SetVisibleChildFull(PRIVATE_VAULT, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.Security:
                        this.stack.SetVisibleChildFull(SECURITY, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.SystemSettings:
                        this.stack.SetVisibleChildFull(VAULT_SETTINGS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.SystemMessage:
                        this.stack.SetVisibleChildFull(SYSTEM_MESSAGE, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.Tags:
                        this.stack.SetVisibleChildFull(TAGS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.UserTemplate:
                        this.stack.SetVisibleChildFull(USER_TEMPLATE, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.CustomUser:
                        this.stack.SetVisibleChildFull(CUSTOM_USER, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.PasswordPolicy:
                        this.stack.SetVisibleChildFull(PASSWORD_POLICY, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.PasswordTemplates:
                        this.stack.SetVisibleChildFull(PASSWORD_TEMPLATES, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.ForbiddenPasswords:
                        this.stack.SetVisibleChildFull(FORBIDDEN_PASSWORDS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.PasswordValidation:
                        this.stack.SetVisibleChildFull(PASSWORD_VALIDATION, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.Applications:
                        this.stack.SetVisibleChildFull(APPLICATIONS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.CustomVariables:
                        this.stack.SetVisibleChildFull(CUSTOM_VARIABLES, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.OfflineMode:
                        this.stack.SetVisibleChildFull(OFFLINE, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.Paths:
                        this.stack.SetVisibleChildFull(PATHS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.SerialNumber:
                        this.stack.SetVisibleChildFull(SERIAL_NUMBER, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.TypesSettings:
                        this.stack.SetVisibleChildFull(TYPE_SETTINGS, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.TypesAvailability:
                        this.stack.SetVisibleChildFull(TYPE_AVAILABILITY, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.VersionManagement:
                        this.stack.SetVisibleChildFull(VERSION_MANAGEMENT, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.SessionRecording:
                        this.stack.SetVisibleChildFull(SESSION_RECORDING, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.TicketingService:
                        this.stack.SetVisibleChildFull(TICKETING_SERVICE, StackTransitionType.None);
                        break;
                    case DataSourceSettingsSections.Advanced:
                        this.stack.SetVisibleChildFull(ADVANCED, StackTransitionType.None);
                        break;
                }
            }
        }

        #endregion

        #region Events Delegates

        /// <summary>
        /// Relays an option change from one page to the others. Every stack child that implements
        /// IOptionChangeAware gets OptionChanged with the same name and value, except the sender,
        /// so the originating page is not told about its own change. Children that don't implement
        /// the interface are passed over.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (var w in this.stack.Children)
            {
                if (w == sender) continue;

                if (w is IOptionChangeAware c)
                {
                    c.OptionChanged(optionName, option);
                }
            }
        }

        /// <summary>
        /// Collects the edits of all pages, then persists them. If dataSource is null, nothing
        /// happens and the dialog gets no response.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (this.dataSource == null)
            {
                return;
            }

            // Every page writes its edits into this one settings object, which reaches
            // DataSourceManager only after all pages succeed.
            var newDataSource = this.dataSource.GetEditDataSourceSettings();

            foreach (var w in this.stack.Children)
            {
                var f = w as BaseSystemSettingsView;

                // A user template page is left unsaved when Security exists and reports no user
                // template support; with a null Security it is saved like any other page.
                if (f is UserTemplateSystemSettingsView)
                {
                    var security = this.dataSource.Security;

                    if (security != null && !security.IsUserTemplateSupported)
                    {
                        continue;
                    }
                }

                // Any child that is not a BaseSystemSettingsView, or whose Save returns false,
                // stops the whole save. Later pages are not visited, nothing reaches
                // DataSourceManager and the dialog stays open with no response. For example, if
                // the third page's Save returns false, the remaining pages are skipped.
                if (f == null || !f.Save(newDataSource))
                    return;
            }

            try
            {
                // After persisting, the main window's view is refreshed and the dialog answers Ok.
                DataSourceManager.SaveDataSourceSettings(this.dataSource, newDataSource);

                UIManager.FrmMain.RefreshView();

                this.Respond(ResponseType.Ok);
            }
            catch (UserCancelConnectionException err)
            {
                // A UserCancelConnectionException raised while saving is logged silently and the
                // dialog answers Cancel instead of Ok. Any other exception propagates out of the
                // handler.
                LogManager.LogSilentError(err);

                this.Respond(ResponseType.Cancel);
            }
        }

        #endregion
    }
}
