namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public partial class AttachmentSubDataSource
    {
        /// <summary>
        /// Saves the data under the given file name (null keeps the item's own name).
        /// </summary>
        public void SaveAttachment(AttachmentItem attachmentItem, string filename, byte[] data)
        {
            if (filename != null)
                attachmentItem.Filename = filename;
            SaveAttachment(attachmentItem, data);
        }
    }
}
