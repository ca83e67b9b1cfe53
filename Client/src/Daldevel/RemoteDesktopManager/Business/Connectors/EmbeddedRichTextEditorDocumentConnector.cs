/*
 * Connector registered for the rich text document type; it opens the document in an embedded
 * editor. CreateFrame asks DocumentTypeService for a local path for the connection's document. If
 * it gets no path or the file is absent, it shows a file-does-not-exist error and returns null.
 * Otherwise it applies the read-only state for the open mode, then builds the editor view model
 * and its EmbeddedAvaloniaView.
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

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), true)]
    public class EmbeddedRichTextEditorDocumentConnector : EmbeddedConnector
    {
        public EmbeddedRichTextEditorDocumentConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            // A null result, or one without a connection, yields no view and shows no message.
            if (result?.Connection == null)
            {
                return null;
            }

            var localPath = DocumentTypeService.PrepareDocument(engine, result.Connection, true);

            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist);
                return null;
            }

            // The read-only state is applied to the file before the view model is built with the
            // same path and open mode.
            DocumentTypeService.SetReadOnlyStateOnOpen(engine, result.Connection, localPath, result.OpenConnectionMode);

            var vm = new EmbeddedRichTextEditorViewModel(engine, result.Connection, localPath, result.OpenConnectionMode);
            return new EmbeddedAvaloniaView<EmbeddedRichTextEditorViewModel>(engine, result, result.Connection, vm);
        }
    }
}
