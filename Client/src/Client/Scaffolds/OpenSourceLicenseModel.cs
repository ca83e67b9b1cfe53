using System.IO;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// A row of the About window's open-source list: the library's name, its site and the full path of its licence
    /// file (null when it has none).
    /// </summary>
    public class OpenSourceLicenseModel : NSObject
    {
        private readonly OpenSourceLicense _license;

        public OpenSourceLicenseModel(OpenSourceLicense license)
        {
            _license = license;
        }

        [Export("Name")]
        public string Name => _license.Name;

        [Export("WebLink")]
        public string WebLink => _license.Website;

        [Export("FullPath")]
        public string FullPath => string.IsNullOrEmpty(_license.LicenseFileName) ? null : Path.GetFullPath(_license.LicenseFileName);
    }
}
