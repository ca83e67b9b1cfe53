using Daldevel.Hub.Interoperability.Api;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Authentication;
using Daldevel.Hub.Interoperability.Manager;
using Microsoft.AspNetCore.Builder;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// Refreshing the access token against the stand-in's sign-in service.
    /// </summary>
    public class TokenRefreshFaultTests
    {
        private static async Task<WebApplication> StartHub(string refreshToken)
        {
            var app = HubServer.Create(["--urls", "http://127.0.0.1:0", "--masterkey", HubServers.MasterKey, "--version", "2.0.0.0",
                "--refresh-token", refreshToken, "--Logging:LogLevel:Default=Warning"]);
            await app.StartAsync();
            return app;
        }

        [Fact]
        public async Task Connect_WithARefreshTokenHoldingPlusSlashAndEquals_SignsIn()
        {
            const string refreshToken = "a+b/c=";
            await using var hub = await StartHub(refreshToken);
            var url = hub.Urls.First();

            var instance = HubManager.Connect(url, HubServers.MasterKey, new LucidContext("client", new LucidTokens { AccessToken = "expired", RefreshToken = refreshToken }, url));

            Assert.NotNull(instance);
        }

        [Fact]
        public async Task RefreshAccessToken_WhenTheKnownEndpointAnswersWithoutTokens_TakesTheTokensOfTheDiscoveredOne()
        {
            // The token endpoint kept from before belongs to a sign-in service that answers this refresh token
            // with no content; discovery now names another one, which knows it.
            await using var old = await StartHub("another-token");
            await using var hub = await StartHub(HubServers.RefreshToken);
            var url = hub.Urls.First();
            var context = new LucidContext("client", new LucidTokens { AccessToken = "expired", RefreshToken = HubServers.RefreshToken }, url)
            {
                LucidTokenEndPoint = old.Urls.First() + "/connect/token"
            };

            Assert.True(new RestClient(url, context, new AssetServerInformation { Version = "2.0.0.0" }).RefreshAccessToken());
            Assert.Equal(HubServers.RefreshToken, context.Tokens.RefreshToken);
            Assert.NotEqual("expired", context.Tokens.AccessToken);
        }
    }
}
