namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK front end's update actions.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// Set once a check found a newer version (ShowUpdateAvailable); the main window then opens the
        /// update page.
        /// </summary>
        public static bool NewVersionFound { get; set; }

        /// <summary>
        /// Checks through the update service; an automatic, silent check tells the user only of a newer
        /// version.
        /// </summary>
        public static void CheckForUpdateAsync(bool isAutoUpdate = true, bool silent = true)
        {
            Kernel.UpdateService?.CheckForUpdateAsync(isAutoUpdate, silent);
        }

        /// <summary>
        /// Shows what the latest version brings: the application's change history page.
        /// </summary>
        public static void ShowLatestVersionInfo()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteChangeHistory, TrackingManager.CampaignCheckUpdate);
        }
    }
}
