/*
 * Describes one backup save: data source, machine and user names, entry and item counts, a
 * manual-backup flag and a Star flag, all set by the caller.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOSaveBackupInfo
    {
        public RDMOSaveBackupInfo()
        {

        }

        public string DataSourceName { get; set; }

        public int EntryCount { get; set; }

        public int ItemCount { get; set; }

        public string MachineName { get; set; }

        public bool ManualBackup { get; set; }

        public bool Star { get; set; }

        public string UserName { get; set; }
    }

}
