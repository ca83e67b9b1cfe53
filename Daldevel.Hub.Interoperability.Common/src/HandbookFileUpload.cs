using System;
using Newtonsoft.Json;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Class HandbookFileUpload, used to upload a file inside a handbook.
    /// </summary>
    [AngularModelGenerator]
    public class HandbookFileUpload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HandbookFileUpload"/> class.
        /// </summary>
        public HandbookFileUpload()
        {
            // All members are set to empty values rather than null, so a default instance
            // serialises without nulls.
            HandbookId = Guid.Empty;
            Title = String.Empty;
            ContentBase64 = String.Empty;
            FileName = String.Empty;
        }

        /// <summary>
        /// Gets or sets the content base64.
        /// </summary>
        /// <value>The content base64.</value>
        public string ContentBase64 { get; set; }

        /// <summary>
        /// Gets or sets the handbook identifier.
        /// </summary>
        /// <value>The handbook identifier.</value>
        public Guid HandbookId { get; set; }


        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
    }
}
