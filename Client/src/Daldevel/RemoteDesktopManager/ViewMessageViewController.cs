/*
 * Shows a received secure message read-only in a dialog and offers actions on it. LoadView builds
 * the sender, subject, body and expiry rows from exported properties bound by key-value coding. It
 * then adds rows for the last attached connection, for a temporary access request with optional
 * Approve and Deny buttons, and for boxes to save file attachments or entries. OK opens a reply
 * sheet and sends the reply, and Delete closes the dialog with a Yes result. Approve and Deny
 * update the request through TemporaryAccessManager, then SetControlStates disables both buttons.
 * Each save handler narrows message.Attachments to the relevant types for the save call and
 * restores the full list in a finally block.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using CoreText;
using Daldevel.Cadeau.Models;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Models.SecureMessage.Content;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using Newtonsoft.Json;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class ViewMessageViewController : Client.BaseViewController
    {
        
        /// <summary>
        /// Shared with other code: LoadView changes its Priority, and the save handlers temporarily
        /// replace its Attachments list.
        /// </summary>
        private readonly DataSourceMessage message;
        
        /// <summary>
        /// Filled by LoadTemporaryAccessInControls during LoadView. It stays null when the message
        /// has no usable temporary access request, and then Approve and Deny do nothing.
        /// </summary>
        private Business.Entities.AccessRequestEntity accessRequest;
        /// <summary>
        /// The engine the request belongs to; CanApproveRequest, ApproveRequest and DenyRequest all
        /// receive it instead of Engine.
        /// </summary>
        private ConnectionEngine accessRequestEngine;
        /// <summary>
        /// Set from the result of the last approve or deny call; while true, SetControlStates keeps
        /// both buttons disabled.
        /// </summary>
        private bool accessRequestHandled;
        private UIButtonCell approveBtn;
        /// <summary>
        /// Created with the controller so AdditionalDialogControls can hand it out before LoadView
        /// sets its title and handler.
        /// </summary>
        private readonly NSButton butDelete = new NSButton();
        private UIButtonCell denyBtn;
        private bool isOnBoarding;
        private string sender;

        public ViewMessageViewController(ConnectionEngine engine, DataSourceMessage message, bool isOnboarding = false) : base(engine)
        {
            isOnBoarding = isOnboarding;
            this.message = message;
        }

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { butDelete };

        /// <summary>
        /// True whenever the message has an expiry date. The checkbox value binds to it directly,
        /// and the hidden bindings negate it, so the checkbox and the date picker are hidden when
        /// there is no expiry.
        /// </summary>
        [Export("isExpiring")] private bool IsExpiring => message.ExpiresOn.HasValue;

        /// <summary>
        /// Null when there is no expiry; otherwise the date is converted to UTC before the cast to
        /// NSDate.
        /// </summary>
        [Export("expiresOn")] private NSDate ExpiresOn => message.ExpiresOn.HasValue ? (NSDate)message.ExpiresOn.Value.ToUniversalTime() : null;

        [Export("messageText")] private string MessageText => message.Message;

        [Export("subject")] private string MessageTitle => message.Subject;

        /// <summary>
        /// Private but exported, so the binding on "sender" can read it. Its setter notifies
        /// observers, which lets the assignment near the end of LoadView reach the field that was
        /// bound earlier.
        /// </summary>
        [Export("sender")]
        private string Sender
        {
            get => sender;

            set
            {
                WillChangeValue("sender");
                sender = value;
                DidChangeValue("sender");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            // Resets the priority on the shared message object as soon as the view loads, before
            // any control is built.
            message.Priority = SecureMessagePriority.None;

            var header = new Client.HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.lblSecureMessage;
            header.Image = ImageResources.DashboardSendMessageLarge;
            header.EmbedUnder(View);

            var grid = new UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox();

            var senderCell = new UITextFieldCell(250);
            // The sender field is both read-only and disabled, while the subject field below is
            // read-only but left enabled.
            senderCell.NativeTextField.Bind("value", this, "sender", null);
            senderCell.NativeTextField.Editable = false;
            senderCell.NativeTextField.Enabled = false;
            box.CreateStandardRow(new UILabelCell(UIResources.lblFrom, 150f), senderCell);

            var subjectCell = new UITextFieldCell(250);
            subjectCell.NativeTextField.Bind("value", this, "subject", null);
            subjectCell.NativeTextField.Editable = false;
            box.CreateStandardRow(new UILabelCell(UIResources.lblSubject, 150f), subjectCell);

            var messageTextView = new UITextViewCell(200, 400);
            messageTextView.NativeTextView.Bind("value", this, "messageText", null);
            messageTextView.NativeTextView.Editable = false;
            // The row takes the text view's minimum row height instead of a standard row height,
            // so the multi-line body fits.
            var messageRow = box.CreateRow(messageTextView.GetMinimumRowHeight(), new UILabelCell(UIResources.lblMessage, 100f), messageTextView);

            var expirationCheckBoxCell = new UICheckBoxCell(UIResources.lblExpiresAfter, 200f);
            expirationCheckBoxCell.NativeButton.Bind("value", this, "isExpiring", null);
            expirationCheckBoxCell.NativeButton.Enabled = false;
            expirationCheckBoxCell.NativeButton.Bind("hidden", this, "isExpiring",
                new BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });
            expirationCheckBoxCell.TopPadding = 5;

            var expirationDateCell = new UIDatePickerCell(NSDatePickerElementFlags.YearMonthDateDay);
            expirationDateCell.NativePicker.Bind("hidden", this, "isExpiring",
                new BindingOptions { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });
            expirationDateCell.Enabled = false;
            // Bound to "expiresOn", exported like the others bound here.
            expirationDateCell.NativePicker.Bind("value", this, "expiresOn", null);
            box.CreateStandardRow(expirationCheckBoxCell, expirationDateCell);

            // Only the last attached connection is shown, but the save button passes every
            // connection in message.Connections to butSave_Activated.
            if (message.Connections.Count > 0)
            {
                var connection = message.Connections.LastOrDefault();
                var imageCell = new UIImageCell(ImageManager.GetSmallImage(Engine, connection));
                var connectionNameCell = new UILabelCell(connection.Name, 250f, false);
                connectionNameCell.FitCellWidthToContent();
                var saveConnectionBtn = new UIButtonCell(Resources.SaveTemplate, true);
                saveConnectionBtn.Activated += butSave_Activated;
                box.CreateStandardRow(imageCell, connectionNameCell, saveConnectionBtn);
            }

            // Has to run before the rows below because it fills accessRequest and
            // accessRequestEngine. Both flags are false unless a request was found.
            var (hasTemporaryAccess, customApproveDenyTemporaryAccess) = LoadTemporaryAccessInControls();

            if (hasTemporaryAccess)
            {
                var entryCell = new UITextFieldCell(accessRequest.ConnectionName);
                entryCell.NativeTextField.Editable = false;
                box.CreateStandardRow(new UILabelCell(UIResources.lblEntry, 150f), entryCell);

                var permissionCell = new UITextFieldCell(accessRequest.RequestedPermissionDisplayName);
                permissionCell.NativeTextField.Editable = false;
                box.CreateStandardRow(new UILabelCell(UIResources.lblPermission, 150f), permissionCell);

                var statusCell = new UITextFieldCell(accessRequest.StatusText);
                statusCell.NativeTextField.Editable = false;
                box.CreateStandardRow(new UILabelCell(UIResources.lblStatus, 150f), statusCell);

                var durationCell = new UITextFieldCell(accessRequest.RequestedDurationDisplay);
                durationCell.NativeTextField.Editable = false;
                box.CreateStandardRow(new UILabelCell(UIResources.lblRequestedDuration, 150f), durationCell);

                // Approve and Deny are created together, and only when CanApproveRequest allows it
                // for the request's engine.
                if (customApproveDenyTemporaryAccess)
                {
                    approveBtn = new UIButtonCell(UIResources.lblApprove, 125, false)
                    {
                        RightPadding = 1
                    };

                    // The helper receives both an attach lambda and a detach lambda for the
                    // button's Activated event.
                    EventSubscriptionHandler.RegisterEventHandler(ApproveRequest,
                        eventHandler => approveBtn.NativeButton.Activated += eventHandler,
                        eventHandler => approveBtn.NativeButton.Activated -= eventHandler);

                    denyBtn = new UIButtonCell(UIResources.lblDeny, 125, false);

                    EventSubscriptionHandler.RegisterEventHandler(DenyRequest,
                        eventHandler => denyBtn.NativeButton.Activated += eventHandler,
                        eventHandler => denyBtn.NativeButton.Activated -= eventHandler);

                    box.CreateStandardRow(approveBtn, denyBtn);
                }
            }

            // Connection and FileTransfer attachments form the entries box, and File attachments
            // form the attachments box. Any other type, such as TemporaryAccess, appears in
            // neither box.
            var entries = message.Attachments.Where(attachment =>
            {
                switch (attachment.Type)
                {
                    case SecureAttachmentType.Connection:
                    case SecureAttachmentType.FileTransfer:
                        return true;
                }

                return false;
            }).ToArray();

            var attachments = message.Attachments.Where(attachment => attachment.Type == SecureAttachmentType.File).ToArray();

            if (attachments.Length > 0)
            {
                var attachmentBox = grid.CreateBox(UIResources.lblAttachments);

                var saveAttachmentBtn = new UIButtonCell(UIResources.butSaveAs, 125, false);

                EventSubscriptionHandler.RegisterEventHandler(SaveAsAttachments,
                    eventHandler => saveAttachmentBtn.NativeButton.Activated += eventHandler,
                    eventHandler => saveAttachmentBtn.NativeButton.Activated -= eventHandler);

                // Shows the first name plus a count of the rest: three files named a.txt, b.txt
                // and c.txt display as "a.txt ( + 2 )".
                var labelCell = new UILabelCell(attachments.First().Name, false);

                if (attachments.Length > 1)
                {
                    labelCell.NativeLabel.StringValue += $" ( + {attachments.Length - 1} )";
                }

                labelCell.NativeLabel.Alignment = NSTextAlignment.Left;
                attachmentBox.CreateStandardRow(labelCell, saveAttachmentBtn);
            }

            if (entries.Length > 0)
            {
                var sessionBox = grid.CreateBox(UIResources.lblEntries);

                var saveEntryBtn = new UIButtonCell(UIResources.butSaveAs, 125, false);

                EventSubscriptionHandler.RegisterEventHandler(SaveAsEntries,
                    eventHandler => saveEntryBtn.NativeButton.Activated += eventHandler,
                    eventHandler => saveEntryBtn.NativeButton.Activated -= eventHandler);

                var labelCell = new UILabelCell(entries.First().Name, false);

                if (entries.Length > 1)
                {
                    labelCell.NativeLabel.StringValue += $" ( + {entries.Length - 1} )";
                }

                labelCell.NativeLabel.Alignment = NSTextAlignment.Left;
                sessionBox.CreateStandardRow(labelCell, saveEntryBtn);
            }

            // Embedded only after every box exists, directly under the header that was embedded
            // first.
            grid.EmbedUnder(View, header, null);

            var min = grid.GetMinimumSize();
            View.PreferredSize = new CGSize(min.Width, min.Height + 75);

            // DialogHost can be null, and the OK and Cancel titles are replaced only when it is
            // not.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butReply;
                DialogHost.CancelButton.Title = Properties.UIResources.lblClose;
            }

            butDelete.Title = UIResources.lblDelete;
            butDelete.BezelStyle = NSBezelStyle.Rounded;
            butDelete.Bordered = true;
            butDelete.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butDelete.SetButtonType(NSButtonType.MomentaryPushIn);
            butDelete.Activated += butDelete_Activated;

            // A sender user that cannot be found (null) is treated as enabled, so replies stay
            // possible.
            var user = Engine.DataSource.Context.User.GetUser(message.FromUserId);

            // A disabled sender turns off the Reply (OK) button. OnBeforeOKClick repeats this
            // check in case OK is triggered anyway.
            if (user != null && !user.IsEnabled)
            {
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = false;
                }

                // The suffix is added only to the displayed value, not to message.FromName.
                Sender = message.FromName + $" ({UIResources.lblDisabled})";
            }
            else
            {
                Sender = message.FromName;
            }

            // Runs for every sender; it does nothing when no Deny button was created.
            SetControlStates();
        }

        /// <summary>
        /// Handles OK as Reply. A false result keeps this dialog open: a failed base check, a
        /// disabled sender, or a reply sheet that did not end with OK. True is returned only after
        /// the reply was sent.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            var user = Engine.DataSource.Context.User.GetUser(message.FromUserId);

            if (user != null && !user.IsEnabled)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserIsDisabledAndCannotReceiveReplies);
                return false;
            }

            {
                var controller = new Client.SendMessageViewController(Engine);
                // Prefills the reply sheet from this message before it is shown.
                controller.LoadMessageDetailsToReply(message);

                try
                {
                    if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                    {
                        return false;
                    }

                    var reply = controller.CompleteMessage;

                    // The recipient is forced to the original sender after the sheet closes,
                    // whatever the sheet produced.
                    reply.ToUserId = message.FromUserId;
                    DataSourceMessageManager.SendMessage(Engine, reply);
                    UIManager.ShowValidationMessage(MsgResources.MessageSent);
                }
                finally
                {
                    // Released in finally, so the reply controller is freed on cancel, on success
                    // and when sending throws.
                    controller.Release();
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing without a request. If the manager returns false, accessRequestHandled stays
        /// false and the buttons stay enabled while the request is still pending.
        /// </summary>
        private void ApproveRequest(object sender, EventArgs e)
        {
            if (accessRequest == null)
            {
                return;
            }

            accessRequestHandled = TemporaryAccessManager.ApproveRequest(accessRequestEngine, accessRequest);
            SetControlStates();
        }
        
        /// <summary>
        /// Closes with DialogResult.Yes, a result distinct from OK (Reply) and from Cancel, which
        /// is titled Close.
        /// </summary>
        private void butDelete_Activated(object sender, EventArgs e)
        {
            if (DialogHost != null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.Yes);
            }
        }

        /// <summary>
        /// Lets the user pick a repository the user can save connections to. On OK it saves all the
        /// message's connections into the chosen repository's ID behind a wait indicator, then
        /// reports success or an error and refreshes the view.
        /// </summary>
        private void butSave_Activated(object sender, EventArgs e)
        {
            var repositories = ConnectionManager.DataSource.GetRepositoriesUserCanSaveConnectionsTo();

            var controller = new SelectRepositoryViewController(repositories, null);

            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);
                var success = DataSourceManager.CurrentUIDataSource.SaveConnectionsFromMessage(Engine, message.Connections.ToArray(), controller.Current.ID, message, string.Empty);
                UIManager.HideWaitProgress();

                UIManager.ShowMessage(success ? MsgResources.EntryHasBeenAdded : MsgResources.AnErrorOccured);
                UIManager.RefreshView();
            }
        }

        /// <summary>
        /// Mirrors ApproveRequest: no request means no action, and the result decides whether the
        /// buttons are disabled.
        /// </summary>
        private void DenyRequest(object sender, EventArgs e)
        {
            if (accessRequest == null)
            {
                return;
            }

            accessRequestHandled = TemporaryAccessManager.DenyRequest(accessRequestEngine, accessRequest);
            SetControlStates();
        }

        /// <summary>
        /// A chain of early returns, where each missing piece gives (false, false): no
        /// TemporaryAccess attachment, empty content, JSON that deserializes to null, or an unknown
        /// request. Only the first TemporaryAccess attachment is considered.
        /// </summary>
        private (bool success, bool customApproveDenyTemporaryAccess) LoadTemporaryAccessInControls()
        {
            var temporaryAccessAttachment = message.Attachments.FirstOrDefault(a => a.Type == SecureAttachmentType.TemporaryAccess);

            if (temporaryAccessAttachment == null)
            {
                return (false, false);
            }

            // Attachment content is fetched by the message and attachment IDs as strings and
            // parsed below as JSON.
            var temporaryAccessAttachmentContent = Engine.DataSource.Message.GetAttachmentContent(message.ID.ToString(), temporaryAccessAttachment.Id.ToString());

            if (string.IsNullOrEmpty(temporaryAccessAttachmentContent))
            {
                return (false, false);
            }

            var temporaryAccessPasswordContent = JsonConvert.DeserializeObject<TemporaryAccessAttachmentContent>(temporaryAccessAttachmentContent);

            if (temporaryAccessPasswordContent == null)
            {
                return (false, false);
            }
            
            accessRequest = TemporaryAccessManager.GetAccessRequest(Engine, temporaryAccessPasswordContent.AccessRequestId.ToGuid());

            if (accessRequest == null)
            {
                return (false, false);
            }

            // Resolves the engine the request belongs to from the request and the current engine;
            // it is kept for later approve and deny calls.
            accessRequestEngine = TemporaryAccessManager.Engine(accessRequest, Engine);

            var customApproveDenyTemporaryAccess = TemporaryAccessManager.CanApproveRequest(accessRequestEngine, accessRequest);

            return (true, customApproveDenyTemporaryAccess);
        }

        /// <summary>
        /// Copies the full list and narrows message.Attachments to files only, because the save
        /// call reads that list. The finally block restores the copy even if saving throws. A
        /// message with two files and one connection saves the two files and then holds all three
        /// attachments again.
        /// </summary>
        private void SaveAsAttachments(object sender, EventArgs e)
        {
            var attachments = message.Attachments.ToList();
            message.Attachments = message.Attachments.Where(a => a.Type == SecureAttachmentType.File).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(Engine, message, true);
            }
            finally
            {
                message.Attachments = attachments;
            }
        }

        /// <summary>
        /// Asks for a destination folder, then looks for a connection whose ToString equals that
        /// folder. Nothing is saved when there is no match. Otherwise it saves Connection and
        /// FileTransfer attachments through the engine chosen in the folder picker.
        /// </summary>
        private void SaveAsEntries(object sender, EventArgs e)
        {
            var connections = Engine.Connections;

            var repoSelector = new SelectFoldersViewController(Engine, Engine.DataSource.RepositoryID);
            DialogHelper.RunSheetForController(repoSelector);
            var folder = repoSelector.SelectedFolder;

            var connectionSelectorDestination = connections.FirstOrDefault(c => c.ToString() == folder);

            if (connectionSelectorDestination == null)
            {
                return;
            }

            var engine = repoSelector.SelectedEngine;

            var attachments = message.Attachments.ToList();
            // Uses the same filter as the entries box in LoadView, so the save covers exactly the
            // attachments that box counted.
            message.Attachments = message.Attachments.Where(a =>
                {
                    switch (a.Type)
                    {
                        case SecureAttachmentType.Connection:
                        case SecureAttachmentType.FileTransfer:
                            return true;
                    }

                    return false;
                }).ToList();

            try
            {
                // The save call receives false here and the chosen folder, while SaveAsAttachments
                // passes true and no folder.
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(engine, message, false, folder);
            }
            finally
            {
                // Restores the full attachment list whether or not the save succeeded.
                message.Attachments = attachments;
            }
        }

        /// <summary>
        /// Returns early when there is no Deny button, which also means there is no Approve button.
        /// Otherwise both buttons are enabled only while the request is unhandled and still
        /// pending. After a successful approve, accessRequestHandled is true and both are disabled.
        /// A null request also disables them, because the null-conditional comparison is not true.
        /// </summary>
        private void SetControlStates()
        {
            if (denyBtn == null)
            {
                return;
            }

            var approveButtonTitle = approveBtn;
            var denyButtonTitle = denyBtn;
            var enablesControls = !accessRequestHandled && accessRequest?.IsPending() == true;

            approveButtonTitle.Enabled = enablesControls;
            denyButtonTitle.Enabled = enablesControls;
        }
    }
}
