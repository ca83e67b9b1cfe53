/*
 * Builds the embedded spreadsheet editor view synchronously. CreateFrame prepares the document
 * file on the calling thread. It shows an error and returns null when no path comes back or the
 * file is missing. Otherwise it applies the read-only state for the open mode and hands the path
 * to a new view model wrapped in an Avalonia view controller.
 */
using System.IO;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Documents;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Connectors
{
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(SpreadsheetDocumentTypeDescriptor), true)]
    public class EmbeddedSpreadsheetDocumentConnector : EmbeddedConnector
    {
        public EmbeddedSpreadsheetDocumentConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result?.Connection == null)
                return null;

            var filename = DocumentTypeService.PrepareDocument(Engine, result.Connection);

            // An empty path and a path to a missing file are handled the same way: the user sees
            // an error and no view is created.
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist, false, false);
                return null;
            }

            DocumentTypeService.SetReadOnlyStateOnOpen(Engine, result.Connection, filename, result.OpenConnectionMode);

            var viewModel = new EmbeddedSpreadsheetEditorViewModel(Engine, result.Connection, filename, result.OpenConnectionMode);
            return new Client.Views.Embedded.EmbeddedAvaloniaViewController<EmbeddedSpreadsheetEditorViewModel>(Engine, result, result.Connection, viewModel);
        }
    }
}
