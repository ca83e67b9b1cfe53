using System;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Class HandbookFileDownload, represents a file that can be downloaded from inside a local handbook.
    /// </summary>
    [AngularModelGenerator]
    public class HandbookFileDownload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HandbookFileDownload"/> class.
        /// </summary>
        public HandbookFileDownload()
        {
            // Defaults are empty strings and Guid.Empty so that no member starts out null.
            FileId = Guid.Empty;
            MediaType = String.Empty;
            ContentBase64 = String.Empty;
            FileName = String.Empty;
        }

        /// <summary>
        /// Gets or sets the content base64.
        /// </summary>
        /// <value>The content base64.</value>
        public string ContentBase64 { get; set; }

        /// <summary>
        /// Gets or sets the file identifier.
        /// </summary>
        /// <value>The file identifier.</value>
        public Guid FileId { get; set; }

        /// <summary>
        /// Gets or sets the type of the media.
        /// </summary>
        /// <value>The type of the media.</value>
        public string MediaType { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
    }
}
