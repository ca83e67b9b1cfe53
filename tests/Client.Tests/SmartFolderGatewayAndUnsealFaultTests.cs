using System.Reflection;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The dashboard's smart folder name patterns, the existing-gateway VPN page's gateway key and the vault unseal prompt's
/// header, in the started program.
/// </summary>
public class SmartFolderGatewayAndUnsealFaultTests : IClassFixture<StartedProgram>
{
    class Observer : NSObject
    {
        public readonly List<string> Keys = new();
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Keys.Add(keyPath);
    }

    /// <summary>The names the server-side smart folder keeps for its name pattern, among three entries added for it.</summary>
    static string[] SmartFolderNames(string pattern)
    {
        var dataSource = ConnectionManager.DataSource;
        var entries = new[] { "sfq-alpha-web", "sfq-alpha-db", "sfq-beta-web" }.Select(name => new Connection { Name = name }).ToArray();
        foreach (var entry in entries)
        {
            ConnectionManager.AddConnection(dataSource, entry);
        }
        try
        {
            var folder = new Connection { ConnectionType = ConnectionType.SmartFolder };
            folder.SmartFolder.NameToSearch = pattern;
            var found = StartedProgram.OnMain(() => (Connection[])typeof(DashboardSmartFolderViewController)
                .GetMethod("FindSmartFolderConnectionsToLoad", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(new DashboardSmartFolderViewController(), new object[] { folder }));
            return found.Select(c => c.Name).Where(n => n.StartsWith("sfq-")).OrderBy(n => n).ToArray();
        }
        finally
        {
            foreach (var entry in entries)
            {
                ConnectionManager.DeleteConnection(dataSource, entry, ConnectionDataSourceDestination.Default);
            }
        }
    }

    [Fact]
    public void ASmartFolderPatternWithTheAndOperatorKeepsTheNamesHoldingBothWords()
    {
        Assert.Equal(new[] { "sfq-alpha-web" }, SmartFolderNames("sfq-alpha * web"));
    }

    [Fact]
    public void ASmartFolderPatternWithTheOrOperatorKeepsTheNamesHoldingEitherWord()
    {
        Assert.Equal(new[] { "sfq-alpha-db", "sfq-beta-web" }, SmartFolderNames("sfq-alpha-db?sfq-beta"));
    }

    [Fact]
    public void AGatewayPickedInCodeReachesTheControlsBoundToTheGatewayKey()
    {
        var observer = new Observer();
        StartedProgram.OnMain(() =>
        {
            var page = Assert.IsType<ExistingGatewaySettingsViewController>(ViewControllerFactories.SettingsView.CreateController(new ExistingGatewayVPNTypeDescriptor()));
            page.ConnectionModel = new ConnectionModel(new Connection { ConnectionType = ConnectionType.VPN });
            page.AddObserver(observer, "existingGateway", NSKeyValueObservingOptions.New, IntPtr.Zero);
            page.ExistingGateway = new ConnectionModel(new Connection { Name = "gateway" });
            page.RemoveObserver(observer, "existingGateway");
        });

        Assert.Equal(new[] { "existingGateway" }, observer.Keys);
    }

    [Fact]
    public void TheVaultUnsealPromptsHeaderSaysTheVaultIsSealed()
    {
        var title = StartedProgram.OnMain(() =>
        {
            var prompt = new HashiCorpVaultUnsealViewController(EngineCurrencyManager.CurrentUIEngine, new VaultSharp.V1.SystemBackend.SealStatus { Progress = 1, SecretThreshold = 3 });
            return prompt.View.Subviews.OfType<HeaderView>().Single().Title;
        });

        Assert.Equal(UIResources.lblVaultIsSealed, title);
    }
}
