/*
 * Log contents; Event is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalLogMode
    {
        Event = 0,
        AllPrintableOutput = 1,
    }
}
