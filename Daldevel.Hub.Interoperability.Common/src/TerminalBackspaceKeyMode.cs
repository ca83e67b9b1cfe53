/*
 * Backspace key codes: Default 0, Control-H 1, Control-? 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalBackspaceKeyMode
    {
        Default = 0,
        ControlH = 1,
        ControlQuestionMark = 2,
    }
}
