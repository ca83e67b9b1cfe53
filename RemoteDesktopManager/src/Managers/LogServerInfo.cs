/*
 * Plain holder for a server log message: title, text, category, type and an optional context id,
 * all set by the constructor yet left publicly settable.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogServerInfo
    {
        /// <summary>
        /// Nullable, so a message can carry no context.
        /// </summary>
        public Guid? ContextID { get; set; }

        public string Message { get; set; }

        public LogMessageCategory MessageCategory { get; set; }

        public LogMessageType MessageType { get; set; }

        public string Title { get; set; }

        public LogServerInfo(string title, string message, LogMessageCategory logMessageCategory, LogMessageType logMessageType, Guid? contextID)
        {
            Title = title;
            Message = message;
            MessageCategory = logMessageCategory;
            MessageType = logMessageType;
            ContextID = contextID;
        }
    }
}
