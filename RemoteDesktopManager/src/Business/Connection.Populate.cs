/*
 * Copies and initializes the many per-kind sub-objects that a Connection holds in its private
 * members. Populate pushes this instance's sub-objects into another Connection, and
 * InitForUpfrontConstructor fills the same members with new default instances. Populate reads what
 * is stored in this instance, so it copies whatever InitForUpfrontConstructor or other code has
 * already put there. GetCommonPath is a static helper that joins two strings and uses no instance
 * state.
 */
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection : BaseConnection, global::RemoteDesktopManager.AddOn.ISessionDataEntry, IDisposable, global::RemoteDesktopManager.AddOn.ISession2, global::RemoteDesktopManager.AddOn.ISession
    {
        /// <summary>
        /// Overwrites every listed member of entry with a value taken from this instance, so
        /// entry's previous sub-objects are replaced rather than merged. Each non-null source
        /// member is passed through its own cloning method, and entry receives whatever that method
        /// returns. A null entry throws NullReferenceException on the first assignment, even if
        /// addOn is null, because the member access on entry happens either way. Most targets are
        /// capitalized members, assigned through their setters.
        /// </summary>
        private void Populate(Connection entry)
        {
            // Each line follows this pattern: a null source member becomes null on entry, clearing
            // whatever entry held. Only non-null members are cloned, so no clone method is ever
            // called on null.
            entry.AddOn = addOn == null ? null : addOn.Clone();
            entry.Agent = agent == null ? null : agent.Clone();
            entry.Azure = azure == null ? null : azure.Clone();
            entry.AzureStorage = azureStorage == null ? null : azureStorage.Clone();
            entry.BeyondTrustPasswordSafeConsole = beyondTrustPasswordSafeConsole == null ? null : beyondTrustPasswordSafeConsole.Clone();
            entry.Citrix = citrix == null ? null : citrix.Clone();
            entry.Cmd = cmd == null ? null : cmd.Clone();
            entry.Credentials = credentials == null ? null : credentials.Clone();
            entry.Customer = customer == null ? null : customer.Clone();
            entry.Dameware = dameware == null ? null : dameware.Clone();
            // This is the one member copied with DeepClone instead of Clone. Swapping the call
            // would change which copying method produces entry's data-entry object.
            entry.DataEntry = dataEntry == null ? null : dataEntry.DeepClone();
            entry.DataReport = dataReport == null ? null : dataReport.Clone();
            entry.Document = document == null ? null : document.Clone();
            entry.DropBox = dropBox == null ? null : dropBox.Clone();
            entry.Events = events == null ? null : events.Clone();
            entry.FileExplorer = fileExplorer == null ? null : fileExplorer.Clone();
            entry.Ftp = ftp == null ? null : ftp.Clone();
            entry.GroupDetails = groupDetails == null ? null : groupDetails.Clone();
            entry.HostDetails = hostDetails == null ? null : hostDetails.Clone();
            entry.HpRGS = hprgs == null ? null : hprgs.Clone();
            entry.HyperV = hyperV == null ? null : hyperV.Clone();
            // The cast is needed because Clone here returns a wider type than the IDrac member
            // expects. If Clone ever returned another runtime type, this line would throw
            // InvalidCastException. The same applies to the ILO, Spiceworks, Splunk, DeskRoll and
            // ControlUp lines.
            entry.IDrac = idrac == null ? null : (IDracConnection)idrac.Clone();
            entry.ILO = ilo == null ? null : (ILOConnection)ilo.Clone();
            entry.Intel = intel == null ? null : intel.Clone();
            entry.InventoryReport = inventoryReport == null ? null : inventoryReport.Clone();
            entry.ITerm = iterm == null ? null : iterm.Clone();
            entry.JumpCommand = jumpCommand == null ? null : jumpCommand.Clone();
            entry.Jump = jump == null ? null : jump.Clone();
            entry.JumpDesktop = jumpDesktop == null ? null : jumpDesktop.Clone();
            entry.LogMeIn = logMeIn == null ? null : logMeIn.Clone();
            entry.MetaInformation = metaInformation == null ? null : metaInformation.Clone();
            entry.PCAnywhere = pcanywhere == null ? null : pcanywhere.Clone();
            entry.PlayList = playList == null ? null : playList.Clone();
            entry.PowerShell = powerShell == null ? null : powerShell.Clone();
            entry.ProxyServer = proxyServer == null ? null : proxyServer.Clone();
            entry.Putty = putty == null ? null : putty.Clone();
            entry.Terminal = terminal == null ? null : terminal.Clone();
            entry.TerminalMac = terminalMac == null ? null : terminalMac.Clone();
            entry.ProxyTunnel = proxyTunnel == null ? null : proxyTunnel.Clone();


            // Unlike its neighbors, this line reads the ProxyTunnelMac property of this instance
            // rather than the proxyTunnelMac member. Any logic in that getter therefore applies to
            // the value before it is cloned.
            entry.ProxyTunnelMac = ProxyTunnelMac == null ? null : ProxyTunnelMac.Clone();

            entry.ChromeRemoteDesktop = chromeRemoteDesktop == null ? null : chromeRemoteDesktop.Clone();

            entry.Radmin = radmin == null ? null : radmin.Clone();
            entry.RDP = rdp == null ? null : rdp.Clone();
            entry.RemoteAssistance = remoteAssistance == null ? null : remoteAssistance.Clone();
            entry.RemoteCommand = remoteCommand == null ? null : remoteCommand.Clone();
            entry.Recording = recording == null ? null : recording.Clone();
            entry.Root = root == null ? null : root.Clone();

            entry.RunAsConnection = runAsConnection == null ? null : runAsConnection.Clone();
            entry.S3 = s3 == null ? null : s3.Clone();
            // scp and the lowercase targets near the end of the method are written by their
            // lowercase names, the same names InitForUpfrontConstructor assigns. The capitalized
            // names used for the other members are not used here.
            entry.scp = scp == null ? null : scp.Clone();
            entry.ScreenConnect = screenConnect == null ? null : screenConnect.Clone();
            entry.Script = script == null ? null : script.Clone();
            // Security is copied through CloneSecurityConnection, not Clone. Whatever that method
            // returns becomes entry's Security value.
            entry.Security = security == null ? null : security.CloneSecurityConnection();
            entry.Shortcut = shortcut == null ? null : shortcut.Clone();
            entry.SkyDrive = skyDrive == null ? null : skyDrive.Clone();
            entry.SNMPReport = snmpReport == null ? null : snmpReport.Clone();
            entry.Sync = sync == null ? null : sync.Clone();
            entry.Stats = stats == null ? null : stats.Clone();
            entry.TeamViewer = teamViewer == null ? null : teamViewer.Clone();
            entry.Template = template == null ? null : template.Clone();
            entry.Tools = tools == null ? null : tools.Clone();
            entry.VirtualBox = virtualBox == null ? null : virtualBox.Clone();
            entry.VirtualPC = virtualPC == null ? null : virtualPC.Clone();
            entry.VMRC = vmrc == null ? null : vmrc.Clone();
            entry.VMWare = vmware == null ? null : vmware.Clone();
            entry.VNC = vnc == null ? null : vnc.Clone();
            entry.VPN = vpn == null ? null : vpn.Clone();
            entry.VPNMac = vpnMac == null ? null : vpnMac.Clone();
            entry.Wayk = wayk == null ? null : wayk.Clone();
            entry.Web = web == null ? null : web.Clone();
            entry.WebDav = webDav == null ? null : webDav.Clone();
            entry.GoogleDrive = googleDrive == null ? null : googleDrive.Clone();
            entry.GoogleCloud = googleCloud == null ? null : googleCloud.Clone();
            entry.BoxNet = boxNet == null ? null : boxNet.Clone();
            entry.WindowsVirtualPC = windowsVirtualPC == null ? null : windowsVirtualPC.Clone();
            entry.XenServer = xenServer == null ? null : xenServer.Clone();
            entry.XWindow = xwindow == null ? null : xwindow.Clone();
            entry.TeamViewerConsole = teamViewerConsole == null ? null : teamViewerConsole.Clone();

            entry.GotoAssist = gotoassist == null ? null : gotoassist.Clone();
            entry.CloudBerryRemoteAssistant = cloudBerryRemoteAssistant == null ? null : cloudBerryRemoteAssistant.Clone();
            entry.SmartFolder = smartFolder == null ? null : smartFolder.Clone();
            entry.CyberArkPSM = cyberArkPSM == null ? null : cyberArkPSM.Clone();

            // From here to the end, entry's lowercase members are assigned directly. C# allows
            // this because Populate runs inside the same class as entry.
            entry.activeDirectoryConsole = activeDirectoryConsole == null ? null : activeDirectoryConsole.Clone();
            entry.aws = aws == null ? null : aws.Clone();
            entry.windowsAdminCenter = windowsAdminCenter == null ? null : windowsAdminCenter.Clone();
            entry.spiceworks = spiceworks == null ? null : (SpiceworksConnection)spiceworks.Clone();
            entry.splunk = splunk == null ? null : (SplunkConnection)splunk.Clone();
            entry.deskRoll = deskRoll == null ? null : (DeskRollConnection)deskRoll.Clone();
            entry.terminalConsole = terminalConsole == null ? null : terminalConsole.Clone();
            entry.controlUp = controlUp == null ? null : (ControlUpConnection)controlUp.Clone();
            entry.rdcommander = rdcommander == null ? null : rdcommander.Clone();
        }

        /// <summary>
        /// Creates a new default instance for each sub-object member, but only when
        /// ConnectionConstructorType is Upfront. In any other mode it returns without touching any
        /// member, so each member keeps its current value. That value is null unless some other
        /// code set it. Running it again in Upfront mode discards all existing sub-objects and
        /// replaces them with fresh ones.
        /// </summary>
        private void InitForUpfrontConstructor()
        {
            // The property and the enum share the name ConnectionConstructorType. The right-hand
            // side refers to the enum member Upfront, not to this instance's property.
            if (ConnectionConstructorType != ConnectionConstructorType.Upfront)
                return;

            // Each member gets its own new object, so no two members share an instance after this
            // method runs. Populate later clones these objects instead of treating them as null.
            activeDirectoryConsole = new ActiveDirectoryConsoleConnection();
            addOn = new AddOnConnection();
            agent = new AgentConnection();
            aws = new AwsConnection();
            azure = new AzureConsoleConnection();
            azureStorage = new AzureStorageConnection();
            citrix = new CitrixConnection();
            groupDetails = new GroupConnection();
            credentials = new CredentialsConnection();
            cmd = new CmdConnection();
            customer = new CustomerConnection();
            dataEntry = new DataEntryConnection();
            dataReport = new DataReportConnection();
            document = new DocumentConnection();
            inventoryReport = new InventoryReportConnection();
            idrac = new IDracConnection();
            ilo = new ILOConnection();
            windowsAdminCenter = new WindowsAdminCenterConnection();
            iterm = new ITermConnection();
            snmpReport = new SNMPReportConnection();
            hostDetails = new HostConnection();
            intel = new IntelConnection();
            spiceworks = new SpiceworksConnection();
            beyondTrustPasswordSafeConsole = new BeyondTrustPasswordSafeConsoleConnection();
            splunk = new SplunkConnection();
            teamViewerConsole = new TeamViewerConsoleConnection();
            deskRoll = new DeskRollConnection();
            tools = new ToolConnection();
            runAsConnection = new RunAsConnection();
            dameware = new DamewareConnection();
            dropBox = new DropBoxConnection();
            skyDrive = new SkyDriveConnection();
            s3 = new S3Connection();
            // A few members use types whose names do not follow the usual Connection suffix. These
            // are events here, and jumpCommand and metaInformation below, and they are constructed
            // in the same way.
            events = new ConnectionEvents();
            ftp = new FtpConnection();
            hprgs = new HpRGSConnection();
            jumpCommand = new JumpCommand();
            jump = new JumpConnection();
            jumpDesktop = new JumpDesktopConnection();
            hyperV = new HyperVConnection();
            logMeIn = new LogMeInConnection();
            metaInformation = new ConnectionMetaInformation();
            pcanywhere = new PCAnywhereConnection();
            playList = new PlayListConnection();
            powerShell = new PowerShellConnection();
            proxyServer = new ProxyServerConnection();
            putty = new PuttyConnection();
            remoteCommand = new RemoteCommandConnection();
            recording = new RecordingConnection();
            terminal = new TerminalConnection();
            terminalMac = new TerminalConnectionMac();
            proxyTunnel = new ProxyTunnelConnection();
            // This assigns the proxyTunnelMac member directly. Populate, by contrast, reads the
            // same data through the ProxyTunnelMac property.
            proxyTunnelMac = new ProxyTunnelConnectionMac();
            chromeRemoteDesktop = new ChromeRemoteDesktopConnection();
            radmin = new RadminConnection();
            rdp = new RDPConnection();
            remoteAssistance = new RemoteAssistanceConnection();
            root = new RootConnection();
            scp = new ScpConnection();
            screenConnect = new ScreenConnectConnection();
            script = new ScriptConnection();
            security = new SecurityConnection();
            shortcut = new ShortcutConnection();
            sync = new SyncConnection();
            stats = new StatsConnection();
            teamViewer = new TeamViewerConnection();
            template = new TemplateConnection();
            terminalConsole = new TerminalServerConnection();
            virtualBox = new VirtualBoxConnection();
            virtualPC = new VirtualPCConnection();
            wayk = new WaykConnection();
            web = new WebConnection();
            webDav = new WebDavConnection();
            googleDrive = new GoogleDriveConnection();
            googleCloud = new GoogleCloudConnection();
            boxNet = new BoxNetConnection();
            windowsVirtualPC = new WindowsVirtualPCConnection();
            vmrc = new VMRCConnection();
            vmware = new VMWareConnection();
            vnc = new VNCConnection();
            vpn = new VPNConnection();
            vpnMac = new VPNConnectionMac();
            xenServer = new XenServerConnection();
            xwindow = new XWindowConnection();
            controlUp = new ControlUpConnection();
            rdcommander = new RDCommanderConnection();
            gotoassist = new GoToAssistConnection();
            cloudBerryRemoteAssistant = new CloudBerryRemoteAssistantConnection();
            smartFolder = new SmartFolderConnection();
            cyberArkPSM = new CyberArkPSMConnection();
        }


        /// <summary>
        /// Builds a path by placing one forward slash between the two arguments, with no trimming
        /// or normalization. For example, "root" and "child" give "root/child", while "root/" and
        /// "child" give "root//child". Because C# string concatenation treats null as empty, a null
        /// path1 with "child" gives "/child". Two nulls give "/".
        /// </summary>
        private static string GetCommonPath(string path1, string path2)
        {
            return path1 + "/" + path2;
        }
    }
}
