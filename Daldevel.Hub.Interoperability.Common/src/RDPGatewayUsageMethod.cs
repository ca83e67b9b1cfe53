/*
 * Gateway usage methods numbered 0 to 4; ProxyModeNoneDirect at 0 is the value an unset field
 * holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPGatewayUsageMethod
    {
        ProxyModeNoneDirect = 0,
        ModeDirect = 1,
        ProxyModeDetect = 2,
        ProxyModeDefault = 3,
        NoneDetect = 4
    }
}
