/*
 * A management window that shows pages for users, user groups, vaults, business units and licenses
 * in a Stack with a sidebar. The constructor works out one access flag per area from the engine's
 * role rights, treating an area as unavailable when DataSourceManager.IsWebUISupported is true for
 * its mode. Initialize adds the pages, so it must be called before the window is useful. It adds
 * each page only when the data source supports it, the access flag allows it, and
 * parameters.AvailableModes is null or contains it. Every page except licenses also requires an
 * unexpired subscription. Initialize then selects the page for parameters.Mode. Each sidebar label
 * shows a count that AddStack refreshes right away and again whenever the view raises
 * RefreshNeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Management;
using Client.Views.Management.BusinessUnits;
using Client.Views.Management.License;
using Client.Views.Management.Role;
using Client.Views.Management.User;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;


namespace Client.Windows.Management
{
    public class UserAndSecurityManagementWindow : BaseModalDialog
    {
        private const string USERS = "users";
        private const string SECURITY_GROUPS = "securityGroups";
        private const string VAULTS = "vaults";
        private const string ROLES = "roles";
        private const string LICENSES = "licenses";
        private const string BUSINESS_UNITS = "businessunits";

#pragma warning disable 649

        [Builder.Object] private readonly Stack stack;
        [Builder.Object] private readonly StackSidebar sidebar;

#pragma warning restore 649

        /// <summary>
        /// Maps each page name to its sidebar label. AddStack fills it and RefreshTitle writes
        /// markup into it.
        /// </summary>
        private readonly Dictionary<string, Label> pageTitles = new Dictionary<string, Label>();

        private readonly SecurityManagementOpenParameters parameters;

        private UsersView usersView;

        public UserAndSecurityManagementWindow(ConnectionEngine engine, SecurityManagementOpenParameters parameters) : this(engine, parameters, BuilderHelper.CreateBuilder())
        {
        }

        private UserAndSecurityManagementWindow(ConnectionEngine engine, SecurityManagementOpenParameters parameters, Builder builder) : base(engine, builder.GetRawOwnedObject("UserAndSecurityManagementWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // A right grants access only when the role has it and the web UI does not handle that
            // mode, so an area handled by the web UI stays hidden even for a role that holds the
            // right.
            this.HasLicenseAccess = this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.LicensesManagement) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Licenses);
            // This one flag gates both the vaults page and the business units page in Initialize.
            this.HasRepositoryAccess = this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.EntryGroups) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Repositories);
            this.HasRoleAccess = this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.RolesManagement) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Roles);
            this.HasUserAccess = this.Engine.Role.HasAccess(SecurityRoleDataSourceRight.UsersManagement) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Users);

            this.parameters = parameters;
        }

        private bool HasLicenseAccess { get; }

        private bool HasRepositoryAccess { get; }

        private bool HasRoleAccess { get; }

        private bool HasUserAccess { get; }

        /// <summary>
        /// Returns true once the pages are set up. An exception that ErrorManager.HandleError
        /// reports as handled gives false. Anything else is rethrown with throw;, which keeps the
        /// original stack trace. Pages added before the exception stay in the stack.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                var dataSource = this.Engine.DataSource;
                // The server info cache is cleared before the support checks below read
                // dataSource.Security.
                dataSource.ResetServerInfoCache();

                var isLicenseExpired = RegistrationManager.SubscriptionExpired;

                // A null list places no restriction. A non-null list only admits the modes it
                // contains.
                var availableModes = this.parameters.AvailableModes;

                //To see the users configuration, the user requires the specific operation to be available and also the user needs to have the UserManagement role
                if (dataSource.Security.IsUserSupported && this.HasUserAccess && isLicenseExpired == false)
                    if (availableModes is null || availableModes.Contains(SecurityManagementOpenMode.Users))
                    {
                        // Unlike the other views, this one is kept in a field so that Dispose and
                        // the release handler can reach it.
                        this.usersView = new UsersView(this.Engine);
                        this.AddStack(usersView, USERS, UIResources.lblUsers);
                    }

                //To see the security roles, the user requires the specific operation to be available and also the user needs to have the SecurityRoleManagement role
                if (this.HasRoleAccess && (dataSource.Security.IsCustomRoleSupported || dataSource.Security.IsActiveDirectoryRoleSupported) && isLicenseExpired == false)
                    if (availableModes is null || availableModes.Contains(SecurityManagementOpenMode.Roles))
                    {
                        var userGroupView = new UserGroupsView(this.Engine);
                        this.AddStack(userGroupView, ROLES, UIResources.lblUserGroups);
                    }

                //To see the vaults configuration, the user requires the specific operation to be available and also the user needs to have the VaultManagement role
                if (dataSource.Security.IsRepositorySupported && this.HasRepositoryAccess && isLicenseExpired == false)
                    if (availableModes is null || availableModes.Contains(SecurityManagementOpenMode.Repositories))
                    {
                        var vaultView = new VaultsView(this.Engine);
                        this.AddStack(vaultView, VAULTS, UIResources.lblVaults);
                    }

                //To see the business units configuration, the user requires the specific operation to be available and also the user needs to have the VaultManagement role
                if (dataSource.Security.IsBusinessUnitSupported && this.HasRepositoryAccess && isLicenseExpired == false)
                    if (availableModes is null || availableModes.Contains(SecurityManagementOpenMode.BusinessUnits))
                    {
                        var businessUnitView = new BusinessUnitsView(this.Engine);
                        this.AddStack(businessUnitView, BUSINESS_UNITS, UIResources.gbBusinessUnits);
                    }

                //To Access licenses the user requires the specific operation to be available and also the user needs to have perform LicenseManagement role
                if (dataSource.Security.IsLicensesSupported && this.HasLicenseAccess)
                    if (availableModes is null || availableModes.Contains(SecurityManagementOpenMode.Licenses))
                    {
                        // Unlike the other pages, licenses stay reachable when the subscription
                        // has expired.
                        var licensesView = new LicensesView(this.Engine);
                        this.AddStack(licensesView, LICENSES, UIResources.lblLicenses);
                    }

                // Users and any other mode have no case here, so no page is explicitly selected. A
                // mode whose page was not added above leaves the current page shown.
                switch (this.parameters.Mode)
                {
                    case SecurityManagementOpenMode.Repositories:
                        this.stack.SetVisibleChildFull(UserAndSecurityManagementWindow.VAULTS, StackTransitionType.None);
                        break;
                    case SecurityManagementOpenMode.Roles:
                        this.stack.SetVisibleChildFull(UserAndSecurityManagementWindow.ROLES, StackTransitionType.None);
                        break;
                    case SecurityManagementOpenMode.Licenses:
                        this.stack.SetVisibleChildFull(UserAndSecurityManagementWindow.LICENSES, StackTransitionType.None);
                        break;
                    case SecurityManagementOpenMode.BusinessUnits:
                        this.stack.SetVisibleChildFull(UserAndSecurityManagementWindow.BUSINESS_UNITS, StackTransitionType.None);
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                if (ErrorManager.HandleError(ex))
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // usersView is null when the users page was not added. The other views are held only
            // as locals and are not disposed here.
            this.usersView?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the view to the stack, captures its sidebar label for the count display, and hooks
        /// the view's refresh event to update that count.
        /// </summary>
        private void AddStack(SecurityManagementView view, string name, string title)
        {
            this.stack.AddTitled(view, name, title);

            // Relies on the sidebar appending the new page's row as its last ListBoxRow, and on
            // that row's first child being a Label. When the cast gives null, no title is recorded
            // for the name.
            Label titleLabel = this.sidebar.GetAllChildrenOfType<ListBoxRow>().ToArray().Last().Children[0] as Label;

            if (titleLabel != null)
            {
                this.pageTitles.Add(name, titleLabel);
            }

            view.PageName = name;
            // The handler reads view.PageName, which is set on the line above, so each view
            // updates its own label.
            view.RefreshNeeded += _ => this.RefreshTitle(view.PageName);
            // Sets the initial count as soon as the page is added.
            RefreshTitle(view.PageName);
        }

        /// <summary>
        /// Each call re-queries the engine context for a fresh count. A page name with no case
        /// returns without touching any label.
        /// </summary>
        private void RefreshTitle(string pageName)
        {
            string title = string.Empty;
            int count = 0;

            switch (pageName)
            {
                case USERS:
                    count = Engine.Context.User.GetAllUsers(true).Length;
                    title = UIResources.lblUsers;
                    break;
                case ROLES:
                    count = Engine.Context.Role.GetAllRoles(true, false).Length;
                    title = UIResources.lblUserGroups;
                    break;
                case LICENSES:
                    count = Engine.Context.DataSourceSettings.Licenses.Length;
                    title = UIResources.lblLicenses;
                    break;
                case VAULTS:
                    count = Engine.Context.Repositories.Length;
                    title = UIResources.lblVaults;
                    break;
                case BUSINESS_UNITS:
                    count = Engine.Context.BusinessUnits.Length;
                    title = UIResources.gbBusinessUnits;
                    break;
                default:
                    return;
            }

            // The count is colored with ThemeManager.InfoForeColor and appended to the plain
            // title. For example, 12 users yield the title followed by "(12)" in that color.
            this.pageTitles[pageName].Markup = title + $" {ColorLabel.GenerateMarkup($"({count})", ThemeManager.InfoForeColor, false)}";
        }

        private void OnStackButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only the users page is refreshed, and only when it is the visible child as the mouse
            // button is released over the stack.
            if (this.stack.VisibleChild is UsersView viewStack)
            {
                viewStack.RefreshUsers(false, false);
            }
        }
    }
}
