using Daldevel.Hub.Interoperability.Common.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents an entry asset.
    /// </summary>
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetEntry : ICloneableForSerialization
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetEntry" /> class.
        /// </summary>
        /// <param name="name">The entry name. Can be null.</param>
        /// <param name="entryDefinitionKey">The entry definition key. Can be null.</param>
        public AssetEntry(string name, string entryDefinitionKey)
        {
            // Every collection and string starts non-null; a null name or key becomes empty.
            Credentials = new AssetCredentials();
            Description = string.Empty;
            HasAttachment = 0;
            HasDocumentation = 0;
            EntryDefinitionKey = entryDefinitionKey ?? string.Empty;
            Name = name ?? string.Empty;
            Properties = new AssetProperty[0];
            SecurityRightKeys = new string[0];
            Tags = new string[0];
        }

        /// <summary>
        /// Empty constructor (force json deserialization instead of very slow runtime reflection).
        /// </summary>
        public AssetEntry() : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Gets the user who created the entry. For internal use only.
        /// </summary>
        public AssetUserID? CreatedBy { get; set; }

        /// <summary>
        /// Gets the date at which the entry has been created in Coordinator. For internal use only.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the credentials of the entry.
        /// </summary>
        [EmptyObjectDefaultValue]
        public AssetCredentials Credentials { get; set; }

        /// <summary>
        /// Gets or sets the document content.
        /// </summary>
        [JsonIgnore]
        public AssetDocumentWithContent DocumentWithContent { get; set; }

        /// <summary>
        /// Gets the description of the entry.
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
        /// Gets or sets the document only if needed. It gets his content populated only on the getter endpoint of a document.
        /// </summary>
        public AssetDocument? Document { get; set; } = null;

        /// <summary>
        /// Gets the entry definition key. An entry definition specifies the properties of an entry and their types.
        /// </summary>
        [DefaultValue("")]
        public string EntryDefinitionKey { get; set; }

        /// <summary>
        /// Gets a value indicating if the entry has a document.
        /// </summary>
        public bool HasDocument => Document != null && String.IsNullOrEmpty(Document.Content) == false;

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
        /// Gets the user who lastly modified the entry. For internal use only.
        /// </summary>
        public AssetUserID? ModifiedBy { get; set; }

        /// <summary>
        /// Gets the date at which the entry has been lastly modified in the Coordinator. For internal use only.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets the name of the entry.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the ID of the parent folder. For internal use only.
        /// </summary>
        public Guid? ParentFolderID { get; set; }

        /// <summary>
        /// Gets the properties of the entry. A property is a key/value pair where the key defines the field type and the value contains the field value/s. These properties must match the entry definition referenced by EntryDefinitionKey.
        /// </summary>
        public AssetProperty[] Properties { get; set; }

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
        public string[] Tags { get; set; }

        /// <summary>
        /// Create a copy of an asset entry object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">If true the clone will not copy the EntryDefinitionKey or the ID properties</returns>
        public AssetEntry CloneForSerialization(bool ignoreImmutableProperties)
        {
            // Null credentials stay null instead of becoming a new empty object.
            AssetCredentials credentials = null;
            if (Credentials != null)
            {
                credentials = Credentials.CloneForSerialization(ignoreImmutableProperties);
            }

            AssetProperty[]? properties = null;
            if (this.Properties != null && this.Properties.Length > 0)
            {
                properties = new AssetProperty[this.Properties.Length];
                for (int i = 0; i < this.Properties.Length; i++)
                {
                    AssetProperty property = this.Properties[i];
                    if (property != null)
                    {
                        // Properties are cloned one by one, and null slots are kept.
                        property = property.CloneForSerialization(ignoreImmutableProperties);
                    }
                    properties[i] = property;
                }
            }

            // Tags and Document are shared by reference with the source, not copied; audit fields
            // and ParentFolderID are not carried over.
            var assetEntry = new AssetEntry()
            {
                Credentials = credentials,
                Description = this.Description,
                ImageKey = this.ImageKey,
                Name = this.Name,
                Properties = properties,
                SortPriority = this.SortPriority,
                Tags = this.Tags,
                Document = this.Document
            };

            // When ignoreImmutableProperties is true, ID stays Guid.Empty and the definition key
            // stays empty, so updates cannot change them.
            if (!ignoreImmutableProperties)
            {
                assetEntry.EntryDefinitionKey = this.EntryDefinitionKey;
                assetEntry.ID = this.ID;
            }

            return assetEntry;
        }

        // Sensitive values are cleared in place, and HasSensitiveData records that they were
        // there. Calling this throws if Properties is null, and a null element inside it also
        // throws.
        public void CleanSensitiveData()
        {
            foreach (var property in Properties)
            {
                // A sensitive property with no values is left untouched, so its flag stays unset.
                if (property.IsSensitive && property.StringValues?.Length > 0)
                {
                    property.HasSensitiveData = true;
                    property.StringValues = null;
                }
            }
        }

        public bool ShouldSerializeProperties() => (this.Properties?.Length ?? 0) > 0;

        public bool ShouldSerializeSecurityRightKeys() => (this.SecurityRightKeys?.Length ?? 0) > 0;

        public bool ShouldSerializeTags() => (this.Tags?.Length ?? 0) > 0;

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
