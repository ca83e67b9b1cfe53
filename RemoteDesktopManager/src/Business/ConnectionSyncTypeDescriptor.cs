/*
 * Describes the sync entry type: a document-category entry that can be opened but not embedded,
 * launched externally, shown fullscreen or pinged, and whose credentials live on the connection's
 * Sync sub-object. Each credential getter and setter reads or writes connection.Sync directly. On
 * a null connection, getters return null, SetHostPassword returns false and the other setters do
 * nothing.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
  public class ConnectionSyncTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// Credential overrides, the credential repository and plain credentials are all turned on,
        /// so the credential accessors below are what callers use for this type.
        /// </summary>
        public ConnectionSyncTypeDescriptor() : base(BusinessResources.ConnectionType_Sync, ConnectionType.Sync, SvgNames.Sync)
        {
            this.SupportOpen = true;
            this.SupportExternal = false;
            this.SupportEmbedded = false;
            this.SupportFullscreen = false;
            this.SupportPing = false;
            this.ConnectionCategory = ConnectionCategory.Document;
            this.SupportConnectionOverrides = true;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
        }

        public override string DefaultOS => "None";

        public override string GetHostDomain(Connection connection)
        {
            if (connection == null) return null;
            return connection.Sync.Domain;
        }

        /// <summary>
        /// The resolving mode is not consulted; the stored Sync password is returned as it is.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Auto)
        {
            if (connection == null) return null;
            return connection.Sync.Password;
        }


        public override string GetHostUserName(Connection connection)
        {
            if (connection == null) return null;
            return connection.Sync.UserName;
        }

        /// <summary>
        /// Sync entries have no launch parameter, so an empty string rather than null is returned.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return string.Empty;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null) return;
            connection.Sync.Domain = domain;
        }

        /// <summary>
        /// Reports true for any non-null connection, including when the password is null or empty.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null) return false;
            connection.Sync.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null) return;
            connection.Sync.UserName = userName;
        }
    }
}
