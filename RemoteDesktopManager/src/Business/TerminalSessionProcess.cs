/*
 * Describes one process in a terminal session: its ID, name, session ID, user and user type, as a
 * plain XML-serializable record held in TerminalSession.Processes. The constructor sets every
 * property to its DefaultValue, so values left unset are omitted when the record is written as
 * XML.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class TerminalSessionProcess
    {
        public TerminalSessionProcess()
        {
            ProcessID = 0;
            ProcessName = string.Empty;
            SessionID = 0;
            User = string.Empty;
            UserType = string.Empty;
        }

        [System.ComponentModel.DefaultValue(0)]
        public int ProcessID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ProcessName { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int SessionID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string User { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserType { get; set; }
    }
}
