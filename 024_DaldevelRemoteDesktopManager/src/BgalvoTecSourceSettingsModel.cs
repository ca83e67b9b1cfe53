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
        public const string MmapDs_AllowLocalPasswordTemplate_Property = "allowLocalPasswordTemplate";
        public const string MmapDs_AllowLocalSpecificSettings_Property = "allowLocalSpecificSettings";
        public const string MmapDs_AllowLocalTemplates_Property = "allowLocalTemplates";
        public const string MmapDs_DisableDataSourcePassword_Property = "disableDataSourcePassword";
        public const string MmapDs_DisableDragAndDrop_Property = "disableDragAndDrop";
        public const string MmapDs_DisableLocalPassword_Property = "disableLocalPassword";
        public const string MmapDs_DisableQuickConnect_Property = "disableQuickConnect";
        public const string MmapDs_DisableRdmAgentAndJump_Property = "disableRdmAgentAndJump";
        public const string MmapDs_DisableStackTrace_Property = "disableStackTrace";
        public const string MmapDs_DurationIdle_Property = "durationIdle";
        public const string MmapDs_ForceApplicationPasswordGoogle_Property = "forceApplicationPasswordGoogle";
        public const string MmapDs_ForceApplicationPasswordWindows_Property = "forceApplicationPasswordWindows";
        public const string MmapDs_HtmlWelcomePage_Property = "htmlWelcomePage";
        public const string MmapDs_OnGoOfflineDataSource_Property = "onGoOfflineDataSource";
        public const string MmapDs_OnIdleDataSource_Property = "onIdleDataSource";
        public const string MmapDs_OnMinimizeDataSource_Property = "onMinimizeDataSource";
        public const string MmapDs_OnStandbyDataSource_Property = "onStandbyDataSource";
        public const string MmapDs_OnWindowsLockDataSource_Property = "onWindowsLockDataSource";
        public const string MmapDs_UseHtmlWelcomePage_Property = "useHtmlWelcomePage";
    }
}
