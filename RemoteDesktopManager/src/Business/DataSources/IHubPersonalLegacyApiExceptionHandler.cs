/*
 * Contract for handling the exception type raised by the HubPersonal API clients.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using HubPersonal.Clients;

public interface IHubPersonalLegacyApiExceptionHandler
{
    void HandleApiException(HubPersonalApiException e);
}
