/*
 * Six security categories numbered 1 to 6; the default value 0 matches none of them.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum AssetSecurityCategory : int
    {
        General = 1,
        Security = 2,
        Attachments = 3,
        Handbooks = 4,
        Auditing = 5,
        Definitions = 6
    }
}
