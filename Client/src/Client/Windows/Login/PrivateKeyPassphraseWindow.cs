/*
 * Asks for a passphrase and, when a private key is given, checks it by loading that key with
 * KeyConverter. On failure the dialog stays open and shows an error label. With no key, a
 * non-blank entry gives Ok and a blank one gives Cancel. The host widgets in sgHost are shown only
 * when a host is given.
 */
using System;
using Client.Helpers;
using Daldevel.Protocols;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Login
{
    public class PrivateKeyPassphraseWindow : BaseModalDialog
    {
        private readonly string host;

        [Builder.Object] private readonly Entry txtPassphrase;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Label lblThePassphraseIsInvalid;
        [Builder.Object] private readonly SizeGroup sgHost;
        private readonly string privateKey;

        /// <summary>
        /// The builder constructor runs first, so the bound fields exist before sgHost and txtHost
        /// are used.
        /// </summary>
        public PrivateKeyPassphraseWindow(string privateKey, string host = "") : this(BuilderHelper.CreateBuilder())
        {
            this.privateKey = privateKey;
            this.host = host;
            // Example: the default host "" hides every widget in the host size group.
            sgHost.Widgets.ForEach(widget => widget.Visible = !string.IsNullOrEmpty(this.host));

            txtHost.Text = this.host;
        }

        private PrivateKeyPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(PrivateKeyPassphraseWindow))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Reads the entry live, so it still works after the dialog is hidden.
        /// </summary>
        public string Passphrase => txtPassphrase.Text;

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnOpen(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(privateKey))
            {
                // With no key to check, only blankness decides the response.
                Respond(string.IsNullOrWhiteSpace(Passphrase) ? ResponseType.Cancel : ResponseType.Ok);
                Hide();

                return;
            }
            
            var secureString = SecretStringUtils.FromString(Passphrase);
            // Any code other than Success counts as a wrong passphrase. The dialog stays open so
            // the user can retry.
            if (new KeyConverter().Set(privateKey, secureString) != CompletionCode.Success)
            {
                lblThePassphraseIsInvalid.Visible = true;
                return;
            }
            
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
