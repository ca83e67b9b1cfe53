/*
 * Shows a stored document as rendered Markdown, with an edit button that opens the connection
 * editor. The constructor keeps the exported text, then ViewDidLoad converts it to HTML with
 * MarkdownSharp and loads it into the wbPreview web view. The text is read once at load and held
 * in a readonly field, so later changes to the connection appear only in a newly built controller.
 */
using System;
using Client;
using MarkdownSharp;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using WebKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedHtmlEditorView")]
    public class EmbeddedHtmlEditorView : BaseView
    {
        public EmbeddedHtmlEditorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedHtmlEditorView(NSCoder coder) : base(coder)
        {
        }
        
        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("EmbeddedHtmlEditorViewController")]
    public class EmbeddedHtmlEditorViewController : BaseEmbeddedViewController
    {
        [Outlet] private WebView wbPreview { get; set; }

        private readonly string _data;

        public EmbeddedHtmlEditorViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedHtmlEditorViewController(EmbeddedConnectionResult embeddedConnectionResult, string data) : base(embeddedConnectionResult, "EmbeddedHtmlEditorView")
        {
            this._data = data;
        }
        
        
        [Action("butEditClick:")]
        void butEditClick(NSObject sender)
        {
            // The edit button does nothing when there is no connection or when
            // SecurityManager.EnableEdit refuses editing for it.
            if (this.Connection == null)
            {
                return;
            }
            if (!SecurityManager.EnableEdit(this.Connection))
            {
                return;
            }

            ActionManager.ShowConnectionEditor(new ConnectionEditorParameters()
            {
                Connection = this.Connection
            });
        }
        
        void ReleaseDesignerOutlets()
        {
            if (wbPreview != null)
            {
                wbPreview.Dispose();
                wbPreview = null;
            }
        }

        public EmbeddedHtmlEditorView View
        {
            get { return (EmbeddedHtmlEditorView) base.View; }
        }

        public override void ViewDidLoad()
        {
            // Null or empty text leaves the web view blank, and no Markdown pass is made.
            if (string.IsNullOrEmpty(_data))
            {
                return;
            }

            var markdown = new Markdown();
            
            this.SetText(markdown.Transform(_data));
        }
        
        void SetText(string text)
        {
            if (text == null)
            {
                return;
            }
            // wbPreview is used without a null check, so the nib must have connected the outlet
            // before the view loads.
            wbPreview.MainFrame.LoadHtmlString(new NSString(text), null);
        }
    }
}
