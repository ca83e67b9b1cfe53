/*
 * Ways to log off an RDP session, numbered 0 to 4; Default is 0.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPLogOffMethod
    {
        Default = 0,
        Automatic = 1,
        RDMAgent = 2,
        WMI = 3,
        Macro = 4
    }
}
