/*
 * Holds table name strings as public constants, so callers use one symbol per table instead of
 * repeating the literal. The Inventory names come first, then the rest. Each constant is written
 * in upper case with underscores and maps to a PascalCase string.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Because these are const fields, their values are copied into every assembly that compiles
    /// against them, so a changed string reaches other assemblies only after those are rebuilt.
    /// Renaming a constant leaves its string, and so the table it names, unchanged.
    /// </summary>
    public static class TableConsts
    {
        /// <summary>
        /// Each value is the constant's words in PascalCase after the Inventory prefix:
        /// INVENTORY_AUTO_START gives "InventoryAutoStart", while INVENTORY_CDROM and INVENTORY_OS
        /// keep their capitals as "CDRom" and "OS".
        /// </summary>
        public const string INVENTORY_ACCOUNT = "InventoryAccount";
        public const string INVENTORY_AUTO_START = "InventoryAutoStart";
        public const string INVENTORY_BIOS = "InventoryBios";
        public const string INVENTORY_CDROM = "InventoryCDRom";
        public const string INVENTORY_CLIENT = "InventoryClient";
        public const string INVENTORY_DEVICE = "InventoryDevice";
        public const string INVENTORY_DEVICE_TAG = "InventoryDeviceTag";
        public const string INVENTORY_DEVICE_TYPE = "InventoryDeviceType";
        public const string INVENTORY_DRIVE = "InventoryDrive";
        public const string INVENTORY_HISTORY = "InventoryHistory";
        public const string INVENTORY_KEYBOARD = "InventoryKeyboard";
        public const string INVENTORY_LOG = "InventoryLog";
        public const string INVENTORY_LOG_DEVICE = "InventoryLogDevice";
        public const string INVENTORY_MEMORY = "InventoryMemory";
        public const string INVENTORY_MONITOR = "InventoryMonitor";
        public const string INVENTORY_MOTHERBOARD = "InventoryMotherboard";
        public const string INVENTORY_NETWORK_INTERFACE = "InventoryNetworkInterface";
        public const string INVENTORY_OS = "InventoryOS";
        public const string INVENTORY_POINTING_DEVICE = "InventoryPointingDevice";
        public const string INVENTORY_PORT = "InventoryPort";
        public const string INVENTORY_PRINTER = "InventoryPrinter";
        public const string INVENTORY_PROCESSOR = "InventoryProcessor";
        public const string INVENTORY_QUICK_FIX_ENGINEERING = "InventoryQuickFixEngineering";
        public const string INVENTORY_SCAN = "InventoryScan";
        public const string INVENTORY_SCAN_CONFIGURATION = "InventoryScanConfiguration";
        public const string INVENTORY_SCAN_CONFIGURATION_CREDENTIAL = "InventoryScanConfigurationCredential";
        /// <summary>
        /// This value is INVENTORY_SCAN_CONFIGURATION's string followed by
        /// INVENTORY_SCAN_CONFIGURATION_CREDENTIAL's string without its Inventory prefix, so
        /// "ScanConfiguration" appears twice.
        /// </summary>
        public const string INVENTORY_SCAN_CONFIGURATION_SCAN_CONFIGURATION_CREDENTIAL = "InventoryScanConfigurationScanConfigurationCredential";
        public const string INVENTORY_SCAN_DEVICE = "InventoryScanDevice";
        public const string INVENTORY_SERVICE = "InventoryService";
        public const string INVENTORY_SHARE = "InventoryShare";
        public const string INVENTORY_SIMPLE_DEVICE = "InventorySimpleDevice";
        public const string INVENTORY_SOFTWARE = "InventorySoftware";
        public const string INVENTORY_SOUND_ADAPTER = "InventorySoundAdapter";
        public const string INVENTORY_TAG = "InventoryTag";
        public const string INVENTORY_VIDEO_ADAPTER = "InventoryVideoAdapter";
        public const string INVENTORY_VIDEO_INSTALLED_DRIVER = "InventoryVideoInstalledDriver";
        public const string APP_SETTINGS = "AppSettings";
        public const string ATTACHMENT = "Attachment";
        public const string BACKUP_JOB = "BackupJob";
        public const string BACKUP_LOG = "BackupLog";
        public const string CONNECTION_GROUP = "ConnectionGroup";
        public const string CONNECTION_HISTORY = "ConnectionHistory";
        public const string CONNECTION_LOG = "ConnectionLog";
        /// <summary>
        /// CONNECTIONS is plural while CONNECTION_GROUP, CONNECTION_HISTORY and CONNECTION_LOG use
        /// the singular stem, and the strings match that: "Connections" versus "ConnectionGroup".
        /// </summary>
        public const string CONNECTIONS = "Connections";
        public const string CREDENTIAL = "Credential";
        /// <summary>
        /// The one value that breaks the rule: DATA_SOURCE maps to "DatabaseInfo", while
        /// DATA_SOURCE_SETTING_HISTORY keeps "DataSource", so searching for one string will not
        /// find the other.
        /// </summary>
        public const string DATA_SOURCE = "DatabaseInfo";
        public const string DATA_SOURCE_SETTING_HISTORY = "DataSourceSettingHistory";
        public const string GROUP_INFO = "GroupInfo";
        public const string GROUP_INFO_HISTORY = "GroupInfoHistory";
        public const string LOG_MESSAGE = "LogMessage";
        public const string LOGIN_ATTEMPT = "LoginAttempt";
        public const string LOGIN_HISTORY = "LoginHistory";
        public const string REPORT = "Report";
        public const string REPOSITORY = "Repository";
        public const string REPOSITORY_HISTORY = "RepositoryHistory";
        public const string SESSION_RECORDING = "SessionRecording";
        public const string SUBSCRIPTION = "Subscription";
        public const string SUBSCRIPTION_EVENT = "SubscriptionEvent";
        public const string TODO = "Todo";
        public const string TODO_HISTORY = "TodoHistory";
        public const string USER_ACCOUNT = "UserAccount";
        public const string USER_GROUP_INFO = "UserGroupInfo";
        public const string USER_INFO_HISTORY = "UserInfoHistory";
        public const string USER_PROFILE = "UserProfile";
        public const string USER_ROAMING_SETTINGS = "UserRoamingSettings";
        public const string USER_SECURITY = "UserSecurity";
    }
}
