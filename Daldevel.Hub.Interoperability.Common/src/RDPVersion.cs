/*
 * RDP versions; the numbers are positions, not version numbers, so RDP80 is 5 and Default, 7, sits
 * between RDP81 and FreeRDP.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPVersion
    {
        Unknown = 0,
        RDP50 = 1,
        RDP60 = 2,
        RDP61 = 3,
        RDP70 = 4,
        RDP80 = 5,
        RDP81 = 6,
        Default = 7,
        FreeRDP = 8,
        FreeRDP7 = 9,
    }
}
