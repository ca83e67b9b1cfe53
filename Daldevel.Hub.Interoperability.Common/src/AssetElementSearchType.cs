using Daldevel.Hub.Interoperability.Common.Attributes;
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// There is no zero member, so a default(int) value matches no search field.
    /// </summary>
    [Flags]
    [AngularModelGenerator]
    public enum AssetElementSearchType : int
    {
        /// <summary>
        /// Search in Name
        /// </summary>
        Name = 0x01,

        /// <summary>
        /// Search in Url
        /// </summary>
        Url = 0x02,

        /// <summary>
        /// Search in both Name and Url
        /// </summary>
        All = Name | Url
    }
}
