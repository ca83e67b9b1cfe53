using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class SessionRecordingInfo
    {
        /// <summary>
        /// Strings start empty to match their DefaultValue, so they are left out of the XML when
        /// unset.
        /// </summary>
        public SessionRecordingInfo()
        {
            RecordingType = SessionRecordingType.WebM;
            ConnectionID = string.Empty;
            RepositoryID = string.Empty;
            ConnectionLogID = string.Empty;
        }

        /// <summary>
        /// This overload does not set RecordingType, so it keeps the enum's zero value rather than
        /// WebM.
        /// </summary>
        public SessionRecordingInfo(string connectionID, string repositoryID, string connectionLogID)
        {
            ConnectionID = connectionID;
            RepositoryID = repositoryID;
            ConnectionLogID = connectionLogID;
        }

        [DefaultValue("")]
        public string ConnectionID { get; set; }

        [DefaultValue("")]
        public string ConnectionLogID { get; set; }

        [DefaultValue(0)]
        public int Duration { get; set; }

        [DefaultValue(0)]
        public long FileSize { get; set; }

        /// <summary>
        /// A byte array with no DefaultValue, so it is always serialized when it is non-null.
        /// </summary>
        public byte[] HashValue { get; set; }

        [DefaultValue(0)]
        public int ItemIndex { get; set; }

        /// <summary>
        /// XmlIgnore keeps these local file names out of the serialized form.
        /// </summary>
        [XmlIgnore]
        public string LocalDataFileName { get; set; }

        [XmlIgnore]
        public string LocalInfoFileName { get; set; }

        [DefaultValue(SessionRecordingType.WebM)]
        public SessionRecordingType RecordingType { get; set; }
        
        [DefaultValue("")]
        public string RepositoryID { get; set; }
        
        [DefaultValue(0)]
        public int StartTime { get; set; }
      
        /// <summary>
        /// A null source leaves this instance unchanged. HashValue is copied by reference, so both
        /// objects share the array.
        /// </summary>
        public void CopyFrom(SessionRecordingInfo info)
        {
            if (info == null)
                return;

            ConnectionID = info.ConnectionID;
            ConnectionLogID = info.ConnectionLogID;
            Duration = info.Duration;
            FileSize = info.FileSize;
            HashValue = info.HashValue;
            ItemIndex = info.ItemIndex;
            RecordingType = info.RecordingType;
            StartTime = info.StartTime;
        }
    }
}
