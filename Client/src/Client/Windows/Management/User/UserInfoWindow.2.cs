/*
 * Shows a modal dialog for one user as a stack of pages. The general and settings pages are always
 * present; the user groups, vaults, application access, linked account and information pages are
 * added only when the data source's security reports support for them. The dialog registers with
 * OptionChangeManager as a dispatcher, relays option changes between pages, unregisters when
 * destroyed and signals readiness once every page is added. OK validates the general page, then
 * saves the pages in stack order and closes only if all saves succeed. The general page also
 * provides the SQL login, integrated security and password values.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Management.User;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Management.User
{
    public partial class UserInfoWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        private const string GENERAL = "general";
        private const string USER_GROUPS = "userGroups";
        private const string PRIVILEGES = "privileges";
        private const string PERMISSIONS = "permissions";
        private const string VAULTS = "vaults";
        private const string APPLICATION_ACCESS = "applicationAccess";
        private const string ADVANCED = "advanced";
        private const string INFORMATION = "information";
        private const string LINKED_ACCOUNT = "linkedAccount";

        [Builder.Object] private readonly Stack stack;

        private readonly UserEntity user;
        private readonly BaseConnectionDataSource dataSource;
        private readonly UserGeneralSettingsView userGeneralSettingsView;
        private readonly UserUserGroupsSettingsView userUserGroupsSettingsView;
        private readonly UserVaultsSettingsView userVaultsSettingsView;
        private readonly UserApplicationAccessSettingsView userApplicationAccessSettingsView;
        private readonly UserAdvancedSettingsView userAdvancedSettingsView;
        private readonly UserInformationSettingsView userInformationSettingsView;
        private readonly UserLinkedAccountSettingsView userLinkedAccountSettingsView;

        public UserInfoWindow(UserEntity user, bool isNew, BaseConnectionDataSource dataSource) : this(user, isNew, dataSource, BuilderHelper.CreateBuilder())
        {
            // Runs after the private constructor has added every page, so dispatched signals can
            // reach all of them.
            OptionChangeManager.SignalDispatcherReady(this);
        }

        private UserInfoWindow(UserEntity user, bool isNew, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("UserInfoWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            OptionChangeManager.RegisterDispatcher(this);

            this.dataSource = dataSource;
            // Unregistering on Destroyed pairs with the registration above, so the manager drops
            // this dialog once it is gone.
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);
            this.user = user;
            // The general and advanced views are always built; the other view fields stay null
            // when their feature is unsupported.
            this.userGeneralSettingsView = new UserGeneralSettingsView(this.dataSource.Engine, user, isNew);
            
            this.userAdvancedSettingsView = new UserAdvancedSettingsView(this.dataSource.Engine, user, isNew);
            
            stack.AddTitled(userGeneralSettingsView, GENERAL, UIResources.lblGeneral);

            // A user groups page appears if either Active Directory roles or custom roles are
            // supported.
            if (this.dataSource.Security.IsActiveDirectoryRoleSupported || this.dataSource.Security.IsCustomRoleSupported)
            {
                this.userUserGroupsSettingsView = new UserUserGroupsSettingsView(this.dataSource.Engine, user);
                stack.AddTitled(userUserGroupsSettingsView, USER_GROUPS, UIResources.lblUserGroups);
            }

            if (this.dataSource.Security.IsRepositorySupported)
            {
                this.userVaultsSettingsView = new UserVaultsSettingsView(this.dataSource.Engine, user);
                stack.AddTitled(userVaultsSettingsView, VAULTS, UIResources.gbRepositories);
            }

            // Application access is shown when the data source supports has-access settings, or,
            // for a non-administrator, when the global data source supports time-based access.
            if (this.dataSource.Security.IsHasAccessSupported || (!user.UserSecurity.IsAdministrator && ConnectionManager.DataSource.SupportUserTimeBasedAccess))
            {
                this.userApplicationAccessSettingsView = new UserApplicationAccessSettingsView(user, this.dataSource);
                stack.AddTitled(userApplicationAccessSettingsView, APPLICATION_ACCESS, UIResources.gbApplicationAccess);
            }

            // Added after the optional group, vault and access pages, so its place in the stack
            // depends on which of them exist.
            stack.AddTitled(userAdvancedSettingsView, ADVANCED, UIResources.lblSettings);

            if (this.dataSource.Security.IsLinkedAccountSupported)
            {
                this.userLinkedAccountSettingsView = new UserLinkedAccountSettingsView(user, this.dataSource);
                stack.AddTitled(userLinkedAccountSettingsView, LINKED_ACCOUNT, UIResources.lblLinkedAccount);
            }

            if (this.dataSource.Security.IsUserProfileSupported)
            {
                this.userInformationSettingsView = new UserInformationSettingsView(user, this.dataSource);
                stack.AddTitled(userInformationSettingsView, INFORMATION, UIResources.lblInformation);
            }
        }

        /// <summary>
        /// The null-conditional fallbacks give false, true and null for these three values if no
        /// general view is present.
        /// </summary>
        public bool CreateSQLServerLogin => userGeneralSettingsView?.CreateSQLServerLogin ?? false;
        
        public bool IntegratedSecurity => userGeneralSettingsView?.IntegratedSecurity ?? true;

        public bool IsReady { get; set; }

        public string Password => userGeneralSettingsView?.Password;

        #region Implements IOptionChangeDispatcher

        /// <summary>
        /// Forwards an option change to every stacked page that implements IOptionChangeAware
        /// except the page that raised it.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Widget w in stack.Children)
            {
                if (ReferenceEquals(w, sender) || !(w is IOptionChangeAware optionChangeAware)) continue;

                optionChangeAware.OptionChanged(optionName, option);
            }
        }

        #endregion Implements IOptionChangeDispatcher

        private void OnOk(object sender, EventArgs args)
        {
            // Validation of the general page runs before anything is saved, so invalid input
            // leaves every page unsaved and the dialog open.
            if (!userGeneralSettingsView.ValidateData())
            {
                return;
            }

            foreach (Widget w in stack.Children)
            {
                ISettingPage settingPage = w as ISettingPage;
                // A page that is not an ISettingPage yields false and stops the loop, as does a
                // failed Save; pages saved before it keep their changes.
                bool isValid = settingPage?.Save() ?? false;

                if (!isValid)
                {
                    return;
                }
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
