/*
 * Internal contract that reports whether server availability checks are on and gives a
 * ConnectionIsAvailable result for a connection.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    internal interface IConnectionAvailableProvider
    {
        bool CheckForServerAvailability { get; }

        ConnectionIsAvailable GetIsOnlineResult(Connection connection);
    }
}
