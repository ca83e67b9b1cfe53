/*
 * Cursor blink setting: Default 0, then On 1 and Off 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalCursorBlink
    {
        Default = 0,
        On = 1,
        Off = 2,
    }
}
