/*
 * Modal dialog that collects a database name and a password, exposing the name as a read-write
 * property and the password as read-only. Its OK button is enabled only while the password is
 * non-empty.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;

namespace Client.Windows
{
    public class OnePasswordPassphraseWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Entry txtDatabase;

        [Builder.Object] private readonly Gtk.Button butOk;

        private readonly PasswordEntry txtPassword;

        public OnePasswordPassphraseWindow() : this(BuilderHelper.CreateBuilder(GetDialogPath()))
        {
            
        }
        
        /// <summary>
        /// Autoconnect runs first so the Builder.Object fields are filled. The password entry is
        /// not one of those fields, so it is wrapped by hand from the same builder.
        /// </summary>
        private OnePasswordPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject("OnePasswordPassphraseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));
        }

        public string Database
        {
            get => txtDatabase.Text;
            set => txtDatabase.Text = value;
        }
        
        public string Password => txtPassword.Password;
        
        private void OnPasswordChange(object sender, EventArgs args)
        {
            // A null or empty password disables OK, and a single character enables it.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassword.Password);
        }
    }
}
