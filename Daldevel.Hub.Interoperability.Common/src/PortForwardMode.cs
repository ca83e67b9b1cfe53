/*
 * Port forward kinds with fixed numbers: Local 0, Remote 1, Dynamic 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum PortForwardMode
    {
        Local = 0,
        Remote = 1,
        Dynamic = 2,
    }
}
