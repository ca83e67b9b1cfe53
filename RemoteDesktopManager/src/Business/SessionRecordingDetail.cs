/*
 * Extends the recording info with a folder, flags, a storage type and an ID. Each new object gets
 * its own Guid.NewGuid value, and RecordingType is set to WebM again after the base constructor
 * has run.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class SessionRecordingDetail : SessionRecordingInfo
    {
        public SessionRecordingDetail()
        {
            ID = Guid.NewGuid();
            RecordingType = SessionRecordingType.WebM;
            Folder = string.Empty;
        }

        [DefaultValue(0)]
        public int Flags { get; set; }

        [DefaultValue("")]
        public string Folder { get; set; }

        public SessionRecordingStorageType StorageType { get; set; }

        public Guid ID { get;set; }
    }
}
