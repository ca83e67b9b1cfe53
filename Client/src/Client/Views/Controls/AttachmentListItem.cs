/*
 * Shows one attachment as a flow box item. The constructor looks up the document type descriptor
 * from the engine, the document type and the subtype, then uses that descriptor's large image, the
 * attachment title and the formatted size.
 */
using Client;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;


namespace Client.Views.Controls;


public class AttachmentListItem : BaseFlowBoxListItem
{
    public AttachmentListItem(ConnectionEngine engine, AttachmentItem ds)
    {
        Attachment = ds;
        DocumentTypeDescriptor descriptor = DocumentTypeManager.Find(engine, Attachment.Document.DocumentType, Attachment.Document.ConnectionSubType);
        Image = (Pixbuf)descriptor.GetLargeImage(Attachment.Document.ConnectionSubType);
        Name = Attachment.Title;
        Description = Attachment.FormattedSize;
    }

    public AttachmentItem Attachment { get; }
}
