/*
 * Provides a message sub data source whose defaults do nothing: capability flags report false,
 * actions are no-ops and queries return empty results, so derived classes override only what they
 * support.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class MessageSubDataSource : SubDataSource
	{
		#region Members

		public virtual bool CanDeleteAllMessages => false;
		public virtual bool CanDeleteMessage => false;
		public virtual bool CanMarkAsUnread => false;
		/// <summary>
		/// Unlike the other flags, this one and CanSendMessage are settable, and both start false.
		/// </summary>
		public virtual bool CanSendConnections { get; set; }
		public virtual bool CanSendCustomCredentials => false;
		public virtual bool CanSendMessage { get; set; }
		public virtual bool IsSupported => false;
		public virtual bool IsSupportedAttachments => false;

		#endregion

		#region Methods

		public virtual void DeleteAllMessages()
		{
		}

		public virtual void DeleteMessage(Guid messageId)
		{
		}

		public virtual string GetAttachmentContent(string id, string password)
		{
			// The base returns an empty string rather than null, whatever id and password are
			// given.
			return string.Empty;
		}

		public virtual DataSourceMessage[] GetCurrentUserMessages()
		{
			return Array.Empty<DataSourceMessage>();
		}

		public virtual void MarkUnreadMessage(DataSourceMessage message)
		{
		}

		public virtual void SendMessage(DataSourceMessage message, bool includePassword = false, Connection connection = null)
		{
		}

		public virtual void UpdateMessage(DataSourceMessage message)
		{
		}

		#endregion
	}
}
