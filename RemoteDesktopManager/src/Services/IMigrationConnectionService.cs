/*
 * Migrates one connection or a whole data source within an engine and exposes the available
 * migration actions. The data-source call reports its result as a bool.
 */
using System.Windows.Forms;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IMigrationConnectionService : IService
	{
		MigrateConnectionAction[] Actions { get; }

		void MigrateConnection(ConnectionEngine engine, Connection connection);

		bool MigrateDataSource(ConnectionEngine engine);
	}
}
