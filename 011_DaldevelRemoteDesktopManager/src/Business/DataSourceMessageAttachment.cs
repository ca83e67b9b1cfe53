using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>One attachment of a secure message: its kind and name; the content is fetched by its ID.</summary>
    public class DataSourceMessageAttachment
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public SecureAttachmentType Type { get; set; }
    }
}
