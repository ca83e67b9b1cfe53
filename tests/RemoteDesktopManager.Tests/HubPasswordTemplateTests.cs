using System.Net;
using System.Reflection;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;

namespace RemoteDesktopManager.Tests;

public class HubPasswordTemplateTests
{
    private sealed class HubServer : HttpMessageHandler
    {
        public string Templates = "[]";
        public string SavedTemplate;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Method == HttpMethod.Put)
            {
                SavedTemplate = await request.Content.ReadAsStringAsync(cancellationToken);
            }

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(request.Method == HttpMethod.Get ? Templates : string.Empty) };
        }
    }

    private static Guid SignIn(HubServer server)
    {
        var dataSourceId = Guid.NewGuid();
        var clients = (HubCache<HubClient>)typeof(DaldevelHubDataSourceManager).GetField("hubClients", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        clients.Set(dataSourceId, new HubClient("https://hub.test", new HttpClient(server)));
        return dataSourceId;
    }

    [Fact]
    public void ALoadedTemplateIsSavedWithTheLengthItWasLoadedWith()
    {
        var server = new HubServer();
        var templateId = Guid.NewGuid();
        server.Templates = JsonConvert.SerializeObject(new[] { new PasswordTemplate { Id = templateId, Name = "Servers", MinPasswordLength = 8, MaxPasswordLength = 20 } });
        var dataSourceId = SignIn(server);

        var configuration = DaldevelHubDataSourceManager.GetPasswordTemplates(dataSourceId).Single();
        DaldevelHubDataSourceManager.SavePasswordTemplate(dataSourceId, templateId, configuration);

        var saved = JsonConvert.DeserializeObject<PasswordTemplate>(server.SavedTemplate);
        Assert.Equal(20, configuration.Length);
        Assert.Equal(20, saved.MaxPasswordLength);
    }

    [Fact]
    public void APassphraseTemplateIsSavedWithItsModeAndPassphraseSettings()
    {
        var server = new HubServer();
        var dataSourceId = SignIn(server);
        var configuration = new PasswordConfiguration { Name = "Words", Mode = PasswordGeneratorMode.DiceWeb, PassphraseLength = 5, WordSeperator = "_" };

        DaldevelHubDataSourceManager.SavePasswordTemplate(dataSourceId, Guid.Parse(configuration.ID), configuration);

        var saved = JsonConvert.DeserializeObject<PasswordTemplate>(server.SavedTemplate);
        Assert.Equal((int)PasswordGeneratorMode.DiceWeb, saved.PasswordGeneratorMode);
        Assert.Equal(5, saved.PassphraseConfiguration?.PassphraseLength);
        Assert.Equal("_", saved.PassphraseConfiguration?.WordSeperator);
    }
}
