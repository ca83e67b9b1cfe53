using System.Security;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The host and connection-string members the front end's connection service calls on the managers,
    /// beside those ConnectionTypeManager already holds: AfterClose goes to the kind's connector, the others hand on to the connection type service as
    /// the manager's own members do. A connection string goes to the credential or the folder entry that
    /// holds one (each manager leaves other kinds alone).
    /// </summary>
    internal static class ConnectionTypeManagerHost
    {
        extension(ConnectionTypeManager)
        {
            /// <summary>
            /// The closed session goes to its kind's connector, as the connector's AfterConnect gets the opened one.
            /// </summary>
            internal static void AfterClose(Business.Connectors.Results.ConnectionResult connectionResult)
            {
                var connection = connectionResult?.Connection;
                if (connection != null)
                {
                    ConnectionTypeManager.FindConnector(connection.ConnectionType, connection.ConnectionSubType)?.AfterClose(connectionResult);
                }
            }

            internal static void AfterConnect(Connection connection) => Kernel.ConnectionTypeService.AfterConnect(connection);

            internal static string GetHostExtended(Connection connection) => Kernel.ConnectionTypeService.GetHostExtended(connection);

            internal static string GetHostFull(Connection connection) => Kernel.ConnectionTypeService.GetHostFull(connection);

            internal static int GetHostPort(Connection connection) => Kernel.ConnectionTypeService.GetHostPort(connection);

            internal static string GetHostUrl(Connection connection) => Kernel.ConnectionTypeService.GetHostUrl(connection);

            internal static string GetHostUrlMain(Connection connection) => Kernel.ConnectionTypeService.GetHostUrlMain(connection);

            internal static string GetParameterValue(Connection connection) => Kernel.ConnectionTypeService.GetParameterValue(connection);

            internal static void SetConnectionString(Connection connection, DataConnectionString connectionString)
            {
                CredentialTypeManager.SetConnectionString(connection, connectionString);
                GroupConnectionTypeManager.SetConnectionString(connection, connectionString);
            }

            internal static void SetHost(Connection connection, string host) => Kernel.ConnectionTypeService.SetHost(connection, host);

            internal static void SetHostFull(Connection connection, string host) => Kernel.ConnectionTypeService.SetHostFull(connection, host);

            internal static bool SetHostPassword(Connection connection, SecureString password) => Kernel.ConnectionTypeService.SetHostPassword(connection, password);

            internal static void SetHostPort(Connection connection, int port) => Kernel.ConnectionTypeService.SetHostPort(connection, port);

            internal static void SetHostUrl(Connection connection, string url) => Kernel.ConnectionTypeService.SetHostUrl(connection, url);

            internal static void SetHostWithPort(Connection connection, string host) => Kernel.ConnectionTypeService.SetHostWithPort(connection, host);
        }

        extension(ConnectionStringManager)
        {
            internal static string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType) =>
                Kernel.ConnectionStringService.UpdateConnectionStringToNewValue(connectionString, paramNames, newValue, providerType);
        }
    }
}
