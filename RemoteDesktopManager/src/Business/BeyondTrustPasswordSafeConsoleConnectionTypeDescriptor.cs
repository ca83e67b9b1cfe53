namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes BeyondTrust Password Safe console entries; the front end registers only a settings editor for it.
    /// The tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public BeyondTrustPasswordSafeConsoleConnectionTypeDescriptor() : base(nameof(ConnectionType.BeyondTrustPasswordSafeConsole), ConnectionType.BeyondTrustPasswordSafeConsole, nameof(ConnectionType.BeyondTrustPasswordSafeConsole))
        {
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its BeyondTrustPasswordSafeConsole settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.BeyondTrustPasswordSafeConsole.Host;

        public override void SetHost(Connection connection, string host) => connection.BeyondTrustPasswordSafeConsole.Host = host;
    }
}
