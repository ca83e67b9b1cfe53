/*
 * RDP target kinds: Normal 0, Azure 1, HyperV 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPType
    {
        Normal = 0,
        Azure = 1,
        HyperV = 2,
    }
}
