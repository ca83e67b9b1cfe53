/*
 * Describes the deprecated Wayk connection kind. It supports embedded and built-in use, overrides
 * and session recording, but not fullscreen. Its host is read from and written to the connection's
 * Wayk settings.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WaykConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WaykConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_Wayk, ConnectionType.Wayk, SvgNames.Wayk)
        {
            SupportEmbedded = true;
            SupportFullscreen = false;
            SupportBuiltIn = true;
            SupportConnectionOverrides = true;
            ConnectionCategory = ConnectionCategory.Remote;
            IsGeneral = true;
            SupportSessionRecording = true;
            // Takes whatever HostTypeManager.IsRepositorySupported gives when the descriptor is
            // constructed.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;

            IsDeprecated = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its Wayk settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.Wayk.Host;

        /// <summary>
        /// Unlike GetHost, this expects a non-null connection.
        /// </summary>
        public override void SetHost(Connection connection, string host) => connection.Wayk.Host = host;
    }
}
