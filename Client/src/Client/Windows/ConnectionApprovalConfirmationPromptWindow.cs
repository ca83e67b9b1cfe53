/*
 * Asks the user to type back a six-digit confirmation code, and responds Ok only when the typed
 * code matches. The constructor only stores the approval type and connection. AfterShown then sets
 * the title, generates the code, sends it through ConnectionManager.DataSource and picks the
 * information text by approval type. OnTextChanged keeps Ok disabled while the entry is empty, and
 * OnOk compares the trimmed entry with the stored code.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Security.Cryptography;
using GLib;
using Object = GLib.Object;

namespace Client.Windows
{
    public class ConnectionApprovalConfirmationPromptWindow : BaseModalDialog
    {
        [Gtk.Builder.Object] private readonly Gtk.Button butOk;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCode;
        [Gtk.Builder.Object] private readonly Gtk.Label lblTitle;
        [Gtk.Builder.Object] private readonly Gtk.Label lblInformation;

        private Connection currentConnection;
        private ConnectionApprovalConfirmationType approvalType;

        /// <summary>
        /// Null until AfterShown generates it, so any comparison made before then fails.
        /// </summary>
        private string sentCode;


        public ConnectionApprovalConfirmationPromptWindow(ConnectionApprovalConfirmationType approvalType, Connection currentConnection)
            : this(approvalType, currentConnection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionApprovalConfirmationPromptWindow(ConnectionApprovalConfirmationType approvalType, Connection currentConnection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionApprovalConfirmationPromptWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.currentConnection = currentConnection;
            this.approvalType = approvalType;
        }

        private void OnOk(object sender, EventArgs e)
        {
            // Only space characters are trimmed, and the trimmed text is written back into the
            // entry.
            txtCode.Text = txtCode.Text.Trim(' ');
            if (txtCode.Text != sentCode)
            {
                // On a mismatch the dialog stays open, so the user can correct the code and try
                // again.
                UIManager.ShowErrorMessage(MsgResources.InvalidConfirmationCode, null, null);
                return;
            }

            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            butOk.Sensitive = !string.IsNullOrEmpty(txtCode.Text);
        }

        private void AfterShown(object sender, EventArgs args)
        {
            lblTitle.Text = UIResources.gbConnectionApprovalConfirmation + " - " + currentConnection.Name;

            // The upper bound is exclusive, so the value is 0 to 999999. "D6" zero-pads it, so 42
            // becomes "000042" and always has six digits.
            sentCode = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            ConnectionManager.DataSource.SendConnectionApprovalConfirmationRequest(approvalType, sentCode, currentConnection);
            // Email gets the email-code message. Every other approval type gets the push-message
            // text.
            lblInformation.Text = approvalType == ConnectionApprovalConfirmationType.Email ? MsgResources.AValidationCodeWasSentToYourEmailAddress : MsgResources.APushMessageWillBeSentToYourDaldevelWorkspace;
            txtCode.HasFocus = true;
            txtCode.IsFocus = true;
        }

    }
}
