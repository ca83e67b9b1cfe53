using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The older form of a file backup: the save info with the protected data, as an XML file.
    /// FileExportBackupDescriptor turns it into a FileBackupHistory when it reads one.
    /// </summary>
    [Serializable]
    public class FileSaveBackupInfo : SaveBackupInfo
    {
        /// <summary>The file it was read from (not stored).</summary>
        [XmlIgnore]
        public string Path { get; set; }

        public byte[] ProtectedData { get; set; }
    }
}
