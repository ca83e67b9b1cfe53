using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Names used as keys in the dispatcher registry; the string values, not the field names, must
    /// match each command's Name.
    /// </summary>
    public static class RemoteCommands
    {
        /// <summary>
        /// The text after "HyperV-" names the operation; all Hyper-V command keys share this
        /// prefix.
        /// </summary>
        public static readonly string HyperVGetTargetComputers = "HyperV-GetTargetComputers";

        public static readonly string HyperVGetThumbnail = "HyperV-GetThumbnail";

        public static readonly string HyperVGetVMResourcesUsage = "HyperV-GetVMResourcesUsage";

        public static readonly string HyperVRequestStateChange = "HyperV-RequestStateChange";

        public static readonly string HyperVSnapshotApply = "HyperV-SnapshotApply";

        public static readonly string HyperVSnapshotCreate = "HyperV-SnapshotCreate";

        public static readonly string HyperVSnapshotDelete = "HyperV-SnapshotDelete";

        public static readonly string HyperVSnapshotGetNames = "HyperV-SnapshotGetNames";

        public static readonly string HyperVSnapshotRename = "HyperV-SnapshotRename";

        /// <summary>
        /// Key for running a process through PowerShell on the remote computer.
        /// </summary>
        public static readonly string PowerShellExecuteProcess = "PowerShell-ExecuteProcess";

        /// <summary>
        /// List of remote accounts
        /// </summary>
        public static readonly string RemoteAccountGetList = "RemoteAccount-GetList";

        /// <summary>
        /// Get remote antivirus products
        /// </summary>
        public static readonly string RemoteAntiVirusGet = "RemoteAntiVirus-Get";

        /// <summary>
        /// Create a remote bios instance, representing the current instance on remote computer 
        /// </summary>
        public static readonly string RemoteBiosGet = "RemoteBios-Get";

        /// <summary>
        /// Create a list of remote CDRom
        /// </summary>
        public static readonly string RemoteCDRomGetList = "RemoteCDRom-GetList";

        /// <summary>
        /// Create a remote computer system instance, representing the current computer system on remote computer 
        /// </summary>
        public static readonly string RemoteComputerSystemGet = "RemoteComputerSystem-Get";

        /// <summary>
        /// Create a remote device instance, representing the current device on remote computer 
        /// </summary>
        public static readonly string RemoteDeviceGetList = "RemoteDevice-GetList";

        /// <summary>
        /// Create a list of remote events within this remote server
        /// </summary>
        public static readonly string RemoteEventGetList = "RemoteEvent-GetList";

        /// <summary>
        /// Create a list of logical disks contained within the targeted remote computer 
        /// </summary>
        public static readonly string RemoteLogicalDiskGetList = "RemoteLogicalDisk-GetList";

        /// <summary>
        /// Create a list of remote memory instance, representing the all memory available on remote computer
        /// </summary>
        public static readonly string RemoteMemoryGetList = "RemoteMemory-GetList";

        /// <summary>
        /// Create a list of remote monitors
        /// </summary>
        public static readonly string RemoteMonitorGetList = "RemoteMonitor-GetList";

        /// <summary>
        /// Create a list of remote motherboard
        /// </summary>
        public static readonly string RemoteMotherboardGetList = "RemoteMotherboard-GetList";

        /// <summary>
        /// The field says "Adaptor" but the key says "Adapter"; lookups go by the key string.
        /// </summary>
        public static readonly string RemoteNetworkAdaptorGetList = "RemoteNetworkAdapter-GetList";

        /// <summary>
        /// Create a remote operating system instance, representing the current remote operating system on remote computer 
        /// </summary>
        public static readonly string RemoteOperatingSystemGet = "RemoteOperatingSystem-Get";

        /// <summary>
        /// List of remote printers
        /// </summary>
        public static readonly string RemotePrinterGetList = "RemotePrinter-GetList";

        /// <summary>
        /// List of remote processes contained within the targeted remote computer 
        /// </summary>
        public static readonly string RemoteProcessGetList = "RemoteProcess-GetList";

        /// <summary>
        /// Create a list of remote processor contained within the targeted remote computer 
        /// </summary>
        public static readonly string RemoteProcessorGetList = "RemoteProcessor-GetList";
	
        /// <summary>
        /// Terminate the specified process
        /// </summary>
        public static readonly string RemoteProcessTerminate = "RemoteProcess-Terminate";

        /// <summary>
        /// Create a list of remote softwares within any targeted remote computer
        /// </summary>
        public static readonly string RemoteProgramGetList = "RemoteProgram-GetList";

        /// <summary>
        /// Key for uninstalling a remote program.
        /// </summary>
        public static readonly string RemoteProgramUninstall = "RemoteProgram-Uninstall";

        /// <summary>
        /// List of remote quick fix engineering
        /// </summary>
        public static readonly string RemoteQuickFixEngineeringGetList = "RemoteQuickFixEngineering-GetList";

        /// <summary>
        /// Create a remote key in the registry
        /// </summary>
        public static readonly string RemoteRegistryKeyCreate = "RemoteRegistry-Key-Create";

        /// <summary>
        /// Delete a remote key in the registry
        /// </summary>
        public static readonly string RemoteRegistryKeyDelete = "RemoteRegistry-Key-Delete";

        /// <summary>
        /// Get sub keys within the parent registry key
        /// </summary>
        public static readonly string RemoteRegistryKeyGetList = "RemoteRegistry-Key-GetList";

        /// <summary>
        /// Delete a remote value within a registry key
        /// </summary>
        public static readonly string RemoteRegistryKeyValueDelete = "RemoteRegistry-KeyValue-Delete";

        /// <summary>
        /// Key for listing the values within a registry key.
        /// </summary>
        public static readonly string RemoteRegistryKeyValueGetList = "RemoteRegistry-KeyValue-GetList";

        /// <summary>
        /// Set a remote value within a registry key
        /// </summary>
        public static readonly string RemoteRegistryKeyValueSet = "RemoteRegistry-KeyValue-Set";

        /// <summary>
        /// List of remote services
        /// </summary>
        public static readonly string RemoteServiceGetList = "RemoteService-GetList";

        /// <summary>
        /// Start the specified remote service
        /// </summary>
        public static readonly string RemoteServiceStart = "RemoteService-Start";

        /// <summary>
        /// Stop the specified remote service
        /// </summary>
        public static readonly string RemoteServiceStop = "RemoteService-Stop";

        /// <summary>
        /// Create a remote share
        /// </summary>
        public static readonly string RemoteShareCreate = "RemoteShare-Create";

        /// <summary>
        /// Delete a remote share
        /// </summary>
        public static readonly string RemoteShareDelete = "RemoteShare-Delete";

        /// <summary>
        /// List of remote shares
        /// </summary>
        public static readonly string RemoteShareGetList = "RemoteShare-GetList";

        /// <summary>
        /// List of remote sounds
        /// </summary>
        public static readonly string RemoteSoundGetList = "RemoteSound-GetList";

        /// <summary>
        /// List of remote startup jobs in any targeted remote computer
        /// </summary>
        public static readonly string RemoteStartUpGetList = "RemoteStartUp-GetList";

        /// <summary>
        /// Create a remote task
        /// </summary>
        public static readonly string RemoteTaskCreate = "RemoteTask-Create";

        /// <summary>
        /// Delete a remote tasks
        /// </summary>
        public static readonly string RemoteTaskDelete = "RemoteTask-Delete";

        /// <summary>
        /// List of remote tasks
        /// </summary>
        public static readonly string RemoteTaskGetList = "RemoteTask-GetList";

        /// <summary>
        /// Update a remote tasks
        /// </summary>
        public static readonly string RemoteTaskUpdate = "RemoteTask-Update";

        /// <summary>
        /// Create a remote time zone instance, representing the current time zone on remote computer targeted
        /// </summary>
        public static readonly string RemoteTimeZoneGet = "RemoteTimeZone-Get";

        /// <summary>
        /// Key for getting the remote TPM information.
        /// </summary>
        public static readonly string RemoteTpmGet = "RemoteTpm-Get";

        /// <summary>
        /// List of remote video controllers
        /// </summary>
        public static readonly string RemoteVideoGetList = "RemoteVideo-GetList";

        /// <summary>
        /// Reboot the targeted remote terminal server
        /// </summary>
        public static readonly string TerminalServerReboot = "TerminalServer-Reboot";

        /// <summary>
        /// Shutdown the targeted remote terminal server
        /// </summary>
        public static readonly string TerminalServerShutdown = "TerminalServer-Shutdown";

        /// <summary>
        /// List of opened remote terminal sessions
        /// </summary>
        public static readonly string TerminalSessionGetList = "TerminalSession-GetList";

        /// <summary>
        /// Log off the specified remote terminal session
        /// </summary>
        public static readonly string TerminalSessionLogOff = "TerminalSession-LogOff";

        /// <summary>
        /// Send a message to the specified remote terminal session
        /// </summary>
        public static readonly string TerminalSessionSendMessage = "TerminalSession-SendMessage";

        /// <summary>
        /// Wake On LAN
        /// </summary>
        public static readonly string WakeOnLANSendMagicPacket = "WakeOnLAN-SendMagicPacket";
    }
}
