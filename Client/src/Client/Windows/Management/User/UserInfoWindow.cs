/*
 * A tabbed dialog for editing one user, built as a Stack of settings pages. The General and
 * Advanced pages are always added; every other page is added only when the data source's security
 * says the feature is supported. The window also acts as an option-change dispatcher. It registers
 * with OptionChangeManager while the pages are built, signals readiness once the private
 * constructor is done, and unregisters when destroyed. DispatchSignal relays one page's option
 * change to the others. On OK, the General page is validated first and then each page is saved in
 * stack order. The dialog responds Ok only if every page saves.
 */
#nullable disable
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
    public class UserInfoWindow : BaseModalDialog, IOptionChangeDispatcher
    {
#pragma warning disable 649

        [Gtk.Builder.Object] private readonly Stack stack;

#pragma warning restore 649

        private readonly UserEntity user = null;
        private readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// Child names for the Stack pages. Titles come from UIResources.
        /// </summary>
        private const string GENERAL = "general";
        private const string USER_GROUPS = "userGroups";
        private const string PRIVILEGES = "privileges";
        private const string PERMISSIONS = "permissions";
        private const string VAULTS = "vaults";
        private const string APPLICATION_ACCESS = "applicationAccess";
        private const string ADVANCED = "advanced";
        private const string INFORMATION = "information";
        private const string LINKED_ACCOUNT = "linkedAccount";

        private UserGeneralSettingsView userGeneralSettingsView;
        private UserUserGroupsSettingsView userUserGroupsSettingsView;
        private UserVaultsSettingsView userVaultsSettingsView;
        private UserApplicationAccessSettingsView userApplicationAccessSettingsView;
        private UserAdvancedSettingsView userAdvancedSettingsView;
        private UserInformationSettingsView userInformationSettingsView;
        private UserLinkedAccountSettingsView userLinkedAccountSettingsView;

        /// <summary>
        /// Readiness is signalled only here, after the private constructor has added every page, so
        /// all pages exist before the dispatcher is declared ready.
        /// </summary>
        public UserInfoWindow(UserEntity user, bool isNew, BaseConnectionDataSource dataSource) : this(user, isNew, dataSource, BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        private UserInfoWindow(UserEntity user, bool isNew, BaseConnectionDataSource dataSource, global::Gtk.Builder builder) : base(builder.GetRawOwnedObject("UserInfoWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();
            // Registered before the pages are created. The Destroyed handler below ends the
            // registration together with the window.
            OptionChangeManager.RegisterDispatcher(this, false);
            this.dataSource = dataSource;
            this.Destroyed += (_, _) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };
            this.user = user;

            // Only these two pages receive isNew. Both are created for every user, whatever the
            // data source supports.
            this.userGeneralSettingsView = new UserGeneralSettingsView(this.Engine, user, isNew);
            this.userAdvancedSettingsView = new UserAdvancedSettingsView(this.Engine, user, isNew);

            // The order of the AddTitled calls sets both the tab order and the order in which OnOk
            // saves the pages.
            this.stack.AddTitled(this.userGeneralSettingsView, GENERAL, UIResources.lblGeneral);

            if (this.dataSource.Security.IsActiveDirectoryRoleSupported || dataSource.Security.IsCustomRoleSupported)
            {
                this.userUserGroupsSettingsView = new UserUserGroupsSettingsView(this.Engine, user);

                this.stack.AddTitled(this.userUserGroupsSettingsView, USER_GROUPS, UIResources.lblUserGroups);
            }

            if (this.dataSource.Security.IsRepositorySupported)
            {
                this.userVaultsSettingsView = new UserVaultsSettingsView(this.Engine, user);

                this.stack.AddTitled(this.userVaultsSettingsView, VAULTS, UIResources.gbRepositories);
            }

            // Shown when has-access is supported, or for a non-administrator when the global
            // ConnectionManager.DataSource supports time-based access. Either condition alone is
            // enough.
            if (this.dataSource.Security.IsHasAccessSupported || (!user.UserSecurity.IsAdministrator && ConnectionManager.DataSource.SupportUserTimeBasedAccess))
            {
                this.userApplicationAccessSettingsView = new UserApplicationAccessSettingsView(this.Engine, user);

                this.stack.AddTitled(this.userApplicationAccessSettingsView, APPLICATION_ACCESS, UIResources.gbApplicationAccess);
            }

            // Advanced always comes after the optional group, vault and access pages, and before
            // Linked Account and Information.
            this.stack.AddTitled(this.userAdvancedSettingsView, ADVANCED, UIResources.lblSettings);
            if (this.dataSource.Security.IsLinkedAccountSupported)
            {
                this.userLinkedAccountSettingsView = new UserLinkedAccountSettingsView(Engine, user);

                this.stack.AddTitled(this.userLinkedAccountSettingsView, LINKED_ACCOUNT, UIResources.lblLinkedAccount);
            }

            if (this.dataSource.Security.IsUserProfileSupported)
            {
                this.userInformationSettingsView = new UserInformationSettingsView(this.Engine, user);

                this.stack.AddTitled(this.userInformationSettingsView, INFORMATION, UIResources.lblInformation);
            }
        }

        /// <summary>
        /// These values are read from the General page, for the caller to use after the dialog
        /// closes.
        /// </summary>
        public bool CreateSQLServerLogin => this.userGeneralSettingsView.CreateSQLServerLogin;

        public bool IntegratedSecurity => this.userGeneralSettingsView.IntegratedSecurity;

        public bool IsReady { get; set; }

        public string Password => this.userGeneralSettingsView.Password;

        /// <summary>
        /// Forwards the change to every page except the sender, and only to pages implementing
        /// IOptionChangeAware. For example, a change raised by the General page reaches Advanced
        /// but is not echoed back to General.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Widget child in this.stack.Children)
            {
                if (!ReferenceEquals(child, sender) && child is IOptionChangeAware myInterface)
                {
                    myInterface.OptionChanged(optionName, option);
                }
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            // If validation fails, the method returns early and the dialog stays open with nothing
            // saved.
            if (!this.userGeneralSettingsView.ValidateData())
            {
                return;
            }

            foreach (Widget child in this.stack.Children)
            {
                // A page whose Save returns false stops the loop and keeps the dialog open. Pages
                // earlier in the stack have already saved by then.
                if (!(child as ISettingPage)?.Save() ?? true)
                {
                    return;
                }
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
