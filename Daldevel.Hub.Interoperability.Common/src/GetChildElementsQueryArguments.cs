using System;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// The arguments available when retrieving child elements
    /// </summary>
    [Serializable]
    [AngularModelGenerator]
    public class GetChildElementsQueryArguments : QueryArguments
    {
        /// <summary>
        /// The search target
        /// </summary>
        public AssetElementSearchTarget? Target { get; set; }

        /// <summary>
        /// Only search elements matching the key amongst the valid definitions for the element type (ex: ["PopularConnection","Default"])
        /// </summary>
        public string[] EntryDefinitionKeys { get; set; }
    }
}
