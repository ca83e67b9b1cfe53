/*
 * Connector that shows a plain text document entry in an embedded text view, registered only with
 * the true flag value.
 */
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), true)]
	public class EmbeddedTextDocumentConnector : EmbeddedConnector
	{
		public EmbeddedTextDocumentConnector()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			try
			{
				// The document content is exported to a string before the view is built. If the
				// export or the view construction throws, the user sees the invalid text document
				// message and null is returned instead of a view.
				return new EmbeddedTextViewController(result, DocumentTypeService.ExportDocumentToString(result.Connection));
			}
			catch
			{
                UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);
				return null;
			}
		}
	}
}
