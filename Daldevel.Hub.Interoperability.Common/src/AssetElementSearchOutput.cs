using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// AncestorFolders also sets the ParentFolderIDs bit, so asking for ancestors always implies
    /// the parent IDs.
    /// </summary>
    [Flags]
    [AngularModelGenerator]
    public enum AssetElementSearchOutput : int
    {
        /// <summary>
        /// Exclude SearchParentFolderIDs and SearchAncestorFolders.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Provide the search parent folder ID.
        /// </summary>
        ParentFolderIDs = 0x01,

        /// <summary>
        /// Provide the search ancestor folders.
        /// </summary>
        AncestorFolders = ParentFolderIDs | 0x02
    }
}
