/*
 * Maps the string keys of connection properties onto ConnectionLoaderPropertyType values, using
 * static read-only dictionaries that are built once, when the type is first initialized. One broad
 * table holds keys without a type prefix, and each further table gathers keys that share a prefix
 * or a theme, so a key is resolved by looking it up in the table that applies to it. Several
 * tables send differently named keys to the same enum value, such as Password, Host or BrokerHost,
 * which folds those keys into one property. Every table uses the default ordinal, case-sensitive
 * string comparer, so a key must match its spelling exactly. A static flag, shared by every
 * caller, starts as false.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Being static, this holds one value for the whole application domain rather than one per
        /// call or per instance. The explicit false is the same as the default a bool field gets
        /// anyway, so dropping the initializer would not change its starting state.
        /// </summary>
        private static bool fullInitialized = false;

        #region Dictionnaries
        /// <summary>
        /// Holds the general keys, which carry no type prefix; each key is spelled exactly like the
        /// member it yields, so "Color" resolves to ConnectionLoaderPropertyType.Color. The
        /// collection initializer calls Add for each pair. Adding a key that is already present
        /// therefore throws ArgumentException during static initialization. That shows up as a
        /// TypeInitializationException the first time the class is used, and it leaves every table
        /// in the class unusable, not just this one.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderBase = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "Group", ConnectionLoaderPropertyType.Group },
            { "Name", ConnectionLoaderPropertyType.Name },
            { "Icon", ConnectionLoaderPropertyType.Icon },
            { "Protected", ConnectionLoaderPropertyType.Protected },
            { "Duplicated", ConnectionLoaderPropertyType.Duplicated },
            { "Comment", ConnectionLoaderPropertyType.Comment },
            { "Color", ConnectionLoaderPropertyType.Color },
            { "DisableSessionSharing", ConnectionLoaderPropertyType.DisableSessionSharing },
            { "Keywords", ConnectionLoaderPropertyType.Keywords },
            { "HighPriority", ConnectionLoaderPropertyType.HighPriority },
            { "CachedCredentials", ConnectionLoaderPropertyType.CachedCredentials },
            { "Span", ConnectionLoaderPropertyType.Span },
            { "ExecuteBeforeConnect", ConnectionLoaderPropertyType.ExecuteBeforeConnect },
            { "BeforeConnect", ConnectionLoaderPropertyType.BeforeConnect },
            { "WaitForExit", ConnectionLoaderPropertyType.WaitForExit },
            { "ExecuteAfterConnect", ConnectionLoaderPropertyType.ExecuteAfterConnect },
            { "AfterConnect", ConnectionLoaderPropertyType.AfterConnect },
            { "WaitForExitAfter", ConnectionLoaderPropertyType.WaitForExitAfter },
            { "ExecuteBeforeDisconnect", ConnectionLoaderPropertyType.ExecuteBeforeDisconnect },
            { "BeforeDisconnect", ConnectionLoaderPropertyType.BeforeDisconnect },
            { "WaitForExitBeforeDisconnect", ConnectionLoaderPropertyType.WaitForExitBeforeDisconnect },
            { "Host", ConnectionLoaderPropertyType.Host },
            { "Username", ConnectionLoaderPropertyType.Username },
            { "Password", ConnectionLoaderPropertyType.Password },
            { "RDGatewayUsage", ConnectionLoaderPropertyType.RDGatewayUsage },
            { "RDGatewayHostname", ConnectionLoaderPropertyType.RDGatewayHostname },
            { "RDGatewayExternalCredentialProvider", ConnectionLoaderPropertyType.RDGatewayExternalCredentialProvider },
            { "RDGatewayUsername", ConnectionLoaderPropertyType.RDGatewayUsername },
            { "RDGatewayPassword", ConnectionLoaderPropertyType.RDGatewayPassword },
            { "RDGatewayDomain", ConnectionLoaderPropertyType.RDGatewayDomain },
            { "Domain", ConnectionLoaderPropertyType.Domain },
            { "TweakSubConnectionTypes", ConnectionLoaderPropertyType.TweakSubConnectionTypes },
            { "Variables", ConnectionLoaderPropertyType.Variables },
            { "UserTag", ConnectionLoaderPropertyType.UserTag },
            { "AutomaticResize", ConnectionLoaderPropertyType.AutomaticResize },
            { "TabColor", ConnectionLoaderPropertyType.TabColor }
        };

        /// <summary>
        /// Each key is identical to the name of the member it yields, for example "AdbPort" gives
        /// AdbPort. Because the comparer is ordinal and case-sensitive, looking up "adbPort"
        /// misses: TryGetValue would return false and the indexer would throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderADB = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "AdbAdapter", ConnectionLoaderPropertyType.AdbAdapter },
            { "AdbOutputDirectory", ConnectionLoaderPropertyType.AdbOutputDirectory },
            { "AdbHost", ConnectionLoaderPropertyType.AdbHost },
            { "AdbPort", ConnectionLoaderPropertyType.AdbPort },
            { "AdbIsCastWindowFullScreen", ConnectionLoaderPropertyType.AdbIsCastWindowFullScreen },
            { "AdbIsCastWindowAlwaysOnTop", ConnectionLoaderPropertyType.AdbIsCastWindowAlwaysOnTop },
            { "AdbIsCastWindowNoControlPanel", ConnectionLoaderPropertyType.AdbIsCastWindowNoControlPanel },
            { "AdbBitRate", ConnectionLoaderPropertyType.AdbBitRate }
        };

        /// <summary>
        /// Unlike most tables, four keys here fold into general members that loaderBase also
        /// returns. "DaTeServer" yields Host, and the username, password and domain keys yield
        /// Username, Password and Domain. For example, "DaTeServer" and loaderBase's "Host" give
        /// the same value, so the returned value alone cannot tell them apart. The remaining four
        /// keys get DaTe-specific members.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderDaTe = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "DaTeServer", ConnectionLoaderPropertyType.Host },
            { "DaTeUsername", ConnectionLoaderPropertyType.Username },
            { "DaTePassword", ConnectionLoaderPropertyType.Password },
            { "DaTeDomain", ConnectionLoaderPropertyType.Domain },
            { "DaTeMaxRetryCount", ConnectionLoaderPropertyType.DaTeMaxRetryCount },
            { "DaTeRecentServices", ConnectionLoaderPropertyType.DaTeRecentServices },
            { "DaTeServiceVerificationOption", ConnectionLoaderPropertyType.DaTeServiceVerificationOption },
            { "DaTeIsManualEnvironment", ConnectionLoaderPropertyType.DaTeIsManualEnvironment }
        };

        /// <summary>
        /// The keys here start with File rather than with the table's name, and each maps to the
        /// member with the same spelling. The 14 entries cover the software, embedded, backup and
        /// link settings, and each has its own member, so none of them collapses into a shared
        /// property.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderExcel = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "FileSoftwareExtension", ConnectionLoaderPropertyType.FileSoftwareExtension },
            { "FileEmbeddedExtension", ConnectionLoaderPropertyType.FileEmbeddedExtension },
            { "FileSoftwarePath", ConnectionLoaderPropertyType.FileSoftwarePath },
            { "FileSoftwareArgument", ConnectionLoaderPropertyType.FileSoftwareArgument },
            { "FileEmbeddedPath", ConnectionLoaderPropertyType.FileEmbeddedPath },
            { "FileEmbeddedArgument", ConnectionLoaderPropertyType.FileEmbeddedArgument },
            { "FileBackupPath", ConnectionLoaderPropertyType.FileBackupPath },
            { "FileBackupArgument", ConnectionLoaderPropertyType.FileBackupArgument },
            { "FileBackupSoftwareArgument", ConnectionLoaderPropertyType.FileBackupSoftwareArgument },
            { "FileEmbeddedReadOnly", ConnectionLoaderPropertyType.FileEmbeddedReadOnly },
            { "FileLinkPath", ConnectionLoaderPropertyType.FileLinkPath },
            { "FileLinkIsLangFilterChecked", ConnectionLoaderPropertyType.FileLinkIsLangFilterChecked },
            { "FileLinkIsSearchFilterChecked", ConnectionLoaderPropertyType.FileLinkIsSearchFilterChecked },
            { "FileLinkIsReplaceFilterChecked", ConnectionLoaderPropertyType.FileLinkIsReplaceFilterChecked }
        };

        /// <summary>
        /// The mapping is mixed. "HyperVUsername" and "HyperVDomain" keep their own HyperV members,
        /// but "HyperVPassword" resolves to the shared Password member, the same value loaderBase
        /// returns for "Password". Password is also the value of keys in loaderDaTe, loaderSsmsvc,
        /// loaderTfsvc and loaderVeeam, so turning enum values back into keys across tables is not
        /// one-to-one. Long keys such as "HyperVUseExtendedSessionIfAvaillable" must match
        /// character for character.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderHyperV = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "HyperVServer", ConnectionLoaderPropertyType.HyperVServer },
            { "HyperVUsername", ConnectionLoaderPropertyType.HyperVUsername },
            { "HyperVPassword", ConnectionLoaderPropertyType.Password },
            { "HyperVDomain", ConnectionLoaderPropertyType.HyperVDomain },
            { "HyperVPort", ConnectionLoaderPropertyType.HyperVPort },
            { "HyperVIgnoreInvalidCertificate", ConnectionLoaderPropertyType.HyperVIgnoreInvalidCertificate },
            { "HyperVGeometry", ConnectionLoaderPropertyType.HyperVGeometry },
            { "HyperVSize", ConnectionLoaderPropertyType.HyperVSize },
            { "HyperVServicePort", ConnectionLoaderPropertyType.HyperVServicePort },
            { "HyperVEnableNegotiation", ConnectionLoaderPropertyType.HyperVEnableNegotiation },
            { "HyperVCredSspSupport", ConnectionLoaderPropertyType.HyperVCredSspSupport },
            { "HyperVCookieAuthentication", ConnectionLoaderPropertyType.HyperVCookieAuthentication },
            { "HyperVRedirectClipboard", ConnectionLoaderPropertyType.HyperVRedirectClipboard },
            { "HyperVRedirectDrives", ConnectionLoaderPropertyType.HyperVRedirectDrives },
            { "HyperVRedirectDevices", ConnectionLoaderPropertyType.HyperVRedirectDevices },
            { "HyperVRedirectPrinting", ConnectionLoaderPropertyType.HyperVRedirectPrinting },
            { "HyperVColorDepth", ConnectionLoaderPropertyType.HyperVColorDepth },
            { "HyperVLoadCredentialsFromWindows", ConnectionLoaderPropertyType.HyperVLoadCredentialsFromWindows },
            { "HyperVSaveCredsToWindows", ConnectionLoaderPropertyType.HyperVSaveCredsToWindows },
            { "HyperVFullscreen", ConnectionLoaderPropertyType.HyperVFullscreen },
            { "HyperVMultiMonitor", ConnectionLoaderPropertyType.HyperVMultiMonitor },
            { "HyperVMonitorList", ConnectionLoaderPropertyType.HyperVMonitorList },
            { "HyperVAutoConnectBehavior", ConnectionLoaderPropertyType.HyperVAutoConnectBehavior },
            { "HyperVAutoConnectVmid", ConnectionLoaderPropertyType.HyperVAutoConnectVmid },
            { "HyperVUseExtendedSessionIfAvaillable", ConnectionLoaderPropertyType.HyperVUseExtendedSessionIfAvaillable },
            { "HyperVAutoVMConnectOption", ConnectionLoaderPropertyType.HyperVAutoVMConnectOption }
        };

        /// <summary>
        /// Here the key names differ from the member names: "OnePasswordVaultName" yields
        /// OnePasswordVault. The key therefore cannot be produced from the member with ToString, or
        /// parsed back with Enum.Parse, so this table is what links the two.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderOnePassword = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "OnePasswordVaultName", ConnectionLoaderPropertyType.OnePasswordVault },
            { "OnePasswordGuid", ConnectionLoaderPropertyType.OnePasswordGuid }
        };

        /// <summary>
        /// This table shares no key with loaderRDP, so "RDPFilePath" resolves only here and
        /// "RDPPort" only there. Searching the wrong table misses the key. "RDPGeometry" here and
        /// "RDPSizeGeometry" in loaderRDP are separate keys that yield separate members.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderRDPConfigured = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "RDPFilePath", ConnectionLoaderPropertyType.RDPFilePath },
            { "RDPGeometryMonitorList", ConnectionLoaderPropertyType.RDPGeometryMonitorList },
            { "RDPGeometry", ConnectionLoaderPropertyType.RDPGeometry },
            { "RDPRestrictedAdmin",  ConnectionLoaderPropertyType.RDPRestrictedAdmin },
            { "RDPRemoteCredentialsGuard", ConnectionLoaderPropertyType.RDPRemoteCredentialsGuard }
        };

        /// <summary>
        /// The last entry breaks the prefix pattern: the bare key "Adapter" yields RDPAdapter. A
        /// lookup for "RDPAdapter" in this table therefore misses. loaderBase has no "Adapter" key
        /// either, so the bare key resolves only through this table.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderRDP = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "RDPPort", ConnectionLoaderPropertyType.RDPPort },
            { "RDPColorDepth", ConnectionLoaderPropertyType.RDPColorDepth },
            { "RDPClipboardSharing", ConnectionLoaderPropertyType.RDPClipboardSharing },
            { "RDPLoadBalancingInfo", ConnectionLoaderPropertyType.RDPLoadBalancingInfo },
            { "RDPSmartSizing", ConnectionLoaderPropertyType.RDPSmartSizing },
            { "RDPWindowsToOpen", ConnectionLoaderPropertyType.RDPWindowsToOpen },
            { "RDPSizeGeometry", ConnectionLoaderPropertyType.RDPSizeGeometry },
            { "RDPMstscMode", ConnectionLoaderPropertyType.RDPMstscMode },
            { "RDPDoNotShowAlertNoAudio", ConnectionLoaderPropertyType.RDPDoNotShowAlertNoAudio },
            { "RDPForceAuthenticationLevel", ConnectionLoaderPropertyType.RDPForceAuthenticationLevel },
            { "Adapter", ConnectionLoaderPropertyType.RDPAdapter }
        };

        /// <summary>
        /// Three keys, each yielding the member of the same name. The trailing comma after the last
        /// pair is legal in a collection initializer and adds no entry. These members are separate
        /// from those of loaderSftpTunnel, so "SftpPrivateKey" and "SftpTunnelPrivateKey" resolve
        /// to different values.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSftp = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SftpUsePrivateKey", ConnectionLoaderPropertyType.SftpUsePrivateKey },
            { "SftpPrivateKey", ConnectionLoaderPropertyType.SftpPrivateKey },
            { "SftpRemoteFolder", ConnectionLoaderPropertyType.SftpRemoteFolder },
        };

        /// <summary>
        /// Key and member casing differ in the last two entries: the key
        /// "SSHUseRemoteDirectoryForSftp" yields SshUseRemoteDirectoryForSftp. Under the ordinal
        /// comparer, the upper-case SSH spelling is the one a lookup must supply;
        /// "SshUseRemoteDirectoryForSftp" used as a key finds nothing in this table.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSSH = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SSHPort", ConnectionLoaderPropertyType.SSHPort },
            { "SSHColorDepth", ConnectionLoaderPropertyType.SSHColorDepth },
            { "SSHUseMinFifoSize", ConnectionLoaderPropertyType.SSHUseMinFifoSize },
            { "SSHSMinFifoSizeValue", ConnectionLoaderPropertyType.SSHSMinFifoSizeValue },
            { "SSHUseRemoteDirectoryForSftp", ConnectionLoaderPropertyType.SshUseRemoteDirectoryForSftp },
            { "SSHRemoteDirectoryForSftp", ConnectionLoaderPropertyType.SshRemoteDirectoryForSftp }
        };

        /// <summary>
        /// These keys use the mixed-case Ssh prefix, unlike the SSH prefix of loaderSSH, and each
        /// one equals its member name. SshTunnelUsername and SshTunnelPassword yield their own
        /// members rather than the general Username and Password, so tunnel credentials stay apart
        /// from those in loaderBase.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSSHTunnel = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SshTunnelPort", ConnectionLoaderPropertyType.SshTunnelPort },
            { "SshTunnelUseUsernamePassword", ConnectionLoaderPropertyType.SshTunnelUseUsernamePassword },
            { "SshTunnelUsePrivateKey", ConnectionLoaderPropertyType.SshTunnelUsePrivateKey },
            { "SshTunnelPrivateKey", ConnectionLoaderPropertyType.SshTunnelPrivateKey },
            { "SshTunnelUsername", ConnectionLoaderPropertyType.SshTunnelUsername },
            { "SshTunnelPassword", ConnectionLoaderPropertyType.SshTunnelPassword }
        };

        /// <summary>
        /// The keys spell Lowspeed with a lower-case s, while the members use LowSpeed.
        /// "RDPLowspeedProxyUserName" also yields RDPLowSpeedProxyUsername. Neither direction can
        /// be derived by converting strings, so a lookup must supply the exact key spellings listed
        /// here.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderDaldevel = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "RDPLowspeedProxy", ConnectionLoaderPropertyType.RDPLowSpeedProxy },
            { "RDPLowspeedProxyHost", ConnectionLoaderPropertyType.RDPLowSpeedProxyHost },
            { "RDPLowspeedProxyUserName", ConnectionLoaderPropertyType.RDPLowSpeedProxyUsername },
            { "RDPLowspeedProxyPassword", ConnectionLoaderPropertyType.RDPLowSpeedProxyPassword },
            { "RDPLowspeedProxyPort", ConnectionLoaderPropertyType.RDPLowSpeedProxyPort }
        };

        /// <summary>
        /// Six keys, each equal to its member name. The custom-port pair has counterparts in
        /// loaderMySql, but MySqlUseCustomPort and MySqlCustomPort are different members. Keys with
        /// the same shape under a different prefix therefore never merge into one property.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSQLServer = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SQLServerUseCustomPort", ConnectionLoaderPropertyType.SQLServerUseCustomPort },
            { "SQLServerCustomPort", ConnectionLoaderPropertyType.SQLServerCustomPort },
            { "SQLServerTrustedConnection", ConnectionLoaderPropertyType.SQLServerTrustedConnection },
            { "SQLServerDatabase", ConnectionLoaderPropertyType.SQLServerDatabase },
            { "SQLServerRowLimit", ConnectionLoaderPropertyType.SQLServerRowLimit },
            { "SQLServerMaxConnection", ConnectionLoaderPropertyType.SQLServerMaxConnection }
        };

        /// <summary>
        /// Four keys, each mapped to the member of the same name. The key here is
        /// "TelnetMinFifoSizeValue", while loaderSSH uses "SSHSMinFifoSizeValue". Building one
        /// table's keys from the other's by swapping the prefix would therefore not match both.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderTelnet = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "TelnetPort", ConnectionLoaderPropertyType.TelnetPort },
            { "TelnetColorDepth", ConnectionLoaderPropertyType.TelnetColorDepth },
            { "TelnetUseMinFifoSize", ConnectionLoaderPropertyType.TelnetUseMinFifoSize },
            { "TelnetMinFifoSizeValue", ConnectionLoaderPropertyType.TelnetMinFifoSizeValue }
        };

        /// <summary>
        /// Two keys fold into shared members. "SsmsvcHost" yields BrokerHost, which loaderTfsvc
        /// also returns for "TfsvcHost", and "SsmsvcPassword" yields the general Password.
        /// "SsmsvcUsername" stays on its own member, so the username and password from this table
        /// end up in different families of members.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSsmsvc = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SsmsvcVisualStudioVersion", ConnectionLoaderPropertyType.SsmsvcVisualStudioVersion },
            { "SsmsvcHost", ConnectionLoaderPropertyType.BrokerHost },
            { "SsmsvcRootSuffix", ConnectionLoaderPropertyType.SsmsvcRootSuffix },
            { "SsmsvcServerName", ConnectionLoaderPropertyType.SsmsvcServerName },
            { "SsmsvcConnectToServer", ConnectionLoaderPropertyType.SsmsvcConnectToServer },
            { "SsmsvcServerNameHistory", ConnectionLoaderPropertyType.SsmsvcServerNameHistory },
            { "SsmsvcAuthentification", ConnectionLoaderPropertyType.SsmsvcAuthentification },
            { "SsmsvcUsername", ConnectionLoaderPropertyType.SsmsvcUsername },
            { "SsmsvcPassword", ConnectionLoaderPropertyType.Password }
        };

        /// <summary>
        /// Six of the eleven keys map to members without the Tfsvc prefix. The three file keys
        /// yield CodeEditorFileExtension, CodeEditorFilePath and CodeEditorFileArgument,
        /// "TfsvcHost" yields BrokerHost, and the username and password keys yield the general
        /// Username and Password. For example, "TfsvcUsername" and loaderBase's "Username" return
        /// the same member. Changing one of these values moves the key out of that shared property.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderTfsvc= new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "TfsvcVisualStudioVersion", ConnectionLoaderPropertyType.TfsvcVisualStudioVersion },
            { "TfsvcUseLocalWorkspace", ConnectionLoaderPropertyType.TfsvcUseLocalWorkspace },
            { "TfsvcFileExtension", ConnectionLoaderPropertyType.CodeEditorFileExtension },
            { "TfsvcFilePath", ConnectionLoaderPropertyType.CodeEditorFilePath },
            { "TfsvcFileArgument", ConnectionLoaderPropertyType.CodeEditorFileArgument },
            { "TfsvcHost", ConnectionLoaderPropertyType.BrokerHost },
            { "TfsvcTeamProject", ConnectionLoaderPropertyType.TfsvcTeamProject },
            { "TfsvcFilePathHistory", ConnectionLoaderPropertyType.TfsvcFilePathHistory },
            { "TfsvcAuthentification", ConnectionLoaderPropertyType.TfsvcAuthentification },
            { "TfsvcUsername", ConnectionLoaderPropertyType.Username },
            { "TfsvcPassword", ConnectionLoaderPropertyType.Password }
        };

        /// <summary>
        /// Ten keys, each equal to its member name. VNCSmartSizing is a separate member from
        /// RDPSmartSizing in loaderRDP, so the same setting name stays distinct under each prefix.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderVNC = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "VNCPort", ConnectionLoaderPropertyType.VNCPort },
            { "VNCCompressionLevel", ConnectionLoaderPropertyType.VNCCompressionLevel },
            { "VNCQualityLevel", ConnectionLoaderPropertyType.VNCQualityLevel },
            { "VNCExchangeEncoding", ConnectionLoaderPropertyType.VNCExchangeEncoding },
            { "VNCExchangeEncodingEncrypt", ConnectionLoaderPropertyType.VNCExchangeEncodingEncrypt },
            { "VNCDisableDisplayEffect", ConnectionLoaderPropertyType.VNCDisableDisplayEffect },
            { "VNCSmartSizing", ConnectionLoaderPropertyType.VNCSmartSizing },
            { "VNCSize", ConnectionLoaderPropertyType.VNCSize },
            { "VNCWindowGeometry", ConnectionLoaderPropertyType.VNCWindowGeometry },
            { "VNCRealTimeChange", ConnectionLoaderPropertyType.VNCRealTimeChange }
        };

        /// <summary>
        /// A table with one entry. Any other key misses here, including the RDGateway keys of
        /// loaderBase, which resolve to their own members only through that table.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderTSGateway = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "TSGatewayIdentity", ConnectionLoaderPropertyType.TSGatewayIdentity }
        };

        /// <summary>
        /// Four keys, each mapped to the member with the same spelling. None of them folds into a
        /// shared member, so the values returned by this table belong only to these keys.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderActiveSql = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "ActiveSqlMaximumDatabase", ConnectionLoaderPropertyType.ActiveSqlMaximumDatabase },
            { "ActiveSqlPacketSize", ConnectionLoaderPropertyType.ActiveSqlPacketSize },
            { "ActiveSqlVanilla", ConnectionLoaderPropertyType.ActiveSqlVanilla },
            { "ActiveSqlUnlimitedQuery", ConnectionLoaderPropertyType.ActiveSqlUnlimitedQuery }
        };

        /// <summary>
        /// Fourteen keys, each equal to its member name. Unlike loaderDaTe, the username, password
        /// and domain keys here keep HttpUsername, HttpPassword and HttpDomain rather than the
        /// general members. The keys with a lower-case tail, such as "HttpNowebcontrol", must be
        /// supplied in exactly that casing.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderHttp = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "HttpScheme", ConnectionLoaderPropertyType.HttpScheme },
            { "HttpUsername", ConnectionLoaderPropertyType.HttpUsername },
            { "HttpPassword", ConnectionLoaderPropertyType.HttpPassword },
            { "HttpDomain", ConnectionLoaderPropertyType.HttpDomain },
            { "HttpProxy", ConnectionLoaderPropertyType.HttpProxy },
            { "HttpIgnoreCertificate", ConnectionLoaderPropertyType.HttpIgnoreCertificate },
            { "HttpSaveTwitter", ConnectionLoaderPropertyType.HttpSaveTwitter },
            { "HttpUseScreenshot", ConnectionLoaderPropertyType.HttpUseScreenshot },
            { "HttpUrlFilter", ConnectionLoaderPropertyType.HttpUrlFilter },
            { "HttpNowebcontrol", ConnectionLoaderPropertyType.HttpNowebcontrol },
            { "HttpNonavigate", ConnectionLoaderPropertyType.HttpNonavigate },
            { "HttpNoaddressbar", ConnectionLoaderPropertyType.HttpNoaddressbar },
            { "HttpNotoolbar", ConnectionLoaderPropertyType.HttpNotoolbar },
            { "HttpNopress", ConnectionLoaderPropertyType.HttpNopress }
        };

        /// <summary>
        /// A table with one entry; its key equals the member name, so only
        /// "InternalToolAdapterType", spelled exactly, resolves here.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderInternalTool = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "InternalToolAdapterType", ConnectionLoaderPropertyType.InternalToolAdapterType }
        };

        /// <summary>
        /// Two keys, each equal to its member name; any other spelling or casing misses under the
        /// ordinal comparer.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderIptv = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "IptvUrl", ConnectionLoaderPropertyType.IptvUrl },
            { "IptvUserAgent", ConnectionLoaderPropertyType.IptvUserAgent }
        };

        /// <summary>
        /// Its one key yields QueryAdapterSelectedVSVersion. That is the same member
        /// loaderMacroQueryTool returns for the different key "QueryToolAdapterSelectedVSVersion",
        /// so either spelling leads to one property, as long as the matching table is searched.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderMacroToolSSMS = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "QueryAdapterSelectedVSVersion", ConnectionLoaderPropertyType.QueryAdapterSelectedVSVersion }
        };

        /// <summary>
        /// Seven keys, each equal to its member name. The trailing comma after the last pair adds
        /// no entry. MySqlSshTunnel and MySqlSshPortForwarding are their own members and do not
        /// resolve through loaderSSHTunnel.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderMySql = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "MySqlUseCustomPort", ConnectionLoaderPropertyType.MySqlUseCustomPort },
            { "MySqlCustomPort", ConnectionLoaderPropertyType.MySqlCustomPort },
            { "MySqlTrustedConnection", ConnectionLoaderPropertyType.MySqlTrustedConnection },
            { "MySqlDatabase", ConnectionLoaderPropertyType.MySqlDatabase },
            { "MySqlCharset", ConnectionLoaderPropertyType.MySqlCharset },
            { "MySqlSshTunnel", ConnectionLoaderPropertyType.MySqlSshTunnel },
            { "MySqlSshPortForwarding", ConnectionLoaderPropertyType.MySqlSshPortForwarding },
        };

        /// <summary>
        /// The keys spell HyperV, while the members spell Hyperv, and "RDPHyperVVmName" yields
        /// RDPHypervVmIdName. Keys and members cannot be converted into each other by casing rules
        /// alone. The trailing comma after the last pair adds no entry.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderRDPHyperVEmbedded = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "RDPHyperVUsername", ConnectionLoaderPropertyType.RDPHypervUsername },
            { "RDPHyperVIsDetectVmName", ConnectionLoaderPropertyType.RDPHypervIsDetectVmName },
            { "RDPHyperVHostName", ConnectionLoaderPropertyType.RDPHypervHostName },
            { "RDPHyperVVmName", ConnectionLoaderPropertyType.RDPHypervVmIdName },
            { "RDPHyperVIsSelfConnect", ConnectionLoaderPropertyType.RDPHypervIsSelfConnect },
            { "RDPHyperVIsConsoleConnection", ConnectionLoaderPropertyType.RDPHypervIsConsoleConnection },
        };

        /// <summary>
        /// A table with one entry; the key equals the member name and must be supplied in exactly
        /// this casing.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderLogMeIn = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "LogMeInAuthenticationProfile", ConnectionLoaderPropertyType.LogMeInAuthenticationProfile }
        };

        /// <summary>
        /// This table shares its value with loaderMacroToolSSMS. If both tables were inverted
        /// together, the one member would have two candidate keys, so any mapping from enum value
        /// back to key has to pick one of them.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderMacroQueryTool = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "QueryToolAdapterSelectedVSVersion", ConnectionLoaderPropertyType.QueryAdapterSelectedVSVersion }
        };

        /// <summary>
        /// The keys mix a plain "ScriptHost" with keys that start with a lower-case vRA, and each
        /// maps to a member of identical spelling. Under the ordinal comparer, a lookup such as
        /// "VRASelectedProject" with a capital V finds nothing.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderMacroVM = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "ScriptHost", ConnectionLoaderPropertyType.ScriptHost },
            { "vRASelectedProject", ConnectionLoaderPropertyType.vRASelectedProject },
            { "vRAVmNameTemplate", ConnectionLoaderPropertyType.vRAVmNameTemplate },
            { "vRASelectedCatalog", ConnectionLoaderPropertyType.vRASelectedCatalog },
            { "vRASelectedEntitlement", ConnectionLoaderPropertyType.vRASelectedEntitlement }
        };

        /// <summary>
        /// A table with one entry. The key equals the member name, and the trailing comma after it
        /// adds no second entry.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderKeeper = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "KeeperApplicationKey", ConnectionLoaderPropertyType.KeeperApplicationKey },
        };

        /// <summary>
        /// The keys use two prefixes, PassBolt and PasswordBolt. "PassBoltApplicationId" yields
        /// PassBoltApplicationIdType, while the other four keys equal their member names. The
        /// trailing comma adds no entry, so the table holds five pairs.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderPassBolt = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "PassBoltApplicationId", ConnectionLoaderPropertyType.PassBoltApplicationIdType },
            { "PassBoltUseSffCredentialLookup", ConnectionLoaderPropertyType.PassBoltUseSffCredentialLookup },
            { "PasswordBoltUseCustomAlias", ConnectionLoaderPropertyType.PasswordBoltUseCustomAlias },
            { "PasswordBoltCustomFolderUniqueId", ConnectionLoaderPropertyType.PasswordBoltCustomFolderUniqueId },
            { "PasswordBoltCustomResourceName", ConnectionLoaderPropertyType.PasswordBoltCustomResourceName },
        };

        /// <summary>
        /// Six keys, each equal to its member name. "PhdHost" keeps its own member rather than
        /// folding into Host the way the server key of loaderDaTe does.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderPhd = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "PhdUseHistorical", ConnectionLoaderPropertyType.PhdUseHistorical },
            { "PhdStartTime", ConnectionLoaderPropertyType.PhdStartTime },
            { "PhdEndTime", ConnectionLoaderPropertyType.PhdEndTime },
            { "PhdBufferSize", ConnectionLoaderPropertyType.PhdBufferSize },
            { "PhdUsePHDServer", ConnectionLoaderPropertyType.PhdUsePHDServer },
            { "PhdHost", ConnectionLoaderPropertyType.PhdHost }
        };

        /// <summary>
        /// The key "HyperVshellCommand" has a lower-case s, while the member is HyperVShellCommand,
        /// so under the ordinal comparer a lookup with the capital S misses. The key does not
        /// appear in loaderHyperV, so it resolves only through this table.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderRDPHyperV = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "HyperVshellCommand", ConnectionLoaderPropertyType.HyperVShellCommand }
        };

        /// <summary>
        /// The server, port and username keys keep their Veeam members, but "VeeamPassword" yields
        /// the general Password. This matches what loaderHyperV and loaderSsmsvc do with their
        /// password keys.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderVeeam = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "VeeamServer", ConnectionLoaderPropertyType.VeeamServer },
            { "VeeamPort", ConnectionLoaderPropertyType.VeeamPort },
            { "VeeamUsername", ConnectionLoaderPropertyType.VeeamUsername },
            { "VeeamPassword", ConnectionLoaderPropertyType.Password }
        };

        /// <summary>
        /// Two keys, each equal to its member name. SftpTunnelPrivateKey is a separate member from
        /// SftpPrivateKey in loaderSftp and from SshTunnelPrivateKey in loaderSSHTunnel, so the
        /// three private-key settings never overwrite one another through a shared value.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSftpTunnel = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SftpTunnelUsePrivateKey", ConnectionLoaderPropertyType.SftpTunnelUsePrivateKey },
            { "SftpTunnelPrivateKey", ConnectionLoaderPropertyType.SftpTunnelPrivateKey }
        };

        /// <summary>
        /// The keys share no prefix; they start with Has, Web, LastValid or Is, and each matches
        /// its member. Four of the eight entries are the username and password XPath pairs for
        /// before and after login, each with its own member.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderWeb = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "HasWebFieldAuthentication", ConnectionLoaderPropertyType.HasWebFieldAuthentication },
            { "WebUsernameField", ConnectionLoaderPropertyType.WebUsernameField },
            { "WebPasswordField", ConnectionLoaderPropertyType.WebPasswordField },
            { "LastValidUsernameXPathBeforeLogin", ConnectionLoaderPropertyType.LastValidUsernameXPathBeforeLogin },
            { "LastValidPasswordXPathBeforeLogin", ConnectionLoaderPropertyType.LastValidPasswordXPathBeforeLogin },
            { "LastValidUsernameXPathAfterLogin", ConnectionLoaderPropertyType.LastValidUsernameXPathAfterLogin },
            { "LastValidPasswordXPathAfterLogin", ConnectionLoaderPropertyType.LastValidPasswordXPathAfterLogin },
            { "IsWebFormLegacy", ConnectionLoaderPropertyType.IsWebFormLegacy }
        };

        /// <summary>
        /// The prefix casing varies between Spiceworks and SpiceWorks, and each key repeats its
        /// member's exact casing. "SpiceworksWebBrowserMenu" with a lower-case w would therefore
        /// not be found. The trailing comma adds no entry, so the table holds eight pairs.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderSpiceworks = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "SpiceworksOption", ConnectionLoaderPropertyType.SpiceworksOption },
            { "SpiceworksDeviceName", ConnectionLoaderPropertyType.SpiceworksDeviceName },
            { "SpiceworksUrl", ConnectionLoaderPropertyType.SpiceworksUrl },
            { "SpiceworksApiKey", ConnectionLoaderPropertyType.SpiceworksApiKey },
            { "SpiceworksFilterColumn", ConnectionLoaderPropertyType.SpiceworksFilterColumn },
            { "SpiceworksFilterKey", ConnectionLoaderPropertyType.SpiceworksFilterKey },
            // Web Browser
            { "SpiceWorksWebBrowserMenu", ConnectionLoaderPropertyType.SpiceWorksWebBrowserMenu },
            // Credential
            { "SpiceWorksDiscoveryCredentialAssignedType", ConnectionLoaderPropertyType.SpiceWorksDiscoveryCredentialAssignedType },
        };

        /// <summary>
        /// The keys share no single prefix, and the SNMP keys vary in casing between "SNMPv3" and
        /// "SNMPV3", while all three yield SnmpV3 members. A lookup must use each key's exact
        /// spelling: "SNMPV3PrivacyProtocol" matches, while "SNMPv3PrivacyProtocol" misses.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderRAS = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "QuickConnectSessionRemark", ConnectionLoaderPropertyType.QuickConnectSessionRemark },
            { "QuickConnectComputerName", ConnectionLoaderPropertyType.QuickConnectComputerName },
            { "RAMonitoringItemServiceList", ConnectionLoaderPropertyType.RAMonitoringItemServiceList },
            { "DeviceServiceList", ConnectionLoaderPropertyType.DeviceServiceList },
            { "OfflineMonitoringIntervalSecValue", ConnectionLoaderPropertyType.OfflineMonitoringIntervalSecValue },
            { "OnlineMonitoringIntervalSecValue", ConnectionLoaderPropertyType.OnlineMonitoringIntervalSecValue },
            { "ReceiveEmailNotification", ConnectionLoaderPropertyType.ReceiveEmailNotification },
            { "SNMPv3SecurityLevel", ConnectionLoaderPropertyType.SnmpV3SecurityLevel },
            { "SNMPV3PrivacyProtocol", ConnectionLoaderPropertyType.SnmpV3PrivacyProtocol },
            { "SNMPv3AuthenticationProtocol", ConnectionLoaderPropertyType.SnmpV3AuthenticationProtocol }
        };

        /// <summary>
        /// This is the largest table. The server, username and domain keys keep their own Tsr
        /// members rather than folding into Host, Username or Domain. The last four keys map to
        /// TsrWCredentialProvider members under different names, for example
        /// "TsrSelectedWCredentialProvider" yields TsrWCredentialProviderSelected. With this many
        /// entries, a repeated key is easy to add, and the initializer's Add would then throw
        /// ArgumentException during type initialization.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> loaderTsr = new Dictionary<string, ConnectionLoaderPropertyType>()
        {
            { "TsrSubType", ConnectionLoaderPropertyType.TsrSubType },
            { "TsrFileName", ConnectionLoaderPropertyType.TsrFileName },
            { "TsrBlockedKeys", ConnectionLoaderPropertyType.TsrBlockedKeys },
            { "TsrNotifyCopyData", ConnectionLoaderPropertyType.TsrNotifyCopyData },
            { "TsrServer", ConnectionLoaderPropertyType.TsrServer },
            { "TsrPort", ConnectionLoaderPropertyType.TsrPort },
            { "TsrRoaming", ConnectionLoaderPropertyType.TsrRoaming },
            { "TsrBitmapCache", ConnectionLoaderPropertyType.TsrBitmapCache },
            { "TsrDisplayConnectionBar", ConnectionLoaderPropertyType.TsrDisplayConnectionBar },
            { "TsrPinConnectionBar", ConnectionLoaderPropertyType.TsrPinConnectionBar },
            { "TsrFullScreenTitle", ConnectionLoaderPropertyType.TsrFullScreenTitle },
            { "TsrCertificateCheck", ConnectionLoaderPropertyType.TsrCertificateCheck },
            { "TsrName", ConnectionLoaderPropertyType.TsrName },
            { "TsrComment", ConnectionLoaderPropertyType.TsrComment },
            { "TsrLogonString", ConnectionLoaderPropertyType.TsrLogonString },
            { "TsrConnectionSettingsAdvanceCaption", ConnectionLoaderPropertyType.TsrConnectionSettingsAdvanceCaption },
            { "TsrConnectionSettingsConnectAction", ConnectionLoaderPropertyType.TsrConnectionSettingsConnectAction },
            { "TsrUsername", ConnectionLoaderPropertyType.TsrUsername },
            { "TsrDomain", ConnectionLoaderPropertyType.TsrDomain },
            { "TsrAllowConnectionSave", ConnectionLoaderPropertyType.TsrAllowConnectionSave },
            { "TsrSsoDisplayDefaultDisclaimer", ConnectionLoaderPropertyType.TsrSsoDisplayDefaultDisclaimer },
            { "TsrSsoPromptForPassword", ConnectionLoaderPropertyType.TsrSsoPromptForPassword },
            { "TsrSsoSmartCardLogon", ConnectionLoaderPropertyType.TsrSsoSmartCardLogon },
            { "TsrRedirectSmartCards", ConnectionLoaderPropertyType.TsrRedirectSmartCards },
            { "TsrBrokenConnectionAction", ConnectionLoaderPropertyType.TsrBrokenConnectionAction },
            { "TsrAuthenticationLevel", ConnectionLoaderPropertyType.TsrAuthenticationLevel },
            { "TsrEnableCredSspSupport", ConnectionLoaderPropertyType.TsrEnableCredSspSupport },
            { "TsrAlternateShell", ConnectionLoaderPropertyType.TsrAlternateShell },
            { "TsrStartInWorkingDir", ConnectionLoaderPropertyType.TsrStartInWorkingDir },
            { "TsrWorkingDir", ConnectionLoaderPropertyType.TsrWorkingDir },
            { "TsrShellWorkDir", ConnectionLoaderPropertyType.TsrShellWorkDir },
            { "TsrTcpWindowSize", ConnectionLoaderPropertyType.TsrTcpWindowSize },
            { "TsrTcpWindowSizePercent", ConnectionLoaderPropertyType.TsrTcpWindowSizePercent },
            { "TsrDisableControlNagle", ConnectionLoaderPropertyType.TsrDisableControlNagle },
            { "TsrEnableHighPerformanceDataCompression", ConnectionLoaderPropertyType.TsrEnableHighPerformanceDataCompression },
            { "TsrEnableVirtualChannels", ConnectionLoaderPropertyType.TsrEnableVirtualChannels },
            { "TsrEnableVideoSynchronization", ConnectionLoaderPropertyType.TsrEnableVideoSynchronization },
            { "TsrEnableVideoSynchronizationValue", ConnectionLoaderPropertyType.TsrEnableVideoSynchronizationValue },
            { "TsrBitmapTransferDpi", ConnectionLoaderPropertyType.TsrBitmapTransferDpi },
            { "TsrBitmapPersistence", ConnectionLoaderPropertyType.TsrBitmapPersistence },
            { "TsrConnectAtStart", ConnectionLoaderPropertyType.TsrConnectAtStart},
            { "TsrIdleDisconnectAfterMinutes", ConnectionLoaderPropertyType.TsrIdleDisconnectAfterMinutes},
            { "TsrDisableIdleWarningMessage", ConnectionLoaderPropertyType.TsrDisableIdleWarningMessage},
            { "TsrIdleMessageWarningCountDownSec", ConnectionLoaderPropertyType.TsrIdleMessageWarningCountDownSec},
            { "TsrExecTimeoutMinutes", ConnectionLoaderPropertyType.TsrExecTimeoutMinutes},
            { "TsrUsePrecisionPixelTransform", ConnectionLoaderPropertyType.TsrUsePrecisionPixelTransform},
            { "TsrUsePfpDefaultSettings", ConnectionLoaderPropertyType.TsrUsePfpDefaultSettings},
            { "TsrDontShowFlirPresentWarnings", ConnectionLoaderPropertyType.TsrDontShowFlirPresentWarnings},
            { "TsrConnectionSettings", ConnectionLoaderPropertyType.TsrConnectionSettings},
            { "TsrConnectWithAdminModeSetting", ConnectionLoaderPropertyType.TsrConnectWithAdminModeSetting},
            { "TsrEnableRemoteAssistance", ConnectionLoaderPropertyType.TsrEnableRemoteAssistance},
            { "TsrRequestListenOnPort", ConnectionLoaderPropertyType.TsrRequestListenOnPort},
            { "TsrRemoteConsole", ConnectionLoaderPropertyType.TsrRemoteConsole},
            { "TsrMsWindowsUxExperience", ConnectionLoaderPropertyType.TsrMsWindowsUxExperience},
            { "TsrAppearanceSettings", ConnectionLoaderPropertyType.TsrAppearanceSettings},
            { "TsrContinuousReconnect", ConnectionLoaderPropertyType.TsrContinuousReconnect},
            { "TsrReconnectionDelaySecond", ConnectionLoaderPropertyType.TsrReconnectionDelaySecond},
            { "TsrMaxReconnectionAttempt", ConnectionLoaderPropertyType.TsrMaxReconnectionAttempt},
            { "TsrRemoteCredentialsGuard", ConnectionLoaderPropertyType.TsrRemoteCredentialsGuard},
            { "TsrUsernameToDisplay", ConnectionLoaderPropertyType.TsrWCredentialProviderUsernameToDisplay},
            { "TsrPasswordToDisplay", ConnectionLoaderPropertyType.TsrWCredentialProviderPasswordToDisplay},
            { "TsrSelectedWCredentialProvider", ConnectionLoaderPropertyType.TsrWCredentialProviderSelected},
            { "TsrDomainToDisplay", ConnectionLoaderPropertyType.TsrWCredentialProviderDomainToDisplay}
        };
        #endregion Dictionnaries
    }
}
