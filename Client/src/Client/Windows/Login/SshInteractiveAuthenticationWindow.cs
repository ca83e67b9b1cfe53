/*
 * Asks for one keyboard-interactive answer, showing the given prompt text as the label and the
 * host beside it. OK is enabled whenever the answer is non-empty.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;

namespace Client.Windows.Login
{
    public class SshInteractiveAuthenticationWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butOk;

        [Builder.Object] private readonly Label lblPassword;

        [Builder.Object] private readonly Entry txtPassword;

        [Builder.Object] private readonly Entry txtHost;

        public SshInteractiveAuthenticationWindow(string text, string host = "") : this(text, host, BuilderHelper.CreateBuilder())
        {
        }

        private SshInteractiveAuthenticationWindow(string text, string host, Builder builder) : base(builder.GetRawOwnedObject(nameof(SshInteractiveAuthenticationWindow))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The builder-bound field is replaced with a PasswordEntry wrapped around the same raw
            // object, together with the visibility button.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butVisibility") as Button);
            lblPassword.Text = text;
            txtHost.Text = host;
        }

        /// <summary>
        /// Reads the replaced PasswordEntry, not the object Autoconnect first bound.
        /// </summary>
        public string Password => txtPassword.Text;

        private void OnTxtCodeChanged(object sender, EventArgs args)
        {
            // Any non-empty text enables OK, including text made only of spaces.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassword.Text);
        }
    }
}
