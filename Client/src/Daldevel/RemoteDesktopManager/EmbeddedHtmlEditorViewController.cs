/*
 * Shows a connection's embedded document read-only. The text handed to the constructor is treated
 * as Markdown, converted to HTML with MarkdownSharp when the view loads, and loaded into the
 * wbPreview web view. The edit button opens the connection editor for the current connection, but
 * only when one is set and SecurityManager allows editing it.
 */
using System;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Kernel = Daldevel.RemoteDesktopManager.Business.Kernel;
using LWF = Daldevel.RemoteDesktopManager.Business.LocalWebServerFunctions;
using MarkdownSharp;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedHtmlEditorViewController")]
    public class EmbeddedHtmlEditorViewController : BaseEmbeddedViewController
    {
        public EmbeddedHtmlEditorViewController(IntPtr handle) : base(handle)
        {

        }

        public EmbeddedHtmlEditorViewController(EmbeddedConnectionResult embeddedConnectionResult, string data) : base(embeddedConnectionResult, "EmbeddedHtmlEditorViewController")
        {
            // Stored for ViewDidLoad; null or empty data leaves the preview blank.
            this.data = data;
        }

        [Outlet]
        private WebView wbPreview { get; set; }

        readonly string data;

        [Action("butEditClick:")]
        void butEditClick(NSObject sender)
        {
            if (this.Connection == null) return;

            // When SecurityManager denies editing, the click just returns and shows no message.
            if (!SecurityManager.EnableEdit(this.Connection))
                return;

            ActionManager.ShowConnectionEditor(new ConnectionEditorParameters { Connection = Connection });
        }

        void ReleaseDesignerOutlets()
        {
            if (wbPreview != null)
            {
                wbPreview.Dispose();
                wbPreview = null;
            }
        }

        public new EmbeddedHtmlEditorView View => (EmbeddedHtmlEditorView)base.View;

        public override void ViewDidLoad()
        {
            if (string.IsNullOrEmpty(data))
                return;

            var markdown = new Markdown();

            // Transform returns HTML; for example, the input "# Title" becomes an h1 element
            // holding Title.
            var result = markdown.Transform(data);

            NavigateToHtmlString(result);
            
        }
        
        private void NavigateToHtmlString(string value)
        {
            if (value == null)
                return;

            // With a null base URL, relative links and images in the HTML have nothing to resolve
            // against.
            wbPreview.MainFrame.LoadHtmlString(new NSString(value), null);
        }
    }
}
