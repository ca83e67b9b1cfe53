using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Remote desktop (RDP) entries. They open embedded or in the outside client, as
    /// the RDP connector descriptor decides per entry.
    /// </summary>
    public class RDPConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const int DefaultPort = 3389;

        /// <summary>
        /// The outside client an RDP entry opened externally runs in: its default folder, and the
        /// application names the workspace finds it by.
        /// </summary>
        public static InstallationPathInfo InstallationPath { get; } = new InstallationPathInfo("Microsoft Remote Desktop", ConnectionType.RDPConfigured, null,
            "/Applications/Microsoft Remote Desktop.app", null, "Microsoft Remote Desktop " + MsgResources.InstallationPath, string.Empty, string.Empty, SvgNames.RDP, true, false, true) { CheckFileNames = ["Microsoft Remote Desktop"] };

        public RDPConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_RDPConfigured, ConnectionType.RDPConfigured, SvgNames.RDP)
        {
            ConnectionCategory = ConnectionCategory.RemoteConnection;
            SupportEmbedded = true;
            InstallationPathInfoList.Add(InstallationPath);
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        /// <summary>
        /// The entry's password is the RDP part's, where the entry's credential updates write it.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default) => connection?.RDP.Password ?? string.Empty;

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.RDP.Password = password;
            return true;
        }
    }
}
