using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class VMRCConnection
    {
        [DefaultValue("")]
        public string Hostname { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VMid { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VMPathAndFile { get; set; } = string.Empty;

        public VMWareConsoleType VMWareConsole { get; set; }

        [DefaultValue("")]
        public string VMName { get; set; } = string.Empty;

        public bool UseVMPlayer { get; set; }

        public bool PromptForVMName { get; set; }

        public bool Fullsreen { get; set; }

        public bool AuthPassthrough { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool ForceUSLayout { get; set; }
        /// <summary>True when the host names a port ("host:port").</summary>
        [XmlIgnore]
        public bool HasPort => BusinessHelper.ExtractPort(Host ?? string.Empty, -1) > 0;
        [XmlIgnore]
        public string HostWithoutPort => HasPort ? BusinessHelper.TrimPort(Host) : Host;
    }
}
