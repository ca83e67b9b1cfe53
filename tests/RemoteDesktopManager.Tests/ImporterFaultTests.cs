using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;

namespace RemoteDesktopManager.Tests;

public class ImporterFaultTests
{
    private sealed class Context : ICsvPasswordImporterExecutionContext
    {
        public Connection CreateConnectionInstance(ConnectionType connectionType) => new() { ConnectionType = connectionType };
        public void LogDebug(string message) { }
        public void LogDebug(Exception exception) { }
        public void LogSilentError(string message) { }
        public void LogSilentError(Exception exception) { }
        public void ShowErrorMessage(string message) { }
    }

    [Fact]
    public void ASplashIDRowFillsEachFieldFromItsOwnColumn()
    {
        var csv = Csv.LoadFromString("Web Logins,Bank,alice,s3cret,https://bank.example", false);

        var imported = Assert.Single(new SplashIDCsvImporter(new Context()).Import(csv, ConnectionType.Credential));

        Assert.Equal(("Web Logins", "Bank", "alice", "s3cret", "https://bank.example"),
            (imported.Group, imported.Name, imported.Credentials.UserName, imported.Credentials.Password, imported.Url));
    }

    [Fact]
    public void AnIdColumnDoesNotTakeTheNameMappingOfAGenericLoginCsv()
    {
        var mappings = GenericLoginCsvImporter.GenerateMapping(["Name", "ID", "Username", "Password"], false);

        Assert.Equal("Name", mappings.Single(m => m.ImportProperty == ImportProperty.ConnectionName).MappingField);
        Assert.Equal("Username", mappings.Single(m => m.ImportProperty == ImportProperty.Username).MappingField);
    }

    [Fact]
    public void AKeeperSsnCardWithAPlainNumberFieldBecomesAnSsnEntry()
    {
        var record = new KeeperImportRecord { Schema = "ssnCard", Title = "My SSN" };
        record.Fields["number"] = "123-45-6789";
        record.FieldKeysInOrder.Add("number");

        var built = KeeperConnectionBuilder.BuildAll(new Context(), record, string.Empty);

        Assert.Equal("123-45-6789", Assert.Single(built).DataEntry.WalletSocialSecurityNumber);
    }
}
