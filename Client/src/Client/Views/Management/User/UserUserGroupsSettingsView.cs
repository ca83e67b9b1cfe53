/*
 * Shows the roles a user can belong to and stores the checked ones as the user's custom roles.
 * LoadSettings reads the user's custom security object, lists every role whose RoleType is Role,
 * and checks those whose ID appears in its CustomRoles strings. Save reads the object again,
 * replaces CustomRoles with the IDs of the checked rows and writes it back as XML into
 * UserSecurity.CustomSecurity. currentUserType starts from the user's administrator flag, is
 * updated through OptionChanged, and SetControlStates reapplies visibility and sensitivity after
 * each change. Administrator roles can only be checked or unchecked when the current session is an
 * administrator.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Views.Management.User
{
    public class UserUserGroupsSettingsView : BaseView, ISettingPage, IOptionChangeAware
    {
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;

        [Builder.Object] private readonly Frame frameRoles;

        // Columns
        [Builder.Object] private readonly ScrolledWindow scrolledWindowCustom;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;

        [Builder.Object] private readonly Box boxCustom;
        [Builder.Object] private readonly Box boxAdmin;

        // Common
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;

        [Builder.Object] private readonly TreeView tvRoles;
        [Builder.Object] private readonly ListStore storeRoles;

        private readonly UserEntity user;
        private CustomSecurity customSecurity;
        private UserType currentUserType;

        public UserUserGroupsSettingsView(ConnectionEngine engine, UserEntity user) : this(engine, user, BuilderHelper.CreateBuilder(Helpers.MethodHelper.GetThisFilePath())) { }

        /// <summary>
        /// IDs as strings of the roles the user belonged to at load time; only IsMemberOfRole reads
        /// them, while the list is being filled.
        /// </summary>
        private string[] customRoles = ArrayUtils.Empty;

        private UserUserGroupsSettingsView(ConnectionEngine engine, UserEntity user, Builder builder) : base(engine, builder.GetRawOwnedObject("UserUserGroupsSettingsView"))
        {
            // Autoconnect has to fill the Builder.Object fields before the boxes and lists below
            // are used.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;
            // Starting state, used until a UserType change arrives through OptionChanged.
            this.currentUserType = this.user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.Standard;

            // The info texts are added once; SetControlStates only shows or hides the scrolled
            // windows that hold them.
            boxCustom.Add(new InfoTextView { Text = UIResources.lblCustomRolesWarning });
            boxAdmin.Add(new InfoTextView { Text = UIResources.lblRolesAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            LoadSettings();
            SetControlStates();
        }

        private BaseConnectionDataSource DataSource => this.Engine.DataSource;

        public bool Save()
        {
            // Read from the user's current CustomSecurity so that ToXml below serializes that
            // object with only CustomRoles replaced.
            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            var roles = new System.Collections.Generic.List<RoleEntity>();

            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleEntity;

                                        if (value is null)
                                        {
                                            return false;
                                        }

                                        // UI.IsMember is set on every listed role, checked or not,
                                        // and only the checked ones are kept when the IDs are
                                        // gathered.
                                        value.UI.IsMember = (bool)this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                                        roles.Add(value);
                                        return false;
                                    });

            // Set roles
            this.customSecurity.CustomRoles = roles.Where(r => r.UI.IsMember)
                                                   .Select(r => r.UserSecurity.ID.ToString())
                                                   .ToArray();

            // For example, rows for roles A and B with only A checked give CustomRoles holding
            // just A's ID as a lower-case Guid string, and that XML replaces the previous
            // CustomSecurity text; with nothing checked the array is empty.
            this.user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only an option named UserType that carries a UserType value is acted on; every other
            // option is ignored.
            if (optionName == @"UserType" && option is UserType userType)
            {
                this.currentUserType = userType;
                this.SetControlStates();
            }
        }

        /// <summary>
        /// The comparison ignores case, so a stored upper-case ID still matches Guid.ToString,
        /// which is lower case. A null CustomRoles array means no memberships.
        /// </summary>
        private bool IsMemberOfRole(Guid roleID)
        {
            if (this.customRoles == null)
            {
                return false;
            }

            return this.customRoles.Any(r => string.Equals(r, roleID.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        private void LoadSettings()
        {
            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            this.customRoles = this.customSecurity.CustomRoles;

            // Keeps only entries whose RoleType is Role.
            foreach (RoleEntity role in this.DataSource.Context.Role.GetAllRoles().Where(role => role.RoleType == RoleType.Role))
            {
                // Columns are membership, image, name, full name, administrator icon and the
                // RoleEntity; MODEL_COLUMN_IS_MEMBER and MODEL_COLUMN_VALUE index the first and
                // the last.
                this.storeRoles.AppendValues(
                                             this.IsMemberOfRole(role.UserSecurity.ID),
                                             role.SmallImage.ToPixbuf(),
                                             role.UserSecurity.Name,
                                             role.UserAccount.FullName,
                                             role.UserSecurity.IsAdministrator ? ImageResources.GetSvgSmallImage(SvgNames.Success).ToPixbuf() : null,
                                             role);
            }
        }

        /// <summary>
        /// For an administrator user the roles frame is hidden, the bulk buttons are disabled and
        /// the admin notice is shown. The list is sensitive whenever standard or custom roles are
        /// supported, and the custom-roles warning is shown only when Active Directory roles are
        /// supported.
        /// </summary>
        private void SetControlStates()
        {
            UserType currentUserType = this.currentUserType;

            this.scrolledWindowAdmin.Visible = currentUserType == UserType.Administrator;
            this.tvRoles.Sensitive = this.DataSource.Security.IsRoleSupported || this.DataSource.Security.IsCustomRoleSupported;

            this.butSelectAll.Sensitive = currentUserType != UserType.Administrator && (this.DataSource.Security.IsRoleSupported || this.DataSource.Security.IsCustomRoleSupported);
            this.butUnselectAll.Sensitive = currentUserType != UserType.Administrator && (this.DataSource.Security.IsRoleSupported || this.DataSource.Security.IsCustomRoleSupported);

            this.scrolledWindowCustom.Visible = this.DataSource.Security.IsActiveDirectoryRoleSupported;

            this.frameRoles.Visible = currentUserType != UserType.Administrator;
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleEntity;

                                        // In a non-administrator session, administrator roles are
                                        // skipped and keep their state; an administrator session
                                        // changes every row.
                                        if (value is null || (!this.DataSource.Engine.Context.IsAdministrator && value.UserSecurity.IsAdministrator))
                                        {
                                            return false;
                                        }

                                        model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);
                                        return false;
                                    });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
                                    {
                                        var value = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleEntity;

                                        // Same guard as select all, so a non-administrator session
                                        // cannot clear an administrator role's check.
                                        if (value is null || (!this.DataSource.Engine.Context.IsAdministrator && value.UserSecurity.IsAdministrator))
                                        {
                                            return false;
                                        }

                                        model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);
                                        return false;
                                    });
        }

        /// <summary>
        /// Flips the clicked row's membership under the same guard as the bulk handlers; a path,
        /// flag or entity that cannot be read leaves the row unchanged.
        /// </summary>
        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            if (!this.storeRoles.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            if (this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is not bool enabled)
            {
                return;
            }

            if (this.storeRoles.GetValue(iter, MODEL_COLUMN_VALUE) is not RoleEntity value)
            {
                return;
            }

            if (!this.DataSource.Engine.Context.IsAdministrator && value.UserSecurity.IsAdministrator)
            {
                return;
            }

            this.storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !enabled);
        }
    }
}
