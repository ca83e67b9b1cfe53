/*
 * Builds a modal dialog for composing a secure message: recipients, subject, hidden message text,
 * optional expiry, priority, and attachments that are credentials, files or private connections.
 * Recipients and attachments pile up in lists as the user acts, and SetControlStates refreshes the
 * recipient label, menu sensitivity and attachment tooltip after each change. Attached connections
 * sit in a SecureMessageConnectionsView whose AfterChanged callback also calls SetControlStates.
 * Pressing send runs ValidateMessage, copies every control into the shared DataSourceMessage
 * through SetMessage, and then responds Ok. After that the caller reads Message, Recipients and
 * UserGroups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pango;
using Task = System.Threading.Tasks.Task;
using WrapMode = Pango.WrapMode;

namespace Client.Windows.DaldevelSend
{
    public class SendSecureMessageWindow : BaseModalDialog
    {
        [UI] private readonly LinkButton butAddRecipients = null;
        [UI] private readonly CheckButton chkExpiresAfter = null;
        [UI] private readonly CheckButton chkHighPriority = null;
        [UI] private readonly Entry txtSubject = null;
        [UI] private readonly Button butAddAttachment = null;
        [UI] private readonly Image pbAttachmentInfo = null;
        [UI] private readonly Menu menuAddAttachment = null;
        [UI] private readonly MenuItem mnuPrivateEntries = null;
        [UI] private readonly Box _SecureMessageConnectionsView = null;

        /// <summary>
        /// User IDs kept as strings. On some data sources these are built by expanding roles into
        /// their members.
        /// </summary>
        private readonly List<string> recipients = new List<string>();
        /// <summary>
        /// Role IDs kept as strings. This list is filled only for BRAROVAN data sources and stays
        /// empty on the others.
        /// </summary>
        private readonly List<string> userGroups = new List<string>();

        private readonly PasswordTextView txtMessage;
        private readonly DateTimeSelector dtsExpiresAfter;

        private readonly string password;


        /// <summary>
        /// The same instance is handed to the connections view in LoadConnections, and SetMessage
        /// fills its fields only when the user sends.
        /// </summary>
        private readonly DataSourceMessage message = new DataSourceMessage();
        /// <summary>
        /// Credential and file attachments. Connections are kept apart, in
        /// secureMessageConnectionsView.
        /// </summary>
        private readonly List<DataSourceMessageAttachment> attachments = new List<DataSourceMessageAttachment>();

        private readonly SecureMessageConnectionsView secureMessageConnectionsView;
        

        public SendSecureMessageWindow(ConnectionEngine engine, string password = null) : base(engine)
        {
            menuAddAttachment.Translate();

            
            // The visibility button controls whether the message text is shown or masked.
            txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"),
                new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));

            // The default expiry is seven days from opening, but it applies only if the expiry box
            // is checked at send time.
            this.dtsExpiresAfter = new DateTimeSelector(Builder.GetRawOwnedObject("dtsExpiresAfter"))
            {
                Date = DateTime.Now.AddDays(7)
            };

            
            secureMessageConnectionsView = new SecureMessageConnectionsView(Engine);

            this.password = password;

            txtMessage.Password = password;
            // With no initial password the message text is forced visible, so an empty compose box
            // is not masked.
            if (string.IsNullOrEmpty(password))
            {
                txtMessage.ForceReveal(true);
            }


            _SecureMessageConnectionsView.ReplaceBy(secureMessageConnectionsView);
            // Each time the connection list changes, the tooltip and counts are recomputed, and
            // the window shrinks to fit the list's new size.
            secureMessageConnectionsView.AfterChanged = delegate()
            {
                SetControlStates();
                this.ResizeToSmallest();
            };

            SetControlStates();
        }

        
        public DataSourceMessage Message => message;

        
        public string[] Recipients => recipients.ToArray();

        
        public string[] UserGroups => userGroups.ToArray();

        public string UserVaultId { get; private set; }

        
        /// <summary>
        /// LoadEngine runs before the view loads, so the view gets the Engine that was just set
        /// instead of the one from the constructor.
        /// </summary>
        public void LoadConnections(ConnectionEngine engine, Connection[] connections)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            LoadEngine(engine);
            
            secureMessageConnectionsView.LoadConnections(connections, message, Engine);
        }

        /// <summary>
        /// Called only from OnSend, after validation. SentOn is therefore the send time, and
        /// ExpiresOn is null when the expiry box is unchecked.
        /// </summary>
        private void SetMessage()
        {
            message.Subject = txtSubject.Text;
            message.SentOn = DateTime.Now;
            message.Message = txtMessage.Password;
            message.ExpiresOn = chkExpiresAfter.Active ? dtsExpiresAfter.Date : null;
            message.Connections = secureMessageConnectionsView.Connections.ToList();
            // The message holds this same list object, so attachments added later would show up in
            // it too.
            message.Attachments = attachments;
            message.Priority = chkHighPriority.Active ? SecureMessagePriority.High : SecureMessagePriority.Normal;
        }

        
        /// <summary>
        /// Adds the sender to the existing recipients without clearing them, and puts the reply
        /// prefix, a space, and the old subject into the subject field.
        /// </summary>
        public void LoadMessageDetailsToReply(DataSourceMessage currentMessage)
        {
            recipients.Add(currentMessage.FromUserId.ToString());

            txtSubject.Text = UIResources.lblReplyToEmail + " " + currentMessage.Subject;

            // Shows the sender's display name instead of the recipient summary. SetControlStates
            // leaves it alone because the recipients list is no longer empty.
            butAddRecipients.Label = currentMessage.FromName;

            SetControlStates();
        }

        /// <summary>
        /// Can run many times. It rebuilds the label settings, visibility and tooltip from the
        /// current lists each time it runs.
        /// </summary>
        private void SetControlStates()
        {

            var label = butAddRecipients.GetFirstChildOfType<Label>();
            label.Hexpand = true;
            label.LineWrap = true;
            label.LineWrapMode = WrapMode.WordChar;

            mnuPrivateEntries.Sensitive = PrivateConnectionManager.IsSupported(Engine);

            butAddAttachment.Visible = ConnectionManager.DataSource.Message.IsSupportedAttachments;
            
            dtsExpiresAfter.Sensitive = chkExpiresAfter.Active;

            // When both lists are empty the label goes back to its placeholder. This also covers
            // an Ok with nothing selected in OnAddRecipients, which had set it to an empty string.
            if (!recipients.Any() && !userGroups.Any())
            {
                butAddRecipients.Label = UIResources.lblAddRecipients;
            }
            

            mnuPrivateEntries.Sensitive = PrivateConnectionManager.IsSupported(Engine);

            butAddAttachment.Visible = ConnectionManager.DataSource.Message.IsSupportedAttachments;

            pbAttachmentInfo.Visible = attachments.Count > 0 || secureMessageConnectionsView.Connections.Count > 0;

            // Example: two files and one connection give a tooltip with the count label and 3,
            // followed by the two file names and then the connection name, one per line.
            var attachmentString = new StringBuilder();
            foreach (var element in attachments)
            {
                attachmentString.AppendLine(FileManager.GetFileName(element.Name));
            }

            foreach (var element in secureMessageConnectionsView.Connections)
            {
                attachmentString.AppendLine(element.Name);
            }
            

            var total = attachments.Count + secureMessageConnectionsView.Connections.Count;
            pbAttachmentInfo.TooltipText = $"{UIResources.gbAttachmentCountLabel}: {total}\n{attachmentString}";
        }
        
        /// <summary>
        /// Checks run in order and stop at the first failure: recipients, then subject, then
        /// private-connection attachments.
        /// </summary>
        private bool ValidateMessage()
        {
            if (recipients.Count < 1 && userGroups.Count < 1)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.AtLeastOneRecipientMustBeSelected, butAddRecipients);
                return false;
            }


            if (string.IsNullOrWhiteSpace(txtSubject.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ASubjectIsRequired, txtSubject);
                return false;
            }

            // When private connections are unsupported, only the first attachment of type
            // RemotePlatform is named in the error.
            if (!PrivateConnectionManager.IsSupported(Engine))
            {
                var attachment = attachments.Find(p => p.Type == SecureAttachmentType.RemotePlatform);

                if (attachment != null)
                {
                    UIManager.ShowErrorMessage(
                        String.Format(MsgResources.YouAreNotAllowedToSendThisPrivateConnection, attachment.Name));
                    return false;
                }
            }

            return true;
        }

        private void OnAddAttachment(object sender, EventArgs args)
        {
            menuAddAttachment.Popup();
        }

        private void OnAddRecipients(object sender, EventArgs args)
        {
            // Read once before the browser opens, so a hub data source marks the browser for
            // secure-message sending.
            var isDataSourceHub = DataSourceManager.IsHub;

            using (var window = new SecurityRoleBrowserWindow(Engine))
            {
                // Only user IDs are preselected. Roles held in userGroups are not passed to the
                // browser.
                window.LoadUserRolesToSelection(recipients.ToArray());
                window.Header = UIResources.gbChooseRecipients;

                if (isDataSourceHub)
                {
                    window.IsHubSendSecureMessage = true;
                }


                // On Ok the recipient state is rebuilt from the selection alone, replacing every
                // earlier choice, including a reply sender added by LoadMessageDetailsToReply.
                if (window.Run() == (int)ResponseType.Ok)
                {

                    recipients.Clear();
                    userGroups.Clear();
                    butAddRecipients.Label = string.Empty;

                    foreach (var userRoleItem in window.Selection)
                    {
                        // On a non-BRAROVAN data source a selected role is expanded into its member
                        // user IDs, skipping IDs already present, so userGroups stays empty. On
                        // BRAROVAN the role ID goes into userGroups and users go straight into
                        // recipients.
                        if (!Engine.DataSource.IsBrarovan)
                        {
                            if (userRoleItem.IsRole)
                            {

                                var assignments =  Engine.DataSource.Security.GetRoleAssignments(userRoleItem.ID);

                                foreach (var assignment in assignments)
                                {
                                    if (assignment.IsMember)
                                    {
                                        if (!recipients.Contains(assignment.UserId.ToString()))
                                        {
                                            recipients.Add(assignment.UserId.ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!recipients.Contains(userRoleItem.ID.ToString()))
                                {
                                    recipients.Add(userRoleItem.ID.ToString());
                                }
                            }
                        }
                        else
                        {
                            // This branch does no duplicate check, unlike the branch above.
                            if (userRoleItem.IsRole)
                            {
                                userGroups.Add(userRoleItem.ID.ToString());
                            }
                            else
                            {
                                recipients.Add(userRoleItem.ID.ToString());
                            }
                        }
                        
                        // Each selected name is appended with "; ", so two picks give "A; B; ".
                        butAddRecipients.Label += userRoleItem.Name + "; ";
                    }
                }

                // Runs on both Ok and cancel, so the placeholder label and tooltip stay current.
                SetControlStates();
            }
        }

        private void OnExpiresAfterChecked(object sender, EventArgs args)
        {
            dtsExpiresAfter.Sensitive = chkExpiresAfter.Active;
        }

        /// <summary>
        /// Validation failure leaves the dialog open. On success the message is filled before
        /// Respond, so the caller sees complete data.
        /// </summary>
        private void OnSend(object sender, EventArgs args)
        {
            if (!ValidateMessage())
            {
                return;
            }

            SetMessage();
            Respond((int)ResponseType.Ok);
            Hide();
        }

        private void OnAddCredentials(object sender, EventArgs args)
        {
            // Cancelling the credential window adds nothing. On Ok the entered title, username and
            // password become a PwdEntry attachment with a new ID.
            using (SecureMessagePasswordAttachmentWindow window = new SecureMessagePasswordAttachmentWindow())
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }
                
                var credAttachment = new DataSourceMessageAttachment
                {
                    Type = SecureAttachmentType.PwdEntry,
                    Id = Guid.NewGuid(),
                    Name = window.Title,
                    Username = window.Username, 
                    Password = window.Password

                };
                attachments.Add(credAttachment);
                SetControlStates();
            }
        }

        private void OnAddPrivateEntries(object sender, EventArgs args)
        {
            // Entries are picked from the user's own engine, not from the data source engine the
            // dialog was built with.
            ConnectionEngine trueEngine = Engine.UserEngine;

            // Connections whose credentials resolve to the logged-in user are left out of the
            // choices.
            Connection[] connections = trueEngine.Connections.Where(connection => connection.Credentials.CredentialType != CredentialResolverConnectionType.LoggedUser).ToArray();

            Connection connection = UIManager.ShowSelectEntry(trueEngine, connections);

            // A null result means nothing was picked, and the dialog stays unchanged.
            if (connection == null)
            {
                return;
            }

            secureMessageConnectionsView.AddConnection(connection);

            SetControlStates();
        }

        private void OnAddFile(object sender, EventArgs args)
        {

            // The open panel starts in the user's Documents folder. Only the first selected path
            // is used, and an empty array or empty path adds nothing.
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, (files) =>
            {
                if (files.Length == 0)
                {
                    return;
                }

                var filePath= files[0];

                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The whole file is read into memory before the size check. The byte count is
                // converted by FileManager.GetFileSizeInMB and must not exceed 25.
                byte[] dataFile = File.ReadAllBytes(filePath);

                if (FileManager.GetFileSizeInMB(dataFile.Length) > 25)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, "25 MB"));
                    return;
                }

                // Files become BigFile attachments that carry the raw bytes, the file name without
                // its folder, and the byte count as a string.
                var fileAttachment = new DataSourceMessageAttachment
                {
                    Data = dataFile,
                    Type = SecureAttachmentType.BigFile,
                    Name = FileManager.GetFileName(filePath),
                    Id = Guid.NewGuid(),
                    Size = dataFile.Length.ToString()
                };

                attachments.Add(fileAttachment);

                SetControlStates();

            }, System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }
    }
}
