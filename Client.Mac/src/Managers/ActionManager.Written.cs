using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Members the macOS pieces call that no piece holds, written from their callers.
	/// </summary>
	public static partial class ActionManager
	{
		/// <summary>
		/// Renews the current data source's Azure AD sign-in: a data source signed in with Azure AD that checks its
		/// token validates it again (renewing it where it can); the others hold no such token.
		/// </summary>
		public static void RefreshAzureToken()
		{
			var dataSource = ConnectionManager.DataSource;

			if (dataSource != null && dataSource.AuthenticationWithAzureAD && dataSource.SupportValidateToken)
			{
				dataSource.ValidateToken();
			}
		}

		/// <summary>
		/// Saves a virtual folder as a folder entry of the data source engine, then every virtual folder beneath it
		/// (those whose path starts with its path and a backslash), so they exist in the engine before their settings
		/// are edited.
		/// </summary>
		private static void SaveVirtualFolder(Connection connection)
		{
			var engine = EngineCurrencyManager.DataSourceEngine;
			var dataSource = engine.DataSource;

			ConnectionManager.SaveConnection(dataSource, connection, null, true, true);

			foreach (var virtualGroup in engine.VirtualGroupsDictionary)
			{
				if (virtualGroup.Key.StartsWith(connection.GroupMain + "\\", StringComparison.Ordinal) && virtualGroup.Value.Target is Connection child)
				{
					ConnectionManager.SaveConnection(dataSource, child, null, true, true);
				}
			}
		}
	}
}
