/*
 * Lists the data source's messages in a tree view and lets the user open, send, delete, delete
 * all, mark as read or unread, and refresh them, with the same buttons also placed in the view's
 * context menu. OnRefreshMessage is the central step: it fetches messages through
 * DataSourceMessageManager, rebuilds the rows, restores the previous selection by ID and updates
 * the buttons. The command handlers that change messages end by calling it. SetControlStates hides
 * the commands the data source does not support and enables the rest from the current selection.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Action = System.Action;

namespace Client.Windows
{
    public class MessageListWindow : BaseWindow
    {
        #region Fields
#pragma warning disable CS0649
        [UI] private readonly TreeView tvMessages;
        [UI] private readonly Label lblNbMessages;
        [UI] private readonly Button butSendMessage;
        [UI] private readonly Button butOpenMessage;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butDeleteAllMessages;
        [UI] private readonly Button butMarkAsRead;
        [UI] private readonly Button butMarkAsUnread;
        [UI] private readonly Button butRefresh;

        /// <summary>
        /// Holds the last fetched list and is set only by OnRefreshMessage; SetControlStates reads
        /// its length for the count label and the delete-all button.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Messages.DataSourceMessage[] messages;
#pragma warning restore CS0649
        #endregion Fields

        // ReSharper disable PossibleNullReferenceException
        public MessageListWindow() : base()
        {
            // The context menu is built from the window's existing buttons, split into groups by
            // separators, and attached to the message list.
            Menu menu = WidgetUtils.MakeMenuFromExistingButtons(new IActionable[] { this.butSendMessage, this.butOpenMessage, this.butDelete,
                                                                this.butDeleteAllMessages, new SeparatorMenuItem(),
                                                                this.butMarkAsRead, this.butMarkAsUnread, new SeparatorMenuItem(),
                                                                this.butRefresh }, true);
            this.tvMessages.SetContextMenu(menu);

            // Loads the list once at construction, which also sets the initial button states.
            this.OnRefreshMessage();
        }

        /// <summary>
        /// The multi-selection form is used by the delete and mark commands, while CurrentMessage
        /// gives the single selected value used for opening.
        /// </summary>
        private DataSourceMessage[] CurrentMessages => this.tvMessages.GetSelectedValues<DataSourceMessage>().ToArray();

        private DataSourceMessage CurrentMessage => this.tvMessages.GetSelectedValue<DataSourceMessage>();

        private void DeleteMessage(params DataSourceMessage[] messages)
        {
            if (!this.Engine.DataSource.Message.CanDeleteMessage)
                return;

            // The confirmation text includes the count; for example, three selected messages
            // append " - (3)".
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems + " - (" + messages.Length + ")"))
                return;

            foreach (var message in messages)
            {
                DataSourceMessageManager.DeleteMessage(this.Engine, message);
            }

            // The selection is cleared before the refresh so OnRefreshMessage has no deleted
            // message to reselect.
            this.tvMessages.Selection.UnselectAll();
            this.OnRefreshMessage();
        }

        private void SetControlStates()
        {
            this.lblNbMessages.Text = String.Format(UIResources.lblXMessages, this.messages.Length);
            // Unsupported commands are hidden outright, while supported ones are only disabled
            // when they cannot apply at the moment.
            this.butSendMessage.Visible = this.Engine.DataSource.Message.CanSendMessage;
            this.butDelete.Visible = this.Engine.DataSource.Message.CanDeleteMessage;
            this.butDeleteAllMessages.Visible = this.Engine.DataSource.Message.CanDeleteAllMessages;
            this.butMarkAsUnread.Visible = this.Engine.DataSource.Message.CanMarkAsUnread;
            
            this.butSendMessage.Sensitive = !this.Engine.IsOffline;

            // Any selected row enables the per-message commands, while delete all depends only on
            // the list holding messages.
            var enableOpenMessage = this.tvMessages.GetSelectedValue<object>() != null;
            this.butOpenMessage.Sensitive = enableOpenMessage;
            this.butMarkAsRead.Sensitive = enableOpenMessage;
            this.butMarkAsUnread.Sensitive = enableOpenMessage;
            this.butDelete.Sensitive = enableOpenMessage;
            this.butDeleteAllMessages.Sensitive = this.messages.Length != 0;
        }

        private void OpenMessage(DataSourceMessage message)
        {
            // The dialog is shown modally with Run, and the using block disposes it after the
            // response is handled.
            using (var dlg = new SecureMessageWindow(this.Engine, message, false))
            {
                if (dlg.Run() == (int)DialogResponse.DeleteMessage)
                {
                    // Lacking the right or declining the deletion returns before the read update
                    // and the refresh, leaving the list as it was.
                    if (!this.Engine.DataSource.Message.CanDeleteMessage)
                        return;

                    if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteThisMessage))
                        return;

                    DataSourceMessageManager.DeleteMessage(this.Engine, message);
                    this.tvMessages.Selection.UnselectAll();
                }

                // Opening an unread message sends the same update that OnMarkAsRead uses to mark
                // messages as read.
                if (message != null && !message.IsRead)
                {
                    DataSourceMessageManager.UpdateMessage(this.Engine, message);
                }

                this.OnRefreshMessage();
            }
        }

        #region Events
        private void OnMessageSelected(object sender, RowActivatedArgs args)
        {
            if (this.CurrentMessage == null)
                return;

            this.OpenMessage(this.CurrentMessage);
        }

        private void OnSendMessage(object sender, EventArgs args)
        {
            if (!this.Engine.DataSource.Message.CanSendMessage)
                return;

            DaldevelSendManager.ShowDialog(Engine, string.Empty);
        }

        private void OnOpenMessage(object sender, EventArgs args)
        {
            if (this.CurrentMessage == null)
                return;

            this.OpenMessage(this.CurrentMessage);
        }

        private void OnDeleteMessage(object sender, EventArgs args)
        {
            // Requires at least one selected message; DeleteMessage repeats the permission check
            // and asks for confirmation.
            if (this.CurrentMessages.Length < 1 || !this.Engine.DataSource.Message.CanDeleteMessage)
                return;

            this.DeleteMessage(this.CurrentMessages);
        }

        private void OnDeleteAllMessages(object sender, EventArgs args)
        {
            // Checks the manager's list, which the last refresh also copied into the messages
            // field.
            if (DataSourceMessageManager.Messages.Length < 1 || !this.Engine.DataSource.Message.CanDeleteAllMessages)
                return;

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteAllYourMessages))
                return;

            DataSourceMessageManager.DeleteAllMessages(this.Engine);
            this.tvMessages.Selection.UnselectAll();
            this.OnRefreshMessage();
        }

        private void OnMarkAsRead(object sender, EventArgs args)
        {
            // Unlike marking as unread, this is not gated by a data source capability.
            foreach (var message in this.CurrentMessages)
            {
                DataSourceMessageManager.UpdateMessage(this.Engine, message);
            }

            this.OnRefreshMessage();
        }

        private void OnMarkAsUnRead(object sender, EventArgs args)
        {
            if (!this.Engine.DataSource.Message.CanMarkAsUnread)
                return;

            foreach (var message in this.CurrentMessages)
            {
                DataSourceMessageManager.MarkUnreadMessage(this.Engine, message);
            }

            this.OnRefreshMessage();
        }

        private void OnRefreshMessage(object sender = null, EventArgs args = null)
        {
            // Fetch the new data
            DataSourceMessageManager.RefreshMessages(this.Engine);
            // The selection is captured before Clear empties the view, because clearing loses it.
            var selectedMessage = this.CurrentMessage;
            this.messages = DataSourceMessageManager.Messages;

            // load in tv
            this.tvMessages.Clear();

            foreach (var message in this.messages)
            {
                // Values go in this column order: status icon, sender, subject, attachment icon or
                // null, sent date, expiry date or null when there is none, and the message object
                // last, which the selected-value lookups return.
                this.tvMessages.AppendValues(
                    message.IsRead
                        ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf()
                        : ImageResources.GetSvgSmallImage(SvgNames.Mail, ImagePaletteType.Blue).ToPixbuf(),
                    message.FromName,
                    message.Subject,
                    message.HasAttachments ? ImageResources.GetSvgSmallImage(SvgNames.Attachment, ImagePaletteType.Default).ToPixbuf() : null,
                    message.SentOn.ToShortDateString(),
                    message.ExpiresOn?.ToShortDateString(),
                    message);
            }
            
            if (selectedMessage != null)
            {
                // Reselects by ID rather than by reference, so the row is found again in the
                // refreshed list.
                tvMessages.SelectValue<DataSourceMessage>(message => message.ID.Equals(selectedMessage.ID));
                // Selection is unfortunately changed upon click, but doesn't scroll to selection
                this.tvMessages.DoAfterNextDraw(_ =>
                {
                    this.tvMessages.ScrollToCell(this.tvMessages.Selection.GetSelectedRows().First(), null, true, .5f, 0);
                }); 
            }

            // Runs after the rows are added, so the count label and the selection-based states
            // reflect the new list.
            this.SetControlStates();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion Events
    }
}
