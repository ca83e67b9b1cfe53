/*
 * Query arguments for creating a folder, with an optional IgnoreWarnings flag.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [Attributes.AngularModelGenerator]
    public class CreateFolderQueryArguments : QueryArguments
    {
        public bool? IgnoreWarnings { get; set; }
    }
}
