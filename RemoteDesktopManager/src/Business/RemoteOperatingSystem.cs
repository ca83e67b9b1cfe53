using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The operating system of the remote computer, as the inventory reads it (the RemoteOperatingSystem-Get command, the
    /// macOS system profile): its name, version and maker, the computer's name, and the memory figures in kilobytes.
    /// Strings default to empty, so missing data serializes as nothing rather than as null.
    /// </summary>
    [Serializable]
    public class RemoteOperatingSystem
    {
        public RemoteOperatingSystem()
        {
            this.CSName = string.Empty;
            this.Manufacturer = string.Empty;
            this.Name = string.Empty;
            this.Version = string.Empty;
        }

        [DefaultValue("")]
        public string CSName { get; set; }

        public ulong FreePhysicalMemory { get; set; }

        public ulong FreeVirtualMemory { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public ulong SizeStoredInPagingFiles { get; set; }

        public ulong TotalVirtualMemorySize { get; set; }

        public ulong TotalVisibleMemorySize { get; set; }

        [DefaultValue("")]
        public string Version { get; set; }
    }
}
