using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent a document and his associated metadata.
    /// </summary>
    [AngularModelGenerator]
    public class AssetDocumentWithContent
    {
        /// <summary>
        /// Unlike AssetDocument, Content here holds raw bytes and may be null.
        /// </summary>
        public AssetDocumentWithContent()
        {
            Filename = string.Empty;
            MediaType = string.Empty;
        }

        /// <summary>
        /// Gets or sets the document content as a base64 serialized stream.
        /// </summary>
        public byte[]? Content { get; set; }

        /// <summary>
        /// Gets or sets the document filename with the extension
        /// </summary>
        public string Filename { get; set; }

       /// <summary>
       /// Gets the media type of the document.
       /// </summary>
       public string MediaType { get; set; }
    }
}
