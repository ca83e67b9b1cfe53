/*
 * A modal lock-screen dialog that unlocks the application through Kernel.LockService.
 * CanLockWithApplicationPassword decides whether the password label, entry and separator are
 * shown. When it is false, the constructor clicks Unlock at once, so OnUnlock runs with an empty
 * password and unlocks without asking the user. SetControlStates runs again on every password
 * change, which keeps Unlock enabled only when a password has been typed or none is needed. A
 * successful unlock responds Ok and hides the dialog. Cancel only hides it and sends no response.
 */
using System;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Login
{
    /// <summary>
    /// Window that gets displayed whenever the application gets locked
    /// </summary>
    public class ApplicationLoginWindow : BaseModalDialog
    {
        #region Controls

        [UI] private readonly Gtk.Button butUnlock = null;
        [UI] private readonly Gtk.Label lblPassword = null;
        [UI] private readonly Gtk.Separator sepPassword = null;

        private readonly Views.Controls.PasswordEntry txtPassword;

        #endregion

        #region Constructor

        public ApplicationLoginWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ApplicationLoginWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ApplicationLoginWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The entry has to exist before SetControlStates and the automatic click below,
            // because both read its Password.
            this.txtPassword = new Views.Controls.PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)));
            this.Title = StaticResources.RemoteDesktopManager + " - " + UIResources.gbApplicationLogin;
            SetControlStates();

            if (!Kernel.LockService.CanLockWithApplicationPassword)
            {
                this.butUnlock.Click();
            }
        }

        #endregion

        private void SetControlStates()
        {
            // One flag drives all three widgets, so the password row is either fully shown or
            // fully hidden.
            this.lblPassword.Visible = this.txtPassword.Visible = this.sepPassword.Visible = Kernel.LockService.CanLockWithApplicationPassword;
            // For example, if a password is required and the entry is empty, the result is false;
            // if no password is required, the result is true whatever the entry holds.
            this.butUnlock.Sensitive = !Kernel.LockService.CanLockWithApplicationPassword || !string.IsNullOrEmpty(this.txtPassword.Password);
        }

        #region Events

        private void OnPasswordChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Hide();
        }

        private void OnUnlock(object sender, EventArgs args)
        {
            var password = this.txtPassword.Password;

            if (Kernel.LockService.CanLockWithApplicationPassword && string.IsNullOrEmpty(password))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.PleaseEnterThePassword);
                this.txtPassword.GrabFocus();
                return;
            }

            // If no password is required and the unlock still fails, no message is shown; the
            // entry only gets focus back and the dialog stays open.
            if (!Kernel.LockService.EnsureApplicationUnlocked(password, false))
            {
                if(Kernel.LockService.CanLockWithApplicationPassword)
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.InvalidPasswordEntered);
                }
                this.txtPassword.GrabFocus();
                return;
            }

            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}
