/*
 * Email authentication methods with fixed numbers 0 to 4; Password comes last at 4.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum EmailAuthenticationType
    {
        AppleToken = 0,
        HTTPMD5Digest = 1,
        MD5ChallengeResponse = 2,
        NTLM = 3,
        Password = 4
    }
}
