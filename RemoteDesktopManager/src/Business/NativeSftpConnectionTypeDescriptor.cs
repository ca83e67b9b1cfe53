using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes SFTP entries opened by the built-in file browser. The front end registers both an embedded and an
    /// external connector and a settings editor for it. The tree has no display name for it, so the name is the
    /// type's.
    /// </summary>
    public class NativeSftpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeSftpConnectionTypeDescriptor() : base(nameof(ConnectionType.Sftp), ConnectionType.Sftp, SvgNames.SFtp)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its Ftp settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.Ftp.Host;

        public override void SetHost(Connection connection, string host) => connection.Ftp.Host = host;
    }
}
