using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A secure message between users of a data source, as the message views and the data sources exchange it:
    /// its text, the entries and attachments it carries and its read state.
    /// </summary>
    public class DataSourceMessage
    {
        public Guid? ID { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public Guid FromUserId { get; set; }

        public string FromName { get; set; }

        public Guid ToUserId { get; set; }

        public DateTime SentOn { get; set; }

        public DateTime? ExpiresOn { get; set; }

        public bool IsRead { get; set; }

        public string IsReadLabel { get; set; }

        public SecureMessagePriority Priority { get; set; }

        public List<Connection> Connections { get; set; } = new List<Connection>();

        public List<DataSourceMessageAttachment> Attachments { get; set; } = new List<DataSourceMessageAttachment>();

        public bool HasAttachments => Attachments != null && Attachments.Count > 0;
    }
}
