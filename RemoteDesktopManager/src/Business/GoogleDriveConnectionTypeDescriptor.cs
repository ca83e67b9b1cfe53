/*
 * Describes the Google Drive connection type as an embedded-only tool that supports credentials
 * and session recording. It maps the generic host user name onto the connection's GoogleDrive
 * settings and keeps that name consistent with the Anonymous flag.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoogleDriveConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public GoogleDriveConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_GoogleDrive, ConnectionType.GoogleDrive, SvgNames.GoogleDrive)
        {
            SupportExternal = false;

            ConnectionCategory = ConnectionCategory.MiscTools;

            SupportLogCloseEmbedded = ConnectionLogCloseMode.OnManualExit;
            SupportEmbedded = true;
            SupportCredentials = true;
            SupportSessionRecording = true;
        }

        public override string GetHostUserName(Connection connection)
        {
            // An anonymous entry reports no user name even when one is still stored.
            if (connection == null || connection.GoogleDrive.Anonymous)
            {
                return null;
            }

            return connection.GoogleDrive.UserName;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.GoogleDrive.UserName = userName;

            // A non-empty name clears Anonymous so that GetHostUserName returns it afterwards. A
            // null or empty name leaves the flag as it was.
            if (!string.IsNullOrEmpty(userName))
            {
                connection.GoogleDrive.Anonymous = false;
            }
        }
    }
}
