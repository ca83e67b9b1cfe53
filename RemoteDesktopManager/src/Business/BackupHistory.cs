using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One stored backup as a backup destination lists it: its counts, origin, UTC time, note and star.
    /// Each destination keeps its own kind (RDMOBackupHistory online, FileBackupHistory on disk).
    /// </summary>
    [Serializable]
    public abstract class BackupHistory
    {
        public int EntryCount { get; set; }

        /// <summary>What identifies the backup within its destination (shown zero-padded).</summary>
        [XmlIgnore]
        public abstract string IDString { get; }

        public int ItemCount { get; set; }

        public string MachineName { get; set; }

        public bool ManualBackup { get; set; }

        public string Note { get; set; }

        public bool Star { get; set; }

        // Keeps unknown XML elements so a round trip does not lose them.
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        public string UserName { get; set; }

        public DateTime UtcDate { get; set; }
    }
}
