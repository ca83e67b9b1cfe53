/*
 * Composes an outgoing secure message in a modal dialog from several inputs: recipients picked in
 * a role browser, a subject, a maskable body, and optional expiry and priority. Credential and
 * file attachments accumulate in a list, while private-vault entries are held by an embedded
 * connections view. After each change, SetControlStates re-enables controls and rebuilds the
 * attachment tooltip from both sources. On Send, ValidateMessage runs first, then SetMessage
 * copies every field into the shared message object. The dialog then responds Ok and hides, so the
 * caller can read Message and Recipients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Client;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Windows.DaldevelSend
{
	public class SendSecureMessageWindow : BaseModalDialog
	{
		[UI]
		readonly LinkButton butAddRecipients;
		[UI] 
		readonly CheckButton chkExpiresAfter;
		[UI] 
		readonly CheckButton chkHighPriority;
		[UI]
		readonly Entry txtSubject;
		[UI]
		readonly Button butAddAttachment;
		[UI]
		readonly Image pbAttachmentInfo;
		[UI]
		readonly Menu menuAddAttachment;
		[UI]
		readonly MenuItem mnuPrivateEntries;
		[UI]
		readonly Box _SecureMessageConnectionsView;
		readonly PasswordTextView txtMessage;
		readonly DateTimeSelector dtsExpiresAfter;
		/// <summary>
		/// Recipient user IDs as strings. The list is replaced wholesale when the role browser
		/// returns Ok, and it is seeded with the original sender's ID when replying.
		/// </summary>
		readonly List<string> recipients = new List<string>();
		/// <summary>
		/// A single message instance that is handed to the connections view by LoadConnections and
		/// filled by SetMessage just before the dialog responds Ok.
		/// </summary>
		readonly DataSourceMessage message = new DataSourceMessage();
		readonly string password;
		/// <summary>
		/// Credential and file attachments added by the user. SetMessage assigns this same list
		/// object to the message.
		/// </summary>
		readonly List<DataSourceMessageAttachment> attachments = new List<DataSourceMessageAttachment>();
		private readonly SecureMessageConnectionsView secureMessageConnectionsView;

		public SendSecureMessageWindow(string password = null) : base()
		{
			WidgetUtils.Translate(menuAddAttachment);

			txtMessage = new PasswordTextView(Builder.GetRawOwnedObject("txtMessage"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealMessage")));
			// The expiry picker defaults to seven days from now, but it only applies when
			// chkExpiresAfter is checked.
			dtsExpiresAfter = new DateTimeSelector(Builder.GetRawOwnedObject("dtsExpiresAfter")) { Date = DateTime.Now.AddDays(7) };
			secureMessageConnectionsView = new SecureMessageConnectionsView();

			this.password = password;
			// The body is prefilled with the constructor's password. When none is given, the body
			// is revealed instead of masked.
			txtMessage.Password = password;
			if (String.IsNullOrEmpty(password))
			{
				txtMessage.ForceReveal();
			}

			// Swaps the placeholder box from the UI definition for the live connections view. Each
			// change it reports refreshes the tooltip and shrinks the window to fit.
			WidgetUtils.ReplaceBy(_SecureMessageConnectionsView, secureMessageConnectionsView);
			secureMessageConnectionsView.AfterChanged = () =>
			{
				SetControlStates();
				WidgetUtils.ResizeToSmallest(this);
			};

			SetControlStates();
		}

		public DataSourceMessage Message => message;

		public string[] Recipients => recipients.ToArray();

		public string UserVaultId { get; private set; }

		public void LoadConnections(Connection[] connections)
		{
			// The view receives the same message instance that SetMessage later fills.
			secureMessageConnectionsView.LoadConnections(connections, message, Engine);
		}

		private void SetMessage()
		{
			
			message.Subject = txtSubject.Text;
			message.SentOn = DateTime.Now;
			message.Message = txtMessage.Password;
			// Expiry is null unless the checkbox is active, whatever date the picker holds.
			message.ExpiresOn = chkExpiresAfter.Active ? dtsExpiresAfter.Date : (DateTime?)null;
			// ToList snapshots the view's connections into a new list at send time.
			message.Connections = secureMessageConnectionsView.Connections.ToList();
			message.Attachments = attachments;
			message.Priority = chkHighPriority.Active ? SecureMessagePriority.High : SecureMessagePriority.Normal;
		}

		public void LoadMessageDetailsToReply(DataSourceMessage currentMessage)
		{
			// A reply targets only the original sender: recipients holds their ID, the label shows
			// their name, and the subject gets the reply prefix.
			recipients.Add(currentMessage.FromUserId.ToString());
            txtSubject.Text = UIResources.lblReplyToEmail + " " + currentMessage.Subject;
			butAddRecipients.Label = currentMessage.FromName;
			
			SetControlStates();
		}
	
		private void SetControlStates()
		{
			mnuPrivateEntries.Sensitive = PrivateConnectionManager.IsSupported();
			butAddAttachment.Visible = ConnectionManager.DataSource.Message.IsSupportedAttachments;

			dtsExpiresAfter.Sensitive = chkExpiresAfter.Active;

			// The label is reset only when there are no recipients. Otherwise it keeps the names
			// set by OnAddRecipients or LoadMessageDetailsToReply.
			if (recipients.Count == 0)
			{
				butAddRecipients.Label = UIResources.lblAddRecipients;
			}

			// Example: with two files and one connection, the tooltip shows the count label
			// followed by ": 3", then three name lines with the files first.
			pbAttachmentInfo.Visible = attachments.Count > 0 || secureMessageConnectionsView.Connections.Count > 0;
			var tooltip = new StringBuilder();
			foreach (var attachment in attachments)
			{
				tooltip.AppendLine(FileManager.GetFileName(attachment.Name));
			}
			foreach (var connection in secureMessageConnectionsView.Connections)
			{
				tooltip.AppendLine(connection.Name);
			}
			var count = attachments.Count + secureMessageConnectionsView.Connections.Count;
			pbAttachmentInfo.TooltipText = $"{UIResources.gbAttachmentCountLabel}: {count}\n{tooltip}";
		}

		bool ValidateMessage()
		{
			// Validation stops at the first failure. The missing-recipient error is anchored to
			// txtSubject.
			if (recipients.Count < 1)
			{
                UIManager.ShowValidationErrorMessage(MsgResources.AtLeastOneRecipientMustBeSelected, txtSubject);
				return false;
			}

			if (string.IsNullOrWhiteSpace(txtSubject.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ASubjectIsRequired, txtSubject);
				return false;
			}

			// When private vaults are unsupported, any attachment of the private connection type
			// blocks sending, and its name appears in the error.
			if (!PrivateConnectionManager.IsSupported())
			{
				var privateConnection = attachments.Find(p => p.Type == SecureAttachmentType.PrivateConnectionAttachment);
				if (privateConnection != null)
				{
					UIManager.ShowErrorMessage(string.Format(MsgResources.YouAreNotAllowedToSendThisPrivateConnection, privateConnection.Name));
					return false;
				}
			}

			return true;
		}
		
		void OnAddAttachment(object sender, EventArgs args)
		{
			menuAddAttachment.Popup();
		}
		
		void OnAddRecipients(object sender, EventArgs args)
		{
			var isHub = DataSourceManager.IsHub;

			// The browser is preloaded with the current recipients so the selection can be edited.
			// On Ok, the list and label are rebuilt from the selection, with each name followed by
			// "; ". Cancelling keeps the previous recipients.
			using (var win = new SecurityRoleBrowserWindow(EngineCurrencyManager.CurrentUIEngine, null, null))
			{
				win.LoadUserRolesToSelection(recipients.ToArray());
				win.Header = UIResources.gbChooseRecipients;
				win.HideUserGroups = true;
				if (isHub)
				{
					win.IsHubSendSecureMessage = true;
				}

				if (win.Run() == (int)ResponseType.Ok)
				{
					recipients.Clear();
					butAddRecipients.Label = string.Empty;
					foreach (var item in win.Selection)
					{
						recipients.Add(item.ID.ToString());
						butAddRecipients.Label += item.Name + "; ";
					}
				}

				SetControlStates();
			}
		}
		
		void OnExpiresAfterChecked(object sender, EventArgs args)
		{
			dtsExpiresAfter.Sensitive = chkExpiresAfter.Active;
		}
		
		void OnSend(object sender, EventArgs args)
		{
			// Order matters. Validation must pass before SetMessage fills the shared message, and
			// Respond(Ok) is what tells the caller that Message and Recipients are ready.
			if (!ValidateMessage()) return;

			SetMessage();
			
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
		
		void OnAddCredentials(object sender, EventArgs args)
		{
			using (var win = new SecureMessagePasswordAttachmentWindow())
			{
				// A cancelled credential dialog adds nothing. Otherwise the attachment gets a
				// fresh Guid and takes the dialog's title as its name.
				if (win.Run() != (int)ResponseType.Ok) return;

				var attachment = new DataSourceMessageAttachment
				{
					Type = SecureAttachmentType.UsernamePasswordAttachment,
					Id = Guid.NewGuid(),
					Name = win.Title,
					Username = win.Username,
					Password = win.Password
				};
				attachments.Add(attachment);
				SetControlStates();
			}
		}
		
		void OnAddPrivateEntries(object sender, EventArgs args)
		{
			// Only entries that are not groups and whose credentials are not key vault data are
			// offered. A null selection means nothing was chosen.
			var connection = UIManager.ShowSelectEntry(EngineCurrencyManager.PrivateVaultEngine.Connections.Where(connection=> connection.ConnectionType != ConnectionType.Group && connection.Credentials.CredentialType != CredentialResolverConnectionType.KeyVaultData).ToArray());
			
			if (connection == null) return;

			secureMessageConnectionsView.AddConnection(connection);
			
			SetControlStates();
		}

		void OnAddFile(object sender, EventArgs args)
		{
			UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, files =>
			{
				// Only the first selected file is used. An empty selection or an empty path exits
				// without a message.
				if (files.Length == 0) return;

				var file = files[0];

				if (string.IsNullOrEmpty(file)) return;

				var bytes = File.ReadAllBytes(file);

				// The whole file is read before the size check, so an oversize file is loaded and
				// then discarded with the 25 MB error.
				if (FileManager.GetFileSizeInMB(bytes.Length) > 25)
				{
					UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, "25 MB"));
					return;
				}

				// Stores the raw bytes, the bare file name and the byte count as a string, for
				// example "1048576" for a 1 MiB file.
				var messageAttachment = new DataSourceMessageAttachment
				{
					Data = bytes,
					Type = SecureAttachmentType.FileAttachment,
					Name = FileManager.GetFileName(file),
					Id = Guid.NewGuid(),
					Size = bytes.Length.ToString()
				};

				attachments.Add(messageAttachment);

				SetControlStates();

			}, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
		}
	}
}
