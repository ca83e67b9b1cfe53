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

        /// <summary>
        /// What the token says of its product (a licence of this product or of one of its modules, a
        /// free or a client access licence, one that must stand alone in a data source) and the order
        /// code it was issued under. A token's claims are read only once it verifies, so none are here.
        /// </summary>
        public bool IsRdmOrChildProduct { get; private set; }

        public bool IsFree { get; private set; }

        public bool IsCal { get; private set; }

        public bool IsExclusive { get; private set; }

        public string OSC { get; private set; } = string.Empty;

        public bool IsValid => false;

        public string ProductLicenseName { get; private set; } = string.Empty;

        public string Serial { get; private set; } = string.Empty;

        public string Token { get; }
    }
}
