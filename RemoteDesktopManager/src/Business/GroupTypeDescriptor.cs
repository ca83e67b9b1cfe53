/*
 * Describes group entries: folders in the document category that cannot be opened and that use a
 * black-and-white image palette. Host, domain, user name and password accessors pass straight
 * through to GroupConnectionTypeManager. The connection string and private key accessors act on
 * the group's own GroupDetails and Credentials, and only when the connection's type is Group.
 * Merge joins two group paths into one.
 */
using static Daldevel.RemoteDesktopManager.Business.Repository;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupTypeDescriptor : ConnectionTypeDescriptor
    {
        public GroupTypeDescriptor() : base(BusinessResources.ConnectionType_Group, ConnectionType.Group, SvgNames.Group)
        {
            this.SupportOpen = false;
            this.SupportExternal = false;
            this.SupportEmbedded = false;
            this.SupportFullscreen = false;
            this.SupportPing = false;

            // PAM credentials are the only credential feature this constructor turns on.
            this.SupportPAMCredential = true;
            this.ConnectionCategory = ConnectionCategory.Document;
        }

        public override ImagePaletteType ImagePaletteType => ImagePaletteType.BlackAndWhite;

        /// <summary>
        /// Joins a parent and a child group path, putting a trailing separator on the first. If
        /// either side is null or empty, the other is returned unchanged, so Merge(null, "Web")
        /// gives "Web" and Merge("", null) gives null.
        /// </summary>
        public static string Merge(string groupName1, string groupName2)
        {
            if (string.IsNullOrEmpty(groupName1)) return groupName2;
            if (string.IsNullOrEmpty(groupName2)) return groupName1;

            return groupName1.EnsureTraillingSlash() + groupName2;
        }

        /// <summary>
        /// Returns null both for a null connection and for any non-Group connection, so a caller
        /// cannot tell the two cases apart from the result.
        /// </summary>
        public override DataConnectionString GetConnectionString(Connection connection)
        {
            if (connection == null) return null;
            if (connection.ConnectionType != ConnectionType.Group) return null;
            return connection.GroupDetails.ToDataConnectionString();
        }

        public override string GetHost(Connection connection)
        {
            return GroupConnectionTypeManager.GetHost(connection);
        }

        public override string GetHostDomain(Connection connection)
        {
            return GroupConnectionTypeManager.GetHostDomain(connection);
        }

        /// <summary>
        /// The resolving mode is not forwarded; the manager call receives only the connection.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Auto)
        {
            return GroupConnectionTypeManager.GetHostPassword(connection);
        }

        public override string GetHostUserName(Connection connection)
        {
            return GroupConnectionTypeManager.GetHostUserName(connection);
        }

        public override string GetParameter(Connection connection)
        {
            return string.Empty;
        }

        /// <summary>
        /// Non-Group connections are ignored, as in GetConnectionString, so a connection string set
        /// on another entry type is dropped without notice.
        /// </summary>
        public override void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
            if (connection == null) return;
            if (connection.ConnectionType != ConnectionType.Group) return;
            connection.GroupDetails.SetConnectionString(connectionString);
        }

        public override void SetHost(Connection connection, string host)
        {
            GroupConnectionTypeManager.SetHost(connection, host);
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            GroupConnectionTypeManager.SetHostDomain(connection, domain);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            return GroupConnectionTypeManager.SetHostPassword(connection, password);
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            GroupConnectionTypeManager.SetHostUserName(connection, userName);
        }

        /// <summary>
        /// The key is stored on the connection's general Credentials rather than on GroupDetails,
        /// and only for Group connections.
        /// </summary>
        public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
        {
            if (connection == null) return;
            if (connection.ConnectionType != ConnectionType.Group) return;
            connection.Credentials.SetPrivateKey(dataPrivateKey);
        }
    }
}
