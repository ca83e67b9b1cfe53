/*
 * Lists the current engine's data-source messages in a tree view and lets the user open, send,
 * delete, and mark them read or unread, with a right-click menu that mirrors the toolbar buttons.
 * Every action that changes messages ends in OnRefreshMessage. That method reloads from
 * DataSourceMessageManager, rebuilds the rows, restores the previous selection by ID and then
 * calls SetControlStates. SetControlStates counts the cached messages array, so the refresh in the
 * constructor has to run before any selection event updates the buttons. Rights on
 * engine.DataSource.Message decide both which buttons are visible and whether each handler acts at
 * all.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Client.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class MessageListWindow : BaseWindow
    {
        #region Variables

        [UI] private readonly TreeView tvMessages = null;
        [UI] private readonly Label lblNbMessages = null;
        [UI] private readonly Button butSendMessage = null;
        [UI] private readonly Button butOpenMessage = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butDeleteAllMessages = null;
        [UI] private readonly Button butMarkAsRead = null;
        [UI] private readonly Button butMarkAsUnread = null;
        [UI] private readonly Button butRefresh = null;

        /// <summary>
        /// Captured once at construction; every rights check and manager call in the window uses
        /// this engine.
        /// </summary>
        private readonly ConnectionEngine engine;

        /// <summary>
        /// Snapshot of DataSourceMessageManager.Messages from the last refresh; it stays null until
        /// the constructor's refresh has run.
        /// </summary>
        private DataSourceMessage[] messages;

        #endregion

        #region Constructor

        public MessageListWindow() : base()
        {
            engine = EngineCurrencyManager.CurrentUIEngine;

            // The menu is built from the buttons themselves, so each right-click entry fires the
            // same handler as its button; separators split the actions into send/open/delete, read
            // state, and refresh.
            var rightClickMenu = WidgetUtils.MakeMenuFromExistingButtons(
                new IActionable[]
                {
                    butSendMessage,
                    butOpenMessage,
                    butDelete, 
                    butDeleteAllMessages,
                    new SeparatorMenuItem(),
                    butMarkAsRead,
                    butMarkAsUnread,
                    new SeparatorMenuItem(),
                    butRefresh,
                });
            WidgetUtils.SetContextMenu(tvMessages, rightClickMenu);

            OnRefreshMessage();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read queries the live tree selection, so a handler that reads it twice gets two
        /// freshly built arrays.
        /// </summary>
        private DataSourceMessage[] CurrentMessages => WidgetUtils.GetSelectedValues<DataSourceMessage>(tvMessages, -1).ToArray();

        private DataSourceMessage CurrentMessage => WidgetUtils.GetSelectedValue<DataSourceMessage>(tvMessages, -1);

        #endregion

        #region Methods

        /// <summary>
        /// Asks once for the whole batch with the count appended, so deleting three rows shows the
        /// question followed by " - (3)". Without the delete right it returns before asking.
        /// Clearing the selection afterwards leaves the refresh no message to reselect.
        /// </summary>
        private void DeleteMessage(params DataSourceMessage[] messages)
        {
            if (!engine.DataSource.Message.CanDeleteMessage)
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems +
                                                        " - (" + messages.Length + ")"))
            {
                return;
            }

            foreach (DataSourceMessage message in messages)
            {
                DataSourceMessageManager.DeleteMessage(message, engine);
            }

            tvMessages.Selection.UnselectAll();
            OnRefreshMessage();
        }

        private void SetControlStates()
        {
            lblNbMessages.Text = string.Format(UIResources.lblXMessages, messages.Length);
            butSendMessage.Visible = engine.DataSource.Message.CanSendMessage;
            butDelete.Visible = engine.DataSource.Message.CanDeleteMessage;
            butDeleteAllMessages.Visible = engine.DataSource.Message.CanDeleteAllMessages;
            butMarkAsUnread.Visible = engine.DataSource.Message.CanMarkAsUnread;

            butSendMessage.Sensitive = !OfflineManager.IsOffline;

            // A null first selected value means no row is selected, and this single check enables
            // every selection-based button, including the multi-row ones.
            bool isMessageSelected = tvMessages.GetSelectedValue<object>() != null;

            butOpenMessage.Sensitive = isMessageSelected;
            butMarkAsRead.Sensitive = isMessageSelected;
            butMarkAsUnread.Sensitive = isMessageSelected;
            butDelete.Sensitive = isMessageSelected;
            // Delete All depends on the list holding messages, not on the selection.
            butDeleteAllMessages.Sensitive = messages.Length > 0 ? true : false;
        }

        /// <summary>
        /// A Yes response from the message window means delete this message. After the window
        /// closes, an unread message goes through UpdateMessage, the same call OnMarkAsRead uses,
        /// and the list is refreshed.
        /// </summary>
        private void OpenMessage(DataSourceMessage message)
        {
            using (SecureMessageWindow secureMessageWindow = new SecureMessageWindow(engine, message))
            {
                if (secureMessageWindow.Run() == (int) ResponseType.Yes)
                {
                    // Lacking the delete right, or declining the confirmation below, returns
                    // before the read update and the refresh.
                    if (!engine.DataSource.Message.CanDeleteMessage)
                    {
                        return;
                    }

                    if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteThisMessage))
                    {
                        return;
                    }

                    DataSourceMessageManager.DeleteMessage(message, engine);
                    tvMessages.Selection.UnselectAll(); // No Targeting anymore after a delete
                }

                if (message != null && !message.IsRead)
                {
                    DataSourceMessageManager.UpdateMessage(message, engine);
                }

                OnRefreshMessage();
            }
        }

        #endregion

        #region Events

        private void OnMessageSelected(object sender, RowActivatedArgs args)
        {
            if (CurrentMessage == null)
            {
                return;
            }

            OpenMessage(CurrentMessage);
        }

        private void OnSendMessage(object sender, EventArgs args)
        {
            if (!engine.DataSource.Message.CanSendMessage)
            {
                return;
            }

            DaldevelSendManager.ShowDialog(string.Empty);
        }

        private void OnOpenMessage(object sender, EventArgs args)
        {
            if (CurrentMessage == null)
            {
                return;
            }

            OpenMessage(CurrentMessage);
        }

        private void OnDeleteMessage(object sender, EventArgs args)
        {
            // CurrentMessages is read twice here, each time from the live selection.
            if (CurrentMessages.Length < 1 || !engine.DataSource.Message.CanDeleteMessage)
            {
                return;
            }

            DeleteMessage(CurrentMessages);
        }

        private void OnDeleteAllMessages(object sender, EventArgs args)
        {
            // Checks the manager's list rather than the cached field, so the count reflects the
            // last RefreshMessages call.
            if (DataSourceMessageManager.Messages.Length < 1 || !engine.DataSource.Message.CanDeleteAllMessages)
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToDeleteAllYourMessages))
            {
                return;
            }

            DataSourceMessageManager.DeleteAllMessages(engine);
            tvMessages.Selection.UnselectAll(); // No Targeting anymore after a delete
            OnRefreshMessage();
        }

        /// <summary>
        /// Unlike marking as unread, this handler has no rights check.
        /// </summary>
        private void OnMarkAsRead(object sender, EventArgs args)
        {
            foreach (DataSourceMessage message in CurrentMessages)
            {
                DataSourceMessageManager.UpdateMessage(message, engine);
            }

            OnRefreshMessage();
        }

        private void OnMarkAsUnRead(object sender, EventArgs args)
        {
            if (!engine.DataSource.Message.CanMarkAsUnread)
            {
                return;
            }

            foreach (DataSourceMessage message in CurrentMessages)
            {
                DataSourceMessageManager.MarkUnreadMessage(message, engine);
            }

            OnRefreshMessage();
        }

        /// <summary>
        /// The optional arguments let the constructor and other methods call it directly as well as
        /// it serving as the Refresh handler.
        /// </summary>
        private void OnRefreshMessage(object sender = null, EventArgs args = null)
        {
            DataSourceMessageManager.RefreshMessages();

            // The selection must be read before Clear removes the rows; after that there would be
            // nothing left to restore.
            DataSourceMessage currentMessage = CurrentMessage;
            messages = DataSourceMessageManager.Messages;

            tvMessages.Clear();

            foreach (var message in messages)
            {
                // Values follow the tree's column order: read or unread icon, sender, subject,
                // attachment icon or null, sent date, expiry date or null when there is none, and
                // the message object itself last.
                tvMessages.AppendValues(
                    message.IsRead ? ImageResources.StatusSuccessSmall.ToPixbuf() : ImageResources.DashboardMailSmall.ToPixbuf(),
                    message.FromName, 
                    message.Subject,
                    message.HasAttachments ? ImageResources.RibbonAttachmentSmall.ToPixbuf() : null,
                    message.SentOn.ToShortDateString(),
                    message.ExpiresOn?.ToShortDateString(),
                    message);
            }

            if (currentMessage != null)
            {
                // Matching by ID means the restored selection does not depend on the new row
                // holding the same object as before.
                tvMessages.SelectValue<DataSourceMessage>(message => message.ID.Equals(currentMessage.ID), -1);
                // Scrolling waits for the next draw so the rebuilt rows have been laid out; 0.5
                // centres the selected row vertically.
                tvMessages.DoAfterNextDraw(_ =>
                {
                    tvMessages.ScrollToCell(tvMessages.Selection.GetSelectedRows().First(), null, true, 0.5f, 0);
                });
            }

            SetControlStates();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
        #endregion
    }
}
