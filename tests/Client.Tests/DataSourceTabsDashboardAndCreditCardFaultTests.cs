using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// The data source settings' path tab, the dashboard released before it was shown, and the credit card
/// page's OK on an entry that no longer holds a credit card, each on plain input.
/// </summary>
public class DataSourceTabsDashboardAndCreditCardFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void ThePathTabBuildsItsGridOnce()
    {
        var subviews = StartedProgram.OnMain(() =>
        {
            var tab = new DataSourceSettingsPathTabViewController { DataSourceSettingsModel = new DataSourceSettingsModel(ConnectionManager.DataSourceSettings) };
            return tab.View.Subviews.Length;
        });

        Assert.Equal(1, subviews);
    }

    [Fact]
    public void ADashboardReleasedBeforeItsViewLoadedReleases()
    {
        var released = StartedProgram.OnMain(() => new EmbeddedDashboardViewController((IConnectionSourceMac)GlobalManager.MainForm).Release());

        Assert.True(released);
    }

    [Fact]
    public void OkOnAnEntryWhoseCreditCardWasRemovedBlanksTheCardsSecrets()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypeInfos = new[] { new DataEntryConnectionTypeInfo(DataEntryConnectionType.SecureNote, string.Empty) };
        entry.DataEntry.CreditCardPassword = "online-pass";
        entry.DataEntry.CreditCardVerifiedBy = "bank-check";
        entry.DataEntry.CreditCardSecureCode = "4321";
        entry.DataEntry.CreditCardValidFromMonth = "03";
        entry.DataEntry.CreditCardValidFromYear = "2024";
        var page = StartedProgram.OnMain(() =>
        {
            var created = ViewControllerFactories.SettingsView.CreateController(new DataEntryCreditCardConnectionTypeDescriptor());
            created.ConnectionModel = new ConnectionModel(entry);
            return created;
        });

        Assert.True(StartedProgram.OnMain(() => page.OnBeforeOKClick()));
        Assert.Equal(("", "", "", "", ""), (entry.DataEntry.CreditCardPassword, entry.DataEntry.CreditCardVerifiedBy, entry.DataEntry.CreditCardSecureCode, entry.DataEntry.CreditCardValidFromMonth, entry.DataEntry.CreditCardValidFromYear));
    }
}
