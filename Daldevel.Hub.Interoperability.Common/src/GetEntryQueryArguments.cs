using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// The arguments available when retrieving an entry
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class GetEntryQueryArguments : QueryArguments
    {
        /// <summary>
        /// Indicates if the call should ignore sensitive properties
        /// </summary>
        public bool? IgnoreSensitiveProperties { get; set; }

        /// <summary>
        /// Indicates if the call should ignore warnings
        /// </summary>
        public object IgnoreWarnings { get; set; }
    }
}
