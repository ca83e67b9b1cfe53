/*
 * Connects the application's message list to the secure messages held by the parent
 * RDMSConnectionDataSource's client. Reads fetch the server messages and convert each into a
 * DataSourceMessage, resolving the sender's display name against the full user list. Sends go the
 * other way, building a SecureMessageSaveModel with file, password and connection attachments.
 * Each public operation except GetAttachmentContent first checks Parent.IsOffline and does
 * nothing, or returns an empty array, when offline. Read state is changed on the server first and
 * then mirrored on the DataSourceMessage object passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Models.SecureMessage;
using Daldevel.Server.Models.Shared.Models.SecureMessage.Attachment;
using Daldevel.Server.Models.Shared.Models.SecureMessage.Content;
using Daldevel.Utils;
using Microsoft.AspNetCore.StaticFiles;
using SecureAttachmentType = Daldevel.RemoteDesktopManager.SecureAttachmentType;
using SecureMessagePermission = Daldevel.RemoteDesktopManager.SecureMessagePermission;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class RDMSMessageSubDataSource : MessageSubDataSource
	{
	    public override bool CanDeleteAllMessages => true;
        public override bool CanDeleteMessage => true;

        public override bool CanMarkAsUnread => true;

        /// <summary>
        /// Sending connections is allowed only when the data source settings grant secure-message
        /// permission to all users.
        /// </summary>
        public override bool CanSendConnections => Context.DataSourceSettings.SecureMessagePermission == SecureMessagePermission.AllUser;


        public override bool CanSendMessage => true;

        public override bool IsSupported => true;

        public override bool IsSupportedAttachments => true;

        /// <summary>
        /// Resolves to null when Parent is some other type, so every client call below depends on
        /// the parent being an RDMSConnectionDataSource.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;


		/// <summary>
		/// Maps a server attachment summary to the list model, with Title becoming Name. Only the
		/// ID, type and title are copied.
		/// </summary>
		private static DataSourceMessageAttachment ConvertToDataSourceMessageAttachment(SecureAttachmentSummary brarovanAttachment)
		{
			return new DataSourceMessageAttachment()
			{
				Id = brarovanAttachment.Id,
				Type = brarovanAttachment.Type,
				Name = brarovanAttachment.Title,
			};
		}

		/// <summary>
		/// Looks up the sender in users by ID. When no user matches or the user has no security
		/// name, FromName falls back to the localized unknown label.
		/// </summary>
		private static DataSourceMessage ConvertToRDMMessage(SecureMessage message, UserEntity[] users)
		{
			UserEntity user = users.FirstOrDefault(m => m.ID == message.SenderUserId);
			// A message counts as read when it has any ReadDate. In that case IsReadLabel shows a
			// check mark; otherwise it is empty.
			return new DataSourceMessage()
			{
				ID = message.ID,
				Subject = message.Subject,
				Message = message.Message,
				ToUserId = message.RecipientUserId,
				FromUserId = message.SenderUserId,
				FromName = user?.UserSecurity?.Name ?? Daldevel.RemoteDesktopManager.Properties.UIResources.lblUnknown,
				SentOn = message.CreationDate,
				IsRead = message.ReadDate != null,
				IsReadLabel = message.ReadDate == null ? string.Empty : "✓",
				ExpiresOn = message.ExpiresOn,
				Attachments = message.Attachments.Select(ConvertToDataSourceMessageAttachment).ToList(),
				Priority = message.Priority
			};
		}

		/// <summary>
		/// Builds the server save model for one outgoing message to a single recipient,
		/// currentMessage.ToUserId, who is also stamped on every attachment built here.
		/// </summary>
		private SecureMessageSaveModel ConvertToSecureMessageSaveModel(DataSourceMessage currentMessage)
		{
			SecureMessageSaveModel secureMessage = new SecureMessageSaveModel();
			secureMessage.Subject = currentMessage.Subject;
			secureMessage.CreationDate = currentMessage.SentOn;
			secureMessage.ExpiresDate = currentMessage.ExpiresOn;
			secureMessage.Message = currentMessage.Message;
			secureMessage.Priority = currentMessage.Priority;

			// The sender stays Guid.Empty when the active ConnectionManager data source is not
			// RDMS, and the model's SenderUserId is then not assigned.
			Guid senderUserId = default(Guid);
			if (Managers.ConnectionManager.DataSource is RDMSConnectionDataSource dataSource)
			{
				senderUserId = dataSource.LoginInfo.User.ID; //Set the senderUser ID as the user ID
				secureMessage.SenderUserId = senderUserId; 
			}

			secureMessage.RecipientIds = new List<Guid>() {currentMessage.ToUserId};

			List<BaseSecureMessageAttachment> newSecureAttachments = new List<BaseSecureMessageAttachment>();

			if (currentMessage.Attachments.Count > 0)
			{
				// Only File and Password types are converted; attachments of any other type are
				// dropped from the outgoing message.
				foreach (var attachment in currentMessage.Attachments)
				{
					// File attachments send the bare file name, the raw data and a MIME type
					// guessed from the name's extension. For example, report.pdf maps to
					// application/pdf, and an unknown extension falls back to
					// application/octet-stream.
					if (attachment.Type == SecureAttachmentType.File)
					{
						FileSecureAttachment newAttachmentFile = new FileSecureAttachment()
						{
							Type = SecureAttachmentType.File,
							Id = attachment.Id,
							Title = FileManager.GetFileName(attachment.Name),
							RecipientUserId = currentMessage.ToUserId,
							SenderUserId = senderUserId,
							Content =
							{
								Name = FileManager.GetFileName(attachment.Name),
								Size = attachment.Size,
								Type = new FileExtensionContentTypeProvider().TryGetContentType(attachment.Name, out string contentType) ? contentType : "application/octet-stream",
								Data = attachment.Data,
							}
						};

						newSecureAttachments.Add(newAttachmentFile);
					}

					if (attachment.Type == SecureAttachmentType.Password)
					{
						// Password attachments carry the username and password with an empty
						// message, and keep the full attachment name as title.
						PasswordSecureAttachment newAttachmentPassword = new PasswordSecureAttachment()
						{
							Type = SecureAttachmentType.Password,
							Id = attachment.Id,
							Title = attachment.Name,
							RecipientUserId = currentMessage.ToUserId,
							SenderUserId = senderUserId,
							Content =
							{
								Username = attachment.Username,
								Password = attachment.Password,
								Message = string.Empty
							},
						};

						newSecureAttachments.Add(newAttachmentPassword);
					}
				}
			}

			if (currentMessage.Connections.Count > 0)
			{
				// Each attached connection becomes its own attachment holding one connection ID
				// and one converted connection object, built through the RDMS data source and its
				// security provider's data source.
				foreach (var connection in currentMessage.Connections)
				{
					ConnectionSecureAttachment newAttachmentConnection = new ConnectionSecureAttachment()
					{
						Type = SecureAttachmentType.Connection,
						SenderUserId = senderUserId,
						Id = connection.ID,
						RecipientUserId = currentMessage.ToUserId,
						Title = connection.Name,
						Content =
						{
							ConnectionIds = new string[]{connection.IDString },
							ConnectionObjects = RDMSBusinessHelper.ToConnectionInfoEntity(DataSource, connection, DataSource.Context.SecurityProvider.DataSource).ToSingleArray()
						},
					};

					newSecureAttachments.Add(newAttachmentConnection);
				}
			}

			secureMessage.Attachments = newSecureAttachments.ToArray();

			return secureMessage;
		}

        /// <summary>
        /// Returns an empty array when the server reports no messages, whether null or empty, so
        /// the user list is loaded only when there is something to convert. GetAllUsers is called
        /// once and shared by every conversion.
        /// </summary>
        private DataSourceMessage[] GetSecureMessage()
		{
			var vaultMessages = DataSource.Client.GetSecureMessages();

			if (vaultMessages == null || vaultMessages.Length == 0)
				return Array.Empty<DataSourceMessage>();

			var users = DataSource.Context.User.GetAllUsers(true);

			return vaultMessages.Select(s => ConvertToRDMMessage(s, users)).ToArray();
		} 
		
        #region implementation MessageSubList

        /// <summary>
        /// Delete all brarovan messages
        /// </summary>
        public override void DeleteAllMessages()
        {
            if (Parent.IsOffline)
            {
                return;
            }

            // An ApiException from the bulk delete is caught and ignored; other exceptions still
            // reach the caller.
            try
            {
                DataSource.Client.DeleteSecureMessages();
            }
            catch (ApiException)
            {
            }
        }

        /// <summary>
        /// Delete de brarovan message with a selected id
        /// </summary>
        /// <param name="messageId">The message id</param>
        public override void DeleteMessage(Guid messageId)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            // Unlike DeleteAllMessages, any exception from this call reaches the caller.
            DataSource.Client.DeleteSecureMessage(messageId.ToString());
        }

        public override string GetAttachmentContent(string id, string password)
        {
            // The attachment ID and password go to the server together, and the returned
            // attachment's content is read back as a string.
            return DataSource.Client.GetSecureAttachment(id, password).GetContentString(); 
        }

		public override DataSourceMessage[] GetCurrentUserMessages()
        {
            if (Parent.IsOffline)
            {
                return Array.Empty<DataSourceMessage>();
            }

            return GetSecureMessage();
        }

		public override void MarkUnreadMessage(DataSourceMessage message)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            // Only already-read messages reach the server. The local flag is cleared after the
            // call returns, so a throwing call leaves the message marked read.
            if (message.IsRead)
            {
                DataSource.Client.SetSecureMessageUnread(message.ID.ToString());
                message.IsRead = false;
            }
        }

		public override void SendMessage(DataSourceMessage message, bool includePassword = false, Connection connection = null)
        {
            if (Parent.IsOffline)
            {
                return;
            }

            // The message is converted and sent in a single call; while offline nothing is built
            // or sent.
            SecureMessageSaveModel secureMessage = ConvertToSecureMessageSaveModel(message);

            DataSource.Client.SendSecureMessage(secureMessage);
        }

		public override void UpdateMessage(DataSourceMessage message)
		{
			if (Parent.IsOffline)
			{
				return;
			}

			// Only unread messages reach the server. A message already marked read is left as it
			// is, so this method never marks anything unread.
			if (!message.IsRead)
			{
				DataSource.Client.SetSecureMessageRead(message.ID.ToString());
				message.IsRead = true;
			}
		}
        #endregion

    }
}
