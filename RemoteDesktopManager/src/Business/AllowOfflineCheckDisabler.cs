/*
 * Sets the engine's data source DisableAllowOfflineCheck flag for the lifetime of a using block
 * and resets it to false on Dispose; a null engine or data source makes both steps do nothing.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class AllowOfflineCheckDisabler : IDisposable
	{
		private readonly BaseConnectionDataSource dataSource;

		public AllowOfflineCheckDisabler(ConnectionEngine engine)
		{
			dataSource = engine?.DataSource;
			if (dataSource == null)
				return;

			dataSource.DisableAllowOfflineCheck = true;
		}

		public void Dispose()
		{
			if (dataSource == null)
				return;

			dataSource.DisableAllowOfflineCheck = false;
		}
	}
}
