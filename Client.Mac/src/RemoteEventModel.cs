using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// An event of the remote computer's event logs as a row of the events list.
    /// </summary>
    public class RemoteEventModel : NSObject
    {
        public RemoteEventModel(RemoteEvent remoteEvent)
        {
            RemoteEvent = remoteEvent;
        }

        public RemoteEvent RemoteEvent { get; }

        [Export("Type")]
        public string Type => RemoteEvent.Type;

        [Export("TimeGenerated")]
        public DateTime TimeGenerated => RemoteEvent.TimeGenerated;

        [Export("SourceName")]
        public string SourceName => RemoteEvent.SourceName;

        [Export("CategoryString")]
        public string CategoryString => RemoteEvent.CategoryString;

        [Export("EventCode")]
        public ushort EventCode => RemoteEvent.EventCode;

        [Export("User")]
        public string User => RemoteEvent.User;

        [Export("ComputerName")]
        public string ComputerName => RemoteEvent.ComputerName;

        [Export("Message")]
        public string Message => RemoteEvent.Message;

        [Export("Logfile")]
        public string Logfile => RemoteEvent.Logfile;
    }
}
