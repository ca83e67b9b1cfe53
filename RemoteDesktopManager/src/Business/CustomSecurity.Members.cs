using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The user's rights that the data source stores with the user: denied folders, allowed actions, offline
    /// levels, roles, the time-based usage window and the user settings XML.
    /// </summary>
    public partial class CustomSecurity
    {
        /// <summary>The user settings, as stored XML.</summary>
        [DefaultValue("")]
        public string UserSettingsValue { get; set; }

        /// <summary>Folders (by path) where the user can't edit, delete, add or reveal.</summary>
        public string[] DenyEdit { get; set; }
        public string[] DenyDelete { get; set; }
        public string[] DenyAdd { get; set; }
        public string[] DenyReveal { get; set; }

        [DefaultValue(false)]
        public bool DenyAddInRoot { get; set; }

        /// <summary>The IDs of the roles the user belongs to.</summary>
        public string[] CustomRoles { get; set; }

        [DefaultValue(false)]
        public bool IntegratedSecurity { get; set; }

        [DefaultValue(true)]
        public bool AllowOfflineCaching { get; set; }

        [DefaultValue(true)]
        public bool AllowOfflineMode { get; set; }

        [DefaultValue(false)]
        public bool AllowOfflineEdit { get; set; }

        public bool AllowDragAndDrop { get; set; }
        public bool AllowRevealPassword { get; set; }
        public bool CanExport { get; set; }
        public bool CanImport { get; set; }
        public bool CanMove { get; set; }
        public bool CanViewDetails { get; set; }
        public bool CanViewGlobalLogs { get; set; }
        public bool CanViewInformations { get; set; }

        [DefaultValue(false)]
        public bool DisableSqlUserManagement { get; set; }

        public int SelectedDayOfWeek { get; set; }
        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }
        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }
        public string TimeBasedUsageStartTime { get; set; }
        public string TimeBasedUsageEndTime { get; set; }

        /// <summary>Replaces the stored user settings; the next read of UserSettings parses them.</summary>
        public void SetUserSettings(string userSettingsXml)
        {
            UserSettingsValue = userSettingsXml ?? string.Empty;
            userSettingInstance = null;
        }

        public string XmlSerializeToString() => ToXml();

        /// <summary>Grants (or withdraws) every action right at once, as for an administrator.</summary>
        private void SetUserIsAdministrator(bool value)
        {
            AllowDragAndDrop = value;
            AllowRevealPassword = value;
            CanExport = value;
            CanImport = value;
            CanMove = value;
            CanViewDetails = value;
            CanViewGlobalLogs = value;
            CanViewInformations = value;
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool CanSaveRecordings { get; set; }
        public string SubDataSource { get; set; }
    }
}
