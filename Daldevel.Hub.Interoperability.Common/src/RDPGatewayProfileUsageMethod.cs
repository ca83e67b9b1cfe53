/*
 * Whether the gateway profile is used by default (0) or explicitly (1).
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPGatewayProfileUsageMethod
    {
        Default = 0,
        Explicit = 1
    }
}
