using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionDaldevelSendMessageSentInfo : LogConnectionDaldevelSendBase
    {
        /// <summary>
        /// With recipients, the message names them after the event: "&lt;event&gt; (a, b)".
        /// </summary>
        public LogConnectionDaldevelSendMessageSentInfo(Connection connection, string dataSourceId, string repositoryId, string[] recipients = null) : base(connection, dataSourceId, repositoryId, recipients)
        {
            Message = recipients is { Length: > 0 }
                ? Properties.BusinessResources.ConnectionLogMessage_DaldevelSendMessageSent + " (" + string.Join(", ", recipients) + ")"
                : Properties.BusinessResources.ConnectionLogMessage_DaldevelSendMessageSent;
        }
    }
}
