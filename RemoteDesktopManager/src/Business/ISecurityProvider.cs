/*
 * Contract for a provider that encrypts connection data for a data source. Configure yields a
 * result that one Initialize overload takes, while the other overload starts from a configuration
 * string. Encrypt reads a whole connection, but Decrypt is keyed only by the connection's ID.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
	public interface ISecurityProvider
	{
		ISecurityProvider Clone();
		string Name { get; }
		string Description { get; }
		SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource);
		bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult);
		bool Initialize(IConnectionDataSource dataSource, string configuration);
		string Encrypt(IConnectionDataSource dataSource, Connection connection);
		string Decrypt(IConnectionDataSource dataSource, System.Guid connectionID, string value);
		bool IsDecrypted(string value);
		bool NeedConfiguration { get; }
		bool SupportEncryptedData { get; }
	}
}
