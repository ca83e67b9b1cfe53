/*
 * Declares the event hooks for a connection: each Execute method takes the connection, plus an
 * OpenSessionComment before connecting or a ConnectionEngine after, and returns a bool; risky
 * events can be checked or warned about separately.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEventService : IService
    {
		void CheckEventSecurityWarning(Connection connection);
		bool ContainsRiskyEvent(Connection connection);
		bool ExecuteOnAfterConnect(Connection connection, ConnectionEngine engine);
		bool ExecuteOnBeforeConnect(Connection connection, OpenSessionComment prompt);
		bool ExecuteOnConnectionInit(Connection connection);
		/// <summary>
		/// The entry's before-disconnection event, run as an embedded session closes.
		/// </summary>
		bool ExecuteOnBeforeDisconnect(Connection connection);
	}
}
