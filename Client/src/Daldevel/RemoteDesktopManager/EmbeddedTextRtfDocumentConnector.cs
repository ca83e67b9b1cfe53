/*
 * Opens TextRtfDocument entries inside the application. It exports the document to a string, turns
 * that into an attributed string and shows it read-only in an EmbeddedTextViewController.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), false)]
    public class EmbeddedTextRtfDocumentConnector : EmbeddedConnector
    {
        public EmbeddedTextRtfDocumentConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return new EmbeddedTextViewController(result, Kernel.DocumentTypeService.ExportDocumentToString(result.Connection).ToNSAttributedString());
            }
            catch
            {
                // Any failure in the export or the conversion shows an error message and returns
                // null instead of a view.
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false);
                return null;
            }
        }
    }
}
