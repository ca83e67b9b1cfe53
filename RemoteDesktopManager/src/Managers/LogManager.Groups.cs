using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The administration audit of security groups, as LogManager writes it for roles, and of licences in the current
    /// data source.
    /// </summary>
    internal static class LogManagerGroups
    {
        extension(LogManager)
        {
            internal static void LogGroupAdded(GroupInfoEntity groupInfo) => LogGroup(groupInfo, ConnectionLogMessage.SecurityGroupAdded);

            internal static void LogGroupDeleted(GroupInfoEntity groupInfo) => LogGroup(groupInfo, ConnectionLogMessage.SecurityGroupDeleted);

            internal static void LogGroupEdited(GroupInfoEntity groupInfo) => LogGroup(groupInfo, ConnectionLogMessage.SecurityGroupEdited);

            internal static void LogLicenseAdded(DataSourceLicense license) => LogManager.LogLicenseAdded(ConnectionManager.DataSource, license);

            internal static void LogLicenseDeleted(DataSourceLicense license) => LogManager.LogLicenseDeleted(ConnectionManager.DataSource, license);

            internal static void LogLicenseEdited(DataSourceLicense license) => LogManager.LogLicenseEdited(ConnectionManager.DataSource, license);
        }

        private static void LogGroup(GroupInfoEntity groupInfo, ConnectionLogMessage message)
        {
            if (groupInfo == null)
                return;

            var info = new LogAdministrationAuditInfo(ConnectionManager.DataSourceID, message, groupInfo.Name);
            ConnectionManager.DataSource.Log.LogAdministrationAudit(info);
        }
    }
}
