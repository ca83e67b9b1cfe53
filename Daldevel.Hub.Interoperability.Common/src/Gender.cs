/*
 * Gender choices; Unspecified is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum Gender
    {
        Unspecified = 0,
        Male = 1,
        Female = 2,
    }
}
