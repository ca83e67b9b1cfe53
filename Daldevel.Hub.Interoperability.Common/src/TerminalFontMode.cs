/*
 * Font choice: DefaultFont shares Default's 0 and ConnectionFont shares Override's 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalFontMode
    {
        Default = 0,
        Override = 1,
        DefaultFont = Default,
        ConnectionFont = Override,
    }
}
