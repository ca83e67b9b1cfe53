/*
 * X11 authentication choices: Default 0, MIT-MAGIC-COOKIE-1 as 1, XDM-AUTHORIZATION-1 as 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum X11AuthenticationProtocol
    {
        Default = 0,
        MITMagicCookie1 = 1,
        XDMAuthorization1 = 2,
    }
}
