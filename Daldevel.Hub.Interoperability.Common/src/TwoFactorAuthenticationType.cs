/*
 * Two-factor methods numbered 0 to 12; Google shares GoogleAuthenticator's 1.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum TwoFactorAuthenticationType
    {
        None = 0,
        GoogleAuthenticator = 1,
        Yubikey = 2,
        Email = 3,
        Sms = 4,
        Duo = 5,
        SafeNet = 6,
        AuthAnvil = 7,
        AzureMFA = 8,
        Radius = 9,
        VascoSoap = 10,
        MDDC = 11,

        // Names the Hub's sign-in factors map to.
        Google = GoogleAuthenticator,
        /// <summary>
        /// Lucid is 11, the same value as MDDC, so the two are interchangeable and ToString may
        /// print either.
        /// </summary>
        Lucid = 11,
        Fido2 = 12,
    }
}
