/*
 * Shows a modal dialog in which the user types a password twice, generates one, or chooses to have
 * none, and exposes the result through Password after an Ok response. The builder-based
 * constructor binds the declared widgets and handlers. The button handlers then decide the
 * response: Cancel responds Cancel, No Password clears both entries before responding Ok, and Ok
 * responds only after three checks pass in order: the entry is not blank, it has no forbidden
 * character, and both entries match.
 */
using System;
using Gdk;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Services;
using Action = System.Action;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    /// <summary>
    /// Simple password dialog window.
    /// </summary>
    public class ManagePasswordWindow : BaseModalDialog
    {
#pragma warning disable CS0169, CS0414
        [UI] private readonly PasswordEntry
            txtPassword, txtReEnterPassword;

        [UI] private readonly PasswordStrength txtPasswordStrength;

        [UI] private readonly Button
            butGenerate,
            butNoPassword,
            butCancel,
            butOk;

        [UI] private readonly Image
            imgPassword,
            imgGeneratePassword;
#pragma warning restore CS0169, CS0414

        public ManagePasswordWindow() : this(BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Autoconnect must run first because it fills the readonly widget fields that the later
        /// lines dereference; the strength widget is then handed the first entry so that it rates
        /// that field.
        /// </summary>
        private ManagePasswordWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(ManagePasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            this.imgPassword.Pixbuf = (Pixbuf)(ImageResources.GetSvgLargeImage(SvgNames.ChangePassword, ImagePaletteType.Default));
            this.imgGeneratePassword.Pixbuf = (Pixbuf)(ImageResources.GetSvgSmallImage(SvgNames.PasswordGenerator, ImagePaletteType.Default));
        }

        public string Password
        {
            get => this.txtPassword.Password;
            // The setter is private and is used only by the generator handler, so callers can only
            // read the value.
            private set => this.txtPassword.Password = value;
        }

        #region Events

        private void OnNoPassword(object sender, EventArgs args)
        {
            // Both entries are cleared so that Password reads empty after the Ok response, which
            // is how a caller sees the no-password choice.
            this.txtPassword.Password = string.Empty;
            this.txtReEnterPassword.Password = string.Empty;
            Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // A blank or whitespace-only first entry makes Ok do nothing and show no message; the
            // No Password button is the route to an empty password.
            if (string.IsNullOrWhiteSpace(this.txtPassword.Password))
                return;

            // Character rules are checked before equality, so a forbidden character reports the
            // invalid-character error even when the two entries also differ.
            if (!this.IsPasswordValid())
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.ThePasswordContainsAnInvalidCharacter, SQLiteConnectionDataSource.ForbiddenCharacters));
                return;
            }

            if (!this.IsPasswordMatch())
            {
                UIManager.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
                return;
            }

            Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnGeneratePassword(object sender, EventArgs args)
        {
            // The generated value goes into the first entry through the private setter of
            // Password.
            this.Password = UIManager.ShowPasswordGenerator(this.Engine, true);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells if the entered password meets the policies.
        /// </summary>
        /// <returns>True if the password can be accepted.</returns>
        private bool IsPasswordValid()
        {
            return SQLiteConnectionDataSource.ValidatePassword(this.txtPassword.Password);
        }

        /// <summary>
        /// Tells if both passwords are equal.
        /// </summary>
        /// <returns>True if they match.</returns>
        private bool IsPasswordMatch()
        {
            // string.Equals with two strings compares ordinally, so case and every character must
            // match; a blank second entry never equals a non-blank first one.
            return string.Equals(this.txtPassword.Password, this.txtReEnterPassword.Password);
        }

        #endregion
    }
}
