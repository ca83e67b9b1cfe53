using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.Utils;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The HTML editor document's tab: the document's bytes, read as text, shown as the page of a web view. Written
    /// from its connector (EmbeddedHTMLEditorDocumentConnector), in the form of the text document's view.
    /// </summary>
    public class EmbeddedHTMLEditorView : BaseEmbeddedView
    {
        private readonly WebView wbPreview;

        public EmbeddedHTMLEditorView(EmbeddedConnectionResult embeddedConnectionResult, byte[] data) : base(embeddedConnectionResult)
        {
            wbPreview = new WebView(false)
            {
                Visible = true,
                Sensitive = true,
                Expand = true,
            };
            Add(wbPreview);

            // A document with no content (a missing linked file) shows an empty page.
            wbPreview.LoadHtml(data == null ? string.Empty : StringUtils.FromBytes(data));
        }

        public WebView WebView => wbPreview;
    }
}
