/*
 * Describes the Chrome Remote Desktop connection type: the base constructor gets its display name,
 * type value and icon name, and the body flags it as embedded-only, without connection overrides,
 * and deprecated. Its two credential getters read the username and password stored on the
 * connection's ChromeRemoteDesktop settings.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ChromeRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ChromeRemoteDesktopConnectionTypeDescriptor() :
            base(BusinessResources.ConnectionType_ChromeRemoteDesktop, ConnectionType.ChromeRemoteDesktop, SvgNames.ChromeRemoteDesktop)
        {

            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportConnectionOverrides = false;
            this.IsDeprecated = true;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Full)
        {
            // A null connection and an empty or null stored password both give null, so callers
            // see one "no password" value instead of "".
            if(connection ==null || string.IsNullOrEmpty(connection.ChromeRemoteDesktop.Password))
            {
                return null;
            }

            return connection.ChromeRemoteDesktop.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            // The username follows the same rule as the password: empty or missing gives null,
            // never "".
            if (connection == null || string.IsNullOrEmpty(connection.ChromeRemoteDesktop.Username))
            {
                return null;
            }

            return connection.ChromeRemoteDesktop.Username;
        }

    }
}
