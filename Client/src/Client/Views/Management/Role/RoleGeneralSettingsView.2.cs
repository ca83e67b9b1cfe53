/*
 * Edits a role's general settings: the constructor fills the ID, name, description and
 * administrator fields from the role and sets the checkbox's visibility and editability from the
 * data source, and Save validates the inputs before copying them back into the role. Validation
 * runs in a fixed order and can stop on a prompt, so Save returns false without touching the role
 * when any check fails or the user declines the rename warning.
 */
using System;
using System.Windows.Forms;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Interfaces;

namespace Client.Views.Management.Role    
{
    public class RoleGeneralSettingsView : Grid, ISettingPage    
    {
#pragma warning disable CS0169
        [Builder.Object] private readonly Entry txtID;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly CheckButton chkAdministrator;
#pragma warning restore CS0169

        private readonly BaseConnectionDataSource dataSource;
        private readonly RoleEntity role;

        public RoleGeneralSettingsView(RoleEntity role, BaseConnectionDataSource dataSource) : this(role, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private RoleGeneralSettingsView(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(RoleGeneralSettingsView)))
        {
            // Autoconnect binds the Builder.Object fields, so it must run before any of them is
            // read below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.role = role;
            this.dataSource = dataSource;

            // The ID box shows the ID in upper case; ValidateData later passes this text to the
            // duplicate check together with the name.
            txtID.Text = this.role.UserSecurity.ID.ToString().ToUpperInvariant();
            txtName.Text = this.role.UserSecurity.Name;
            txtDescription.Text = this.role.UserAccount.FullName;
            chkAdministrator.Active = this.role.UserSecurity.IsAdministrator;
            // The checkbox shows only when custom or Active Directory roles are supported, and
            // only an administrator in the current context can change it.
            chkAdministrator.Visible = this.dataSource.Security.IsCustomRoleSupported || this.dataSource.Security.IsActiveDirectoryRoleSupported;
            chkAdministrator.Sensitive = this.dataSource.Engine.Context.IsAdministrator;
            chkAdministrator.Toggled += OnAdministratorToggle;
        }

        public bool Save()
        {
            if (!ValidateData())
            {
                return false;
            }

            role.UserSecurity.Name = txtName.Text;
            role.UserAccount.FullName = txtDescription.Text;
            // The flag is stored as true only when the current context is an administrator and the
            // box is checked; in every other case it is written as false.
            role.UserSecurity.IsAdministrator = dataSource.Engine.Context.IsAdministrator && chkAdministrator.Active;

            return true;
        }

        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            // The '|' character is rejected in role names.
            if (txtName.Text.Contains("|"))
            {
                UIService.ShowValidationMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, "'|'"));
                return false;
            }

            if (dataSource.Context.Role.DuplicateExists(txtName.Text, txtID.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheRoleAlreadyExists);
                return false;
            }

            // An empty stored name means a new role, so the rename warning applies only when an
            // existing name changes; any answer other than Yes cancels the save.
            if (!string.IsNullOrEmpty(role.UserSecurity.Name) && role.UserSecurity.Name != txtName.Text)
            {
                // Notify role name change will break association
                if (UIService.ShowYesNoQuestionMessage(MsgResources.ChangingTheRolesNameWillBreakThePermissionsAssociatedWithItDoYouWantToContinue) != DialogResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        private void OnAdministratorToggle(object sender, EventArgs args)
        {
            if (dataSource.Engine.Context.IsAdministrator)
            {
                // The toggle is reported to other pages through OptionChangeManager under the name
                // isAdministrator, and only when the current context is an administrator.
                OptionChangeManager.SignalChanges(this, "isAdministrator", chkAdministrator.Active);
            }
        }
    }
}
