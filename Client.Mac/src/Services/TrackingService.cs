using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The tracking service Kernel hands out: opens the program's links in the browser. The campaign names and
    /// the way a link is tagged with one are not part of this source, so the campaigns are empty and links open
    /// as given. It calls TrackingManager nowhere (TrackingManager hands on to it).
    /// </summary>
    public class TrackingService : ITrackingService
    {
        public string ServiceName => "TrackingService";

        public string CampaignAbout => string.Empty;

        public string CampaignCheckUpdate => string.Empty;

        public string CampaignCloud => string.Empty;

        public string CampaignDefault => string.Empty;

        public string CampaignBRAROVAN => string.Empty;

        public string CampaignRDMO => string.Empty;

        public string CampaignEnterpriseOnly => string.Empty;

        public string CampaignHelp => string.Empty;

        public string CampaignInfo => string.Empty;

        public string CampaignRegistration => string.Empty;

        public string CampaignSessionAddOnManager => string.Empty;

        public string CampaignSessionScriptToolManager => string.Empty;

        public string CampaignTaskbar => string.Empty;

        public void OpenUrl(string url) => Kernel.WebBrowserService.OpenBrowser(url);

        public void OpenUrl(string url, string campaign) => OpenUrl(url);
    }
}
