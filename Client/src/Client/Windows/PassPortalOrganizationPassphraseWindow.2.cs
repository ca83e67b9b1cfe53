/*
 * Modal dialog that collects an organization passphrase, read back through a read-only property.
 * Its OK button is enabled only while the entry has text.
 */
using System;
using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    public class PassPortalOrganizationPassphraseWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Entry txtPassphrase;


        [Builder.Object] private readonly Gtk.Button butOk;

        public PassPortalOrganizationPassphraseWindow() : this(BuilderHelper.CreateBuilder(GetDialogPath()))
        {
            
        }
        
        private PassPortalOrganizationPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject("PassPortalOrganizationPassphraseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        
        public string Passphrase => txtPassphrase.Text;
        
        private void OnPasswordChange(object sender, EventArgs args)
        {
            // An empty entry disables OK, and any typed character enables it.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassphrase.Text);
        }
    }
}
