/*
 * Stores how a session is recorded: a destination string, a file name mode and a recording mode,
 * each marked with its serialization default. The constructor sets only Destination, so the two
 * enum properties start at their zero values; ShallowCopy clones through MemberwiseClone.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class RecordingConnection : BaseConnection
    {
        public RecordingConnection()
        {
            Destination = String.Empty;   
        }

        [DefaultValue("")]
        public string Destination { get; set; }

        [DefaultValue(SessionRecordingFileNameMode.Default)]
        public SessionRecordingFileNameMode FileNameMode { get; set; }

        [DefaultValue(SessionRecordingMode.Default)]
        public SessionRecordingMode Mode { get; set; }

        public RecordingConnection ShallowCopy()
        {
            RecordingConnection connection = (RecordingConnection)this.MemberwiseClone();
            return connection;
        }
    }
}
