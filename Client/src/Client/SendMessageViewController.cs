/*
 * Builds an in-app message to send. A constructor can prefill the message body with a password,
 * tie it to a connection and attach a file; LoadMessageDetailsToReply prefills a reply, and the
 * recipients sheet fills the recipient lists. Attachments picked from the pop-up menu go into two
 * lists: file and credential attachments in one, private vault entries in the other.
 * SetControlStates shows their combined count. Exported properties raise key-value change
 * notifications so bound controls stay in step. OnBeforeOKClick checks recipients and subject
 * before it builds CompleteMessage, and ToggleSecure only reveals the sensitive row after a
 * password reveal has succeeded once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Client.Libraries;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Client
{
    public partial class SendMessageViewController : BaseViewController, INSMenuDelegate
    {
        private UILabelCell attachmentCountLbl;
        private UIRow connectionRow;
        private Connection currentConnection;
        /// <summary>
        /// Entries attached as connections. They are counted with the attachments in the label, but
        /// kept apart from them; the cancel button and LoadConnectionsToMessage replace this list
        /// as a whole.
        /// </summary>
        private List<Connection> connections = new List<Connection>();
        private NSDate expireOn;
        /// <summary>
        /// File and credential attachments, in the order they were added. Nothing here removes or
        /// de-duplicates them.
        /// </summary>
        private readonly List<DataSourceMessageAttachment> attachments = new();
        /// <summary>
        /// Becomes true after the first successful password reveal in ToggleSecure and is never
        /// reset here, so the reveal check and its log entry happen at most once per controller.
        /// </summary>
        private bool isCheckout = false;
        private bool isExpiring;
        private bool isHighPriority;
        private bool isReply = false;

        private string message;
        /// <summary>
        /// User ids as strings. The recipients sheet clears and refills this list, but
        /// LoadMessageDetailsToReply only appends to it.
        /// </summary>
        private readonly List<string> recipients = new();
        private string recipientsText;
        private UIRow securedRow;
        /// <summary>
        /// Chooses which of the two rows is visible: true shows unsecuredRow, false shows
        /// securedRow.
        /// </summary>
        private bool showSensitive;
        private string subject;
        private UIRow unsecuredRow;

        /// <summary>
        /// Role ids, filled only when the data source is BRAROVAN. OnBeforeOKClick accepts a
        /// message whose recipients are all here.
        /// </summary>
        public List<string> UserGroups { get; } = new();

        public SendMessageViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// The password becomes the message body. A null or empty filePath skips the attachment; a
        /// path to a missing or oversized file is dropped by SetSelectedFileAttachment.
        /// </summary>
        public SendMessageViewController(ConnectionEngine engine, Connection connection, string password, string filePath)
            : base(engine)
        {
            Message = password;
            currentConnection = connection;

            if (!string.IsNullOrEmpty(filePath))
            {
                SetSelectedFileAttachment(filePath);
            }
        }

        /// <summary>
        /// Set only when OnBeforeOKClick passes every check; until then it stays null.
        /// </summary>
        public DataSourceMessage CompleteMessage { get; private set; }

        /// <summary>
        /// Each setter below wraps the assignment in WillChangeValue/DidChangeValue with the same
        /// key as its Export name. Cocoa bindings see a change only when it goes through the
        /// property, not through the backing field.
        /// </summary>
        [Export("message")]
        public string Message
        {
            get => message;
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
            }
        }

        public string[] Recipients => recipients.ToArray();

        [Export("recipientsText")]
        public string RecipientsText
        {
            get => recipientsText;
            set
            {
                WillChangeValue("recipientsText");
                recipientsText = value;
                DidChangeValue("recipientsText");
            }
        }

        [Export("expiresOn")]
        private NSDate ExpiresOn
        {
            get => expireOn;
            set
            {
                WillChangeValue("expiresOn");
                expireOn = value;
                DidChangeValue("expiresOn");
            }
        }

        [Export("isExpiring")]
        private bool IsExpiring
        {
            get => isExpiring;
            set
            {
                WillChangeValue("isExpiring");
                isExpiring = value;
                DidChangeValue("isExpiring");
            }
        }

        [Export("isHighPriority")]
        private bool IsHighPriority
        {
            get => isHighPriority;
            set
            {
                WillChangeValue("isHighPriority");
                isHighPriority = value;
                DidChangeValue("isHighPriority");
            }
        }

        [Export("isReply")]
        private bool IsReply
        {
            get => isReply;
            set
            {
                WillChangeValue("isReply");
                isReply = value;
                DidChangeValue("isReply");
            }
        }

        [Export("subject")]
        private string Subject
        {
            get => subject;
            set
            {
                WillChangeValue("subject");
                subject = value;
                DidChangeValue("subject");
            }
        }

        /// <summary>
        /// ToList copies the array into a new list, so later changes to the caller's array do not
        /// reach this controller. A null array throws.
        /// </summary>
        public void LoadConnectionsToMessage(Connection[] connections)
        {
            this.connections = connections.ToList();
        }

        /// <summary>
        /// Appends the sender's id without clearing earlier recipients. The subject becomes the
        /// reply label, a space, then the original subject.
        /// </summary>
        public void LoadMessageDetailsToReply(DataSourceMessage message)
        {
            recipients.Add(message.FromUserId.ToString());
            RecipientsText = message.FromName;
            Subject = UIResources.lblReplyToEmail + " " + message.Subject;
            IsReply = true;
        }

        /// <summary>
        /// Checks run in order and the first one that fails shows its error and keeps the dialog
        /// open. Either a user recipient or a user group is enough.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (recipients.Count < 1 && UserGroups.Count < 1)
            {
                UIManager.ShowErrorMessage(MsgResources.AtLeastOneRecipientMustBeSelected);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Subject))
            {
                UIManager.ShowErrorMessage(MsgResources.ASubjectIsRequired);
                return false;
            }


            CompleteMessage = SetMessage();
            // Absent features are sent as empty strings, so the event always has the same number
            // of arguments.
            AnalyticsManager.AddFeatureEvent(FeatureType.Send,
                "InApp",
                attachments.Count > 0 ? "HasAttachments" : string.Empty,
                IsHighPriority ? "HighPriority" : string.Empty);

            return true;
        }

        /// <summary>
        /// A missing file is ignored without a message. The whole file is read into memory before
        /// its size is checked, and Size holds the byte count as text, for example 2048 bytes gives
        /// "2048".
        /// </summary>
        public void SetSelectedFileAttachment(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            byte[] data = File.ReadAllBytes(filePath);
            decimal fileSize = FileManager.GetFileSizeInMB(data.Length);
            string errorMessage = string.Empty;

            if (!DaldevelSendManager.ValidateFileSizeForSend(fileSize, ref errorMessage))
            {
                UIManager.ShowErrorMessage(errorMessage);
                return;
            }

            attachments.Add(new DataSourceMessageAttachment()
            {
                Type = SecureAttachmentType.File,
                Id = Guid.NewGuid(),
                Name = Path.GetFileName(filePath),
                Data = data,
                Size = data.Length.ToString()
            });
        }

        /// <summary>
        /// Drops every attached entry and the current connection, and hides the connection row if
        /// it exists. File and credential attachments are kept.
        /// </summary>
        private void butCancel_Activated(object sender, EventArgs e)
        {
            connections = new List<Connection>();
            currentConnection = null;

            if (connectionRow != null)
            {
                connectionRow.Visible = false;
            }
        }

        private void butRecipients_Activated(object sender, EventArgs e)
        {
            // The current recipients are passed in as the preselection for the sheet.
            SecurityRoleBrowserViewController controller =
                new SecurityRoleBrowserViewController(Engine, recipients.ToArray(), false, UIResources.gbChooseRecipients, true, false);
            try
            {
                if (DialogHelper.RunSheetForController(controller, true) != DialogResult.OK)
                {
                    return;
                }

                // Clears the lists only after OK, so cancelling the sheet keeps the previous
                // selection.
                recipients.Clear();
                UserGroups.Clear();
                // Clears the backing field without a change notification. The first append below
                // goes through the property and notifies observers.
                recipientsText = string.Empty;
              
                foreach (UserRoleModel item in controller.SelectedRoles)
                {
                    // On a non-BRAROVAN data source, roles are expanded into their member user ids,
                    // with duplicates skipped. On BRAROVAN, the role id itself is kept in UserGroups.
                    if (!Engine.DataSource.IsBrarovan)
                    {
                        if (item.IsRole)
                        {
                            RoleAssignment[] assignments =
                                Engine.DataSource.Security.GetRoleAssignments(item.ID.ToGuid(), null);
                            foreach (RoleAssignment assignment in assignments)
                            {
                                if (assignment.IsMember && !recipients.Contains(assignment.UserId.ToString()))
                                {
                                    recipients.Add(assignment.UserId.ToString());
                                }
                            }
                        }
                        else if (!recipients.Contains(item.ID))
                        {
                            recipients.Add(item.ID);
                        }
                    }
                    else
                    {
                        (item.IsRole ? UserGroups : recipients).Add(item.ID);
                        // A role id stays only in UserGroups. The Contains check stops a user id from
                        // being added twice.
                        if (!item.IsRole && !recipients.Contains(item.ID))
                        {
                            recipients.Add(item.ID);
                        }
                    }

                    // Names are appended in selection order, each followed by "; ", so picking
                    // Alice and the role Ops gives "Alice; Ops; ".
                    RecipientsText = RecipientsText + item.Name + "; ";
                }
            }
            finally
            {
                // Runs on OK, on cancel and on an exception alike.
                controller.Release();
            }
        }

        private void butSecure_Click(object sender, EventArgs e)
        {
            ToggleSecure();
        }

        /// <summary>
        /// Offers credential, private entry and file attachments. The sender must be an NSButton,
        /// or the cast throws.
        /// </summary>
        private void PopAttachmentTypeMenu(object sender, EventArgs e)
        {
            NSMenu menu = new NSMenu();

            menu.AddItem(new NSMenuItem(UIResources.lblCredentials, new EventHandler(SelectAttachmentCredential)));
            menu.AddItem(new NSMenuItem(UIResources.lblPrivateConnections, new EventHandler(SelectAttachmentPrivateEntry)));
            menu.AddItem(new NSMenuItem(UIResources.lblFile, new EventHandler(SelectAttachmentFile)));

            // The menu opens at the button's frame origin shifted by 25 on X and 70 on Y, in the
            // coordinates of View.
            CGPoint p = ((NSButton)sender).Frame.Location;
            p.X += 25.0f;
            p.Y += 70f;

            menu.PopUpMenu(null, p, View);
        }

        private void SelectAttachmentCredential(object sender, EventArgs e)
        {
            Views.Login.SendSecureCredentialsViewController controller = new Views.Login.SendSecureCredentialsViewController(Engine);
            try
            {
                if (DialogHelper.RunSheetForController(controller, true) == DialogResult.Cancel)
                {
                    return;
                }
            }
            finally
            {
                controller.Release();
            }

            // Uses the title, username and password read from the credentials dialog once it has
            // closed with a result other than Cancel.
            var attachmentCredential = new DataSourceMessageAttachment()
            {
                Type = SecureAttachmentType.Credential,
                Id = Guid.NewGuid(),
                Name = controller.Title,
                Username = controller.Username,
                Password = controller.Password
            };

            attachments.Add(attachmentCredential);

            SetControlStates();
        }

        private void SelectAttachmentFile(object sender, EventArgs e)
        {
            string fileName = string.Empty;

            // Only the first chosen file is used. All work happens in the callback, so the method
            // returns before a file is attached.
            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, fileNames =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }

                fileName = fileNames[0];

                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Example: a file of exactly 25 MB passes, because the test is strictly greater
                // than 25.
                byte[] data = File.ReadAllBytes(fileName);
                decimal fileSize = FileManager.GetFileSizeInMB(data.Length);

                // The 25 MB limit is hard-coded here, unlike the constructor path, which asks
                // DaldevelSendManager to validate the size.
                if (fileSize > 25)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, "25 MB"));
                    return;
                }

                var attachmentFile = new DataSourceMessageAttachment
                {
                    Data = data,
                    Type = SecureAttachmentType.File,
                    Name = FileManager.GetFileNameForwardSlash(fileName),
                    Id = Guid.NewGuid(),
                    Size = data.Length.ToString()
                };

                attachments.Add(attachmentFile);

                SetControlStates();
            }, true, true);
        }

        private void SelectAttachmentPrivateEntry(object sender, EventArgs e)
        {
            // Entries whose credentials are of the credential-resolver type are left out of the
            // picker.
            Connection[] privateConnections =
                EngineCurrencyManager.PrivateVaultEngine.Connections.Where(connection =>
                    connection.Credentials.CredentialType !=
                    CredentialResolverConnectionType.CredentialResolver).ToArray();

            EntrySelectionViewController controller = new EntrySelectionViewController(
                Engine, UIResources.lblSelectEntry, ImageResources.RibbonSessionLarge, "");
            controller.Entries = privateConnections;

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) == DialogResult.Cancel)
                {
                    return;
                }

                var TreeListNode = controller.SelectedNode;

                if (TreeListNode == null)
                {
                    return;
                }

                // A string tag marks a folder node. The loop always descends to the first child
                // until it reaches a node whose tag is not a string, and gives up at an empty
                // folder. Picking the folder Servers whose first child is Web01 attaches Web01.
                while (TreeListNode.Tag is string)
                {
                    if (TreeListNode.Nodes.Nodes.Length < 1)
                    {
                        return;
                    }

                    TreeListNode = TreeListNode.Nodes.Nodes[0] as TreeListNode;

                    if (TreeListNode == null)
                    {
                        return;
                    }
                }

                connections.Add(TreeListNode.Tag as Connection);
                SetControlStates();
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// The count adds both lists: two files and one entry show 3.
        /// </summary>
        private void SetControlStates()
        {
            attachmentCountLbl.NativeLabel.StringValue = UIResources.gbAttachmentCountLabel + ": "
                + (attachments.Count + connections.Count).ToString();
        }

        private void ToggleSecure()
        {
            //once the password is revealed, always fetch the password.
            if (!isCheckout)
            {
                OpenSessionComment comment;
                // Aborts the toggle when the reveal is refused, so the rows stay as they were.
                if (!ConnectionManager.TryGetMessagePasswordRevealed(Engine, currentConnection, out comment))
                {
                    return;
                }

                isCheckout = true;
                // The view is logged with the comment returned by the reveal check.
                LogManager.LogConnectionViewed(Engine, currentConnection, BusinessResources.ConnectionLogMessage_PasswordViewed,
                    comment, ConnectionLogMessage.ConnectionPasswordViewed);
            }

            // After the first reveal, each call only flips between the two rows.
            showSensitive = !showSensitive;
            unsecuredRow.Visible = showSensitive;
            securedRow.Visible = !showSensitive;
        }
    }
}
