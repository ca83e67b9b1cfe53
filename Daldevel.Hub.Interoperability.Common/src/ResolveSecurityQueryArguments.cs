using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Class ResolveSecurityArguments.
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class ResolveSecurityQueryArguments : QueryArguments
    {
        /// <summary>
        /// Gets or sets the user identifier.  If null, uses current logged in user.
        /// </summary>
        public Guid? UserID { get; set; }
    }
}
