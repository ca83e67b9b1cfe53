using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// The arguments available when requesting a folder
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class GetFolderQueryArguments : QueryArguments
    {
        /// <summary>
        /// Indicates if the call should ignore sensitive properties
        /// </summary>
        public bool? IgnoreSensitiveProperties { get; set; }
    }
}
