using System;

namespace Daldevel.RemoteDesktopManager.Business.Licenses
{
    /// <summary>
    /// A licence given as a signed token. The key that verifies the token's signature is not part
    /// of this source, so a token's licence is never valid.
    /// </summary>
    public sealed class JwtLicense
    {
        public JwtLicense(string token)
        {
            this.Token = token ?? string.Empty;
        }

        public DateTime? ExpirationDate { get; private set; }

        public bool IsExpired => this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now;

        public bool IsSubscription { get; private set; }

        public bool IsValid => false;

        public string ProductLicenseName { get; private set; } = string.Empty;

        public string Serial { get; private set; } = string.Empty;

        public string Token { get; }
    }
}
