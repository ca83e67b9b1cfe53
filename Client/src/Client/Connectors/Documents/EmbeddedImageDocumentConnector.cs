/*
 * Creates the embedded view for image documents: an image view controller built from the
 * connection result.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Connectors.Documents;

[ConnectorForConnectionTypeDescriptor(typeof(ImageDocumentTypeDescriptor), true)]
public class EmbeddedImageDocumentConnector : EmbeddedConnector
{
	public EmbeddedImageDocumentConnector(ConnectionEngine engine)
		: base(engine) { }

	protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
	{
		EmbeddedImageViewController view = new EmbeddedImageViewController(Engine, result);

		// If the image failed to load, the controller is dropped and null is returned.
		if (view.ImageLoaded)
			return view;

		return null;
	}
}
