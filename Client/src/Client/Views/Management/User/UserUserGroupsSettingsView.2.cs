/*
 * Lets a user's custom role memberships be picked and stores them inside the user's custom
 * security XML. LoadSettings reads the stored role IDs into customRoles and lists every custom
 * role with a checkbox. SetControlStates then shows or enables parts of the page from
 * currentUserType and the data source's role support, and OptionChanged keeps currentUserType in
 * step with the user-type choice made elsewhere. Save rebuilds the ID list from the checked rows,
 * serializes the custom security object and writes it back to the user.
 */
using System;
using System.Linq;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using static Daldevel.RemoteDesktopManager.Services.Extensions;

namespace Client.Views.Management.User
{
    public class UserUserGroupsSettingsView : Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Column 0 holds the membership checkbox and column 5 the RoleEntity; the columns between
        /// hold the image, name, description and administrator icon.
        /// </summary>
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;
#pragma warning disable CS0169
        [Builder.Object] private readonly Frame frameRoles;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowCustom;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
        [Builder.Object] private readonly Box boxCustom;
        [Builder.Object] private readonly Box boxAdmin;
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;
        [Builder.Object] private readonly TreeView tvRoles;
        [Builder.Object] private readonly ListStore storeRoles;
#pragma warning restore CS0169

        private readonly UserEntity user;
        private readonly BaseConnectionDataSource dataSource;
        private CustomSecurity customSecurity;
        /// <summary>
        /// Starts from the user's stored administrator flag, changes only through OptionChanged and
        /// drives SetControlStates.
        /// </summary>
        private UserType currentUserType;

        public UserUserGroupsSettingsView(UserEntity user, BaseConnectionDataSource dataSource) : this(user, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Role ID strings stored for the user, read in LoadSettings; the field starts empty so
        /// IsMemberOfRole works before loading.
        /// </summary>
        private string[] customRoles = ArrayUtils.Empty;

        private UserUserGroupsSettingsView(UserEntity user, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(UserUserGroupsSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.user = user;
            this.dataSource = dataSource;

            currentUserType = this.user.UserSecurity.IsAdministrator ? UserType.Admin : UserType.User;

            boxCustom.Add(new InfoTextView
            {
                Text = UIResources.lblCustomRolesWarning
            });

            boxAdmin.Add(new InfoTextView
            {
                Text = UIResources.lblRolesAreOnlyAvailableIfTheUserIsNotAnAdministrator
            });

            LoadSettings();
            SetControlStates();
        }

        public bool Save()
        {
            // The custom security object is fetched again here rather than reused from
            // LoadSettings.
            customSecurity = user.UserSecurity.GetCustomSecurityObject();
            var roles = new System.Collections.Generic.List<RoleEntity>();
            storeRoles.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleEntity role))
                {
                    return false; // continue
                }

                role.UI.IsMember = (bool)storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                roles.Add(role);
                return false;
            });

            // Only checked roles are kept, as ID strings; for example, checking two of three roles
            // stores a two-element array, and unchecking all of them stores an empty one.
            customSecurity.CustomRoles = roles.Where(r => r.UI.IsMember).Select(r => r.UserSecurity.ID.ToString()).ToArray();
            // The roles are written even when the user type is Admin and the roles frame is
            // hidden.
            user.UserSecurity.CustomSecurity = customSecurity.ToXml();
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only the UserType option with a UserType value is acted on; other option names are
            // ignored.
            if (optionName == "UserType" && option is UserType userType)
            {
                currentUserType = userType;
                SetControlStates();
            }
        }

        private bool IsMemberOfRole(Guid roleID)
        {
            if (customRoles == null) { return false; }
            // Guid.ToString gives lowercase hex, so the comparison ignores case so that IDs stored
            // in upper case also match.
            return customRoles.Any(r => string.Equals(r, roleID.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        private void LoadSettings()
        {
            customSecurity = user.UserSecurity.GetCustomSecurityObject();
            customRoles = customSecurity.CustomRoles;

            // Only roles of type Custom get a row; the checkbox starts checked when the role's ID
            // is in customRoles.
            foreach (var role in dataSource.Context.Role.GetAllRoles(true, false).Where(role => role.RoleType == RoleType.Custom))
            {
                storeRoles.AppendValues(IsMemberOfRole(role.UserSecurity.ID), role.SmallImage.ToPixbuf(), role.UserSecurity.Name, role.UserAccount.FullName, role.UserSecurity.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null, role);
            }
        }

        private void SetControlStates()
        {
            // For example, with user type Admin the administrator notice shows, the roles frame
            // hides and both bulk buttons are disabled; with User the frame shows and the buttons
            // follow role support.
            var administratorSelected = currentUserType == UserType.Admin;

            scrolledWindowAdmin.Visible = administratorSelected;
            tvRoles.Sensitive = dataSource.Security.IsRoleSupported || dataSource.Security.IsCustomRoleSupported;
            butSelectAll.Sensitive = !administratorSelected && (dataSource.Security.IsRoleSupported || dataSource.Security.IsCustomRoleSupported);
            butUnselectAll.Sensitive = !administratorSelected && (dataSource.Security.IsRoleSupported || dataSource.Security.IsCustomRoleSupported);

            // The custom-roles warning area shows only when Active Directory roles are supported,
            // whatever the user type.
            scrolledWindowCustom.Visible = dataSource.Security.IsActiveDirectoryRoleSupported;
            frameRoles.Visible = currentUserType != UserType.Admin;
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                // && binds tighter than ||, so a row is skipped when it has no role, or when the
                // role is an administrator role and the current context is not an administrator.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleEntity role) || !dataSource.Engine.Context.IsAdministrator && role.UserSecurity.IsAdministrator)
                {
                    return false; // continue
                }

                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleEntity role) || !dataSource.Engine.Context.IsAdministrator && role.UserSecurity.IsAdministrator)
                {
                    return false; // continue
                }

                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);
                return false;
            });
        }

        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            if (!storeRoles.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            if (!(storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is bool isMember))
            {
                return;
            }

            // This uses the same rule as the bulk handlers: only an administrator context can
            // change administrator roles.
            if (!(storeRoles.GetValue(iter, MODEL_COLUMN_VALUE) is RoleEntity role) || !dataSource.Engine.Context.IsAdministrator && role.UserSecurity.IsAdministrator)
            {
                return;
            }

            storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !isMember);
        }
    }
}
