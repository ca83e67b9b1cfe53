using HeyRed.Mime;

namespace Daldevel.Hub.Interoperability.Entities.Cryptography
{
    /// <summary>
    /// Media type and image key of a document, from its file extension (".pdf" or "pdf").
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// The media type, as MimeTypesMap knows it; "application/octet-stream" when it doesn't.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeTypesMap.GetMimeType("document." + extension.TrimStart('.'));
        }

        /// <summary>
        /// The image key shown for the document: "Document" followed by the extension in capitals, e.g.
        /// "DocumentPDF".
        /// </summary>
        public static string GetDocumentImageKey(string extension)
        {
            return "Document" + extension.TrimStart('.').ToUpperInvariant();
        }
    }
}
