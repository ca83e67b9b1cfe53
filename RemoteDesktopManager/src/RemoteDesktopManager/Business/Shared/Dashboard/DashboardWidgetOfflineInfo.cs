using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// The dashboard layouts kept in the offline file, so the dashboard opens the same way offline.
    /// </summary>
    public class DashboardWidgetOfflineInfo
    {
        /// <summary>
        /// Set when a layout was changed while offline, so it is sent to the server once back online.
        /// </summary>
        public bool IsModifiedOffline { get; set; }

        public DashboardWidgetLayout OfflineDashboardWidgetLayout { get; set; }

        /// <summary>
        /// Reads the info saved with SerializationManager.SaveObjectToString; null when nothing is saved.
        /// </summary>
        public static DashboardWidgetOfflineInfo LoadObjectFromString(string value)
        {
            return string.IsNullOrEmpty(value) ? null : SerializationManager.LoadObjectFromString<DashboardWidgetOfflineInfo>(value);
        }
    }
}
