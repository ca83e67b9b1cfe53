/*
 * Lists the data source's messages in a table behind an array controller, with an action bar whose
 * buttons send, open, delete, mark and refresh. Each button's enabled state is bound to an
 * exported can* property. Stored flags raise change notices in their setters, while computed ones
 * depend on the selection and are re-announced by UpdateButtonStates. RefreshData reloads the
 * messages for the UI engine, rebuilds the models and restores the previous selection by message
 * ID. It runs on load, on data source changes, when the window becomes key, and after each action
 * that changes messages.
 */
using System;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Messages;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
    [Register("MessagesListWindowController")]
    public class MessagesListWindowController : BaseWindowController
    {
        private bool canDeleteAllMessages;
        private bool canSendMessage;
        private string countText;
        /// <summary>
        /// The last list RefreshData read from DataSourceMessageManager; its length drives the
        /// count text and the delete-all flag.
        /// </summary>
        private DataSourceMessage[] messages;

        public MessagesListWindowController(ObjCRuntime.NativeHandle handle) : base(handle) { }
        [Export("initWithCoder:")]
        public MessagesListWindowController(NSCoder coder) : base(coder) { }

        public MessagesListWindowController(ConnectionEngine engine) : base(engine, "MessagesListWindow") { }

        public new MessagesListWindow Window
        {
            get
            {
                return (MessagesListWindow)base.Window;
            }
        }

        [Export("canDeleteAllMessages")]
        private bool CanDeleteAllMessages
        {
            get { return this.canDeleteAllMessages; }
            set
            {
                this.WillChangeValue("canDeleteAllMessages");
                this.canDeleteAllMessages = value;
                this.DidChangeValue("canDeleteAllMessages");
            }
        }

        /// <summary>
        /// Computed from the permission and the selection, so it has no setter; UpdateButtonStates
        /// raises its change notice whenever the selection or the list changes. The same holds for
        /// canMarkAsRead, canMarkAsUnread and canOpenMessage.
        /// </summary>
        [Export("canDeleteMessages")]
        private bool CanDeleteMessages
        {
            get { return Engine.DataSource.Message.CanDeleteMessage && this.SelectedMessage != null; }
        }

        [Export("canMarkAsRead")]
        private bool CanMarkAsRead
        {
            get { return this.SelectedMessage != null; }
        }

        [Export("canMarkAsUnread")]
        private bool CanMarkAsUnread
        {
            get { return Engine.DataSource.Message.CanMarkAsUnread && this.SelectedMessage != null; }
        }

        [Export("canOpenMessage")]
        private bool CanOpenMessage
        {
            get { return this.SelectedMessage != null; }
        }

        [Export("canSendMessage")]
        private bool CanSendMessage
        {
            get { return this.canSendMessage; }
            set
            {
                this.WillChangeValue("canSendMessage");
                this.canSendMessage = value;
                this.DidChangeValue("canSendMessage");
            }
        }

        [Export("countText")]
        private string CountText
        {
            get { return this.countText; }
            set
            {
                this.WillChangeValue("countText");
                this.countText = value;
                this.DidChangeValue("countText");
            }
        }

        /// <summary>
        /// The first selected model, or null when nothing is selected; actions that handle several
        /// rows use SelectedMessages instead.
        /// </summary>
        private MessageModel SelectedMessage
        {
            get
            {
                if (acMessages.SelectedObjects == null || acMessages.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var message = acMessages.SelectedObjects[0] as MessageModel;

                return message;
            }
        }

        /// <summary>
        /// All selected models, or null rather than an empty array when nothing is selected.
        /// </summary>
        private MessageModel[] SelectedMessages
        {
            get
            {
                if (acMessages.SelectedObjects == null || acMessages.SelectedObjects.Length == 0)
                {
                    return null;
                }
                else
                    return acMessages.SelectedObjects.Select(m => m as MessageModel).ToArray();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            
            // Each button is wired to a handler and has its enabled state bound to one of the
            // exported keys.
            var sendBtn = acBar.AddActionButton(this.butAddClick, Daldevel.RemoteDesktopManager.Properties.Resources.SendMessageTemplate, UIResources.lblSendMessage);
            sendBtn.Bind("enabled", this, "canSendMessage", null);

            // The open button reuses the double-click handler.
            var openBtn = acBar.AddActionButton(this.tvMessages_DoubleClick, Daldevel.RemoteDesktopManager.Properties.Resources.NavFolderTemplate, UIResources.mnuOpenMessage);
            openBtn.Bind("enabled", this, "canOpenMessage", null);

            var deleteBtn = acBar.AddActionButton(this.butDelete_Click, NSImage.ImageNamed(NSImageName.StopProgressTemplate), UIResources.lblDeleteMessage);
            deleteBtn.Bind("enabled", this, "canDeleteMessages", null);

            var deleteAllBtn = acBar.AddActionButton(this.butDeleteAll_Click, Daldevel.RemoteDesktopManager.Properties.Resources.DeleteTemplate, UIResources.lblDeleteAllMessages);
            deleteAllBtn.Bind("enabled", this, "canDeleteAllMessages", null);

            var markAsReadBtn = acBar.AddActionButton(this.MarkAsRead, Daldevel.RemoteDesktopManager.Properties.Resources.ApprovedTemplate, UIResources.lblMarkAsRead);
            markAsReadBtn.Bind("enabled", this, "canMarkAsRead", null);

            var markAsUnreadBtn = acBar.AddActionButton(this.MarkAsUnread, Daldevel.RemoteDesktopManager.Properties.Resources.MailTemplate, UIResources.lblMarkAsUnread);
            markAsUnreadBtn.Bind("enabled", this, "canMarkAsUnread", null);

            // The refresh button has no binding, so it stays enabled.
            var refreshBtn = acBar.AddActionButton(this.butRefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.lblRefresh);
            
            // Permission read before the first load; RefreshData sets it again on each reload.
            this.CanSendMessage = Engine.DataSource.Message.CanSendMessage;
            this.RefreshData();

            DataSourceManager.DataSourceChanged += this.dataSourceManager_DataSourceChanged;

            this.tvMessages.DoubleClick += this.tvMessages_DoubleClick;

            // Reloading whenever the window becomes key picks up messages that changed while it
            // was in the background.
            this.Window.DidBecomeKey += this.Window_DidBecomeKey;

            // The Initial option runs UpdateButtonStates once right away and then again on each
            // selection change, so the bound buttons track the selection.
            this.ObservingHandler.StartObserving(acMessages, "selectionIndexes", NSKeyValueObservingOptions.Initial, UpdateButtonStates);
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Removes the double-click handler and the static DataSourceChanged handler only when
            // the base release succeeds.
            this.tvMessages.DoubleClick -= this.tvMessages_DoubleClick;
            DataSourceManager.DataSourceChanged -= this.dataSourceManager_DataSourceChanged;

            return true;
        }

        private void butAddClick(object sender, EventArgs args)
        {
            DaldevelSendManager.ShowDialog(string.Empty);
        }

        private void butDelete_Click(object sender, EventArgs args)
        {
            // Needs a selection and a confirmed prompt. Then every selected message is deleted,
            // not only the first, and the list is reloaded once at the end.
            if (this.SelectedMessage == null)
            {
                return;
            }

            if (!UIService.ShowOKCancelConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))
            {
                return;

            }
            var toDel = this.SelectedMessages;

            foreach (var message in toDel)
            {
                DataSourceMessageManager.DeleteMessage(Engine, message.DataSourceMessage);
            }

            RefreshData();
        }

        private void butDeleteAll_Click(object sender, EventArgs args)
        {
            // Deletes all messages after confirmation, whatever is selected.
            if (!UIService.ShowOKCancelConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteAllYourMessages))
            {
                return;
            }

            DataSourceMessageManager.DeleteAllMessages(Engine);

            RefreshData();
        }

        private void butRefreshClick(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        private void dataSourceManager_DataSourceChanged(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        private void MarkAsRead(object sender, EventArgs e)
        {
            // Passes each selected message to UpdateMessage, then reloads once.
            if (this.SelectedMessages == null)
            {
                return;
            }

            foreach(var message in this.SelectedMessages)
            {
                DataSourceMessageManager.UpdateMessage(Engine, message.DataSourceMessage);
            }

            this.RefreshData();
        }

        private void MarkAsUnread(object sender, EventArgs e)
        {
            // Passes each selected message to MarkUnreadMessage, then reloads once.
            if (this.SelectedMessages == null)
            {
                return;
            }

            foreach(var message in this.SelectedMessages)
            {
                DataSourceMessageManager.MarkUnreadMessage(Engine, message.DataSourceMessage);
            }

            this.RefreshData();
        }

        private void RefreshData()
        {
            // Loads the engine active in the UI, so Engine and its message permissions follow the
            // current data source.
            this.LoadEngine(EngineCurrencyManager.CurrentUIEngine);

            DataSourceMessageManager.RefreshMessages(Engine);

            this.messages = DataSourceMessageManager.Messages;

            CountText = string.Format(UIResources.lblXMessages, messages.Length.ToString());
            // The selection is captured before Content is replaced, because the new models are
            // different objects and the old selection would otherwise be lost.
            MessageModel[] selectedMessages = this.SelectedMessages;
            System.Collections.Generic.List<MessageModel> modelList = new System.Collections.Generic.List<MessageModel>();
            NSMutableArray MessageList = new NSMutableArray();
            foreach (DataSourceMessage message in this.messages)
            {
                MessageModel model = new MessageModel(message);
                // A new model is reselected when its ID matches a previously selected one.
                // Example: with A, B and C listed and B selected, a reload that returns A, B and D
                // reselects the new B model.
                if (selectedMessages != null && selectedMessages.Any(m => m.Id == message.ID))
                {
                    modelList.Add(model);
                }

                MessageList.Add(model);
            }

            CanSendMessage = Engine.DataSource.Message.CanSendMessage;
            // Delete-all needs both the permission and at least one message, so an empty list
            // disables it.
            CanDeleteAllMessages = Engine.DataSource.Message.CanDeleteAllMessages && this.messages.Length > 0 ? true : false;
            this.acMessages.Content = MessageList;
            // Set after Content, so it selects the matching new models; with no match, the
            // selection is empty.
            this.acMessages.SelectedObjects = modelList.ToArray();
            // Re-announces the computed flags, which depend on both the permissions and the
            // restored selection.
            UpdateButtonStates();
        }

        private void tvMessages_DoubleClick(object sender, EventArgs e)
        {
            
            var message = this.SelectedMessage;
            
            if (message == null)
                return;

            // An unread message is passed to UpdateMessage before the sheet opens.
            if (!message.DataSourceMessage.IsRead)
            {
                DataSourceMessageManager.UpdateMessage(this.Engine, message.DataSourceMessage);
            }

            var viewMessageViewController = new ViewMessageViewController(this.Engine, message.DataSourceMessage);
            try
            {
                // A Yes result from the view sheet asks for deletion. Only a confirmed delete
                // reloads and returns early, and finally still releases the view controller on
                // that path.
                if (DialogHelper.RunSheetForController(viewMessageViewController, true) == System.Windows.Forms.DialogResult.Yes)
                {
                    if (UIManager.ShowOKCancelConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteThisMessage))
                    {
                        DataSourceMessageManager.DeleteMessage(this.Engine, message.DataSourceMessage);
                        RefreshData();
                        return;
                    }
                }

                // Any other outcome, including a declined delete, marks the message read and saves
                // it.
                message.DataSourceMessage.IsRead = true;
                DataSourceMessageManager.UpdateMessage(this.Engine, message.DataSourceMessage);
            }
            finally
            {
                // Releases the view controller on every path, including the delete return and
                // exceptions.
                viewMessageViewController.Release();
            }

            // Reloads after the sheet so the list shows the new read state.
            RefreshData();
        }

        private void UpdateButtonStates()
        {
            // The computed flags have no setters, so a will/did pair with no value change is what
            // makes the bound buttons re-read them.
            this.WillChangeValue("canDeleteMessages");
            this.DidChangeValue("canDeleteMessages");
            this.WillChangeValue("canOpenMessage");
            this.DidChangeValue("canOpenMessage");
            this.WillChangeValue("canMarkAsRead");
            this.DidChangeValue("canMarkAsRead");
            this.WillChangeValue("canMarkAsUnread");
            this.DidChangeValue("canMarkAsUnread");
        }

        private void Window_DidBecomeKey(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        #region Outlets

        [Outlet]
        private ActionBar acBar { get; set; }

        [Outlet]
        private NSArrayController acMessages { get; set; }

        [Outlet]
        private NSTableView tvMessages { get; set; }

        /// <summary>
        /// Disposes the native outlet wrappers and clears them, so a second call finds null and
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acBar != null)
            {
                acBar.Dispose();
                acBar = null;
            }

            if (acMessages != null)
            {
                acMessages.Dispose();
                acMessages = null;
            }

            if (tvMessages != null)
            {
                tvMessages.Dispose();
                tvMessages = null;
            }
        }

        #endregion

        #region Subclasses

        /// <summary>
        /// Row model wrapping one DataSourceMessage and exposing the keys the columns bind to;
        /// RefreshData creates a fresh one per message on each reload.
        /// </summary>
        private class MessageModel : NSObject
        {
            public MessageModel(DataSourceMessage message)
            {
                this.DataSourceMessage = message;
            }

            public DataSourceMessage DataSourceMessage { get; private set; }

            /// <summary>
            /// Used to match selections across reloads; a null ID gives Guid.Empty.
            /// </summary>
            public Guid Id
            {
                get
                {
                    return DataSourceMessage.ID.GetValueOrDefault();
                }
            }

            [Export("subject")]
            public string Subject
            {
                get
                {
                    return DataSourceMessage.Subject;
                }
            }

            [Export("date")]
            private string Date
            {
                get
                {
                    return FormatManager.FormatDateTime(DataSourceMessage.SentOn);
                }
            }

            [Export("expiration")]
            private string Expiration
            {
                get
                {
                    return FormatManager.FormatDateTime(DataSourceMessage.ExpiresOn);
                }
            }

            /// <summary>
            /// Shows the attachment icon when the message carries connections or attachments, and
            /// no image otherwise.
            /// </summary>
            [Export("file")]
            private NSImage File
            {
                get
                {
                    if (this.DataSourceMessage.Connections.Count > 0 || this.DataSourceMessage.Attachments.Count > 0)
                    {
                        return Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardAttachmentSmall;
                    }

                    return null;
                }
            }

            [Export("from")]
            private string From
            {
                get
                {
                    return DataSourceMessage.FromName;
                }
            }


            /// <summary>
            /// Sort key for the attachment column; it is true only when the message has
            /// connections, so a message with only attachments sorts with those that have none.
            /// </summary>
            [Export("fileSort")]
            private bool PropertyName
            {
                get
                {
                    return this.DataSourceMessage.Connections.Count > 0;
                }
            }

            /// <summary>
            /// Read messages show the approved image and unread ones the mail image; sortSeen gives
            /// that column a sortable boolean.
            /// </summary>
            [Export("seen")]
            private NSImage Seen
            {
                get
                {
                    if (DataSourceMessage.IsRead)
                    {
                        return Resources.ApprovedTemplate;
                    }

                    return Resources.MailTemplate;
                }
            }

            [Export("sortSeen")]
            private bool SortSeen
            {
                get
                {
                    return DataSourceMessage.IsRead;
                }
            }
        }
        #endregion
    }
}
