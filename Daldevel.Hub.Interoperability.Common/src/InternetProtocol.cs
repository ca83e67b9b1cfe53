/*
 * IP version choice with fixed numbers; Default, 0, comes before IPv4 and IPv6.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum InternetProtocol
    {
        Default = 0,
        IPv4 = 1,
        IPv6 = 2
    }
}
