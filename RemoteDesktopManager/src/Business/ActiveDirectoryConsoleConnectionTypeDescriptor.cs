namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Active Directory console entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class ActiveDirectoryConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ActiveDirectoryConsoleConnectionTypeDescriptor() : base(nameof(ConnectionType.ActiveDirectoryConsole), ConnectionType.ActiveDirectoryConsole, nameof(ConnectionType.ActiveDirectoryConsole))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its ActiveDirectoryConsole settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.ActiveDirectoryConsole.Host;

        public override void SetHost(Connection connection, string host) => connection.ActiveDirectoryConsole.Host = host;
    }
}
