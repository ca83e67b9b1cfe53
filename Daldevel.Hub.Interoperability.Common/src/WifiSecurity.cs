/*
 * Wi-Fi security types numbered 0 to 4; None is 0, the value an unset field holds.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum WifiSecurity
    {
        None = 0,
        WEP = 1,
        WPA = 2,
        WPA2Personal = 3,
        WPA2Enterprise = 4,
    }
}
