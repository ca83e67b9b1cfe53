using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// A user's dashboard layout for a vault: which widgets it shows and how. It is kept as JSON, on the server
    /// and in the data source's local copy.
    /// </summary>
    public class DashboardWidgetVaultLayout
    {
        public Guid ID { get; set; }

        public Guid VaultID { get; set; }

        public string Title { get; set; }

        public bool IsPrivate { get; set; }

        public DashboardWidgetConfiguration[] DashboardWidgetConfigurations { get; set; } = Array.Empty<DashboardWidgetConfiguration>();

        /// <summary>Set when the layout was changed while the data source was offline.</summary>
        public bool ModifiedOffline { get; set; }

        public SerializationMode SerializationMode { get; set; }

        public static DashboardWidgetVaultLayout LoadObjectFromString(string json) => JsonManager.LoadObjectFromString<DashboardWidgetVaultLayout>(json);

        public string SaveObjectToString() => JsonManager.SaveObjectToString(this);
    }
}
