using System.Xml.Serialization;
using RemoteDesktopManager.AddOn;
#if !MAC
#endif

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection : BaseConnection, ISessionDataEntry, ISession
    {
        public RemoteAssistanceConnection RemoteAssistance
        {
            get
            {
                if (remoteAssistance == null)
                    remoteAssistance = new RemoteAssistanceConnection { Cid = ID };
                return remoteAssistance;
            }
            set
            {
                remoteAssistance = value;
            }
        }

        public RemoteCommandConnection RemoteCommand
        {
            get
            {
                if (remoteCommand == null)
                    remoteCommand = new RemoteCommandConnection { Cid = ID };
                return remoteCommand;
            }
            set
            {
                remoteCommand = value;
            }
        }

        public ReportToolConnection ReportTool
        {
            get
            {
                if (reportTool == null)
                    reportTool = new ReportToolConnection { Cid = ID };
                return reportTool;
            }
            set
            {
                reportTool = value;
            }
        }

        public RootConnection Root
        {
            get
            {
                if (root == null)
                    root = new RootConnection { Cid = ID };
                return root;
            }
            set
            {
                root = value;
            }
        }

        public RunAsConnection RunAsConnection
        {
            get
            {
                if (runAsConnection == null)
                    runAsConnection = new RunAsConnection { Cid = ID };
                return runAsConnection;
            }
            set
            {
                runAsConnection = value;
            }
        }

        public S3Connection S3
        {
            get
            {
                if (s3 == null)
                    s3 = new S3Connection { Cid = ID };
                return s3;
            }
            set
            {
                s3 = value;
            }
        }

        public ScpConnection Scp
        {
            get
            {
                if (scp == null)
                    scp = new ScpConnection { Cid = ID };
                return scp;
            }
            set
            {
                scp = value;
            }
        }
        public ScreenConnectConnection ScreenConnect
        {
            get
            {
                if (screenConnect == null)
                    screenConnect = new ScreenConnectConnection { Cid = ID };
                return screenConnect;
            }
            set
            {
                screenConnect = value;
            }
        }

        public ScriptConnection Script
        {
            get
            {
                if (script == null)
                    script = new ScriptConnection { Cid = ID };
                return script;
            }
            set
            {
                script = value;
            }
        }

        public SecurityConnection Security
        {
            get
            {
                if (security == null)
                    security = new SecurityConnection { Cid = ID };
                return security;
            }
            set
            {
                security = value;
            }
        }

        public ShortcutConnection Shortcut
        {
            get
            {
                if (shortcut == null)
                    shortcut = new ShortcutConnection { Cid = ID };
                return shortcut;
            }
            set
            {
                shortcut = value;
            }
        }

        public SkyDriveConnection SkyDrive
        {
            get
            {
                if (skyDrive == null)
                    skyDrive = new SkyDriveConnection { Cid = ID };
                return skyDrive;
            }
            set
            {
                skyDrive = value;
            }
        }

        public SmartFolderConnection SmartFolder
        {
            get
            {
                if (smartFolder == null)
                    smartFolder = new SmartFolderConnection { Cid = ID };
                return smartFolder;
            }
            set
            {
                smartFolder = value;
            }
        }

        public SNMPReportConnection SNMPReport
        {
            get
            {
                if (snmpReport == null)
                    snmpReport = new SNMPReportConnection { Cid = ID };
                return snmpReport;
            }
            set
            {
                snmpReport = value;
            }
        }

        public SpiceworksConnection Spiceworks
        {
            get
            {
                if (spiceworks == null)
                    spiceworks = new SpiceworksConnection { Cid = ID };
                return spiceworks;
            }
            set
            {
                spiceworks = value;
            }
        }

        public SplunkConnection Splunk
        {
            get
            {
                if (splunk == null)
                    splunk = new SplunkConnection { Cid = ID };
                return splunk;
            }
            set
            {
                splunk = value;
            }
        }

        public StatsConnection Stats
        {
            get
            {
                if (stats == null)
                    stats = new StatsConnection { Cid = ID };
                return stats;
            }
            set
            {
                stats = value;
            }
        }

        public SyncConnection Sync
        {
            get
            {
                if (sync == null)
                    sync = new SyncConnection { Cid = ID };
                return sync;
            }
            set
            {
                sync = value;
            }
        }

        public TeamViewerConnection TeamViewer
        {
            get
            {
                if (teamViewer == null)
                    teamViewer = new TeamViewerConnection { Cid = ID };
                return teamViewer;
            }
            set
            {
                teamViewer = value;
            }
        }

        public TeamViewerConsoleConnection TeamViewerConsole
        {
            get
            {
                if (teamViewerConsole == null)
                    teamViewerConsole = new TeamViewerConsoleConnection { Cid = ID };
                return teamViewerConsole;
            }
            set
            {
                teamViewerConsole = value;
            }
        }

        public TemplateConnection Template
        {
            get
            {
                if (template == null)
                    template = new TemplateConnection { Cid = ID };
                return template;
            }
            set
            {
                template = value;
            }
        }

        public TerminalConnection Terminal
        {
            get
            {
                if (terminal == null)
                    terminal = new TerminalConnection { Cid = ID };
                return terminal;
            }
            set
            {
                terminal = value;
            }
        }
        public TerminalServerConnection TerminalConsole
        {
            get
            {
                if (terminalConsole == null)
                    terminalConsole = new TerminalServerConnection { Cid = ID };
                return terminalConsole;
            }
            set
            {
                terminalConsole = value;
            }
        }

        public TerminalConnectionMac TerminalMac
        {
            get
            {
                if (terminalMac == null)
                    terminalMac = new TerminalConnectionMac { Cid = ID };
                return terminalMac;
            }
            set
            {
                terminalMac = value;
            }
        }
        public ToolConnection Tools
        {
            get
            {
                if (tools == null)
                    tools = new ToolConnection { Cid = ID };
                return tools;
            }
            set
            {
                tools = value;
            }
        }
        public VirtualBoxConnection VirtualBox
        {
            get
            {
                if (virtualBox == null)
                    virtualBox = new VirtualBoxConnection { Cid = ID };
                return virtualBox;
            }
            set
            {
                virtualBox = value;
            }
        }

        public VirtualPCConnection VirtualPC
        {
            get
            {
                if (virtualPC == null)
                    virtualPC = new VirtualPCConnection { Cid = ID };
                return virtualPC;
            }
            set
            {
                virtualPC = value;
            }
        }

        public VMRCConnection VMRC
        {
            get
            {
                if (vmrc == null)
                    vmrc = new VMRCConnection { Cid = ID };
                return vmrc;
            }
            set
            {
                vmrc = value;
            }
        }

        public VMWareConnection VMWare
        {
            get
            {
                if (vmware == null)
                    vmware = new VMWareConnection { Cid = ID };
                return vmware;
            }
            set
            {
                vmware = value;
            }
        }

        public VNCConnection VNC
        {
            get
            {
                if (vnc == null)
                    vnc = new VNCConnection { Cid = ID };
                return vnc;
            }
            set
            {
                vnc = value;
            }
        }

        public VPNConnection VPN
        {
            get
            {
                if (vpn == null)
                    vpn = new VPNConnection { Cid = ID };
                return vpn;
            }
            set
            {
                vpn = value;
            }
        }

        public VPNConnectionMac VPNMac
        {
            get
            {
                if (vpnMac == null)
                    vpnMac = new VPNConnectionMac { Cid = ID };
                return vpnMac;
            }
            set
            {
                vpnMac = value;
            }
        }

        public WaykConnection Wayk
        {
            get
            {
                if (wayk == null)
                    wayk = new WaykConnection { Cid = ID };
                return wayk;
            }
            set
            {
                wayk = value;
            }
        }

        public WebConnection Web
        {
            get
            {
                if (web == null)
                    web = new WebConnection { Cid = ID };
                return web;
            }
            set
            {
                web = value;
            }
        }

        public WebDavConnection WebDav
        {
            get
            {
                if (webDav == null)
                    webDav = new WebDavConnection { Cid = ID };
                return webDav;
            }
            set
            {
                webDav = value;
            }
        }

        public WindowsAdminCenterConnection WindowsAdminCenter
        {
            get
            {
                if (windowsAdminCenter == null)
                    windowsAdminCenter = new WindowsAdminCenterConnection { Cid = ID };
                return windowsAdminCenter;
            }
            set
            {
                windowsAdminCenter = value;
            }
        }

        public WindowsVirtualPCConnection WindowsVirtualPC
        {
            get
            {
                if (windowsVirtualPC == null)
                    windowsVirtualPC = new WindowsVirtualPCConnection { Cid = ID };
                return windowsVirtualPC;
            }
            set
            {
                windowsVirtualPC = value;
            }
        }

        public XenServerConnection XenServer
        {
            get
            {
                if (xenServer == null)
                    xenServer = new XenServerConnection() { Cid = ID };
                return xenServer;
            }
            set 
            {
                xenServer = value;
            }
        }

        public XWindowConnection XWindow
        {
            get
            {
                if (xwindow == null)
                    xwindow = new XWindowConnection { Cid = ID };
                return xwindow;
            }
            set
            {
                xwindow = value;
            }
        }
        /// <summary>
        /// List of lazy loaded objects, put your new connections in this list
        /// </summary>
        private BaseConnection[] LazySubConnections
        {
            get
            {
                return new BaseConnection[]
              {
                  activeDirectoryConsole,
                  addOn,
                  agent,
                  aws,
                  azure,
                  azureStorage,
                  citrix,
                  groupDetails,
                  credentials,
                  cmd,
                  customer,
                  dataEntry,
                  dataReport,
                  document,
                  inventoryReport,
                  idrac,
                  ilo,
                  iterm,
                  snmpReport,
                  hostDetails,
                  intel,
                  spiceworks,
                  beyondTrustPasswordSafeConsole,
                  splunk,
                  teamViewerConsole,
                  deskRoll,
                  tools,
                  runAsConnection,
                  dameware,
                  dropBox,
                  skyDrive,
                  s3,
                  events,
                  ftp,
                  hprgs,
                  jumpCommand,
                  jump,
                  jumpDesktop,
                  hyperV,
                  logMeIn,
                  metaInformation,
                  pcanywhere,
                  playList,
                  powerShell,
                  proxyServer,
                  putty,
                  remoteCommand,
                  recording,
                  terminal,
                  terminalMac,
                  chromeRemoteDesktop,
                  radmin,
                  rdp,
                  remoteAssistance,
                  screenConnect,
                  script,
                  security,
                  shortcut,
                  sync,
                  stats,
                  teamViewer,
                  template,
                  terminalConsole,
                  virtualBox,
                  virtualPC,
                  wayk,
                  web,
                  windowsAdminCenter,
                  reportTool,
                  windowsVirtualPC,
                  vmrc,
                  vmware,
                  vnc,
                  vpn,
                  vpnMac,
                  xenServer,
                  xwindow,
                  controlUp,
                  rdcommander,
                  proxyTunnel,
                  proxyTunnelMac,
                  webDav,
                  googleDrive,
                  googleCloud,
                  scp,
                  root,
                  fileExplorer,
                  gotoassist,
                  boxNet,
                  cloudBerryRemoteAssistant,
                  smartFolder,
                  cyberArkPSM
             };
            }
        }

        protected internal override void ClearLazySubConnections()
        {                    
            activeDirectoryConsole = null;
            addOn = null;
            agent = null;
            aws = null;
            azure = null;
            azureStorage = null;
            citrix = null;
            groupDetails = null;
            credentials = null;
            cmd = null;
            customer = null;
            dataEntry = null;
            dataReport = null;
            document = null;
            inventoryReport = null;
            idrac = null;
            ilo = null;
            iterm = null;
            snmpReport = null;
            hostDetails = null;
            intel = null;
            spiceworks = null;
            beyondTrustPasswordSafeConsole = null;
            splunk = null;
            teamViewerConsole = null;
            deskRoll = null;
            tools = null;
            runAsConnection = null;
            dameware = null;
            dropBox = null;
            skyDrive = null;
            s3 = null;
            events = null;
            ftp = null;
            hprgs = null;
            jumpCommand = null;
            jump = null;
            jumpDesktop = null;
            hyperV = null;
            logMeIn = null;
            metaInformation = null;
            pcanywhere = null;
            playList = null;
            powerShell = null;
            proxyServer = null;
            putty = null;
            remoteCommand = null;
            recording = null;
            terminal = null;
            terminalMac = null;
            proxyTunnel = null;
            proxyTunnelMac = null;
            chromeRemoteDesktop = null;
            radmin = null;
            rdp = null;
            remoteAssistance = null;
            root = null;
            scp = null;
            screenConnect = null;
            script = null;
            security = null;
            shortcut = null;
            sync = null;
            stats = null;
            teamViewer = null;
            template = null;
            terminalConsole = null;
            virtualBox = null;
            virtualPC = null;
            wayk = null;
            web = null;
            webDav = null;
            googleDrive = null;
            googleCloud = null;
            boxNet = null;
            windowsAdminCenter = null;
            reportTool = null;
            fileExplorer = null;
            windowsVirtualPC = null;
            vmrc = null;
            vmware = null;
            vnc = null;
            vpn = null;
            vpnMac = null;
            xenServer = null;
            xwindow = null;
            controlUp = null;
            rdcommander = null;
            gotoassist = null;
            cloudBerryRemoteAssistant = null;
            smartFolder = null;
            cyberArkPSM = null;
        }
    }
}
