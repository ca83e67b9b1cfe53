using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The checks and the session-tool run ActionService hands on to, as 021's copy of ActionManager writes them.
	/// </summary>
	public static partial class ActionManager
	{
		/// <summary>
		/// Runs the session tool on the entry, as ExecuteMacroScript does; the tool runs on its own (nothing waits
		/// for it to exit, as in 021's copy), and the target is opened as the tool's settings say.
		/// </summary>
		public static void ExecuteMacroScriptTool(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode, bool waitForExit = false, bool disableAutomaticallyOpenTargetConnection = false)
		{
			ExecuteMacroScript(currentConnection, sessionTool, mode);
		}

		public static bool CanUseCustomSensitiveFields(Connection currentConnection)
		{
			return currentConnection.EngineOrDefault().Role.CanExecute(currentConnection);
		}

		/// <summary>
		/// Checks the entry (or its legacy parent) back in when it is checked out, automatic check-out is on for it
		/// and it belongs to the engine's data source (the current one when none is given).
		/// </summary>
		public static void CheckInAutomatically(Connection connection, ConnectionEngine engine = null)
		{
			if (connection == null)
			{
				return;
			}

			engine ??= EngineCurrencyManager.CurrentUIEngine;

			var connectionToCheckForCheckIn = connection.IsChildLegacy ? connection.ParentLegacy : connection;

			if (ConnectionStateManager.ConnectionStateInformations != null
				&& ConnectionStateManager.ConnectionStateInformations.Any(c => c.ConnectionID == connectionToCheckForCheckIn.ID && c.State == ConnectionStateType.CheckOut)
				&& ConnectionStateManager.IsAutomaticCheckOut(connection)
				&& engine.DataSource.ID == connection.DataSourceID)
			{
				CheckIn(connection, true);
			}
		}
	}
}
