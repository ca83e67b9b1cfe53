using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One stored backup with its counts, origin and UTC time.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOBackupHistory
    {
        public RDMOBackupHistory()
        {

        }

        public int EntryCount { get; set; }

        public int ID { get; set; }

        public int ItemCount { get; set; }

        public string MachineName { get; set; }

        public bool ManualBackup { get; set; }

        public string Note { get; set; }

        public bool Star { get; set; }

        public string UserName { get; set; }

        public DateTime UtcDate { get; set; }
    }
}
