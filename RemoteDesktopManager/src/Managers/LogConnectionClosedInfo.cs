/*
 * Records the close of a connection session and converts it to two forms: an update entity for the
 * log store, and a LogInformation message of the Close kind. FromJumpMessageLogInformation
 * rebuilds an instance from such a message and looks the connection up among the tracked open
 * connections. The result ID, close prompt, active time and end times make the round trip through
 * the message.
 */
using System;
using System.Xml.Serialization;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Business.JumpMessage;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionClosedInfo : LogConnectionInfo
    {
        public LogConnectionClosedInfo(string resultId, string dataSourceId, string repositoryId, Connection connection, string comment, bool hasSessionRecording, int? activeTime, int? processExitCode) : base(connection, dataSourceId, repositoryId)
        {
            this.ResultID = resultId;
            this.ClosePrompt = comment;
            this.ActiveTime = activeTime;

            // End times default to the moment of construction. FromJumpMessageLogInformation
            // overwrites them with the sender's values when the message has them.
            this.EndDateTime = DateTime.Now;
            this.EndDateTimeUtc = DateTime.UtcNow;
            this.HasSessionRecording = hasSessionRecording;
            this.ProcessExitCode = processExitCode;
        }

        public int? ActiveTime { get; set; }

        /// <summary>
        /// The constructor never sets this, so it keeps the enum's default (underlying value 0)
        /// unless a caller assigns it. ToEntity sends it as an int.
        /// </summary>
        public LogConnectionClosedMode CloseMode { get; set; }

        public string ClosePrompt { get; private set; }

        public bool HasSessionRecording { get; set; }

        public int? ProcessExitCode { get; set; }

        public string ResultID { get; private set; }

        public static LogConnectionClosedInfo FromJumpMessageLogInformation(LogInformation logInformation)
        {
            if (logInformation == null)
            {
                return null;
            }

            // Find can return null, or the watcher can have no result. The null-conditional chain
            // then yields a null connection, and the info is still built.
            var connection = OpenedConnectionManager.Find(logInformation.ConnectionID)?.ConnectionResult?.Connection;

            // The message carries no recording flag or exit code, so a rebuilt instance always
            // gets false and null for them.
            var info = new LogConnectionClosedInfo(logInformation.ResultID, logInformation.DataSourceID, logInformation.RepositoryID, connection, logInformation.ClosePrompt, false, logInformation.ActiveTime, null);
            if (logInformation.EndDateTime != null)
            {
                info.EndDateTime = logInformation.EndDateTime.Value;
            }
            if (logInformation.EndDateTimeUtc != null)
            {
                info.EndDateTimeUtc = logInformation.EndDateTimeUtc.Value;
            }

            return info;
        }

        public UpdateLogEntryEntity ToEntity()
        {
            // This falls back to the current local time when EndDateTime has been set to null
            // after construction.
            var d = DateTime.Now;

            if (this.EndDateTime != null)
            {
                d = this.EndDateTime.Value;
            }

            return new UpdateLogEntryEntity()
            {
                ResultID = this.ResultID,
                UserName = this.Connection?.HostUserName,
                DateTime = d,
                ActiveTime = this.ActiveTime,
                CloseMode = (int)this.CloseMode,
                ClosePrompt = this.ClosePrompt,
                HasSessionRecording = this.HasSessionRecording,
                TicketNumber = this.TicketNumber,
                ProcessExitCode = this.ProcessExitCode
            };
        }

        public LogInformation ToJumpMessageLogInformation()
        {
            var connection = this.Connection;
            // Without a connection, both the connection ID and the parent ID become Guid.Empty
            // rather than null.
            var parentConnectionId = connection?.JumpCommand.ParentConnection?.ID ?? Guid.Empty;

            var info = new LogInformation
            {
                ConnectionID = connection?.ID ?? Guid.Empty,
                DataSourceID = connection?.JumpCommand.DataSourceID,
                RepositoryID = connection?.RepositoryID,
                ParentConnectionID = parentConnectionId,
                ResultID = this.ResultID,
                ClosePrompt = this.ClosePrompt,
                ActiveTime = this.ActiveTime,
                EndDateTime = this.EndDateTime,
                EndDateTimeUtc = this.EndDateTimeUtc,
                JumpLogType = JumpLogType.Close
            };

            return info;
        }
    }
}
