/*
 * Keypad mode: Default 0, then Enable 1 and Disable 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalKeypadMode
    {
        Default = 0,
        Enable = 1,
        Disable = 2,
    }
}
