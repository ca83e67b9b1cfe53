using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent a handbook page
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetHandbookPage : ICloneableForSerialization
    {
        // Strings start empty so they match their DefaultValue("") attributes.
        public AssetHandbookPage()
        {
            Content = string.Empty;
            Title = string.Empty;
        }

        /// <summary>
        /// Gets the content of the handbook page
        /// </summary>
        [DefaultValue("")]
        public string Content { get; set; }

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

        public AssetHandbookPage CloneForSerialization(bool ignoreImmutableProperties)
        {
            // Content, format and title are copied; audit fields are never copied.
            var clone = new AssetHandbookPage() 
            { 
                Content = Content,
                Format = Format,
                Title = Title,
            };

            // When ignoreImmutableProperties is true, ID stays Guid.Empty so the page cannot be
            // moved to a different ID.
            if (!ignoreImmutableProperties)
            {
                clone.ID = ID;
            }
            return clone;
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
