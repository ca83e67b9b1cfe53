/*
 * Email authentication types in order, from AppleToken = 0 to Password = 4.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    [ProductFeatureTarget]
    public enum EmailAuthenticationType
    {
        AppleToken,
        HTTPMD5Digest,
        MD5ChallengeResponse,
        NTLM,
        Password,
    }
}
