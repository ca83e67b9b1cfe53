using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionAttachmentUpdatedInfo : LogConnectionEditedInfo
    {
        public LogConnectionAttachmentUpdatedInfo(Connection connection, string dataSourceId, string repositoryId, string message) : base(connection, dataSourceId, repositoryId)
        {
            Message = message;
        }
    }
}
