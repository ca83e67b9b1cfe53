using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents a folder asset. A folder is used to hierarchize other folders and entries. Folders and entries can be thought of as files and directories in a file system.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetFolder : ICloneableForSerialization
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetFolder" /> class.
        /// </summary>
        /// <param name="name">The folder name. Can be null.</param>
        public AssetFolder(string name)
        {
            // A null name becomes empty; credentials start as a new empty object.
            Credentials = new AssetCredentials();
            Description = string.Empty;
            Name = name ?? string.Empty;
            SecurityRightKeys = new string[0];
            Tags = new string[0];
        }

        public AssetFolder() : this(string.Empty)
        {
        }

        /// <summary>
        /// Gets the ID of the root folder of a data store. For internal use only.
        /// </summary>
        public static Guid RootFolderID => new Guid("88E0F05F-02F5-4578-9D26-CC06864F89B8");

        /// <summary>
        /// Gets the user who created the folder. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the folder has been created in Coordinator. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the credentials to use when connecting to an entry hosted in this folder.
        /// </summary>
        [EmptyObjectDefaultValue]
        public AssetCredentials Credentials { get; set; }

        /// <summary>
        /// Gets or sets the description of the folder.
        /// </summary>
        [DefaultValue("")]
        public string Description { get; set; }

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
        /// Gets the user who lastly modified the folder. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the folder has been lastly modified in Coordinator. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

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

        /// <summary>
        /// Create a copy of an asset folder object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">If true the clone will not copy the ID</returns>
        public AssetFolder CloneForSerialization(bool ignoreImmutableProperties)
        {
            // Null credentials and a null embedded entry stay null on the clone.
            AssetCredentials credentials = null;
            if (Credentials != null)
                credentials = Credentials.CloneForSerialization(ignoreImmutableProperties);

            AssetEmbeddedEntry entry = null;
            if (EmbeddedEntry != null)
                entry = EmbeddedEntry.CloneForSerialization(ignoreImmutableProperties);

            // Tags are shared by reference; ParentFolderID and audit fields are not copied, so a
            // clone alone does not move a folder.
            var folder = new AssetFolder()
            {
                Credentials = credentials,
                Description = Description,
                EmbeddedEntry = entry,
                ImageKey = ImageKey,
                Name = Name,
                SortPriority = SortPriority,
                Tags = this.Tags,
            };

            // When ignoreImmutableProperties is true, ID stays Guid.Empty.
            if (!ignoreImmutableProperties)
            {
                folder.ID = this.ID;
            }

            return folder;
        }

        public bool ShouldSerializeSecurityRightKeys() => (this.SecurityRightKeys?.Length ?? 0) > 0;

        public bool ShouldSerializeTags() => (this.Tags?.Length ?? 0) > 0;

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
