using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes WebDAV entries. The front end registers both an embedded and an external connector and a settings
    /// editor for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class WebDavConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WebDavConnectionTypeDescriptor() : base(nameof(ConnectionType.WebDav), ConnectionType.WebDav, SvgNames.WebDav)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its WebDav settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.WebDav.Host;

        public override void SetHost(Connection connection, string host) => connection.WebDav.Host = host;
    }
}
