/*
 * Extends QueryArguments with one nullable IgnoreWarnings flag, so null is distinct from false.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    using Daldevel.Hub.Interoperability.Common.Attributes;

    [Serializable]
    [AngularModelGenerator]
    public class UpdateEntryQueryArguments : QueryArguments
    {
        public bool? IgnoreWarnings { get; set; }
    }
}
