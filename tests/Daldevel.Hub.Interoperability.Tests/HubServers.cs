using Daldevel.Hub.Interoperability.Entities.Authentication;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Manager;
using Microsoft.AspNetCore.Builder;

namespace Daldevel.Hub.Interoperability.Tests
{
    /// <summary>
    /// A V1 and a V2 Hub stand-in on 127.0.0.1, each on a free port.
    /// </summary>
    public sealed class HubServers : IAsyncLifetime
    {
        public const string MasterKey = "correct horse battery staple";
        public const string RefreshToken = "refresh-token";
        private readonly List<WebApplication> apps = new();
        private readonly Dictionary<int, string> urls = new();

        public async ValueTask InitializeAsync()
        {
            foreach (var version in new[] { 1, 2 })
            {
                var app = HubServer.Create(["--urls", "http://127.0.0.1:0", "--masterkey", MasterKey, "--version", version + ".0.0.0",
                    "--refresh-token", RefreshToken, "--Logging:LogLevel:Default=Warning"]);
                await app.StartAsync();
                apps.Add(app);
                urls[version] = app.Urls.First();
            }
        }

        public async ValueTask DisposeAsync()
        {
            foreach (var app in apps)
                await app.DisposeAsync();
        }

        public string Url(int version) => urls[version];

        /// <summary>
        /// A sign-in context whose access token the server doesn't know yet: the first request refreshes it.
        /// </summary>
        public LucidContext Context(int version, string refreshToken = RefreshToken) =>
            new LucidContext("client", new LucidTokens { AccessToken = "expired", RefreshToken = refreshToken }, Url(version));

        public HubInstance Connect(int version, string masterKey = MasterKey) => HubManager.Connect(Url(version), masterKey, Context(version));
    }
}
