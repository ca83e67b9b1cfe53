/*
 * Provides internal navigation strings and builds a URI that opens a given connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface INavigationInternalService : IService
	{
		string Administration { get; }

		string PamVault { get; }

		string GenerateOpenConnectionUri(Connection connection);
	}
}
