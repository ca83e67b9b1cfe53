/*
 * Copies the issuer, signing key set and endpoint URLs out of an IdentityModel discovery response
 * into read-only properties. Token validation can then read them without keeping the response.
 */
using IdentityModel.Client;
using IdentityModel.Jwk;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    public class Endpoints
    {
        /// <summary>
        /// This throws if discovery is null. The values are taken once here and never refreshed.
        /// </summary>
        public Endpoints(DiscoveryDocumentResponse discovery)
        {
            KeySet = discovery.KeySet;
            Issuer = discovery.Issuer;
            AuthorizeEndpoint = discovery.AuthorizeEndpoint;
            TokenEndpoint = discovery.TokenEndpoint;
            UserInfoEndpoint = discovery.UserInfoEndpoint;
            DeviceAuthorizationEndpoint = discovery.DeviceAuthorizationEndpoint;
        }

        public string AuthorizeEndpoint { get; }
        public string DeviceAuthorizationEndpoint { get; }
        public string Issuer { get; }
        public JsonWebKeySet KeySet { get; }
        public string TokenEndpoint { get; }
        public string UserInfoEndpoint { get; }
    }
}
