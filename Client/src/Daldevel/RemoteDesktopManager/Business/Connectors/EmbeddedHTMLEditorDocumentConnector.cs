/*
 * Opens HTML editor documents in an embedded editor view. CreateFrame exports the stored document
 * as bytes and passes them to EmbeddedHTMLEditorView.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using Client.Interfaces;
using Client.Views.Embedded;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), true)]
	public class EmbeddedHTMLEditorDocumentConnector : EmbeddedConnector
	{
		public EmbeddedHTMLEditorDocumentConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// Any failure, in the export or while building the view, shows the invalid text/RTF
		/// document message and returns null, so the base Connect opens nothing.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			try
			{
				byte[] data = DocumentTypeService.ExportDocumentToBytes(result.Connection);

				return new EmbeddedHTMLEditorView(result, data);
			}
			catch (Exception)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);
				return null;
			}
		}
	}
}
