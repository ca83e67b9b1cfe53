/*
 * Bell modes numbered 0 to 3; Default 0 is a separate value from None 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalBellMode
    {
        Default = 0,
        None = 1,
        Sound = 2,
        Visual = 3,
    }
}
