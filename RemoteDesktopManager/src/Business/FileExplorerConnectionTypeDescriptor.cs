/*
 * Describes the file explorer connection type as a data transfer entry that can be embedded and
 * take credentials from the entry or a credential repository. Each host accessor reads or writes
 * the matching field of the connection's FileExplorer settings directly. Callers that run generic
 * host, domain, user name and password operations through the base descriptor therefore land on
 * that one settings object.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class FileExplorerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public FileExplorerConnectionTypeDescriptor()
            : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_FileExplorer,
                   ConnectionType.FileExplorer,
                   SvgNames.FileExplorer)
        {
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.SupportEmbedded = true;
            // Host repository support is not fixed here but taken from HostTypeManager when the
            // descriptor is built.
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;

            this.ConnectionCategory = ConnectionCategory.DataTransfer;

        }

        public override string[] Keywords => new string[] { "Windows" };

        /// <summary>
        /// A null connection throws NullReferenceException here, as it does in every other accessor
        /// of this class.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection.FileExplorer.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.FileExplorer.Domain;
        }

        /// <summary>
        /// The resolving mode is ignored, and the stored password is returned as is whatever mode
        /// is asked for.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            return connection.FileExplorer.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.FileExplorer.UserName;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.FileExplorer.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.FileExplorer.Domain = domain;
        }

        /// <summary>
        /// Always reports success, because the value is only assigned to the settings object.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.FileExplorer.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.FileExplorer.UserName = userName;
        }
    }
}
