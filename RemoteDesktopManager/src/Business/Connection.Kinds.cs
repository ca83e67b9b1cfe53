using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings objects of the entry kinds its other pieces don't hold. Like the others, each
    /// is created on first read and tagged with the entry's ID, so a getter never returns null.
    /// </summary>
    public partial class Connection
    {
        private PamConnection pam;

        public PamConnection PAM
        {
            get => pam ??= new PamConnection { Cid = ID };
            set => pam = value;
        }

        private PamProviderConnection pamProvider;

        public PamProviderConnection PAMProvider
        {
            get => pamProvider ??= new PamProviderConnection { Cid = ID };
            set => pamProvider = value;
        }

        private CyberArkDashboardConnection cyberArkDashboard;

        public CyberArkDashboardConnection CyberArkDashboard
        {
            get => cyberArkDashboard ??= new CyberArkDashboardConnection { Cid = ID };
            set => cyberArkDashboard = value;
        }

        private HPIntegratedLightsOutConnection hPIntegratedLightsOut;

        public HPIntegratedLightsOutConnection HPIntegratedLightsOut
        {
            get => hPIntegratedLightsOut ??= new HPIntegratedLightsOutConnection { Cid = ID };
            set => hPIntegratedLightsOut = value;
        }

        private DellRemoteAccessControllerConnection dellRemoteAccessController;

        public DellRemoteAccessControllerConnection DellRemoteAccessController
        {
            get => dellRemoteAccessController ??= new DellRemoteAccessControllerConnection { Cid = ID };
            set => dellRemoteAccessController = value;
        }

        private DaldevelGatewayTunnelConnection daldevelGatewayTunnel;

        public DaldevelGatewayTunnelConnection DaldevelGatewayTunnel
        {
            get => daldevelGatewayTunnel ??= new DaldevelGatewayTunnelConnection { Cid = ID };
            set => daldevelGatewayTunnel = value;
        }

        private AppleRemoteManagementConnection appleRemoteManagement;

        public AppleRemoteManagementConnection AppleRemoteManagement
        {
            get => appleRemoteManagement ??= new AppleRemoteManagementConnection { Cid = ID };
            set => appleRemoteManagement = value;
        }

        private SMBConnection smb;

        public SMBConnection SMB
        {
            get => smb ??= new SMBConnection { Cid = ID };
            set => smb = value;
        }

        private RDGatewayConnection rdGateway;

        public RDGatewayConnection RDGateway
        {
            get => rdGateway ??= new RDGatewayConnection { Cid = ID };
            set => rdGateway = value;
        }

        private ScriptDashboardConnection scriptDashboard;

        public ScriptDashboardConnection ScriptDashboard
        {
            get => scriptDashboard ??= new ScriptDashboardConnection { Cid = ID };
            set => scriptDashboard = value;
        }

        private BrarovanPamDashboardConnection brarovanPamDashboard;

        public BrarovanPamDashboardConnection BrarovanPamDashboard
        {
            get => brarovanPamDashboard ??= new BrarovanPamDashboardConnection { Cid = ID };
            set => brarovanPamDashboard = value;
        }

        private DaldevelGatewayConnection daldevelGateway;

        public DaldevelGatewayConnection DaldevelGateway
        {
            get => daldevelGateway ??= new DaldevelGatewayConnection { Cid = ID };
            set => daldevelGateway = value;
        }

        private AzureBastionConnection azureBastion;

        public AzureBastionConnection AzureBastion
        {
            get => azureBastion ??= new AzureBastionConnection { Cid = ID };
            set => azureBastion = value;
        }

        private HubConnection hub;

        /// <summary>
        /// What the Hub keeps about the entry; not part of the entry's own XML.
        /// </summary>
        [XmlIgnore]
        public HubConnection Hub
        {
            get => hub ??= new HubConnection();
            set => hub = value;
        }

        private ConnectionOTP otp;

        public ConnectionOTP OTP
        {
            get => otp ??= new ConnectionOTP();
            set => otp = value;
        }

        /// <summary>
        /// The one-time password settings of the entry's host, when they come from another entry.
        /// </summary>
        public OTPInfo HostOTP { get; set; }

        private AzureResourceInfo azureResourceInfo;

        public AzureResourceInfo AzureResourceInfo
        {
            get => azureResourceInfo ??= new AzureResourceInfo();
            set => azureResourceInfo = value;
        }

        /// <summary>
        /// The documentation and document kept with the entry for offline use; null when none is.
        /// </summary>
        public OfflineEmbeddedDataInfo OfflineEmbeddedDataInfo { get; set; }

        [XmlIgnore]
        public bool HasOfflineEmbeddedDataInfo => OfflineEmbeddedDataInfo != null;

        private TempConnectionData tempConnectionData;

        [XmlIgnore]
        public TempConnectionData TempConnectionData => tempConnectionData ??= new TempConnectionData();

        /// <summary>
        /// The gateway tunnel the entry is open through, while it is.
        /// </summary>
        [XmlIgnore]
        public Jetsocat Jetsocat { get; set; }

        [XmlIgnore]
        public DaldevelGatewayToken DaldevelGatewaySessionMetadata { get; set; }
    }
}
