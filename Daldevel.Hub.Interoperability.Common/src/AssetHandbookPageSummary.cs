using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent summary of a handbook page
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetHandbookPageSummary
    {
        // Has no Content, so a page listing does not carry page bodies; it has no clone method.
        public AssetHandbookPageSummary()
        {
            // Title starts empty to match its DefaultValue("").
            Title = string.Empty;
        }

        /// <summary>
        /// Gets the user who created the page in Coordinator. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the page has been created in Coordinator. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets the content format of the file.
        /// </summary>
        public AssetHandbookPageFormat Format { get; set; }

        /// <summary>
        /// Gets the ID of the file. For internal use only.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets the user who lastly modified the page in Coordinator. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the file has been lastly modified in Coordinator. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets the title of the handbook page
        /// </summary>
        [DefaultValue("")]
        public string Title { get; set; }
    }
}
