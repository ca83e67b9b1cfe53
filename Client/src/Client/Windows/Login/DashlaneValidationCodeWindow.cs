/*
 * A modal dialog for entering a Dashlane validation code. passcodeType picks the message and
 * decides whether Resend is shown: an email code shows it, and any other type hides it. Resend
 * responds Reject and hides the dialog, so the caller has to treat Reject as a request for a new
 * code. Ok is enabled only while the code has non-whitespace text. RememberMe exposes the checkbox
 * state.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Login
{
    public class
        DashlaneValidationCodeWindow : BaseModalDialog
    {
        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Button butOk = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butResendCode = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCode = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage = null;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkRememberMe = null;

        #endregion

        private readonly DashlanePasscodeType passcodeType;

        #region Constructors

        public DashlaneValidationCodeWindow(DashlanePasscodeType passcodeType) : this(passcodeType, BuilderHelper.CreateBuilder())
        {
        }

        private DashlaneValidationCodeWindow(DashlanePasscodeType passcodeType, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(DashlaneValidationCodeWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.passcodeType = passcodeType;
            this.butResendCode.Visible = this.passcodeType == DashlanePasscodeType.Email;
            lblMessage.Text = this.passcodeType == DashlanePasscodeType.Email ? MsgResources.DashlaneEmailOnTheWay : MsgResources.DashlaneGoogleAuthEnterCode;
        }

        #endregion

        #region Properties

        public bool RememberMe => this.chkRememberMe.Active;

        /// <summary>
        /// Token reads and writes the code entry directly, so assigning it also raises the entry's
        /// change handler.
        /// </summary>
        public string Token
        {
            get { return this.txtCode.Text; }
            private set { this.txtCode.Text = value; }
        }

        #endregion

        #region Events

        private void OnButPasswordGenerator(object sender, EventArgs args)
        {
            // The generator's result fills the code field; the meaning of the true argument is not
            // defined here.
            string newPassword = UIManager.ShowPasswordGenerator(true);
            // A null or empty result from the generator keeps the current code.
            Token = string.IsNullOrEmpty(newPassword) ? Token: newPassword;
        }

        private void OnButResend(object sender, EventArgs args)
        {
            // Reject is used instead of Cancel so that a resend request can be told apart from a
            // dismissal.
            this.Respond(Gtk.ResponseType.Reject);
            this.Hide();
        }

        private void OnTxtCodeChanged(object sender, EventArgs args)
        {
            // For example, a code of only spaces leaves Ok disabled.
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(Token);
        }

        #endregion
    }
}
