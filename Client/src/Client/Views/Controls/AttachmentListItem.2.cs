/*
 * Shows one attachment as a flow-box item. The icon comes from the descriptor for the attachment
 * document's type and subtype, the name from the title, and the description from the formatted
 * size.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;

namespace Client.Views.Controls;

public class AttachmentListItem : BaseFlowBoxListItem
{
    public AttachmentListItem(AttachmentItem ds)
    {
        Attachment = ds;
        DocumentTypeDescriptor att = DocumentTypeManager.Find(Attachment.Document.DocumentType, Attachment.Document.ConnectionSubType);
        Image = (Pixbuf) att.GetLargeImage(Attachment.Document.ConnectionSubType);
        Name = Attachment.Title;
        Description = Attachment.FormattedSize;
    }

    public AttachmentItem Attachment { get; }
}
