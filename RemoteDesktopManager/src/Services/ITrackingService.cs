/*
 * Holds campaign strings for the places a link can come from, such as About, update check, help,
 * registration, the taskbar and the add-on and script tool managers. It also opens URLs with or
 * without a campaign.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITrackingService : IService
    {
        string CampaignAbout { get; }

        string CampaignCheckUpdate { get; }

        string CampaignCloud { get; }

        string CampaignDefault { get; }

        string CampaignBRAROVAN { get; }

        /// <summary>The online service's campaign (its subscription and web site links).</summary>
        string CampaignRDMO { get; }

        string CampaignEnterpriseOnly { get; }

        string CampaignHelp { get; }

        string CampaignInfo { get; }

        string CampaignRegistration { get; }

        string CampaignSessionAddOnManager { get; }

        string CampaignSessionScriptToolManager { get; }

        string CampaignTaskbar { get; }

        void OpenUrl(string url);

        /// <summary>
        /// Takes a campaign string alongside the URL, such as one of the Campaign properties above.
        /// </summary>
        void OpenUrl(string url, string campaign);
    }
}
