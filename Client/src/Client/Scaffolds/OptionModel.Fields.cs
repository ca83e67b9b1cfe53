using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// The names under which the pieces of this class reach the wrapped options (the field of OptionModel.cs), and
    /// the caches of the enum lists the preference screens offer (one a list, filled on first read).
    /// </summary>
    public partial class OptionModel
    {
        private Daldevel.RemoteDesktopManager.Business.Options.Option c243c40e8506061110f9ed0179cedfe3e { get => option; set => option = value; }
        private Daldevel.RemoteDesktopManager.Business.Options.Option m_option { get => option; set => option = value; }
        private Daldevel.RemoteDesktopManager.Business.Options.Option options { get => option; set => option = value; }

        /// <summary>
        /// The wrapped options, for screens that read a setting the model doesn't bind.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Options.Option Option => option;

        private NSArray availableActivateSandboxing;
        private NSArray availableAutoUpdateTypes;
        private NSArray availableBooleans;
        private NSArray availableCloseAllConnectionActions;
        private NSArray availableDataSourceLocation;
        private NSArray availableDataSourceStartUpType;
        private NSArray availableDefaultDataSources;
        private NSArray availableDefaultVaultRootLabels;
        private NSArray availableDisplayModes;
        private NSArray availableDisplayMonitors;
        private NSArray availableDuplicateEntrySuffixMethods;
        private NSArray availableFreeRDPCodecLevel;
        private NSArray availableFreeRDPGatewayTransport;
        private NSArray availableJumpDisplayClues;
        private NSArray availableKeePassFilteringModes;
        private NSArray availableKeePassListPromptBehavior;
        private NSArray availableKeyboardTypes;
        private NSArray availableLanguages;
        private NSArray availableLastPassTwoFactorTrustModes;
        private NSArray availableLocalLogRecordTypes;
        private NSArray availableMainWindowCloseButtonBehavior;
        private NSArray availableNavigationTabLocation;
        private NSArray availableNavigationToggleLocation;
        private NSArray availableOfflineModeEngines;
        private NSArray availableRDPAuthenticationLevels;
        private NSArray availableRDPLogOffMacroTypes;
        private NSArray availableScreenConnectVersions;
        private NSArray availableScreenSizingModes;
        private NSArray availableSearchFieldLocation;
        private NSArray availableSecretServerVersions;
        private NSArray availableSessionRecordingVisualIndicatorModes;
        private NSArray availableShortcutOverlayMode;
        private NSArray availableStartupFormStates;
        private NSArray availableTerminalApplications;
        private NSArray availableTerminalCopyModes;
        private NSArray availableTriStateBooleans;
        private NSArray availableUIMode;
        private NSArray availableUseLegacyRDPEngineValues;
    }
}
