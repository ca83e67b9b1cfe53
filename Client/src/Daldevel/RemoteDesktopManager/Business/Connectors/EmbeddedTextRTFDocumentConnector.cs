/*
 * Opens RTF documents in an embedded text view and loads each one in the form its storage mode
 * requires.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), true)]
	public class EmbeddedTextRtfDocumentConnector : EmbeddedConnector
	{
		public EmbeddedTextRtfDocumentConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			try
			{
				EmbeddedTextView view;
					
				// External files are exported as a string and other modes as bytes; each form goes
				// to the matching EmbeddedTextView constructor overload.
				if (result.Connection.Document.DocumentDataMode == DocumentDataMode.ExternalFile)
				{
					view = new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToString(Engine, result.Connection));
				}
				else
				{
					view = new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToBytes(Engine, result.Connection));
				}
				
				// Assigned after either branch, so both kinds of view carry the entry's
				// connection.
				view.Connection = result.Connection;
				return view;
			}
			catch
			{
				UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);
				return null;
			}
		}
	}
}
