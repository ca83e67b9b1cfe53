/*
 * EmbeddedTextRtfDocumentConnector serves TextRtfDocumentTypeDescriptor entries; two attributes
 * register it, one with true and one with false. It exports the connection's document to a string,
 * converts that to attributed text and shows it in an EmbeddedTextViewController.
 */
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Connectors;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), false)]
	public class EmbeddedTextRtfDocumentConnector : EmbeddedConnector
    {
        public EmbeddedTextRtfDocumentConnector()
        { }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
            // Any exception from exporting or converting the document shows the
            // InvalidTextRtfDocument error instead, and no frame is returned.
            try
            {
				return new EmbeddedTextViewController(result, Kernel.DocumentTypeService.ExportDocumentToString(result.Connection).ToNSAttributedString());
            }
            catch
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);
                return null;
            }
		}
    }
}
