using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// macOS form of the export of an entry's document, from the GTK form (021's ActionManager.ExportDocument.GtkForms.cs):
        /// entries without a known document type are not supported; the save panel runs synchronously, so the result
        /// is the panel's outcome. The GTK form's offline-file checks are another version's and are not taken.
        /// </summary>
        public static ExportDocumentResult ExportDocumentAs(Connection connection, bool openFolder = true)
        {
            if (connection == null || DocumentTypeService.Find(connection) == null)
            {
                return ExportDocumentResult.NotSupported;
            }

            var exportResult = ExportDocumentResult.Cancel;

            DialogHelper.ShowSavePanel(DocumentTypeService.GetFilter(connection), connection.Document.Filename, false, true, selectedFile =>
            {
                if (string.IsNullOrWhiteSpace(selectedFile))
                {
                    return;
                }

                // A null result reports NotSupported without writing a file.
                var buffer = DocumentTypeService.ExportDocumentToBytes(connection);
                if (buffer == null)
                {
                    exportResult = ExportDocumentResult.NotSupported;
                    return;
                }

                File.WriteAllBytes(selectedFile, buffer);

                if (openFolder)
                {
                    FileHelper.RevealInFinder(selectedFile);
                }

                LogManager.LogConnectionInformation(connection, MsgResources.LogDocumentExported, true);

                exportResult = ExportDocumentResult.Success;
            }, asynchronous: false);

            return exportResult;
        }
    }
}
