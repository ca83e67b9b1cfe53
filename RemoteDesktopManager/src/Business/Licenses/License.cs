using System;

namespace Daldevel.RemoteDesktopManager.Business.Licenses
{
    /// <summary>
    /// What a serial says about its licence. Reading it needs the product keys, which are not part
    /// of this source: every serial gives an unverified licence (no product, no users, not valid),
    /// and Match never succeeds.
    /// </summary>
    public sealed class License
    {
        /// <summary>
        /// A licence ending within this many days is expiring soon.
        /// </summary>
        public const int ExpiringSoonDays = 30;

        private License(string serial)
        {
            this.Serial = serial ?? string.Empty;
        }

        public int Count { get; private set; }

        public DateTime? ExpirationDate { get; private set; }

        public bool IsCountry => this.IsValid && this.Count == ProductLicense.COUNTRY_LICENSE_CAL_COUNT;

        public bool IsExpired => this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now;

        public bool IsGlobal => this.IsValid && this.Count == ProductLicense.GLOBAL_LICENSE_CAL_COUNT;

        public bool IsSite => this.IsValid && this.Count == ProductLicense.SITE_LICENSE_CAL_COUNT;

        /// <summary>
        /// Only a serial verified with the product keys is valid; none is here.
        /// </summary>
        public bool IsValid { get; private set; }

        public ProductLicense.ProductNames ProductName { get; private set; } = ProductLicense.ProductNames.Invalid;

        public ProductLicense.ProductTypes ProductType { get; private set; } = ProductLicense.ProductTypes.None;

        /// <summary>
        /// A free edition's key, which data source licences do not accept.
        /// </summary>
        public bool IsFree => this.ProductType == ProductLicense.ProductTypes.Free;

        public string Serial { get; }

        public static License ExtractKey(string serial)
        {
            return new License(serial);
        }

        /// <summary>
        /// Whether the serial was made with the named product key and IV. The keys are not here,
        /// so no serial matches.
        /// </summary>
        public bool Match(string keyName, string ivName)
        {
            return false;
        }
    }
}
