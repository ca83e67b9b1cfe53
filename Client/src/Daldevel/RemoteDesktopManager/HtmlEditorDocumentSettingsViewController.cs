/*
 * Edits a document connection's text with a child Markdown editor that fills the whole settings
 * view. On load, the text comes from the document's Data bytes, or from the connection's embedded
 * attachment when the data source supports private attachments and Data is empty. On OK the text
 * is written back as UTF-8. It goes into EmbeddedDataInfo when private attachments are supported
 * and the edit mode is neither EditClone nor EditGlobal, and into Document.Data in every other
 * case.
 */
using System;
using System.Text;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HtmlEditorDocumentSettingsViewController"), EditorForTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor))]
    public class HtmlEditorDocumentSettingsViewController : BaseSettingsViewController
    {
        public HtmlEditorDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HtmlEditorDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public HtmlEditorDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "HtmlEditorDocumentSettingsViewController", NSBundle.MainBundle)
        {
            
        }

        void ReleaseDesignerOutlets()
        {
        }

        /// <summary>
        /// Reads and writes go straight through to the child editor, and the controller keeps no
        /// copy of the text.
        /// </summary>
        public string Text
        {
            get { return markdownEditor.Text; }
            set { markdownEditor.Text = value; }
        }

        public new HtmlEditorDocumentSettingsView View => (HtmlEditorDocumentSettingsView) base.View;

        readonly MarkdownEditorViewController markdownEditor = new MarkdownEditorViewController();

        public override bool OnBeforeOKClick()
        {
            // Each OK assigns a fresh EmbeddedDataID, so the id changes on every save.
            ConnectionModel.Document.EmbeddedDataID = Guid.NewGuid().ToString();

            // Encoding.GetBytes throws on a null string, so null is turned into empty text, which
            // saves as zero bytes.
            if (Text == null)
                Text = string.Empty;

            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported)
            {
                // Clone and global edits keep the text inline in Document.Data. Every other mode
                // moves it into a new EmbeddedDataInfo and clears Data, so only one copy is
                // stored. In UTF-8, for example, "é" takes two bytes.
                if (ConnectionEditMode != ConnectionEditMode.EditClone && ConnectionEditMode != ConnectionEditMode.EditGlobal)
                {
                    ConnectionModel.EmbeddedDataInfo = new global::RemoteDesktopManager.AddOn.EmbeddedDataInfo();
                    ConnectionModel.EmbeddedDataInfo.Data = Encoding.UTF8.GetBytes(Text);
                    ConnectionModel.Document.Data = null;
                    ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedDataInfo);
                }
                else
                {
                    ConnectionModel.Document.Data = Encoding.UTF8.GetBytes(Text);
                    ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Data);
                }
            }
            else
            {
                // Without private attachment support, the text is always stored inline.
                ConnectionModel.Document.Data = Encoding.UTF8.GetBytes(Text);
                ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Data);
            }

            return base.OnBeforeOKClick();
        }

        public override void ViewDidLoad()
        {
            // Turning off autoresizing-mask translation stops AppKit from adding constraints that
            // would clash with the four edge constraints below.
            markdownEditor.View.TranslatesAutoresizingMaskIntoConstraints = false;

            AddChildViewController(markdownEditor);

            View.AddSubview(markdownEditor.View);

            // Leading, trailing, top and bottom are each pinned with multiplier 1 and constant 0,
            // so the editor covers the view exactly.
            View.AddConstraint(NSLayoutConstraint.Create(markdownEditor.View,NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(markdownEditor.View, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(markdownEditor.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(markdownEditor.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0));

            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported)
            {

                // Empty inline Data means the text lives in the embedded attachment, looked up by
                // the connection's ID. A null result leaves the editor empty.
                if (ArrayUtils.IsNullOrEmpty(ConnectionModel.Document.Data))
                {
                    var data = AttachmentManager.ExportToBytesEmbeddedAttachment(this.ConnectionModel.ID.ToString());

                    if (data != null)
                    {
                        this.Text = Encoding.UTF8.GetString(data);
                    }

                }
                else
                {
                    if(ConnectionModel.Document.Data != null)
                        this.Text = Encoding.UTF8.GetString(ConnectionModel.Document.Data);
                }
            }else
            {
                if (ConnectionModel.Document.Data != null)
                    this.Text = Encoding.UTF8.GetString(ConnectionModel.Document.Data);
            }
        }


    }
}
