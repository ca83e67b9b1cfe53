/*
 * Registers one embedded connector for spreadsheet, rich-text and plain-text document types. For
 * each of them, CreateFrame hosts the connection in an EmbeddedDocumentEditorViewController built
 * from the connection result.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor), true)]
    public class EmbeddedDocumentEditorConnector : EmbeddedConnector
	{
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedDocumentEditorViewController(result);
		}
	}
}
