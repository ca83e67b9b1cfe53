using System;

namespace Daldevel.RemoteDesktopManager.Business.Licenses
{
    /// <summary>
    /// A licence read from a signed serial. The key that verifies serials is not part of this
    /// source, so no serial verifies: Create answers null for every serial, as it does for one that
    /// cannot be read.
    /// </summary>
    public sealed class LicoriceLicense
    {
        private LicoriceLicense()
        {
        }

        public DateTime? ExpirationDate { get; private set; }

        public ProductLicense.ProductNames ProductName { get; private set; }

        public ProductLicense.ProductTypes ProductType { get; private set; }

        public static LicoriceLicense Create(string serial)
        {
            return null;
        }

        public bool IsExpired()
        {
            return this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now;
        }

        public bool IsExpiringSoon()
        {
            return !this.IsExpired() && this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now.AddDays(License.ExpiringSoonDays);
        }
    }
}
