/*
 * Asks for a password, with an optional title, icon, prompt label and reveal toggle. OK becomes
 * sensitive only for text that isn't all whitespace. OnOk copies the entry into Password and then
 * responds Ok and hides the dialog. If the dialog is closed any other way, Password stays the
 * empty string.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.Login
{
    public class LoginPasswordWindow : BaseModalDialog
    {
        public string Password { get; private set; } = string.Empty;

        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Gtk.Image imgLogo;
        [Builder.Object] private readonly Button butOk;
        
        private readonly PasswordEntry txtPassword;
        private readonly PasswordVisibilityButton butVisibility;

        public LoginPasswordWindow(string title, Daldevel.Drawing.Image icon, string passwordLabel = null, string host = null, bool isHideResponse = true) : this(title, icon, passwordLabel, host, isHideResponse, BuilderHelper.CreateBuilder())
        {
        }

        private LoginPasswordWindow(string title, Daldevel.Drawing.Image icon, string passwordLabel, string host, bool isHideResponse, Builder builder) : base(builder.GetRawOwnedObject(nameof(LoginPasswordWindow))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The entry is wrapped together with its visibility button, and butVisibility is
            // assigned inside the same call.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            
            // Null or empty arguments keep the texts and image defined by the builder.
            if (!string.IsNullOrEmpty(title))
            {
                lblTitle.Text = title;
            }

            if (icon is not null)
            {
                imgLogo.Pixbuf = icon.ToPixbuf();
            }

            if (passwordLabel is not null)
            {
                lblPassword.Text = passwordLabel;
            }

            // Example: with isHideResponse false, the text is always revealed and the toggle is
            // hidden. With true, the text is masked and the toggle is shown.
            txtPassword.ForceReveal(!isHideResponse);
            butVisibility.Visible = isHideResponse;
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            butOk.Sensitive = !string.IsNullOrWhiteSpace(txtPassword.Password);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Blank or whitespace-only input leaves the dialog open without a response.
            if (string.IsNullOrWhiteSpace(txtPassword.Password))
            {
                return;
            }

            Password = txtPassword.Password;
            // The response is sent before Hide, so Password is already set when callers get Ok.
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
