/*
 * Shares a connection's password through a Send client by in-app message, e-mail or link, and
 * keeps a fixed list of link expiry durations. ShowDialog is the main path. It builds a fresh
 * client for the current data source, decides which sharing channel is forced or lets the user
 * pick one, and resolves the password. It then logs the view and opens the matching dialog. The
 * public send methods forward to the client that ShowDialog last built, filling in default payload
 * options when none are given. The static constructor registers durations in minutes, and they are
 * stored in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Send.Dotnet;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelSendManager
    {
        /// <summary>
        /// Pairs a display label with an expiry in seconds. ToString returns the label, so the
        /// object shows as its text wherever it is converted to a string.
        /// </summary>
        public class SendDuration(string text, int duration)
        {
            public int Duration { get; private set; } = duration;

            public string Text { get; private set; } = text;

            public override string ToString()
            {
                return this.Text;
            }
        }

        /// <summary>
        /// Filled by the static constructor and only read afterwards; every value is in seconds.
        /// </summary>
        private static readonly List<SendDuration> durations = new();

        /// <summary>
        /// Assigned only in Initialize, which only ShowDialog calls. GetRecipient and the Send
        /// methods therefore need an earlier ShowDialog call, and before that the property is null.
        /// </summary>
        private static SendDotnetClient SendDotnetClient { get; set; }

        public static Recipient GetRecipient(string email)
        {
            return SendDotnetClient.GetRecipient(email);
        }

        public static void SendPasswordViaEmail(string content, string passphrase, string sender, string recipient, int? duration = null, PayloadOptions additionalOptions = null)
        {
            additionalOptions = GetDefaultOptions(additionalOptions);

            SendDotnetClient.SendPasswordViaEmail(content, passphrase, sender, recipient, duration, additionalOptions: additionalOptions);
        }

        public static void SendPasswordViaEmailNoPassphrase(string content, string user, string email, string recipientKey, int? duration = null, PayloadOptions additionalOptions = null)
        {
            additionalOptions = GetDefaultOptions(additionalOptions);

            SendDotnetClient.SendPasswordViaEmailNoPassphrase(content, user, email, recipientKey, duration, additionalOptions: additionalOptions);
        }

        public static string SendPasswordViaLink(string message, string passphrase, string user, int? duration = null, PayloadOptions additionalOptions = null)
        {
            additionalOptions = GetDefaultOptions(additionalOptions);

            return SendDotnetClient.SendPasswordViaLink(message, passphrase, user, duration, additionalOptions: additionalOptions).Url;
        }

        public static string SendPasswordViaLinkNoPassphrase(string content, string sender, int? duration = null, string hCaptchaToken = null, PayloadOptions additionalOptions = null)
        {
            additionalOptions = GetDefaultOptions(additionalOptions);

            return SendDotnetClient.SendPasswordViaLinkNoPassphrase(content, sender, duration, hCaptchaToken, null, additionalOptions).Url;
        }

        public static void ShowDialog(string connectionId, string propertyName = "", string listId = "", string pamAccountId = "")
        {
            var dataSource = ConnectionManager.DataSource;
            Initialize(dataSource);

            // The values match the switch below: 0 is in-app message, 1 is e-mail, 2 is shareable
            // link.
            int option;
            var engine = dataSource.Engine;
            var connection = engine.FindConnection(connectionId);

            // An unsupported Send forces a link. Send disabled in settings, or an RDMS server
            // without internet access, forces an in-app message. Otherwise the user picks, and
            // mailConfigured tells the dialog whether SMTP is set up; it is always true outside
            // RDMS.
            if (!dataSource.IsDaldevelSendSupported)
            {
                option = 2;
            }
            else if (!engine.DataSourceSettings.EnableDaldevelSend || (dataSource is RDMSConnectionDataSource && !((RDMSConnectionDataSource)dataSource).ServerInfo.EnableInternetAccess))
            {
                option = 0;
            }
            else
            {
                var mailConfigured = true;
                if (dataSource is RDMSConnectionDataSource rdmsConnectionDataSource)
                    mailConfigured = rdmsConnectionDataSource.IsSMTPConfigured;

                option = UIService.ShowDaldevelSend(mailConfigured).SelectedResult;
            }

            // Sources are tried in this order, and only the first non-empty selector is used. If
            // nothing matches inside that branch, password stays empty.
            string password = string.Empty;

            if (!string.IsNullOrEmpty(pamAccountId))
            {
                password = dataSource.Pam.GetPamPassword(pamAccountId).FromSecureString();
            }
            else if (!string.IsNullOrEmpty(propertyName))
            {
                password = ActionService.ResolvePassword(ReflectionUtils.GetPropertyValue(connection, propertyName).ToString());
            }
            else if (!string.IsNullOrEmpty(listId))
            {
                // A missing connection, a non-numeric listId or a negative index ends the method
                // before logging and before any dialog. An index past the end leaves password
                // empty and carries on.
                if (connection == null)
                {
                    return;
                }

                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    if (!int.TryParse(listId, out var number))
                    {
                        return;
                    }

                    if (number < 0)
                    {
                        return;
                    }

                    // Example: listId "2" on an alarm entry with three alarms picks Alarms[2].
                    // With only two alarms, password stays empty.
                    if (connection.DataEntry.CommonConnectionType() == DataEntryConnectionType.Alarm)
                    {
                        if (connection.DataEntry.Alarms.Length > number)
                        {
                            password = connection.DataEntry.Alarms[number].AlarmCode;
                        }
                    }
                    else if (connection.DataEntry.CommonConnectionType() == DataEntryConnectionType.DoorAccess)
                    {
                        if (connection.DataEntry.DoorCodes.Length > number)
                        {
                            password = connection.DataEntry.DoorCodes[number].DoorCode;
                        }
                    }
                    else if (connection.DataEntry.CommonConnectionType() == DataEntryConnectionType.Others)
                    {
                        if (connection.DataEntry.Others.Length > number)
                        {
                            password = connection.DataEntry.Others[number].Value;
                        }
                    }
                }
                else if (connection.ConnectionType == ConnectionType.PasswordList)
                {
                    // For password lists, listId is compared as an Id string rather than parsed as
                    // an index. The loop does not stop, so the last matching item wins.
                    foreach (var item in connection.Credentials.PasswordList)
                    {
                        if (item.Id == listId)
                        {
                            password = ActionManager.ResolvePassword(item.Password);
                        }
                    }
                }
            }
            // Linked with repository
            else if (!string.IsNullOrEmpty(connection?.CredentialConnectionID))
            {
                // The credential is prepared on the object returned by Copy(), and the password is
                // read from that object's HostPassword, not from connection.
                var clone = connection.Copy();
                CredentialTypeManager.PrepareCredentials(clone, connection.CredentialConnectionID, CredentialRepositoryDestination.Cache, null, CredentialResolveMode.Forced, null, null, null);
                password = ActionManager.ResolvePassword(clone.HostPassword);
            }
            else
            {
                password = ActionService.ResolvePassword(ConnectionTypeManager.GetHostPassword(connection, CredentialResolveMode.Hybrid, null));
            }

            // Runs after the password is resolved but before any dialog, so the view is logged
            // even if the user then cancels.
            LogManager.LogConnectionViewed(connection, BusinessResources.ConnectionLogMessage_PasswordViewed, null, ConnectionLogMessage.PasswordViewed);

            switch (option)
            {
                case 0:
                    var dialogResult = UIService.DaldevelSendSecureMessage(password);

                    if (!dialogResult.Cancel)
                    {
                        UIService.ShowWaitProgress(MsgResources.SendingMessage);

                        try
                        {
                            // One Message object is reused: ToUserId is overwritten for each
                            // recipient just before that recipient's send.
                            foreach (var recipient in dialogResult.Recipients)
                            {
                                dialogResult.Message.ToUserId = recipient.ToGuid();
                                DataSourceMessageManager.SendMessage(dialogResult.Message);
                            }
                        }
                        finally
                        {
                            // In a finally block, so an exception from SendMessage still hides the
                            // wait progress.
                            UIService.HideWaitProgress();
                        }
                        // Reached only if every SendMessage call succeeded. An exception skips
                        // both the confirmation and the sent log.
                        UIService.ShowValidationMessage(MsgResources.MessageSent);

                        LogManager.LogConnectionPasswordSentByInAppMessage(connection, dialogResult.Recipients);
                    }

                    break;
                case 1:
                    UIService.DaldevelSendEmail(password, connection);

                    break;
                case 2:
                    UIService.DaldevelSendShareableLink(password, connection);

                    break;
            }
        }

        private static PayloadOptions GetDefaultOptions(PayloadOptions additionalOptions)
        {
            // A caller's options are used unchanged; CanDeleteNow is set only on the defaults
            // built here.
            if (additionalOptions != null)
                return additionalOptions;

            additionalOptions = new PayloadOptions
            {
                CanDeleteNow = true
            };
            return additionalOptions;
        }

        private static void Initialize(BaseConnectionDataSource dataSource)
        {
            // Non-hub data sources always use the production Send server. A hub data source picks
            // the production or test server from IsProd.
            var sendServerUrl = "https://send.example/";
            if (dataSource is HubConnectionDataSource hubDataSource)
            {
                sendServerUrl = hubDataSource.IsProd ? "https://send.example/" : "https://send-test.example/";
            }

           // The login e-mail comes from ConnectionManager.DataSource, the same source ShowDialog
           // passes in. It falls back to an empty string when any link in the chain is null. Each
           // call replaces the previous client.
           var delegatingHandler = new DaldeVelendClientDelegate(ConnectionManager.DataSource.Context?.User?.UserEntity?.UserSecurity?.LoginEmail ?? string.Empty);
            SendDotnetClient = new SendDotnetClient(sendServerUrl, delegatingHandler);
        }

        static DaldevelSendManager()
        {
            // Arguments are minutes, and RegisterDuration turns them into seconds. Example: 1 hour
            // becomes 60 * 60 = 3600, and 24 hours becomes 86400.
            RegisterDuration("1 " + UIResources.lblHourLowercase, 60);                // 1 hour
            RegisterDuration("24 " + UIResources.lblHoursLowercase, 24 * 60);         // 24 hours
            RegisterDuration("3 " + UIResources.lblDaysLowercase, 3 * (24 * 60));     // 3 days
            RegisterDuration("1 " + UIResources.lblWeek.ToLower(), 7 * (24 * 60)); // 1 week
        }

        public static SendDuration[] Durations
        {
            // ToArray builds a new array on every read, so callers cannot alter the registered
            // list through it.
            get { return durations.ToArray(); }
        }

        public static bool IsSupported
        {
            get { return true; }
        }

        public static SendDuration GetDuration(int duration)
        {
            // Zero or a negative input falls back to 86400 seconds, which matches the 24-hour
            // entry. Any value that is not registered returns null.
            var matchDuration = duration;
            if (matchDuration <= 0)
            {
                matchDuration = 86400;
            }

            foreach (var sendDuration in Durations)
            {
                if (sendDuration.Duration == matchDuration)
                {
                    return sendDuration;
                }
            }

            return null;
        }

        private static void RegisterDuration(string text, int duration)
        {
            durations.Add(new SendDuration(text, duration * 60));
        }
    }
}
