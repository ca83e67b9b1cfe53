using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Represents a parent element of an entry or folder. For internal use only.
    /// </summary
    [AngularModelGenerator(Includes = new int[] { 4 })]
    [Serializable]
    public class AssetElementSummary
    {
        /// <summary>
        /// Gets the matching entry, if any. For internal use only.
        /// </summary>
        public AssetEntrySummary? Entry { get; set; }

        /// <summary>
        /// Gets the matching folder, if any. For internal use only.
        /// </summary>
        public AssetFolderSummary? Folder { get; set; }
    }
}
