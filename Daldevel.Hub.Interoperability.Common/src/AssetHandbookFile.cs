using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represent a handbook file metadata
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetHandbookFile : ICloneableForSerialization
    {
        // Strings start empty so they match their DefaultValue("") attributes.
        public AssetHandbookFile()
        {
            FileExtension = string.Empty;
            MediaType = string.Empty;
            Name = string.Empty;
        }

        /// <summary>
        /// Gets the user who created the file in Coordinator. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the file has been created in Coordinator. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }


        /// <summary>
        /// Gets the file extension.
        /// </summary>
        [DefaultValue("")]
        public string FileExtension { get; set; }

        /// <summary>
        /// Gets the ID of the file. For internal use only.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets the media type of the file.
        /// </summary>
        [DefaultValue("")]
        public string MediaType { get; set; }

        /// <summary>
        /// Gets the user who lastly modified the file in Coordinator. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the file has been lastly modified in Coordinator. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets the file name with the extension
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the file size in bytes.
        /// </summary>
        public int Size { get; set; }

        // Only the name, and the ID when it is allowed, are copied; extension, media type and size
        // are not. This class returns object directly instead of a typed clone with an explicit
        // interface method.
        public object CloneForSerialization(bool ignoreImmutableProperties)
        {
            var clone = new AssetHandbookFile()
            {
                Name = Name,
            };

            // When ignoreImmutableProperties is true, ID stays Guid.Empty.
            if (!ignoreImmutableProperties)
            {
                clone.ID = ID;
            }

            return clone;
        }
    }
}
