using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogConnectionEditedUserSpecificSettingsInfo : LogConnectionInfo
    {
        public LogConnectionEditedUserSpecificSettingsInfo(Connection connection, string dataSourceId, string repositoryId) : base(connection, dataSourceId, repositoryId)
        {
            Message = Properties.BusinessResources.ConnectionLogMessage_EditedUserSpecificSettings;
        }
    }
}
