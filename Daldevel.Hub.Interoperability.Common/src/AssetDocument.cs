using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent a document and his associated metadata.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetDocument
    {
        // Content and Filename have no default and may be null after construction.
        public AssetDocument()
        {
            Extension = string.Empty;
            MediaType = string.Empty;
        }

        /// <summary>
        /// Gets or sets the document content as a base64 serialized stream.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the document filename
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets the user who created the document. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the document has been created in Coordinator. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets the document extension.
        /// </summary>
        [DefaultValue("")]
        public string Extension { get; set; }

        /// <summary>
        /// Gets the media type of the document.
        /// </summary>
        [DefaultValue("")]
        public string MediaType { get; set; }

        /// <summary>
        /// Gets the user who lastly modified the document. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the document has been lastly modified in Coordinator. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets the size in bytes of the document.
        /// </summary>
        public int Size { get; set; }
    }
}
