/*
 * Decides, for each key-value-observing key, whether the Objective-C runtime should send change
 * notifications on its own when the matching property is set, or leave that to the class. A key
 * gets manual notification if it is in the shared _NotifyOptions collection or appears in the
 * fixed list of option property names; every other key keeps automatic notification. For a manual
 * key, the setter has to raise the will-change and did-change notifications itself, or observers
 * such as bound controls will not see the new value.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export attribute registers this static method under the Foundation selector, so the
        /// runtime calls it as the class method when it decides how to notify for a key. The new
        /// modifier hides the inherited NSObject static member rather than overriding it.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The null check lets the fixed list still work when _NotifyOptions has not been set;
            // in that case only the switch decides.
            if (_NotifyOptions != null)
            {
                // A key found here returns false at once, so it is handled manually even if it is
                // absent from the switch below. A key in both places also gets false, so
                // duplicates make no difference.
                if (_NotifyOptions.Contains(key))
                    return false;
            }

            // The switch compares the key against C# member names produced by nameof, using exact,
            // case-sensitive string equality. A key matches only if the observed key string is
            // spelled exactly like the property identifier. A null key matches no case and falls
            // to the default branch.
            switch (key)
            {
                // All of these cases share the single return below, so adding a property to manual
                // notification means adding one more case label here. Forgetting the label while
                // the setter raises notifications itself can make observers receive each change
                // twice.
                case nameof(SaveCredentialsAllDataSource):
                case nameof(DefaultTimeout):
                case nameof(DefaultTimeoutValue):
                case nameof(DefaultCommandPromptPath):
                case nameof(DefaultCommandPromptArg):
                case nameof(DefaultReconnectCount):
                case nameof(DefaultReconnectDelay):
                case nameof(DefaultPingBeforeConnect):
                case nameof(DefaultPreventFromHybernating):
                case nameof(DefaultEncryption):
                case nameof(DefaultConnectionType):
                case nameof(LeftPaneSortBy):
                case nameof(UseHTTPProxies):
                case nameof(DisplayRecentPasswords):
                case nameof(LeftPaneWidth):
                case nameof(EnableSoftwareRender):
                case nameof(HideLeftPane):
                case nameof(HideToolbar):
                case nameof(AllowRDPv10):
                case nameof(AllowCustomNameEdition):
                case nameof(AlwaysUseJabberWhenFavorite):
                case nameof(CheckUpdateOnStartup):
                case nameof(RDNUpdateFeed):
                case nameof(SaveMacCredentialInKeychain):
                case nameof(PortableName):
                case nameof(ConnectionRecordHistory):
                case nameof(SaveCredentialManageCertificate):
                case nameof(SaveCredentialAutoRun):
                case nameof(HistoryEditableById):
                case nameof(UseSSLBySomeProtocol):
                case nameof(PortableVersion):
                case nameof(NotifyWhenReceivingFiles):
                case nameof(FavoritePreference):
                case nameof(SelectedPreference):
                case nameof(PinnedPreference):
                case nameof(UnlockTools):
                case nameof(IsEnableWindowsLogon):
                case nameof(LegacyMediaType):
                case nameof(SaveCredentialForgetPassword):
                case nameof(SaveCredentialForgetUserName):
                case nameof(SaveCredentialOnNotresponding):
                case nameof(SaveCredentialShowEditor):
                case nameof(OpenPasswordManagementShowEditor):
                case nameof(LegacyDataSource):
                case nameof(DefaultAskForCopySSHKey):
                case nameof(UseOldMacKeyManagementInterface):
                case nameof(UseSpaceToCheckCheckBoxes):
                case nameof(AskToSaveJabberCredentials):
                case nameof(AskToSaveSSHTunnelCredentials):
                case nameof(UserInterfaceTheme):
                case nameof(AlwaysUseProtocolInfo):
                case nameof(OpenToolTip):
                case nameof(RDODisplayCoordinates):
                case nameof(RDODisableEffects):
                case nameof(RDOBandWitdth):
                case nameof(RDODisableWallPaper):
                case nameof(RDOControlFullScreen):
                case nameof(RDODisableTheming):
                case nameof(RDOUseNativeResolution):
                case nameof(RDLocalSoundsPlayback):
                case nameof(RDORemoteSoundsPlayback):
                case nameof(VNCColorQuality):
                case nameof(VNCShowServerCursor):
                case nameof(VNCSwapMouseButtons):
                case nameof(VNCCompression):
                case nameof(VNCRefreshMode):
                case nameof(VNCServerCanMoveLocalCursor):
                case nameof(VNCUsePrimarySelection):
                case nameof(VNCUseClientCursor):
                case nameof(VNCAdditionalRealVnc):
                case nameof(VNCProtocolVersion):
                case nameof(VNCStretch):
                case nameof(RDRaConnectOnOpen):
                case nameof(RDDConnectOnOpen):
                case nameof(RDEnableUserNamePlaceHolder):
                case nameof(RDFKeyboardRecordingMode):
                case nameof(RDFKeyboardHook):
                case nameof(RDFExtendedMode):
                case nameof(RDFUseSmartSizing):
                case nameof(RDFDesktopExperience):
                case nameof(RDFDisableAdminMode):
                case nameof(RDFEnableTcpKeepalive):
                case nameof(RDFSmartSizingWidth):
                case nameof(RDFSmartSizingHeight):
                case nameof(RDSDisableInput):
                case nameof(RDLocalPrinterPlayback):
                case nameof(RDSmartcardRedirection):
                case nameof(RDNetworkAutoDetection):
                case nameof(RDBitmapCachingUsage):
                case nameof(RDBitmapCachingPersistence):
                case nameof(RDHerdwareAccelerations):
                case nameof(RDAuthenticationLevel):
                case nameof(RDCedentialsDelegation):
                case nameof(RDPDirectoryBrowser):
                case nameof(RDAudioRedirectionMode):
                case nameof(RDAudioCaptureRedirectionMode):
                case nameof(RDVideoPlaybackMode):
                case nameof(RDReconnectSession):
                case nameof(RDOverridePort):
                case nameof(RDInactivityTimeout):
                case nameof(RDRdpProtocol):
                case nameof(RDRpcTransport):
                case nameof(RDPerformanceFlags):
                case nameof(RDGatewayLogonMethod):
                case nameof(RDGatewayUseServerSettings):
                case nameof(RDForceCompression):
                case nameof(RDLoadBalanceInfo):
                case nameof(RDAuthenticationLevelOverride):
                case nameof(RDPermittedAuthenticationMethod):
                case nameof(RDSslBackend):
                case nameof(RDGatewayHostname):
                case nameof(RDGatewayAccessToken):
                case nameof(RDMacDesktopIntegration):
                case nameof(RDMacSwapCmdCtrl):
                case nameof(RDShowNotificationOnStart):
                case nameof(RDShowClipboardIndicator):
                case nameof(SSHColorQuality):
                case nameof(SSHEndOfLine):
                case nameof(SSHLogLevel):
                case nameof(SSHTerminalType):
                case nameof(TerminalFont):
                case nameof(TerminalFontSize):
                case nameof(TerminalBackgroundColor):
                case nameof(TerminalForegroundColor):
                // These labels use the member names exactly as they are written, so the matched
                // key strings carry the same numeric suffixes. For example, the key
                // "ConnectionType_8" matches, while "ConnectionType8" falls through to true.
                case nameof(ConnectionType_8):
                case nameof(ConnectionType_12):
                case nameof(ConnectionType_13):
                case nameof(ConnectionType_22):
                case nameof(ConnectionType_23):
                case nameof(ConnectionType_2):
                case nameof(ConnectionType_5):
                case nameof(ConnectionType_21):
                case nameof(ConnectionType_24):
                case nameof(ConnectionType_28):
                case nameof(DefaultEntryType):
                case nameof(AllowMCTelnetMode):
                case nameof(VNCSharedConnection):
                case nameof(VNCViewOnlyConnection):
                case nameof(VNCDotCursor):
                case nameof(RDScreenMode):
                case nameof(RDColors):
                case nameof(RDAuthentication):
                case nameof(RDRedirectSound):
                case nameof(RDAudioRecordingMode):
                case nameof(RDLoadBalance):
                case nameof(RDGateway):
                case nameof(RDUseWebRedirection):
                case nameof(RDAlwaysAskCredentials):
                case nameof(RDNetworkLevel):
                case nameof(RDSwitchToConsoleSession):
                case nameof(TerminalCursorShape):
                case nameof(TerminalAlternateScrollMode):
                case nameof(TerminalScrollbackLine):
                case nameof(TerminalTelnetBloc):
                case nameof(TerminalKeyboardConfiguration):
                case nameof(TerminalTelnetVerboseMode):
                case nameof(TerminalSShVerboseMode):
                case nameof(TerminalSocketVerboseMode):
                case nameof(FTPTransferType):
                case nameof(FTPDefaultViewLocal):
                case nameof(FTPDefaultViewRemote):
                case nameof(FTPPathSensitive):
                case nameof(FTPTimeZone):
                case nameof(FTPLogLevel):
                case nameof(FirstStartupHelpGuide):
                case nameof(ConnectionType_5Old):
                case nameof(BackUpProfileBeforeVersionUpdate):
                case nameof(ProxyDetection):
                case nameof(ConfirmBeforeClosing):
                case nameof(GeneralCertificateStore):
                case nameof(ShowInformationQuickConnect):
                case nameof(ShowRestartNow):
                case nameof(BackupBeforeUpgradeDatabase):
                    // Trace for the key "DefaultTimeout": if it is not in _NotifyOptions, the
                    // switch matches its label and control reaches here, returning false.
                    // Foundation then sends no automatic notification for that key when its setter
                    // runs.
                    return false;

                // Unlisted keys leave the switch and reach the final return instead of returning
                // false.
                default:
                    break;
            }

            // The default is true, so any key not named in _NotifyOptions or the list keeps
            // Foundation's automatic notification. For example, a key such as "SomethingElse" gets
            // true and needs no manual calls in its setter.
            return true;
        }
    }
}
