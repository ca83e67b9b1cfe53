using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionCommentInfo : LogConnectionInfo
    {
        public LogConnectionCommentInfo(Connection connection, string dataSourceId, string repositoryId, string comment) : base(connection, dataSourceId, repositoryId)
        {
            Message = comment;
            Comment = comment;
        }
    }
}
