/*
 * Keeps a process-wide list of data sources that have logged in, keyed by IDString. A later
 * Authenticate call for the same ID marks the source logged in without calling its own
 * Authenticate again, and Logoff drops the ID.
 */
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class DataSourceAuthenticationManager
	{
		/// <summary>
		/// Holds IDString values; Authenticate adds one only after the data source's own login
		/// succeeds, and Logoff removes every copy of it.
		/// </summary>
		private static readonly List<string> authenticatedDataSource = new List<string>();

		public static bool Authenticate(BaseConnectionDataSource dataSource)
		{
			if (dataSource == null)
			{
				return false;
			}

			// Sources without authentication support count as authenticated, but they are neither
			// recorded nor marked as logged in.
			if (!dataSource.IsAuthenticateSupported)
			{
				return true;
			}

			if (IsAuthenticated(dataSource))
			{
				dataSource.IsLogged = true;
				return true;
			}

			if (dataSource.Authenticate())
			{
				authenticatedDataSource.Add(dataSource.IDString);
				dataSource.IsLogged = true;
				return true;
			}

			return false;
		}

		public static bool IsAuthenticated(BaseConnectionDataSource dataSource)
		{
			if (dataSource == null)
			{
				return false;
			}

			return authenticatedDataSource.Any(id => id == dataSource.IDString);
		}

		public static void Logoff(BaseConnectionDataSource dataSource)
		{
			authenticatedDataSource.RemoveAll(s => s == dataSource.IDString);
		}
		
	}
}
