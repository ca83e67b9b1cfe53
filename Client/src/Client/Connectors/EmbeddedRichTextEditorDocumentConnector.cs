/*
 * Builds the embedded rich-text document view and supplies the print path it uses. CreateFrame
 * creates a view model with an empty file name and leaves file preparation to a PrepareFileAsync
 * delegate that runs on a Task.Run task. That delegate prepares the document, checks that it
 * exists and applies the read-only state for the open mode before returning the path. Printing
 * goes to MacPdfPrintService, which loads the PDF bytes into a PdfViewer, prints them under the
 * given title and closes the document afterwards. Once the controller is built, hosted content
 * that can preload starts loading the document.
 */
using System;
using System.IO;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Documents;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Connectors
{
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(RichTextEditorDocumentTypeDescriptor), true)]
    public class EmbeddedRichTextEditorDocumentConnector : EmbeddedConnector
    {
        public EmbeddedRichTextEditorDocumentConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result?.Connection == null)
                return null;

            // The file name starts empty; the real path comes only from PrepareFileAsync, so
            // preparing the document waits until that delegate is invoked, off the calling thread.
            var viewModel = new EmbeddedRichTextEditorViewModel(Engine, result.Connection, string.Empty, result.OpenConnectionMode)
            {
                PrepareFileAsync = () => System.Threading.Tasks.Task.Run(() =>
                {
                    var filename = DocumentTypeService.PrepareDocument(Engine, result.Connection);
                    if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
                    {
                        // Unlike the spreadsheet connector, which shows an error and returns null,
                        // this path throws, so the failure surfaces through the task returned to
                        // whoever invokes PrepareFileAsync.
                        throw new FileNotFoundException(MsgResources.TheFileDoesNotExist, filename);
                    }

                    // Read-only state is applied only after the file is confirmed to exist, and
                    // before its path is handed back.
                    DocumentTypeService.SetReadOnlyStateOnOpen(Engine, result.Connection, filename, result.OpenConnectionMode);
                    return filename;
                }),
                PrintPdfAsync = MacPdfPrintService.PrintAsync,
            };
            // The preload call below is not awaited. It starts only when the unhosted content
            // implements the preloader interface; otherwise the cast yields null and nothing
            // happens.
            var controller = new Client.Views.Embedded.EmbeddedAvaloniaViewController<EmbeddedRichTextEditorViewModel>(Engine, result, result.Connection, viewModel);
            (controller.UnhostedContent as IEmbeddedRichTextDocumentPreloader)?.PreloadDocumentAsync();
            return controller;
        }
    }

    internal static class MacPdfPrintService
    {
        /// <summary>
        /// Throws InvalidDataException with the viewer's error message when loading produces no
        /// document; the cancellation token is passed only to the print step.
        /// </summary>
        public static async System.Threading.Tasks.Task PrintAsync(byte[] pdf, string title, System.Threading.CancellationToken cancellationToken)
        {
            var viewer = new PdfViewer();

            try
            {
                await viewer.LoadDocumentAsync(pdf);
                if (!viewer.HasDocument)
                {
                    throw new InvalidDataException(viewer.ErrorMessage);
                }

                await viewer.PrintAsync(new PrintOptions
                {
                    Title = title
                }, cancellationToken);
            }
            finally
            {
                // Runs whether loading or printing succeeds, throws or is cancelled, so the
                // viewer's document is closed on every path out of the method.
                viewer.CloseDocument();
            }
        }
    }
}
