using System;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents a single search result when calling SearchEntries
    /// </summary>
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularModelMetadata.Constructor })]
    public class SearchEntrySummary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchEntrySummary"/> class.
        /// </summary>
        public SearchEntrySummary()
        {
            // Text members start as empty strings to match the [DefaultValue("")] attributes, so
            // serialisers that omit default values skip unset names.
            RepositoryName = string.Empty;
            EntryName = string.Empty;
            EntryDescription = string.Empty;
            EntryDefinitionKey = string.Empty;
        }

        /// <summary>
        /// Repository ID
        /// </summary>
        public Guid RepositoryID { get; set; }

        /// <summary>
        /// Entry ID
        /// </summary>
        public Guid EntryID { get; set; }

        /// <summary>
        /// Repository name
        /// </summary>
        [DefaultValue("")]
        public string RepositoryName { get; set; }

        /// <summary>
        /// Entry name
        /// </summary>
        [DefaultValue("")]
        public string EntryName { get; set; }
                
        /// <summary>
        /// Entry description
        /// </summary>
        [DefaultValue("")]
        public string EntryDescription { get; set; }

        /// <summary>
        /// Entry definition type
        /// </summary>
        [DefaultValue("")]
        public string EntryDefinitionKey { get; set; }

    }
}
