/*
 * Function-key sequence styles numbered 0 to 6; Default is 0, then EscN through SCO.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TerminalFunctionKeysMode
    {
        Default = 0,
        EscN = 1,
        Linux = 2,
        XtermR6 = 3,
        VT400 = 4,
        VT100Plus = 5,
        SCO = 6,
    }
}
