namespace Client.Localization
{
    /// <summary>
    /// The key-value coding keys of the data source settings that DataSourceSettingsModel announces by hand:
    /// each is the key its property is exported under, so observers of that key hear the change.
    /// </summary>
    public static class UiDataSourceSettings
    {
        public const string DefaultPasswordTemplate = "defaultPasswordTemplate";
        public const string DefaultTags = "defaultTags";
        public const string DefaultTemplatePath = "defaultTemplatePath";
        public const string DisableAutoUpdate = "disableAutoUpdate";
        public const string DisableAutoUpdateLinux = "disableAutoUpdateLinux";
        public const string DisableAutoUpdateMac = "disableAutoUpdateMac";
        public const string DisableDataSourcePassword = "disableDataSourcePassword";
        public const string DisableDefaultTemplatesEditing = "disableDefaultTemplatesEditing";
        public const string DisableDragAndDrop = "disableDragAndDrop";
        public const string DisableExportVaultMenus = "disableExportVaultMenus";
        public const string DisableLocalFavorites = "disableLocalFavorites";
        public const string DisableLocalPassword = "disableLocalPassword";
        public const string DisablePasswordVariable = "disablePasswordVariable";
        public const string DisablePrivateVault = "disablePrivateVault";
        public const string DisableQuickConnect = "disableQuickConnect";
        public const string DisableRdmAgentAndJump = "disableRdmAgentAndJump";
        public const string DisableSharedFavorites = "disableSharedFavorites";
        public const string DisableSharedPassword = "disableSharedPassword";
        public const string DisableStackTrace = "disableStackTrace";
        public const string DisableToolPassword = "disableToolPassword";
        public const string DisableUserSpecificSettingsPassword = "disableUserSpecificSettingsPassword";
        public const string DisableWebsiteCredentialAutoFillAfterDelay = "disableWebsiteCredentialAutoFillAfterDelay";
        public const string EnableConnectionAfterExpiration = "enableConnectionAfterExpiration";
        public const string EnableConnectionStates = "enableConnectionStates";
        public const string EnableSynchronizationByNonAdministrators = "enableSynchronizationByNonAdministrators";
        public const string FlagAsClosed = "flagAsClosed";
        public const string FlagAsClosedAutomatically = "flagAsClosedAutomatically";
        public const string FlagAsClosedAutomaticallyDays = "flagAsClosedAutomaticallyDays";
        public const string ForbiddenPasswordsCaseSensitive = "forbiddenPasswordsCaseSensitive";
        public const string ForbiddenPasswordsCompressedString = "forbiddenPasswordsCompressedString";
    }
}
