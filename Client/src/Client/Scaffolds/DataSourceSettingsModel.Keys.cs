namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel
    {
        /// <summary>
        /// The key-value coding names of the settings DataSourceSettingsModel.ForceToPrompt.cs exports, one constant per
        /// property under the property's name: the key its Export attribute gives and its notifications use.
        /// </summary>
        private static class Keys
        {
            public const string ForceApplicationGoogleAuthentification = "forceApplicationGoogleAuthentification";
            public const string ForceApplicationPasswordWindows = "forceApplicationPasswordWindows";
            public const string ForceDataSourceTwoFactor = "forceDataSourceTwoFactor";
            public const string ForceDefaultHtmlWelcomePage = "forceDefaultHtmlWelcomePage";
            public const string ForceDefaultPasswordTemplate = "forceDefaultPasswordTemplate";
            public const string HidePortInRDP = "hidePortInRDP";
            public const string HideRegistration = "hideRegistration";
            public const string IncludePrivateVaultLogs = "includePrivateVaultLogs";
            public const string IntelligentCacheID = "intelligentCacheID";
            public const string IsAutoCheckIn = "isAutoCheckIn";
            public const string IsAutomaticCloseSessionAfter = "isAutomaticCloseSessionAfter";
            public const string IsLockedDownByDefault = "isLockedDownByDefault";
            public const string JumpSerial = "jumpSerial";
            public const string LoadCredentialsInSessions = "loadCredentialsInSessions";
            public const string LoadSessionToolInSessions = "loadSessionToolInSessions";
            public const string MaxFileSizeByte = "maxFileSizeByte";
            public const string MaxFileSizeKByte = "maxFileSizeKByte";
            public const string MaxFileSizeMByte = "maxFileSizeMByte";
            public const string MaximalLinuxVersionMessage = "maximalLinuxVersionMessage";
            public const string MaximalMacVersionMessage = "maximalMacVersionMessage";
            public const string MaximalVersionMessage = "maximalVersionMessage";
            public const string MinimalLinuxVersionMessage = "minimalLinuxVersionMessage";
            public const string MinimalMacVersionMessage = "minimalMacVersionMessage";
            public const string MinimalVersionMessage = "minimalVersionMessage";
            public const string OfflineModeExpiration = "offlineModeExpiration";
            public const string OfflineModeExpirationNotification = "offlineModeExpirationNotification";
            public const string PasswordHistory = "passwordHistory";
            public const string PromptForTwoFactorBeforeGoingOffline = "promptForTwoFactorBeforeGoingOffline";
            public const string PromptRefreshAllVaultsOnStartup = "promptRefreshAllVaultsOnStartup";
        }
    }
}
