/*
 * Binds an embedded connector to the PDF document connection type and turns each embedded
 * connection result into a viewer frame. The frame is built from the engine that was handed to the
 * base connector.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Connectors.Documents;

[ConnectorForConnectionTypeDescriptor(typeof(PDFDocumentTypeDescriptor), true)]
public class EmbeddedPDFViewerConnector : EmbeddedConnector
{
	/// <summary>
	/// The engine goes to the base class, which exposes it as Engine for CreateFrame to pass to the
	/// view.
	/// </summary>
	public EmbeddedPDFViewerConnector(ConnectionEngine engine)
		: base(engine) { }

	/// <summary>
	/// Any exception from the view constructor shows an error message to the user and yields no
	/// frame.
	/// </summary>
	protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
	{
		try
		{
			// The view receives both the engine and this connection's result, so it has what it
			// needs to display the document.
			EmbeddedPDFViewerViewController view = new EmbeddedPDFViewerViewController(Engine, result);
			return view;
		}
		catch
		{
			UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false, false);
			return null;
		}
	}
}
