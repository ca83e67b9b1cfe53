namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK front end's update actions.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// Shows what the latest version brings: the application's change history page.
        /// </summary>
        public static void ShowLatestVersionInfo()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteChangeHistory, TrackingManager.CampaignCheckUpdate);
        }
    }
}
