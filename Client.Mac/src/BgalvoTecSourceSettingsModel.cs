namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The key paths of the data source settings model (DataSourceSettingsModel) that the settings tabs bind their
    /// controls to: each is the property's exported key.
    /// </summary>
    public static class BgalvoTecSourceSettingsModel
    {
        public const string MmapDs_AllowAccessAndroidRDM_Property = "allowAccessAndroidRDM";
        public const string MmapDs_AllowAccessIOSRDM_Property = "allowAccessIOSRDM";
        public const string MmapDs_AllowAccessLinuxRDM_Property = "allowAccessLinuxRDM";
        public const string MmapDs_AllowAccessMacRDM_Property = "allowAccessMacRDM";
        public const string MmapDs_AllowAccessWindowsRDM_Property = "allowAccessWindowsRDM";
        public const string MmapDs_AllowLocalPasswordTemplate_Property = "allowLocalPasswordTemplates";
        public const string MmapDs_AllowLocalSpecificSettings_Property = "allowLocalSpecificSettings";
        public const string MmapDs_AllowLocalTemplates_Property = "allowLocalTemplates";
        public const string MmapDs_DisableDataSourcePassword_Property = "disableDataSourcePassword";
        public const string MmapDs_DisableDragAndDrop_Property = "disableDragAndDrop";
        public const string MmapDs_DisableLocalPassword_Property = "disableLocalPassword";
        public const string MmapDs_DisableQuickConnect_Property = "disableQuickConnect";
        public const string MmapDs_DisableRdmAgentAndJump_Property = "disableRdmAgentAndJump";
        public const string MmapDs_DisableStackTrace_Property = "disableStackTrace";
        public const string MmapDs_DurationIdle_Property = "autoLockTimeOut";
        public const string MmapDs_ForceApplicationPasswordGoogle_Property = "forceApplicationGoogleAuthentification";
        public const string MmapDs_ForceApplicationPasswordWindows_Property = "forceApplicationPasswordWindows";
        public const string MmapDs_HtmlWelcomePage_Property = "defaultHtmlWelcomePage";
        public const string MmapDs_OnGoOfflineDataSource_Property = "autoLockOnGoOfflineBool";
        public const string MmapDs_OnIdleDataSource_Property = "autoLockOnIdle";
        public const string MmapDs_OnMinimizeDataSource_Property = "autoLockOnMinimize";
        public const string MmapDs_OnStandbyDataSource_Property = "autoLockOnStandbyBool";
        public const string MmapDs_OnWindowsLockDataSource_Property = "autoLockOnWindowsLockBool";
        public const string MmapDs_UseHtmlWelcomePage_Property = "forceDefaultHtmlWelcomePage";
    }
}
