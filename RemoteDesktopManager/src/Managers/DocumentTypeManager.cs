using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over DocumentTypeService for document descriptors and type detection from a file
    /// name.
    /// </summary>
    internal static class DocumentTypeManager
    {
        internal static DocumentTypeDescriptor[] Descriptors => DocumentTypeService.Descriptors;

        /// <summary>The document's content as bytes, or null when its type can't be exported.</summary>
        internal static byte[] ExportDocumentToBytes(Connection connection) => DocumentTypeService.ExportDocumentToBytes(connection);

        internal static byte[] ExportDocumentToBytes(ConnectionEngine engine, Connection connection) => ExportDocumentToBytes(connection);

        /// <summary>
        /// Looks up the descriptor from a file name; the type comes from the name, not the file
        /// contents.
        /// </summary>
        internal static DocumentTypeDescriptor Find(string fileName)
        {
            return DocumentTypeService.Find(fileName);
        }

        internal static DocumentTypeDescriptor Find(DocumentConnectionType documentType, string connectionSubType)
        {
            return DocumentTypeService.Find(documentType, connectionSubType);
        }

        /// <summary>
        /// Document descriptors are the same for every engine.
        /// </summary>
        internal static DocumentTypeDescriptor Find(ConnectionEngine engine, DocumentConnectionType documentType, string connectionSubType)
        {
            return Find(documentType, connectionSubType);
        }

        /// <summary>The file filter of the document type, every file when the type is unknown.</summary>
        internal static string[] GetFilter(ConnectionEngine engine, DocumentConnectionType documentType, string connectionSubType)
            => Find(engine, documentType, connectionSubType)?.Filter ?? FilterConsts.ALL_FILES_FILTER;

        /// <summary>
        /// Only the extension of the file name is used, so the file itself need not exist.
        /// </summary>
        internal static DocumentConnectionType GetDocumentTypeFromExtension(string fileName)
        {
            return DocumentTypeService.GetDocumentTypeFromExtension(fileName);
        }

        internal static bool IsEditor(Connection connection)
        {
            return DocumentTypeService.IsEditor(connection);
        }

        internal static string GetTypeID(DocumentConnectionType connectionType, string subType)
        {
            return DocumentTypeService.GetTypeID(connectionType, subType);
        }

        /// <summary>
        /// A document kept in the data source (database or embedded) that is to be synchronized to the offline cache
        /// but is larger than the data source's offline maximum (in MB) is not synchronized: the user is told the maximum.
        /// </summary>
        internal static void CheckForOfflineSyncMaxFileSize(Connection connection, DocumentDataMode dataMode, SynchronizeDocumentToOfflineMode syncMode)
        {
            int maxSize = ConnectionManager.DataSourceSettings?.OfflineModeDocumentSyncMaximumFileSize ?? 0;
            if (dataMode is DocumentDataMode.Database or DocumentDataMode.Embedded && syncMode == SynchronizeDocumentToOfflineMode.Enabled
                && maxSize > 0 && FileManager.GetFileSizeInMB(connection.Document.Size) > maxSize)
            {
                UIService.ShowWarningMessage(string.Format(MsgResources.MaximumFileSize, ((long)maxSize * 1024 * 1024).FormatByteToString(false, false)));
            }
        }
    }
}
