/*
 * Collects email recipients, an optional passphrase, a message and a link duration, then sends the
 * message as a secure email when OnSend runs. The message box starts out holding the connection
 * password. With a hub data source, each recipient is handled separately: its public key is looked
 * up, the message is sent with either the passphrase or that key, and failures are collected and
 * reported together. Any other data source sends one DaldevelSendMessage to all recipients in a
 * single call. The chosen duration is saved back to the stored option, and the constructor uses
 * that option to preselect the combo next time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Send.Dotnet;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Utils;
using Gtk;
using ApiException = Daldevel.Send.Dotnet.ApiException;

namespace Client.Windows.DaldevelSend
{
    public class DaldevelSendEmailWindow : BaseModalDialog
    {
        /// <summary>
        /// Applied in the constructor only when the data source is a hub; other sources keep the
        /// TokenEntryBox's own token limit.
        /// </summary>
        private const int HUB_RECIPIENTS_LIMIT = 10;

        [UI] private readonly Button butSend = null;
        [UI] private readonly Entry _txtTokenEntry;
        [UI] private readonly Button butRevealPassphrase;
        [UI] private readonly Button butRevealMessage;
        [UI] private readonly ComboBox cbDuration;

        private readonly TokenEntryBox txtTokenEntry;
        private readonly PasswordTextView txtMessage;
        private readonly PasswordEntry txtPassphrase;

        private readonly Connection connection;
        private readonly string password;

        public DaldevelSendEmailWindow(string password, Connection connection) : base()
        {
            
            txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));
            txtPassphrase = new PasswordEntry(Builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassphrase")));            
            this.connection = connection;
            this.password = password;

            // OnSend reads the box again at send time, so any edits the user makes to this
            // prefilled password are what gets sent.
            txtMessage.Password = password;

            txtTokenEntry = new TokenEntryBox();
            // Swaps the builder's plain entry for the token box; GetTokenList on this box later
            // supplies the recipient list.
            _txtTokenEntry.ReplaceBy(txtTokenEntry, true);

            // A typed token is accepted only if it passes the email format check, so every
            // recipient handed to OnSend is an address.
            txtTokenEntry.ValidateToken += delegate (TokenEntryBox sender, string value)
            {
                return value.IsEmailFormatValid();
            };

            // Preselects the entry whose Duration equals the stored option, so the last duration
            // used is offered again.
            cbDuration.PopulateObjectsFromList(DaldevelSendManager.Durations, model => model.Text, model => model.Duration == OptionManager.OptionExtension.DaldevelSendDuration);

            if (DataSourceManager.IsHub)
            {
                txtTokenEntry.MaxTokenCount = HUB_RECIPIENTS_LIMIT;
            }
        }

        /// <summary>
        /// Is null when no combo entry is selected; OnSend then leaves the duration null.
        /// </summary>
        public DaldevelSendManager.SendDuration CurrentDuration => cbDuration.GetSelectedValue<DaldevelSendManager.SendDuration>();

        private void OnSend(object sender, EventArgs args)
        {
            var recipents = txtTokenEntry.GetTokenList();

            // Stops before the wait progress is shown, so nothing has to be hidden on this path.
            if (recipents.Count == 0)
            {
                UIManager.ShowMessage(MsgResources.AMinimumOfOneRecipientIsRequired);
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.SendingEmail);

            var message = txtMessage.Password;
            int? duration = null;

            if (CurrentDuration != null)
            {
                // Writes the pick back to the stored option and keeps it for this send in one
                // step; with no pick, duration stays null.
                duration = OptionManager.OptionExtension.DaldevelSendDuration = CurrentDuration.Duration;
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var hub = engine.DataSource is HubConnectionDataSource;
            // A null passphrase becomes an empty string, so the IsNullOrEmpty tests below and the
            // non-hub message both see "" in that case.
            var passphrase = txtPassphrase.Password ?? string.Empty;
            var error = false;

            try
            {
                if (hub)
                {
                    // Collects every recipient that failed at any step, whether at key lookup, the
                    // passphrase check or sending, not only key lookups.
                    var errorFindingUserPublicKey = new List<string>();
                    var sentSuccessfully = new List<string>();

                    //NOTE: Email will be defined for any hub user
                    var senderEmail = engine.Context.User.UserEntity.UserSecurity.LoginEmail;

                    foreach (var recipient in recipents)
                    {
                        string recipientPublicKey;
                        try
                        {
                            // A 404 leaves the key empty so a passphrase send can still go ahead;
                            // any other lookup error fails this recipient and moves on to the
                            // next.
                            recipientPublicKey = DaldevelSendManager.GetRecipient(recipient).PublicKey;
                        }
                        catch (ApiException e) when (e.StatusCode == 404)
                        {
                            //NOTE: User was not found in Hub Tenant or at all on Daldevel Send, the password will be available to send with a passphrase
                            recipientPublicKey = string.Empty;
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentErrorWithoutErrorHandling(ex);
                            errorFindingUserPublicKey.Add(recipient);
                            continue;
                        }

                        // With no key and no passphrase, nothing can protect the message, so this
                        // recipient is reported right away and skipped.
                        if (string.IsNullOrEmpty(recipientPublicKey) && string.IsNullOrEmpty(passphrase))
                        {
                            UIManager.ShowMessage(string.Format(MsgResources.UnableToFindTheDaldevelAccountForXAPassphraseIsRequired, recipient));
                            errorFindingUserPublicKey.Add(recipient);
                            continue;
                        }

                        try
                        {
                            //NOTE: If there is no passphrase, send to no pass device
                            if (string.IsNullOrEmpty(passphrase))
                            {
                                // Without a passphrase, the recipient's public key is the only
                                // protection; it is non-empty here because of the check above.
                                DaldevelSendManager.SendPasswordViaEmailNoPassphrase(message, senderEmail, recipient, recipientPublicKey ?? string.Empty, duration);
                            }
                            else
                            {
                                // With a passphrase, the looked-up key is not passed on.
                                DaldevelSendManager.SendPasswordViaEmail(message, passphrase, senderEmail, recipient, duration);
                            }
                            sentSuccessfully.Add(recipient);
                        }
                        catch (Exception e) when (e is ApiException ea)
                        {
                            UIManager.HideWaitProgress();
                            // A 429 response is logged as too many requests; any other API error
                            // logs its response and message text.
                            LogManager.LogSilentError(ea.StatusCode == 429? MsgResources.FailedToSendEmailTooManyRequest : string.Format(MsgResources.AnErrorOccuredX, "[Response] " + ea.Response + " [Message] " + ea.Message), false);
                            errorFindingUserPublicKey.Add(recipient);
                        }
                        catch (Exception ex)
                        {
                            UIManager.HideWaitProgress();
                            LogManager.LogSilentErrorWithoutErrorHandling(ex);
                            errorFindingUserPublicKey.Add(recipient);
                        }
                    }
                    
                    if (errorFindingUserPublicKey.Count > 0)
                    {
                        // Shows one error that lists all failed recipients, one per line, and sets
                        // error so the dialog stays open.
                        UIManager.ShowErrorMessage(MsgResources.FailedToSendEmailToTheFollowingRecipients, string.Join(Environment.NewLine, errorFindingUserPublicKey));
                       error = true;
                    }

                    // A partial success still logs the addresses that were sent and shows the tray
                    // notice. For example, with three recipients and one failure, both the error
                    // and the notice appear.
                    if (sentSuccessfully.Count > 0)
                    {
                        LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(connection, sentSuccessfully.ToArray());
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, MsgResources.SecureEmailSentSuccessfully, ImageResources.RibbonMailSmall);
                    }
                }
                else
                {
                    try
                    {
                        // Starts from Day, so a null duration, or one that matches no
                        // SendLinkDuration value, sends with a one-day link.
                        var sendDuration = (SendLinkDuration)SendLinkDuration.Day; //Default duration value
                        if (duration != null && Enum.IsDefined(typeof(SendLinkDuration), duration))
                        {
                            sendDuration = (SendLinkDuration)duration.Value;
                        }
                        var daldevelSendMessage = new DaldevelSendMessage() { RecipientsEmails = recipents.ToArray(), Passphrase = passphrase, Message = message, Duration = sendDuration };
                        engine.DataSource.DaldevelSendSendMessage(daldevelSendMessage);
                        // This log call gets no recipient list, unlike the hub path.
                        LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(connection);
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, MsgResources.SecureEmailSentSuccessfully, ImageResources.RibbonMailLarge);
                    }
                    catch (Exception e)
                    {
                        UIManager.HideWaitProgress();
                        LogManager.LogSilentErrorWithoutErrorHandling(e);
                        UIManager.ShowMessage(MsgResources.FailedToSendEmail);
                        // Returning here skips Hide and Respond, so the dialog stays open; the
                        // finally block still runs.
                        return;
                    }
                }
            }
            finally
            {
                // Runs on every path, including the early return and any exception that escapes,
                // so the progress indicator never stays up.
                UIManager.HideWaitProgress();
            }
            
            if (error)
                return;

            // Reached only when no recipient failed, so the caller gets Ok only for a full
            // success.
            Hide();
            Respond(ResponseType.Ok);
        }
        
    }
}
