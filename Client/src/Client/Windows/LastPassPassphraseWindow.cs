/*
 * Prompts for a LastPass passphrase in a modal dialog that shows the account name prefilled. The
 * Open button is enabled only while the password field is non-empty. Opening responds Ok and hides
 * the dialog, after which the caller reads Passphrase.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;

namespace Client.Windows
{
    public class LastPassPassphraseWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtAccountName;
        [Builder.Object] private readonly Button butOpen;

        /// <summary>
        /// This is not a Builder.Object field, so the constructor wraps the raw builder widget in a
        /// PasswordEntry itself.
        /// </summary>
        private readonly PasswordEntry txtSafeCombination;

        public LastPassPassphraseWindow(string lastPassAccountName)
            : this(lastPassAccountName, BuilderHelper.CreateBuilder())
        {
        }

        private LastPassPassphraseWindow(string lastPassAccountName, Builder builder)
            : base(builder.GetRawOwnedObject("LastPassPassphraseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtSafeCombination = new PasswordEntry(builder.GetRawOwnedObject("txtSafeCombination"));
            this.txtAccountName.Text = lastPassAccountName;
        }

        public string Passphrase { get { return this.txtSafeCombination.Password; } }

        private void OnMasterPasswordChange(object sender, EventArgs args)
        {
            butOpen.Sensitive = !string.IsNullOrEmpty(this.txtSafeCombination.Password);
        }

        private void OnOpen(object sender, EventArgs args)
        {
            // Checked again so that an Ok response always comes with a non-empty passphrase,
            // whatever the button's sensitivity.
            if (string.IsNullOrEmpty(this.txtSafeCombination.Password))
                return;
            base.Respond(ResponseType.Ok);
            base.Hide();
        }
    }
}
