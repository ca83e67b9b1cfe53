using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A backup kept as an XML file by FileExportBackupDescriptor: the history fields and the protected
    /// data. The file's path identifies it.
    /// </summary>
    [Serializable]
    public class FileBackupHistory : BackupHistory
    {
        public FileBackupHistory()
        {
        }

        public FileBackupHistory(SaveBackupInfo info, string path, byte[] protectedData)
        {
            EntryCount = info.EntryCount;
            ItemCount = info.ItemCount;
            MachineName = info.MachineName;
            ManualBackup = info.ManualBackup;
            Star = info.Star;
            UnknownProperties = info.UnknownProperties;
            UserName = info.UserName;
            UtcDate = info.UtcDate;
            Path = path;
            ProtectedData = protectedData;
        }

        [XmlIgnore]
        public override string IDString => Path;

        /// <summary>The file it is kept in (not stored: set when read).</summary>
        [XmlIgnore]
        public string Path { get; set; }

        public byte[] ProtectedData { get; set; }
    }
}
