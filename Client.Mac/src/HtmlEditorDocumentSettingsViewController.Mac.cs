/*
 * Edits the text body of an HTML editor document inside the connection settings. A
 * MarkdownEditorViewController is embedded as a child view, and the Text property passes straight
 * through to it. On load, text comes from a private attachment when the data source supports those
 * and the document holds no inline bytes; otherwise it comes from the document's own bytes. On OK,
 * the text is written back as UTF-8, either to embedded data info in database mode or to the
 * document bytes in file mode.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using System;
using System.Text;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HtmlEditorDocumentSettingsView")]
    public class HtmlEditorDocumentSettingsView : BaseView
    {
        public HtmlEditorDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HtmlEditorDocumentSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
    
    [Register("HtmlEditorDocumentSettingsViewController")]
    [EditorForTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor))]
    public partial class HtmlEditorDocumentSettingsViewController : BaseSettingsViewController
    {
        private readonly MarkdownEditorViewController _editorViewController = new MarkdownEditorViewController();
        
        public HtmlEditorDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HtmlEditorDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public HtmlEditorDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "HtmlEditorDocumentSettingsView", NSBundle.MainBundle)
        {
        }
        
        void ReleaseDesignerOutlets()
        {
        }

        public string Text
        {
            get => this._editorViewController.Text;
            set => this._editorViewController.Text = value;
        }

        public HtmlEditorDocumentSettingsView View
        {
            get { return (HtmlEditorDocumentSettingsView) base.View; }
        }

        public override bool OnBeforeOKClick()
        {
            // A fresh embedded data ID is assigned on every OK, including edits of an existing
            // document.
            this.ConnectionModel.Document.EmbeddedDataID = Guid.NewGuid().ToString();
            
            // Null text becomes empty because UTF-8 encoding of null would throw; an untouched
            // editor therefore saves as zero bytes.
            if (this.Text == null)
            {
                this.Text = string.Empty;
            }
            
            // The attachment path is taken only for new or duplicated entries. Editing an existing
            // entry always writes the document bytes, even when private attachments are supported.
            // For example, the text "é" is stored as the two bytes 0xC3 0xA9.
            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && (ConnectionEditMode == ConnectionEditMode.New || ConnectionEditMode == ConnectionEditMode.Duplicate))
            {
                this.ConnectionModel.EmbeddedDataInfo = new global::RemoteDesktopManager.AddOn.EmbeddedDataInfo();

                this.ConnectionModel.EmbeddedDataInfo.Data = Encoding.UTF8.GetBytes(this.Text);

                // Inline data is cleared so the document does not carry a second copy alongside
                // the embedded data.
                this.ConnectionModel.Document.Data = null;

                this.ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Database);
            }
            else
            {
                this.ConnectionModel.Document.Data = Encoding.UTF8.GetBytes(this.Text);

                this.ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.File);
            }

            return base.OnBeforeOKClick();
        }

        public override void ViewDidLoad()
        {
            // Autoresizing masks are turned off so that only the four constraints below size the
            // editor. Each one pins an edge to the same edge of this view with multiplier 1 and
            // offset 0, so the editor fills the view.
            this._editorViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;

            this.AddChildViewController(this._editorViewController);
            
            View.AddSubview(this._editorViewController.View);
            
            View.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0));
            View.AddConstraint(NSLayoutConstraint.Create(this._editorViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0));
            
            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported)
            { 
                // The attachment is read only when the document has no inline bytes; otherwise
                // control falls through to decode Document.Data.
                if (this.ConnectionModel.Document.Data.IsNullOrEmpty())
                {
                    var embeddedData = AttachmentManager.ExportToBytesEmbeddedAttachment(ConnectionManager.DataSource.Engine, this.ConnectionModel.ID.ToString(), PrivateAttachmentType.None);
                    
                    // A missing attachment leaves the editor empty and also skips the inline-bytes
                    // fallback.
                    if (embeddedData == null)
                    {
                        return;
                    }

                    this.Text = Encoding.UTF8.GetString(embeddedData);

                    return;
                }
            }

            if (this.ConnectionModel.Document.Data != null)
            {
                this.Text = Encoding.UTF8.GetString(this.ConnectionModel.Document.Data);
            }
        }
    }
}
