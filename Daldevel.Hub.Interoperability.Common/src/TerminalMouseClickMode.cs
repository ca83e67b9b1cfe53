/*
 * Mouse click modes numbered 0 to 3; Default is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalMouseClickMode
    {
        Default = 0,
        Windows = 1,
        Compromise = 2,
        XTerm = 3,
    }
}
