using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An existing SQLite data source (the local one's database file) set to ask for its password each time keeps that
    /// setting when its editor page is opened and saved.
    /// </summary>
    [Fact]
    public void AnExistingSqliteDataSourceKeepsAskingForItsPassword()
    {
        Start();

        Assert.True(gtk.Run(() =>
        {
            var source = new SQLiteConnectionDataSource { Name = "Team file", Database = ((SQLiteConnectionDataSource)ConnectionManager.DataSource).Database, AlwaysAskForPassword = true };
            var view = new SQLiteConnectionView(source, false);
            var saved = (SQLiteConnectionDataSource)view.SaveDataSourceObject(new SQLiteConnectionDataSource());
            view.Destroy();
            return saved.AlwaysAskForPassword;
        }));
    }
}
