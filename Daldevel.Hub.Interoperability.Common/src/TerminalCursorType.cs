/*
 * Cursor shapes numbered 0 to 3; Default is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalCursorType
    {
        Default = 0,
        Block = 1,
        Underline = 2,
        VerticalLine = 3,
    }
}
