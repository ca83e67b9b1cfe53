/*
 * Two exceptions that carry the attachment or connection that failed to decrypt, plus a message;
 * deriving from ApiException lets catch blocks for ApiException receive them too.
 */
using Daldevel.Hub.Clients;

namespace Daldevel.RemoteDesktopManager.Business.Hub
{
	public class HubAttachmentDecryptionException : ApiException
	{
		public HubAttachmentDecryptionException(AttachmentItem attachmentItem, string message)
			: base(string.Empty, 487, string.Empty, default, default)
		{
			this.AttachmentItem = attachmentItem;
			// The text lives in this class's own Message property; the base constructor gets only
			// empty strings, defaults and the status 487.
			this.Message = message;
		}

		public AttachmentItem AttachmentItem { get; set; }

		public string Message { get; set; }
	}

	public class HubConnectionDecryptionException : ApiException
	{
		public HubConnectionDecryptionException(Connection connection, string message)
			: base(string.Empty, 487, string.Empty, default, default)
		{
			this.Connection = connection;
			this.Message = message;
		}

		public Connection Connection { get; set; }

		public string Message { get; set; }
	}
}
