/*
 * Represents one stored remote-desktop entry: a large set of settings properties plus lazily
 * computed values such as the split group path, formatted group name, expanded host and default
 * OS. The instance constructor fills most string settings with empty strings and picks defaults
 * for the display and device options. Several getters normalize stored values: an Unknown type
 * reads as RDPConfigured, a Configured monitor reads as Default, and Credential and DataEntry
 * entries always report Encrypt as true. The derived values are computed through
 * DataSource.CurrentAccessor and DataSource.CurrentVariablesFormatter and then cached in private
 * fields; setting Group clears the group-related caches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Daldevel.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public partial class Connection : BaseConnection, global::RemoteDesktopManager.AddOn.ISessionDataEntry, IDisposable, ISession2, ISession
	{
		public static string SharedString1;
		public static string SharedString2;
		public static string SharedString3;
		public static string SharedString4;
		public static string SharedString5;
		public static string SharedString6;
		public static string SharedString7;
		public static string SharedString8;
		public static string SharedString9;
		public static string SharedString10;
		public static string SharedString11;

		/// <summary>
		/// Stays null until the Children setter receives a non-empty array; the Children getter
		/// reads null as no children.
		/// </summary>
		private BindingList<Connection> children;
		private string connectionSubType;
		private ConnectionType connectionType;
		private string creationDateTimeString;
		private Guid? dataSourceId;
		private string defaultOS;
		private string description;
		private DisplayMonitor displayMonitor;
		/// <summary>
		/// Backing value for Encrypt; the getter ignores it for Credential and DataEntry entries.
		/// </summary>
		private Boolean encrypt = false;
		private string expandedName;
		private bool formatingGroupName;
		private bool formatingName;
		private string formattedGroupName;
		private string formattedName;
		private string group;
		private string groupMain;
		/// <summary>
		/// Cache for Groups, cleared by the Group setter.
		/// </summary>
		private string[] groups;
		private string hostExpanded;
		private Guid id;
		private string imageMd5;
		private bool isPrivate;
		private bool isPromptOnConnectionID;
		private string name;
		private RDPConnection rdp;
		private string repositoryId;
		private SerializationMode serializationMode;
		private string stamp;
		private int subMode;
		private string templateName;
		private string updateDateTimeString;
		private string updatedBy;
		private string url;
		private string webBrowserUrlMain;

		/// <summary>
		/// The [NonSerialized] fields below are left out of binary serialization, so a deserialized
		/// instance starts with their default values.
		/// </summary>
		[NonSerialized]
		private string migrationDomain;
		[NonSerialized]
		private string contactReference;
		[NonSerialized]
		private string descriptionColumnValue;
		[NonSerialized]
		private string descriptionRtfPlain;
		[NonSerialized]
		private FavoriteStatus? favoriteStatus;
		[NonSerialized]
		private string hostIP;
		[NonSerialized]
		private string hostLabel;
		[NonSerialized]
		private bool? isCrossDepartment;
		[NonSerialized]
		private Image largeImage;
		[NonSerialized]
		private ConnectionSettingOverrideMode? overrideMode;
		[NonSerialized]
		private string parameter;
		[NonSerialized]
		private string parentGroupName;
		[NonSerialized]
		private string permissionLabel;
		[NonSerialized]
		private string serverFeatureRoleLabel;
		[NonSerialized]
		private Image smallImage;

		/// <summary>
		/// Settings objects, one for each kind of entry. HasSecurityQuestions reads dataEntry
		/// directly so it can test for null before it goes through the DataEntry property.
		/// </summary>
		private ActiveDirectoryConsoleConnection activeDirectoryConsole;
		private AddOnConnection addOn;
		private AgentConnection agent;
		private AwsConnection aws;
		private AzureConsoleConnection azure;
		private AzureStorageConnection azureStorage;
		private BeyondTrustPasswordSafeConsoleConnection beyondTrustPasswordSafeConsole;
		private CyberArkPSMConnection cyberArkPSM;
		private BoxNetConnection boxNet;
		private ChromeRemoteDesktopConnection chromeRemoteDesktop;
		private CitrixConnection citrix;
		private CloudBerryRemoteAssistantConnection cloudBerryRemoteAssistant;
		private CmdConnection cmd;
		private ControlUpConnection controlUp;
		private CredentialsConnection credentials;
		private CustomerConnection customer;
		private DamewareConnection dameware;
		private DataEntryConnection dataEntry;
		private DataReportConnection dataReport;
		private DeskRollConnection deskRoll;
		private DocumentConnection document;
		private DropBoxConnection dropBox;
		private ConnectionEvents events;
		private FileExplorerConnection fileExplorer;
		private FtpConnection ftp;
		private GoogleCloudConnection googleCloud;
		private GoogleDriveConnection googleDrive;
		private GoToAssistConnection gotoassist;
		private GroupConnection groupDetails;
		private HostConnection hostDetails;
		private HpRGSConnection hprgs;
		private HyperVConnection hyperV;
		private IDracConnection idrac;
		private ILOConnection ilo;
		private IntelConnection intel;
		private InventoryReportConnection inventoryReport;
		private ITermConnection iterm;
		private JumpConnection jump;
		private JumpCommand jumpCommand;
		private JumpDesktopConnection jumpDesktop;
		private LogMeInConnection logMeIn;
		private ConnectionMetaInformation metaInformation;
		private PCAnywhereConnection pcanywhere;
		private PlayListConnection playList;
		private PowerShellConnection powerShell;
		private ProxyServerConnection proxyServer;
		private ProxyTunnelConnection proxyTunnel;
		private ProxyTunnelConnectionMac proxyTunnelMac;
		private PuttyConnection putty;
		private RadminConnection radmin;
		private RDCommanderConnection rdcommander;
		private RecordingConnection recording;
		private RemoteAssistanceConnection remoteAssistance;
		private RemoteCommandConnection remoteCommand;
		private ReportToolConnection reportTool;
		private RootConnection root;
		private RunAsConnection runAsConnection;
		private S3Connection s3;
		private ScpConnection scp;
		private ScreenConnectConnection screenConnect;
		private ScriptConnection script;
		private SecurityConnection security;
		private ShortcutConnection shortcut;
		private SkyDriveConnection skyDrive;
		private SmartFolderConnection smartFolder;
		private SNMPReportConnection snmpReport;
		private SpiceworksConnection spiceworks;
		private SplunkConnection splunk;
		private StatsConnection stats;
		private SyncConnection sync;
		private TeamViewerConnection teamViewer;
		private TeamViewerConsoleConnection teamViewerConsole;
		private TemplateConnection template;
		private TerminalConnection terminal;
		private TerminalServerConnection terminalConsole;
		private TerminalConnectionMac terminalMac;
		private ToolConnection tools;
		private VirtualBoxConnection virtualBox;
		private VirtualPCConnection virtualPC;
		private VMRCConnection vmrc;
		private VMWareConnection vmware;
		private VNCConnection vnc;
		private VPNConnection vpn;
		private VPNConnectionMac vpnMac;
		private WaykConnection wayk;
		private WebConnection web;
		private WebDavConnection webDav;
		private WindowsAdminCenterConnection windowsAdminCenter;
		private WindowsVirtualPCConnection windowsVirtualPC;
		private XenServerConnection xenServer;
		private XWindowConnection xwindow;

		/// <summary>
		/// Starts as empty, and the constructor assigns empty again through WebBrowserUrl.
		/// </summary>
		private String webBrowserUrl = String.Empty;

		/// <summary>
		/// Most string settings are set to empty here so their getters return empty rather than
		/// null.
		/// </summary>
		public Connection()
		{
			CreationDateTimeString = string.Empty;
			UpdateDateTimeString = string.Empty;

			InitForUpfrontConstructor();

			ApplicationIntegrationMode = ApplicationIntegrationMode.Default;
			AutoReconnection = true;
			DisplayConnectionBar = true;
			// Unknown clears both OpenEmbedded and Undocked, so a new instance reports DisplayMode
			// as External.
			DisplayMode = ConnectionDisplayMode.Unknown;
			DisplayMonitor = DisplayMonitor.Default;
			PinEmbeddedMode = DefaultBoolean.Default;
			ScreenColor = ScreenColor.C32Bits;
			ScreenSize = ScreenSize.Default;
			KeyboardHook = KeyboardHook.OnTheLocalComputer;
			ShowInTrayIcon = true;
			UsesClipboard = true;
			UsesHardDrives = true;
			UsesSerialPorts = true;
			AlternateShell = string.Empty;
			Color = string.Empty;
			CommandLine = string.Empty;
			CommandLineWorkingDirectory = string.Empty;
			CredentialDynamicDescription = string.Empty;
			CredentialDynamicValue = string.Empty;
			ConnectionSubType = string.Empty;
			CustomStatus = string.Empty;
			Description = string.Empty;
			DescriptionUrl = string.Empty;
			DescriptionRtf = string.Empty;
			Data = string.Empty;
			DataFileName = string.Empty;
			Group = string.Empty;
			HostNetworkInterfaceMac = "00-00-00-00-00-00";
			ImageName = string.Empty;
			Name = string.Empty;
			RDPFileName = string.Empty;
			ShellWorkingDirectory = string.Empty;
			TemplateName = string.Empty;
			TemplateSourceID = string.Empty;
			TemplateSecurityGroup = string.Empty;
			Url = string.Empty;
			WebBrowserUrl = string.Empty;
			Status = string.Empty;
			StatusMessage = string.Empty;
			StatusLockedBy = string.Empty;
			SwitchDataSourceID = string.Empty;
			SwitchDataSourceName = string.Empty;
			SwitchRepositoryID = string.Empty;
			SwitchRepositoryName = string.Empty;
			SwitchRepositoryFolder = string.Empty;
			TabTitle = string.Empty;
			AlternateHosts = string.Empty;
			Tag = null;
			CredentialConnectionID = string.Empty;
			CredentialConnectionSavedPath = string.Empty;
			CredentialConnectionGroup = string.Empty;
			ConnectionStringConnectionID = string.Empty;
			PrivateKeyConnectionID = string.Empty;
			DocumentLinkConnectionID = string.Empty;
			PersonalConnectionID = string.Empty;
			GroupTab = string.Empty;
			GroupCredentialPrompt = string.Empty;
			ImageMD5 = string.Empty;
			CreationSource = string.Empty;

			CustomPort = string.Empty;
			IntelligentCacheAction = IntelligentCacheAction.AddUpdate;
			SerializationMode = SerializationMode.Default;
			WakeOnLANBroadcastIPAddress = string.Empty;
			DomainOverrideType = DomainOverrideType.Default;
		}

		/// <summary>
		/// Runs once, before the type is first used, so ConnectionConstructorType is Default before
		/// any instance is built.
		/// </summary>
		static Connection()
		{
			ConnectionConstructorType = ConnectionConstructorType.Default;
		}

		/// <summary>
		/// Static, so one value is shared by every Connection in the process.
		/// </summary>
		public static bool IsLoading { get; set; }
		public static bool KeepStamp { get; set; }

		/// <summary>
		/// XmlSerializer leaves out a member whose value equals its [DefaultValue], so only
		/// non-default settings are written.
		/// </summary>
		[DefaultValue(false)]
		public bool AllowClipboard { get; set; }

		[DefaultValue(false)]
		public bool AllowPasswordVariable { get; set; }

		[DefaultValue(false)]
		public bool AllowViewPasswordAction { get; set; }

		[DefaultValue(false)]
		public bool AlternalteHostVPNBefore { get; set; }

		[DefaultValue(false)]
		public bool AlternateHostAllowCustomHost { get; set; }

		/// <summary>
		/// The getter also rewrites AlternateHosts with every line break turned into a single CR.
		/// Example: "a\r\nb\n\nc" is stored as "a\rb\r\rc" and returned as ["a", "b", "c"], because
		/// empty entries are dropped.
		/// </summary>
		public string[] AlternateHostList
		{
			get
			{
				// Null or empty returns the shared empty array, and AlternateHosts is left as it
				// is.
				if (string.IsNullOrEmpty(AlternateHosts))
				{
					return ArrayUtils.Empty;
				}

				AlternateHosts = AlternateHosts.Replace("\r\n", "\r").Replace("\n", "\r");
				return AlternateHosts.Split(new[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		[DefaultValue(AlternateHostMode.Default)]
		public AlternateHostMode AlternateHostMode { get; set; }

		[DefaultValue("")]
		public string AlternateHosts { get; set; }

		[DefaultValue("")]
		public string AlternateShell { get; set; }

		[DefaultValue(false)]
		public bool AlwaysAskForResources { get; set; }

		[DefaultValue(ApplicationIntegrationMode.Default)]
		public ApplicationIntegrationMode ApplicationIntegrationMode { get; set; }

		[DefaultValue(AuthentificationLevel.ConnectDontWarnMe)]
		public AuthentificationLevel AuthentificationLevel { get; set; }

		[DefaultValue(false)]
		public bool AutomaticallyClose { get; set; }

		[DefaultValue(0)]
		public int AutomaticallyCloseInterval { get; set; }
		[DefaultValue(true)]
		public bool AutoReconnection { get; set; }
		

		/// <summary>
		/// The getter returns a new array, so changing that array does not change the stored
		/// children.
		/// </summary>
		public Connection[] Children
		{
			get
			{
				if (children == null)
				{
					return new Connection[0];
				}
                
				// Sorting a copy keeps the stored list in insertion order; with no current
				// accessor the copy is not sorted.
				var sortedChildren = new List<Connection>(this.children);
				if (DataSource.CurrentAccessor != null)
				{
					sortedChildren.Sort(DataSource.CurrentAccessor.Compare);
				}

				return sortedChildren.ToArray();
			}
			set
			{
				// ClearChildren runs first, so the old children are released even when the new
				// value is null or empty.
				ClearChildren();
				if (ArrayUtils.IsNullOrEmpty(value))
				{
					children = null;
					return;
				}

				// The list is created only here, so a null or empty value leaves children null.
				InitializeChildren();
				foreach (var connection in value)
				{
					children.Add(connection);
				}
			}
		}

		[DefaultValue("")]
		public string ClearTextPassword { get; set; }

		[DefaultValue("")]
		public string Color { get; set; }

		[DefaultValue("")]
		public string CommandLine { get; set; }

		[DefaultValue(false)]
		public bool CommandLineWaitForApplicationToExit { get; set; }

		[DefaultValue("")]
		public string CommandLineWorkingDirectory { get; set; }

		[DefaultValue("")]
		public string ConnectionStringConnectionID { get; set; }

		/// <summary>
		/// Reads as empty when nothing is stored or when the type is Document or Contact; the
		/// setter keeps the value anyway, so it shows again if the type changes.
		/// </summary>
		[DefaultValue("")]
		public string ConnectionSubType
		{
			get
			{
				if (connectionSubType == null || ConnectionType == ConnectionType.Document ||
					ConnectionType == ConnectionType.Contact)
				{
					return string.Empty;
				}

				return connectionSubType;
			}
			set
			{
				connectionSubType = value;
			}
		}

		/// <summary>
		/// A stored Unknown is reported as RDPConfigured, so callers never see Unknown from this
		/// getter.
		/// </summary>
		public ConnectionType ConnectionType
		{
			get
			{
				if (connectionType == ConnectionType.Unknown)
				{
					return ConnectionType.RDPConfigured;
				}

				return connectionType;
			}
			set
			{
				if (connectionType != value)
				{
					connectionType = value;
				}
			}
		}

		[DefaultValue(false)]
		public bool Console { get; set; }

		[DefaultValue("")]
		public string CreatedBy { get; set; }

		/// <summary>
		/// Excluded from XML; the value is written as text through CreationDateTimeString under the
		/// element name CreationDateTime.
		/// </summary>
		[Ignore]
		[XmlIgnore]
		public DateTime? CreationDateTime
		{
			get
			{
				return GetDateTimeFromString(CreationDateTimeString);
			}
			set
			{
				CreationDateTimeString = GetDateTimeString(value);
			}
		}

		/// <summary>
		/// The getter turns null into empty, so it never returns null.
		/// </summary>
		[DefaultValue("")]
		[XmlElement("CreationDateTime")]
		public string CreationDateTimeString
		{
			get
			{
				return StringUtils.NullToEmpty(creationDateTimeString);
			}
			set
			{
				creationDateTimeString = value;
			}
		}

		[DefaultValue("")]
		public string CreationSource { get; set; }

		[DefaultValue("")]
		public string CredentialConnectionGroup { get; set; }

		[DefaultValue("")]
		public string CredentialConnectionID { get; set; }

		[DefaultValue("")]
		public string CredentialConnectionSavedPath { get; set; }

		[DefaultValue("")]
		public string CredentialDynamicDescription { get; set; }

		[DefaultValue("")]
		public string CredentialDynamicValue { get; set; }

		[DefaultValue(CredentialInheritedMode.Default)]
		public CredentialInheritedMode CredentialInheritedMode { get; set; }

		[DefaultValue("")]
		public string CredentialPrivateVaultSearchString { get; set; }

		[DefaultValue("")]
		public string CustomPort { get; set; }

		[DefaultValue("")]
		public string CustomStatus { get; set; }

		/// <summary>
		/// Stored as UTF-16 bytes in EmbeddedData; for example "AB" becomes 4 bytes. Null or empty
		/// stores a zero-length array, and a null or empty array reads back as an empty string.
		/// </summary>
		[DefaultValue("")]
		public string Data
		{
			get
			{
				if (ArrayUtils.IsNullOrEmpty(EmbeddedData))
				{
					return string.Empty;
				}

				return Encoding.Unicode.GetString(EmbeddedData);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					EmbeddedData = new byte[0];
					return;
				}

				EmbeddedData = Encoding.Unicode.GetBytes(value);
			}
		}

		[DefaultValue("")]
		public string DataFileName { get; set; }

		/// <summary>
		/// The first read with no stored value stores the null data source's ID, and later reads
		/// return that ID. Any assignment replaces it.
		/// </summary>
		[XmlIgnore]
		public Guid DataSourceID
		{
			get
			{
				if (dataSourceId == null)
				{
					dataSourceId = DataSource.NullDataSource.ID;
				}
                
				return dataSourceId.GetValueOrDefault();
			}
			set
			{
				dataSourceId = value;
			}
		}

		/// <summary>
		/// Computed once from ConnectionType and ConnectionSubType and then cached. Changing either
		/// afterwards does not change the cached value, and there is no setter to clear it.
		/// </summary>
		public string DefaultOS
		{
			get
			{
				if (defaultOS == null)
				{
					defaultOS = DataSource.CurrentAccessor.GetDefaultOS(ConnectionType, ConnectionSubType);
				}
				return defaultOS;
			}
		}

		[DefaultValue("")]
		public string Description
		{
			get
			{
				return description;
			}
			// The value passes through StringUtils.ReplaceXmlLine before it is stored, so the
			// getter can return text that differs from what was assigned.
			set
			{
				description = StringUtils.ReplaceXmlLine(value);
			}
		}

		[DefaultValue(DescriptionMode.Text)]
		public DescriptionMode DescriptionMode { get; set; }

		public String DescriptionRtf { get; set; }

		[DefaultValue("")]
		public string DescriptionUrl { get; set; }

		public string DescriptionUrlFormatted
		{
			get
			{
				return DataSource.CurrentVariablesFormatter.FormatString(DescriptionUrl, this);
			}
		}

		[DefaultValue(false)]
		public bool DesktopComposition { get; set; }

		[DefaultValue(false)]
		public bool DisableBitmapCache { get; set; }

		[DefaultValue(false)]
		public bool DisableCursorSetting { get; set; }

		[DefaultValue(false)]
		public bool DisableFullWindowDrag { get; set; }

		[DefaultValue(false)]
		public bool DisableMenuAnims { get; set; }

		[DefaultValue(false)]
		public bool DisableThemes { get; set; }

		[XmlIgnore]
		public bool DisableUserSpecificSettings { get; set; }

		[DefaultValue(false)]
		public bool DisableWallpaper { get; set; }

		[DefaultValue(true)]
		public bool DisplayConnectionBar { get; set; }

		/// <summary>
		/// OpenEmbedded comes first, so when it is false the result is External even if Undocked is
		/// true.
		/// </summary>
		[XmlIgnore]
		public ConnectionDisplayMode DisplayMode
		{
			get
			{
				if (!OpenEmbedded)
				{
					return ConnectionDisplayMode.External;
				}
				if (Undocked)
				{
					return ConnectionDisplayMode.Undocked;
				}

				return ConnectionDisplayMode.Embedded;
			}
			set
			{
				// External clears OpenEmbedded; any other value not listed leaves both flags as they are.
				switch (value)
				{
					case ConnectionDisplayMode.Unknown:
						OpenEmbedded = false;
						Undocked = false;
						break;
					case ConnectionDisplayMode.Embedded:
						OpenEmbedded = true;
						Undocked = false;
						break;
					case ConnectionDisplayMode.Undocked:
						OpenEmbedded = true;
						Undocked = true;
						break;
					case ConnectionDisplayMode.External:
						OpenEmbedded = false;
						break;
					default:
						break;
				}
			}
		}
        
		/// <summary>
		/// A stored Configured is read back as Default. The setter stores it anyway.
		/// </summary>
		[DefaultValue(DisplayMonitor.Default)]
		public DisplayMonitor DisplayMonitor
		{
			get
			{
				if (displayMonitor == DisplayMonitor.Configured)
				{
					return DisplayMonitor.Default;
				}

				return displayMonitor;
			}
			set
			{
				displayMonitor = value;
			}
		}

		[DefaultValue("")]
		public string DocumentLinkConnectionID { get; set; }

		[DefaultValue(false)]
		public Boolean DomainHostOverride { get; set; }

		[DefaultValue(DomainOverrideType.Default)]
		public DomainOverrideType DomainOverrideType { get; set; }

		[DefaultValue(false)]
		public Boolean Embedded32DebugMode { get; set; }

		[XmlIgnore]
		public byte[] EmbeddedData { get; set; }

		[XmlIgnore]
		public EmbeddedDataInfo EmbeddedDataInfo { get; set; }

		/// <summary>
		/// Credential and DataEntry entries report true whatever is stored. The setter still stores
		/// the value, so it shows again if the type changes.
		/// </summary>
		[DefaultValue(false)]
		public bool Encrypt
		{
			get
			{
				if (ConnectionType == ConnectionType.Credential || ConnectionType == ConnectionType.DataEntry)
				{
					return true;
				}
				return encrypt;
			}
			set
			{
				encrypt = value;
			}
		}

		[DefaultValue(false)]
		public bool ExcludeFromNotifications { get; set; }

		[DefaultValue(false)]
		public bool ExludeFromOpenedSession { get; set; }

		[DefaultValue(false)]
		public bool FontSmoothing { get; set; }

		[DefaultValue("")]
		public string ForeColor { get; set; }

		[DefaultValue(ConnectionForeColorStyle.Status)]
		public ConnectionForeColorStyle ForeColorStyle { get; set; }

		[DefaultValue(false)]
		public bool GoOfflineOnConnect { get; set; }

		/// <summary>
		/// Null reads as empty.
		/// </summary>
		[DefaultValue("")]
		public string Group
		{
			get
			{
				if (group == null)
				{
					return string.Empty;
				}

				return group;
			}
			set
			{
				// Changing the group clears the cached cross-department flag, the split group
				// array and the formatted group name, so Groups and GroupNameFormatted are
				// computed again on their next read.
				group = value;

				//reset
				isCrossDepartment = null;
				groups = null;
				formattedGroupName = null;
			}
		}

		[DefaultValue("")]
		public string GroupCredentialPrompt { get; set; }

		/// <summary>
		/// The getter falls back to Group when no main group is set. The setter only stores a value
		/// while groupMain is null or empty, so the first non-empty assignment stays until
		/// ResetGroupMain replaces it.
		/// </summary>
		[XmlIgnore]
		public string GroupMain
		{
			get
			{
				return StringUtils.NullToEmpty(groupMain ?? Group);
			}
			set
			{
				if (string.IsNullOrEmpty(groupMain))
				{
					groupMain = value;
				}
			}
		}

		/// <summary>
		/// Gives the main group a new value (the setter keeps only the first one).
		/// </summary>
		public void ResetGroupMain(string group) => groupMain = group;

		/// <summary>
		/// The formatted value is cached in formattedGroupName, with null meaning it has not been
		/// computed yet; the Group setter clears the cache.
		/// </summary>
		public string GroupNameFormatted
		{
			get
			{
				// Re-entry guard: if the formatter reads this property again while it is
				// formatting, the raw groupMain is returned, which may be null, instead of
				// recursing without end.
				if (formatingGroupName)
				{
					return groupMain;
				}

				if (formattedGroupName == null)
				{
					formatingGroupName = true;
					// The finally block clears the flag even when the formatter throws. The cache
					// then stays null, so the next read tries again.
					try
					{
						formattedGroupName = DataSource.CurrentVariablesFormatter.FormatString(GroupMain, false, this);
						// A null result becomes empty so that it is cached and not recomputed on
						// every read.
						if (formattedGroupName == null)
						{
							formattedGroupName = string.Empty;
						}
					}
					finally
					{
						formatingGroupName = false;
					}
				}
				return formattedGroupName;
			}
		}

		/// <summary>
		/// Split from Group by the current accessor on first read and cached until Group is set
		/// again.
		/// </summary>
		public String[] Groups
		{
			get
			{
				if (groups == null)
				{
					groups = DataSource.CurrentAccessor.SplitGroupName(Group);
				}
				return groups;
			}
		}

		[DefaultValue("")]
		public string GroupTab { get; set; }

		/// <summary>
		/// True only when Image holds at least one byte.
		/// </summary>
		public bool HasImage
		{
			get
			{
				return Image != null && Image.Length > 0;
			}
		}

		/// <summary>
		/// True when a data entry object exists and any of its five security questions or five
		/// answers is non-empty.
		/// </summary>
		public bool HasSecurityQuestions 
		{
			get 
			{
				return dataEntry != null && (
						!string.IsNullOrEmpty(this.DataEntry.SecurityQuestion1) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityQuestion2) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityQuestion3) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityQuestion4) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityQuestion5) ||

						!string.IsNullOrEmpty(this.DataEntry.SecurityAnswer1) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityAnswer2) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityAnswer3) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityAnswer4) ||
						!string.IsNullOrEmpty(this.DataEntry.SecurityAnswer5)); 
			}
		}

		/// <summary>
		/// When there is no current accessor, the getter falls back to GetHost on this instance.
		/// The setter always goes through the accessor.
		/// </summary>
		[Ignore]
		[XmlIgnore]
		public string Host
		{
			get
			{
				if (DataSource.CurrentAccessor == null)
				{
					return this.GetHost();
				}
				return DataSource.CurrentAccessor.GetHost(this);
			}
			set
			{
				DataSource.CurrentAccessor.SetHost(this, value);
			}
		}

		/// <summary>
		/// Both directions go through the current accessor; the getter passes true as the second
		/// argument to GetHostDomain.
		/// </summary>
		[Ignore]
		[XmlIgnore]
		public string HostDomain
		{
			get
			{
				return DataSource.CurrentAccessor.GetHostDomain(this, true);
			}
			set
			{
				DataSource.CurrentAccessor.SetHostDomain(this, value);
			}
		}

		/// <summary>
		/// Once a non-empty expansion is cached, later reads return it without reading Host again.
		/// </summary>
		public string HostExpanded
		{
			get
			{
				if (!string.IsNullOrEmpty(hostExpanded))
				{
					return hostExpanded;
				}

				var host = this.Host;
				if (string.IsNullOrEmpty(host))
				{
					return string.Empty;
				}

				// A host with no variable start marker is cached as it is, with no formatting.
				if (!host.Contains(ExpandedVariables.NameStart))
				{
					hostExpanded = host;
					return hostExpanded;
				}

				// When Name equals ExpandedVariables.Name, Name is returned and nothing is cached.
				if (this.Name == ExpandedVariables.Name)
				{
					return this.Name;
				}

				// A host containing a variable marker is expanded by the variables formatter, and
				// the result is cached for later reads.
				hostExpanded = DataSource.CurrentVariablesFormatter.FormatString(host, false, this);

				return hostExpanded;
			}
		}
	}
}
