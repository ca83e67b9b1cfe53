/*
 * Opens plain-text documents in an embedded text view. CreateFrame checks that an external file
 * exists, applies the read-only option, then loads the document as text into EmbeddedTextView.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.IO;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), false)]
	public class EmbeddedTextDocumentConnector : EmbeddedConnector
	{
		public EmbeddedTextDocumentConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			try
			{
				string fileName = result.Connection.Document.Filename;
				// Only external-file documents are checked on disk; other data modes go straight
				// to export.
				if ((result.Connection.Document.DocumentDataMode == DocumentDataMode.ExternalFile) && !File.Exists(fileName))
				{
					UIService.ShowErrorMessage(string.Format(MsgResources.FileNotFound, fileName));
					return null;
				}

				// Runs before the text is read, so the read-only state is set by the time the view
				// opens.
				DocumentTypeService.SetReadOnlyStateOnOpen(Engine, result.Connection, fileName, result.OpenConnectionMode);

				return new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToText(Engine, result.Connection))
				{
					Connection = result.Connection
				};
			}
			catch
			{
				UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument);
				return null;
			}
		}
	}
}
