/*
 * Collects email recipients, a message and an optional passphrase, sends the message as a secure
 * email, and closes with Ok only when no send failed. The constructor sets the token entry to
 * accept only email-shaped tokens, fills the duration list from the saved option, and shows the
 * day count box only for a custom duration. OnSend saves the chosen duration back to the options
 * and converts it to seconds. It then takes one of two paths: on a Hub data source it looks up and
 * sends to each recipient separately, collecting successes and failures; otherwise it sends one
 * message carrying all recipients through the data source.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Send.Dotnet;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DaldevelSendMessage = Daldevel.Server.ApiWrapper.Models.DaldevelSendMessage;

namespace Client.Windows.DaldevelSend;

public class DaldevelSendEmailWindow : BaseModalDialog
{
    /// <summary>
    /// Cap on recipient tokens, applied only when DataSourceManager.IsHub is true at construction.
    /// </summary>
    private const int HUB_RECIPIENTS_LIMIT = 10;
    /// <summary>
    /// Model column of the duration combo box that holds the SendLinkDuration value read by
    /// CurrentDuration.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE_ID = 1;
    #pragma warning disable 649
    [UI] private readonly Button butSend;
    [UI] private readonly Entry _txtTokenEntry;
    [UI] private readonly Button butRevealPassphrase;
    [UI] private readonly Button butRevealMessage;
    [UI] private readonly ComboBox cbDuration;
    [UI] private readonly Box boxDays;
    [UI] private readonly SpinButton sbCustomDays;
    #pragma warning restore 649

    private readonly TokenEntryBox txtTokenEntry;
    private readonly PasswordTextView txtMessage;
    private readonly PasswordEntry txtPassphrase;
    private readonly Connection connection;
    private readonly string password;

    public DaldevelSendEmailWindow(ConnectionEngine engine, string password, Connection connection) 
        : base(engine)
    {
        // Both secret fields wrap builder widgets, and each is paired with a visibility toggle
        // made from its reveal button.
        txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"), (Button) new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));
        txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), (Button)new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassphrase")));
        
        this.connection = connection;
        this.password = password;

        // The message starts out as the password passed in, and OnSend sends whatever the view
        // holds at that time.
        txtMessage.Password = password;

        txtTokenEntry = new TokenEntryBox();
        // The TokenEntryBox takes the place of the placeholder entry, so recipients are read from
        // txtTokenEntry rather than from _txtTokenEntry.
        _txtTokenEntry.ReplaceBy(txtTokenEntry);
        // Only tokens that pass the email format check are accepted as recipients.
        txtTokenEntry.ValidateToken += (TokenEntryBox sender, string value) => value.IsEmailFormatValid();
        
        cbDuration.PopulateLocalized((SendLinkDuration) OptionExtension.DaldevelSendDuration);
        cbDuration.Changed += (sender, args) => boxDays.Visible = CurrentDuration == SendLinkDuration.Custom;
        // The Changed handler is attached after the list is filled, so the initial visibility is
        // set here by hand.
        boxDays.Visible = CurrentDuration == SendLinkDuration.Custom;

        if (DataSourceManager.IsHub)
        {
            txtTokenEntry.MaxTokenCount = HUB_RECIPIENTS_LIMIT;
        }
    }

    /// <summary>
    /// Reads the value column of the active row; for every value but Custom, OnSend casts it to int
    /// and uses that number directly as seconds.
    /// </summary>
    public SendLinkDuration CurrentDuration => cbDuration.GetSelectedValue<SendLinkDuration>(COMBOBOX_COLUMN_VALUE_ID);

    private void OnSend(object sender, EventArgs args)
    {
        List<string> recipients = txtTokenEntry.GetTokenList();

        // With no recipients, nothing is sent and the dialog stays open.
        if (recipients.Count == 0)
        {
            UIManager.ShowMessage(MsgResources.AMinimumOfOneRecipientIsRequired);
            return;
        }

        UIManager.ShowWaitProgress(MsgResources.SendingEmail);

        var text = txtMessage.Password;
        var durationValue = (int)CurrentDuration;

        // Saving the choice makes it the preselected duration the next time the window opens.
        OptionExtension.DaldevelSendDuration = durationValue;

        if (CurrentDuration == SendLinkDuration.Custom)
        {
            // The day count is saved only for Custom; otherwise the earlier saved count is left in
            // place.
            OptionExtension.DaldevelSendCustomDuration = sbCustomDays.ValueAsInt;
        }

        // A value that is not a defined SendLinkDuration member falls back to OneDay.
        var duration = Enum.IsDefined(typeof(SendLinkDuration), durationValue)
                ? (SendLinkDuration)durationValue : SendLinkDuration.OneDay;

        int durationInSeconds;

        if (duration == SendLinkDuration.Custom)
        {
            // Days become seconds: for example, 3 days gives 3 × 60 × 60 × 24 = 259200.
            durationInSeconds = sbCustomDays.ValueAsInt * 60 * 60 * 24;
        }
        else
        {
            durationInSeconds = (int)duration;
        }

        var isHub = Engine.DataSource is HubConnectionDataSource;
        // A null passphrase counts as none, so the checks below only need IsNullOrEmpty.
        var passphrase = txtPassphrase.Password ?? string.Empty;
        var errorOccured = false;

        try
        {
            if (isHub)
            {
                var failure = new List<string>();
                var success = new List<string>();
                var email = Engine.Context.User.UserEntity.UserSecurity.LoginEmail;
                
                // Each recipient is handled on its own, so one failure does not stop the remaining
                // recipients from being sent to.
                foreach (var recipient in recipients)
                {
                    string recipientKey;
                    try
                    {
                       recipientKey = DaldevelSendManager.GetRecipient(recipient).PublicKey;
                    }
                    catch (ApiException ex) when (ex.StatusCode == 404)
                    {
                        // A 404 means no account was found for this address; the empty key lets
                        // the passphrase check below decide whether sending can go on.
                        recipientKey = string.Empty;
                    }
                    catch (Exception exception)
                    {
                        // Any other lookup error marks only this recipient as failed.
                        LogManager.LogSilentErrorWithoutErrorHandling(exception);
                        failure.Add(recipient);
                        continue;
                    }

                    // Without a public key, only a passphrase can protect the message, so this
                    // recipient is skipped with a message that names them.
                    if (string.IsNullOrEmpty(recipientKey) && string.IsNullOrEmpty(passphrase))
                    {
                        UIManager.ShowMessage(string.Format(MsgResources.UnableToFindTheDaldevelAccountForXAPassphraseIsRequired, recipient));
                        failure.Add(recipient);   
                        continue;
                    }

                    try
                    {
                        // With no passphrase, the recipient's public key is passed; with a
                        // passphrase, the passphrase is used and the key is not passed.
                        if (string.IsNullOrEmpty(passphrase))
                        {
                            DaldevelSendManager.SendPasswordViaEmailNoPassphrase(text, email, recipient, recipientKey ?? string.Empty, durationInSeconds);
                        }
                        else
                        {
                            DaldevelSendManager.SendPasswordViaEmail(text, passphrase, email, recipient, durationInSeconds);
                        }

                        success.Add(recipient);
                    }
                    catch (ApiException developmentVaultApiException)
                    {
                        UIManager.HideWaitProgress();
                        // A 429 status is logged as too many requests; any other API error logs
                        // the response and message text.
                        LogManager.LogSilentError(developmentVaultApiException.StatusCode == 429
                            ? MsgResources.FailedToSendEmailTooManyRequest
                            : string.Format(MsgResources.AnErrorOccuredX, $"[Response] {developmentVaultApiException.Response} [Message] {developmentVaultApiException.Message}"), false);
                        failure.Add(recipient);
                    }
                    catch (Exception exception)
                    {
                        UIManager.HideWaitProgress();
                        LogManager.LogSilentErrorWithoutErrorHandling(exception);
                        failure.Add(recipient);
                    }
                }

                // Failures are listed one per line, and errorOccured keeps the dialog open even if
                // some sends succeeded.
                if (failure.Count > 0)
                {
                    UIManager.ShowErrorMessage(MsgResources.FailedToSendEmailToTheFollowingRecipients, string.Join(Environment.NewLine, failure));
                    errorOccured = true;
                }

                if (success.Count > 0)
                {
                    // Only the recipients that were sent to successfully are recorded in the log
                    // entry.
                    LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(Engine, this.connection, success.ToArray());
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, MsgResources.SecureEmailSentSuccessfully,
                        ImageResources.GetSvgSmallImage(SvgNames.Mail, ImagePaletteType.System));
                }
            }
            else
            {
                try
                {
                    DaldevelSendMessage secureMessage = new DaldevelSendMessage();
                    secureMessage.RecipientsEmails = recipients.ToArray();
                    secureMessage.Passphrase = passphrase;
                    secureMessage.Message = text;
                    secureMessage.Duration = durationInSeconds;
                    
                    // All recipients, the passphrase, the message and the duration go in one
                    // request, so the whole send succeeds or fails together.
                    Engine.DataSource.DaldevelSendSendMessage(secureMessage);
                    
                    LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(Engine, this.connection);
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, MsgResources.SecureEmailSentSuccessfully,
                        ImageResources.GetSvgLargeImage(SvgNames.Mail, ImagePaletteType.System));
                }
                catch (Exception exception)
                {
                    UIManager.HideWaitProgress();
                    LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    UIManager.ShowMessage(MsgResources.FailedToSendEmail);
                    // Returning here keeps the dialog open; the finally block still runs.
                    return;
                }
            }
        }
        finally
        {
            // Runs on every path out of the try block, including the early return above.
            UIManager.HideWaitProgress();
        }

        if (errorOccured)
        {
            return;
        }

        // Reached only when no send failed; the caller then receives ResponseType.Ok.
        Hide();
        Respond(ResponseType.Ok);
    }
}
