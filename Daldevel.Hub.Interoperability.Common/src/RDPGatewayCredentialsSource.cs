/*
 * Gateway credential sources; the numbers skip 2 and 3, so AskMeLater is 4 and GatewayAccessToken
 * 5.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPGatewayCredentialsSource
    {
        UserPassword = 0,
        Smartcard = 1,
        AskMeLater = 4,
        GatewayAccessToken = 5
    }
}
