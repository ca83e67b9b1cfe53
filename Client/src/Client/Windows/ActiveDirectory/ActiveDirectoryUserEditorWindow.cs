/*
 * A modal dialog that shows an Active Directory user's account name. When opened to change a
 * password, it also collects a new password and the must-change-at-next-logon flag. The
 * changePassword flag, fixed at construction, decides which controls are visible and whether OK
 * depends on a password being typed. The caller reads the results through the three public
 * properties.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryUserEditorWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtUser;
        [UI] private readonly CheckButton chkMustChangePasswordAtNextLogon;
        [UI] private readonly Button butOk;
        [UI] private readonly Label lblPassword;

        private readonly PasswordEntry txtPassword;
        private readonly PasswordbuttonBox frePasswordTextBox;

        private readonly LDAPEntry activeDirectoryUser;
        private readonly bool changePassword;

        public ActiveDirectoryUserEditorWindow(LDAPEntry activeDirectoryUser, bool changePassword) : this(activeDirectoryUser, changePassword, BuilderHelper.CreateBuilder())
        {
        }

        private ActiveDirectoryUserEditorWindow(LDAPEntry activeDirectoryUser, bool changePassword, Builder builder) : base(builder.GetRawOwnedObject("ActiveDirectoryUserEditorWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.frePasswordTextBox = new PasswordbuttonBox(builder.GetRawOwnedObject("boxPasswordButtons"), builder.GetRawOwnedObject("butPasswordVisibility"), builder.GetRawOwnedObject("butPasswordGenerator"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), this.frePasswordTextBox);

            this.activeDirectoryUser = activeDirectoryUser;
            this.changePassword = changePassword;

            this.SetControlStates();

            // A null user leaves the name and check box at their UI defaults; otherwise
            // samAccountName and pwdLastSet must each have at least one value, since both are read
            // at index 0.
            if (this.activeDirectoryUser == null)
            {
                return;
            }

            this.txtUser.Text = this.activeDirectoryUser.Properties["samAccountName"][0].StringValue;
            // A pwdLastSet of "0" means the password must be changed at next logon, so that value
            // pre-checks the box.
            this.chkMustChangePasswordAtNextLogon.Active = this.activeDirectoryUser.Properties["pwdLastSet"][0].StringValue == "0";
        }

        public bool MustChangePasswordAtNextLogon => this.chkMustChangePasswordAtNextLogon.Active;

        public string Password => this.txtPassword.Password;

        public string SelectedUser => this.txtUser.Text;

        private void SetControlStates()
        {
            // Without a password change there is nothing to validate, so OK is enabled at once.
            if (!this.changePassword)
            {
                this.butOk.Sensitive = true;
            }

            this.lblPassword.Visible = this.changePassword;
            this.txtPassword.Visible = this.changePassword;
            this.frePasswordTextBox.Visible = this.changePassword;
            this.chkMustChangePasswordAtNextLogon.Visible = this.changePassword;
        }

        private void OnPasswordChange(object sender, System.EventArgs args)
        {
            if (!this.changePassword)
            {
                return;
            }

            // In change-password mode OK is enabled only while the password is non-empty; emptying
            // the field disables it again.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPassword.Password);
        }
    }
}
