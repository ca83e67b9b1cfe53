/*
 * Terminal proxy types numbered 0 to 7; Disabled shares None's 0 and HttpConnect shares Http's 3,
 * so ToString may print either name.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TelnetTerminalProxyType
    {
        None = 0,
        Socks4 = 1,
        Socks5 = 2,
        Http = 3,
        Telnet = 4,
        Local = 5,
        Disabled = None,
        HttpConnect = Http,
        HTTPS = 6,
        Wrap = 7,
    }
}
