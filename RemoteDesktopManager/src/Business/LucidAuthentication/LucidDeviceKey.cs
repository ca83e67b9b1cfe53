using System;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    /// <summary>
    /// This device's key: the sign-in service keeps the user's private key encrypted with it (under its id), so the
    /// device can sign in again without the user. A new instance holds a new random 256-bit key (Base64Url).
    /// </summary>
    public class LucidDeviceKey
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string Key { get; set; } = Daldevel.Cryptography.Utils.EncodeToBase64UrlString(RandomNumberGenerator.GetBytes(32));
    }
}
