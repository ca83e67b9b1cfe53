using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// A data source licence as the licence pages show and edit it; the serial is written straight into the wrapped
    /// licence.
    /// </summary>
    public class DataSourceLicenseModel : NSObject
    {
        public DataSourceLicenseModel(DataSourceLicense dataSourceLicense)
        {
            DataSourceLicense = dataSourceLicense;
        }

        public DataSourceLicense DataSourceLicense { get; }

        [Export("Serial")]
        public string Serial
        {
            get => DataSourceLicense.Serial ?? string.Empty;
            set
            {
                WillChangeValue("Serial");
                DataSourceLicense.Serial = value;
                DidChangeValue("Serial");
            }
        }

        public bool IsExpired => DataSourceLicense.IsExpired;

        public bool IsInfinit => DataSourceLicense.IsInfinit;

        public bool IsSubscription => DataSourceLicense.IsSubscription;

        public bool IsValid => DataSourceLicense.IsValid;
    }
}
