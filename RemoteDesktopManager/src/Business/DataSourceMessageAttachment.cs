using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>One attachment of a secure message: its kind and name; the content is fetched by its ID.</summary>
    public class DataSourceMessageAttachment
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public SecureAttachmentType Type { get; set; }

        /// <summary>A file attachment's size in bytes (as text) and its bytes, when it is being sent.</summary>
        public string Size { get; set; }

        public byte[] Data { get; set; }

        /// <summary>A password attachment's credentials, when it is being sent.</summary>
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
