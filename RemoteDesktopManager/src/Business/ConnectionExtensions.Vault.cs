using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static class ConnectionVaultExtensions
	{
		/// <summary>
		/// The name of the entry's vault, looked up in the given engine.
		/// </summary>
		public static string GetVaultName(this Connection connection, ConnectionEngine engine)
		{
			return connection.GetVaultName(c => RepositoryManager.GetRepositoryName(c, engine));
		}
	}
}
