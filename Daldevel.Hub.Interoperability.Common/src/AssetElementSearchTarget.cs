using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default (0) and All (3) are documented alike; All is the OR of Entries and Folders, so
    /// HasFlag(All) needs both bits set.
    /// </summary>
    [Flags]
    [AngularModelGenerator]
    public enum AssetElementSearchTarget : int
    {
        /// <summary>
        /// Include both entries and folders.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Include both entries and folders.
        /// </summary>
        All = AssetElementSearchTarget.Entries | AssetElementSearchTarget.Folders,

        /// <summary>
        /// Include only entries.
        /// </summary>
        Entries = 0x01,

        /// <summary>
        /// Include only folders.
        /// </summary>
        Folders = 0x02
    }
}
