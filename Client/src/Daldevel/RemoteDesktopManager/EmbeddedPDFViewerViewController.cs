/*
 * Shows a document file in a WKWebView that fills the embedded tab. LoadView builds the view, pins
 * the web view to its edges and asks the document type service to prepare the connection's
 * document as a local path. If a path comes back and the file exists, the web view loads that
 * file. A missing file shows an error message, and an empty path leaves the blank page with no
 * message.
 */
using System.IO;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Helpers;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedPDFViewerViewController : BaseEmbeddedViewController
    {
        public EmbeddedPDFViewerViewController(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine, result, "EmbeddedDocumentEditorView")
        {
        }

        public override void LoadView()
        {
            var configuration = new WKWebViewConfiguration();
            var webView = WebViewUtils.CreateWebView(CoreGraphics.CGRect.Empty, configuration);

            webView.LoadHtmlString(string.Empty, null);

            View = new BaseView(Engine);
            View.AddSubview(webView);

            webView.TranslatesAutoresizingMaskIntoConstraints = false;

            View.AddConstraints(new[]{
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0) });

            var path = Kernel.DocumentTypeService.PrepareDocument(Connection, true);

            // An empty path ends the setup quietly and leaves the blank page showing.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // A path that is returned but not found on disk shows an error instead of loading.
            if (!File.Exists(Path.GetFullPath(path)))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFileDoesNotExist, null, null);
                return;
            }

            var directoryName = Path.GetDirectoryName(path);

            var url = NSUrl.CreateFileUrl(path);
            // The second argument grants the web view read access to the file's whole folder, so
            // files stored beside the document can load too.
            var accessurl = NSUrl.CreateFileUrl(directoryName);

            webView.LoadFileUrl(url, accessurl);
        }
    }
}
