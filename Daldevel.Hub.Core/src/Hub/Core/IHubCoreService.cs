/*
 * Declares a service contract that supplies an IdentityModel OidcClient browser implementation.
 */
using IdentityModel.OidcClient.Browser;

namespace Hub.Core
{
    public interface IHubCoreService
    {
        IBrowser GetBrowser();
    }
}
