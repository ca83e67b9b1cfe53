/*
 * Cursor key mode: Default 0, Normal 1, Application 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalCursorKeyMode
    {
        Default = 0,
        Normal = 1,
        Application = 2,
    }
}
