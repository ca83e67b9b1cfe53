/*
 * Builds a management window that stacks pages for users, user groups, vaults, business units and
 * licenses, with a sidebar to switch between them. Each page appears only if the data source
 * supports that feature, the current role holds the matching right, the web UI does not handle
 * that mode, and the caller's AvailableModes allows it. Every page except licenses also requires
 * an unexpired subscription. The constructor computes the access flags, and Initialize must then
 * be called with the data source to build the pages and pick the visible one. AddStack remembers
 * each page's sidebar label so that RefreshTitle can rewrite it with an item count whenever the
 * page raises RefreshNeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Client.Helpers;
using Client.Models;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Management;
using Client.Views.Management.BusinessUnits;
using Client.Views.Management.License;
using Client.Views.Management.Role;
using Client.Views.Management.User;

using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Widgets;

using Gdk;

using Gtk;
using SecurityManagementView = Client.Views.Management.SecurityManagementView;

namespace Client.Windows.Management
{
	public class UserAndSecurityManagementWindow : BaseModalDialog
	{
		const string USERS = "users";
		const string SECURITY_GROUPS = "securityGroups";
		const string VAULTS = "vaults";
		const string ROLES = "roles";
		const string LICENSES = "licenses";
		const string BUSINESS_UNITS = "businessunits";

		[global::Gtk.Builder.ObjectAttribute] readonly global::Gtk.Stack stack = null;
		[global::Gtk.Builder.ObjectAttribute] readonly global::Gtk.StackSidebar sidebar = null;
		
		private readonly SecurityManagementOpenParameters parameters;
		private UsersView usersView;
		private BaseConnectionDataSource dataSource;

		/// <summary>
		/// Maps each page name to its sidebar label. AddStack fills it and RefreshTitle reads it.
		/// </summary>
		private readonly Dictionary<string, Gtk.Label> pageTitles = new Dictionary<string, Label>();
		public UserAndSecurityManagementWindow(SecurityManagementOpenParameters parameters) : this(parameters, BuilderHelper.CreateBuilder())
		{
		}

		private UserAndSecurityManagementWindow(SecurityManagementOpenParameters parameters, Builder builder) : base(builder.GetRawOwnedObject("UserAndSecurityManagementWindow"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

			// Each flag requires both the role right and the absence of web UI support for that
			// mode. Business units have no flag of their own and reuse HasRepositoryAccess.
			HasLicenseAccess = Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageLicenses) &&
			                   !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Licenses);

			HasRepositoryAccess = Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageVaults) &&
			                      !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Vaults);

			HasRoleAccess = Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageRoles) &&
			                !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Roles);

			HasUserAccess = Engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageUsers) &&
			                !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Users);

			this.parameters = parameters;
        }
		private bool HasLicenseAccess { get; }

		private bool HasRepositoryAccess { get; }

		private bool HasRoleAccess { get; }

		private bool HasUserAccess { get; }

		/// <summary>
		/// Returns true once the pages are built. If an exception is reported as handled by
		/// ErrorManager, it returns false; otherwise the exception is rethrown.
		/// </summary>
		public bool Initialize(BaseConnectionDataSource dataSource)
		{
			try
			{
                this.dataSource = dataSource;
				if (dataSource is RDMSConnectionDataSource)
				{
					//Reset ServerInfo variables in order to get the latest
					ConnectionManager.ResetServerInfo();
				}

                // The subscription state is read once and gates every page except licenses.
                var subscriptionValid = !RegistrationManager.SubscriptionExpired;
                var modes = parameters.AvailableModes;

                if (dataSource.Security.IsUserSupported && HasUserAccess && subscriptionValid)
                {
                    // A null AvailableModes means no restriction. Otherwise a page is added only
                    // if its mode is listed.
                    if (modes == null || modes.Contains(SecurityManagementOpenMode.Users))
                    {
	                    usersView = new UsersView(this.dataSource);
                        AddStack(usersView, USERS, Daldevel.RemoteDesktopManager.Properties.UIResources.lblUsers);
                    }
                }

				// The user-groups page needs either custom role support or Active Directory role
				// support.
				if (HasRoleAccess && (this.dataSource.Security.IsCustomRoleSupported || dataSource.Security.IsActiveDirectoryRoleSupported) && subscriptionValid)
				{
                    if (modes == null || modes.Contains(SecurityManagementOpenMode.Roles))
                    {
	                    var groupsView = new UserGroupsView(this.dataSource);
                        AddStack(groupsView, ROLES, Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserGroups);
                    }
				}

                if (this.dataSource.Security.IsRepositorySupported && HasRepositoryAccess && subscriptionValid)
                {
                    if (modes == null || modes.Contains(SecurityManagementOpenMode.Vaults))
                    {
                        var vaultView = new VaultsView(this.dataSource);
                        AddStack(vaultView, VAULTS, Daldevel.RemoteDesktopManager.Properties.UIResources.lblVaults);
                    }
                }

                // Business units are gated by the vault access flag, not by a right of their own.
                if (this.dataSource.Security.IsBusinessUnitSupported && HasRepositoryAccess && subscriptionValid)
                {
                    if (modes == null || modes.Contains(SecurityManagementOpenMode.EntityBusinessUnits))
                    {
                        var businessUnityView = new BusinessUnitsView(this.dataSource);
                        AddStack(businessUnityView, BUSINESS_UNITS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbBusinessUnits);
                    }
                }

                // The license page does not check subscriptionValid, so it stays reachable after
                // the subscription has expired.
                if (this.dataSource.Security.IsLicensesSupported && HasLicenseAccess)
                {
                    if (modes == null || modes.Contains(SecurityManagementOpenMode.Licenses))
                    {
                        var licenseView = new LicensesView(this.dataSource);
                        AddStack(licenseView, LICENSES, Daldevel.RemoteDesktopManager.Properties.UIResources.lblLicenses);
                    }
				}

				//Set which security part is visible
				switch (parameters.Mode)
				{
					case SecurityManagementOpenMode.Vaults:
						stack.SetVisibleChildFull(VAULTS, StackTransitionType.None);
						break;
					case SecurityManagementOpenMode.Roles:
						stack.SetVisibleChildFull(ROLES, StackTransitionType.None);
						break;
					case SecurityManagementOpenMode.Licenses:
						stack.SetVisibleChildFull(LICENSES, StackTransitionType.None);
						break;
					case SecurityManagementOpenMode.EntityBusinessUnits:
                        stack.SetVisibleChildFull(BUSINESS_UNITS, StackTransitionType.None);
                        break;
                    case SecurityManagementOpenMode.Users:
                    default:

						break;
				}

				return true;
			}
			catch (Exception ex)
			{
				bool handled = ErrorManager.HandleError(ex);
				if (!handled)
					throw;
			}

			return false;
		}

        /// <summary>
        /// Only the users view is disposed explicitly here, before the base dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            usersView?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds a page to the stack and treats the last sidebar row as the one just created for it,
        /// so pages must be added one at a time through this method. Its first child, if it is a
        /// Label, is stored as the title label. The page then gets its name, a handler that
        /// refreshes the title whenever the page reports a change, and an initial title.
        /// </summary>
        void AddStack(SecurityManagementView view, string name, string title)
        {
	        stack.AddTitled(view, name, title);
	     
	        var rows = sidebar.GetAllChildrenOfType<ListBoxRow>().ToArray();
            if(((Container)rows[rows.Length-1]).Children[0] is Label label) pageTitles.Add(name, label);
            
	        view.PageName = name;
	        view.RefreshNeeded += (secView) => RefreshTitle(view.PageName);
            
            RefreshTitle(view.PageName);
        }

        /// <summary>
        /// Looks up the item count and the localized title for the page, then writes markup of the
        /// form "Users (12)" for a page holding 12 users, with the count coloured in the theme's
        /// info colour. Unknown page names return without touching any label.
        /// </summary>
        void RefreshTitle(string pageName)
        {
	        string title = string.Empty;
	        int itemCount = 0;

	        switch (pageName)
	        {
		        case USERS:
			        itemCount = dataSource.Context.User.GetAllUsers(true).Length;
			        title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblUsers;
                    break;
		        case ROLES:
			        itemCount = dataSource.Context.Role.GetAllRoles(true, false).Length;
			        title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserGroups;
                    break;
		        case LICENSES:
			        itemCount = dataSource.Engine.Licenses.Length;
			        title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblLicenses;
                    break;
		        case VAULTS:
			        itemCount = dataSource.Context.Repositories.Length;
			        title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblVaults;
                    break;
                case BUSINESS_UNITS:
			        itemCount = dataSource.Context.BusinessUnits.Length;
			        title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbBusinessUnits;
                    break;
                default:
                    return;
            }

            // Markup is assigned, not Text, so the coloured span produced by ColorLabel is
            // rendered rather than shown as text.
            pageTitles[pageName].Markup = $"{title} {ColorLabel.GenerateMarkup(string.Format($"({itemCount})"), ThemeManager.InfoForeColor)}";
        }

        /// <summary>
        /// Releasing a button on the stack reloads the user list, with both flags false, but only
        /// while the users page is visible. Other pages are not refreshed here.
        /// </summary>
        void OnStackButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            if (stack.VisibleChild is UsersView view)
            {
                view.RefreshUsers(false, false);
            }
        }
	}
}
