using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents a folder, used when quick access required and not need for everything (used in search metadata tags).
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetFolderSummary
    {
        // ImageKey and Tags are not set here and may be null.
        public AssetFolderSummary()
        {
            Name = string.Empty;
            SecurityRightKeys = new string[0];
        }

        /// <summary>
        /// Gets or sets the embedded entry of the folder.
        /// </summary>
        public AssetEmbeddedEntry? EmbeddedEntry { get; set; }

        /// <summary>
        /// Gets the ID of the folder. For internal use only.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets the key of the image to show.
        /// </summary>
        [DefaultValue("")]
        public string ImageKey { get; set; }

        /// <summary>
        /// Gets or sets the name of the folder.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the ID of the parent folder. For internal use only.
        /// </summary>
        public Guid? ParentFolderID { get; set; }

        /// <summary>
        /// Gets the security rights. Not yet implemented; for internal use only.
        /// </summary>
        public string[] SecurityRightKeys { get; set; }

        /// <summary>
        /// Gets the sort priority. For internal use only.
        /// </summary>
        public int SortPriority { get; set; }

        /// <summary>
        /// Gets or sets the tags of the folder.
        /// </summary>
        public string[] Tags { get; set; }

        // Tags has no ShouldSerialize method and is written even when null.
        public bool ShouldSerializeSecurityRightKeys() => (this.SecurityRightKeys?.Length ?? 0) > 0;
    }
}
