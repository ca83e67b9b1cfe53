using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordServers;
using TeamPassManagement;

namespace Client.Tests;

/// <summary>
/// The jobs that reach the services the start registers beside the first commit's: a report's templates (the report
/// service) shown in the report viewer, and credentials resolved through the services (a connection string's user and
/// password; a TeamPass server's item; LastPass, which can't be reached, refuses).
/// </summary>
public class ReportAndCredentialServicesTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheEntriesReportShowsTheEntriesInTheReportViewer()
    {
        StartedProgram.OnMain(() => ConnectionManager.AddConnection(ConnectionManager.DataSource, new Connection { Name = "Reported server", ConnectionType = ConnectionType.RDPConfigured }));

        // The report picked in the report list is run (its sheet's OK).
        Assert.True(StartedProgram.OnMain(() => new ConnectionReportDescriptor().Execute(false, EngineCurrencyManager.CurrentUIEngine)));

        var result = StartedProgram.OnMain(() => (ReportResult)typeof(EmbeddedReportViewerViewController).GetField("_result", BindingFlags.Instance | BindingFlags.NonPublic)!
            .GetValue(EmbeddedViewManager.Children.Select(c => c.EmbeddedView).OfType<EmbeddedReportViewerViewController>().Last()));
        Assert.Contains("Reported server", result.Content);
    }

    [Fact]
    public void ATeamPassCredentialResolvesTheServersItem()
    {
        using var server = new TeamPassServer("key-123");
        TeamPassHelper.Uri = server.Url;
        TeamPassHelper.ApiKey = "key-123";
        var folder = TeamPassHelper.AddFolder("Servers", "0", "0", "0", "0").GetAwaiter().GetResult();
        var item = TeamPassHelper.AddItem("web", "s3cret", "", folder, "admin", "", "", [], false).GetAwaiter().GetResult();

        var entry = new Connection();
        entry.Credentials.TeamPassHost = server.Url;
        entry.Credentials.TeamPassApiKey = "key-123";
        entry.Credentials.TeamPassAccountID = item;
        var resolver = new CredentialTeamPassResolver(entry.Credentials);

        Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Session, EngineCurrencyManager.CurrentUIEngine));
        Assert.Equal(("admin", "s3cret"), (resolver.UserName, resolver.Password));
    }

    [Fact]
    public void AConnectionStringCredentialResolvesItsUserAndPassword()
    {
        var entry = new Connection();
        entry.Credentials.ConnectionString = "Server=db01;Database=Sales;uid=sa;Pwd=\"p;w\"";
        var resolver = new CredentialConnectionStringResolver(entry.Credentials);

        Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Session, EngineCurrencyManager.CurrentUIEngine));
        Assert.Equal(("sa", "p;w"), (resolver.UserName, resolver.Password));
    }

    [Fact]
    public void ALastPassCredentialEndsInTheVaultsRefusal()
    {
        var entry = new Connection();
        entry.Credentials.LastPassAccountName = "user@example.org";
        entry.Credentials.LastPassPassword = "secret";

        Assert.False(StartedProgram.OnMain(() => new CredentialLastPassResolver(entry.Credentials).Execute(entry, entry, CredentialRepositoryDestination.Session, EngineCurrencyManager.CurrentUIEngine)));
        Assert.False(Kernel.LastPassService.IsInitialized);
    }
}
