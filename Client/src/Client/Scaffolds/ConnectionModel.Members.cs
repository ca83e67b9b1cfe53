using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The members of the entry model that its editors use and that the other pieces of the class don't hold: the
	/// entry itself, its identity, and one model per kind of settings, each made on first read over the entry's own
	/// settings object and kept, so that every binding to a key gets the same instance.
	/// </summary>
	public partial class ConnectionModel
	{
		private ConnectionEngine _engine;

		public ConnectionModel(ConnectionEngine engine, Connection connection) : this(connection)
		{
			_engine = engine;
		}

		/// <summary>The engine the entry was opened with (null when the model was made from the entry alone).</summary>
		public ConnectionEngine Engine => _engine;

		[Export("connection")]
		public Connection Connection => _connection;

		/// <summary>The entry's ID as text, the form credential and contact links store.</summary>
		[Export("id")]
		public string ID => _connection?.IDString;

		/// <summary>The group path and name, the form saved credential paths store.</summary>
		[Export("fullName")]
		public string FullName => _connection?.GetNameFull();

		/// <summary>
		/// Replaced as a whole by ResetCredentialsModel; observers of "credentials" (and EmbeddedCredentialName, which
		/// depends on it) are told.
		/// </summary>
		[Export("credentials")]
		public CredentialsConnectionModel Credentials
		{
			get => _credentialsModel ??= new CredentialsConnectionModel(_connection.Credentials);
			set
			{
				WillChangeValue("credentials");
				_credentialsModel = value;
				DidChangeValue("credentials");
				OnPropertyChanged("Credentials");
			}
		}

		[Export("aws")]
		public AwsConnectionModel Aws => _awsModel ??= new AwsConnectionModel(_connection.Aws);

		[Export("azureStorage")]
		public AzureStorageConnectionModel AzureStorage => _azureStorageModel ??= new AzureStorageConnectionModel(_connection.AzureStorage);

		[Export("beyondTrust")]
		public BeyondTrustPasswordSafeConsoleConnectionModel BeyondTrust => _beyondTrustPasswordSafeConsoleModel ??= new BeyondTrustPasswordSafeConsoleConnectionModel(_connection.BeyondTrustPasswordSafeConsole);

		[Export("citrix")]
		public CitrixConnectionModel Citrix => _citrixModel ??= new CitrixConnectionModel(_connection.Citrix);

		[Export("cmd")]
		public CmdConnectionModel Cmd => _cmdModel ??= new CmdConnectionModel(_connection.Cmd);

		[Export("cyberArkPSM")]
		public CyberArkPSMConnectionModel CyberArkPSM => _cyberArkPsmModel ??= new CyberArkPSMConnectionModel(_connection.CyberArkPSM);

		[Export("dataEntry")]
		public DataEntryConnectionModel DataEntry => _dataEntryModel ??= new DataEntryConnectionModel(_connection.DataEntry);

		[Export("document")]
		public DocumentConnectionModel Document => _documentModel ??= new DocumentConnectionModel(_connection.Document);

		[Export("dropBox")]
		public DropBoxConnectionModel DropBox => _dropBoxModel ??= new DropBoxConnectionModel(_connection.DropBox);

		[Export("events")]
		public ConnectionEventsModel Events => _eventsModel ??= new ConnectionEventsModel(_connection.Events);

		[Export("fileExplorer")]
		public FileExplorerConnectionModel FileExplorer => _fileExplorerModel ??= new FileExplorerConnectionModel(_connection.FileExplorer);

		[Export("ftp")]
		public FtpConnectionModel FTP => _ftpModel ??= new FtpConnectionModel(_connection.Ftp);

		[Export("googleDrive")]
		public GoogleDriveConnectionModel GoogleDrive => _googleDriveModel ??= new GoogleDriveConnectionModel(_connection.GoogleDrive);

		[Export("goToAssist")]
		public GoToAssistConnectionModel GoToAssist => _goToAssistModel ??= new GoToAssistConnectionModel(_connection.GotoAssist);

		[Export("groupDetails")]
		public GroupConnectionModel GroupDetails => _groupModel ??= new GroupConnectionModel(_connection.GroupDetails);

		[Export("hostDetails")]
		public HostConnectionModel HostDetails => _hostModel ??= new HostConnectionModel(_connection.HostDetails);

		[Export("hyperV")]
		public HyperVConnectionModel HyperV => _hyperVModel ??= new HyperVConnectionModel(_connection.HyperV);

		[Export("iDrac")]
		public IDracConnectionModel IDrac => _iDracModel ??= new IDracConnectionModel(_connection.IDrac);

		[Export("ilo")]
		public ILOConnectionModel ILO => _iloModel ??= new ILOConnectionModel(_connection.ILO);

		[Export("intel")]
		public IntelConnectionModel Intel => _intelModel ??= new IntelConnectionModel(_connection.Intel);

		[Export("inventoryReport")]
		public InventoryReportConnectionModel InventoryReport => _inventoryReportModel ??= new InventoryReportConnectionModel(_connection.InventoryReport);

		[Export("iTerm")]
		public ITermConnectionModel ITerm => _iTermModel ??= new ITermConnectionModel(_connection.ITerm);

		[Export("jump")]
		public JumpConnectionModel Jump => _jumpModel ??= new JumpConnectionModel(_connection.Jump);

		[Export("jumpDesktop")]
		public JumpDesktopConnectionModel JumpDesktop => _jumpDesktopModel ??= new JumpDesktopConnectionModel(_connection.JumpDesktop);

		[Export("logMeIn")]
		public LogMeInConnectionModel LogMeIn => _logMeInModel ??= new LogMeInConnectionModel(_connection.LogMeIn);

		[Export("metaInformation")]
		public ConnectionMetaInformationModel MetaInformation => _metaInformationModel ??= new ConnectionMetaInformationModel(_connection.MetaInformation);

		[Export("otp")]
		public ConnectionOTPModel OTP => _otpModel ??= new ConnectionOTPModel(_connection.OTP);

		[Export("playList")]
		public PlayListConnectionModel PlayList => _playListModel ??= new PlayListConnectionModel(_connection.PlayList);

		[Export("proxyTunnel")]
		public ProxyTunnelConnectionModel ProxyTunnel => _proxyTunnelModel ??= new ProxyTunnelConnectionModel(_connection.ProxyTunnel);

		[Export("proxyTunnelMac")]
		public ProxyTunnelConnectionMacModel ProxyTunnelMac => _proxyTunnelMacModel ??= new ProxyTunnelConnectionMacModel(_connection.ProxyTunnelMac);

		[Export("putty")]
		public PuttyConnectionModel Putty => _puttyModel ??= new PuttyConnectionModel(_connection.Putty);

		[Export("rdpConnection")]
		public RDPConnectionModel RDPConnection => _rdpModel ??= new RDPConnectionModel(_connection.RDP);

		[Export("recording")]
		public RecordingConnectionModel Recording => _recordingModel ??= new RecordingConnectionModel(_connection.Recording);

		[Export("remoteCommand")]
		public RemoteCommandConnectionModel RemoteCommand => _remoteCommandModel ??= new RemoteCommandConnectionModel(_connection.RemoteCommand);

		[Export("root")]
		public RootConnectionModel Root => _rootModel ??= new RootConnectionModel(_connection.Root);

		[Export("s3")]
		public S3ConnectionModel S3 => _s3Model ??= new S3ConnectionModel(_connection.S3);

		[Export("scp")]
		public ScpConnectionModel SCP => _scpModel ??= new ScpConnectionModel(_connection.Scp);

		[Export("screenConnect")]
		public ScreenConnectConnectionModel ScreenConnect => _screenConnectModel ??= new ScreenConnectConnectionModel(_connection.ScreenConnect);

		[Export("script")]
		public ScriptConnectionModel Script => _scriptModel ??= new ScriptConnectionModel(_connection.Script);

		[Export("security")]
		public SecurityConnectionModel Security => _securityModel ??= new SecurityConnectionModel(_connection.Security);

		[Export("skyDrive")]
		public SkyDriveConnectionModel SkyDrive => _skyDriveModel ??= new SkyDriveConnectionModel(_connection.SkyDrive);

		[Export("smartFolder")]
		public SmartFolderConnectionModel SmartFolder => _smartFolderModel ??= new SmartFolderConnectionModel(_connection.SmartFolder);

		[Export("spiceworks")]
		public SpiceworksConnectionModel Spiceworks => _spiceworksModel ??= new SpiceworksConnectionModel(_connection.Spiceworks);

		[Export("splunk")]
		public SplunkConnectionModel Splunk => _splunkModel ??= new SplunkConnectionModel(_connection.Splunk);

		[Export("sync")]
		public SyncConnectionModel Sync => _syncModel ??= new SyncConnectionModel(_connection.Sync);

		[Export("teamViewer")]
		public TeamViewerConnectionModel TeamViewer => _teamViewerModel ??= new TeamViewerConnectionModel(_connection.TeamViewer);

		[Export("template")]
		public TemplateConnectionModel Template => _templateModel ??= new TemplateConnectionModel(_connection.Template);

		[Export("terminal")]
		public TerminalConnectionModel Terminal => _terminalModel ??= new TerminalConnectionModel(_connection.Terminal);

		[Export("terminalMac")]
		public TerminalConnectionMacModel TerminalMac => _terminalMacModel ??= new TerminalConnectionMacModel(_connection.TerminalMac);

		[Export("tools")]
		public ToolConnectionModel Tools => _toolModel ??= new ToolConnectionModel(_connection.Tools);

		[Export("vmrc")]
		public VMRCConnectionModel VMRC => _vmrcModel ??= new VMRCConnectionModel(_connection.VMRC);

		[Export("vmware")]
		public VMWareConnectionModel VMWare => _vmwareModel ??= new VMWareConnectionModel(_connection.VMWare);

		[Export("vnc")]
		public VNCConnectionModel VNC => _vncModel ??= new VNCConnectionModel(_connection.VNC);

		[Export("vpn")]
		public VPNConnectionModel VPN => _vpnModel ??= new VPNConnectionModel(_connection.VPN);

		[Export("vpnMac")]
		public VPNConnectionMacModel VPNMac => _vpnMacModel ??= new VPNConnectionMacModel(_connection.VPNMac);

		[Export("wayk")]
		public WaykConnectionModel Wayk => _waykModel ??= new WaykConnectionModel(_connection.Wayk);

		[Export("waykDen")]
		public WaykDenConnectionModel WaykDen => _waykDenModel ??= new WaykDenConnectionModel(_connection.WaykDen);

		[Export("web")]
		public WebConnectionModel Web => _webModel ??= new WebConnectionModel(_connection.Web);
	}
}
