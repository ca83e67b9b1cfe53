using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a backup destination is given with the protected data of a new backup.
    /// </summary>
    [Serializable]
    public class SaveBackupInfo
    {
        public int EntryCount { get; set; }

        public int ItemCount { get; set; }

        public string MachineName { get; set; }

        public bool ManualBackup { get; set; }

        public bool Star { get; set; }

        // Keeps unknown XML elements so a round trip does not lose them.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        public string UserName { get; set; }

        public DateTime UtcDate { get; set; }
    }
}
