/*
 * Builds the embedded view for HTML editor documents by exporting the connection's document to a
 * string and passing it to an EmbeddedHtmlEditorViewController. The two attributes register the
 * connector for the same descriptor, once with each flag value.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), false)]
    public class EmbeddedHtmlEditorDocumentConnector : EmbeddedConnector
	{
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
            try
            {
                return new EmbeddedHtmlEditorViewController(result, Kernel.DocumentTypeService.ExportDocumentToString(result.Connection));
            }
            catch
            {
                // Any exception from the export or from creating the controller ends here: an
                // error message is shown and null is returned in place of a view.
                var message = Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);

                return null;
            }
        }
    }
}
