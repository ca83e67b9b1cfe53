/*
 * Turns the connection password into a shareable link and lets the user copy it. OnCreateLink
 * sends the password with an optional passphrase and the chosen duration, under the name of the
 * current hub user or the cloud user. On success it replaces the input grid with the link grid. On
 * failure the form stays as it was and an error dialog appears. The link can be copied with the
 * entry's icon or with OnCopyAndClose, which then closes the dialog with Close.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Send.Dotnet;
using Gtk;

namespace Client.Windows.DaldevelSend
{
    public class DaldevelSendShareableLinkWindow : BaseModalDialog
    {
        [UI] private readonly Button butCancel;
        [UI] private readonly Button butCreateLink;
        [UI] private readonly Button butCopyAndClose;
        [UI] private readonly Grid gridMessage;
        [UI] private readonly Grid gridShareableLink;
        [UI] private readonly Entry txtLink;
        [UI] private readonly ComboBox cbDuration;
        /// <summary>
        /// Column 1 of this store holds the SendDuration objects that CurrentDuration reads back.
        /// </summary>
        [UI] private readonly ListStore storeDuration;
        
        private readonly PasswordTextView txtMessage;
        private readonly PasswordEntry txtPassphrase;

        private readonly Connection connection;
        private readonly string password;

        public DaldevelSendShareableLinkWindow(string password, Connection connection) : base()
        {
            txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassphrase")));
            txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));
            this.password = password;
            this.connection = connection;

            // Clicking the link entry's icon copies its current text without closing the dialog.
            txtLink.IconPress += (_, _) =>
            {
                CopyToClipboard(txtLink.Text);
            };

            txtMessage.Password = this.password;

            // Preselects the entry whose Duration matches the stored option, so the last duration
            // used is offered again.
            cbDuration.PopulateObjectsFromList(DaldevelSendManager.Durations, model => model.Text, model => model.Duration == OptionManager.OptionExtension.DaldevelSendDuration);

        }

        public DaldevelSendManager.SendDuration CurrentDuration
        {
            get
            {
                // Returns null when no entry is active; OnCreateLink then sends no duration.
                if (cbDuration.GetActiveIter(out var iter))
                {
                    return storeDuration.GetValue(iter, 1) as DaldevelSendManager.SendDuration;
                }

                return null;
            }
        }

        private static void CopyToClipboard(string link)
        {
            // The tray notice appears only when Copy reports success.
            if (ClipboardManager.Copy(link, false, false, ClipboardCopyMethod.TwoRDM2))
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.LinkCopiedToClipboard, ImageResources.RibbonClipboardLarge);
            }
        }
        
        private void OnCopyAndClose(object sender, EventArgs args)
        {
            CopyToClipboard(txtLink.Text);
            Respond(ResponseType.Close);
        }

        private void OnCreateLink(object sender, EventArgs args)
        {
            Exception failure = null;
            try
            {
                UIManager.ShowWaitProgress(MsgResources.GeneratingDaldevelSendLink);
                var passphrase = txtPassphrase.Password;
                // The value sent is the password field set in the constructor.
                var message = password;

                //NOTE: Using context to get username from the UI entry is kind of the the same thing (if there is no error), but there is GetArchivedPasswords which also
                //      needs the email address. All com of these are currently linked to user information and connecitons might get out or sync.
                var engine = EngineCurrencyManager.CurrentUIEngine;
                // Hub sources use the hub user's name; every other source uses the logged-in cloud
                // user name.
                var username = engine.DataSource is HubConnectionDataSource ? engine.Context.User.UserEntity.UserSecurity.Name : CloudManager.LoggedUserName;

                // A selected duration is also saved as the stored option; with no selection, the
                // option is left unchanged and duration is null.
                int? duration = CurrentDuration == null ? null : OptionManager.OptionExtension.DaldevelSendDuration = CurrentDuration.Duration;

                // An empty or null passphrase picks the no-passphrase call; otherwise the
                // passphrase is sent with the message.
                var link =
                    string.IsNullOrEmpty(passphrase)
                    ? DaldevelSendManager.SendPasswordViaLinkNoPassphrase(message, username, duration)
                    : DaldevelSendManager.SendPasswordViaLink(message, passphrase, username, duration);

                txtLink.Text = link;
            }
            catch (Exception e)
            {
                // On failure the form stays as it is so the user can try again; the error is
                // logged and shown.
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                failure = e;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            if (failure != null)
            {
                // Shows the exception text as the argument for "{0}" in a modal error dialog owned
                // by this window, then destroys the dialog after Ok.
                var dialog = new MessageDialog(this, DialogFlags.Modal, MessageType.Error, ButtonsType.Ok, false, "{0}", failure.Message);
                dialog.Run();
                dialog.Destroy();
                return;
            }

            gridMessage.Visible = false;
            butCreateLink.Visible = false;
            // The input grid and the create button are disposed, so this dialog cannot create a
            // second link.
            gridMessage.Dispose();
            butCreateLink.Dispose();

            // After a link exists, the cancel button reads Close, because there is nothing left to
            // cancel.
            butCancel.Label = UIResources.lblClose;
            gridShareableLink.Visible = true;
            butCopyAndClose.Visible = true;

            // Shrinks the window to fit the smaller link grid that replaced the input form.
            this.ResizeToSmallest();

            LogManager.LogConnectionShareableLinkCreatedWithDaldevelSend(connection);
        }
    }
}
