/*
 * Creates a web client for a cloud data source and user name.
 */
namespace Daldevel.RemoteDesktopManager.Services;

using RDMOProxy;

public interface ICloudService : IService
{
    RDMOWebApiClient CreateWebClient(ICloudDataSource dataSource, string userName);
}
