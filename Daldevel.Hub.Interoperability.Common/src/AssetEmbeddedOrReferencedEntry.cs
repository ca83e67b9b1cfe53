using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents a field containing an embedded or referenced entry.
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetEmbeddedOrReferencedEntry : ICloneableForSerialization
    {
        /// <summary>
        /// Gets the embedded entry.
        /// </summary>
        public AssetEmbeddedEntry? EmbeddedEntry { get; set; }

        /// <summary>
        /// Gets the referenced entry.
        /// </summary>
        public AssetEntrySummary? ReferencedEntry { get; set; }

        /// <summary>
        /// Create a copy of an asset reference or embedded entry object.
        /// </summary>
        /// <param name="ignoreImmutableProperties">Copy the referenced entry but really only take his ID</returns>
        public AssetEmbeddedOrReferencedEntry CloneForSerialization(bool ignoreImmutableProperties)
        {
            // If both are set, only the embedded entry is cloned and the reference is dropped.
            AssetEmbeddedEntry? cloneEmbedded = null;
            AssetEntrySummary? cloneSummary = null;

            if (this.EmbeddedEntry != null)
            {
                cloneEmbedded = this.EmbeddedEntry.CloneForSerialization(ignoreImmutableProperties);
            }
            else if (this.ReferencedEntry != null)
            {
                // A referenced entry is sent by ID only; its name and other summary fields are not
                // copied.
                cloneSummary = new AssetEntrySummary()
                {
                    ID = this.ReferencedEntry.ID,
                };
            }

            return new AssetEmbeddedOrReferencedEntry()
            {
                EmbeddedEntry = cloneEmbedded,
                ReferencedEntry = cloneSummary,
            };
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }
}
