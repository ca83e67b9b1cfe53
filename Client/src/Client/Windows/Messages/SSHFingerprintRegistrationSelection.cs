/*
 * Modal dialog that asks what to do about an SSH host fingerprint. Each handler emits a response
 * and then hides the dialog. OnCancel and OnButAbortConnection both give Cancel,
 * OnButAuthorizeOneTime gives Ok and OnButAuthorizeAndRemember gives Accept, so the caller tells
 * the choices apart only by response type.
 */
using System;
using Client.Helpers;
using Client.Utils;
using GLib;
using Gtk;
using GTK = Gtk;

namespace Client.Windows.Messages
{
    public class SSHFingerprintRegistrationSelection : BaseModalDialog
    {
        [GTK.Builder.Object] private readonly Button butAbandonTheConnection;
        [GTK.Builder.Object] private readonly Button butCancel;
        [GTK.Builder.Object] private readonly Button butCarryOnConnectingWithoutRegisteringTheFingerprint;
        [GTK.Builder.Object] private readonly Button butRegisterFingerprintAndCarryOnConnecting;
        [GTK.Builder.Object] private readonly Gtk.Image imgDialog;
        [GTK.Builder.Object] private readonly Label lblMessage;

        public SSHFingerprintRegistrationSelection(String message) : this(message, Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private SSHFingerprintRegistrationSelection(String message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SSHFingerprintRegistrationSelection"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Message keeps the text for callers after the dialog closes; setting it later does
            // not update the label.
            Message = message;
            lblMessage.Text = message;
        }

        public String Message { get; set; }

        private void OnCancel(object sender, EventArgs args)
        {
            // Responding before hiding lets a running dialog loop return with this response.
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnButAuthorizeOneTime(object sender, EventArgs args)
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnButAuthorizeAndRemember(object sender, EventArgs args)
        {
            Respond(ResponseType.Accept);
            Hide();
        }

        private void OnButAbortConnection(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}
