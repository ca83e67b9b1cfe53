/*
 * Opens an HTML editor document in an embedded view. CreateFrame exports the connection's document
 * to a string and passes it, with the connection result, to the view controller. If any exception
 * occurs, an error message is shown and null is returned instead of a view.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The connector is registered for the same descriptor twice, once with true and once with
	/// false.
	/// </summary>
	[ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), false)]
	public class EmbeddedHtmlEditorDocumentConnector : EmbeddedConnector
	{
		public EmbeddedHtmlEditorDocumentConnector() : base()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
            try
            {
                return new EmbeddedHtmlEditorViewController(result, Kernel.DocumentTypeService.ExportDocumentToString(result.Connection));
            }
            catch (Exception)
            {
                // The exception is swallowed here, so a caller only sees the null return below.
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false);
            }

            return null;
        }
	}
}
