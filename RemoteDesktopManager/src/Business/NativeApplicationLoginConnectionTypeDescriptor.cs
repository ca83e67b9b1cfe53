/*
 * Describes the native application login connection type, which keeps host, user name, password
 * and domain in the connection's DataEntry send-key fields. The constructor turns on pre-connect,
 * batch edit, PAM credentials and external launching, and enables host repository support when
 * HostTypeManager reports that it is supported.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeApplicationLoginConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeApplicationLoginConnectionTypeDescriptor() : base(
            BusinessResources.ConnectionType_NativeApplicationLogin,
            ConnectionType.NativeApplicationLogin,
            SvgNames.ApplicationSendKey)
        {
            this.SupportPreConnect = true;
            this.ConnectionCategory = ConnectionCategory.None;
            this.SupportBatchEdit = true;
            this.SupportPAMCredential = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
            this.SupportExternal = true;
        }

        /// <summary>
        /// The getters dereference the connection directly, so callers must pass a non-null
        /// connection; the setters below return early on null.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection.DataEntry.ApplicationSendKeyHost;
        }

        public override string GetHostPassword(Connection connection,
            CredentialResolveMode resolving = CredentialResolveMode.CheckList)
        {
            return connection.DataEntry.ApplicationSendKeyPassword;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.DataEntry.ApplicationSendKeyUsername;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            connection.DataEntry.ApplicationSendKeyHost = host;
        }

        /// <summary>
        /// The domain is only written here, to the send-key domain field, and a null connection is
        /// ignored.
        /// </summary>
        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null)
                return;
            connection.DataEntry.ApplicationSendKeyDomain = domain;
        }

        /// <summary>
        /// Returns false for a null connection and true once the password is stored.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
                return false;
            connection.DataEntry.ApplicationSendKeyPassword = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
                return;
            connection.DataEntry.ApplicationSendKeyUsername = username;
        }
    }
}
