using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Default (0) and None (1) are both documented as excluding the path; only Path adds it.
    /// </summary>
    [Flags]
    [AngularModelGenerator]
    public enum AssetElementSearchInclude : int
    {
        /// <summary>
        /// Exclude SearchPath.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Exclude SearchPath.
        /// </summary>
        None = 0x01,

        /// <summary>
        /// Include SearchPath.
        /// </summary>
        Path = 0x02
    }
}
