/*
 * Edits a role's general properties: the ID, name, description and administrator flag are copied
 * from the role into the entry fields when the page is built, and Save copies them back once
 * ValidateData accepts them. The data source decides whether the administrator box is shown
 * (custom or Active Directory roles supported) and whether it can be changed (the current session
 * is an administrator). The role object is left untouched until Save returns true, and each toggle
 * of the box is signalled through OptionChangeManager under the name isAdministrator.
 */
using System;
using System.Windows.Forms;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Management.Role
{
    public class RoleGeneralSettingsView : BaseView, ISettingPage
    {
        [Builder.Object] private readonly Entry txtID;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly CheckButton chkAdministrator;
        private readonly BaseConnectionDataSource dataSource;

        private readonly RoleEntity role;

        public RoleGeneralSettingsView(RoleEntity role, BaseConnectionDataSource dataSource) : this(role, dataSource, BuilderHelper.CreateBuilder(Helpers.MethodHelper.GetThisFilePath())) { }

        private RoleGeneralSettingsView(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("RoleGeneralSettingsView"))
        {
            // Autoconnect must run first so the Builder.Object fields are filled before any of
            // them is read below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.role = role;
            this.dataSource = dataSource;

            // Shown in upper case; ValidateData later passes this upper-cased text, not the Guid,
            // to DuplicateExists.
            this.txtID.Text = this.role.UserSecurity.ID.ToString().ToUpperInvariant();
            this.txtName.Text = this.role.UserSecurity.Name;
            // The description field edits the account's FullName rather than a separate
            // description property.
            this.txtDescription.Text = this.role.UserAccount.FullName;
            this.chkAdministrator.Active = this.role.UserSecurity.IsAdministrator;
            this.chkAdministrator.Visible = this.dataSource.Security.IsCustomRoleSupported || this.dataSource.Security.IsActiveDirectoryRoleSupported;
            this.chkAdministrator.Sensitive = this.dataSource.Engine.Context.IsAdministrator;

            this.chkAdministrator.Toggled += OnAdministratorToggle;
        }

        public bool Save()
        {
            // A failed check returns false with nothing written to the role.
            if (!this.ValidateData())
            {
                return false;
            }

            this.role.UserSecurity.Name = this.txtName.Text;
            this.role.UserAccount.FullName = this.txtDescription.Text;
            // The stored flag is true only when the session is an administrator and the box is
            // checked; for a non-administrator session it is written as false whatever the box
            // shows.
            this.role.UserSecurity.IsAdministrator = this.dataSource.Engine.Context.IsAdministrator && this.chkAdministrator.Active;
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each with its own message:
        /// blank name, a '|' character, a name DuplicateExists reports as taken, and finally a
        /// rename confirmation. The question is asked only when the stored name is non-empty and
        /// differs, so renaming 'Ops' to 'Ops2' asks and any answer but Yes rejects, while a role
        /// with an empty stored name is never asked.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (this.txtName.Text.Contains("|"))
            {
                UIService.ShowValidationMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, "'|'"));
                return false;
            }

            if (this.dataSource.Context.Role.DuplicateExists(this.txtName.Text, this.txtID.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheRoleAlreadyExists);
                return false;
            }

            if (!string.IsNullOrEmpty(this.role.UserSecurity.Name) && this.role.UserSecurity.Name != this.txtName.Text && UIService.ShowYesNoQuestionMessage(MsgResources.ChangingTheRolesNameWillBreakThePermissionsAssociatedWithItDoYouWantToContinue) != DialogResult.Yes)
            {
                return false;
            }

            return true;
        }

        private void OnAdministratorToggle(object sender, EventArgs args)
        {
            // Signals only when the session may change the flag, matching the check in Save.
            if (this.dataSource.Engine.Context.IsAdministrator)
            {
                OptionChangeManager.SignalChanges(this, "isAdministrator", this.chkAdministrator.Active);
            }
        }
    }
}
