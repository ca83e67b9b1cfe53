/*
 * A modal password prompt whose title, logo and label can each be overridden. Password is set only
 * by OnOk and stays empty until Ok succeeds, so callers should read it after an Ok response.
 * isHideResponse decides whether the input starts masked with a visibility toggle (true) or starts
 * revealed with the toggle hidden (false). Ok is enabled only while the entry holds non-whitespace
 * text, and OnOk checks this again.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Login
{
    public class LoginPasswordWindow : BaseModalDialog
    {
        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Label lblTitle = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblPassword = null;
        [Gtk.Builder.Object] private readonly Gtk.Image imgLogo = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butOk = null;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordVisibilityButton butVisibility;
        #endregion

        #region Constructors
        public LoginPasswordWindow(string title, Image icon, string passwordLabel = null, string host = null, bool isHideResponse = true) : this(title, icon, passwordLabel, host, isHideResponse, BuilderHelper.CreateBuilder())
        {
        }

        private LoginPasswordWindow(string title, Image icon, string passwordLabel, string host, bool isHideResponse, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(LoginPasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The visibility button is created inline and stored in a field so that it can be
            // hidden later.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), this.butVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            // A null or empty title keeps the builder's default text. The label override checks
            // only for null, so an empty string clears the label.
            if (!string.IsNullOrEmpty(title))
            {
                this.lblTitle.Text = title;
            }

            if (icon != null)
            {
                this.imgLogo.Pixbuf = icon.ToPixbuf();
            }

            if (passwordLabel != null)
            {
                this.lblPassword.Text = passwordLabel;
            }

            // For example, isHideResponse false calls ForceReveal(true), which shows the text, and
            // the toggle is hidden.
            this.txtPassword.ForceReveal(!isHideResponse);
            this.butVisibility.Visible = isHideResponse;
        }

        #endregion

        #region Properties

        public string Password { get; private set; } = string.Empty;

        #endregion

        #region Events

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(this.txtPassword.Password);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Input of only whitespace is ignored without a response, so the dialog stays open.
            if (string.IsNullOrWhiteSpace(this.txtPassword.Password))
            {
                return;
            }

            this.Password = this.txtPassword.Password;
            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
