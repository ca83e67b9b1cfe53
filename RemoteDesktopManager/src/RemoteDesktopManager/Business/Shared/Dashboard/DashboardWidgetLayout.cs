using System;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// All of a user's dashboard vault layouts (ID is the user's), kept as JSON in one database row.
    /// </summary>
    public class DashboardWidgetLayout
    {
        public Guid ID { get; set; }

        public DashboardWidgetVaultLayout[] Layouts { get; set; } = Array.Empty<DashboardWidgetVaultLayout>();

        public static DashboardWidgetLayout LoadObjectFromString(string json) => JsonManager.LoadObjectFromString<DashboardWidgetLayout>(json);

        public string SaveObjectToString() => JsonManager.SaveObjectToString(this);
    }
}
