/*
 * Answers yes/no questions about a connection's kind and configuration, and converts it into the
 * shapes other code consumes. Most predicates compare ConnectionType or SerializationMode with one
 * or more enum values. Others look at an optional sub-object such as tools, jump, vpn, security or
 * template, often testing the lowercase backing field for null before reading the matching
 * property. The conversion methods build a reachability probe target, two parallel metadata
 * objects and a slash-joined display path that recurses through Parent. Static helpers strip a
 * host suffix and turn nullable dates into ISO round-trip strings and back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldevel.Cryptography;
using System.Security.Cryptography;
using System.Net.Sockets;
using RemoteDesktopManager.AddOn;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Class that hold a connection. 
    /// </summary>
    /// 
    public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
    {
        #region public methods

        /// <summary>
        /// Determines whether [is document connection].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is document connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDocumentConnection()
        {
            return this.ConnectionType == ConnectionType.Document;
        }

        public bool IsDropBoxConnection()
        {
            return this.ConnectionType == ConnectionType.DropBox;
        }        

        /// <summary>
        /// Determines whether is show in tray icon.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is show in tray icon; otherwise, <c>false</c>.
        /// </returns>
        public bool IsShowInTrayIcon()
        {
			// Credential and DataEntry entries never report a tray icon, whatever ShowInTrayIcon
			// holds; every other type defers to that flag. IsShowInTrayIconWork applies a
			// different exclusion.
			return ConnectionType == ConnectionType.Credential || ConnectionType == ConnectionType.DataEntry ? false : ShowInTrayIcon;
        }

        /// <summary>
        /// Determines whether is event.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is event; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEvent()
        {
			// The backing field is checked before the Events property, so a connection with no
			// events object returns false without going through the property.
			if (this.events == null)
				return false;
			
			if(Events.IsEmpty)				
                return false;

            // A session tool counts as an event only when its tools object exists and is a Macro
            // tool; the null test on the field short-circuits before Tools is read.
            if (ConnectionType == ConnectionType.SessionTool && (this.tools == null || !Tools.ConnectionType.Equals(SessionToolConnectionType.Macro)))
                return false;
            return true;
        }

        public bool IsFileExplorerConnection()
        {
            return this.ConnectionType == ConnectionType.FileExplorer;
        }

        public bool IsFtpConnection()
        {
            // Four transfer types share this answer: Ftp, FtpNative, Sftp and TFtp.
            return this.ConnectionType == ConnectionType.Ftp || connectionType == ConnectionType.FtpNative || connectionType == ConnectionType.Sftp || connectionType == ConnectionType.TFtp;
        }

        public bool IsGoogleCloudConnection()
        {
            return this.ConnectionType == ConnectionType.GoogleCloud;
        }

        public bool IsGoogleDriveConnection()
        {
            return this.ConnectionType == ConnectionType.GoogleDrive;
        }

        public bool IsGoToAssistConnection()
        {
            return this.ConnectionType == ConnectionType.GoToAssist;
        }

        /// <summary>
        /// Determines whether [is group connection].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is group connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGroupConnection()
        {
			// Being of Group type is not enough: the group must also carry non-empty GroupDetails.
			return (ConnectionType == ConnectionType.Group) && !GroupDetails.IsEmpty;
        }

        public bool IsHostConnection()
        {
            // HostSessionTool counts as a host too, so callers that branch on host connections
            // also handle host-bound session tools.
            return (this.ConnectionType == ConnectionType.Host || ConnectionType == ConnectionType.HostSessionTool);
        }

        public bool IsHpConnection()
        {
            return this.ConnectionType == ConnectionType.HpRgs;
        }

        public bool IsHyperVConnection()
        {
            return this.ConnectionType == ConnectionType.HyperV;
        }

        public bool IsIDracConnection()
        {
			return this.ConnectionType == ConnectionType.IDrac || (Tools.ManagementMode == ConnectionManagementMode.IDRAC && Tools.ILOIsSupported);
        }

        public bool IsILOConnection()
        {
			// Besides the dedicated Ilo type, any connection whose tools are set to ILO management
			// mode and report support is treated as ILO.
			return this.ConnectionType == ConnectionType.Ilo || (Tools.ManagementMode == ConnectionManagementMode.ILO && Tools.ILOIsSupported);
        }

        public bool IsImageUsedConnection()
        {
            return string.IsNullOrEmpty(ImageName) && !string.IsNullOrEmpty(ImageMD5);
        }

        public bool IsIntelAMTConnection()
        {
            return this.ConnectionType == ConnectionType.IntelAMT;
        }

        /// <summary>
        /// Determines whether [is intelligent cache delete connection].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is intelligent cache delete connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsIntelligentCacheDeleteConnection()
        {
            // Both conditions are needed: the entry must be in offline serialization mode and be
            // marked for deletion by the intelligent cache.
            return SerializationMode == SerializationMode.Offline && IntelligentCacheAction == IntelligentCacheAction.Delete;
        }

        public bool IsInventoryReport()
        {
            return this.ConnectionType == ConnectionType.InventoryReport;
        }

        public bool IsItermConnection()
        {
            return this.ConnectionType == ConnectionType.Iterm;
        }
        /// <summary>
        /// Determines whether is jump server connection work.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is jump server connection work; otherwise, <c>false</c>.
        /// </returns>
        public bool IsJumpServerConnection()
        {
            // Presence of a jump object alone is not enough; its JumpType must differ from
            // Default. IsJumpMode answers a separate question, based on SerializationMode.
            return jump != null && Jump.JumpType != JumpType.Default;
        }

        /// <summary>
        /// Determines whether is in jump mode.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is in jump mode; otherwise, <c>false</c>.
        /// </returns>
        public bool IsJumpMode()
        {
            return SerializationMode == SerializationMode.Jump;
        }

        public bool IsJumpDesktopConnection()
        {
            return this.ConnectionType == ConnectionType.JumpDesktop;
        }

        public bool IsLogMeInConnection()
        {
            return this.ConnectionType == ConnectionType.LogMeIn;
        }

        /// <summary>
        /// Determines whether [is mateso credential connection].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is mateso credential connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMatesoCredentialConnection()
        {
			// A credential entry qualifies only when its credential resolver type is the Mateso
			// password safe; other credential sources return false.
			return this.ConnectionType == ConnectionType.Credential && Credentials.CredentialType == CredentialResolverConnectionType.MatesoPasswordSafe;
        }

        /// <summary>
        /// Determines whether is meta string.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is meta string; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMetaString()
        {
            // No meta information object means nothing to show, and session tools never report it
            // even when the object exists.
            if (metaInformation == null)
            {
                return false;
            }

            if (this.ConnectionType == ConnectionType.SessionTool)
                return false;

            // Any one of MAC, Keywords or CustomField1Value being filled is enough; otherwise the
            // object's own IsEmpty check decides.
            return (!string.IsNullOrEmpty(MetaInformation.MAC) || !string.IsNullOrEmpty(MetaInformation.Keywords) || !string.IsNullOrEmpty(MetaInformation.CustomField1Value) || !MetaInformation.IsEmpty);
        }



        /// <summary>
        /// Determines whether [is open embedded connection].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is open embedded connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsOpenEmbeddedConnection()
        {
            // Groups never open embedded, even with OpenEmbedded set; every other type follows the
            // flag.
            return OpenEmbedded && this.ConnectionType != ConnectionType.Group;
        }

        public bool IsPCAnywhereConnection()
        {
            return this.ConnectionType == ConnectionType.PCAnywhere;
        }

        public bool IsPlayListConnection()
        {
            return this.ConnectionType == ConnectionType.PlayList;
        }

        public bool IsPowerShellConnection()
        {
			// The two PowerShell connection types qualify directly; session tools need the
			// tool-type test below.
			if ((ConnectionType == ConnectionType.PowerShell || ConnectionType == ConnectionType.PowerShellRemoteConsole))
				return true;

            // Tool types PowerShell, PowerShellLocal and WASPPowerShell all count; the tools null
            // test keeps Tools unread when no tool exists.
            bool isPowerShellSessionTool = tools != null && (Tools.ConnectionType == SessionToolConnectionType.PowerShell || Tools.ConnectionType == SessionToolConnectionType.PowerShellLocal || Tools.ConnectionType == SessionToolConnectionType.WASPPowerShell);

			// The tool type only matters for SessionTool and HostSessionTool entries; a PowerShell
			// tool attached to any other type returns false.
			if (ConnectionType == ConnectionType.SessionTool && isPowerShellSessionTool)
				return true;

            if (ConnectionType == ConnectionType.HostSessionTool && isPowerShellSessionTool)
				return true;            

			return false;
        }

        public bool IsProxyConnection()
        {
            return this.ConnectionType == ConnectionType.DaldevelProxy;
        }

        public bool IsProxyTunnelVPN()
        {
            // True when the VPN application is ProxyTunnel or the entry itself is a ProxyTunnel
            // connection. IsProxyTunnelConnection applies the same two conditions, so both must
            // change together.
            return (VPN.Application == VPNApplication.ProxyTunnel || this.ConnectionType == ConnectionType.ProxyTunnel);
        }

        public bool IsProxyTunnelConnection()
        {
            return (VPN.Application == VPNApplication.ProxyTunnel || this.ConnectionType == ConnectionType.ProxyTunnel);
        }

        public bool IsPuttyConnection()
        {
            return this.ConnectionType == ConnectionType.Putty;
        }

        public bool IsRadminConnection()
        {
            return this.ConnectionType == ConnectionType.Radmin;
        }

        public bool IsRDCommanderConnection()
        {
            // Either the dedicated RDCommander type or a tools object that reports RDCommander
            // support.
            return this.ConnectionType == ConnectionType.RDCommander || (tools != null && Tools.RDCommanderIsSupported);            
        }

        public bool IsRDPConfiguredConnection()
        {
            // Gateway entries count as RDP configured here; IsRDPConfiguredOnlyConnection excludes
            // them.
            return this.ConnectionType == ConnectionType.RDPConfigured || this.ConnectionType == ConnectionType.Gateway;
        }

        public bool IsRecordingConnection()
        {
            // Recording is active only when a recording object exists and its mode is not Default.
            return recording != null && recording.Mode != SessionRecordingMode.Default;
        }

        public bool IsRemoteAssistanceConnection()
        {
            return this.ConnectionType == ConnectionType.RemoteAssistance;
        }

        public bool IsRemoteCommandConnection()
        {
            // A remote command applies only when the object exists and its mode differs from
            // Default.
            return RemoteCommand != null && RemoteCommand.Mode != RemoteCommandMode.Default;
        }

        public bool IsReportToolConnection()
        {
            return ReportTool != null && Tools.ConnectionType == SessionToolConnectionType.Report;
        }

        public bool IsRootConnection()
        {
            return this.ConnectionType == ConnectionType.Root;
        }

        public bool IsRunAsConnection()
        {
            // Run-as is in effect only when a credential source other than None is chosen.
            return runAsConnection != null && this.RunAsConnection.CredentialSource != RunAsCredentialSource.None;
        }

        public bool IsS3Connection()
        {
            return this.ConnectionType == ConnectionType.S3;
        }

        public bool IsScpConnection()
        {
            return this.ConnectionType == ConnectionType.Scp;
        }

        public bool IsScreenConnectConnection()
        {
            return this.ConnectionType == ConnectionType.ScreenConnect;
        }

        public bool IsScriptConnection()
        {
            // Five script engines count: VBScript, AutoIT, AutoHotKey, JitBit and AppleScript. A
            // null tools field yields false before Tools is read.
            bool isScript = tools != null && (Tools.ConnectionType == SessionToolConnectionType.VBScript
            || Tools.ConnectionType == SessionToolConnectionType.AutoIT
            || Tools.ConnectionType == SessionToolConnectionType.AutoHotKey
            || Tools.ConnectionType == SessionToolConnectionType.JitBit
            || Tools.ConnectionType == SessionToolConnectionType.AppleScript);

            // As with PowerShell, the script tool type counts only on SessionTool or
            // HostSessionTool entries.
            if (ConnectionType == ConnectionType.SessionTool && isScript)
                return true;

            if (ConnectionType == ConnectionType.HostSessionTool && isScript)
                return true;

			return false;
        }

        public bool IsSecurityConnection()
        {
			// Security counts only when the object exists and is not empty.
			return security != null && !Security.IsEmpty;
        }

        public bool IsSecurityGroupConnection()
        {
			// Requires a SerializationMode other than the enum's default value and a SecurityGroup
			// that is not Guid.Empty; either one alone returns false.
			return SerializationMode != default(SerializationMode) && SecurityGroup != Guid.Empty;
        }

        public bool IsShowInTrayIconWork()
        {
			// Session tools never show in the tray here, unlike IsShowInTrayIcon, which excludes
			// Credential and DataEntry instead.
			if (ConnectionType == ConnectionType.SessionTool)
				return false;

            return ShowInTrayIcon;
        }

        public bool IsSkyDriveConnection()
        {
            return this.ConnectionType == ConnectionType.SkyDrive;
        }

        public bool IsSmartFolderConnection()
        {
            return this.ConnectionType == ConnectionType.SmartFolder;
        }

        public bool IsSnmpReport()
        {
            return this.ConnectionType == ConnectionType.SNMPReport;
        }

        public bool IsSpiceworksConnection()
        {
            // Either the dedicated Spiceworks type or tools that report Spiceworks support.
            return this.ConnectionType == ConnectionType.Spiceworks || (tools != null && Tools.SpiceworksIsSupported);
        }

        public bool IsSplunkConnection()
        {
            return this.ConnectionType == ConnectionType.Splunk;
        }

        public bool IsSerializationModeCompare()
        {
            return SerializationMode == SerializationMode.Compare;
        }

        public bool IsSerializationModeOfflineStats()
        {
            // Offline stats apply only in offline serialization mode with non-empty Stats.
            return SerializationMode == SerializationMode.Offline && !Stats.IsEmpty;
        }

        public bool IsSyncConnection()
        {
            return this.ConnectionType == ConnectionType.Sync;
        }

        public bool IsTeamViewerConnection()
        {
            return this.ConnectionType == ConnectionType.TeamViewer;
        }

        public bool IsTeamViewerConsoleConnection()
        {
            return this.ConnectionType == ConnectionType.TeamViewerConsole;
        }

        /// <summary>
        /// Determines whether this instance is template connection.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is template connection; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTemplateConnection()
        {
            // A template must exist, be non-empty and be either shared or named; an unshared
            // template with no TemplateName returns false.
            return template != null && !template.IsEmpty && (SharedTemplate || !string.IsNullOrEmpty(TemplateName));
        }

        public bool IsTemplateGroupConnection()
        {
            // True when TemplateGroupData holds at least one element; null and empty both give
            // false through ArrayUtils.
            return !ArrayUtils.IsNullOrEmpty(TemplateGroupData);
        }

        public bool IsTerminalConnection()
        {
            // Tool type is lifted to a nullable so a missing tools object becomes null; null
            // compared with SSHCommandLine is false, so isTerminal stays false without reading
            // Tools.
            SessionToolConnectionType? st = tools == null ? (SessionToolConnectionType?)null : Tools.ConnectionType;
            bool isTerminal = st == SessionToolConnectionType.SSHCommandLine;
            // Since && binds tighter than ||, the last clause reads (SessionTool and isTerminal).
            // The other two clauses are any type for which TerminalConnection shows the
            // fingerprint option, and native SSH as the VPN application.
            if (TerminalConnection.IsNeedToShowAlwaysAcceptFingerprintOption(ConnectionType) || VPN.Application == VPNApplication.SSHNative || ConnectionType == ConnectionType.SessionTool && isTerminal)
                return true;

			return false;
        }
        public bool IsTerminalConsoleConnection()
        {
            return this.ConnectionType == ConnectionType.TerminalConsole;
        }
        public bool IsSshConnection()
        {
            // Evaluates the same three conditions as IsTerminalConnection, so a change to one
            // should be mirrored in the other.
            SessionToolConnectionType? st = tools == null ? (SessionToolConnectionType?)null : Tools.ConnectionType;
            bool isTerminal = st == SessionToolConnectionType.SSHCommandLine;
            if (TerminalConnection.IsNeedToShowAlwaysAcceptFingerprintOption(ConnectionType) || VPN.Application == VPNApplication.SSHNative || ConnectionType == ConnectionType.SessionTool && isTerminal)
                return true;

            return false;
        }
        public bool IsToolConnection()
        {
			// HostSessionTool entries are always tools, before any look at the tools object.
			if (ConnectionType == ConnectionType.HostSessionTool)
				return true;

            bool isWMI = tools != null && Tools.ConnectionType == SessionToolConnectionType.WMI;

			// SessionTool and ApplicationTool types qualify on type alone; the WMI clause falls
			// inside the SessionTool case.
			if (ConnectionType == ConnectionType.SessionTool || ConnectionType == ConnectionType.ApplicationTool || (ConnectionType == ConnectionType.SessionTool && isWMI))
				return true;

            // Any other type is a tool connection only when it carries a non-empty tools object.
            return tools != null && !Tools.IsEmpty;
        }

        /// <summary>
        /// Determines whether is update date time.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is update date time; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUpdateDateTime()
        {
            return UpdateDateTime != null;
        }

        /// <summary>
        /// Determines whether is updated by.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if is updated by; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUpdatedBy()
        {
            // An update is shown only when UpdatedBy is filled and names someone other than
            // CreatedBy; a creator editing their own entry returns false.
            return !string.IsNullOrEmpty(UpdatedBy) && UpdatedBy != CreatedBy;
        }

        public bool IsRDPConfiguredOnlyConnection()
        {
            return this.ConnectionType == ConnectionType.RDPConfigured;
        }

        public bool IsVmareConnection()
        {
            return this.ConnectionType == ConnectionType.VirtualBox;
        }

        public bool IsVirtualPCConnection()
        {
            return this.ConnectionType == ConnectionType.VirtualPC;
        }

        public bool IsVMRCConnection()
        {
            return this.ConnectionType == ConnectionType.VMRC;
        }

        public bool IsVMWareConnection()
        {
            // Both VMWare and VMWareConsole count.
            return this.ConnectionType == ConnectionType.VMWare || this.ConnectionType == ConnectionType.VMWareConsole;
        }

        public bool IsVNCConnection()
        {
            // Apple Remote Desktop is grouped with VNC.
            return this.ConnectionType == ConnectionType.VNC || this.ConnectionType == ConnectionType.AppleRemoteDesktop ;
        }

        public bool IsVPNConnection()
        {
			// True for the VPN type itself or for any entry whose vpn object exists with a mode
			// other than None.
			return this.ConnectionType == ConnectionType.VPN || (vpn != null && VPN.Mode != VPNMode.None);
        }
        public bool IsVPNMacConnection()
        {
			// Same rule as IsVPNConnection, but it reads the separate vpnMac object.
			return  this.ConnectionType == ConnectionType.VPN || (vpnMac != null && VPNMac.Mode != VPNMode.None);
        }
        public bool IsWaykConnection()
        {
            return this.ConnectionType == ConnectionType.Wayk;
        }
        public bool IsWebBrowserConnection()
        {
            return this.ConnectionType == ConnectionType.WebBrowser;
        }
        public bool IsWebBrowserConnectionSerialization()
        {
            return this.connectionType == ConnectionType.WebDav;
        }
        public bool IsWindowsVirtualPCConnection()
        {
            return this.ConnectionType == ConnectionType.WindowsVirtualPC;
        }

        public bool IsXenServerConnection()
        {
            return this.ConnectionType == ConnectionType.XenServer;
        }

        public bool IsXWindowConnection()
        {
            return this.ConnectionType == ConnectionType.XWindow;
        }
        #endregion

        #region internal public methods

        public IsOnlineParameter ToIsOnlineParameter(Func<Connection, int> getDefaultPort, Func<string, string> trimPort, Func<Connection, string> resolveHost)
        {
            // Resolution is delegated to the caller's resolveHost; the result passes through
            // NullToEmpty before the Contains check below.
            string ip = StringUtils.NullToEmpty(resolveHost(this));

            // A value given as a URL is reduced to its host with UrlUtils.GetHost; then the
            // caller's trimPort strips anything port-like from the result.
            if (ip.Contains("://"))
                ip = UrlUtils.GetHost(ip);
            ip = trimPort(ip);

            // Port precedence: an explicit ping scan port, then HostPort, then the caller's
            // default. For example, scan port 0 and HostPort 3389 give 3389; both below 1 fall
            // through to getDefaultPort(this).
            int port = PingConnectionScanPort;
            if (port < 1)
            {
                port = HostPort;
                if (port < 1)
                    port = getDefaultPort(this);
            }

            // The probe method is copied from PingConnectionMethod, so the same host and port can
            // be checked in different ways.
            return new IsOnlineParameter(ip, port)
            {
                Method = PingConnectionMethod
            };
        }

        public RDMOConnectionMetaData GetMetaData()
        {
            RDMOConnectionMetaData connectionMetaData = new RDMOConnectionMetaData();


            // Shared templates are listed under TemplateName instead of Name.
            connectionMetaData.Name = this.SharedTemplate ? this.TemplateName : this.Name;
            connectionMetaData.ConnectionType = this.ConnectionType;
            connectionMetaData.ConnectionSubType = this.ConnectionSubType;
            connectionMetaData.ConnectionMasterSubType = this.ConnectionMasterSubType;
            connectionMetaData.Host = this.Host;
            connectionMetaData.Description = this.Description;
            connectionMetaData.Group = this.Group;
            connectionMetaData.Image = this.Image;
            connectionMetaData.ImageName = this.ImageName;
            // The URL is produced by the protocol handler for the Open action, so it launches this
            // entry when followed.
            connectionMetaData.Url = ProtocolHandlerManager.GenerateUri(this, ProtocolHandlerAction.Open);
            connectionMetaData.SharedTemplate = this.SharedTemplate;
            // Security is exported into a separate object, and FillEmptyValues below is applied to
            // that exported value.
            connectionMetaData.Security = this.Security.Export();
            connectionMetaData.SortPriority = this.SortPriority;
            connectionMetaData.Status = Status;
            connectionMetaData.StatusMessage = StatusMessage;
            connectionMetaData.Expiration = this.MetaInformation.Expiration;
            connectionMetaData.Keywords = this.MetaInformation.Keywords;
            connectionMetaData.BrowserExtensionMetaData = ConnectionDefinitionManager.GetBrowserExtensionMetaData(this);

            connectionMetaData.Security.FillEmptyValues();

            if (this.ConnectionType == ConnectionType.Root)
            {
                // Data source permissions are attached only for the Root entry; for every other
                // type they are left unset.
                connectionMetaData.DataSourcePermissions = Root.Permissions;
            }

            return connectionMetaData;
        }

        public ConnectionMetaDataEntity GetMetaDataEntity()
        {
            // Fills the same fields by the same rules as GetMetaData, but into a
            // ConnectionMetaDataEntity; a field added to one usually belongs in both.
            ConnectionMetaDataEntity connectionMetaData = new ConnectionMetaDataEntity();

            connectionMetaData.Name = this.SharedTemplate ? this.TemplateName : this.Name;
            connectionMetaData.ConnectionType = this.ConnectionType;
            connectionMetaData.ConnectionSubType = this.ConnectionSubType;
            connectionMetaData.ConnectionMasterSubType = this.ConnectionMasterSubType;
            connectionMetaData.Host = this.Host;
            connectionMetaData.Description = this.Description;
            connectionMetaData.Group = this.Group;
            connectionMetaData.Image = this.Image;
            connectionMetaData.ImageName = this.ImageName;
            connectionMetaData.Url = ProtocolHandlerManager.GenerateUri(this, ProtocolHandlerAction.Open);
            connectionMetaData.SharedTemplate = this.SharedTemplate;
            connectionMetaData.Security = this.Security.Export();
            connectionMetaData.SortPriority = this.SortPriority;
            connectionMetaData.Status = Status;
            connectionMetaData.StatusMessage = StatusMessage;
            connectionMetaData.Expiration = this.MetaInformation.Expiration;
            connectionMetaData.Keywords = this.MetaInformation.Keywords;
            connectionMetaData.BrowserExtensionMetaData = ConnectionDefinitionManager.GetBrowserExtensionMetaData(this);

            connectionMetaData.Security.FillEmptyValues();


            if (this.ConnectionType == ConnectionType.Root)
            {
                connectionMetaData.DataSourcePermissions = Root.Permissions;
            }

            return connectionMetaData;
        }

        public override string ToString()
        {
			// Group entries return their Group value as is, without joining a name.
			if (ConnectionType == ConnectionType.Group) 
				return Group;

            // With a parent, the path is built recursively: the parent's own string, then a
            // trailing separator, then NameExpanded. A chain of groups therefore yields a full
            // path.
            if (Parent != null)
                return StringUtils.EnsureTraillingSlash(Parent.ToString()) + NameExpanded;

            string groupMain = StringUtils.NullToEmpty(GroupMain);
            string nameExpanded = StringUtils.NullToEmpty(NameExpanded);

            // Without GroupMain the bare expanded name is returned, and without a name the bare
            // GroupMain; neither case produces a dangling separator.
            if (string.IsNullOrEmpty(GroupMain))
                return nameExpanded;

            if (string.IsNullOrEmpty(nameExpanded))
                return GroupMain;

            // Both parts are present, so EnsureTraillingSlash is applied to the group before the
            // expanded name is appended.
            return StringUtils.EnsureTraillingSlash(groupMain) + nameExpanded;
        }

        #endregion

        #region internal private methods

        internal static string GetTrimmedHostname(string hostname)
        {
            if (hostname == null)
            {
                return null;
            }

            // Anything from the first ":&&" onward is cut off. For example, "server01:&&extra"
            // becomes "server01", and a string starting with the marker becomes empty.
            int index = hostname.IndexOf(":&&", StringComparison.Ordinal);

            // With no marker the input is returned unchanged; null input returned null above.
            if (index < 0)
            {
                return hostname;
            }

            return hostname.Substring(0, index);
        }

        internal static DateTime? GetDateTimeFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            try
            {
                // Parsing uses the current culture. Any exception, such as a malformed string, is
                // caught below and turned into null rather than thrown.
                DateTime datetime = DateTime.Parse(str);
                // ToLocalTime treats an unspecified kind as UTC and an already-local value as
                // unchanged, so strings without an offset are read as UTC.
                return datetime.ToLocalTime();
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static string GetDateTimeString(DateTime? datetime)
        {
            if (datetime == null)
            {
                // A null date becomes the empty string, which GetDateTimeFromString maps back to
                // null, so the two helpers round-trip.
                return string.Empty;
            }
            // The "o" round-trip format keeps the kind or offset, so GetDateTimeFromString can
            // restore the same instant.
            return datetime.Value.ToString("o");
        }
        #endregion
    }
}
