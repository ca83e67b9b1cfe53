using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents an entry, used when quick access required and not need for everything (used in search metadata tags).
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetEntrySummary
    {
        // EntryDefinitionKey and ImageKey are not set here and may be null.
        public AssetEntrySummary()
        {
            Name = string.Empty;
            Description = string.Empty;
            HasAttachment = 0;
            HasDocumentation = 0;
            SecurityRightKeys = new string[0];
            Tags = new string[0];
        }

        /// <summary>
        /// Gets the entry definition key. An entry definition specifies the properties of an entry and their types.
        /// </summary>
        [DefaultValue("")]
        public string EntryDefinitionKey { get; set; }

        /// <summary>
        /// Gets the ID of the entry. For internal use only.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Gets the key of the image to show.
        /// </summary>
        [DefaultValue("")]
        public string ImageKey { get; set; }

        /// <summary>
        /// Gets the name of the entry.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the Description of the entry.
        /// </summary>
        [DefaultValue("")]
        public string Description { get; set; }

        /// <summary>
        /// Gets a flag that indicates if the entry has a document attachment.
        /// </summary>
        [DefaultValue(0)]
        public int HasDocumentation { get; set; } = 0;

        /// <summary>
        /// Gets a flag that indicates if the entry has attachments.
        /// </summary>
        [DefaultValue(0)]
        public int HasAttachment { get; set; } = 0;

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
        /// Gets the tags.
        /// </summary>
        public string[] Tags { get; set; } = new string[0];

        // Tags has no ShouldSerialize method, so an empty tag array is still written.
        public bool ShouldSerializeSecurityRightKeys() => (this.SecurityRightKeys?.Length ?? 0) > 0;
    }
}
