using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Class GetHandbookPageQueryArguments.
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class GetHandbookPageQueryArguments : QueryArguments
    {
        /// <summary>
        /// Gets or sets the ID of the handbook
        /// </summary>
        public Guid? HandbookID { get; set; }
    }
}
