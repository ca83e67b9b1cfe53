using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes BeyondTrust Password Safe entries. The front end registers both an embedded and an external
    /// connector and a settings editor for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class BeyondTrustPasswordSafeConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public BeyondTrustPasswordSafeConnectionTypeDescriptor() : base(nameof(ConnectionType.BeyondTrustPasswordSafe), ConnectionType.BeyondTrustPasswordSafe, SvgNames.BeyondTrustPasswordSafe)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its BeyondTrustPasswordSafeConsole settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.BeyondTrustPasswordSafeConsole.Host;

        public override void SetHost(Connection connection, string host) => connection.BeyondTrustPasswordSafeConsole.Host = host;
    }
}
