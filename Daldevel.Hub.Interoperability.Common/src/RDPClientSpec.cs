/*
 * RDP client profiles numbered 0 to 3; Default is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPClientSpec
    {
        Default = 0,
        FullMode = 1,
        ThinClientMode = 2,
        SmallCacheMode = 3
    }
}
