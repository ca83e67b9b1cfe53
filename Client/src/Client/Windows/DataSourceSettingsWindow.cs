/*
 * Builds a modal settings dialog whose Gtk Stack holds one page per group of data source settings,
 * adding some pages only when the engine's current data source or its Security object reports
 * support for them. The window registers itself with OptionChangeManager as a dispatcher, so an
 * option change reported by one page is relayed by DispatchSignal to the other pages that listen.
 * OpenedSection lets a caller jump straight to a page by mapping a section value to that page's
 * stack name. On OK every page writes into one settings object taken from the data source, and
 * that object is persisted only if every page's Save succeeds.
 */
using Client.Helpers;
using Client.Interfaces;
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
using System;
using System.Collections.Generic;

namespace Client.Windows
{
    public class DataSourceSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// Stack child names for the pages; OpenedSection switches pages by these strings, so each
        /// must equal the name passed to AddTitled for its page.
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

        /// <summary>
        /// Filled in by builder.Autoconnect from the object of the same name in the UI definition;
        /// it is null until then.
        /// </summary>
        [Builder.Object]
        private readonly Stack stack = null;

        /// <summary>
        /// Read from engine.DataSource once, at construction; it may be null, which leaves out
        /// every optional page and makes OK do nothing.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// The private constructor runs first and adds every page, so SignalDispatcherReady is
        /// called only after the window is registered and all its pages exist.
        /// </summary>
        public DataSourceSettingsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder(GetCurrentScriptFilename())) => OptionChangeManager.SignalDispatcherReady(this);

        /// <summary>
        /// Autoconnect must run before anything touches stack, because the field stays null until
        /// it does.
        /// </summary>
        private DataSourceSettingsWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(DataSourceSettingsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Registration is undone when the window is destroyed, so the manager does not keep a
            // dispatcher for a closed window.
            OptionChangeManager.RegisterDispatcher(this);
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);

            dataSource = engine.DataSource;
            // Each flag is false when the data source or its Security is null, so those optional
            // pages are skipped instead of throwing; Tags needs either installed add-ons or
            // default tags to be supported.
            var hasSecurityTagsOrInstalledAddOns = dataSource?.Security != null && (dataSource.Security.IsInstalledAddOnsSupported || dataSource.Security.IsDefaultTagsSupported);
            // The custom user page needs both conditions: Native must be among the supported
            // server user types, and custom user password policies must be supported.
            var hasCustomUserPasswordPolicy = dataSource?.Security != null && dataSource.Security.SupportedServerUserTypes().Contains(ServerUserType.Native) && dataSource.Security.IsCustomUserPasswordPolicySupported;
            var hasVaultSettings = dataSource?.Security != null && dataSource.Security.IsUserTemplateSupported;


            // DispatchSignal and OnOk enumerate the pages in this insertion order, so the order
            // here is also the order in which pages save.
            stack.AddTitled(new VaultSystemSettingsView(Engine), VAULT, UIResources.lblVault);
            stack.AddTitled(new PrivateVaultSystemSettingsView(Engine), PRIVATE_VAULT, UIResources.lblPrivateVault);
            stack.AddTitled(new SecuritySystemSettingsView(Engine), SECURITY, UIResources.lblSecuritySettings);
            stack.AddTitled(new PermissionSetsSystemSettingsView(Engine), PERMISSION_SETS, UIResources.gbPermissionSets);
            
            if (dataSource != null)
            {
                // Hide Vault Settings if the database doesn't support one of the settings under Vault Settings
                if (dataSource.IsSystemSettingsPermissionsSupported || dataSource.IsRootTemplatesSupported)
                {
                    stack.AddTitled(new VaultSettingsSystemSettingsView(Engine), VAULT_SETTINGS, UIResources.gbVaultSettings);
                }
            }

            
            stack.AddTitled(new SystemMessageSystemSettingsView(Engine), SYSTEM_MESSAGE, UIResources.lblSystemMessage);

            if (hasSecurityTagsOrInstalledAddOns)
            {
                stack.AddTitled(new TagsSystemSettingsView(Engine), TAGS, UIResources.lblTags);
            }

            if (hasVaultSettings)
            {
                stack.AddTitled(new UserTemplateSystemSettingsView(Engine), USER_TEMPLATE, UIResources.gbUserTemplate);
            }

            if (hasCustomUserPasswordPolicy)
            {
                stack.AddTitled(new CustomUserSystemSettingsView(Engine), CUSTOM_USER, UIResources.gbCustomUser);
            }

            // From here on, every page is added whatever the data source supports.
            stack.AddTitled(new PasswordPolicySystemSettingsView(Engine), PASSWORD_POLICY, UIResources.gbPasswordPolicy);
            stack.AddTitled(new PasswordTemplatesSystemSettingsView(Engine), PASSWORD_TEMPLATES, UIResources.lblPasswordTemplates);
            stack.AddTitled(new ForbiddenPasswordsSystemSettingsView(Engine), FORBIDDEN_PASSWORDS, UIResources.gbForbiddenPassword);
            stack.AddTitled(new PasswordValidationSystemSettingsView(Engine), PASSWORD_VALIDATION, UIResources.gbPasswordValidation);
            stack.AddTitled(new ApplicationsSystemSettingsView(Engine), APPLICATIONS, UIResources.lblApplications);
            stack.AddTitled(new OfflineSystemSettingsView(Engine), OFFLINE, UIResources.gbCacheOffline);
            stack.AddTitled(new CustomVariablesSystemSettingsView(Engine), CUSTOM_VARIABLES, UIResources.lblCustomVariables);
            stack.AddTitled(new LogsSystemSettingsView(Engine), LOGS, UIResources.lblLogs);
            // The paths page receives the data source directly, and it may be null here.
            stack.AddTitled(new PathsSystemSettingsView(dataSource, Engine), PATHS, UIResources.lblPaths);
            stack.AddTitled(new TypeSettingsSystemSettingsView(Engine), TYPE_SETTINGS, UIResources.gbTypeSettings);
            stack.AddTitled(new TypeAvailabilitySystemSettingsView(Engine), TYPE_AVAILABILITY, UIResources.gbTypeAvailability);
            stack.AddTitled(new VersionManagementSystemSettingsView(Engine), VERSION_MANAGEMENT, UIResources.gbVersionManagement);
            stack.AddTitled(new SessionRecordingSystemSettingsView(Engine), SESSION_RECORDING, UIResources.gbSessionRecording);
            stack.AddTitled(new TicketingServiceSystemSettingsView(Engine), TICKETING_SERVICE, UIResources.lblTicketingService);
            stack.AddTitled(new AdvancedSystemSettingsView(Engine), ADVANCED, UIResources.lblAdvanced);
        }

        public bool IsReady { get; set; }

        /// <summary>
        /// Write-only; a value with no matching case returns early and leaves the current page
        /// unchanged.
        /// </summary>
        public DataSourceSettingsSections OpenedSection
        {
            set
            {
                string name;
                switch (value)
                {
                    case DataSourceSettingsSections.SectionVault:
                        name = VAULT;
                        break;

                    case DataSourceSettingsSections.SectionPrivateVault:
                        name = PRIVATE_VAULT;
                        break;

                    case DataSourceSettingsSections.SectionSecurity:
                        name = SECURITY;
                        break;

                    case DataSourceSettingsSections.SectionVaultSettings:
                        name = VAULT_SETTINGS;
                        break;

                    case DataSourceSettingsSections.SectionSystemMessage:
                        name = SYSTEM_MESSAGE;
                        break;

                    case DataSourceSettingsSections.SectionTags:
                        name = TAGS;
                        break;

                    case DataSourceSettingsSections.SectionUserTemplate:
                        name = USER_TEMPLATE;
                        break;

                    case DataSourceSettingsSections.SectionCustomUser:
                        name = CUSTOM_USER;
                        break;

                    case DataSourceSettingsSections.SectionPasswordPolicy:
                        name = PASSWORD_POLICY;
                        break;

                    case DataSourceSettingsSections.SectionPasswordTemplates:
                        name = PASSWORD_TEMPLATES;
                        break;

                    case DataSourceSettingsSections.SectionForbiddenPassword:
                        name = FORBIDDEN_PASSWORDS;
                        break;

                    case DataSourceSettingsSections.SectionPasswordValidation:
                        name = PASSWORD_VALIDATION;
                        break;

                    case DataSourceSettingsSections.SectionApplications:
                        name = APPLICATIONS;
                        break;

                    case DataSourceSettingsSections.SectionCustomVariables:
                        name = CUSTOM_VARIABLES;
                        break;

                    case DataSourceSettingsSections.SectionOffline:
                        name = OFFLINE;
                        break;

                    case DataSourceSettingsSections.SectionPath:
                        name = PATHS;
                        break;

                    case DataSourceSettingsSections.SectionSerialNumber:
                        name = SERIAL_NUMBER;
                        break;
                    
                    case DataSourceSettingsSections.SectionTypeSettings:
                        name = TYPE_SETTINGS;
                        break;

                    case DataSourceSettingsSections.SectionTypeAvailability:
                        name = TYPE_AVAILABILITY;
                        break;
                    
                    case DataSourceSettingsSections.SectionVersionManagement:
                        name = VERSION_MANAGEMENT;
                        break;

                    case DataSourceSettingsSections.SectionSessionRecording:
                        name = SESSION_RECORDING;
                        break;

                    case DataSourceSettingsSections.SectionTicketingService:
                        name = TICKETING_SERVICE;
                        break;

                    case DataSourceSettingsSections.SectionAdvanced:
                        name = ADVANCED;
                        break;

                    default:
                        return;
                }

                // StackTransitionType.None switches to the page at once, without animation.
                stack.SetVisibleChildFull(name, StackTransitionType.None);
            }
        }

        /// <summary>
        /// OptionChangeManager calls this when a page reports an option change. The change goes to
        /// every other stack page that implements IOptionChangeAware, and the sender is skipped so
        /// a page is never told about its own change.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (var child in stack.Children)
            {
                if (child != sender && child is IOptionChangeAware listener)
                    listener.OptionChanged(optionName, option);
            }
        }

        /// <summary>
        /// With a null data source the handler returns without responding, so the dialog stays
        /// open.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (dataSource == null)
                return;

            // One settings object is shared by all pages. Each Save writes its part into it, and
            // the object is persisted only after every page has succeeded.
            var dsSettings = dataSource.GetEditDataSourceSettings();
            foreach (var obj in stack.Children)
            {
                var systemSettingsView = obj as BaseSystemSettingsView;

                // The page is skipped only when Security exists and reports that user templates
                // are unsupported. With a null Security the property pattern fails, and the page
                // is saved like the others.
                if (systemSettingsView is UserTemplateSystemSettingsView && dataSource.Security is { IsUserTemplateSupported: false })
                    continue;

                // A child that is not a settings view, or a Save that returns false, aborts the
                // whole OK: nothing is persisted and the dialog stays open. Pages earlier in the
                // loop have already written into dsSettings, but that object is only local.
                if (systemSettingsView == null || !systemSettingsView.Save(dsSettings))
                {
                    return;
                }
            }

            try
            {
                // After a successful save, the main window's view is refreshed before the dialog
                // responds Ok.
                DataSourceManager.SaveDataSourceSettings(Engine, dsSettings);

                UIManager.FrmMain.RefreshView(true);
                Respond(ResponseType.Ok);
            }
            catch (UserCancelConnectionException userCancelEx)
            {
                // A user-cancelled connection during the save is logged without showing an error
                // and ends the dialog as Cancel; any other exception propagates out of this
                // handler.
                LogManager.LogSilentError(userCancelEx);
                Respond(ResponseType.Cancel);
            }
        }
    }
}
