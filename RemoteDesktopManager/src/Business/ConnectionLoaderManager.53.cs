
/*
 * Fills two static lookup tables of the ConnectionLoaderManager partial class, each pairing a
 * CommonProperties key with a ConnectionLoaderPropertyType tag. InitializePropertyMappings adds
 * sixty pairs to c647f889e03b8a646f1387f039cc1158e, and InitializeJumpHostPropertyMappings adds
 * five pairs to ce7a2c386b2fac4d5186589899a02928a. Both methods are private and static, so only
 * code inside this partial class can run them. Neither returns anything; their effect is what the
 * Add calls leave in those two shared fields. Neither method reads the other's table, so either
 * can run without the other.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Initialize Property Data

        /// <summary>
        /// Adds sixty key-to-type pairs in a fixed order, one Add call per line, with no branching,
        /// so every call tries to add the same set of pairs. The only tags used here are Enum,
        /// String, Bool and Int. Nothing is cleared or checked first, so the result of running this
        /// a second time depends on how the field's Add handles a key that is already present.
        /// </summary>
        private static void InitializePropertyMappings()
        {
            // The keys follow no sorted order, so a new property can go in as another line
            // anywhere in this list. Adding the same key twice within this method would run into
            // the same repeat-key handling as a second call of the whole method.
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionScriptLogin, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.VaultPositive, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionScriptViewerWaitForExit, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.DockingInteraction_FloatingWindows_ShowFloatingInformation, ConnectionLoaderPropertyType.Bool);
            // GitDelay is the first pair here tagged Int; FreeRDPServerPort is the only other Int
            // entry in this method.
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.GitDelay, ConnectionLoaderPropertyType.Int);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectSDCard, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectClipboard, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectPrinters, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectSound, ConnectionLoaderPropertyType.Bool);
            // ConnectionBROption0 here and ConnectionBROption12 further down are separate keys
            // with their own tags, String and Enum.
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionBROption0, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPServerPort, ConnectionLoaderPropertyType.Int);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedRDPUseCredsSSP, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.InvokePrivileged, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPGFXH264, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectSDCardName, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectSDCardPath, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectSDCardReadOnly, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPMultiMonitors, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPSelectedMonitors, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.SELROVIA_PreviewMonitorIDs, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedRDPCredentialProvider, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionBROption12, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionExecuteBeforeConnectionTimeout, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedSmartAudioDevices, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedAltMouseCursor, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.GitDescription, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.KiTTYShadowUser, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.XDMCPProtocol, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.XDMCPMinWidth, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedReconnectionPasswordMode, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.RDPSettingsMode, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.VirtualUseThumbprint, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.VSphereDonotConnectOnStartRDM, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionStartupScript, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedFreeRDPServerMode, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectDrives, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionPuttyLogFileName, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectGfxSmallCache, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.MacAddress, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AzureWindowsServerScheduledBackupsRetentionPeriod, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionOverrideCredentials, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPGFXAVC444, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AzureWindowsServerNetworkPublicIPAddressId, ConnectionLoaderPropertyType.String);
            // JumpHostUserName is added here and again to the jump-host table, tagged String both
            // times, so a lookup of this key gives the same tag from either table. Changing its
            // tag in only one place would make the two tables disagree.
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.JumpHostUserName, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionGeneralHyperlink, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.SELROVIA_OpenConnection, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionGFTPSSLCertificateValidation, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.SSHTunnelPort, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AzureWindowsServerNetworkNetworkSecurityGroupId, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AdvancedKeyboardHookMode, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AzureWindowsServerStoragesStrategy, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.AzureWindowsServerNetworkVirtualNetworkId, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionExecuteBeforeConnectionSupersedeBatchParameters, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.SSHTunnelProxyOptionsVoltaireMode, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.FreeRDPRedirectPort, ConnectionLoaderPropertyType.Bool);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.MSHOME1, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.WhatsUpForceGroup, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ExternalTool, ConnectionLoaderPropertyType.String);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.EC2Hostname, ConnectionLoaderPropertyType.Enum);
            c647f889e03b8a646f1387f039cc1158e.Add(CommonProperties.ConnectionScriptCaptureName, ConnectionLoaderPropertyType.Enum);
        }

        /// <summary>
        /// Builds the smaller table, five pairs in a separate field,
        /// ce7a2c386b2fac4d5186589899a02928a, so its set of keys can differ from the general
        /// table's. Of its five keys, only JumpHostUserName also appears in
        /// InitializePropertyMappings. The others, such as JumpHostHostname and
        /// ConnectionSSHTunnelConnection, are added only here. As in the other method, nothing is
        /// cleared or checked before the Add calls.
        /// </summary>
        private static void InitializeJumpHostPropertyMappings()
        {
            ce7a2c386b2fac4d5186589899a02928a.Add(CommonProperties.ConnectionSSHTunnelConnection, ConnectionLoaderPropertyType.Enum);
            ce7a2c386b2fac4d5186589899a02928a.Add(CommonProperties.JumpHostHostname, ConnectionLoaderPropertyType.String);
            // ConnectionBROptions9 is a different key from the ConnectionBROption0 and
            // ConnectionBROption12 entries of the general table, and it is added only here.
            ce7a2c386b2fac4d5186589899a02928a.Add(CommonProperties.ConnectionBROptions9, ConnectionLoaderPropertyType.Bool);
            ce7a2c386b2fac4d5186589899a02928a.Add(CommonProperties.JumpHostUserName, ConnectionLoaderPropertyType.String);
            // AdvancedProxyStatement is the only Int entry in this table, so the five pairs here
            // use all four tags: Enum, String, Bool and Int.
            ce7a2c386b2fac4d5186589899a02928a.Add(CommonProperties.AdvancedProxyStatement, ConnectionLoaderPropertyType.Int);
        }

        #endregion
    }
}
