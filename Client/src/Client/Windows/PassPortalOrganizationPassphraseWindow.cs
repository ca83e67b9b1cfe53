/*
 * Modal dialog that asks for an organization passphrase, exposes the typed text through
 * Passphrase, and keeps OK disabled while the entry is empty.
 */
using System;
using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    public class PassPortalOrganizationPassphraseWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtPassphrase;
        [Builder.Object] private readonly Button butOk;

        public PassPortalOrganizationPassphraseWindow() : this(BuilderHelper.CreateBuilder()) { }

        private PassPortalOrganizationPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject("PassPortalOrganizationPassphraseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Passphrase => txtPassphrase.Text;

        private void OnPasswordChange(object sender, EventArgs args)
        {
            // Disables OK as soon as the field is cleared, so an empty passphrase cannot be
            // confirmed.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassphrase.Text);
        }
    }
}
