using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Logical disk record of an inventory scan; the type code and sizes are unsigned, as the scan reports them.
    /// </summary>
    [Serializable()]
    public class RemoteLogicalDisk
    {
        public bool Compressed { get; set; }

        public string Description { get; set; }

        public uint DriveType { get; set; }

        public string DriveTypeMac { get; set; }

        public string FileSystem { get; set; }

        public ulong FreeSpace { get; set; }

        public bool IsBootVolume { get; set; }

        public int MaximumComponentLength { get; set; }

        public string Name { get; set; }

        public ulong Size { get; set; }

        public bool SupportsDiskQuotas { get; set; }

        public bool SupportsFileBasedCompression { get; set; }

        public bool VolumeDirty { get; set; }

        public string VolumeSerialNumber { get; set; }
    }
}
