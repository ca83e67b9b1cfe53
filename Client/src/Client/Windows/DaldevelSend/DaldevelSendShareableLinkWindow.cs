/*
 * Turns the password passed in into a shareable link with an expiry and an optional passphrase,
 * then swaps the form for a view of the link. The constructor fills the duration list and the
 * custom day count from saved options, and makes the link entry's icon copy the link. OnCreateLink
 * requests the link and shows any error in a modal box. On success, it disposes the input widgets
 * and reveals the link grid and the copy-and-close button.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;

namespace Client.Windows.DaldevelSend;

public class DaldevelSendShareableLinkWindow : BaseModalDialog
{
    private const int COMBOBOX_COLUMN_VALUE_ID = 1;
    #pragma warning disable 649
    [UI] private readonly Button butCancel;
    [UI] private readonly Button butCreateLink;
    [UI] private readonly Button butCopyAndClose;
    [UI] private readonly Grid gridMessage;
    [UI] private readonly Grid gridShareableLink;
    [UI] private readonly Entry txtLink;
    [UI] private readonly ComboBox cbDuration;
    [UI] private readonly ListStore storeDuration;
    [UI] private readonly Box boxDays;
    [UI] private readonly SpinButton sbCustomDays;
    #pragma warning restore 649

    private readonly PasswordTextView txtMessage;
    private readonly PasswordEntry txtPassphrase;
    private readonly Connection connection;
    private readonly string password;

    public DaldevelSendShareableLinkWindow(ConnectionEngine engine, string password, Connection connection) : base(engine)
    {
        txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), (Button) new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassphrase")));
        txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"), (Button) new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));
        this.password = password;
        this.connection = connection;

        // Pressing an icon in the link entry copies the entry's current text.
        txtLink.IconPress += (_, _) => CopyToClipboard(txtLink.Text);
        txtMessage.Password = this.password;
        cbDuration.Changed += (sender, args) => boxDays.Visible = CurrentDuration == SendLinkDuration.Custom;
        cbDuration.PopulateLocalized((SendLinkDuration) OptionExtension.DaldevelSendDuration);
        // The custom day count starts from the value the email window saves when Custom is chosen.
        sbCustomDays.Value = OptionExtension.DaldevelSendCustomDuration;
    }

    public SendLinkDuration CurrentDuration => cbDuration.GetSelectedValue<SendLinkDuration>(COMBOBOX_COLUMN_VALUE_ID); 

    private void CopyToClipboard(string link)
    {
        // The tooltip appears only when ClipboardManager.Copy reports success.
        if (ClipboardManager.Copy(Engine, link))
        {
            Kernel.TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.LinkCopiedToClipboard, ImageResources.GetSvgLargeImage(SvgNames.Clipboard), false);
        }
    }

    private void OnCopyAndClose(object sender, EventArgs args)
    {
        CopyToClipboard(txtLink.Text);
        // After copying, the dialog responds with Close rather than Ok.
        Respond(ResponseType.Close);
    }

    private void OnCreateLink(object sender, EventArgs args)
    {
        Exception failure = null;
        try
        {
            UIManager.ShowWaitProgress(MsgResources.GeneratingDaldevelSendLink);

            var passphrase = txtPassphrase.Password;

            // The link carries the password given to the constructor.
            var text = password;

            // On a Hub data source, the sender name comes from the Hub user's security record;
            // otherwise it is the logged-in cloud user name.
            var email = Engine.DataSource is HubConnectionDataSource 
                ? Engine.Context.User.UserEntity.UserSecurity.Name 
                : CloudManager.LoggedUserName; 

            int durationInSeconds;
            if (CurrentDuration == SendLinkDuration.Custom)
            {
                // As in the email window, days are turned into seconds; for example, 7 days gives
                // 604800.
                durationInSeconds = sbCustomDays.ValueAsInt * 60 * 60 * 24;
            }
            else
            {
                durationInSeconds = (int)CurrentDuration;
            }

            // An empty or null passphrase selects the variant without a passphrase.
            var shareLink = string.IsNullOrEmpty(passphrase)
                ? DaldevelSendManager.SendPasswordViaLinkNoPassphrase(text, email, durationInSeconds)
                : DaldevelSendManager.SendPasswordViaLink(text, passphrase, email, durationInSeconds);

            txtLink.Text = shareLink;
        }
        catch (Exception ex)
        {
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
            // The exception is kept so that the wait indicator is hidden in finally before the
            // error dialog is shown.
            failure = ex;
        }
        finally
        {
            UIManager.HideWaitProgress();
        }

        if (failure != null)
        {
            // Passing the message as the argument of a {0} format stops any braces in it from
            // being read as format markers.
            var dialog = new MessageDialog(this, DialogFlags.Modal, MessageType.Error, ButtonsType.Ok, false, "{0}", failure.Message);
            dialog.Run();
            dialog.Destroy();
            // On failure, the form is left as it was so the user can try again.
            return;
        }

        gridMessage.Visible = false;
        butCreateLink.Visible = false;
        // The message grid and create button are disposed once hidden, so a second link cannot be
        // generated from this dialog.
        gridMessage.Dispose();
        butCreateLink.Dispose();

        butCancel.Label = UIResources.lblClose;
        gridShareableLink.Visible = true;
        butCopyAndClose.Visible = true;
        // Shrinks the window to fit the smaller link view.
        WidgetUtils.ResizeToSmallest(this);
        LogManager.LogConnectionShareableLinkCreatedWithDaldevelSend(Engine, connection);
    }
}
