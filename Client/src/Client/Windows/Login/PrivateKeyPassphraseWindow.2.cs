/*
 * A modal dialog that asks for a private key's passphrase and can show the host. The public
 * constructor chains to the private one, so the builder widgets exist before it stores the key and
 * host and sets the visibility of the host row. With a key, OnOpen checks the passphrase by
 * loading the key through KeyConverter.Set; on failure it shows the invalid-passphrase label and
 * stays open. Without a key, it responds Ok for a non-blank passphrase and Cancel otherwise.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.Protocols;
using Daldevel.Utils;

namespace Client.Windows.Login
{
    public class PrivateKeyPassphraseWindow : BaseModalDialog
    {
        #region Controls

        [Gtk.Builder.Object] private readonly Gtk.Entry txtPassphrase = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtHost = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblThePassphraseIsInvalid = null;
        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgHost = null;

        #endregion

        private readonly string host;
        private readonly string privateKey;

        #region Constructors

        public PrivateKeyPassphraseWindow(string privateKey, string host = "") : this(BuilderHelper.CreateBuilder())
        {
            this.privateKey = privateKey;
            this.host = host;
            // Every widget in the host size group is hidden when no host is given, not just the
            // text field.
            this.sgHost.Widgets.ForEach(widget => widget.Visible = !string.IsNullOrEmpty(this.host));
            txtHost.Text = this.host;
        }

        private PrivateKeyPassphraseWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(PrivateKeyPassphraseWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Passphrase of the private key
        /// </summary>
        public string Passphrase
        {
            get { return txtPassphrase.Text; }
        }

        #endregion

        #region Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Cancel);
            this.Hide();
        }

        private void OnOpen(object sender, EventArgs args)
        {
            // For example, with no key and a passphrase of only spaces, the response is Cancel.
            if (string.IsNullOrEmpty(privateKey))
            {
                this.Respond(string.IsNullOrWhiteSpace(Passphrase) ? Gtk.ResponseType.Cancel : Gtk.ResponseType.Ok);
                this.Hide();
                return;
            }

            var aSecret = SecretStringUtils.FromString(this.Passphrase);

            // A passphrase is accepted only when Set returns SUCCESS; any other code keeps the
            // dialog open.
            if (new KeyConverter().Set(privateKey, aSecret) != CompletionCode.SUCCESS)
            {
                this.lblThePassphraseIsInvalid.Visible = true;
                return;
            }

            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
