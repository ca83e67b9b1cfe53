/*
 * Records the opening of a connection session and converts it either to a ConnectionLogEntity for
 * the log store or to a LogInformation message of the Open kind. FromJumpMessageLogInformation
 * performs the reverse conversion. The constructor formats the message against the connection and
 * marks the entry as an open-connection log. ResultID is a nullable Guid here but a string in the
 * message. Gateway IDs and the credential connection ID are not carried by the message, so a
 * rebuilt instance has null gateway IDs and an empty credential ID.
 */
using System;
using System.Xml.Serialization;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Business.JumpMessage;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionOpenedInfo : LogConnectionInfo
    {
        public LogConnectionOpenedInfo(Connection connection, string dataSourceId, string repositoryId, string message, string connectionUserName, Guid? resultId, string credentialConnectionID = "") : base(connection, dataSourceId, repositoryId)
        {
            // This defaults to an empty string. ToConnectionLogEntity turns it into a Guid with
            // ToGuid.
            this.CredentialConnectionID = credentialConnectionID;
            this.ResultID = resultId;
            this.ConnectionUserName = connectionUserName;
            this.Message = LogAuditInfo.FormatMessage(message, connection);
            this.ConnectionLogMessage = ConnectionLogMessage.OpenConnection;
        }

        public ConnectionLogMessage ConnectionLogMessage { get; set; }

        public string CredentialConnectionID { get; set; }

        public Guid? DaldevelGatewayFarmId { get; set; }

        public Guid? DaldevelGatewayId { get; set; }

        public Guid? DaldevelGatewaySessionId { get; set; }

        public bool IsEmbedded { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public Guid? RecordingDaldevelGatewayId { get; set; }

        public Guid? RecordingDaldevelGatewaySessionId { get; set; }

        public Guid? ResultID { get; private set; }

        /// <summary>
        /// XmlIgnore keeps this flag out of XML serialization, so it does not survive being
        /// serialized and read back.
        /// </summary>
        [XmlIgnore]
        public bool SkipMarkAsRunning { get; set; }

        public bool SupportClose { get; set; }

        public static LogConnectionOpenedInfo FromJumpMessageLogInformation(LogInformation logInformation)
        {
            if (logInformation == null)
            {
                return null;
            }

            var watcher = OpenedConnectionManager.Find(logInformation.ConnectionID);
            // A missing watcher or result leaves the connection null. The user name passed to the
            // constructor then stays an empty string.
            var connection = watcher?.ConnectionResult != null ? watcher.ConnectionResult.Connection : null;

            var c = string.Empty;

            if (connection != null)
            {
                c = connection.HostUserName;
            }

            var o = new LogConnectionOpenedInfo(connection, logInformation.DataSourceID, logInformation.RepositoryID, logInformation.Message,
                c, string.IsNullOrEmpty(logInformation.ResultID) ? null : (Guid?)new Guid(logInformation.ResultID))
            {
                Comment = logInformation.Comment,
                EndDateTime = logInformation.EndDateTime,
                EndDateTimeUtc = logInformation.EndDateTimeUtc,
                IsEmbedded = logInformation.IsEmbedded,
                OpenConnectionMode = logInformation.OpenConnectionMode,
                Prompt = logInformation.Prompt,
                SupportClose = logInformation.SupportClose
            };

            // Start times are copied only when the message has them. Otherwise they keep whatever
            // the base constructor set.
            if (logInformation.StartDateTime != null)
            {
                o.StartDateTime = logInformation.StartDateTime.Value;
            }
            if (logInformation.StartDateTimeUtc != null)
            {
                o.StartDateTimeUtc = logInformation.StartDateTimeUtc.Value;
            }
            return o;
        }

        public ConnectionLogEntity ToConnectionLogEntity()
        {
            var connectionLog = new ConnectionLogEntity
            {
                ID = ResultID ?? Guid.NewGuid(),
                ConnectionID = Connection.ID,
                RepositoryID = RepositoryID.ToGuid(),

                ConnectionName = Connection.Name,
                ConnectionUsername = ConnectionUserName,
                ConnectionTypeName = Connection.ConnectionTypeName,
                Comment = string.IsNullOrEmpty(Comment) ? string.Empty : Comment,
                StartDateTime = StartDateTime,
                StartDateTimeUTC = StartDateTimeUtc,
                IsEmbedded = IsEmbedded,
                Message = Message,
                OpenMode = (int)this.OpenConnectionMode,
                Prompt = string.IsNullOrEmpty(Prompt) ? string.Empty : Prompt,
                SupportClose = SupportClose,
                CredentialConnectionID = CredentialConnectionID.ToGuid(),
                TicketNumber = string.IsNullOrEmpty(TicketNumber) ? string.Empty : TicketNumber,
                DaldevelGatewayId = DaldevelGatewayId,
                DaldevelGatewaySessionId = DaldevelGatewaySessionId,
                DaldevelGatewayFarmId = DaldevelGatewayFarmId
            };

            return connectionLog;
        }

        public LogInformation ToJumpMessageLogInformation()
        {
            var connection = Connection;

            // When there is no connection or no parent, the parent ID is sent as Guid.Empty. The
            // same applies to the connection ID on the next line.
            var parentConnectionId = connection?.JumpCommand.ParentConnection != null ? connection.JumpCommand.ParentConnection.ID : Guid.Empty;
            var connectionID = connection != null ? connection.ID : Guid.Empty;

            var l = new LogInformation()
            {
                ConnectionID = connectionID,
                ParentConnectionID = parentConnectionId,
                DataSourceID = connection != null ? connection.JumpCommand.DataSourceID : null,
                RepositoryID = connection != null ? connection.RepositoryID : null,
                Comment = this.Comment,
                EndDateTime = this.EndDateTime,
                StartDateTime = this.StartDateTime,
                StartDateTimeUtc = this.StartDateTimeUtc,
                EndDateTimeUtc = this.EndDateTimeUtc,
                IsEmbedded = this.IsEmbedded,
                Message = this.Message,
                OpenConnectionMode = this.OpenConnectionMode,
                Prompt = this.Prompt,
                ResultID = (this.ResultID == null || this.ResultID == Guid.Empty) ? null : this.ResultID.ToString(),
                SupportClose = this.SupportClose,
                JumpLogType = JumpLogType.Open
            };

            return l;
        }
    }
}
