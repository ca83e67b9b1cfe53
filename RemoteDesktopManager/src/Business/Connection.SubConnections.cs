/*
 * Builds display labels for a connection from its settings, metadata, security data and
 * statistics, and holds one lazily created settings object per connection technology. Several
 * labels (Parameter, ParentGroupName, PermissionLabel, ServerFeatureRoleLabel, SmallImage) are
 * computed on first read and kept in backing fields. The Reset methods and SetConnectedState set
 * those fields back to null so the next read recomputes them. Each technology property creates an
 * empty settings object on first access and stamps it with this connection's ID in Cid.
 * IsIdenticalTo compares two connections by kind and subtype only, by reading those settings
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using RemoteDesktopManager.AddOn;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
	public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
	{
		/// <summary>
		/// Maps OverrideMode to a localized resource string; None gives an empty string, as does
		/// any value outside the four listed cases, which falls through to the final return.
		/// </summary>
		public string OverrideModeLabel
	    {
	        get
	        {
	            switch (OverrideMode)
	            {
                    case ConnectionSettingOverrideMode.None :
	                    return string.Empty;
	                case ConnectionSettingOverrideMode.Local:
                        return UIResources.ConnectionSettingOverrideMode_Local;
                    case ConnectionSettingOverrideMode.User:
                        return UIResources.ConnectionSettingOverrideMode_User;
                    case ConnectionSettingOverrideMode.Both:
                        return UIResources.ConnectionSettingOverrideMode_Both;
	            }

	            return string.Empty;
	        }
	    }

        public string Parameter
        {
            // Resolved once through the connection type service: a null result becomes an empty
            // string and the value is trimmed. Because an empty string is non-null, an empty
            // result is also cached and is not queried again until ResetParameter clears the
            // field.
            get { return parameter ?? (parameter = (Kernel.ConnectionTypeService.GetParameterValue(this) ?? string.Empty).Trim()); }
        }

        public string ParentGroupName
	    {
	        // Computed once from GroupMain and cached, including an empty result. For example,
	        // "Servers\Web" (no quotes) yields "Servers", and a top-level "Servers" yields an
	        // empty string because it has no backslash.
	        get { return parentGroupName ?? (parentGroupName = GetGroupName(GroupMain)); }
	    }

	    public string PasswordAgoLabel
	    {
	        get
	        {
                // Checks the metaInformation field rather than the MetaInformation property,
                // because the property getter would create an empty metadata object just to read a
                // label. The relative time comes from the first entry of PasswordHistory.
                if (metaInformation == null) return string.Empty;
                else if (metaInformation.PasswordHistory.Length == 0) return string.Empty;
	            else return Managers.HtmlExportManager.GetRowValueDateAgo(metaInformation.PasswordHistory[0].ModifiedDateTime);
	        }
	    }

	    public string PermissionLabel
        {
            get
            {
                // Returns before anything is cached when there is no data source, so the label is
                // worked out on a later read once a data source exists.
                if (Managers.ConnectionManager.DataSource == null) return string.Empty;

                if (permissionLabel == null)
                {
                    // Setting the cache to empty before the security check means a connection with
                    // no security data caches an empty label rather than recomputing it on every
                    // read.
                    permissionLabel = string.Empty;

                    if (security == null) return permissionLabel;
                    
                    // RoleOverride decides the label. Default gives an empty label, Custom defers
                    // to ViewOverride, and any other value shows its own value string.
                    // ViewOverride follows the same pattern, except that for Custom the actual
                    // view roles are listed.
                    switch (Security.RoleOverride)
                    {
                        case SecurityRoleOverride.Default:
                            permissionLabel = string.Empty;
                            break;
                        case SecurityRoleOverride.Custom:
                            switch (Security.ViewOverride)
                            {
                                case SecurityRoleOverride.Default:
                                    permissionLabel = string.Empty;
                                    break;
                                case SecurityRoleOverride.Custom:
                                    // Without a loaded context the role names cannot be
                                    // resolved, so the generic "custom" value string is shown
                                    // instead.
                                    if (Managers.ConnectionManager.DataSource.Context?.Role == null)
                                    {
                                        permissionLabel = SecurityRoleOverride.Custom.ToValueString();
                                    }
                                    else
                                    {
                                        // Formats the connection's ViewRoles into readable role
                                        // names through the loaded context's role object.
                                        permissionLabel = Managers.ConnectionManager.DataSource.Context.Role.FormatRoles(Security.ViewRoles);
                                    }

                                    break;
                                default:
                                    permissionLabel = Security.ViewOverride.ToValueString();
                                    break;
                            }
                            break;
                        default:
                            permissionLabel = Security.RoleOverride.ToValueString();
                            break;
                    }
                }
                
                return permissionLabel;
            }
        }

		public string SecurityGroupName
		{
			get
			{
                // Not cached: each read scans every group info for a matching ID. Guid.Empty means
                // no group is assigned, and an ID with no matching group also gives an empty
                // string.
                return SecurityGroup == Guid.Empty ? string.Empty : Managers.GroupInfoManager.GetAllGroupInfos().FirstOrDefault(g => g.ID == SecurityGroup)?.Name ?? string.Empty;
			}
		}

		public string SecurityGroupString
		{
			get
			{
                // Guid.Empty gives an empty string instead of a formatted GUID, so "no group"
                // shows as a blank cell.
                return SecurityGroup == Guid.Empty ? string.Empty : SecurityGroup.ToString();
			}
		}

	    public string SerialNumberLabel
	    {
            // Reads the field first so that a label request does not create MetaInformation. A
            // null or empty serial number gives an empty string.
            get { return metaInformation == null ? string.Empty : !string.IsNullOrEmpty(MetaInformation.SerialNumber) ? MetaInformation.SerialNumber : string.Empty; }
	    }

	    public string ServerFeatureRoleLabel
	    {
	        get
	        {
	            // The label is built once in a fixed order: the four built-in flags (Terminal,
	            // VMware, XenServer, HyperV), then ServerFeatureRoles, then
	            // CustomServerFeatureRoles, all joined by ", ".
	            if (serverFeatureRoleLabel == null)
	            {
	                var featureRoles = new List<string>();

	                // Returns before the cache is set when there is no metadata, so the label is
	                // rebuilt on a later read once metadata exists.
	                if (metaInformation == null) return string.Empty;
	                if (MetaInformation.IsTerminalServer) featureRoles.Add(ServerFeatureRole.Terminal.ToValueString());
	                if (MetaInformation.IsVMwareServer) featureRoles.Add(ServerFeatureRole.VMware.ToValueString());
	                if (MetaInformation.IsXenServer) featureRoles.Add(ServerFeatureRole.XenServer.ToValueString());
	                if (MetaInformation.IsHyperVServer) featureRoles.Add(ServerFeatureRole.HyperV.ToValueString());

	                serverFeatureRoleLabel = StringUtils.ToString(featureRoles.ToArray(), ", ");

	                //need coma to keep format
	                if (!String.IsNullOrEmpty(serverFeatureRoleLabel))
	                {
	                    // A separator is appended only when both the text so far and the next
	                    // array are non-empty, which prevents leading or doubled commas. For
	                    // example, IsTerminalServer plus ServerFeatureRoles {"DNS"} with no custom
	                    // roles gives the Terminal value string, then ", DNS".
	                    if (!ArrayUtils.IsNullOrEmpty(MetaInformation.ServerFeatureRoles))
	                    {
	                       serverFeatureRoleLabel += ", ";
	                    }
	                }

	                serverFeatureRoleLabel += StringUtils.ToString(MetaInformation.ServerFeatureRoles, ", ");

	                if (!String.IsNullOrEmpty(serverFeatureRoleLabel))
	                {
	                    if (!ArrayUtils.IsNullOrEmpty(MetaInformation.CustomServerFeatureRoles))
	                    {
	                        serverFeatureRoleLabel += ", ";
	                    }
	                }
	                serverFeatureRoleLabel += StringUtils.ToString(MetaInformation.CustomServerFeatureRoles, ", ");
	            }

	            return serverFeatureRoleLabel;
	        }
	    }


	    public Daldevel.Drawing.Image SmallImage
	    {
	        // Fetched from the image manager on first read. SetConnectedState either replaces this
	        // field with the connected icon or nulls it, so after a disconnect the next read
	        // fetches the image again.
	        get { return smallImage ?? (smallImage = Managers.ImageManager.GetSmallImage(this)); }
	    }


	    public string StatusText
	    {
	        get
	        {
	            // Not cached: the status behaviour is queried on every read. None shows as an
	            // empty string.
	            var status = Managers.ConnectionStatusManager.GetConnectionStatusBehavior(this);

	            if (status == ConnectionStatusBehavior.None) return string.Empty;

                return status.ToValueString();
	        }
	    }

	    public string TodoOpenCountLabel
        {
            // Reads the stats field, so no stats or zero open items both give an empty label. The
            // count is formatted with the invariant culture, so the text does not depend on the
            // user's locale.
            get { return stats == null ? string.Empty : stats.TodoOpenCount == 0 ? string.Empty : stats.TodoOpenCount.ToString(CultureInfo.InvariantCulture); }
        }
	    /// <summary>
	    /// Nulling the field marks the favorite status as not yet known, so whatever reads
	    /// favoriteStatus has to work it out again.
	    /// </summary>
	    public void ResetFavoriteStatus()
        {
            favoriteStatus = null;
        }

	    /// <summary>
	    /// Checks whether two connections are the same kind of entry, not whether they have the
	    /// same settings. Reading the type-specific properties below creates empty settings objects
	    /// on either connection that lacks them.
	    /// </summary>
	    public bool IsIdenticalTo(Connection connection)
	    {
	        if (connection == null) return false;

	        // After this check both connections have the same connectionType, so each case below
	        // only needs to compare the kind and subtype stored in the matching settings object.
	        if (connection.connectionType != connectionType) return false;

            switch (connection.connectionType)
            {
                case ConnectionType.Group:
                    {
                        return this.GroupDetails.GroupType == connection.GroupDetails.GroupType
                            && this.GroupDetails.ConnectionSubType == connection.GroupDetails.ConnectionSubType;
                    }
                case ConnectionType.Sync:
                    {
                        return this.Sync.SyncType == connection.Sync.SyncType
                            && this.Sync.ConnectionSubType == connection.Sync.ConnectionSubType;
                    }
                case ConnectionType.Credential:
                    {
                        return this.Credentials.CredentialType == connection.Credentials.CredentialType
                            && this.Credentials.ConnectionSubType == connection.Credentials.ConnectionSubType;
                    }
                case ConnectionType.VPN:
                    {
                        return this.VPN.Application == connection.VPN.Application
                            && this.VPN.ApplicationSubType == connection.VPN.ApplicationSubType;
                    }
                case ConnectionType.Contact:
                    {
                        return this.MetaInformation.ContactType == connection.MetaInformation.ContactType
                            && this.MetaInformation.ConnectionSubType == connection.MetaInformation.ConnectionSubType;
                    }
                case ConnectionType.Document:
                    {
                        return this.Document.DocumentType == connection.Document.DocumentType
                            && this.Document.ConnectionSubType == connection.Document.ConnectionSubType;
                    }
                case ConnectionType.DataEntry:
                    {
                        // Only the first entry of each ConnectionTypes list is compared. If either
                        // list is empty the result is false, even when both are empty.
                        if (this.DataEntry.ConnectionTypes.Count == 0 || connection.DataEntry.ConnectionTypes.Count == 0) return false;

                        return this.DataEntry.ConnectionTypes[0].DataEntryConnectionType == connection.DataEntry.ConnectionTypes[0].DataEntryConnectionType
                               && this.DataEntry.ConnectionTypes[0].SubConnectionType == connection.DataEntry.ConnectionTypes[0].SubConnectionType;
                    }
                case ConnectionType.SessionTool:
                    {
                        return this.Tools.ConnectionType == connection.Tools.ConnectionType
                            && this.Tools.ConnectionSubType == connection.Tools.ConnectionSubType;
                    }
                case ConnectionType.WebBrowser:
                    {
                        // The types were already matched above, so any two web browser entries
                        // count as identical regardless of subtype.
                        return connectionType == connection.ConnectionType;
                    }
                default:
                    // Any remaining type compares the ConnectionSubType stored on the connection
                    // itself.
                    return this.connectionType == connection.ConnectionType
                    && this.ConnectionSubType == connection.ConnectionSubType;
            }
	    }


	    /// <summary>
	    /// Clears the cached override mode on this connection and, recursively, on every child, so
	    /// the whole subtree recomputes it on its next read.
	    /// </summary>
	    public void ResetOverrideMode()
	    {
            overrideMode = null;
            foreach (var child in Children)
            {
                child.ResetOverrideMode();
            }
	    }

	    public void ResetParameter()
	    {
	        // Clears the cached value to null. Because the Parameter getter recomputes when the
	        // field is null, the value will be resolved again on the next read after this call.
	        parameter = null;
	    }

	    /// <summary>
	    /// The image factories are called only when value is true, so both must be non-null when
	    /// connecting. When disconnecting, both images are nulled so the lazy getters load the
	    /// normal images again.
	    /// </summary>
	    public void SetConnectedState(bool value, Func<Daldevel.Drawing.Image> connectedIcon, Func<Daldevel.Drawing.Image> connectedImage)
        {
            this.IsConnected = value;

            if (value)
            {
                smallImage = connectedIcon();
                largeImage = connectedImage();
            }
            else
            {
                smallImage = null;
                largeImage = null;
            }
        }

        /// <summary>
        /// Removes quotes, then drops everything from the last backslash onward. "A\B\C" gives
        /// "A\B", and a string with no backslash gives an empty string. A string ending in a
        /// backslash, or an empty one, is returned as it is after quote removal.
        /// </summary>
        private static string GetWithoutLastSegment(string str)
	    {
            str = str.RemoveQuotes();

            if (!string.IsNullOrEmpty(str))
            {
                if (!str.EndsWith(@"\"))
                {
                    // An ordinal search, so the separator is matched as a literal character
                    // regardless of culture.
                    int lastPosition = str.LastIndexOf(@"\", StringComparison.Ordinal);
                    if (lastPosition < 0)
                    {
                        return string.Empty;
                    }

                    return str.Substring(0, lastPosition);
                }
            }

            return str;
	    }

	    private static string GetGroupName(string str)
	    {
	        if (string.IsNullOrEmpty(str)) return string.Empty;

            // Trailing-slash removal runs first because GetWithoutLastSegment returns a string
            // that ends in a backslash unchanged, so "Servers\Web\" would otherwise not lose its
            // last segment.
            string value = GetWithoutLastSegment(str.RemoveTraillingSlash());
	        // NullToEmpty guarantees the caller never receives null, which ParentGroupName relies
	        // on to cache a non-null result.
	        return value.NullToEmpty();
	    }

        /// <summary>
        /// Static, so one value is shared by every Connection instance in the process.
        /// </summary>
        private static ConnectionConstructorType connectionConstructorType;

        public static ConnectionConstructorType ConnectionConstructorType
        {
            get { return connectionConstructorType; }
            set { connectionConstructorType = value; }
        }

        public ActiveDirectoryConsoleConnection ActiveDirectoryConsole
        {
            // The settings objects below follow one pattern. The getter creates an empty instance
            // on first read and stamps Cid with the current ID. The setter stores whatever it is
            // given without touching Cid, and assigning null makes the next read create a fresh
            // empty instance.
            get { return activeDirectoryConsole ?? (activeDirectoryConsole = new ActiveDirectoryConsoleConnection { Cid = ID }); }
            set { activeDirectoryConsole = value; }
        }

        public AddOnConnection AddOn
        {
            get { return addOn ?? (addOn = new AddOnConnection { Cid = ID }); }
            set { addOn = value; }
        }

        public AgentConnection Agent
        {
            get { return agent ?? (agent = new AgentConnection { Cid = ID }); }
            set { agent = value; }
        }

        public AwsConnection Aws
        {
            get { return aws ?? (aws = new AwsConnection { Cid = ID }); }
            set { aws = value; }
        }

        public AzureConsoleConnection Azure
        {
            get { return azure ?? (azure = new AzureConsoleConnection { Cid = ID }); }
            set { azure = value; }
        }

        public AzureStorageConnection AzureStorage
        {
            get { return azureStorage ?? (azureStorage = new AzureStorageConnection { Cid = ID }); }
            set { azureStorage = value; }
        }

        public BeyondTrustPasswordSafeConsoleConnection BeyondTrustPasswordSafeConsole
        {
            get { return beyondTrustPasswordSafeConsole ?? (beyondTrustPasswordSafeConsole = new BeyondTrustPasswordSafeConsoleConnection { Cid = ID }); }
            set { beyondTrustPasswordSafeConsole = value; }
        }

        public CyberArkPSMConnection CyberArkPSM
        {
            get { return cyberArkPSM ?? (cyberArkPSM = new CyberArkPSMConnection { Cid = ID }); }
            set { cyberArkPSM = value; }
        }

        public BoxNetConnection BoxNet
        {
            get { return boxNet ?? (boxNet = new BoxNetConnection { Cid = ID }); }
            set { boxNet = value; }
        }

        public ChromeRemoteDesktopConnection ChromeRemoteDesktop
        {
            get { return chromeRemoteDesktop ?? (chromeRemoteDesktop = new ChromeRemoteDesktopConnection { Cid = ID }); }
            set { chromeRemoteDesktop = value; }
        }

        public CitrixConnection Citrix
        {
            get { return citrix ?? (citrix = new CitrixConnection { Cid = ID }); }
            set { citrix = value; }
        }

        public CloudBerryRemoteAssistantConnection CloudBerryRemoteAssistant
        {
            get { return cloudBerryRemoteAssistant ?? (cloudBerryRemoteAssistant = new CloudBerryRemoteAssistantConnection { Cid = ID }); }
            set { cloudBerryRemoteAssistant = value; }
        }

        public CmdConnection Cmd
        {
            get { return cmd ?? (cmd = new CmdConnection { Cid = ID }); }
            set { cmd = value; }
        }

        public ControlUpConnection ControlUp
        {
            get { return controlUp ?? (controlUp = new ControlUpConnection { Cid = ID }); }
            set { controlUp = value; }
        }

        public CredentialsConnection Credentials
        {
            get { return credentials ?? (credentials = new CredentialsConnection { Cid = ID }); }
            set { credentials = value; }
        }

        public CustomerConnection Customer
        {
            get { return customer ?? (customer = new CustomerConnection { Cid = ID }); }
            set { customer = value; }
        }

        public DamewareConnection Dameware
        {
            get { return dameware ?? (dameware = new DamewareConnection { Cid = ID }); }
            set { dameware = value; }
        }

        public DataEntryConnection DataEntry
        {
            get { return dataEntry ?? (dataEntry = new DataEntryConnection { Cid = ID }); }
            set { dataEntry = value; }
        }

        public DataReportConnection DataReport
        {
            get { return dataReport ?? (dataReport = new DataReportConnection { Cid = ID }); }
            set { dataReport = value; }
        }

        public DeskRollConnection DeskRoll
        {
            get { return deskRoll ?? (deskRoll = new DeskRollConnection { Cid = ID }); }
            set { deskRoll = value; }
        }

        public DocumentConnection Document
        {
            get { return document ?? (document = new DocumentConnection { Cid = ID }); }
            set { document = value; }
        }

        public DropBoxConnection DropBox
        {
            get { return dropBox ?? (dropBox = new DropBoxConnection { Cid = ID }); }
            set { dropBox = value; }
        }

        public ConnectionEvents Events
        {
            get { return events ?? (events = new ConnectionEvents { Cid = ID }); }
            set { events = value; }
        }

        public FileExplorerConnection FileExplorer
        {
            get { return fileExplorer ?? (fileExplorer = new FileExplorerConnection { Cid = ID }); }
            set { fileExplorer = value; }
        }

        public FtpConnection Ftp
        {
            get { return ftp ?? (ftp = new FtpConnection { Cid = ID }); }
            set { ftp = value; }
        }

        public GoogleCloudConnection GoogleCloud
        {
            get { return googleCloud ?? (googleCloud = new GoogleCloudConnection { Cid = ID }); }
            set { googleCloud = value; }
        }

        public GoogleDriveConnection GoogleDrive
        {
            get { return googleDrive ?? (googleDrive = new GoogleDriveConnection { Cid = ID }); }
            set { googleDrive = value; }
        }

        public GoToAssistConnection GotoAssist
        {
            get { return gotoassist ?? (gotoassist = new GoToAssistConnection { Cid = ID }); }
            set { gotoassist = value; }
        }

        public GroupConnection GroupDetails
        {
            get { return groupDetails ?? (groupDetails = new GroupConnection { Cid = ID }); }
            set { groupDetails = value; }
        }

        public HostConnection HostDetails
        {
            get { return hostDetails ?? (hostDetails = new HostConnection { Cid = ID }); }
            set { hostDetails = value; }
        }

        public HpRGSConnection HpRGS
        {
            get { return hprgs ?? (hprgs = new HpRGSConnection { Cid = ID }); }
            set { hprgs = value; }
        }

        public HyperVConnection HyperV
        {
            get { return hyperV ?? (hyperV = new HyperVConnection { Cid = ID }); }
            set { hyperV = value; }
        }

        public IDracConnection IDrac
        {
            get { return idrac ?? (idrac = new IDracConnection { Cid = ID }); }
            set { idrac = value; }
        }

        public ILOConnection ILO
        {
            get { return ilo ?? (ilo = new ILOConnection { Cid = ID }); }
            set { ilo = value; }
        }

        public IntelConnection Intel
        {
            get { return intel ?? (intel = new IntelConnection { Cid = ID }); }
            set { intel = value; }
        }

        public InventoryReportConnection InventoryReport
        {
            get { return inventoryReport ?? (inventoryReport = new InventoryReportConnection { Cid = ID }); }
            set { inventoryReport = value; }
        }

        public ITermConnection ITerm
        {
            get { return iterm ?? (iterm = new ITermConnection { Cid = ID }); }
            set { iterm = value; }
        }

        /// <summary>
        /// Serialized to XML under the element name "JumpConnection" rather than the property name,
        /// so stored data must use that element name.
        /// </summary>
        [XmlElement("JumpConnection")]
        public JumpConnection Jump
        {
            get { return jump ?? (jump = new JumpConnection { Cid = ID }); }
            set { jump = value; }
        }

        public JumpCommand JumpCommand
        {
            get { return jumpCommand ?? (jumpCommand = new JumpCommand { Cid = ID }); }
            set { jumpCommand = value; }
        }

        public JumpDesktopConnection JumpDesktop
        {
            get { return jumpDesktop ?? (jumpDesktop = new JumpDesktopConnection { Cid = ID }); }
            set { jumpDesktop = value; }
        }

        public LogMeInConnection LogMeIn
        {
            get { return logMeIn ?? (logMeIn = new LogMeInConnection { Cid = ID }); }
            set { logMeIn = value; }
        }

        public ConnectionMetaInformation MetaInformation
        {
            // Reading this property always leaves a metadata object attached. The label getters
            // above test the metaInformation field instead so that displaying a label does not do
            // this.
            get { return metaInformation ?? (metaInformation = new ConnectionMetaInformation { Cid = ID }); }
            set { metaInformation = value; }
        }

        public PCAnywhereConnection PCAnywhere
        {
            get { return pcanywhere ?? (pcanywhere = new PCAnywhereConnection { Cid = ID }); }
            set { pcanywhere = value; }
        }

        public PlayListConnection PlayList
        {
            get { return playList ?? (playList = new PlayListConnection { Cid = ID }); }
            set { playList = value; }
        }

        public PowerShellConnection PowerShell
        {
            get { return powerShell ?? (powerShell = new PowerShellConnection { Cid = ID }); }
            set { powerShell = value; }
        }

        public ProxyServerConnection ProxyServer
        {
            get { return proxyServer ?? (proxyServer = new ProxyServerConnection { Cid = ID }); }
            set { proxyServer = value; }
        }

        public ProxyTunnelConnection ProxyTunnel
        {
            get { return proxyTunnel ?? (proxyTunnel = new ProxyTunnelConnection { Cid = ID }); }
            set { proxyTunnel = value; }
        }

        public ProxyTunnelConnectionMac ProxyTunnelMac
        {
            get { return proxyTunnelMac ?? (proxyTunnelMac = new ProxyTunnelConnectionMac { Cid = ID }); }
            set { proxyTunnelMac = value; }
        }

        public PuttyConnection Putty
        {
            get { return putty ?? (putty = new PuttyConnection { Cid = ID }); }
            set { putty = value; }
        }

        public RadminConnection Radmin
        {
            get { return radmin ?? (radmin = new RadminConnection { Cid = ID }); }
            set { radmin = value; }
        }

        public RDCommanderConnection RDCommander
        {
            get { return rdcommander ?? (rdcommander = new RDCommanderConnection { Cid = ID }); }
            set { rdcommander = value; }
        }

        public RDPConnection RDP
        {
            get
            {
                if (rdp == null)
                {
                    rdp = new RDPConnection { Cid = ID };
                }

                if (rdp != null)
                {
                    // Unlike the other settings objects, RDP has its Cid reassigned on every read.
                    // An instance assigned through the setter, or a connection whose ID changed,
                    // therefore reports the current ID.
                    rdp.Cid = ID;
                }

                return rdp;
            }
            set
            {
                // A pending migrationDomain is copied into the incoming RDP settings only when
                // they have no domain of their own. Clearing it afterwards applies it to at most
                // one assignment; if the incoming domain is already set, migrationDomain is kept.
                if (!string.IsNullOrEmpty(migrationDomain) && value != null && string.IsNullOrEmpty(value.Domain))
                {
                    value.Domain = migrationDomain;
                    migrationDomain = string.Empty;
                }

                rdp = value;
            }
        }

        public RecordingConnection Recording
        {
            // Same lazy pattern as the other settings objects: created empty with Cid set on first
            // read, and replaced as given by the setter.
            get { return recording ?? (recording = new RecordingConnection { Cid = ID }); }
            set { recording = value; }
        }
    }
}
