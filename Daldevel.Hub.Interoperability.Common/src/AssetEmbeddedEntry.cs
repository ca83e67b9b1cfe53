using Daldevel.Hub.Interoperability.Common.Attributes;
using System;
using System.ComponentModel;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents the definition and values of an entry directly embedded in an asset (used by AssetFolder and AssetView). The EntryDefinition can be null which means the entry in embedded in a View which select and use the correct entry definition for the folder
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetEmbeddedEntry : ICloneableForSerialization
    {
        /// <summary>
        /// Entry definition constructor (required by entry properties serializer)
        /// </summary>
        public AssetEmbeddedEntry()
        {
            // The key is empty when the entry lives in a view that chooses the definition itself.
            EntryDefinitionKey = string.Empty;
            Properties = new AssetProperty[0];
        }

        /// <summary>
        /// Gets the entry definition key. An entry definition specifies the properties of an entry and their types.
        /// </summary>
        [DefaultValue("")]
        public string EntryDefinitionKey { get; set; }

        /// <summary>
        /// Gets the entry properties. A property is a key/value pair where the key defines the field type and the value contains the field value/s.
        /// </summary>
        public AssetProperty[] Properties { get; set; }

        /// <summary>
        /// Create a copy of an asset embedded entry object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Property has no effects</returns>
        public AssetEmbeddedEntry CloneForSerialization(bool ignoreImmutableProperties)
        {
            // An empty property list becomes null on the clone, and ShouldSerializeProperties then
            // omits it.
            AssetProperty[]? clonedProperties = null;

            if (this.Properties != null && this.Properties.Length > 0)
            {
                clonedProperties = new AssetProperty[Properties.Length];
                for (int i = 0; i < this.Properties.Length; i++)
                {
                    AssetProperty property = this.Properties[i];
                    if (property != null)
                    {
                        // Each non-null property is cloned on its own; null slots are kept at the
                        // same index.
                        property = property.CloneForSerialization(ignoreImmutableProperties);
                    }
                    clonedProperties[i] = property;
                }
            }

            return new AssetEmbeddedEntry()
            {
                EntryDefinitionKey = this.EntryDefinitionKey,
                Properties = clonedProperties,
            };
        }

        public bool ShouldSerializeProperties() => (this.Properties != null && this.Properties.Length > 0);

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
