/*
 * Connector registered for the spreadsheet document type; it opens the document in an embedded
 * spreadsheet editor. CreateFrame gets a local path for the connection's document from
 * DocumentTypeService, then checks that the file exists. It applies the read-only state for the
 * open mode, then wraps a spreadsheet editor view model in an EmbeddedAvaloniaView.
 */
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Client;
using Client.Connectors;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Documents;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), true)]
    public class EmbeddedSpreadsheetDocumentConnector : EmbeddedConnector
    {

        public EmbeddedSpreadsheetDocumentConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            // A null result, or one without a connection, returns no view and shows no message.
            if (result?.Connection == null)
            {
                return null;
            }

            var localPath = DocumentTypeService.PrepareDocument(engine, result.Connection, true);

            // An empty path or a file that is not on disk shows the file-does-not-exist error, and
            // no view is created.
            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist);
                return null;
            }

            // The read-only state is set on the file before the editor view model receives the
            // path and open mode.
            DocumentTypeService.SetReadOnlyStateOnOpen(engine, result.Connection, localPath, result.OpenConnectionMode);

            var vm = new EmbeddedSpreadsheetEditorViewModel(engine, result.Connection, localPath, result.OpenConnectionMode);
            return new EmbeddedAvaloniaView<EmbeddedSpreadsheetEditorViewModel>(
                engine,
                result,
                result.Connection,
                vm);
        }
    }
}
