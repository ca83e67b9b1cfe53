namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes SCP entries opened by the built-in file browser. The front end registers both an embedded and an
    /// external connector and a settings editor for it. The tree has no display name or art for it, so both are the
    /// type's name.
    /// </summary>
    public class NativeScpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeScpConnectionTypeDescriptor() : base(nameof(ConnectionType.Scp), ConnectionType.Scp, nameof(ConnectionType.Scp))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its Scp settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.Scp.Host;

        public override void SetHost(Connection connection, string host) => connection.Scp.Host = host;
    }
}
