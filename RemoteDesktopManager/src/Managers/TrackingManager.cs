/*
 * Hands out campaign names from TrackingService and opens web links through it, so a link can be
 * tagged with where it was opened from. Each Campaign property reads the service on every access.
 * CampaignRDMS returns whatever CampaignBRAROVAN returns.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TrackingManager
    {
        internal static string CampaignAbout { get { return TrackingService.CampaignAbout; } }

        internal static string CampaignCheckUpdate { get { return TrackingService.CampaignCheckUpdate; } }

        internal static string CampaignCloud { get { return TrackingService.CampaignCloud; } }

        internal static string CampaignDefault { get { return TrackingService.CampaignDefault; } }

        internal static string CampaignHelp { get { return TrackingService.CampaignHelp; } }

        internal static string CampaignBRAROVAN { get { return TrackingService.CampaignBRAROVAN; } }

        /// <summary>
        /// The server's campaign under the macOS dashboard's name for it.
        /// </summary>
        internal static string CampaignRDMS => CampaignBRAROVAN;

        internal static string CampaignRDMO { get { return TrackingService.CampaignRDMO; } }

        internal static string CampaignRegistration { get { return TrackingService.CampaignRegistration; } }

        internal static string CampaignSessionAddOnManager { get { return TrackingService.CampaignSessionAddOnManager; } }

        internal static string CampaignTaskbar { get { return TrackingService.CampaignTaskbar; } }

        /// <summary>
        /// The link to open for a campaign: the service tags none (its OpenUrl ignores the campaign), so the URL itself.
        /// </summary>
        internal static string CreateUrl(string url, string campaign)
        {
            return url;
        }

        /// <summary>
        /// This form passes no campaign at all. Use the two-argument form below to name one.
        /// </summary>
        internal static void OpenUrl(string url)
        {
            TrackingService.OpenUrl(url);
        }

        /// <summary>
        /// The campaign goes to the service together with the URL, unchanged. It is not merged into
        /// the URL here.
        /// </summary>
        internal static void OpenUrl(string url, string campaign)
        {
            TrackingService.OpenUrl(url, campaign);
        }
    }
}
