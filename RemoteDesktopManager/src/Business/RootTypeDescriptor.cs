/*
 * Describes the root connection type, which cannot be opened, embedded, launched externally, shown
 * full screen or pinged, and has no category. It still carries a domain, user name and password in
 * the connection's Root settings, reachable through the generic accessors.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RootTypeDescriptor : ConnectionTypeDescriptor
    {
        public RootTypeDescriptor()
            : base(BusinessResources.ConnectionType_Root, ConnectionType.Root, SvgNames.Root)
        {
            this.SupportOpen = false;
            this.SupportExternal = false;
            this.SupportEmbedded = false;
            this.SupportFullscreen = false;
            this.SupportPing = false;
            this.ConnectionCategory = ConnectionCategory.None;
        }

        /// <summary>
        /// Each getter here returns an empty string for a null connection, and each setter returns
        /// without effect. Callers therefore need no null check.
        /// </summary>
        public override string GetHostDomain(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            return connection.Root.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Preview)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            return connection.Root.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }
            return connection.Root.UserName;
        }

        /// <summary>
        /// The root always has an empty parameter, whatever the connection holds.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return string.Empty;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }
            connection.Root.Domain = domain;
        }

        /// <summary>
        /// Unlike the void setters, this one returns false for a null connection and true once the
        /// password is stored.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }
            connection.Root.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }
            connection.Root.UserName = userName;
        }
    }
}
