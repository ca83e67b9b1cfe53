/*
 * Shows one received secure message in a modal dialog: sender, subject, body, expiry, file
 * attachments, shared entries and any temporary-access request, and offers reply, save and
 * approve/deny actions. The constructor fills each panel through a Load…InControls method that
 * returns whether that panel has anything to show, then SetControlStates sets button visibility
 * from the message contents and the onboarding flag. The temporary-access loader stores the
 * request and its engine in fields that SetControlStates, OnApprove and OnDeny read later. The
 * save handlers narrow the message's Attachments list to the relevant types, pass the message on,
 * and restore the full list in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Models.SecureMessage.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Client.Windows.DaldevelSend;
using Client.Windows.Select;

namespace Client.Windows
{
    public class SecureMessageWindow : BaseModalDialog
    {
        #region UI

        /// <summary>
        /// None of the [UI] fields are assigned in this class's code, yet the constructor body uses
        /// them at once, so they must already be set before it runs.
        /// </summary>
        [UI] private readonly Button butSaveToUserVault;
        [UI] private readonly Button butSaveConnectionsToUserVault;
        [UI] private readonly Button butReply;
        [UI] private readonly Button butLater;
        [UI] private readonly Button butClose;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butSaveAsEntries;
        [UI] private readonly Button butSaveAsAttachments;
        [UI] private readonly Label lblFrom;
        [UI] private readonly Label lblNbEntries;
        [UI] private readonly Label lblNbAttachments;
        [UI] private readonly Label lblFirstAttachment;
        [UI] private readonly Label lblFirstEntry;
        [UI] private readonly Entry txtSubject;
        [UI] private readonly CheckButton chkExpiresAfter;
        [UI] private readonly Label lblExpirationDate;
        [UI] private readonly TextView txtMessage;
        [UI] private readonly Box _secureMessageConnectionsView;
        [UI] private readonly Frame frmAttachments;
        [UI] private readonly Frame frmEntries;
        [UI] private readonly Grid boxTemporaryAccessInfo;
        [UI] private readonly Label lblEntryValue;
        [UI] private readonly Label lblPermissionValue;
        [UI] private readonly Label lblStatusValue;
        [UI] private readonly Label lblRequestedDurationValue;
        [UI] private readonly ButtonBox boxTemporaryAccessActions;
        [UI] private readonly Button butApprove;
        [UI] private readonly Button butDeny;

        #endregion

        #region Fields

        /// <summary>
        /// When true and the message carries content, the Later button replaces Delete, Reply and
        /// Close, and the save-to-vault buttons can appear.
        /// </summary>
        private readonly bool isOnBoarding;
        private readonly DataSourceMessage message;
        /// <summary>
        /// Set only by LoadTemporaryAccessInControls; it stays null when the message has no
        /// resolvable temporary-access request, and OnApprove and OnDeny then do nothing.
        /// </summary>
        private AccessRequestEntity accessRequest;
        /// <summary>
        /// Engine returned by TemporaryAccessManager.Engine for the request; approve and deny run
        /// against it rather than against this.Engine.
        /// </summary>
        private ConnectionEngine accessRequestEngine;
        /// <summary>
        /// Holds the result of the last approve or deny call, so a failed call leaves the buttons
        /// enabled for another try.
        /// </summary>
        private bool accessRequestHandled;

        #endregion

        #region Constructors

        public SecureMessageWindow(ConnectionEngine engine, DataSourceMessage message, bool isOnBoarding = false) : base(engine)
        {
            this.message = message;
            this.isOnBoarding = isOnBoarding;

            this.lblFrom.Text = this.message.FromName;
            this.txtSubject.Text = this.message.Subject;
            this.txtMessage.Buffer.Text = this.message.Message;

            // All loaders run before SetControlStates because it reads accessRequest, which only
            // LoadTemporaryAccessInControls sets.
            var isExpirationVisible = LoadExpirationInControls();
            var isAttachmentsVisible = LoadAttachmentsInControls();
            var isConnectionVisible = LoadEntriesInControls();
            var (isTemporaryAccessVisible, isTemporaryAccessActionsVisible) = LoadTemporaryAccessInControls();

            this.lblExpirationDate.Visible = this.chkExpiresAfter.Visible = isExpirationVisible;
            this.frmAttachments.Visible = isAttachmentsVisible;
            this.frmEntries.Visible = isConnectionVisible;
            this.boxTemporaryAccessInfo.Visible = isTemporaryAccessVisible;
            this.boxTemporaryAccessActions.Visible = isTemporaryAccessActionsVisible;

            SetControlStates();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills the entries summary and returns false when nothing with a name is found, so the
        /// entries frame is hidden. Shared connections take priority; message attachments are read
        /// only when the Connections list is null or empty.
        /// </summary>
        private bool LoadEntriesInControls()
        {
            var connections = new List<Connection>();
            var entries = new List<string>();
            var entriesToolTip = new StringBuilder();
            int connectionsCount;
            string firstConnection;

            if (!this.message.Connections.IsNullOrEmpty())
            {
                var messageConnections = this.message.Connections
                    .Where(connection => !string.IsNullOrEmpty(connection.Name))
                    .ToList();
                
                // Walks backwards, so both the tooltip and the list come out in reverse order. For
                // connections named A then B, the tooltip lists B then A, and the label shows "B
                // (...)" with a count of 2.
                for (var i = messageConnections.Count - 1; i >= 0; i--)
                {
                    entriesToolTip.AppendLine(messageConnections[i].Name);
                    connections.Add(messageConnections[i]);
                }
                
                
                // The Where clause above already dropped unnamed connections, so this is null only
                // when every connection lacked a name.
                var element = connections.FirstOrDefault();
                if (element == null)
                {
                    return false;
                }

                entriesToolTip.Insert(0, UIResources.lblEntries.ToLower() + ": " + connections.Count + Environment.NewLine);
                firstConnection = connections.Count > 1 ? element.Name + " (...)" : element.Name ?? "";
                connectionsCount = connections.Count;
            }
            else
            {
                // Multi-entry attachments count as one entry each. The tooltip shows the name
                // through FileManager.GetFileName, while the list keeps the full attachment name.
                foreach (var attachment in this.message.Attachments.Where(a => a.Type == SecureAttachmentType.MultiEntryConnection))
                {
                    if (!string.IsNullOrEmpty(attachment.Name))
                    {
                        entriesToolTip.AppendLine(FileManager.GetFileName(attachment.Name));
                        entries.Add(attachment.Name);
                    }
                }

                foreach (var attachment in this.message.Attachments.Where(a => a.Type == SecureAttachmentType.StandardEntry))
                {
                    if (!string.IsNullOrEmpty(attachment.Name))
                    {
                        entriesToolTip.AppendLine(FileManager.GetFileName(attachment.Name));

                        // Each standard entry attachment costs one content fetch from the data
                        // source while the window is being built.
                        var messageListAttachmentsResult = this.Engine.DataSource.Message.GetAttachmentContent(
                            this.message.ID.ToString(), attachment.Id.ToString());

                        foreach (var item in
                                 JArray.Parse(JObject.Parse(messageListAttachmentsResult)["ConnectionObjects"]?.ToString() ?? string.Empty).Skip(1))
                        {
                            var data = item["Data"]?.ToString();
                            if (!string.IsNullOrEmpty(data))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(data);

                                var nameNode = doc.SelectSingleNode("//Connection/Name");
                                if (nameNode != null && !string.IsNullOrEmpty(nameNode.InnerText))
                                {
                                    entriesToolTip.AppendLine(nameNode.InnerText);
                                    entries.Add(nameNode.InnerText);
                                }
                            }
                        }

                        // The attachment's own name is added after its inner connection names. An
                        // attachment holding two named connections therefore counts as three
                        // entries, although the tooltip line for the attachment itself comes
                        // first.
                        entries.Add(attachment.Name);
                    }
                }

                var element = entries.FirstOrDefault();
                if (element == null)
                {
                    return false;
                }

                entriesToolTip.Insert(0, UIResources.lblEntries.ToLower() + ": " + entries.Count + Environment.NewLine);
                firstConnection = entries.Count > 1 ? element + " (...)" : element ?? "";
                connectionsCount = entries.Count;
            }

            // Singular label only for exactly one entry; zero cannot reach here because both
            // branches return false on an empty list.
            this.lblNbEntries.Text = $"{connectionsCount} {(connectionsCount == 1 ? UIResources.lblEntry : UIResources.lblEntries).ToLower()}";
            this.lblFirstEntry.Text = firstConnection;
            this.lblNbEntries.TooltipText = entriesToolTip.ToString();

            return true;
        }

        /// <summary>
        /// Returns false when the message has no expiry, which hides both the check box and the
        /// date label. Otherwise it ticks the box and formats the date in long form with seconds.
        /// </summary>
        private bool LoadExpirationInControls()
        {
            if (!this.message.ExpiresOn.HasValue)
            {
                return false;
            }

            this.chkExpiresAfter.Active = true;
            this.lblExpirationDate.Text =
                this.message.ExpiresOn.Value.ToString(FormatManager.GetDateTimeFormat(longFormat: true,
                    showSeconds: true));

            return true;
        }

        /// <summary>
        /// Counts only attachments of type Attachment that have a name. Entry-type attachments are
        /// summarised by LoadEntriesInControls instead.
        /// </summary>
        private bool LoadAttachmentsInControls()
        {
            if (this.message.Attachments.IsNullOrEmpty())
            {
                return false;
            }

            var attachments = new List<DataSourceMessageAttachment>();
            var attachmentsTooltip = new StringBuilder();
            foreach (var attachment in this.message.Attachments.Where(a => a.Type == SecureAttachmentType.Attachment))
            {
                if (!string.IsNullOrEmpty(attachment.Name))
                {
                    attachmentsTooltip.AppendLine(FileManager.GetFileName(attachment.Name));
                    attachments.Add(attachment);
                }
            }

            var element = attachments.FirstOrDefault();
            if (element == null)
            {
                return false;
            }

            attachmentsTooltip.Insert(0, UIResources.lblAttachments.ToLower() + ": " + attachments.Count + Environment.NewLine);
            var firstAttachment = attachments.Count > 1 ? element.Name + " (...)" : element.Name ?? "";
            // The singular text comes from the gbAttachment resource and the plural from
            // lblAttachments.
            var attachmentText = attachments.Count == 1
                ? UIResources.gbAttachment.ToLower()
                : UIResources.lblAttachments.ToLower();
            
            this.lblFirstAttachment.Text = firstAttachment;
            this.lblNbAttachments.Text = $"{attachments.Count} {attachmentText}";
            this.lblNbAttachments.TooltipText = attachmentsTooltip.ToString();

            return true;
        }

        /// <summary>
        /// Returns two flags: whether to show the request details, and whether to show the
        /// approve/deny box. Each early return leaves the request fields unset and hides both.
        /// </summary>
        private (bool isTemporaryAccessVisible, bool isTemporaryAccessActionsVisible) LoadTemporaryAccessInControls()
        {
            // Only the first temporary-access attachment is used; any later ones are ignored.
            var messageAttachment =
                this.message.Attachments.FirstOrDefault(a => a.Type == SecureAttachmentType.TemporaryAccess);
            if (messageAttachment == null)
            {
                return (false, false);
            }

            var message = this.Engine.DataSource.Message.GetAttachmentContent(this.message.ID.ToString(),
                messageAttachment.Id.ToString());

            if (string.IsNullOrEmpty(message))
            {
                return (false, false);
            }

            var temporaryAccessContent = JsonConvert.DeserializeObject<TemporaryAccessAttachmentContent>(message);
            if (temporaryAccessContent == null)
            {
                return (false, false);
            }

            // The attachment only carries the request id; the displayed details come from the
            // request looked up through TemporaryAccessManager.
            this.accessRequest =
                TemporaryAccessManager.GetAccessRequest(this.Engine, temporaryAccessContent.AccessRequestId.ToGuid());
            if (this.accessRequest == null)
            {
                return (false, false);
            }

            this.lblEntryValue.Text = this.accessRequest.ConnectionName;
            this.lblPermissionValue.Text = this.accessRequest.RequestedPermissionDisplayName;
            this.lblStatusValue.Text = this.accessRequest.StatusText;
            this.lblRequestedDurationValue.Text = this.accessRequest.RequestedDurationDisplay;
            this.accessRequestEngine = TemporaryAccessManager.Engine(this.accessRequest, this.Engine);
            // The buttons are shown when the current user may approve on the request's engine, but
            // SetControlStates decides separately whether they are enabled.
            var showTemporaryAccessActions = TemporaryAccessManager.CanApproveRequest(this.accessRequestEngine, this.accessRequest);
            this.butApprove.Visible = this.butDeny.Visible = showTemporaryAccessActions;
            
            return (true, showTemporaryAccessActions);
        }
        

        /// <summary>
        /// Sets visibility and enabled state from the message contents and the field flags. It runs
        /// after loading and again after each approve or deny.
        /// </summary>
        private void SetControlStates()
        {
            // The save buttons check PrivateConnectionManager.Engine, while OnSaveToPersonalVault
            // uses this.Engine.UserEngine; both must be available for that save to run.
            var connectionEngine = PrivateConnectionManager.Engine;
            var hasAttachments = this.message.Attachments.Any(attachment =>
                attachment.Type == SecureAttachmentType.StandardEntry ||
                attachment.Type == SecureAttachmentType.MultiEntryConnection);
            var hasFiles = this.message.Attachments.Any(attachment =>
                attachment.Type == SecureAttachmentType.Attachment);
            // Entries here means shared connections, unlike the entry-type attachments counted in
            // hasAttachments.
            var hasEntries = this.message.Connections.Count > 0;

            this.butSaveToUserVault.Visible = connectionEngine != null && this.isOnBoarding && hasAttachments;
            this.butSaveConnectionsToUserVault.Visible = connectionEngine != null && this.isOnBoarding && hasEntries;
            // In onboarding with any content, only Later is shown among these buttons. Otherwise
            // Delete, Reply and Close are shown; the two conditions are exact opposites.
            this.butLater.Visible = (hasAttachments || hasFiles || hasEntries) && this.isOnBoarding;

            this.butDelete.Visible = this.butReply.Visible = this.butClose.Visible =
                (!hasAttachments && !hasFiles && !hasEntries) || !this.isOnBoarding;

            // Enabled only while the request is still pending and no approve or deny call has
            // succeeded in this window.
            var btnsState = (this.accessRequest?.IsPending() ?? false) && !this.accessRequestHandled;
            this.butApprove.Sensitive = this.butDeny.Sensitive = btnsState;
        }

        /// <summary>
        /// Opens the send dialog pre-filled for a reply. If the user confirms, it sends one message
        /// per recipient, then closes this window with Ok.
        /// </summary>
        private void OnReply(object sender, EventArgs args)
        {
            using var w = new SendSecureMessageWindow(this.Engine);
            
            w.LoadMessageDetailsToReply(this.message);

            if (w.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // Both branches reuse the same w.Message object and only change ToUserId between
            // sends. They differ in how a recipient string becomes a Guid.
            if (Engine.DataSource.IsBrarovan)
            {
                // A recipient id that is not a valid GUID becomes Guid.Empty instead of failing the
                // send. A message holds one recipient, so one is sent per user.
                foreach (var userId in w.Recipients.Select(id => Guid.TryParse(id, out var userGuid) ? userGuid : Guid.Empty))
                {
                    w.Message.ToUserId = userId;
                    DataSourceMessageManager.SendMessage(this.Engine, w.Message);
                }
            }
            else
            {
                foreach (var recipient in w.Recipients)
                {
                    w.Message.ToUserId = recipient.ToGuid();

                    DataSourceMessageManager.SendMessage(this.Engine, w.Message);
                }
            }
            
            // The confirmation is shown once, after the last send returns, not once per recipient.
            UIManager.ShowValidationMessage(MsgResources.MessageSent);

            Hide();
            Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Asks for a group in the private connection engine and saves the message's shared
        /// connections there. Cancelling the group dialog saves nothing.
        /// </summary>
        private void OnSaveConnectionsToPersonalVault(object sender, EventArgs args)
        {
            var privateConnectionEngine = PrivateConnectionManager.Engine;
            if (privateConnectionEngine == null)
            {
                return;
            }
            using (var w = new SelectGroupWindow(privateConnectionEngine, false, false, false, true))
            {
                w.Title = UIResources.lblPrivateConnections;
                w.LoadConnectionList(string.Empty, privateConnectionEngine.Connections, true, false, true);
                if (w.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // The chosen group goes through NullToEmpty before it is passed on as the target
                // group.
                var currentGroup = w.CurrentGroup.NullToEmpty();

                // Save all connections to vault
                SaveHubConnections(privateConnectionEngine, currentGroup);
            }
        }

        /// <summary>
        /// Does nothing without a loaded request. Otherwise it stores whether approval succeeded
        /// and refreshes the button states, which disables both buttons on success.
        /// </summary>
        private void OnApprove(object sender, EventArgs args)
        {
            if (this.accessRequest == null)
            {
                return;
            }

            this.accessRequestHandled = TemporaryAccessManager.ApproveRequest(this.accessRequestEngine, this.accessRequest);
            SetControlStates();
        }

        /// <summary>
        /// Mirrors OnApprove: a successful deny also marks the request handled and disables both
        /// buttons.
        /// </summary>
        private void OnDeny(object sender, EventArgs args)
        {
            if (this.accessRequest == null)
            {
                return;
            }

            this.accessRequestHandled = TemporaryAccessManager.DenyRequest(this.accessRequestEngine, this.accessRequest);
            SetControlStates();
        }

        /// <summary>
        /// Saves all of message.Connections into the given engine's repository under selectedGroup.
        /// It is shared by the personal-vault and save-as-connections handlers.
        /// </summary>
        private void SaveHubConnections(ConnectionEngine engine, string selectedGroup)
        {
            bool? result;

            try
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);
                result = this.Engine.DataSource.SaveConnectionsFromMessage(engine, this.message.Connections.ToArray(),
                    engine.RepositoryID.ToGuid(), this.message, selectedGroup);
            }
            finally
            {
                // The wait indicator is hidden even when the save throws. In that case the
                // exception propagates and no result message or refresh happens.
                UIManager.HideWaitProgress();
            }

            // The result is nullable, so only an explicit true counts as success; both false and
            // null show the error message.
            var msg = result == true ? MsgResources.EntryHasBeenAdded : MsgResources.AnErrorOccured;
            UIManager.ShowMessage(msg);

            UIManager.RefreshView();
        }

        /// <summary>
        /// Saves the message's entry-type attachments into the user engine after loading its
        /// connections. It then closes the window with Close, whatever the save did.
        /// </summary>
        private void OnSaveToPersonalVault(object sender, EventArgs args)
        {
            var privateConnectionEngine = this.Engine.UserEngine;
            if (privateConnectionEngine == null)
            {
                return;
            }

            // Passed by ref, so the local engine variable may refer to a different object
            // afterwards, and that object is the one used for the save.
            ConnectionManager.LoadConnections(ref privateConnectionEngine);

            var messageAttachmentsSave = new List<DataSourceMessageAttachment>(this.message.Attachments);
            // Narrowed so SaveEntriesAndAttachmentsAs only sees standard and multi-entry
            // attachments. The finally block restores a copy of the full list even if the save
            // throws.
            this.message.Attachments = this.message.Attachments.Where(a => a.Type == SecureAttachmentType.StandardEntry || a.Type == SecureAttachmentType.MultiEntryConnection).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(privateConnectionEngine, this.message);
            }
            finally
            {
                // give back the original message attachments
                this.message.Attachments = messageAttachmentsSave;
            }
            
            Respond(ResponseType.Close);
            Hide();
        }

        /// <summary>
        /// Saves only the plain file attachments through this.Engine. It leaves the window open,
        /// unlike the personal-vault save.
        /// </summary>
        private void OnSaveAsAttachments(object sender, EventArgs args)
        {
            // We don't want to modify the original message, we want to temporarily remove some attachments
            var originalMessageAttachments = new List<DataSourceMessageAttachment>(this.message.Attachments);
            this.message.Attachments = this.message.Attachments
                .Where(a => a.Type == SecureAttachmentType.Attachment).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(this.Engine, this.message);
            }
            finally
            {
                this.message.Attachments = originalMessageAttachments;
            }
        }

        /// <summary>
        /// Lets the user pick any engine and group, then saves the message's shared connections
        /// there through SaveHubConnections.
        /// </summary>
        private void OnSaveAsConnections(object sender, EventArgs e)
        {
            using (var w = new SelectGroupWindow(this.Engine, true, true, false, true))
            {
                w.Title = UIResources.lblEntries;
                w.LoadEngine(this.Engine);

                if (w.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var connEngine = w.SelectedEngine;
                var currentGroup = w.CurrentGroup.NullToEmpty();

                SaveHubConnections(connEngine, currentGroup);
            }
        }

        /// <summary>
        /// Lets the user pick an engine and group, then saves only the entry-type attachments
        /// there. It uses the same narrow-and-restore pattern on Attachments as the other save
        /// handlers.
        /// </summary>
        private void OnSaveAsEntries(object sender, EventArgs args)
        {
            using (var w = new SelectGroupWindow(this.Engine, true, false, false, true))
            {
                w.Title = UIResources.lblPrivateConnections;

                if (w.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var connEngine = w.SelectedEngine;
                var currentGroup = w.CurrentGroup.NullToEmpty();

                var originalMessageAttachments = new List<DataSourceMessageAttachment>(this.message.Attachments);
                this.message.Attachments = this.message.Attachments
                    .Where(a => a.Type == SecureAttachmentType.StandardEntry || a.Type == SecureAttachmentType.MultiEntryConnection)
                    .ToList();

                try
                {
                    // This call passes false and the chosen group; the other calls to
                    // SaveEntriesAndAttachmentsAs in this class pass neither.
                    DataSourceMessageManager.SaveEntriesAndAttachmentsAs(connEngine, this.message, false, currentGroup);
                }
                finally
                {
                    this.message.Attachments = originalMessageAttachments;
                }
            }
        }

        #endregion
    }
}
