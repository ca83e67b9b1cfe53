using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes PowerShell entries. The front end registers both an embedded and an external connector and a
    /// settings editor for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class PowerShellConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PowerShellConnectionTypeDescriptor() : base(nameof(ConnectionType.PowerShell), ConnectionType.PowerShell, SvgNames.PowerShell)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its PowerShell settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.PowerShell.Host;

        public override void SetHost(Connection connection, string host) => connection.PowerShell.Host = host;
    }
}
