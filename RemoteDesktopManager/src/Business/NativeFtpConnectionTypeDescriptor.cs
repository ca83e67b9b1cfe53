using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes FTP entries opened by the built-in file browser (ConnectionType.FtpNative). The front end registers
    /// both an embedded and an external connector and a settings editor for it. The tree has no display name for it,
    /// so the name is the type's.
    /// </summary>
    public class NativeFtpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeFtpConnectionTypeDescriptor() : base(nameof(ConnectionType.FtpNative), ConnectionType.FtpNative, SvgNames.Ftp)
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
