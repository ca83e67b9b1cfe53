using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class RecordingConnection
    {
        public SessionRecordingDirectoryMode DirectoryMode { get; set; }

        public SessionRecordingTarget SessionRecordingTarget { get; set; }

        public SessionRecordingFileUploadingMode FileUploadingMode { get; set; }

        [DefaultValue("")]
        public string CustomFileName { get; set; } = string.Empty;

        public bool CustomPromptForName { get; set; }
    }
}
