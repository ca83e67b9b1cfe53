/*
 * Describes a third-party component and its licence: name, version, licence name and file, source
 * and modified-source links, usage notes and website.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OpenSourceLicense
    {
        /// <summary>
        /// Backing field for DownloadLink. It is never returned while it is null or empty.
        /// </summary>
        private string downloadLink;

        public string DownloadLink
        {
            // Falls back to Website when no download link is set. For example, after DownloadLink
            // = "", the getter returns Website.
            get
            {
                if (string.IsNullOrEmpty(this.downloadLink))
                {
                    return this.Website;
                }

                return this.downloadLink;
            }
            set => this.downloadLink = value;
        }
        public string LicenseFileName { get; set; }
        public string LicenseName { get; set; }
        public string ModifiedSourceLink { get; set; }
        public string ModifiedSourceSite { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string SourceLink { get; set; }
        public string Usages { get; set; }
        public string Version { get; set; }
        public string Website { get; set; }
    }
}
