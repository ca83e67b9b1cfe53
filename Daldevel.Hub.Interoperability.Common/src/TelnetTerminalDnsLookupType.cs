/*
 * DNS lookup choice: Automatic 0, Yes 1, No 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TelnetTerminalDnsLookupType
    {
        Automatic = 0,
        Yes = 1,
        No = 2,
    }
}
