using System;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The document type registry Kernel hands out (DocumentTypeManager's service): the core's document descriptors,
    /// lookups by type, file name and entry, and the document's content wherever its data mode keeps it.
    /// </summary>
    public class DocumentTypeService : IDocumentTypeService
    {
        private DocumentTypeDescriptor[] descriptors;

        public string ServiceName => "DocumentTypeService";

        /// <summary>
        /// Every concrete document descriptor of the core, created once, in the order the core declares them.
        /// </summary>
        public DocumentTypeDescriptor[] Descriptors => descriptors ??= typeof(DocumentTypeDescriptor).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(DocumentTypeDescriptor)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .Select(t => (DocumentTypeDescriptor)Activator.CreateInstance(t))
            .ToArray();

        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors => Descriptors;

        public DocumentTypeDescriptor Find(DocumentConnectionType connectionType, string connectionSubType)
            => Descriptors.FirstOrDefault(d => d.IsOfType(connectionType, connectionSubType));

        public DocumentTypeDescriptor Find(Connection connection)
            => connection?.Document == null ? null : Find(connection.Document.DocumentType, connection.Document.ConnectionSubType);

        /// <summary>
        /// The descriptor whose default extension is the file's, else the first whose file filter names it; the default
        /// document when none does.
        /// </summary>
        public DocumentTypeDescriptor Find(string fileName)
        {
            var extension = Path.GetExtension(fileName ?? string.Empty);
            return (string.IsNullOrEmpty(extension) ? null : Descriptors.FirstOrDefault(d => string.Equals(d.DefaultExtension, extension, StringComparison.OrdinalIgnoreCase))
                    ?? Descriptors.FirstOrDefault(d => FilterExtensions(d.Filter).Contains(extension, StringComparer.OrdinalIgnoreCase)))
                ?? Find(DocumentConnectionType.Default, null);
        }

        public DocumentConnectionType GetDocumentTypeFromExtension(string fileName) => Find(fileName)?.ConnectionType ?? DocumentConnectionType.Default;

        public string[] GetFilter(DocumentConnectionType documentConnectionType, string connectionSubType)
            => Find(documentConnectionType, connectionSubType)?.Filter ?? FilterConsts.ALL_FILES_FILTER;

        public string[] GetFilter(Connection connection) => Find(connection)?.Filter ?? FilterConsts.ALL_FILES_FILTER;

        /// <summary>
        /// "Document" and the type's name, then the subtype when there is one (the group registry's form).
        /// </summary>
        public string GetTypeID(DocumentConnectionType connectionType, string connectionSubType)
            => "Document" + connectionType + (connectionSubType ?? string.Empty);

        /// <summary>
        /// A document edited in the application itself: a descriptor that opens embedded, of the text category.
        /// </summary>
        public bool IsEditor(Connection connection)
        {
            var descriptor = Find(connection);
            return descriptor != null && descriptor.SupportEmbedded && descriptor.Category == DocumentTypeCategory.Text;
        }

        public bool IsEmbeddedDataInAttachment(Connection connection) => connection?.Document?.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment;

        /// <summary>
        /// The document's content: the pending data of an unsaved entry, the bytes kept in the entry, its attachment,
        /// or the linked file; null when there is none (a URL, a missing file).
        /// </summary>
        public byte[] ExportDocumentToBytes(Connection connection)
        {
            var document = connection?.Document;
            if (document == null)
            {
                return null;
            }

            if (connection.EmbeddedDataInfo?.Data != null)
            {
                return connection.EmbeddedDataInfo.Data;
            }

            switch (document.DocumentDataMode)
            {
                case DocumentDataMode.EmbeddedInConnection:
                case DocumentDataMode.Embedded:
                case DocumentDataMode.Text:
                case DocumentDataMode.EmbeddedText:
                    return document.Data;
                case DocumentDataMode.EmbeddedInAttachment:
                case DocumentDataMode.Database:
                    return AttachmentManager.ExportEmbeddedAttachment(connection.EngineOrDefault(), connection.IDString, PrivateAttachmentType.Embedded).Item1;
                case DocumentDataMode.Url:
                    return null;
                default:
                    var fileName = LinkedFileName(connection);
                    return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
            }
        }

        public string ExportDocumentToString(Connection connection)
        {
            var data = ExportDocumentToBytes(connection);
            return data == null ? string.Empty : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// The document as plain text: a rich text document loses its formatting.
        /// </summary>
        public string ExportDocumentToText(Connection connection)
        {
            var text = ExportDocumentToString(connection);
            return text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal) ? Kernel.RtfHelperService.ToText(text) : text;
        }

        /// <summary>
        /// The path a program opens: the linked file or URL as it is, else the content written to a new file in the
        /// temporary folder, read-only unless asked otherwise; empty when there is no content.
        /// </summary>
        public string PrepareDocument(Connection connection, bool tempDocumentReadOnly = true)
        {
            var document = connection?.Document;
            if (document == null)
            {
                return string.Empty;
            }

            switch (document.DocumentDataMode)
            {
                case DocumentDataMode.Url:
                    return VariableManager.ExpandVariables(document.Filename);
                case DocumentDataMode.Link:
                case DocumentDataMode.File:
                case DocumentDataMode.AttachedFilePath:
                case DocumentDataMode.None:
                    return LinkedFileName(connection);
            }

            var data = ExportDocumentToBytes(connection);
            if (data == null)
            {
                return string.Empty;
            }

            var name = Path.GetFileName(document.Filename);
            if (string.IsNullOrEmpty(name))
            {
                name = FileManager.ReplaceInvalidChars(connection.Name) + (Find(connection)?.DefaultExtension ?? string.Empty);
            }

            var folder = Path.Combine(FileManager.TempDirectory, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, data);
            if (tempDocumentReadOnly)
            {
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.ReadOnly);
            }

            return path;
        }

        /// <summary>
        /// The opened file is read-only when the entry says so or when it is opened to be viewed, writable otherwise.
        /// </summary>
        public void SetReadOnlyStateOnOpen(Connection connection, string filename, OpenConnectionMode openConnectionMode)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return;
            }

            var readOnly = connection?.Document?.ReadOnly == true || openConnectionMode == OpenConnectionMode.View;
            var attributes = File.GetAttributes(filename);
            File.SetAttributes(filename, readOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly);
        }

        private static string LinkedFileName(Connection connection) => VariableManager.ExpandVariables(connection.Document.Filename ?? string.Empty);

        /// <summary>
        /// The extensions of filter entries written "Description (*.a)|*.a;*.b".
        /// </summary>
        private static string[] FilterExtensions(string[] filter)
            => (filter ?? Array.Empty<string>())
                .SelectMany(entry => entry.Substring(entry.IndexOf('|') + 1).Split(';'))
                .Select(pattern => pattern.Trim().TrimStart('*'))
                .Where(extension => extension.StartsWith(".", StringComparison.Ordinal))
                .ToArray();
    }
}
