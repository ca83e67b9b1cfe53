/*
 * Holds counters for three content kinds: documents, documentation and documentation attachments.
 * Each kind has a total count, an offline count, a forced-offline count and a byte total. Each
 * reset method zeroes the four counters of its own kind only, so the other two kinds keep their
 * values.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public class OfflineStats
    {
        public int DocumentCount { get; set; }
        public int DocumentOfflineCount { get; set; }
        public int DocumentOfflineForceCount { get; set; }
        /// <summary>
        /// Byte totals are long rather than int, so they can pass the int limit of about 2.1
        /// billion that the plain counts are held to.
        /// </summary>
        public long DocumentOfflineTotalBytes { get; set; }

        public int DocumentationCount { get; set; }
        public int DocumentationOfflineCount { get; set; }
        public int DocumentationOfflineForceCount { get; set; }
        public long DocumentationOfflineTotalBytes { get; set; }

        public int DocumentationAttachmentsCount { get; set; }
        public int DocumentationAttachmentsOfflineCount { get; set; }
        public int DocumentationAttachmentsOfflineForceCount { get; set; }
        public long DocumentationAttachmentsOfflineTotalBytes { get; set; }

        public void ResetDocuments()
        {
            this.DocumentCount = 0;
            this.DocumentOfflineCount = 0;
            this.DocumentOfflineForceCount = 0;
            this.DocumentOfflineTotalBytes = 0;
        }

        public void ResetDocumentation()
        {
            this.DocumentationCount = 0;
            this.DocumentationOfflineCount = 0;
            this.DocumentationOfflineForceCount = 0;
            this.DocumentationOfflineTotalBytes = 0;
        }

        public void ResetDocumentationAttachments()
        {
            this.DocumentationAttachmentsCount = 0;
            this.DocumentationAttachmentsOfflineCount = 0;
            this.DocumentationAttachmentsOfflineForceCount = 0;
            this.DocumentationAttachmentsOfflineTotalBytes = 0;
        }
    }
}
