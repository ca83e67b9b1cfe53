/*
 * Local echo: Default 0, Auto 1, On 2, Off 3.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalLocalEcho
    {
        Default = 0,
        Auto = 1,
        On = 2,
        Off = 3,
    }
}
