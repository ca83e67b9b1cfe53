/*
 * Shows a received secure message in a modal GTK dialog and lets the user reply, close, postpone,
 * or save the entries and files it carries. The constructor fills the controls once. It sets the
 * header fields, builds an entries summary from the message's connections (or, when there are
 * none, from its RdmFile and ConnectionObjects attachments), and builds a separate summary of
 * plain file attachments. The handlers for the two main buttons are chosen at load time: normally
 * they reply and close. In onboarding mode with entry attachments they instead postpone and save
 * into the personal vault, and a hub data source saves connections directly. Save handlers narrow
 * message.Attachments to the relevant types before calling the shared save routine and restore the
 * full list in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Windows.Select;
using Newtonsoft.Json.Linq;

namespace Client.Windows
{
    public class SecureMessageWindow : BaseModalDialog
    {
        [UI] readonly Button butSecondary = null;
        [UI] readonly Button butPrimary = null;
        [UI] readonly Button butDelete = null;
        [UI] readonly Button butSaveAsEntries = null;
        [UI] readonly Button butSaveAsAttachments = null;

        [UI] readonly Label lblFrom = null;
        [UI] readonly Label lblNbEntries = null;
        [UI] readonly Label lblNbAttachments = null;
        [UI] readonly Label lblFirstAttachment = null;
        [UI] readonly Label lblFirstEntry = null;


        [UI] readonly Entry txtSubject = null;
        [UI] readonly CheckButton chkExpiresAfter = null;
        [UI] readonly Label lblExpirationDate = null;
        [UI] readonly TextView txtMessage = null;

        [UI] readonly Box _secureMessageConnectionsView = null;

        [UI] readonly Frame frmAttachments = null;
        [UI] readonly Frame frmEntries = null;

        /// <summary>
        /// Kept alongside the base Engine property. Attachment content fetches, permission checks
        /// and the attachments save use this field, while SaveHubConnections and the entries picker
        /// use the base property.
        /// </summary>
        private readonly ConnectionEngine engine;
        /// <summary>
        /// Hides Delete whenever set. It changes the main buttons' handlers and labels only when
        /// the message also has RdmFile or ConnectionObjects attachments.
        /// </summary>
        private readonly bool isOnBoarding;

        /// <summary>
        /// The save handlers temporarily replace its Attachments list, so any read of
        /// message.Attachments outside those try blocks sees the full list.
        /// </summary>
        private DataSourceMessage message;

        public SecureMessageWindow(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false) : base(engine)
        {
            this.message = message;
            this.engine = engine;
            this.isOnBoarding = isOnBoarding;

            // Runs once; LoadMessageInControls subscribes handlers with +=, so a second call would
            // attach every handler again.
            LoadMessageInControls();
        }

        /// <summary>
        /// Fills the entries label, count and tooltip, either from the message's connections or
        /// from its entry-type attachments, and wires Save as entries to the matching handler.
        /// Returns false, leaving the labels untouched, when nothing named is found.
        /// </summary>
        private bool LoadEntriesInControls()
        {
            var connections = new List<Connection>();
            var attachments = new List<string>();
            var sb = new StringBuilder();

            var count = 0;
            string name;
            
            if (!message.Connections.IsNullOrEmpty())
            {
                // Wired here because the handler depends on the branch: connections are saved
                // through SaveHubConnections, entry attachments through
                // SaveEntriesAndAttachmentsAs.
                butSaveAsEntries.Clicked += OnSaveAsConnections;
                
                var listOfConnections = message.Connections.Where(connection => !string.IsNullOrEmpty(connection.Name)).ToList();
                
                // Walking backwards reverses the order. Named connections A, B and C give tooltip
                // lines C, B, A, the label "C (...)" and a count of 3.
                for(var i = listOfConnections.Count - 1; i>= 0; i--)
                {
                    sb.AppendLine(listOfConnections[i].Name);
                    connections.Add(listOfConnections[i]);
                }

                var firstMessage = connections.FirstOrDefault();
                if (firstMessage == null)
                {
                    // Reached when every connection has an empty name.
                    return false;
                }

                // The header with the count is prepended only after the loop, once the count is
                // known.
                sb.Insert(0, UIResources.lblEntries.ToLower() + ": " + connections.Count + Environment.NewLine);
                
                name = connections.Count <= 1 ? firstMessage.Name ?? "" : firstMessage.Name + " (...)";
                count = connections.Count;
            }
            else
            {
                butSaveAsEntries.Clicked += OnSaveAsEntries;

                // The full attachment name goes into the list and label, while the tooltip shows
                // only its file name.
                foreach (var attachment in message.Attachments.Where(a => a.Type == SecureAttachmentType.RdmFile))
                {
                    if (!string.IsNullOrEmpty(attachment.Name))
                    {
                        sb.AppendLine(FileManager.GetFileName(attachment.Name));
                        attachments.Add(attachment.Name);
                    }
                }
                
                foreach (var attachment in message.Attachments.Where(a => a.Type == SecureAttachmentType.ConnectionObjects))
                {
                    if (!string.IsNullOrEmpty(attachment.Name))
                    {
                        sb.AppendLine(FileManager.GetFileName(attachment.Name));

                        // Content is fetched from the data source while the dialog loads, one
                        // request per named ConnectionObjects attachment.
                        var result = engine.DataSource.Message.GetAttachmentContent(message.ID.ToString(), attachment.Id.ToString());
                        var resultObject = JObject.Parse(result);
                        var objectsString = resultObject["ConnectionObjects"];

                        var connections2 = JArray.Parse(objectsString?.ToString() ?? string.Empty);
                        // The first array element is skipped; names come from the remaining
                        // elements' Data XML at //Connection/Name, and elements without Data or a
                        // name are ignored.
                        foreach (var connection in connections2.Skip(1))
                        {
                            var data = connection["Data"]?.ToString();
                            if (!string.IsNullOrEmpty(data))
                            {
                                var xmlDoc = new System.Xml.XmlDocument();
                                xmlDoc.LoadXml(data);
                                var xmlNode = xmlDoc.SelectSingleNode("//Connection/Name");
                                if (xmlNode != null)
                                {
                                    if (!string.IsNullOrEmpty(xmlNode.InnerText))
                                    {
                                        sb.AppendLine(xmlNode.InnerText);
                                        attachments.Add(xmlNode.InnerText);
                                    }
                                }
                            }
                        }

                        // Added after its connection names, so the attachment itself counts as an
                        // entry. An array holding a skipped element plus connections N1 and N2 in
                        // attachment x yields N1, N2, x, a count of 3 and the label "N1 (...)".
                        attachments.Add(attachment.Name);
                    }
                }
                
                var firstAttachment = attachments.FirstOrDefault();
                if (firstAttachment == null)
                {
                    return false;
                }

                sb.Insert(0, UIResources.lblEntries.ToLower() + ": " + attachments.Count + Environment.NewLine);
                name = attachments.Count <= 1 ? firstAttachment ?? "" : firstAttachment + " (...)";
                count = attachments.Count;
            }

            // A count of exactly 1 uses lblEntryCountLabel and any other count uses
            // lblEntriesCountLabel, lowercased after the number.
            lblNbEntries.Text = count + " " + ( count == 1? UIResources.lblEntryCountLabel : UIResources.lblEntriesCountLabel).ToLower(); ;
            lblFirstEntry.Text = name;
            lblNbEntries.TooltipText = sb.ToString();
            return true;
        }

        private void LoadMessageInControls()
        {
            // True when any attachment is RdmFile or ConnectionObjects. SetControlStates repeats
            // the same test.
            var existsAttachment = message.Attachments.Any(attachment => attachment.Type switch
            {
                SecureAttachmentType.RdmFile => true,
                SecureAttachmentType.ConnectionObjects => true,
                _ => false
            });
            lblFrom.Text = message.FromName;
            txtSubject.Text = message.Subject;
            txtMessage.Buffer.Text = message.Message;
            chkExpiresAfter.Active = message.ExpiresOn != null;
            // With no expiry, the check box is cleared and the date label is left empty.
            lblExpirationDate.Text = message.ExpiresOn?.ToString(FormatManager.GetDateTimeFormat(false)) ?? string.Empty;

            LoadEntriesInControls();
            LoadAttachmentsInControls();

            // Normal mode, or onboarding without entry attachments, gets Reply and Close.
            // SetControlStates uses the same condition to pick labels and visibility, so the two
            // must change together.
            if (!existsAttachment || !isOnBoarding)
            {
                butPrimary.Clicked += OnReply;
                butSecondary.Clicked += OnClose;
            }
            else
            {
                butPrimary.Clicked += OnLater;
                // A hub saves the message's connections directly; other data sources import the
                // entry attachments.
                if (DataSourceManager.IsHub)
                {
                    butSecondary.Clicked += OnSaveConnectionsToPersonalVault;
                }
                else
                {
                    butSecondary.Clicked += OnSaveToPersonalVault;
                }
            }

            SetControlStates();
        }

        /// <summary>
        /// Summarises only plain file attachments (type Attachment) into their own label, count and
        /// tooltip. Returns false with the labels untouched when none has a name.
        /// </summary>
        private bool LoadAttachmentsInControls()
        {
            if (message.Attachments.IsNullOrEmpty())
            {
                return false;
            }

            var attachments = new List<DataSourceMessageAttachment>();
            var sb = new StringBuilder();

            foreach (var attachment in message.Attachments.Where(a => a.Type == SecureAttachmentType.Attachment))
            {
                if (!string.IsNullOrEmpty(attachment.Name))
                {
                    sb.AppendLine(FileManager.GetFileName(attachment.Name));
                    attachments.Add(attachment);
                }
            }


            var firstAttachment = attachments.FirstOrDefault();
            if (firstAttachment == null)
            {
                return false;
            }

            sb.Insert(0, UIResources.lblAttachments.ToLower() + ": " + attachments.Count + Environment.NewLine);
            var name = attachments.Count <= 1 ? firstAttachment.Name ?? "" : firstAttachment.Name + " (...)";
            // Picks the singular resource for exactly one attachment and the plural for any other
            // count.
            var tooltipText = attachments.Count == 1 ? UIResources.gbAttachment.ToLower() : UIResources.lblAttachments.ToLower();
            lblFirstAttachment.Text = name;
            lblNbAttachments.Text = $"{attachments.Count} {tooltipText}";
            lblNbAttachments.TooltipText = sb.ToString();
            return true;
        }

        /// <summary>
        /// Sets frame and button visibility and, in onboarding mode with entry attachments,
        /// relabels the main buttons to match the handlers chosen in LoadMessageInControls.
        /// </summary>
        private void SetControlStates()
        {
            var existsAttachment = message.Attachments.Any(attachment => attachment.Type switch
            {
                SecureAttachmentType.RdmFile => true,
                SecureAttachmentType.ConnectionObjects => true,
                _ => false
            });

            // The attachments frame appears only when at least one plain file attachment exists,
            // even if all of them are unnamed.
            frmAttachments.Visible = message.Attachments.Count(attachment => attachment.Type == SecureAttachmentType.Attachment) > 0;
            // The entries frame appears when the message has any connection or any RdmFile or
            // ConnectionObjects attachment. For example, 0 connections and 1 RdmFile file gives 1,
            // so it is shown.
            frmEntries.Visible = message.Connections.Count + message.Attachments.Count(attachment => attachment.Type switch
            {
                SecureAttachmentType.RdmFile => true,
                SecureAttachmentType.ConnectionObjects => true,
                _ => false
            }) > 0;

            butDelete.Visible = !this.isOnBoarding && engine.DataSource.Message.CanDeleteMessage;

            if (!existsAttachment || !isOnBoarding)
            {
                // Here the primary button is Reply, so it is hidden when sending is not permitted.
                // In the other mode it stays visible as Later.
                butPrimary.Visible = engine.DataSource.Message.CanSendMessage;
            }
            else
            {
                butPrimary.Label = UIResources.butLater;
                butSecondary.Label = UIResources.butSaveToPersonalVault;
            }
        }
        /// <summary>
        /// Opens a send window prefilled as a reply. On OK, it sends, confirms, and closes this
        /// dialog with Ok; any other response leaves this dialog open.
        /// </summary>
        private void OnReply(object sender, EventArgs args)
        {
            using var frmMessage = new DaldevelSend.SendSecureMessageWindow(null);
            frmMessage.LoadMessageDetailsToReply(message);

            if (frmMessage.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // One send per recipient, reusing the same Message object and overwriting its ToUserId
            // each time.
            foreach (var recipient in frmMessage.Recipients)
            {
                frmMessage.Message.ToUserId = recipient.ToGuid();
                DataSourceMessageManager.SendMessage(frmMessage.Message, false);
            }

            UIManager.ShowValidationMessage(MsgResources.MessageSent);

            Hide();
            Respond(ResponseType.Ok);
        }

        void OnClose(object sender, EventArgs args)
        {
            // Cancel marks an ordinary close, distinct from None used by Later.
            Respond(ResponseType.Cancel);
            Hide();
        }

        void OnLater(object sender, EventArgs args)
        {
            // None lets the code running this dialog tell a postponement from a close or a save.
            Respond(ResponseType.None);
            Hide();
        }

        /// <summary>
        /// Hub onboarding path: returns silently when no personal vault engine exists. Otherwise it
        /// lets the user pick a group among the vault's connections and saves the message's
        /// connections there.
        /// </summary>
        void OnSaveConnectionsToPersonalVault(object sender, EventArgs args)
        {
            var personalVaultEngine = PrivateConnectionManager.Engine;

            if (personalVaultEngine is null)
            {
                return;
            }
            
            using var frmSelectGroupWindow = new SelectGroupWindow(false, false, false, true)
            {
                Title = UIResources.lblPrivateConnections,
            };
            frmSelectGroupWindow.LoadConnectionList(string.Empty, personalVaultEngine.Connections, true, false, true);

            if (frmSelectGroupWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // A null group (no selection) becomes an empty string before saving.
            var selectedGroup = StringUtils.NullToEmpty(frmSelectGroupWindow.CurrentGroup);
            
            SaveHubConnections(selectedGroup, personalVaultEngine);
        }

        /// <summary>
        /// Saves the message's connections into the given engine's repository under selectedGroup,
        /// then reports the outcome and refreshes the main view. The dialog stays open.
        /// </summary>
        private void SaveHubConnections(string selectedGroup, ConnectionEngine engine)
        {
            bool savingSuccess;
            try
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);
                // The save runs through the base Engine's data source. The target repository and
                // engine come from the parameter, which shadows the engine field inside this
                // method.
                savingSuccess = this.Engine.DataSource.SaveConnectionsFromMessage(message.Connections.ToArray(), engine.RepositoryID.ToGuid(), message, selectedGroup, engine);
            }
            finally
            {
                // Runs even when the save throws, so the wait indicator never stays up. The
                // exception still propagates and skips the message below.
                UIManager.HideWaitProgress();
            }

            UIManager.ShowMessage(savingSuccess ? MsgResources.EntryHasBeenAdded : MsgResources.AnErrorOccured);
            UIManager.RefreshView();
        }

        void OnSaveToPersonalVault(object sender, EventArgs args)
        {
            var personalVaultEngine = PrivateConnectionManager.Engine;

            if (personalVaultEngine is null)
            {
                return;
            }
            // Passed by ref, so the call may replace the engine instance used for the save below.
            ConnectionManager.LoadConnections(ref personalVaultEngine);

            var attachments = message.Attachments;
            // Narrowed so the save sees only entry attachments and not plain files.
            message.Attachments = message.Attachments.Where(a => a.Type == SecureAttachmentType.RdmFile || a.Type == SecureAttachmentType.ConnectionObjects).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(message, personalVaultEngine, true, true);
            }
            finally
            {
                // Restoring the full list keeps later handlers and SetControlStates working from every
                // attachment. It runs in finally, so the full list is restored even when the save
                // throws.
                message.Attachments = attachments;
            }

            // Close reports a completed vault save, then the dialog hides.
            Respond(ResponseType.Close);
            Hide();
        }

        /// <summary>
        /// Saves only the plain file attachments through this dialog's engine, with the attachment
        /// list swapped and restored as in the other save handlers.
        /// </summary>
        void OnSaveAsAttachments(object sender, EventArgs args)
        {
            var attachments = message.Attachments;

            message.Attachments = message.Attachments.Where(a => a.Type == SecureAttachmentType.Attachment).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(message, engine, saveAttachments: true);
            }
            finally
            {
                message.Attachments = attachments;
            }
        }

        /// <summary>
        /// Connections path for Save as entries: the user picks a target engine and group, starting
        /// from this dialog's engine, and the connections are saved there.
        /// </summary>
        void OnSaveAsConnections(object sender, EventArgs e)
        {
            using var frmSelectGroupWindow = new SelectGroupWindow(true, true,false, true)
            {
                Title = UIResources.lblEntries,
                Engine = Engine,
            };

            if (frmSelectGroupWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }
            
            var selectedEngine = frmSelectGroupWindow.SelectedEngine;
            var selectedGroup = StringUtils.NullToEmpty(frmSelectGroupWindow.CurrentGroup);
            
            SaveHubConnections(selectedGroup, selectedEngine);
        }

        void OnSaveAsEntries(object sender, EventArgs args)
        {
            // Attachments path for Save as entries: the picker also reports whether the personal
            // vault was chosen, and that flag is passed on to the save.
            using var frmSelectGroupWindow = new SelectGroupWindow(true, false, false, true)
            {
                Title = UIResources.lblPrivateConnections,
            };

            if (frmSelectGroupWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var isPrivateVaultSelected = frmSelectGroupWindow.IsPrivateVaultSelected;
            var selectedEngine = frmSelectGroupWindow.SelectedEngine;
            var selectedGroup = StringUtils.NullToEmpty(frmSelectGroupWindow.CurrentGroup);

            var attachments = message.Attachments;
            // Narrowed to entry attachments for the save and restored in finally, so later
            // handlers and SetControlStates still see every attachment.
            message.Attachments = message.Attachments.Where(a => a.Type == SecureAttachmentType.RdmFile || a.Type == SecureAttachmentType.ConnectionObjects).ToList();

            try
            {
                DataSourceMessageManager.SaveEntriesAndAttachmentsAs(message, selectedEngine, isPrivateVaultSelected, selectedGroup: selectedGroup);
            }
            finally
            {
                message.Attachments = attachments;
            }
        }
    }
}
