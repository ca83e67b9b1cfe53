using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Managers;
using License = Daldevel.RemoteDesktopManager.Business.Licenses.License;
using LicenseManager = Daldevel.RemoteDesktopManager.Managers.LicenseManager;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A licence serial that a data source holds for its users. What the licence allows comes from
    /// its serial (License) and is only trusted once the serial verifies, which no serial does
    /// without the product keys.
    /// </summary>
    [Serializable]
    public partial class DataSourceLicense
    {
        private License license;

        public DataSourceLicense()
        {
            this.ID = Guid.NewGuid();
        }

        public DataSourceLicense(string serial) : this()
        {
            this.Serial = serial;
        }

        public DataSourceLicense(string serial, LicoriceLicense licorice) : this(serial)
        {
            this.EndDate = licorice?.ExpirationDate;
        }

        public DataSourceLicense(string serial, JwtLicense jwtLicense) : this(serial)
        {
            this.SerialJwt = jwtLicense?.Token;
            this.EndDate = jwtLicense?.ExpirationDate;
            this.IsSubscription = jwtLicense?.IsSubscription ?? false;
        }

        /// <summary>
        /// The count of users holding this licence, kept for the cache ID it was counted under.
        /// </summary>
        [XmlIgnore]
        public int? ActiveUsersCount { get; set; }

        [XmlIgnore]
        public string ActiveUsersCountCacheID { get; set; }

        public int Count => this.License.Count;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        public DateTime? EndDate { get; set; }

        public bool ExpiringSoon => !this.IsExpired && this.EndDate.HasValue && this.EndDate.Value < DateTime.Now.AddDays(License.ExpiringSoonDays);

        public Guid ID { get; set; }

        public bool IsAutoAssigned { get; set; }

        public bool IsExpired => (this.EndDate.HasValue && this.EndDate.Value < DateTime.Now) || this.License.IsExpired;

        public bool IsModule => this.ProductName == ProductLicense.ProductNames.PAM;

        public bool IsRemoteDesktopManager => this.ProductName == ProductLicense.ProductNames.RemoteDesktopManager;

        public bool IsSubscription { get; set; }

        /// <summary>
        /// Site, country and global licences have no user limit.
        /// </summary>
        public bool IsUnlimited => this.License.IsSite || this.License.IsCountry || this.License.IsGlobal;

        public bool IsValid => this.License.IsValid && !RegistrationCommonManager.IsBlackListed(this.Serial);

        [XmlIgnore]
        public License License => this.license ??= License.ExtractKey(this.Serial);

        public int MaximumUsers => this.IsUnlimited ? int.MaxValue : this.Count;

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        public ProductLicense.ProductNames ProductName => this.License.ProductName;

        public string Serial
        {
            get => this.serial;
            set
            {
                this.serial = value;
                this.license = null;
            }
        }

        private string serial;

        public string SerialJwt { get; set; }

        /// <summary>
        /// The users the data source has assigned this serial to.
        /// </summary>
        public int GetActiveUserCount(BaseConnectionDataSource dataSource = null)
        {
            var engine = (dataSource ?? ConnectionManager.DataSource)?.Engine;
            return Math.Max(0, LicenseManager.GetLicenseUserCount(engine, this.Serial ?? string.Empty));
        }

        public bool IsMaximumUsersReached()
        {
            return !this.IsUnlimited && (this.ActiveUsersCount ?? this.GetActiveUserCount()) >= this.MaximumUsers;
        }
    }
}
