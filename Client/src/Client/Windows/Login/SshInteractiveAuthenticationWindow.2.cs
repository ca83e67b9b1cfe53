/*
 * A modal prompt for a single keyboard-interactive SSH answer. The constructor sets the prompt
 * text and host, and Password returns the entry's text.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;

namespace Client.Windows.Login
{
    public class SshInteractiveAuthenticationWindow : BaseModalDialog
    {
        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Label lblPassword = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtPassword = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtHost = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butOk = null;

        #endregion

        #region Constructors

        public SshInteractiveAuthenticationWindow(string text, string host = "") : this(text, host, BuilderHelper.CreateBuilder())
        {
        }

        private SshInteractiveAuthenticationWindow(string text, string host, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(SshInteractiveAuthenticationWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The entry is wrapped after Autoconnect so that it is tied to the butVisibility
            // toggle.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), builder.GetObject("butVisibility") as Gtk.Button);
            this.lblPassword.Text = text;
            this.txtHost.Text = host;
        }

        #endregion

        #region Properties
        public string Password => this.txtPassword.Text;

        #endregion

        #region Events
        private void OnTxtCodeChanged(object sender, EventArgs args)
        {
            // Unlike the other prompts, a whitespace-only answer still enables Ok, because only
            // emptiness is checked.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPassword.Text);
        }
        #endregion
    }
}
