/*
 * Describes the TeamViewer console connection type in the Web category, which offers embedded
 * mode, overrides and credentials. Its user name and password live on
 * connection.TeamViewerConsole. Each accessor casts that value to WebConnection, so a value of
 * another type makes these calls throw InvalidCastException.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TeamViewerConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public TeamViewerConsoleConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_TeamViewerConsole, ConnectionType.TeamViewerConsole, SvgNames.TeamViewerConsole)
        {
            ConnectionCategory = ConnectionCategory.Web;
            SupportEmbedded = true;
            this.SupportExternal = false;
            this.SupportConnectionOverrides = true;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
        }

        /// <summary>
        /// The resolving mode is ignored, and the stored password is returned unchanged.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Never)
        {
            return ((WebConnection)connection.TeamViewerConsole).Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return ((WebConnection)connection.TeamViewerConsole).UserName;
        }

        /// <summary>
        /// Always reports success, since the value is simply assigned.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            ((WebConnection)connection.TeamViewerConsole).Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            ((WebConnection)connection.TeamViewerConsole).UserName = userName;
        }
    }
}
