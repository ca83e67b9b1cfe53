/*
 * Supplies the option-editing bindings with two kinds of values, all exported under Objective-C
 * key names. One kind is lazily built NSArray lists of choices, most of them from
 * UIHelper.GetEnumValues for one enum type, sometimes with an array of specific members or a label
 * dictionary passed along. The other kind is write-only setters that turn a picked EnumValueModel
 * into a setting on the shared options object. Each list getter fills its backing field on first
 * read and returns that same array afterwards. Each setter wraps its change in a matching
 * WillChangeValue and DidChangeValue pair so key-value observers are notified.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        #region Properties

        /// <summary>
        /// Reads give the magnitude of ClearClipboardDelay, but writes store the value unchanged,
        /// so the two sides are not symmetric: with ClearClipboardDelay at -30 a read returns 30,
        /// and writing that 30 back leaves ClearClipboardDelay at 30, dropping the sign.
        /// </summary>
        [Export("absoluteClearClipboardDelay")]
        public int AbsoluteClearClipboardDelay
        {
            get { return Math.Abs(ClearClipboardDelay); }
            set { ClearClipboardDelay = value; }
        }

        /// <summary>
        /// Write-only from this declaration: a picked DefaultBoolean choice becomes an RDP
        /// application integration mode on options.
        /// </summary>
        [Export("activateSandboxing")]
        public EnumValueModel ActivateSandboxing
        {
            set
            {
                // This must stay paired with the DidChangeValue call below, with the assignment
                // between them, so observers of the key see the change and are not left waiting on
                // an unfinished one.
                WillChangeValue("activateSandboxing");
                // Only a defined value equal to DefaultBoolean.False selects
                // AtStartupAndPeriodicToolWindows. Null, an integer not defined in the enum, True
                // and Default all select None; for example, passing (int)DefaultBoolean.True gives
                // None. The null test comes first so value.Value is never read on a null model.
                if (value == null || !Enum.IsDefined(typeof(DefaultBoolean), value.Value) || value.Value != (int)DefaultBoolean.False)
                    options.RDPApplicationIntegrationMode = ApplicationIntegrationMode.None;
                else
                    options.RDPApplicationIntegrationMode = ApplicationIntegrationMode.AtStartupAndPeriodicToolWindows;
                DidChangeValue("activateSandboxing");
            }
        }

        [Export("ardRenderingEngine")]
        public EnumValueModel ARDRenderingEngine
        {
            set
            {
                WillChangeValue("ardRenderingEngine");
                // Null or any integer not defined in RenderingEngine falls back to Gdi, so an
                // out-of-range value such as 999 never reaches the cast below.
                if (value == null || !Enum.IsDefined(typeof(RenderingEngine), value.Value))
                    options.ARDRenderingEngine = RenderingEngine.Gdi;
                else
                    options.ARDRenderingEngine = (RenderingEngine)value.Value;
                DidChangeValue("ardRenderingEngine");
            }
        }

        /// <summary>
        /// Bindings reach this list through the exported key availableActivateSandboxing, not
        /// through the C# property name. The ?? plus assignment builds the array on the first read
        /// only, and later reads return the cached instance.
        /// </summary>
        [Export("availableActivateSandboxing")]
        public NSArray AvailableActivaSandboxing => availableActivateSandboxing ?? (availableActivateSandboxing = UIHelper.GetEnumValues<DefaultBoolean>(new DefaultBoolean[] { DefaultBoolean.Default }));

        [Export("availableAutoUpdateTypes")]
        public NSArray AvailableAutoUpdateTypes => availableAutoUpdateTypes ?? (availableAutoUpdateTypes = UIHelper.GetEnumValues<AutoUpdateType>(new AutoUpdateType[] { AutoUpdateType.AutoDownload, AutoUpdateType.AutoDownloadAndInstall }));

        /// <summary>
        /// The qualified name and the unqualified DefaultBoolean elements in the array must be the
        /// same enum for this to compile. The same call is made as for the sandboxing list, but the
        /// result is held in a separate cache field.
        /// </summary>
        [Export("availableBooleans")]
        public NSArray AvailableBooleans => availableBooleans ?? (availableBooleans = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.DefaultBoolean>(new Daldevel.RemoteDesktopManager.DefaultBoolean[] { DefaultBoolean.Default }));

        [Export("availableCloseAllConnectionActions")]
        public NSArray AvailableCloseAllConnectionActions => availableCloseAllConnectionActions ?? (availableCloseAllConnectionActions = UIHelper.GetEnumValues<CloseAllConnectionAction>(new CloseAllConnectionAction[] { CloseAllConnectionAction.AskConfirmation, CloseAllConnectionAction.None }));

        [Export("availableDataSourceLocation")]
        public NSArray AvailableDataSourceLocation => availableDataSourceLocation ?? (availableDataSourceLocation = UIHelper.GetEnumValues<DataSourceLocation>(new DataSourceLocation[] { DataSourceLocation.AboveTabs, DataSourceLocation.Hidden, DataSourceLocation.UnderTabs }));

        /// <summary>
        /// Called with only the type argument, so whatever GetEnumValues produces for
        /// DataSourceStartUpType by default is what the binding shows.
        /// </summary>
        [Export("availableDataSourceStartUpType")]
        public NSArray AvailableDataSourceStartUpType => availableDataSourceStartUpType ?? (availableDataSourceStartUpType = UIHelper.GetEnumValues<DataSourceStartUpType>());

        /// <summary>
        /// This getter is written out in full instead of with ??, because it is built by walking
        /// options.DataSourceList rather than an enum.
        /// </summary>
        [Export("availableDefaultDataSources")]
        public NSArray AvailableDefaultDataSources
        {
            get
            {
                // Rebuilds only while the field is null. An empty DataSourceList still yields an
                // empty, non-null array, so it is cached too, and later changes to the list are
                // not picked up by this getter.
                if (availableDefaultDataSources == null)
                {
                    var dataSources = new NSMutableArray();
                    foreach (var d in options.DataSourceList)
                    {
                        // Each entry is wrapped around the result of its Clone() call, not around
                        // the list element itself.
                        dataSources.Add(new DataSourceWrapper(d.Clone()));
                    }
                    availableDefaultDataSources = dataSources;
                }
                return availableDefaultDataSources;
            }
        }

        [Export("availableDefaultVaultRootLabels")]
        public NSArray AvailableDefaultVaultRootLabels => availableDefaultVaultRootLabels ?? (availableDefaultVaultRootLabels = UIHelper.GetEnumValues<VaultRootLabel>());

        [Export("availableDisplayModes")]
        public NSArray AvailableDisplayModes => availableDisplayModes ?? (availableDisplayModes = UIHelper.GetEnumValues<ConnectionDisplayMode>(new ConnectionDisplayMode[] { ConnectionDisplayMode.External }));

        [Export("availableDisplayMonitors")]
        public NSArray AvailableDisplayMonitors => availableDisplayMonitors ?? (availableDisplayMonitors = UIHelper.GetEnumValues<DisplayMonitor>());

        [Export("availableDuplicateEntrySuffixMethods")]
        public NSArray AvailableDuplicateEntrySuffixMethods => availableDuplicateEntrySuffixMethods ?? (availableDuplicateEntrySuffixMethods = UIHelper.GetEnumValues<DuplicateEntrySuffixMethod>());

        /// <summary>
        /// Passes FreeRDPCodecLevel.Auto as the special member for this enum. The gateway transport
        /// list below passes its own Auto member in the same way.
        /// </summary>
        [Export("availableFreeRDPCodecLevel")]
        public NSArray AvailableFreeRDPCodecLevel => availableFreeRDPCodecLevel ?? (availableFreeRDPCodecLevel = UIHelper.GetEnumValues<FreeRDPCodecLevel>(new FreeRDPCodecLevel[] { FreeRDPCodecLevel.Auto }));

        [Export("availableFreeRDPGatewayTransport")]
        public NSArray AvailableFreeRDPGatewayTransport => availableFreeRDPGatewayTransport ?? (availableFreeRDPGatewayTransport = UIHelper.GetEnumValues<FreeRDPGatewayTransport>(new FreeRDPGatewayTransport[] { FreeRDPGatewayTransport.Auto }));

        [Export("availableJumpDisplayClues")]
        public NSArray AvailableJumpDisplayClues => availableJumpDisplayClues ?? (availableJumpDisplayClues = UIHelper.GetEnumValues<JumpDisplayClue>());

        [Export("availableKeyboardTypes")]
        public NSArray AvailableKeyboardTypes => availableKeyboardTypes ?? (availableKeyboardTypes = UIHelper.GetEnumValues<KeyboardType>());

        [Export("availableKeePassFilteringModes")]
        public NSArray AvailableKeePassFilteringModes => availableKeePassFilteringModes ?? (availableKeePassFilteringModes = UIHelper.GetEnumValues<KeePassNameFilteringMode>(new KeePassNameFilteringMode[] { KeePassNameFilteringMode.Custom }));

        [Export("availableKeePassListPromptBehavior")]
        public NSArray AvailableKeePassListPromptBehavior => availableKeePassListPromptBehavior ?? (availableKeePassListPromptBehavior = UIHelper.GetEnumValues<KeePassListPromptBehavior>());

        /// <summary>
        /// Built from LocalizationManager.LanguageInfos instead of an enum, in the order that
        /// collection yields. Each language becomes a dictionary whose keys "name" and "iso" hold
        /// Text and CultureName, so a binding must use those exact key paths.
        /// </summary>
        [Export("availableLanguages")]
        public NSArray AvailableLanguages => availableLanguages ?? (availableLanguages = NSArray.FromNSObjects(LocalizationManager.LanguageInfos.Select(li => new NSDictionary("name", li.Text, "iso", li.CultureName)).ToArray()));

        [Export("availableLastPassTwoFactorTrustModes")]
        public NSArray AvailableLastPassTwoFactorTrustModes => availableLastPassTwoFactorTrustModes ?? (availableLastPassTwoFactorTrustModes = UIHelper.GetEnumValues<LastPassTwoFactorAuthenticationTrustMode>());

        [Export("availableLocalLogRecordTypes")]
        public NSArray AvailableLocalLogRecordTypes => availableLocalLogRecordTypes ?? (availableLocalLogRecordTypes = UIHelper.GetEnumValues<LocalLogRecordType>());

        [Export("availableMainWindowCloseButtonBehavior")]
        public NSArray AvailableMainWindowCloseButtonBehavior => availableMainWindowCloseButtonBehavior ?? (availableMainWindowCloseButtonBehavior = UIHelper.GetEnumValues<MainWindowCloseButtonBehavior>());

        /// <summary>
        /// Uses the same enum and the same three members as the data source location list, but in a
        /// different order and with its own cache field, so the two arrays are separate objects.
        /// </summary>
        [Export("availableNavigationTabLocation")]
        public NSArray AvailableNavigationTabLocation => availableNavigationTabLocation ?? (availableNavigationTabLocation = UIHelper.GetEnumValues<DataSourceLocation>(new DataSourceLocation[] { DataSourceLocation.Hidden, DataSourceLocation.AboveTabs, DataSourceLocation.UnderTabs }));

        [Export("availableNavigationToggleLocation")]
        public NSArray AvailableNavigationToggleLocation => availableNavigationToggleLocation ?? (availableNavigationToggleLocation = UIHelper.GetEnumValues<NavigationToggleLocation>());

        /// <summary>
        /// OfflineEngineType.RdpCore11 is the only member passed for the offline engine list.
        /// </summary>
        [Export("availableOfflineModeEngines")]
        public NSArray AvailableOfflineModeEngines => availableOfflineModeEngines ?? (availableOfflineModeEngines = UIHelper.GetEnumValues<OfflineEngineType>(new OfflineEngineType[] { OfflineEngineType.RdpCore11 }));

        [Export("availableRDPAuthenticationLevels")]
        public NSArray AvailableRDPAuthenticationLevels => availableRDPAuthenticationLevels ?? (availableRDPAuthenticationLevels = UIHelper.GetEnumValues<AuthentificationLevel>());

        [Export("availableRDPLogOffMacroTypes")]
        public NSArray AvailableRDPLogOffMacroTypes => availableRDPLogOffMacroTypes ?? (availableRDPLogOffMacroTypes = UIHelper.GetEnumValues<RDPLogOffMacroType>(new RDPLogOffMacroType[] { RDPLogOffMacroType.BothApp }));

        [Export("availableScreenConnectVersions")]
        public NSArray AvailableScreenConnectVersions => availableScreenConnectVersions ?? (availableScreenConnectVersions = UIHelper.GetEnumValues<ScreenConnectVersion>(new ScreenConnectVersion[] { ScreenConnectVersion.V5 }));

        /// <summary>
        /// The exported key is singular while the property and its field are plural; bindings must
        /// use availableScreenSizingMode.
        /// </summary>
        [Export("availableScreenSizingMode")]
        public NSArray AvailableScreenSizingModes => availableScreenSizingModes ?? (availableScreenSizingModes = UIHelper.GetEnumValues<RDPScreenSizingMode>(new RDPScreenSizingMode[] { RDPScreenSizingMode.SmartSizing }));

        [Export("availableSearchFieldLocation")]
        public NSArray AvailableSearchFieldLocation => availableSearchFieldLocation ?? (availableSearchFieldLocation = UIHelper.GetEnumValues<SearchFieldLocation>());

        /// <summary>
        /// Three SecretServerVersion members are passed here, more than for most lists in this
        /// file.
        /// </summary>
        [Export("availableSecretServerVersions")]
        public NSArray AvailableSecretServerVersions => availableSecretServerVersions ?? (availableSecretServerVersions = UIHelper.GetEnumValues<SecretServerVersion>(new SecretServerVersion[] { SecretServerVersion.Default, SecretServerVersion.Enterprise, SecretServerVersion.Online }));

        [Export("availableSessionRecordingVisualIndicatorModes")]
        public NSArray AvailableSessionRecordingVisualIndicatorModes => availableSessionRecordingVisualIndicatorModes ?? (availableSessionRecordingVisualIndicatorModes = UIHelper.GetEnumValues<SessionRecordingVisualIndicatorMode>());

        [Export("availableShortcutOverlayMode")]
        public NSArray AvailableShortcutOverlayMode => availableShortcutOverlayMode ?? (availableShortcutOverlayMode = UIHelper.GetEnumValues<ShortcutOverlayMode>());

        /// <summary>
        /// StartupFormState.System is passed for this list, in the same way as Default for the
        /// boolean lists.
        /// </summary>
        [Export("availableStartupFormStates")]
        public NSArray AvailableStartupFormStates => availableStartupFormStates ?? (availableStartupFormStates = UIHelper.GetEnumValues<StartupFormState>(new StartupFormState[] { StartupFormState.System }));

        [Export("availableTerminalApplications")]
        public NSArray AvailableTerminalApplications => availableTerminalApplications ?? (availableTerminalApplications = UIHelper.GetEnumValues<TerminalApplication>());

        [Export("availableTerminalCopyModes")]
        public NSArray AvailableTerminalCopyModes => availableTerminalCopyModes ?? (availableTerminalCopyModes = UIHelper.GetEnumValues<TerminalCopyMode>());

        /// <summary>
        /// For the tri-state list the member passed is True rather than a Default member.
        /// </summary>
        [Export("availableTriStateBooleans")]
        public NSArray AvailableTriStateBooleans => availableTriStateBooleans ?? (availableTriStateBooleans = UIHelper.GetEnumValues<TriStateBoolean>(new TriStateBoolean[] { TriStateBoolean.True }));

        /// <summary>
        /// The UI mode list takes every value GetEnumValues gives for UIMode with no extra
        /// arguments.
        /// </summary>
        [Export("availableUIMode")]
        public NSArray AvailableUIMode => availableUIMode ?? (availableUIMode = UIHelper.GetEnumValues<UIMode>());

        /// <summary>
        /// Passes DefaultBoolean.Default like the other boolean lists and also a dictionary keyed
        /// by DefaultBoolean.True. Its text is built at first read as the BusinessResources True
        /// string followed by the UIResources deprecated label in parentheses, then cached with the
        /// array. A language change after that first read therefore does not change it here.
        /// </summary>
        [Export("availableUseLegacyRDPEngineValues")]
        public NSArray AvailableUseLegacyRDPEngineValues => availableUseLegacyRDPEngineValues ?? (availableUseLegacyRDPEngineValues = UIHelper.GetEnumValues<DefaultBoolean>(new DefaultBoolean[] { DefaultBoolean.Default }, new Dictionary<DefaultBoolean, string>() { { DefaultBoolean.True, Daldevel.RemoteDesktopManager.Properties.BusinessResources.DefaultBoolean_True + " (" + Daldevel.RemoteDesktopManager.Properties.UIResources.lblDeprecated + ")" } }));

        #endregion Properties
    }
}
